/*
 * Turns a flying bubble that touched an anchored one into a board bubble. processLanding places it
 * next to the touched bubble and picks a free neighbouring grid cell from the contact angle. It
 * records the bubble at that cell in both the field board and the bubble-object board, then starts
 * a landing correction. bubblePostLanding ends that correction by putting the bubble on its grid
 * spot with its physics motion stopped.
 */
using BubbleReaper.BubbleBehaviours;
using BubbleReaper.Effects;
using UnityEngine;

namespace BubbleReaper.Mechanics
{
    public class Landing
    {
        private GameBoard<Field> gameBoard;
        private GameBoard<BubbleFieldAdapter> bubbleObjectBoard;
        private float scale;
        private float bubbleDistance;
        private float bubbleScale;
        private float canvasScale;
        private BubbleFactory bubbleFactory;

        public Landing(GameBoard<Field> gameBoard, GameBoard<BubbleFieldAdapter> bubbleObjectBoard,
            float bubbleDistance, float scale, float bubbleScale, BubbleFactory bubbleFactory,
            float canvasScale)
        {
            this.gameBoard = gameBoard;
            this.bubbleObjectBoard = bubbleObjectBoard;
            this.scale = scale;
            this.bubbleDistance = bubbleDistance;
            this.bubbleScale = bubbleScale;
            this.bubbleFactory = bubbleFactory;
            this.canvasScale = canvasScale;
        }

        //returns if landing succesfull (if failed, no anchor was found - fly off shooting spot)
        public bool processLanding(Bubble landingBubble, Transform toBeParent)
        {
            var landingBubbleBreadcrumbSpore=landingBubble.GetComponent<BubbleBreadcrumbSpore>();
            landingBubbleBreadcrumbSpore.enabled = false;

            landingBubble.gameObject.transform.SetParent(toBeParent);
            landingBubble.gameObject.transform.localRotation = Quaternion.identity;
            Vector2 estimatedPosition = landingBubble.transform.position;  //for smooth transition

            Bubble landedToBubble = landingBubble.getModule<BubbleFlying>().landedToBubble;

            var landingVector = landingBubble.getModule<BubbleFlying>().landingVector;
            landingVector.Normalize();
            // Fixes the gap to exactly bubbleDistance * scale, opposite the normalized landing
            // vector, so the angle measured next depends only on that vector's direction.
            var distanceVector=landingVector* bubbleDistance * scale;
            landingBubble.gameObject.transform.position = landedToBubble.gameObject.transform.position - (Vector3)distanceVector;  // set close to landed (in case of map shrinkage)

            float bubbleAngle = getLandingAngle(landingBubble.transform.localPosition, landedToBubble.transform.localPosition);
            Point landedPoint = landedToBubble.getModule<BubbleAnchored>().point;

            GridHelper.GridDirection resultLandingPoint = getResultLandingPoint(landedPoint, bubbleAngle);

            // On this path the bubble has already been reparented, moved and had its spore
            // component disabled.
            if (resultLandingPoint == GridHelper.GridDirection.voidDirection) return false;     // no available landing found; skip bubble to creaze more challenging aspect

            Point anchoringPoint = gameBoard.getNeigbourPoint(landedPoint, resultLandingPoint);

            landingBubble.castAsAnchored(anchoringPoint, gameBoard.getCenterPoint());
            // gameBoard is written for colour lookups and bubbleObjectBoard for occupancy, which
            // getResultLandingPoint reads.
            gameBoard.setField(anchoringPoint, landingBubble.getModule<BubbleField>().getField());
            bubbleObjectBoard.setField(anchoringPoint, new BubbleFieldAdapter(landingBubble));
            // Example: unscaled (2, 1), bubbleDistance 0.5, canvasScale 2 and bubbleScale 0.25
            // give (2, 1) * 0.5 / 2 / 0.25 = (2, 1). This is a local position, compared with
            // localPosition in bubblePostLanding.
            Vector2 targetPosition = bubbleFactory.getVectorFromPointUnscaled(gameBoard, anchoringPoint) * bubbleDistance / canvasScale / bubbleScale;
            landingBubble.castAsCorrectingLanding(targetPosition, estimatedPosition);

            return true;
        }

        // smooth bubble animation during landing, true if bubble lands
        public bool bubblePostLanding(Bubble bubble)
        {
            BubbleLandingCorrection correction = bubble.getModule<BubbleLandingCorrection>();
            var target = correction.targetPosition;
            // Squared distance, compared against the squared value stored by the correction
            // module.
            var distance = ((Vector3)target - bubble.gameObject.transform.localPosition).sqrMagnitude;
            var lastPrecisionHeuristics = correction.landingSqrMagnitude;
            if (distance <= lastPrecisionHeuristics && lastPrecisionHeuristics != 0 && lastPrecisionHeuristics<=0)
            {   //local minimum of distance between target and bubble not achieved
                correction.updateLandingSqrMagnitude(distance);
                return false;
            }
            
            // close enough, set bubble to target spot

            bubble.uncastCorrectingLanding();
            // Velocity and spin are cleared so the physics engine does not move the bubble off its
            // target after the snap.
            bubble.rigidBody.velocity = Vector2.zero;
            bubble.rigidBody.angularVelocity = 0;
            bubble.transform.localPosition = target;

            return true;
        }
        
        // void direction if no landing - skip bubble
        private GridHelper.GridDirection getResultLandingPoint(Point landedToBubblePoint, float landingAngle)
        {
            // Tries up to three neighbours of the touched cell. The first is the one the angle
            // points at. The second is the adjacent direction on the side the angle leans toward.
            // The third is the other adjacent direction.
            GridHelper.GridDirection directionFromAngle = gameBoard.gridHelper.getDirectionFromAngle(landingAngle);
            Point neigbourPoint = gameBoard.getNeigbourPoint(landedToBubblePoint, directionFromAngle);
            
            // closest empty spot found - return direction
            if (bubbleObjectBoard.getField(neigbourPoint).isEmpty()) return directionFromAngle;

            // get second candidate
            float anchorAngleOffset = landingAngle % gameBoard.gridHelper.getBaseAngle();
            // Example: base angle 60 and landing angle 100 give offset 40, which is more than 30,
            // so clockwise is tried first. In C# a negative angle leaves a non-positive remainder,
            // which selects anticlockwise first.
            bool isInClockwiseDirection = anchorAngleOffset > gameBoard.gridHelper.getBaseAngle() / 2;
            var directionClock = isInClockwiseDirection ? gameBoard.gridHelper.getDirectionClockwise(directionFromAngle) : gameBoard.gridHelper.getDirectionAntiClockwise(directionFromAngle);
            neigbourPoint = gameBoard.getNeigbourPoint(landedToBubblePoint, directionClock);
            if (bubbleObjectBoard.getField(neigbourPoint).isEmpty()) return directionClock;

            // get third candidate
            var directionAnticlock = !isInClockwiseDirection ? gameBoard.gridHelper.getDirectionClockwise(directionFromAngle) : gameBoard.gridHelper.getDirectionAntiClockwise(directionFromAngle);
            neigbourPoint = gameBoard.getNeigbourPoint(landedToBubblePoint, directionAnticlock);
            if (bubbleObjectBoard.getField(neigbourPoint).isEmpty()) return directionAnticlock;

            return GridHelper.GridDirection.voidDirection;   // no landing; bubble will be skipped
        }

        // determines angle between two objects, clockwise direction is possitive
        private float getLandingAngle(Vector2 a, Vector2 b)
        {
            // The angle runs from up to the vector b→a, so with a as the newcomer it gives the
            // side of b on which the newcomer sits.
            return Utilities.getVectorAngle(Vector3.up, a - b);
        }

    }
}
