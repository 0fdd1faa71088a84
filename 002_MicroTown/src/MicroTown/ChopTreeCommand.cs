/*
 * Saveable command for chopping a tree prop on behalf of a task and a building slot. Each Perform
 * call counts a timer down, scaled by the building's work efficiency, and reports completion at
 * zero or below.
 */
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>Doing a continuous work of cutting a tree.</summary>
    [Saveable]
    public class ChopTreeCommand : Command, ICommandForTask, ICommandWithBuildingSlot, ICommandWithProp
    {
        [Save] private float _timeLeft;
        [Save] private float _duration;
        
        #region Public info

        public override UnitWorkPurpose Purpose => UnitWorkPurpose.Working;
        public override string AnimationName => "Chopping";
        public override string DescriptionString => $"Chopping [P={Prop.PropDefinition.designation}]";

        #endregion
        #region Mutual

        [Save] public Task Task { get; private set; }
        [Save] public BuildingSlot BuildingSlot { get; private set; }

        #endregion

        [Save] public Prop Prop { get; private set; }

        public ChopTreeCommand([NotNull] Task task, [NotNull] BuildingSlot buildingSlot, [NotNull] Prop prop, float timeLeft)
        {
            Task = task;
            BuildingSlot = buildingSlot;
            
            Prop = prop;
            // _duration keeps the starting time, while _timeLeft is the part that counts down.
            _duration = timeLeft;
            _timeLeft = timeLeft;
        }

        [LoadConstructor]
        private ChopTreeCommand() { } // save only

        public bool Perform(float deltaTime)
        {
            var efficiency = BuildingSlot.Building.SpendWorkEfficiency(deltaTime);
            // Progress is elapsed time times efficiency. With efficiency 0.5, a 1-second step
            // removes only 0.5 from the timer, so a less efficient building needs proportionally
            // more steps.
            _timeLeft -= deltaTime * efficiency;

            return _timeLeft <= 0;
        }
    }
}
