/*
 * Drives one bubble by turning its behaviour modules on and off and by switching its Rigidbody2D
 * between physics modes. Awake collects the modules from the same GameObject and hands each this
 * bubble. The cast, shoot and drop methods then enable or disable a fixed subset of modules for
 * each game state. initStatic sets settings shared by all bubbles and must run before
 * castAsCorrectingLanding, which reads them.
 */
using System;
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours {
    public class Bubble : MonoBehaviour {
        /// <summary>
        /// Shared by every bubble and set only by initStatic; castAsCorrectingLanding reads its
        /// landingSpeed.
        /// </summary>
        private static LevelEditorSettings levelEditorSettings;
        
        public Rigidbody2D rigidBody;
        public Collider2D collider;
        public CrashedBubble crashedBubble;
        
        private BubbleAnchored bubbleAnchored;
        private BubbleBullet bubbleBullet;
        private BubbleDrop bubbleDrop;
        private BubbleField bubbleField;
        private BubbleFlying bubbleFlying;
        private BubbleLandingCorrection bubbleLandingCorrection;
        private BubblePenalty bubblePenalty;

        /// <summary>
        /// Also passes the settings to the module base class, and the arena borders and default
        /// collider radius to BubbleAnchored, so later bubbles see the same values.
        /// </summary>
        public static void initStatic(LevelEditorSettings settings, ArenaBorder tmpArenaBorders, float defaultColliderRadius) {
            levelEditorSettings = settings;
            BubbleModuleAbstract.initStatic(settings);
            BubbleAnchored.initStatic(tmpArenaBorders, defaultColliderRadius);
        }

        /// <summary>
        /// Each module must be a component on this same GameObject; init(this) links it back to
        /// this bubble before any cast method toggles it.
        /// </summary>
        public void Awake() {
            bubbleAnchored = initModule<BubbleAnchored>();
            bubbleBullet = initModule<BubbleBullet>();
            bubbleDrop = initModule<BubbleDrop>();
            bubbleField = initModule<BubbleField>();
            bubbleFlying = initModule<BubbleFlying>();
            bubblePenalty = initModule<BubblePenalty>();
            bubbleLandingCorrection = initModule<BubbleLandingCorrection>();
        }

        /// <summary>
        /// Only reached through shoot, so the bullet module is switched off at the moment flight
        /// starts.
        /// </summary>
        private void castAsFlying() {
            bubbleBullet.enabled = false;
            bubbleFlying.enabled = true;
        }

        /// <summary>
        /// Bullet, drop and landing-correction modules are left as they are; only flying and
        /// penalty are switched off before the grid coordinates are stored.
        /// </summary>
        public void castAsAnchored(Point gameBoardPoint, Point gameBoardcenterPoint) {
            bubbleFlying.enabled = false;
            bubblePenalty.enabled = false;
            bubbleAnchored.enabled = true;
            bubbleAnchored.setGameBoardCoords(gameBoardPoint, gameBoardcenterPoint);
        }

        public void castAsBullet() {
            bubbleBullet.enabled = true;
        }

        /// <summary>
        /// Takes its speed from the static settings, so this throws if initStatic has not run.
        /// </summary>
        public void castAsCorrectingLanding(Vector2 targetPosition, Vector2 preCorrectionLandingPosition) {
            bubbleLandingCorrection.enabled = true;
            bubbleLandingCorrection.setupPositionTarget(targetPosition, preCorrectionLandingPosition, levelEditorSettings.landingSpeed);
        }

        public void uncastCorrectingLanding() {
            bubbleLandingCorrection.enabled = false;
        }

        public void castAsPenalty() {
            bubblePenalty.enabled = true;
        }

        public void shoot(Vector2 aim, bool shootedClockwise) {
            castAsFlying();
            bubbleFlying.shoot(aim, shootedClockwise);
        }

        /// <summary>
        /// Anchored, flying and penalty are all switched off, so only the drop module of these
        /// stays active.
        /// </summary>
        public void dropBubble() {
            bubbleAnchored.enabled = false;
            bubbleFlying.enabled = false;
            bubblePenalty.enabled = false;
            bubbleDrop.enabled = true;
        }

        public void startDangerZoneCrash() {
            this.crashedBubble.gameObject.SetActive(true);
        }

        /// <summary>
        /// Not simulated, so the body neither moves under physics nor takes part in collisions.
        /// </summary>
        public void markAsStatic() {
            rigidBody.isKinematic = true;
            rigidBody.simulated = false;
        }
        
        /// <summary>
        /// Kinematic but still simulated: script-driven movement while still colliding.
        /// </summary>
        public void markAsAnimating() {
            rigidBody.isKinematic = true;
            rigidBody.simulated = true;
        }
        public void markAsDynamic() {
            rigidBody.isKinematic = false;
            rigidBody.simulated = true;
        }
        public void disableContinousDetection() {
            rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
        }

        /// <summary>
        /// Asks the module's own isModuleActive rather than reading its enabled flag.
        /// </summary>
        public bool hasModuleActive<T> () where T : BubbleModule {
            return getModuleProperty<T>().isModuleActive();
        }

        public T getModule<T>() where T : BubbleModule{
            return getModuleProperty<T>();
        }
        
        /// <summary>
        /// Matches T by exact type equality, so a subclass of a listed module, or any other
        /// BubbleModule, throws NotImplementedException. The cast goes through object because a
        /// concrete field cannot be converted straight to a generic T.
        /// </summary>
        private T getModuleProperty<T>() where T : BubbleModule{
            Type bubbleType = typeof(T);
            
            if (bubbleType == typeof(BubbleAnchored)) {
                return (T) (System.Object) bubbleAnchored;
            } else if (bubbleType == typeof(BubbleBullet)) {
                return (T) (System.Object) bubbleBullet;
            } else if (bubbleType == typeof(BubbleDrop)) {
                return (T) (System.Object) bubbleDrop;
            } else if (bubbleType == typeof(BubbleField)) {
                return (T) (System.Object) bubbleField;
            } else if (bubbleType == typeof(BubbleFlying)) {
                return (T) (System.Object) bubbleFlying;
            } else if (bubbleType == typeof(BubbleLandingCorrection)) {
                return (T) (System.Object) bubbleLandingCorrection;
            } else if (bubbleType == typeof(BubblePenalty)) {
                return (T) (System.Object) bubblePenalty;
            }
            throw new NotImplementedException("Module '" + typeof(T) + "' not recognized");
        }

        private T initModule<T>() where T : BubbleModule {
            T temp = GetComponent<T>();
            temp.init(this);
            return temp;
        }
    }
}
