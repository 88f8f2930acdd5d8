/*
 * Holds gameplay and level-editor tuning in one scene component, reachable through the static
 * Instance that Awake assigns. Awake also resolves the two collision layer indices by layer name.
 * Code that reads Instance or those indices before Awake runs sees null (or an earlier instance)
 * and zero. Backgrounds are chosen in batches of gameplayBackgroundsLevelBatch levels, and that
 * batch size times the background count gives the number of levels in a world.
 */
using System.Xml.Serialization;
using BubbleReaper.LevelMap;
using BubbleReaper.LevelMap.WorldLockManager;
using UnityEngine;

namespace BubbleReaper
{

    public class LevelEditorSettings : MonoBehaviour
    {

        #region Paths

        public const string mainScenePath = "Assets/Scenes/DefaultScene.unity";

        public static string saveFilePath = "Assets/Resources/LevelData/levelsData.bytes";
        public static string savePassthroughFilePath = "Assets/Editor/levelsDataPassthrough.bytes";
        public static string saveLevelMapFilePath = "Assets/Resources/LevelData/levelsMap.bytes";

        #endregion


        #region Back-End Settings

        public int bubbleCollisionLayerIndex { get; private set; }
        public int borderCollisionLayerIndex { get; private set; }

        public static LevelEditorSettings Instance;

        #endregion

        #region ArenaParameters

        //sprite of our bubble 
        public Sprite[] bubbleSprites = new Sprite[10];

        /// <summary>
        /// Like bubbleSprites above, whose 10 slots match LevelGenerator.maxColorCount, this array
        /// size and every public initializer in this class is only a default. Unity overwrites
        /// serialized fields with the values saved on the component.
        /// </summary>
        public Sprite[] specialItemSprites = new Sprite[6];

        //spacing between balls
        public float bubbleDistance = 1;
        public float scale = 0.4f;
        public float bubbleScale = 1;
        public float[] bubblesInPoolSizes = {1.28f, 1f, 0.8f, 0.7f};
        public float[] toBeBulletsDistances = {0.5f, 0.4f, 0.3f};

        //shooting speed of bullet
        public float shootingSpeed = 100;
        //landing speed for bullet
        public float landingSpeed = 100;
        //the shooting collider for our bullet
        public float shootingColliderScale = 0.2f;

        public float worldLockViewOffset = 1f;
        public float worldLockOverdragSpeed = 0.5f;
        public float worldLockOverdragReverseForce = -10f;
        public float worldLockOverdragDistance = 350f;

        public float rotationBoardDrag = 0.5f;
        public float rotationTorqueAngleForceMinTreshold = 0.3f;
        public float rotationTorqueMinimum = 0.3f;

        public int fullBoardBubbleCount = 210;
        public float penaltyBubblesRadius = 4f;
        public int bubbleBounceTreshold = 5;
        public float dangerZoneDistance = 2;

        public int canBeEndangeredDistance = 10;

        public int star2Percentage = 50;
        public int star3Percentage = 100;
        /// <summary>
        /// Unity does not serialize readonly fields, so starsPerLevelMax and bubbleMatchMinimum
        /// keep these values and cannot be changed in the Inspector.
        /// </summary>
        public readonly int starsPerLevelMax = 3;

        public readonly int bubbleMatchMinimum = 3;

        public bool bubbleMatchDestroyEnabled = true;
        public bool floatingBubbleDropEnabled = true;
        public bool winGameEnabled = true;
        public bool bubbleSkullEnabled = true;
        public bool arenaCollisionLossEnabled = true;
        public bool penaltyBubblesEnabled = true;

        public bool enableSound = true;

        public bool startAnimationEnabled = true;

        public bool worldLocksEnabled = true;

        public bool bubbleBreadcrumbEnabled = true;

        public bool gameBoardImpactRotationEnabled = true;

        public Vector2 centerCoords = new Vector2(0, 0);
        public Vector2 shootingSpot = new Vector2(0, -4);
        public float aimingMinimumY = 0.1f;
        public float startAnimationDuration = 2;
        public float startAnimationAngularDrag = 2;
        public float startAnimationTorqueForce = 0.3f;

        public float loadingBulletAnimationDuration = 0.3f;

        public float superspinTorqueForce = 2;

        #endregion

        public GameObject bubblePrefab;

        public Sprite[] gameplayBackgrounds;
        /// <summary>
        /// Number of consecutive levels that share one background sprite.
        /// </summary>
        public const int gameplayBackgroundsLevelBatch = 11;

        public WorldLock[] worldLocks;

        public RotationTorqueMaxMultiplierLevel[] rotationTorqueMultipliers;


        public void Awake()
        {
            Instance = this;

            // NameToLayer returns -1 when no layer has the given name. The bubble index is read
            // from the layer named "gui" and the border index from "Ball".
            bubbleCollisionLayerIndex = LayerMask.NameToLayer("gui");
            borderCollisionLayerIndex = LayerMask.NameToLayer("Ball");
        }


        public Sprite getGameplayBackground(int levelIndex)
        {
            // Integer division groups the levels: indices 0-10 give background 0 and 11-21 give 1.
            // Past the last sprite the index is clamped, so with 3 backgrounds level 40 (40 / 11 =
            // 3) uses background 2. An empty array logs an error and leaves the index at -1.
            int backgroundIndex = levelIndex / gameplayBackgroundsLevelBatch;

            if (backgroundIndex >= gameplayBackgrounds.Length)
            {
                if (gameplayBackgrounds.Length == 0)
                {
                    Debug.LogError("Gameplay backgrounds missing");
                }

                backgroundIndex = gameplayBackgrounds.Length - 1;
            }

            return gameplayBackgrounds[backgroundIndex];
        }

        public int getLevelsInWorldCount()
        {
            // Example: 4 backgrounds give 4 * 11 = 44 levels.
            return gameplayBackgrounds.Length * gameplayBackgroundsLevelBatch;
        }
    }
}
