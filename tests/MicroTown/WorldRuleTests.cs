/*
 * Runs whole worlds from WorldFixture through the game's own update to check rules for starvation,
 * tasks, deliveries and animations, and the HUD panels built over a world. Tests place tiles,
 * buildings, items and units directly, step the world with Run, RunUntil or single ManagedUpdate
 * calls, and assert on commands, task setups and counts. HUD tests build each panel's components
 * by hand, start CodexManager for text formatting, and open the panel in PanelManager's order.
 * StartInWorldManager saves a world to slot 0 and loads it back, for tests that need WorldManager
 * to hold the world.
 */
using System.Collections.Generic;
using System.Linq;
using MicroTown;
using QuickCoord;
using QuickPanel;
using QuickSaver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.MicroTownGame {
    [Collection("Engine")]
    public class WorldRuleTests : WorldFixture {
        [Fact]
        public void StarvationKillsAVillagerAndNeverAZombie() {
            // A fixed seed keeps the choice of victim repeatable.
            UnityEngine.Random.InitState(7);
            var world = NewWorld();
            var villager = world.Units.AddUnit(Villager, new Coord(1, 1));
            // Five zombies stand apart from the villager at (5,1) to (5,5); all of them are
            // expected to survive while the villager dies.
            var zombies = Enumerable.Range(0, 5).Select(i => world.Units.AddUnit(Zombie, new Coord(5, i + 1))).ToList();
            // Set on the shared global values after the units are placed, so one second of
            // starving is enough to kill.
            Definitions.globalValues.unitStarveTime = 1f;

            // One villager eats a food a second, and the world starts with one and stores none.
            Run(world, 3f);

            Assert.Equal(0, world.Units.VillagerCount);
            Assert.DoesNotContain(villager, world.Units.Entities);
            Assert.All(zombies, z => Assert.Contains(z, world.Units.Entities));
        }

        [Fact]
        public void QueuedTasksAreCountedByTheirProfession() {
            var world = NewWorld();
            // No units are added, so the single update can only queue the tasks, and none is
            // taken.
            world.Roads.AddRoad(DirtRoad, new Coord(2, 2), BaseRoad.State.Deconstructing);
            world.Buildings.AddBuilding(NewBuilding(BuildingDefinition.Designation.House, 1), new Coord(4, 4), BaseBuilding.State.Ready);

            // The road asks for a builder to take it down, the house for a worker to occupy its slot.
            world.ManagedUpdate(0.1f);

            Assert.Equal(1, world.TaskManager.QueuedBuildTaskCount);
            Assert.Equal(1, world.TaskManager.QueuedWorkTaskCount);
            Assert.Equal(0, world.TaskManager.QueuedOtherProfessionTaskCount);
        }

        [Fact]
        public void AWorkerIdlingOnABuildingWalksOffIt() {
            var world = NewWorld();
            // The house has no slots, and the villager starts on the house's own coordinate.
            var house = world.Buildings.AddBuilding(NewBuilding(BuildingDefinition.Designation.House), new Coord(3, 3), BaseBuilding.State.Ready);
            var worker = world.Units.AddUnit(Villager, house.Coord);

            // The idle check runs half a second after the unit starts idling.
            Run(world, 0.6f);
            // By 0.6 s the idle check has run and given the unit a GoToCommand.
            Assert.IsType<GoToCommand>(worker.Command);

            Run(world, 3f);
            // After three more seconds the unit stands on a tile with no building.
            Assert.Null(world.Buildings.GetFirstAt(worker.Coord.ToTileCoord()));
        }

        [Fact]
        public void RangedPracticeStartsByFetchingTheWeaponAndUsesItUp() {
            var world = NewWorld();
            // One slot and the bow as the only input; the practice target sits four tiles away on
            // both axes.
            var barracksDefinition = NewBuilding(BuildingDefinition.Designation.Barracks, 1);
            barracksDefinition.inputItems.Add(new BuildingDefinition.InputEntry { item = Bow });
            var barracks = world.Buildings.AddBuilding(barracksDefinition, new Coord(2, 2), BaseBuilding.State.Ready);
            var target = world.Buildings.AddBuilding(NewBuilding(BuildingDefinition.Designation.PracticeTarget), new Coord(6, 6), BaseBuilding.State.Ready);
            // The bow lies in the barracks' input, as a carrier leaves it there.
            var bow = world.Items.AddItem(Bow, barracks.Coord);
            // Both sides of stocking are done by hand: the bow is told it is an input of the
            // barracks, and the barracks takes it into its input stock.
            bow.StockedToBuildingAsInput(barracks, barracks.Coord);
            barracks.StockInputItem(bow);
            var worker = world.Units.AddUnit(Villager, new Coord(2, 5));

            // The barracks has its slot occupied, and the worker then waits there for work.
            RunUntil(world, () => worker.Command is WaitForTaskAtBuildingCommand);
            // The slot the worker waits at is the one the practice task is tied to.
            var slot = ((WaitForTaskAtBuildingCommand)worker.Command).BuildingSlot;
            // One update after the request is enough for the waiting worker to take the task and
            // start fetching the weapon.
            world.TaskManager.RequestTask(barracks, new PracticeRangedAtAuxiliaryTask(slot, target, bow, 5f));
            world.ManagedUpdate(0.1f);
            Assert.IsType<FetchWeaponForPracticeAtAuxiliaryCommand>(worker.Command);

            RunUntil(world, () => worker.Command is GoToAuxiliaryBuildingCommand);
            // Once the worker heads for the target, the bow is gone from the world's items.
            Assert.DoesNotContain(bow, world.Items.Entities);
        }

        [Fact]
        public void AnInputGetsASecondDeliveryWhileTheFirstIsUnderWay() {
            var world = NewWorld();
            // No slots this time.
            var barracksDefinition = NewBuilding(BuildingDefinition.Designation.Barracks);
            barracksDefinition.inputItems.Add(new BuildingDefinition.InputEntry { item = Bow });
            var barracks = world.Buildings.AddBuilding(barracksDefinition, new Coord(2, 2), BaseBuilding.State.Ready);
            world.Items.AddItem(Bow, new Coord(6, 6));
            world.Units.AddUnit(Villager, new Coord(5, 5));
            // DeliveryTasks[0] holds the delivery setups for the first input entry, the bow.
            var deliveries = barracks.DeliveryTasks[0];

            // Waits until the first delivery is active; one more update then lets the second setup
            // be queued.
            RunUntil(world, () => deliveries[0] is ActiveTaskSetup);
            world.ManagedUpdate(0.1f);

            Assert.IsType<QueuedTaskSetup>(deliveries[1]);
        }

        // Shares of 2 and 4 send one delivery in three to the first building.
        [Fact]
        public void DeliveriesAreSplitByTheirShares() {
            var house = NewBuilding(BuildingDefinition.Designation.House);
            var barracks = NewBuilding(BuildingDefinition.Designation.Barracks);
            var proportions = new DeliveryProportions(new DeliveryProportionSetup {
                entries = new List<DeliveryProportionSetup.Entry> {
                    new DeliveryProportionSetup.Entry {
                        item = Bow, portions = new List<DeliveryProportionSetup.Portion> {
                            new DeliveryProportionSetup.Portion { building = house, amount = 2 },
                            new DeliveryProportionSetup.Portion { building = barracks, amount = 4 }
                        }
                    }
                }
            });
            // Both buildings are offered alike, so only the shares decide: six choices give 2 for
            // the house and 4 for the barracks.
            var targets = new List<(EntityDefinition, int)> { (house, 1), (barracks, 1) };

            // The same arguments give different answers across calls, so the exact split comes
            // from state the DeliveryProportions object keeps between them.
            var chosen = Enumerable.Range(0, 6).Select(_ => proportions.Choose(Bow, targets)).ToList();

            Assert.Equal(2, chosen.Count(c => c == house));
            Assert.Equal(4, chosen.Count(c => c == barracks));
        }

        // A long frame plays a one-shot animation to its last step and no further.
        [Fact]
        public void AOneShotAnimationStopsOnItsLastStepAfterALongFrame() {
            // Three steps of 0.1 s each, every one firing a burst, with no loop.
            var steps = Enumerable.Range(0, 3).Select(_ => new AnimationStep { delay = 0.1f, effect = AnimationStep.EffectActuation.Burst }).ToList();
            var entry = new AnimationEntry { name = "Felling", steps = steps, loop = false };
            var animator = new QuickAnimator(new AnimationSetup { entries = new List<AnimationEntry> { entry } });
            var bursts = 0;
            animator.EffectTriggered += _ => bursts++;
            animator.SwitchAnimation("Felling");

            // 1 s is more than three times the 0.3 s the animation lasts, and the expected two
            // bursts for three steps show that nothing fires past the end.
            animator.ManagedUpdate(1f);

            Assert.Equal((2, 2), (animator.AnimationStep, bursts));
        }

        // The codex only needs its icons to turn tags into text.
        private static void StartCodex() {
            var icon = new Sprite();
            var codex = Add<CodexManager>();
            codex.textFormattingSprites = new CodexManager.TextFormattingSprites {
                populationSprite = icon, lowestHappinessSprite = icon, lowHappinessSprite = icon, normalHappinessSprite = icon,
                highHappinessSprite = icon, highestHappinessSprite = icon, knowledgeSprite = icon, foodSprite = icon
            };
            codex.Initialize();
        }

        [Fact]
        public void ALoneUnitOfAnOccupationIsCountedInTheSingular() {
            var world = NewWorld();
            // Seven villagers in a row along y = 1, all starting as workers.
            var units = Enumerable.Range(0, 7).Select(i => world.Units.AddUnit(Villager, new Coord(i, 1))).ToList();
            // One is made a soldier with the bow, leaving six workers.
            units[0].SwitchOccupation(UnitOccupation.Soldier, Bow);
            StartCodex();
            // Set only now, before the inspection is shown, with Villager as the one unit
            // definition.
            Definitions.unitDefinitions = new UnitDefinitions { definitions = new List<UnitDefinition> { Villager } };
            var inspection = Add<UnitHudInspection>();
            inspection.iconDisplay = inspection.gameObject.AddComponent<EntityIconDisplay>();
            var icon = new GameObject("icon").AddComponent<Image>();
            // All the icon images share one Image, and roads get an empty list.
            inspection.iconDisplay.tileImage = inspection.iconDisplay.buildingImage = inspection.iconDisplay.propImage =
                inspection.iconDisplay.itemImage = inspection.iconDisplay.unitImage = icon;
            inspection.iconDisplay.roadImages = new List<Image>();
            inspection.captionText = inspection.gameObject.AddComponent<TextMeshProUGUI>();
            inspection.descriptionText = inspection.gameObject.AddComponent<TextMeshProUGUI>();

            // Shown for all seven units together, so the description groups them by occupation: 6
            // takes the plural "workers" and 1 the singular "soldier".
            inspection.Show(units, true);

            // The expected text ends every line with Environment.NewLine, the last one included.
            var newLine = System.Environment.NewLine;
            Assert.Equal("* 6 x workers" + newLine + "* 1 x soldier" + newLine, inspection.descriptionText.text);
        }

        // The looks a button switches between, each sprite named after its look.
        private static List<ButtonSpriteSwapper.SpriteSetup> Looks() {
            // Named after its setup, so a test can tell which look is on from the sprite's name,
            // as the construction tab test does.
            return new[] { ButtonSpriteSwapper.Setup.Normal, ButtonSpriteSwapper.Setup.Dimmed, ButtonSpriteSwapper.Setup.Highlighted }
                .Select(setup => new ButtonSpriteSwapper.SpriteSetup { setup = setup, normalSprite = new Sprite { name = setup.ToString() } }).ToList();
        }

        [Fact]
        public void ACombinedHappinessIndicatorLooksHappyOnlyAboveZero() {
            var tavernDefinition = NewBuilding(BuildingDefinition.Designation.Tavern);
            // Produces happiness by allocation, with capacity and allocation both 1.
            tavernDefinition.producesHappiness = tavernDefinition.happinessIsAllocated = true;
            tavernDefinition.happinessProduction = BuildingDefinition.HappinessProduction.Allocated;
            tavernDefinition.happinessCapacity = tavernDefinition.happinessAllocation = 1;
            // Added to the definitions before the world is made.
            Definitions.buildingDefinitions.definitions.Add(tavernDefinition);
            var world = NewWorld();
            var tavern = world.Buildings.AddBuilding(tavernDefinition, new Coord(3, 3), BaseBuilding.State.Ready);
            StartCodex();
            var indicator = Add<BuildingHappinessIndicator>();
            indicator.container = new GameObject("container").AddComponent<RectTransform>();
            indicator.iconImage = indicator.gameObject.AddComponent<Image>();
            indicator.happySprite = new Sprite { name = "happy" };
            indicator.unhappySprite = new Sprite { name = "unhappy" };
            indicator.tooltipProvider = indicator.gameObject.AddComponent<ManualTooltipProvider>();
            var button = new GameObject("button");
            // Wired while inactive and switched on only once the swapper has its button and looks.
            button.SetActive(false);
            var swapper = indicator.buttonSpriteSwapper = button.AddComponent<ButtonSpriteSwapper>();
            swapper.button = button.AddComponent<Button>();
            swapper.button.targetGraphic = button.AddComponent<Image>();
            swapper.setups = Looks();
            button.SetActive(true);

            // A freshly placed tavern has happiness 0, which the indicator shows as unhappy; it
            // would look happy only above zero.
            indicator.Display(tavern, 1, true);

            Assert.Equal(0, tavern.HappinessAmount);
            Assert.Same(indicator.unhappySprite, indicator.iconImage.sprite);
        }

        // One plank builds the road, and a house of the normal building cost.
        private ItemDefinition PlankCosts() {
            // Added to the defined items so that the construction costs can use it.
            var plank = NewItem(ItemDefinition.Designation.Plank);
            Definitions.itemDefinitions.definitions.Add(plank);
            var entries = new List<ConstructionCosts.CostEntry>();
            foreach (var cost in new[] { ConstructionCosts.ConstructionCost.StoneRoad, ConstructionCosts.ConstructionCost.NormalBuilding }) {
                // Each cost has a construct amount of 1 and a deconstruct amount of 0, in
                // single-element lists for the single material.
                entries.Add(new ConstructionCosts.CostEntry {
                    cost = cost, constructAmounts = new List<int> { 1 }, deconstructAmounts = new List<int> { 0 }
                });
            }
            Definitions.constructionCosts = new ConstructionCosts { materials = new List<ItemDefinition> { plank }, entries = entries };
            // The road takes the StoneRoad cost entry and is initialized again now that the costs
            // exist.
            DirtRoad.constructionCost = ConstructionCosts.ConstructionCost.StoneRoad;
            DirtRoad.Initialize();
            return plank;
        }

        [Fact]
        public void AUnitCarryingMaterialToARoadIsCountedAsACarrier() {
            var plank = PlankCosts();
            var world = NewWorld();
            // A road under construction, one plank and one villager, so the plank has to be
            // carried to the road.
            world.Roads.AddRoad(DirtRoad, new Coord(2, 2), BaseRoad.State.Constructing);
            world.Items.AddItem(plank, new Coord(6, 6));
            var carrier = world.Units.AddUnit(Villager, new Coord(5, 5));

            RunUntil(world, () => carrier.Command is CarryItemForConstructingAtRoadCommand);
            // One more update lets the task manager count the carrier.
            world.ManagedUpdate(0.1f);

            Assert.Equal((1, 0), (world.TaskManager.CarrierCount, world.TaskManager.OtherProfessionCount));
        }

        // A carrier stopped on the way leaves the material needed again, for a building and for a
        // road alike.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnAbortedMaterialDeliveryLeavesTheMaterialNeededAgain(bool road) {
            var plank = PlankCosts();
            var houseDefinition = NewBuilding(BuildingDefinition.Designation.House);
            houseDefinition.constructionCost = ConstructionCosts.ConstructionCost.NormalBuilding;
            houseDefinition.Initialize();
            var world = NewWorld();
            // site reads the needed materials of whichever site the row builds, road or house,
            // through one Func.
            var site = road
                ? world.Roads.AddRoad(DirtRoad, new Coord(2, 2), BaseRoad.State.Constructing).GetNeededConstructionMaterials
                : (System.Func<List<(ItemDefinition, int, int, int, int)>>)world.Buildings
                    .AddBuilding(houseDefinition, new Coord(2, 2), BaseBuilding.State.Constructing).GetNeededConstructionMaterials;
            world.Items.AddItem(plank, new Coord(6, 6));
            var carrier = world.Units.AddUnit(Villager, new Coord(5, 5));

            RunUntil(world, () => carrier.HasTask);
            // While the plank is on its way, the first entry's fifth value is 0; after the abort
            // it is back to 1, the one plank the site needs.
            Assert.Equal(0, site()[0].Item5);
            // The carrier's command holds its task, which is aborted through the task manager.
            world.TaskManager.AbortActiveTask(((ICommandForTask)carrier.Command).Task);

            Assert.Equal(1, site()[0].Item5);
        }

        // The world manager takes a world only from a save, so the world goes through slot 0 as
        // a loaded game would.
        private World StartInWorldManager(World world) {
            // Set before the world manager starts, with both unit types.
            Definitions.unitDefinitions = new UnitDefinitions { definitions = new List<UnitDefinition> { Villager, Zombie } };
            // ??= keeps any tutorial definitions a test set earlier and fills in an empty list
            // only when there are none.
            Definitions.tutorialDefinitions ??= new TutorialDefinitions { definitions = new List<TutorialDefinition>() };
            Add<ApplicationManager>().Initialize();
            var manager = Add<WorldManager>();
            manager.Initialize();
            // Written at the current save version under the slot 0 file name.
            new Saver<World>(WorldManager.saveVersion).SaveAll(world, new BinaryFileSaveWriter(WorldManager.GetSaveFileName(0)));
            // LoadWorld returns an enumeration, and draining it runs the whole load before the
            // world is read.
            foreach (var _ in manager.LoadWorld(0)) { }
            return manager.World;
        }

        // Each slot rotates its own backups, so saving one slot keeps the other's.
        [Fact]
        public void EachSlotKeepsItsOwnBackup() {
            // Saving also marks the slot and writes the profile.
            StartGame(typeof(ApplicationManager), typeof(SlotManager));
            Add<Options>().Initialize();
            StartInWorldManager(NewWorld());
            // Slot 0 is saved twice, then slot 1 twice, each save drained the same way.
            foreach (var slot in new[] { 0, 0, 1, 1 }) {
                foreach (var _ in WorldManager.Instance.SaveWorld(slot, true)) { }
            }

            // Backup 1 of slot 0 and backup 1 of slot 1 have different names and both exist, so
            // saving slot 1 left slot 0's backup in place.
            Assert.NotEqual(WorldManager.GetBackupSaveFileName(0, 1), WorldManager.GetBackupSaveFileName(1, 1));
            Assert.True(System.IO.File.Exists(WorldManager.GetBackupSaveFileName(0, 1)));
            Assert.True(System.IO.File.Exists(WorldManager.GetBackupSaveFileName(1, 1)));
        }

        // As PanelManager creates a panel and then opens it, with the default tweener.
        private static void Open(Panel panel) {
            // The tweener is added and given its panel before the panel's own initialization
            // steps.
            panel.panelTweener = panel.gameObject.AddComponent<DefaultPanelTweener>();
            panel.panelTweener.Initialize(panel);
            panel.BaseInitialized();
            panel.Initialized();
            panel.RequestOpening();
        }

        private static RectTransform NewRect(string name) => new GameObject(name).AddComponent<RectTransform>();

        private static TutorialDefinition Step(TutorialDefinition.Designation designation, TutorialArrowTarget.Designation target) {
            // No prerequisites and only manual completion, so once active a step stays active. Its
            // one arrow points at the given target, and its description is the designation's name.
            return new TutorialDefinition {
                designation = designation, description = designation.ToString(), prerequisiteSteps = new List<TutorialDefinition>(),
                conditions = new List<TutorialDefinition.ConditionEntry> {
                    new TutorialDefinition.ConditionEntry { condition = TutorialDefinition.ConditionEntry.Condition.ManualCompletion }
                },
                arrowEntries = new List<TutorialDefinition.ArrowEntry> { new TutorialDefinition.ArrowEntry { designation = target } }
            };
        }

        private static TutorialArrowTarget ArrowTarget(TutorialArrowTarget.Designation designation, Vector2 offset) {
            var target = NewRect(designation.ToString()).gameObject.AddComponent<TutorialArrowTarget>();
            target.designation = designation;
            // Every arrow points down; only the offset tells the targets apart.
            target.direction = TutorialArrowTarget.ArrowDirection.Down;
            target.offset = offset;
            return target;
        }

        [Fact]
        public void TheTutorialArrowPointsAtTheFirstActiveStepsTarget() {
            Definitions.tutorialDefinitions = new TutorialDefinitions {
                definitions = new List<TutorialDefinition> {
                    Step(TutorialDefinition.Designation.Welcome1, TutorialArrowTarget.Designation.Goals),
                    Step(TutorialDefinition.Designation.Welcome2, TutorialArrowTarget.Designation.OverviewSection)
                }
            };
            // Tutorials are Full here, where NewWorld would otherwise leave them off.
            var world = StartInWorldManager(NewWorld(tutorials: TutorialAmount.Full));
            // The first tutorial check makes both steps active, in their order.
            world.ManagedUpdate(0.1f);
            // The two targets differ in offset, (10,0) against (0,10), so the arrow's position
            // shows which one it follows.
            var first = ArrowTarget(TutorialArrowTarget.Designation.Goals, new Vector2(10f, 0f));
            ArrowTarget(TutorialArrowTarget.Designation.OverviewSection, new Vector2(0f, 10f));
            StartCodex();
            var panel = Add<TutorialHudPanel>();
            var display = panel.tutorialDisplayTemplate = NewRect("display").gameObject.AddComponent<TutorialDisplay>();
            display.container = display.continueButtonContainer = display.GetComponent<RectTransform>();
            display.text = display.gameObject.AddComponent<TextMeshProUGUI>();
            panel.tutorialArrow = Add<TutorialArrow>();
            panel.tutorialArrow.movableContainer = NewRect("movable");
            panel.tutorialArrow.rotatableContainer = NewRect("rotatable");

            // Opening the panel places the arrow, which is expected at the offset of the Goals
            // target, the target of the first active step.
            Open(panel);

            Assert.Equal(2, world.TutorialManager.ActiveSteps.Count);
            Assert.Equal(first.offset, panel.tutorialArrow.movableContainer.anchoredPosition);
        }

        [Fact]
        public void TheObjectivesTooltipNamesWithoutTheLinksThatOtherTextKeeps() {
            var objective = Definitions.objectiveDefinitions.definitions[0];
            // The objective text links to the dirt road by its designation, and the road's shown
            // name is "dirt road".
            objective.description = "Build a [R=DirtRoad].";
            DirtRoad.displayName = "dirt road";
            StartInWorldManager(NewWorld());
            StartCodex();
            var panel = Add<ObjectiveHudPanel>();
            panel.tooltipProvider = panel.gameObject.AddComponent<CallbackTooltipProvider>();

            // Initialized fills in the tooltip.
            panel.Initialized();

            // The tooltip keeps the road's name but no link tag, while the codex's formatted text
            // of the same description still has one.
            Assert.DoesNotContain("<link=", panel.tooltipProvider.Description);
            Assert.Contains("dirt road", panel.tooltipProvider.Description);
            Assert.Contains("<link=", CodexManager.Instance.GetFormattedText(objective.description));
        }

        [Fact]
        public void AnOpenedConstructionPanelShowsItsTabsUnlockedAndNumbered() {
            // An empty Requirements leaves the road unlocked.
            DirtRoad.requirements = new Requirements();
            var row = new ConstructionEntryDefinitions.RowEntry {
                items = new List<ConstructionEntryDefinitions.ItemEntry> {
                    new ConstructionEntryDefinitions.ItemEntry { designation = ConstructionEntryDefinitions.Designation.Road, roadDefinition = DirtRoad }
                }
            };
            var tabEntry = new ConstructionEntryDefinitions.TabEntry {
                tooltipCaption = "Roads", tooltipContainer = "Roads", rows = new List<ConstructionEntryDefinitions.RowEntry> { row }
            };
            // The same tab entry is listed twice, giving two tabs.
            Definitions.constructionEntryDefinitions = new ConstructionEntryDefinitions {
                tabs = new List<ConstructionEntryDefinitions.TabEntry> { tabEntry, tabEntry }
            };
            StartInWorldManager(NewWorld());
            StartCodex();
            var panel = Add<ConstructionHudPanel>();
            var tabs = NewRect("tabs");
            // The tab wakes when it is first shown, as the template is left inactive.
            var tabObject = NewRect("tab").gameObject;
            tabObject.SetActive(false);
            var tab = panel.tabTemplate = tabObject.AddComponent<ConstructionTab>();
            tab.transform.SetParent(tabs, false);
            tab.container = tab.GetComponent<RectTransform>();
            tab.iconImage = tab.gameObject.AddComponent<Image>();
            tab.tooltipProvider = tab.gameObject.AddComponent<ManualTooltipProvider>();
            tab.tutorialArrowTarget = tab.gameObject.AddComponent<TutorialArrowTarget>();
            var swapper = tab.buttonSpriteSwapper = tab.gameObject.AddComponent<ButtonSpriteSwapper>();
            // Highlighted until shown, so that showing has to put the unselected look on.
            swapper.defaultStep = ButtonSpriteSwapper.Setup.Highlighted;
            swapper.button = tab.gameObject.AddComponent<Button>();
            swapper.button.targetGraphic = tab.iconImage;
            swapper.setups = Looks();
            panel.buttons = NewRect("buttons").gameObject.AddComponent<ConstructionButtons>();
            panel.buttons.container = panel.buttons.GetComponent<RectTransform>();
            panel.buttons.constructionButtonTemplate = NewRect("button").gameObject.AddComponent<ConstructionButton>();

            Open(panel);

            // Searches inactive children too; TabIndex 1 is the second tab.
            var second = tabs.GetComponentsInChildren<ConstructionTab>(true).Single(t => t.TabIndex == 1);
            // The second tab's tutorial arrow index is 2, so tabs are numbered from 1. Its sprite
            // is Normal, the unselected look put on over the Highlighted default.
            Assert.Equal((2, "Normal"), (second.tutorialArrowTarget.Index, second.iconImage.sprite.name));
        }
    }
}
