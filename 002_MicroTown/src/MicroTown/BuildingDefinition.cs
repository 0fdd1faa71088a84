/*
 * Describes one building type as an editor-made asset: the items it takes in and gives out, how it
 * looks and is built, how it produces or consumes happiness, and a list of work steps. Each step
 * says how it is started, how long it takes, what it needs and yields, and which step follows.
 * Nested serializable classes hold the per-step, per-output, per-condition, per-auxiliary and
 * per-sprite data, and the enums name the choices those fields offer. After loading, Initialize
 * must run to expand the shared construction cost table into this building's material lists, which
 * stay null until then or when no cost is set.
 */
using UnityEngine;
using UnityEngine.Serialization;
using JetBrains.Annotations;
using QuickSaver;
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using static MicroTown.BuildingDefinition;

namespace MicroTown
{
    /// <summary>
    /// Instances are created as assets from the editor's create menu under this path; their fields
    /// are filled in the inspector and read at runtime.
    /// </summary>
    [CreateAssetMenu(menuName = "Own/BuildingDefinition")]
    public class BuildingDefinition : EntityDefinition
    {
        /// <summary>
        /// Kind of supply named by wantedSupplies; None is the zero default.
        /// </summary>
        public enum SuppliedItem
        {
            None = 0,
            Tools,
            Clothing
        }
        
        /// <summary>
        /// Wraps a single item so the inputItems list can be checked for duplicate items by the
        /// item member's name.
        /// </summary>
        [Serializable]
        public class InputEntry
        {
            [ValidateNotNull] public ItemDefinition item;
        }
        
        /// <summary>
        /// Same wrapper for outputItems, whose entries are also checked for unique items.
        /// </summary>
        [Serializable]
        public class OutputEntry
        {
            [ValidateNotNull] public ItemDefinition item;
        }

        /// <summary>
        /// Members carry explicit numbers grouped by tens or hundreds. Unity stores enum fields as
        /// these integers, so renumbering a member changes what existing assets load as, while a
        /// new member can take an unused number in its group.
        /// </summary>
        public enum WorkerOperation
        {
            None = 0,

            ConvertItem = 10,
            ConsumeItem = 11,
            ProduceItem = 12,

            Operate = 13,
            
            ChopTree = 20,

            PlacePropWithItem = 21,
            PlacePropWithoutItem = 22,
            
            TillTile = 30,

            Forage = 40,
            
            PracticeMelee = 50,
            PracticeRanged = 51,
            
            OperateAuxiliaryBuilding = 100
        }
        
        /// <summary>
        /// Identifies a step within one building's steps list, where no value may appear twice;
        /// StepEntry.nextStep uses these values to chain steps.
        /// </summary>
        public enum Step
        {
            None = 0,
            
            DeliverFirstItem = 100,
            DeliverSecondItem = 101,
            
            DeliverFirstAlternateItem = 110,
            DeliverSecondAlternateItem = 111,

            Operate = 200,
            
            PrepareArea = 201,
            
            FinishOperation = 202,
            
            LaunchAutomaticOperation = 210,
            
            OperateAlternate = 220,

            AutomatedOperation = 300,
            
            CollectFirstItem = 400,
            CollectSecondItem = 401,

            Harvest = 450,
            
            OperateFirstAuxiliary = 500,
            OperateSecondAuxiliary = 501,
        }
        
        /// <summary>
        /// How a step is started. GetDuration handles only RequestedAsAuxiliary, AutomatedTimed and
        /// Requested, so asking it for a None or Passive step throws.
        /// </summary>
        public enum Actuation
        {
            None = 0,

            RequestedAsAuxiliary = 1,
            
            AutomatedTimed = 2,

            Requested = 3,
            
            Passive = 4
        }
        
        public enum AutomaticOperation
        {
            None = 0,
            
            RunStep = 1
        }
        
        public enum AutomaticStartup
        {
            None = 0,

            ConsumeInputItem = 1
        }

        public enum OperationResult
        {
            None = 0,

            SpawnUnit = 10,
            IncreaseHappiness = 20,
            IncreaseKnowledge = 30,

            RecordPendingProduction = 40,
            ClearPendingProduction = 41,
            
            IncreaseEmbeddedAmount = 50,
        }

        public enum HappinessConsumption
        {
            None = 0,
            WorkerBuilding = 1
        }
        
        public enum HappinessProduction
        {
            None = 0,
            Allocated = 1,
            Auxiliarized = 2,
            Constant = 3
        }
        
        public enum ConstructionVisuals
        {
            None = 0,
            NoVisuals = 1,
            RegularBuilding = 2,
            SidedBuilding = 3,
        }

        public enum ItemDeliveryMethod
        {
            None = 0,
            AsOutput = 10,
            AsInput = 20,
        }

        public enum StepHudOperationDisplay
        {
            None = 0,
            AsInput = 10,
            AsAutomaticProgressFull = 20,
            AsAutomaticProgressShort = 21,
            AsManualProgressFull = 25,
            AsManualProgressShort = 26,
            AsOutput = 30,
            MergedWithPrevious = 900
        }

        public enum StepSpriteUsage
        {
            None = 0,
            
            Discard = 1,

            ReplaceMainSprite = 10,
            AddExtraSprite = 20,
        }
        
        public enum OperationOutputLocation
        {
            None = 0,
            StorageDelivery = 10,
            CollectorPlacement = 20
        }
        
        public enum AnimationSpriteUsage
        {
            None = 0,
            Discard = 1,

            ReplaceMainSprite = 10,
            AddExtraSprite = 20,
        }
        
        public enum InputItemUsage
        {
            NormalInput = 0,
            ForStorage = 10
        }

        public enum Condition
        {
            None = 0,
            HasAnyInputItem = 1,
            CanSpawnUnit = 2,
            SelectedProductionItem = 4,
            TileSurfaceType = 5,
            AnySelectedProductionItem = 6,
            EmbeddedAmountNotFull = 7,
            HasInputItem = 8,
        }

        public enum OutputCondition
        {
            None = 0
        }

        public enum OutputItemSelection
        {
            None = 0,
            AsSpecified = 1,
            SameAsPendingProduction = 2
        }

        public enum Priority
        {
            Lowest = 2,
            Low = 5,
            Normal = 10,
            High = 15,
            Highest = 18
        }

        /// <summary>
        /// One step of the building's work cycle. Its EnableIf and EnableIfAny attributes tie each
        /// field to the actuation or desiredOperation values that use it, so the fields fall into a
        /// worker-driven group and an automated group.
        /// </summary>
        [Serializable]
        public class StepEntry
        {
            [ValidateNotDefault] public Step step;
            public bool canEnterFirst;
            [ValidateNotDefault] public Actuation actuation;

            /// <summary>
            /// Defaults to Normal and is editable only for the two requested actuations.
            /// </summary>
            [EnumToggleButtons, EnableIfAny(nameof(actuation), Actuation.RequestedAsAuxiliary, Actuation.Requested)]
            public Priority priority = Priority.Normal;

            [EnableIfAny(nameof(actuation), Actuation.RequestedAsAuxiliary, Actuation.Requested)]
            [ValidateNotDefault] public WorkerOperation desiredOperation;
            
            
            /// <summary>
            /// Time a worker spends on the step; GetDuration returns it unchanged for requested and
            /// auxiliary actuations.
            /// </summary>
            [EnableIfAny(nameof(desiredOperation), 
                WorkerOperation.ConsumeItem, 
                WorkerOperation.ConvertItem, 
                WorkerOperation.ProduceItem,
                WorkerOperation.Operate,
                WorkerOperation.ChopTree,
                WorkerOperation.PlacePropWithoutItem,
                WorkerOperation.PlacePropWithItem,
                WorkerOperation.TillTile,
                WorkerOperation.Forage,
                WorkerOperation.PracticeMelee,
                WorkerOperation.PracticeRanged)]
            [ValidatePositive]  public float workDuration;
            /// <summary>
            /// Used only by Forage, and validated to lie above zero and no higher than 1.
            /// </summary>
            [EnableIfAny(nameof(desiredOperation), WorkerOperation.Forage)]
            [ValidatePositive, ValidateNotGreaterThan(1f)] public float successProbability;
            
            [EnableIfAny(nameof(actuation), Actuation.AutomatedTimed)]
            [ValidateNotDefault] public AutomaticOperation automaticOperation;
            /// <summary>
            /// Disabled in the inspector while automaticOperation is None.
            /// </summary>
            [DisableIf(nameof(automaticOperation), AutomaticOperation.None)]
            public AutomaticStartup automaticStartup;
            
            [EnableIfAny(nameof(actuation), Actuation.AutomatedTimed)]
            [ValidatePositive]  public float automationDuration;
            /// <summary>
            /// Number of equal parts the automation time is split into. GetDuration divides
            /// automationDuration by it, and the default of 1 makes a new entry return the full
            /// automation time.
            /// </summary>
            [EnableIfAny(nameof(actuation), Actuation.AutomatedTimed)]
            [ValidatePositive]  public int progressions = 1;
            /// <summary>
            /// Unity's FormerlySerializedAs lets assets saved under the old field name still load
            /// into this field; dropping the attribute would reset those assets to None.
            /// </summary>
            [FormerlySerializedAs("automaticResult")]
            public OperationResult operationResult;
            
            [EnableIfAny(nameof(desiredOperation), 
                WorkerOperation.ConsumeItem,
                WorkerOperation.ConvertItem,
                WorkerOperation.PlacePropWithItem,
                WorkerOperation.PracticeMelee,
                WorkerOperation.PracticeRanged)]
            [ValidateNotNull] public ItemDefinition neededInputItem;
            /// <summary>
            /// Editable only once neededInputItem is set.
            /// </summary>
            [EnableIf(nameof(neededInputItem))] public List<ItemDefinition> expectedInputItems;
            
            /// <summary>
            /// Entries are validated to have distinct item values within one step.
            /// </summary>
            [EnableIfAny(nameof(desiredOperation), 
                WorkerOperation.ConvertItem,
                WorkerOperation.ProduceItem,
                WorkerOperation.ChopTree,
                WorkerOperation.Forage)]
            [ValidateAllValuesUnique(nameof(StepOutputEntry.item))]
            public List<StepOutputEntry> producedOutputItems;
            
            [EnableIfAny(nameof(desiredOperation), 
                WorkerOperation.OperateAuxiliaryBuilding,
                WorkerOperation.ConvertItem,
                WorkerOperation.ProduceItem,
                WorkerOperation.ChopTree,
                WorkerOperation.Forage)]
            [ValidateNotDefault] public ItemDeliveryMethod itemDeliveryMethod;

            [EnableIfAny(nameof(desiredOperation), 
                WorkerOperation.PlacePropWithoutItem, 
                WorkerOperation.PlacePropWithItem)]
            [ValidateNotNull] public PropDefinition usedProp;
            
            /// <summary>
            /// Elements are annotated as never null.
            /// </summary>
            [ItemNotNull] public List<BuildingDefinition> auxiliaryBuildings;
            
            public List<ConditionEntry> conditions;
            
            /// <summary>
            /// Keeps values saved under the older name canAbandonEarly.
            /// </summary>
            [FormerlySerializedAs("canAbandonEarly")] public bool canAbandonEarlyToChangeProducedItem;
            
            /// <summary>
            /// Editable only when the step has a positive workDuration.
            /// </summary>
            [EnableIfGreaterThan(nameof(workDuration), 0f)]
            [ValidateNotDefault] public ProductivityEffect productivityEffect;
            
            /// <summary>
            /// Loaded from data saved as extraSprites as well as the current name.
            /// </summary>
            [FormerlySerializedAs("extraSprites"), ValidateNotNull]
            public List<StepSpriteEntry> stepSprites;
            
            public string customAnimation;
            [ValidateNotEmpty, EnableIfAny(nameof(desiredOperation), 
                WorkerOperation.Operate, 
                WorkerOperation.ConsumeItem, 
                WorkerOperation.ConvertItem, 
                WorkerOperation.ProduceItem,
                WorkerOperation.PracticeMelee,
                WorkerOperation.PracticeRanged)]
            public string unitAnimation;
            
            public List<EffectSetup> effects;
            
            public StepHudOperationDisplay hudOperationDisplay;
            
            /// <summary>
            /// Names the following step by its Step value rather than by list position, so
            /// reordering the steps list does not change the chain.
            /// </summary>
            public Step nextStep;

            /// <summary>
            /// Time one run of the step takes. Worker-driven actuations return workDuration;
            /// AutomatedTimed returns one progression's share, e.g. automationDuration 6 with
            /// progressions 3 gives 2. None and Passive fall to the default branch and throw
            /// ArgumentOutOfRangeException.
            /// </summary>
            public float GetDuration()
            {
                switch (actuation)
                {
                    case Actuation.RequestedAsAuxiliary:
                        return workDuration;
                    case Actuation.AutomatedTimed:
                        return automationDuration / progressions;
                    case Actuation.Requested:
                        return workDuration;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// One item produced by a step. item is enabled only when selection is AsSpecified, so an
        /// entry with another selection carries no item of its own.
        /// </summary>
        [Serializable]
        public class StepOutputEntry
        {
            [ValidateNotDefault] public OutputItemSelection selection;
            
            [ValidateNotNull, EnableIf(nameof(selection), OutputItemSelection.AsSpecified)] 
            public ItemDefinition item;

            public OutputCondition condition;
        }

        /// <summary>
        /// One condition of a step. conditionItem is enabled for HasInputItem and
        /// SelectedProductionItem, and tileSurface only for TileSurfaceType; other conditions use
        /// neither.
        /// </summary>
        [Serializable]
        public class ConditionEntry
        {
            [ValidateNotDefault] public Condition condition;
            
            [EnableIfAny(nameof(condition), Condition.HasInputItem, Condition.SelectedProductionItem)] 
            [ValidateNotNull] public ItemDefinition conditionItem;
            
            [EnableIf(nameof(condition), Condition.TileSurfaceType)]
            public TileSurface tileSurface;
        }
        
        public enum ProductivityEffect
        {
            None = 0,
            Unaffected = 1,
            Adjusted = 10
        }
        
        public enum OutputItemUsage
        {
            None = 0,
            NormalOutput = 1
        }
        
        public enum Designation
        {
            None = 0,
            
            Lumberjack = 10,
            Sawmill = 11,
            Forester = 12,
            Arborist = 13,
            TreeNursery = 14,
            CoalMaker = 15,
            CoalKiln = 16,
            Mine = 17,
            Mason = 18,
            Woodcutter = 19,
            Quarry = 20,
            Brickyard = 21,
            Brickworks = 22,
            BrickKiln = 23,
            SawHorse = 24,
            GroutMixer = 25,
            BrickMoulder = 26,
            Glassblower = 27,
            GlassKiln = 28,
            
            ClayPit = 30,
            SandPit = 31,
            
            
            Farm = 40,
            CropField = 41,
            
            Ranch = 43,
            AnimalPen = 44,
            
            
            Windmill = 51,
            Bakery = 52,
            Butcher = 53,
            Smokehouse = 54,
            DryingRack = 55,
            Oven = 56,
            Armory = 57,
            Warehouse = 58,
            Granary = 59,
            Brewery = 60,
            Tavern = 61,
            Well = 62,
            BrewingVat = 63,
            Forager = 64,
            
            
            Smeltery = 73,
            Furnace = 74,
            Smith = 75,
            Forge = 76,
            Bowyer = 77,
            
            
            Barracks = 80,
            PracticeDummy = 81,
            PracticeTarget = 82,
            
            
            PulpMill = 90,
            PaperMill = 91,
            PulpVat = 92,
            PaperRoller = 93,
            Bookbinder = 94,
            Scribe = 95,
            
            
            TownHall = 100,
            House = 101,
            Library = 102,
            MarketSquare = 103,
            MarketStall = 104,
            
            
            Gardener = 110,
            GardenPlot = 111,
            Herbalist = 112,
            Healer = 113,
            
            
            Florist = 120,
            Beekeeper = 121,
            Beehive = 122,
            HoneyPress = 123,
            
            
            Dockmaster = 130,
            Pier = 131,
            
            
            Tailor = 140,
            SewingDesk = 141,
            CardingMill = 142,
            CardingMachine = 143,
            SpinningMule = 144,
            TextileMill = 145,
            Loom = 146,
            
            
            Pyre = 150,
            Mortuary = 151,
            Graveyard = 152,
            
            
            Watchtower = 160,
            
            
            Monument = 170
        }
        
        public enum AccessLayout 
        {
            None = 0,
            FullyWalkable = 1,
            FrontEntrance = 2,
            FrontRightEntrance = 3,
            FrontLeftEntrance = 4,
        }
        
        [Serializable]
        public class AuxiliaryEntry
        {
            [ValidateNotNull]
            public BuildingDefinition building;
            public ItemDefinition productionSelection;
            [HorizontalGroup("Sprites", 0, 0, 0, 0)]
            public Sprite sprite;
            [HorizontalGroup("Sprites", 0, 0, 0, 0)]
            public Sprite itemSprite;
            [ValidateCodexText]
            public string displayName;
        }

        /// <summary>
        /// Sprites for one step, each tied to the pending production item it stands for.
        /// </summary>
        [Serializable]
        public class StepSpriteEntry
        {
            [ValidateNotEmpty]
            public List<StepSprite> entries;

            /// <summary>
            /// Scans entries in order and returns the first sprite whose pendingProduction equals
            /// the argument under ==, so a null argument picks an entry whose pendingProduction is
            /// null. If nothing matches, the loop ends and null is returned.
            /// </summary>
            [NotNull, Pure]
            public Sprite GetSpriteFor([CanBeNull]ItemDefinition productionItem)
            {
                foreach (var entry in entries)
                {
                    if (entry.pendingProduction == productionItem)
                        return entry.sprite;
                }

                return null;
            }
        }
        
        /// <summary>
        /// pendingProduction may be left empty to serve the null case in GetSpriteFor; it also
        /// loads data saved as productionSelection.
        /// </summary>
        [Serializable]
        public class StepSprite
        {
            [ValidateNotNull]
            public Sprite sprite;
            [FormerlySerializedAs("productionSelection")]
            public ItemDefinition pendingProduction;
        }

        /// <summary>
        /// Key that BuildingDefinitions.GetDefinition matches on; that list is validated so each
        /// non-default value is used once.
        /// </summary>
        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation;

        [ValidateNotNegative]
        public int revision;

        [ValidateNotEmpty]
        public string displayName;
        
        [ValidateNotEmpty]
        public string displayNamePlural;

        [TextArea(3, 10), ValidateNotEmpty, ValidateCodexText]
        public string displayDescription;
        [ValidateNotNull]
        public BuildingWorldObject prefab;

        /// <summary>
        /// constructionCost picks a row of the shared cost table that Initialize expands; None
        /// skips the expansion and leaves both material lists null.
        /// </summary>
        [EnableIf(nameof(constructable))]
        public Requirements requirements;

        [EnableIf(nameof(constructable)), ValidateNotDefault]
        public ConstructionCosts.ConstructionCost constructionCost;

        /// <summary>
        /// Defaults to true; requirements, constructionCost and deconstructable are editable only
        /// while it is set.
        /// </summary>
        public bool constructable = true;
        
        [EnableIf(nameof(constructable))]
        public bool deconstructable = true;
        
        
        public bool unique;
        
        public Sprite sprite;
        
        public bool sided;
        
        /// <summary>
        /// When sided is set, the list is validated to hold exactly six sprites.
        /// </summary>
        [EnableIf("sided"), ValidateSize(6)]
        public List<Sprite> sideSprites;

        /// <summary>
        /// Editable only when embedCapacity is above zero.
        /// </summary>
        [EnableIfGreaterThan(nameof(embedCapacity), 0f)]
        public List<Sprite> embedSprites;
        
        [ValidateNotNull]
        public Sprite constructionSprite;
        
        [ValidateNotNull]
        public Sprite deconstructionSprite;
        
        [ValidateNotDefault]
        public ConstructionVisuals constructionVisuals;

        public WorldObjectShadows.ShadowSetup shadowSetup;
        /// <summary>
        /// Needed only for the FromShapeTemplate shadow setup.
        /// </summary>
        [EnableIf(nameof(shadowSetup), WorldObjectShadows.ShadowSetup.FromShapeTemplate)]
        [ValidateNotDefault]
        public WorldObjectShadows.ShadowShapeTemplate shadowShapeTemplate;

        public ExtraWorldObject.Designation extraWorldObject;

        /// <summary>
        /// Defaults to one slot and may not be negative.
        /// </summary>
        [ValidateNotNegative]
        public int numberOfSlots = 1;
        
        public List<TileDefinition> requiredFoundations; 
        
        [ValidateNotDefault]
        public AccessLayout accessLayout;
        public Vector2 operationLocationOffset;

        public InputItemUsage inputItemUsage;
        
        /// <summary>
        /// Used only with NormalInput: at most three entries, each with a distinct item. It still
        /// loads data saved as wantedItems.
        /// </summary>
        [FormerlySerializedAs("wantedItems"), 
         EnableIf(nameof(inputItemUsage), InputItemUsage.NormalInput),
         ValidateAllValuesUnique(nameof(InputEntry.item)), 
         ValidateSizeNotGreaterThan(3)]
        public List<InputEntry> inputItems;
        
        [ValidateNotDefault]
        public OutputItemUsage outputItemUsage;
        
        [EnableIf(nameof(inputItemUsage), InputItemUsage.NormalInput),
         ValidateAllValuesUnique(nameof(OutputEntry.item))]
        public List<OutputEntry> outputItems;
        
        public List<AuxiliaryEntry> auxiliaryBuildings;
        
        /// <summary>
        /// These auxiliary settings are editable only when auxiliaryBuildings has at least one
        /// entry.
        /// </summary>
        [EnableIfCollectionSizeBiggerThan(nameof(auxiliaryBuildings), 0), ValidateNotDefault]
        public AuxiliaryUsage auxiliaryUsage;
        
        [ValidateNotNegative, EnableIfCollectionSizeBiggerThan(nameof(auxiliaryBuildings), 0)] 
        public int auxiliaryBuildingRange;
        
        [EnableIfCollectionSizeBiggerThan(nameof(auxiliaryBuildings), 0), FormerlySerializedAs("canToggleIndividualProduction")] 
        public bool canToggleIndividualAuxiliaries;
        
        /// <summary>
        /// Validated to be greater than operationMinRange, and neither may be negative.
        /// </summary>
        [ValidateGreaterThan(nameof(operationMinRange)), ValidateNotNegative] 
        public int operationMaxRange;
        [ValidateNotNegative] 
        public int operationMinRange;
        
        public bool operationLocationAdjustable;
        [EnableIf(nameof(operationLocationAdjustable))] 
        public int operationLocationRange;
        
        [ValidateNotNull] 
        public List<ItemDefinition> multipleProducableItems;
        
        public int minDistanceToSimilar = 0;
        
        /// <summary>
        /// Each entry must use a distinct Step value, which keeps nextStep references unambiguous.
        /// </summary>
        [ValidateAllValuesUnique(nameof(StepEntry.step))]
        public List<StepEntry> steps;
        
        [EnableIfCollectionSizeBiggerThan(nameof(steps), 0)]
        public bool displayOperationProgressInHud;
        
        [ValidateNotNegative] 
        public int unitLimitIncrease;

        /// <summary>
        /// Happiness production and consumption gate each other: producesHappiness is editable only
        /// while happinessConsumption is None, and happinessConsumption is disabled while
        /// producesHappiness is set.
        /// </summary>
        [EnableIf(nameof(happinessConsumption), BuildingDefinition.HappinessConsumption.None)] 
        public bool producesHappiness = false;

        [EnableIf(nameof(producesHappiness)), ValidateNotDefault]
        public HappinessProduction happinessProduction;
        
        [EnableIf(nameof(producesHappiness)), ValidatePositive] 
        public int happinessCapacity;
        public bool happinessIsAllocated;
        [EnableIf(nameof(happinessIsAllocated)), ValidatePositive] 
        public int happinessAllocation;
        /// <summary>
        /// Required to be positive only for the Allocated production mode.
        /// </summary>
        [EnableIf(nameof(happinessProduction), HappinessProduction.Allocated), ValidatePositive] 
        public float happinessDuration;
        
        [TextArea(1, 3), EnableIf(nameof(producesHappiness)), ValidateNotEmpty, ValidateCodexText] 
        public string happinessUnfilledPointText;
        [TextArea(1, 3), EnableIf(nameof(producesHappiness)), ValidateNotEmpty, ValidateCodexText] 
        public string happinessFilledPointText;

        [DisableIf(nameof(producesHappiness))]
        public HappinessConsumption happinessConsumption;

        /// <summary>
        /// Used only when inputs are stored rather than consumed, i.e. with ForStorage.
        /// </summary>
        [EnableIf(nameof(inputItemUsage), InputItemUsage.ForStorage), ValidatePositive] 
        public int storageSpace;
        
        public List<ItemDefinition> storableItems;

        public SuppliedItem wantedSupplies;

        public int embedCapacity;

        public AnimationSetup animationSetup;
        [ValidateNotDefault]
        public AnimationSpriteUsage animationSpriteUsage;
        /// <summary>
        /// Also loads data saved as extraSpriteUsage.
        /// </summary>
        [FormerlySerializedAs("extraSpriteUsage"), ValidateNotDefault]
        public StepSpriteUsage stepSpriteUsage;

        /// <summary>
        /// Built by Initialize instead of loaded from the asset; NonSerialized keeps Unity from
        /// storing them, so they are rebuilt after each load.
        /// </summary>
        [NonSerialized]
        public List<(ItemDefinition, int)> constructionMaterials;
        [NonSerialized]
        public List<(ItemDefinition, int)> deconstructionMaterials;

        /// <summary>
        /// Reads the shared cost table from DefinitionManager.Instance, looks up this building's
        /// row, and keeps only materials with a positive amount. E.g. materials [A, B, C] with
        /// constructAmounts [2, 0, 5] give constructionMaterials [(A, 2), (C, 5)]. Each call
        /// replaces both lists.
        /// </summary>
        public void Initialize()
        {
            if (constructionCost != ConstructionCosts.ConstructionCost.None)
            {
                var constructionCosts = DefinitionManager.Instance.constructionCosts;

                var entry = constructionCosts.GetEntry(constructionCost);

                constructionMaterials = new List<(ItemDefinition, int)>();

                // Walks the shared material list by index and reads the row's amount arrays at the
                // same positions, so those arrays must be at least as long as materials; zero or
                // negative amounts are skipped.
                for (int i = 0; i < constructionCosts.materials.Count; i++)
                {
                    if (entry.constructAmounts[i] > 0)
                    {
                        constructionMaterials.Add((constructionCosts.materials[i], entry.constructAmounts[i]));
                    }
                }
                
                // Same filtering for deconstructAmounts, producing an independent list that may
                // hold different materials than the construction list.
                deconstructionMaterials = new List<(ItemDefinition, int)>();

                for (int i = 0; i < constructionCosts.materials.Count; i++)
                {
                    if (entry.deconstructAmounts[i] > 0)
                    {
                        deconstructionMaterials.Add((constructionCosts.materials[i], entry.deconstructAmounts[i]));
                    }
                }
            }
        }
    }
}
