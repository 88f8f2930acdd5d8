/*
 * Decides what happens after a bubble settles on the board. phaseOnTouch flood-fills same-colour
 * cells from the new bubble and checks the touched bubble for skull and centre-star specials. If
 * the group is too small, it breaks ice beside the new bubble. Otherwise it destroys the group in
 * layers outward from the new bubble, breaking the ice around each layer. The returned touchEvents
 * value tells the caller which outcome happened.
 */
using System;
using System.Collections.Generic;
using BubbleReaper.BubbleBehaviours;

namespace BubbleReaper.Mechanics
{
    public class LandingTouch
    {
        public enum touchEvents
        {
            plain = 0,
            centerTouch = 1,
            skullTouch = 2,
            drop = 3,
            matchHappened = 4
        };

        /// <summary>
        /// Set only when a match is destroyed; calls that pop nothing leave the previous value.
        /// </summary>
        public int bubblesPoppedLastTime { get; private set; }
        private BubbleFactory bubbleFactory;
        private GameBoard<BubbleFieldAdapter> bubbleObjectBoard;
        private GameBoard<Field> gameBoard;

        public LandingTouch(GameBoard<Field> gameBoard, BubbleFactory bubbleFactory,
            GameBoard<BubbleFieldAdapter> bubbleObjectBoard)
        {
            this.bubbleFactory = bubbleFactory;
            this.bubbleObjectBoard = bubbleObjectBoard;
            this.gameBoard = gameBoard;
        }

        public touchEvents phaseOnTouch(Bubble bubble, bool bubbleMatchDestroyEnabled, bool bubbleSkullEnabled, bool winGameEnabled,
            bool floatingBubbleDropEnabled, int bubbleMatchMinimum)
        {
            Point bubblePoint = bubble.getModule<BubbleAnchored>().point;
            // The flood fill runs before the early returns, even when a skull or centre star ends
            // the turn.
            List<Point> colorMatchingPoints = getColorMatchingPoints(bubblePoint, bubble.getModule<BubbleField>().getField());

            Field landedToBubbleField = bubble.getModule<BubbleFlying>().landedToBubble.getModule<BubbleField>().getField();

            if (bubbleSkullEnabled && landedToBubbleField.isSpecial(Field.specialItems.skull))
                return touchEvents.skullTouch;      // bubble matching check doesnt matter, skull should always kill

            if (winGameEnabled && landedToBubbleField.isSpecial(Field.specialItems.centerStar))
                return touchEvents.centerTouch;     // win game does not matter with any other misc stuff, but must be after skull check

            // single color match (ice break swipe)
            if (colorMatchingPoints.Count < bubbleMatchMinimum)
            {
                // Runs whether or not bubbleMatchDestroyEnabled is set, and touches only the
                // landed bubble's own neighbours.
                processBubblePopIceBreak(new List<Point>{bubblePoint});
            }
            
            if (!bubbleMatchDestroyEnabled || colorMatchingPoints.Count < bubbleMatchMinimum)
                return touchEvents.plain;

            processMatchingBubbles(bubbleMatchMinimum, colorMatchingPoints, bubblePoint);

            if (!floatingBubbleDropEnabled)
                return touchEvents.matchHappened;           //no special consequences, floating bubble drop is not enabled

            // Floating bubbles are not removed here; the return value only reports that drops are
            // enabled.
            return touchEvents.drop;
        }

        // spreads destruction in waves by distance from the starting point
        private void processMatchingBubbles(int bubbleMatchMinimum, List<Point> colorMatchingPoints, Point startingPoint)
        {
            if (colorMatchingPoints.Count < bubbleMatchMinimum) return;
            bubblesPoppedLastTime = colorMatchingPoints.Count;

            List<Bubble> bubblesToPop = new List<Bubble>();

            foreach (Point point in colorMatchingPoints)
                bubblesToPop.Add(bubbleObjectBoard.getField(point).bubble);
            
            
            // Layer d holds the bubbles d grid steps from the start. Layers are destroyed in
            // order, each with its own iced neighbours.
            List<List<Bubble>> bubbleLayersToDestroy =seperateBubblesToDestroyLayers(bubblesToPop, startingPoint);

            foreach (var oneBubbleLayer in bubbleLayersToDestroy)
            {
                var oneLayerIceNeighbours = getIceNeighboursForLayer(getPointsFromBubbleList(oneBubbleLayer));

                bubbleFactory.destroyBubbleBulkIceBreaking(oneBubbleLayer, oneLayerIceNeighbours, gameBoard, bubbleObjectBoard);
            }
        }

        private List<List<Bubble>> seperateBubblesToDestroyLayers(List<Bubble> bubbles, Point startingPoint)
        {
            List<List<Bubble>> toRet = new List<List<Bubble>>();

            foreach (Bubble bubble in bubbles)
            {
                Point bubblePoint = bubble.getModule<BubbleAnchored>().point;
                
                // Example: distances 0, 2 and 2 give [[a], [], [b, c]]. Empty layers in between
                // stay in the list and are passed on as empty lists.
                int distance = gameBoard.gridHelper.getPointsDistance(gameBoard.firstLineOffset, startingPoint, bubblePoint);
                ensureBubbleLayersSize(toRet, distance+1);
                toRet[distance].Add(bubble);
            }
            
            return toRet;
        }

        private List<Point> getPointsFromBubbleList(List<Bubble> bubbles)
        {
            return bubbles.ConvertAll(bubble => bubble.getModule<BubbleAnchored>().point);
        }

        private void ensureBubbleLayersSize(List<List<Bubble>> bubbles, int targetSize)
        {
            int missingSize = targetSize - bubbles.Count;
            
            for (int i = 0; i < missingSize; i++)
            {
                bubbles.Add(new List<Bubble>());
            }
        }

        private List<Point> getColorMatchingPoints(Point point, Field field)
        {
            // Breadth-first search. A point counts as processed once dequeued, matching or not, so
            // cells that fail the test are examined once and never spread. Only matching,
            // unmodified cells enqueue their neighbours. The Contains checks on the list and queue
            // are linear scans, so cost grows quadratically with area.
            List<Point> processed = new List<Point>();
            Queue<Point> toProcessQueue = new Queue<Point>();
            List<Point> toRet = new List<Point>();

            toProcessQueue.Enqueue(point);

            while (toProcessQueue.Count > 0)
            {
                Point processedPoint = toProcessQueue.Dequeue();
                processed.Add(processedPoint);

                Field processedField = gameBoard.getField(processedPoint);

                if (!processedField.colorMatches(field) ||     // no matching color
                    processedField.isModified())              // bubble is passing some continues landing/welcome anim, cannot be removed
                    continue;

                toRet.Add(processedPoint);

                Point[] neighbours = gameBoard.getAllNeighbourPoints(gameBoard.isLineOffset(processedPoint), processedPoint);
                foreach (Point neighbour in neighbours)
                {
                    if (processed.Contains(neighbour) || toProcessQueue.Contains(neighbour)) continue;
                    toProcessQueue.Enqueue(neighbour);
                }
            }

            return toRet;
        }

        private void processBubblePopIceBreak(List<Point> colorMatchingPoints)
        {
            Point[] neighbours = gameBoard.getAllNeighbourPoints(colorMatchingPoints.ToArray());
            foreach (Point neighbour in neighbours)
            {
                // Cells without a bubble yield null and are skipped.
                Bubble bubble = bubbleObjectBoard.getField(neighbour).bubble;

                if (bubble == null) continue; // no bubble present

                if (bubble.getModule<BubbleField>().hasIce())
                {
                    bubbleFactory.destroyIceInstantly(bubble, gameBoard);
                }
            }
            
            // The sound plays even when no neighbour had ice.
            AudioWrapper.playBubbleIcePop();
        }

        private List<Bubble> getIceNeighboursForLayer(List<Point> layerBubblePoints)
        {
            // Only collects the iced neighbours; they are handed to destroyBubbleBulkIceBreaking
            // along with the layer.
            Point[] neighbours = gameBoard.getAllNeighbourPoints(layerBubblePoints.ToArray());
            var toRet = new List<Bubble>();
            
            foreach (Point neighbour in neighbours)
            {
                Bubble bubble = bubbleObjectBoard.getField(neighbour).bubble;

                if (bubble != null && bubble.getModule<BubbleField>().hasIce())
                {
                    toRet.Add(bubble);
                }
            }

            return toRet;
        }
    }
}
