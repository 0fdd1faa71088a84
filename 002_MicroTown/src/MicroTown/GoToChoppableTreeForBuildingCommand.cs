/*
 * Pathfinding command that walks a unit to a tree prop it will chop for a building. It carries the
 * same task, building slot and prop references that ChopTreeCommand holds.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary> Unit going to a tree to chop it for a building </summary>
    [Saveable]
    public class GoToChoppableTreeForBuildingCommand : CommandWithPathfinding, ICommandForTask, ICommandWithBuildingSlot, ICommandWithProp
    {
        #region Public info

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string DescriptionString => $"Going to chop [P={Prop.PropDefinition.designation}]";
        /// <summary>
        /// Unlike the attack movement commands, this one always uses plain walking, with no
        /// tool-dependent animation.
        /// </summary>
        protected override BaseWalkAnimation WalkAnimation => BaseWalkAnimation.Walking;

        #endregion
        #region Mutual

        [Save] public Task Task { get; private set; }
        [Save] public BuildingSlot BuildingSlot { get; private set; }

        #endregion

        [Save] public Prop Prop { get; private set; }
        
        public GoToChoppableTreeForBuildingCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Prop prop)
            : base(true)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            Prop = prop;
        }

        [LoadConstructor]
        private GoToChoppableTreeForBuildingCommand() : base(true) { } // save only
    }
}
