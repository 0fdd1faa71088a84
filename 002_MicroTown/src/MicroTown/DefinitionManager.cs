/*
 * Central holder of the game's definition assets, each assigned in the inspector and marked
 * ValidateNotNull. Other systems reach them through the static Instance, e.g. DebugManager reads
 * tech, item and unit definitions and EffectManager asks for effect prefabs. Initialize publishes
 * Instance first and then initializes four of the collections in a fixed order: tiles, items,
 * buildings, roads. The other collections get no setup call here. Every other lifecycle hook is
 * empty, so after initialization the class only serves references.
 */
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Holds no game state of its own; its fields are shared, read-only from this class's side.
    /// </summary>
    public class DefinitionManager : GameSystem
    {
        public static DefinitionManager Instance { get; private set; }

        /// <summary>
        /// Reading these before Initialize has run gives a null Instance, so callers depend on this
        /// system being initialized first.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull] public TileDefinitions tileDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public TileTransitionDefinitions tileTransitionDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public PropDefinitions propDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public BuildingDefinitions buildingDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public ConstructionEntryDefinitions constructionEntryDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public RoadDefinitions roadDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public UnitDefinitions unitDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public ItemDefinitions itemDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public GlobalValues globalValues;
        [OdinExtraAttributes.ValidateNotNull] public BuildingLocations buildingLocations;
        [OdinExtraAttributes.ValidateNotNull] public WorldObjectShadows worldObjectShadows;
        [OdinExtraAttributes.ValidateNotNull] public LevelGenerationOptions levelGenerationOptions;
        [OdinExtraAttributes.ValidateNotNull] public DeliveryProportionSetup deliveryProportionSetup;
        [OdinExtraAttributes.ValidateNotNull] public ProfessionProportionSetup professionProportionSetup;
        [OdinExtraAttributes.ValidateNotNull] public TechDefinitions techDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public TechTreeDefinition techTreeDefinition;
        [OdinExtraAttributes.ValidateNotNull] public TechCosts techCosts;
        [OdinExtraAttributes.ValidateNotNull] public SpriteSortingValues spriteSortingValues;
        [OdinExtraAttributes.ValidateNotNull] public AchievementDefinitions achievementDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public TipDefinitions tipDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public EffectPrefabs effectPrefabs;
        [OdinExtraAttributes.ValidateNotNull] public ExtraWorldObjectPrefabs extraWorldObjectPrefabs;
        [OdinExtraAttributes.ValidateNotNull] public GoalDefinitions goalDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public ObjectiveDefinitions objectiveDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public TutorialDefinitions tutorialDefinitions;
        [OdinExtraAttributes.ValidateNotNull] public ConstructionCosts constructionCosts;

        /// <summary>
        /// Instance is set before the collection setup calls, so code reached from inside them can
        /// already use DefinitionManager.Instance.
        /// </summary>
        public override void Initialize()
        {
            Instance = this;
            // Only these four collections are initialized here; changing the order changes which
            // ones are ready when the next one's setup runs.
            tileDefinitions.Initialize();
            itemDefinitions.Initialize();
            buildingDefinitions.Initialize();
            roadDefinitions.Initialize();
        }

        /// <summary>
        /// No per-world or per-frame work; these overrides have empty bodies.
        /// </summary>
        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
        }

        public override void AlwaysUpdate(float deltaTime)
        {
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
        }

        public override void GameplayPaused()
        {
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
        }

        public override void GameplayResumed()
        {
        }

        public override void WorldDismantling()
        {
        }
    }
}
