/*
 * Shows a town summary panel of seven sections: population, happiness, knowledge, food, tools,
 * clothing and weapons. Initialized gives each section a caption builder and a description
 * builder. GameplayInitialize stores the World that all later reads use. After that, each
 * ManagedUpdate runs UpdateLabels, which redraws a section's short value only when the numbers
 * behind it have changed since the last draw. The description builders assemble longer multi-line
 * text with bracket tags and pass it through CodexManager.GetFormattedText; the static helpers at
 * the end build the shared item-location and storage-building summaries.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class OverviewHudPanel : HudPanel
    {
        /// <summary>
        /// The seven sections are assigned in the inspector from this panel's child objects.
        /// Initialized wires each one to its builders, and UpdateLabels writes its value and icon.
        /// </summary>
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection populationSection;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection happinessSection;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection knowledgeSection;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection foodSection;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection toolsSection;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection clothingSection;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public OverviewSection weaponsSection;

        /// <summary>
        /// Set by GameplayInitialize and read without a null check by UpdateLabels and every
        /// description builder, so it must be assigned before the first ManagedUpdate.
        /// </summary>
        private World _world;
        /// <summary>
        /// The values last written to each section. UpdateLabels compares the live world values
        /// against them so a section is redrawn only on change; ResetCachedValues sets them all to
        /// -1.
        /// </summary>
        private int _lastVillagerCount;
        private int _lastVillagerLimit;
        private int _lastFoodCount;
        private int _lastTotalHappiness;
        private int _lastMaxHappiness;
        private int _lastKnowledgeAmountInt;
        private int _lastToolCount;
        private int _lastClothingCount;
        private int _lastWeaponCount;

        /// <summary>
        /// Each section gets this panel plus a pair of method groups that build its caption and its
        /// description; the section itself decides when to call them.
        /// </summary>
        public override void Initialized()
        {
            populationSection.Initialize(
                this, GetPopulationCaption, GetPopulationDescription);

            happinessSection.Initialize(
                this, GetHappinessCaption, GetHappinessDescription);

            knowledgeSection.Initialize(
                this, GetKnowledgeCaption, GetKnowledgeDescription);

            foodSection.Initialize(
                this, GetFoodCaption, GetFoodDescription);

            toolsSection.Initialize(
                this, GetToolCaption, GetToolDescription);

            clothingSection.Initialize(
                this, GetClothingCaption, GetClothingDescription);

            weaponsSection.Initialize(
                this, GetWeaponCaption, GetWeaponDescription);
        }

        /// <summary>
        /// The label refresh happens every managed update, but it is cheap when nothing changed
        /// because UpdateLabels compares against the cached values first.
        /// </summary>
        public override void ManagedUpdate(float deltaTime)
        {
            UpdateLabels();
        }

        /// <summary>
        /// Clearing the caches here makes the first update after the panel opens redraw every
        /// section whose value is not -1.
        /// </summary>
        protected override void Opening()
        {
            ResetCachedValues();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
        }

        /// <summary>
        /// The order matters: the world is stored first, then the caches are cleared, then labels
        /// are drawn at once. Without the reset, a value that matched a stale cache entry would
        /// never be drawn.
        /// </summary>
        public override void GameplayInitialize(World world)
        {
            _world = world;
            ResetCachedValues();
            UpdateLabels();
        }

        /// <summary>
        /// The caches are cleared only, so the redraw happens on the next ManagedUpdate rather than
        /// here.
        /// </summary>
        public override void GameplayOptionsChanged()
        {
            ResetCachedValues();
        }

        /// <summary>
        /// Each block redraws one section only when the world value differs from its cache entry,
        /// then stores the new value. The three item sections first check their requirements and
        /// are hidden when the requirements are not met.
        /// </summary>
        private void UpdateLabels()
        {
            // The section is redrawn when either the count or the limit moves; for example, 7
            // villagers with a limit of 10 shows "7 / 10". The icon is Bad only while the world
            // reports Homeless.
            if (_world.Units.VillagerCount != _lastVillagerCount ||
                _world.VillagerLimit != _lastVillagerLimit)
            {
                populationSection.Display(
                    $"{_world.Units.VillagerCount} / {_world.VillagerLimit}",
                    _world.Population == WorldPopulation.Homeless ?
                        OverviewSection.IconDesignation.Bad : OverviewSection.IconDesignation.Normal);
                _lastVillagerCount = _world.Units.VillagerCount;
                _lastVillagerLimit = _world.VillagerLimit;
            }

            // The icon maps Starving to Bad, Low to Normal, and any other food state to Good.
            if (_world.FoodCount != _lastFoodCount)
            {
                foodSection.Display(
                    _world.FoodCount.ToString(),
                    _world.Food == WorldFood.Starving ?
                        OverviewSection.IconDesignation.Bad :
                        _world.Food == WorldFood.Low ?
                            OverviewSection.IconDesignation.Normal : OverviewSection.IconDesignation.Good);
                _lastFoodCount = _world.FoodCount;
            }

            // The max part is shown only when MaxHappiness is positive, so 12 with a max of 20
            // reads "12 / 20", and 12 with a max of 0 reads "12". The icon steps from Great for
            // Highest, through Good, Normal and Bad, down to Horrible for Lowest.
            if (_world.TotalHappiness != _lastTotalHappiness ||
                _world.MaxHappiness != _lastMaxHappiness)
            {
                happinessSection.Display(
                    $"{_world.TotalHappiness}{(_world.MaxHappiness > 0 ? $" / {_world.MaxHappiness}" : "")}",
                    _world.Happiness == WorldHappiness.Highest ?
                        OverviewSection.IconDesignation.Great :
                        _world.Happiness == WorldHappiness.High ?
                            OverviewSection.IconDesignation.Good :
                            _world.Happiness == WorldHappiness.Low ?
                                OverviewSection.IconDesignation.Bad :
                                _world.Happiness == WorldHappiness.Lowest ?
                                    OverviewSection.IconDesignation.Horrible : OverviewSection.IconDesignation.Normal);
                _lastTotalHappiness = _world.TotalHappiness;
                _lastMaxHappiness = _world.MaxHappiness;
            }

            if (_world.KnowledgeAmountInt != _lastKnowledgeAmountInt)
            {
                knowledgeSection.Display(
                    _world.KnowledgeAmountInt.ToString(),
                    OverviewSection.IconDesignation.Normal);
                _lastKnowledgeAmountInt = _world.KnowledgeAmountInt;
            }

            // While requirements are unmet, Hide runs on every update and the cached tool count is
            // left as it was.
            if (toolsSection.requirements.Met(_world))
            {
                if (_world.Items.ToolCount != _lastToolCount)
                {
                    toolsSection.Display(
                        _world.Items.ToolCount.ToString(),
                        OverviewSection.IconDesignation.Normal);
                    _lastToolCount = _world.Items.ToolCount;
                }
            }
            else
            {
                toolsSection.Hide();
            }

            if (clothingSection.requirements.Met(_world))
            {
                if (_world.Items.ClothingCount != _lastClothingCount)
                {
                    clothingSection.Display(
                        _world.Items.ClothingCount.ToString(),
                        OverviewSection.IconDesignation.Normal);
                    _lastClothingCount = _world.Items.ClothingCount;
                }
            }
            else
            {
                clothingSection.Hide();
            }

            if (weaponsSection.requirements.Met(_world))
            {
                if (_world.Items.WeaponCount != _lastWeaponCount)
                {
                    weaponsSection.Display(
                        _world.Items.WeaponCount.ToString(),
                        OverviewSection.IconDesignation.Normal);
                    _lastWeaponCount = _world.Items.WeaponCount;
                }
            }
            else
            {
                weaponsSection.Hide();
            }
        }

        /// <summary>
        /// Captions go through the same formatter as descriptions, but with false as its second
        /// argument, while descriptions pass true.
        /// </summary>
        private string GetPopulationCaption()
        {
            return CodexManager.Instance.GetFormattedText("Population", false);
        }

        /// <summary>
        /// Builds the population tooltip in stages: the current count, the housing per provider, a
        /// low-food spawn warning, occupation counts, and a breakdown of what villagers are doing.
        /// </summary>
        private string GetPopulationDescription()
        {
            string description = "";

            description += "Current population: " + _world.Units.VillagerCount;
            description += Environment.NewLine + Environment.NewLine;

            var housingProviders =
                _world.HousingProvidingBuildings;
            // This stays true until some provider with at least one building is found. It both
            // prints the housing header once and detects the case where no housing exists at all.
            bool firstPopulation = true;
            foreach (var housingProvider in housingProviders)
            {
                if (housingProvider.buildings.Count > 0)
                {
                    if (firstPopulation)
                    {
                        description += $"Available housing ({_world.VillagerLimit}):";

                        firstPopulation = false;
                    }

                    // Ready buildings count as available and every other state counts as pending.
                    // For example, 3 ready and 1 still building gives "x 3 (+1)"; the "(+n)"
                    // suffix appears only when n is above zero.
                    var availableBuildings = housingProvider.buildings.Count(b => b.CurrentState == BaseBuilding.State.Ready);
                    var unavailableBuildings = housingProvider.buildings.Count - availableBuildings;
                    description += $"{Environment.NewLine}* {housingProvider.housing} from [B={housingProvider.definition.designation}] x {availableBuildings}{(unavailableBuildings > 0 ? $" (+{unavailableBuildings})" : "")}";
                }
            }

            if (firstPopulation)
            {
                description += "No housing available!";
            }

            if (_world.Food == WorldFood.Low)
            {
                description += Environment.NewLine + Environment.NewLine;
                description +=
                    $"New villagers will not spawn while food stores are low (<{DefinitionManager.Instance.globalValues.minFoodStoredToSpawnUnit}).";
            }

            // This is a deferred query over units whose definition is Villager; it is enumerated
            // again by each Count and CountDistinct below, so each use sees the current units.
            var villagers = _world.Units.Entities.Where(u => u.UnitDefinition.designation == UnitDefinition.Designation.Villager);

            description += Environment.NewLine + Environment.NewLine;

            description += "Occupations:";

            description +=
                $"{Environment.NewLine}* Carriers: {_world.TaskManager.CarrierCount} / min {_world.TaskManager.ProfessionProportions.minCarriers}";

            description +=
                $"{Environment.NewLine}* Workers: {_world.TaskManager.WorkerCount}";

            // Idle workers are villagers whose profession is Worker and who have no task; this is
            // counted separately from TaskManager.WorkerCount.
            var idleWorkerCount =
                villagers.Count(u =>
                    u.CurrentProfession == UnitProfession.Worker && !u.HasTask);

            description += $" (idle: {idleWorkerCount})";

            description +=
                $"{Environment.NewLine}* Builders: {_world.TaskManager.BuilderCount} / max {_world.TaskManager.ProfessionProportions.maxBuilders}";

            // The Other line appears when other professions are either filled or queued, so it can
            // read "Other: 0" while such tasks are waiting.
            if (_world.TaskManager.OtherProfessionCount > 0 || _world.TaskManager.QueuedOtherProfessionTaskCount > 0)
            {
                description += $"{Environment.NewLine}* Other: {_world.TaskManager.OtherProfessionCount}";
            }

            description += Environment.NewLine + Environment.NewLine;

            description += "Tasks:";

            // CountDistinct is used as yielding pairs of one representative villager and the
            // number sharing its CurrentWorkPurpose. The switch reads the purpose back from that
            // representative.
            var taskGroups = villagers.CountDistinct(true, u => u.CurrentWorkPurpose);
            foreach (var taskGroup in taskGroups)
            {
                var unit = taskGroup.Item1;
                var count = taskGroup.Item2;

                switch (unit.CurrentWorkPurpose)
                {
                    case UnitWorkPurpose.Idling:
                        description += $"{Environment.NewLine}* {count} idling";
                        break;
                    case UnitWorkPurpose.Delivering:
                        description += $"{Environment.NewLine}* {count} delivering items";
                        break;
                    case UnitWorkPurpose.Constructing:
                        description += $"{Environment.NewLine}* {count} constructing buildings";
                        break;
                    case UnitWorkPurpose.Working:
                        description += $"{Environment.NewLine}* {count} working at buildings";
                        break;
                    case UnitWorkPurpose.WaitingForWork:
                        description += $"{Environment.NewLine}* {count} waiting for work at buildings";
                        break;
                    // Any work purpose without a matching case throws, so a new purpose value
                    // needs its own line here.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        private string GetFoodCaption()
        {
            return CodexManager.Instance.GetFormattedText("Food", false);
        }

        /// <summary>
        /// Lists every item kind a granary can store and skips kinds with no items. It then adds
        /// granary storage buildings, the consumption rate, and the low-food spawn warning.
        /// </summary>
        private string GetFoodDescription()
        {
            string description = "";

            var granaryDefinition =
                DefinitionManager.Instance.buildingDefinitions.GetDefinition(BuildingDefinition.Designation.Granary);
            bool food = false;
            foreach (var storableItem in granaryDefinition.storableItems)
            {
                // Passing false makes empty kinds return null rather than a "none available" line,
                // which lets the loop tell whether any food exists at all.
                var itemAmountInfo = MakeItemAmountInfo(_world, storableItem, false);
                if (itemAmountInfo != null)
                {
                    description += itemAmountInfo + Environment.NewLine + Environment.NewLine;

                    food = true;
                }
            }

            if (!food)
            {
                // This assignment only happens when no kind produced text, so description is still
                // empty and nothing is lost.
                description = "No food available! Villagers are starving and will die." + Environment.NewLine + Environment.NewLine;
            }

            description +=
                MakeStorageBuildingInfo(_world, BuildingDefinition.Designation.Granary);

            description += Environment.NewLine + Environment.NewLine;

            // The rate is multiplied by 60 and shown with one decimal for the "/min" label; for
            // example, 0.05 becomes "3.0/min".
            description += "Consuming: " + (_world.FoodConsumption * 60f).ToString("F1") + "/min";

            if (_world.Food == WorldFood.Low)
            {
                description += Environment.NewLine + Environment.NewLine;
                description +=
                    $"New villagers will not spawn while food stores are low (<{DefinitionManager.Instance.globalValues.minFoodStoredToSpawnUnit}).";
            }

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        private string GetHappinessCaption()
        {
            return CodexManager.Instance.GetFormattedText("Happiness", false);
        }

        /// <summary>
        /// Builds the happiness tooltip from the current level and sentiment, the maximum, the
        /// contribution of each happiness provider, the overpopulation and homelessness penalties,
        /// and the resulting worker productivity.
        /// </summary>
        private string GetHappinessDescription()
        {
            string description = "";

            // The suffix is appended to the happiness tag: Highest gives "++", High "+", Low "-",
            // Lowest "--", and any other level gives an empty suffix.
            string happinessSign =
                _world.Happiness == WorldHappiness.Highest ? "++" :
                _world.Happiness == WorldHappiness.High ? "+" :
                _world.Happiness == WorldHappiness.Low ? "-" :
                _world.Happiness == WorldHappiness.Lowest ? "--" : "";

            description += $"Current: [C=happiness{happinessSign}] " + _world.TotalHappiness;

            description += Environment.NewLine + "Sentiment: " +
                           (_world.Happiness == WorldHappiness.Highest ? "Euphoric" :
                               _world.Happiness == WorldHappiness.High ? "Happy" :
                               _world.Happiness == WorldHappiness.Low ? "Unhappy" :
                               _world.Happiness == WorldHappiness.Lowest ? "Miserable" : "Content");

            // The same variable is reused for the maximum's sign: positive gives "+", negative
            // "-", and zero gives an empty string.
            happinessSign = _world.MaxHappiness > 0 ? "+" :
                _world.MaxHappiness < 0 ? "-" : "";
            description +=
                $"{Environment.NewLine}Maximum: [C=happiness{happinessSign}] {_world.MaxHappiness}";

            var happinessProviders = _world.HappinessProvidingBuildings;

            // The provider block and its leading blank line are added only when at least one
            // provider owns a building.
            if (happinessProviders.Any(b => b.buildings.Count > 0))
            {
                description += Environment.NewLine + Environment.NewLine;

                bool firstHappiness = true;
                foreach (var happinessProvider in happinessProviders)
                {
                    if (happinessProvider.buildings.Count > 0)
                    {
                        if (!firstHappiness)
                        {
                            description += Environment.NewLine + Environment.NewLine;
                        }

                        // Per provider, the sign is "+" only for positive current happiness; zero
                        // and negative values get no suffix.
                        happinessSign = happinessProvider.currentHappiness > 0 ? "+" : "";

                        // Allocated providers also report the population they serve, as covered
                        // villagers over the total. When potential exceeds max, the excess is
                        // shown; for example, a potential of 12 with a max of 8 gives "(4 points
                        // limited by population)".
                        if (happinessProvider.definition.happinessIsAllocated)
                        {
                            var availableBuildings = happinessProvider.buildings.Count(b => b.CurrentState == BaseBuilding.State.Ready);
                            var unavailableBuildings = happinessProvider.buildings.Count - availableBuildings;
                            description += $"{happinessProvider.currentHappiness} [C=happiness{happinessSign}] / {happinessProvider.maxHappiness} from [B={happinessProvider.definition.designation}] x {availableBuildings}{(unavailableBuildings > 0 ? $" (+{unavailableBuildings})" : "")}";
                            description += $"{Environment.NewLine}Serving population {happinessProvider.coveredPopulation} / {_world.Units.VillagerCount}";

                            if (happinessProvider.potentialHappiness > happinessProvider.maxHappiness)
                            {
                                var unallocatedHappiness = happinessProvider.potentialHappiness - happinessProvider.maxHappiness;
                                description += $"{Environment.NewLine}({unallocatedHappiness} points limited by population)";
                            }
                        }
                        else
                        {
                            // Non-unique providers show a building count with a pending suffix.
                            // Unique providers print a line only when at least one building is
                            // Ready, and then without a count.
                            if (!happinessProvider.definition.unique)
                            {
                                var availableBuildings = happinessProvider.buildings.Count(b => b.CurrentState == BaseBuilding.State.Ready);
                                var unavailableBuildings = happinessProvider.buildings.Count - availableBuildings;
                                description += $"{happinessProvider.currentHappiness} [C=happiness{happinessSign}] from [B={happinessProvider.definition.designation}]";
                                description += $" x {availableBuildings}{(unavailableBuildings > 0 ? $" (+{unavailableBuildings})" : "")}";
                            }
                            else if (happinessProvider.buildings.Count(b => b.CurrentState == BaseBuilding.State.Ready) > 0)
                            {
                                description += $"{happinessProvider.currentHappiness} [C=happiness{happinessSign}] from [B={happinessProvider.definition.designation}]";
                            }
                        }

                        // This is set for any provider with buildings, including a unique one that
                        // printed nothing, so the next printed provider is still preceded by a
                        // blank line.
                        firstHappiness = false;
                    }
                }
            }

            // Each penalty block appears only when its value is negative, followed by the global
            // settings that explain the rule.
            if (_world.OverpopulationHappiness < 0)
            {
                description += Environment.NewLine + Environment.NewLine;
                description += $"{_world.OverpopulationHappiness} [C=happiness-] from high population";
                description +=
                    $"{Environment.NewLine}(Every {DefinitionManager.Instance.globalValues.numberOfVillagersForUnhappiness} [U=Villager$] beyond first {DefinitionManager.Instance.globalValues.minNumberOfVillagersForUnhappiness} reduce happiness by 1 point)";
            }

            if (_world.HomelessnessHappiness < 0)
            {
                description += Environment.NewLine + Environment.NewLine;
                description += $"{_world.HomelessnessHappiness} [C=happiness-] from housing deficit";
                description +=
                    $"{Environment.NewLine}(Every {DefinitionManager.Instance.globalValues.numberOfHomelessForUnhappiness} [U=Villager$] with no housing reduce happiness by 1 point)";
            }

            description += Environment.NewLine + Environment.NewLine;

            // Productivity is floored to a whole percent; for example, 0.876 shows "87 %". The
            // explanation line is skipped only when productivity equals exactly 1.
            description += "Worker productivity: " + Mathf.FloorToInt(_world.Productivity * 100f) + " %";

            if (_world.Productivity < 1f)
            {
                description += Environment.NewLine +
                               "(Low happinness causes a drop in productivity)";
            }
            else if (_world.Productivity > 1f)
            {
                description += Environment.NewLine +
                               "(High happinness causes an increase in productivity)";
            }

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        private string GetKnowledgeCaption()
        {
            return CodexManager.Instance.GetFormattedText("Knowledge", false);
        }

        private string GetKnowledgeDescription()
        {
            string description = "";

            description += "Current [C=knowledge$]: " + _world.KnowledgeAmountInt;

            // The hint to complete goals appears only while knowledge is zero and at least one
            // goal is active.
            if (_world.KnowledgeAmountInt == 0 &&
                _world.GoalManager.ActiveGoals.Count > 0)
            {
                description += Environment.NewLine;
                description += "Complete goals to earn more [C=knowledge].";
            }

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        private string GetToolCaption()
        {
            return CodexManager.Instance.GetFormattedText("[I=Tool$#]", false);
        }

        /// <summary>
        /// The default showZeroMessage of true means MakeItemAmountInfo returns either the item
        /// breakdown or a "none available" line here, never null. Storage is then limited to
        /// warehouses assigned to tools.
        /// </summary>
        private string GetToolDescription()
        {
            string description = MakeItemAmountInfo(_world, ItemDefinition.Designation.Tool);

            description += Environment.NewLine + Environment.NewLine;

            description +=
                MakeStorageBuildingInfo(_world, BuildingDefinition.Designation.Warehouse, ItemDefinition.Designation.Tool);

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        private string GetClothingCaption()
        {
            return CodexManager.Instance.GetFormattedText("[I=Clothing$#]", false);
        }

        private string GetClothingDescription()
        {
            string description = MakeItemAmountInfo(_world, ItemDefinition.Designation.Clothing);

            description += Environment.NewLine + Environment.NewLine;

            description +=
                MakeStorageBuildingInfo(_world, BuildingDefinition.Designation.Warehouse, ItemDefinition.Designation.Clothing);

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        private string GetWeaponCaption()
        {
            return CodexManager.Instance.GetFormattedText("Weapons", false);
        }

        /// <summary>
        /// Swords and bows are each summarized only when present. Armory storage is listed with no
        /// item filter, so each group also names the item it stores.
        /// </summary>
        private string GetWeaponDescription()
        {
            string description = "";

            var weaponsSword = MakeItemAmountInfo(_world, ItemDefinition.Designation.Sword, false);
            if (weaponsSword != null)
            {
                description += weaponsSword + Environment.NewLine + Environment.NewLine;
            }

            var weaponsBow = MakeItemAmountInfo(_world, ItemDefinition.Designation.Bow, false);
            if (weaponsBow != null)
            {
                description += weaponsBow + Environment.NewLine + Environment.NewLine;
            }

            if (weaponsSword == null && weaponsBow == null)
            {
                // This is reached only when both kinds returned null, so description is still
                // empty when it is replaced.
                description = "No weapons available." + Environment.NewLine + Environment.NewLine;
            }

            description += MakeStorageBuildingInfo(_world, BuildingDefinition.Designation.Armory);

            return CodexManager.Instance.GetFormattedText(description, true);
        }

        /// <summary>
        /// Splits buildings of one definition into three lists: Ready and assigned to an item that
        /// matches the filter, Ready with no item assigned, and Constructing. Buildings in any
        /// other state are in no list. Ready buildings assigned to an item other than the filter
        /// are left out entirely.
        /// </summary>
        private static string MakeStorageBuildingInfo(World world, BuildingDefinition.Designation designation,
            ItemDefinition.Designation item = ItemDefinition.Designation.None)
        {
            string storageInfo = "";

            var buildings = world.Buildings.Entities.Where(e => e.BuildingDefinition.designation == designation).ToList();

            // StorableItem is used as a truth value, so a building with no item assigned fails
            // here and counts as unassigned below.
            var storageBuildings =
                buildings.Where(e => e.CurrentState == BaseBuilding.State.Ready && e.StorableItem &&
                                     (item == ItemDefinition.Designation.None ||
                                      e.StorableItem.designation == item)).ToList();

            var unassignedBuildings =
                buildings.Where(e => e.CurrentState == BaseBuilding.State.Ready && !e.StorableItem).ToList();

            var constructingBuildings =
                buildings.Where(e => e.CurrentState == BaseBuilding.State.Constructing).ToList();

            if (storageBuildings.Count > 0)
            {
                // Storage buildings are grouped by their assigned item, and each group's first
                // building supplies the designation and storage space. For example, 2 granaries
                // for one item with a storageSpace of 10 print "* 2 x ... (20)".
                var groups = storageBuildings.CountDistinct(true, b => b.StorableItem);

                storageInfo += "Storage space";

                foreach (var group in groups)
                {
                    var building = group.Item1;
                    var count = group.Item2;

                    storageInfo += $"{Environment.NewLine}* {count} x [B={building.BuildingDefinition.designation}]";

                    // The item name is printed only for an unfiltered listing, because a filtered
                    // one already implies the item.
                    if (item == ItemDefinition.Designation.None)
                    {
                        storageInfo += $" for [I={building.StorableItem.designation}]";
                    }

                    storageInfo += $" ({building.BuildingDefinition.storageSpace * count})";
                }
            }

            if (unassignedBuildings.Count > 0)
            {
                // The first element supplies the designation; every building in the list shares it
                // because of the filter at the top.
                storageInfo +=
                    $"{Environment.NewLine}* {unassignedBuildings.Count} x [B={unassignedBuildings[0].BuildingDefinition.designation}] (unassigned)";
            }

            if (constructingBuildings.Count > 0)
            {
                storageInfo +=
                    $"{Environment.NewLine}* {constructingBuildings.Count} x [B={constructingBuildings[0].BuildingDefinition.designation}] (under construction)";
            }

            // The fallback message appears only when all three lists are empty.
            if (storageBuildings.Count == 0 && unassignedBuildings.Count == 0 && constructingBuildings.Count == 0)
            {
                storageInfo += "No storage buildings available!";
            }

            return storageInfo;
        }

        /// <summary>
        /// Resolves the designation to its definition and delegates to the definition overload; the
        /// result is null only when showZeroMessage is false and no such items exist.
        /// </summary>
        [Pure, CanBeNull]
        private static string MakeItemAmountInfo(World world, ItemDefinition.Designation designation,
            bool showZeroMessage = true)
        {
            return MakeItemAmountInfo(world,
                DefinitionManager.Instance.itemDefinitions.GetDefinition(designation), showZeroMessage);
        }

        /// <summary>
        /// Groups the items of one definition by their current state and prints a header with the
        /// total, then one line per state. For example, 5 items with 3 stored and 2 carried give
        /// "Available ... (5):" followed by those two lines, in the order CountDistinct yields
        /// them.
        /// </summary>
        [Pure, CanBeNull]
        private static string MakeItemAmountInfo(World world, ItemDefinition definition, bool showZeroMessage = true)
        {
            var items = world.Items.Entities.Where(i => i.ItemDefinition == definition).ToList();

            var groups = items.CountDistinct(true, i => i.CurrentState);

            if (groups.Any())
            {
                string foodInfo = $"Available [I={definition.designation}$] ({items.Count}):";

                foreach (var group in groups)
                {
                    var item = group.Item1;
                    var count = group.Item2;

                    switch (item.CurrentState)
                    {
                        case Item.State.OnGround:
                            foodInfo += $"{Environment.NewLine}* {count} laying around";
                            break;
                        case Item.State.CarriedByUnit:
                            foodInfo += $"{Environment.NewLine}* {count} being carried";
                            break;

                        // For input stock, the wording depends on the item: a weapon counts as
                        // ready for use, and anything else as awaiting processing.
                        case Item.State.StockedAtBuildingAsInput:
                            if (item.ItemDefinition.weapon)
                            {
                                foodInfo += $"{Environment.NewLine}* {count} ready for use";
                            }
                            else
                            {
                                foodInfo += $"{Environment.NewLine}* {count} awaiting processing";
                            }
                            break;
                        case Item.State.StockedAtBuildingAsOutput:
                            foodInfo += $"{Environment.NewLine}* {count} awaiting delivery";
                            break;
                        case Item.State.StockedAtBuildingAsStorage:
                            foodInfo += $"{Environment.NewLine}* {count} stored";
                            break;
                        // An item state without a case throws, so new states must be added to this
                        // switch.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return foodInfo;
            }

            // With no items, callers choose between a printable "none" line and null; the food and
            // weapon builders pass false and test for null.
            if (showZeroMessage)
            {
                return $"No [I={definition.designation}$] available.";
            }

            return null;
        }

        /// <summary>
        /// Setting every cache to -1 makes the next UpdateLabels redraw any section whose live
        /// value is not -1; a happiness total or maximum that is exactly -1 would still match.
        /// </summary>
        private void ResetCachedValues()
        {
            _lastVillagerCount = -1;
            _lastVillagerLimit = -1;
            _lastFoodCount = -1;
            _lastTotalHappiness = -1;
            _lastMaxHappiness = -1;
            _lastKnowledgeAmountInt = -1;
            _lastToolCount = -1;
            _lastClothingCount = -1;
            _lastWeaponCount = -1;
        }
    }
}
