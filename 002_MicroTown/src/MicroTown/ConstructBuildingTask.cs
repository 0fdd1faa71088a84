using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: a builder constructs the building. Nothing is produced as input or output.
    /// </summary>
    [Saveable]
    public class ConstructBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession
    {
        /// <summary>
        /// The building to construct.
        /// </summary>
        [Save]
        public Building Building { get; private set; }

        /// <summary>
        /// This is still saved but marked obsolete. No constructor sets it, so it keeps the default
        /// 0 unless a loaded save supplies a value.
        /// </summary>
        [Save, System.Obsolete]
        public float WorkDuration { get; private set; }

        /// <summary>
        /// Whether the delivery of item as output is enabled.
        /// </summary>
        public bool ProducesOutputItem
        {
            get { return false; }
        }

        /// <summary>
        /// The output item.
        /// </summary>
        public ItemDefinition ProducedOutputItem
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the delivery of item as input is enabled.
        /// </summary>
        public bool ProducesInputItem
        {
            get { return false; }
        }

        /// <summary>
        /// The input item.
        /// </summary>
        public ItemDefinition ProducedInputItem
        {
            get { return null; }
        }

        /// <summary>
        /// The required occupation.
        /// </summary>
        public UnitOccupation RequiredOccupation
        {
            get { return UnitOccupation.Worker; }
        }

        /// <summary>
        /// The required profession.
        /// </summary>
        public UnitProfession TaskProfession
        {
            // Profession is Builder while occupation stays Worker, so both checks must pass for a
            // unit to take this.
            get { return UnitProfession.Builder; }
        }

        public override string DescriptionString {
            // Reads Building directly. The constructor requires a non-null building.
            get { return "Construct [B=" + Building.BuildingDefinition.designation + "]"; }
        }

        public ConstructBuildingTask([NotNull] Building building)
        {
            Building = building;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading. Members are filled from saved data
        /// afterwards.
        /// </summary>
        [LoadConstructor]
        private ConstructBuildingTask()
        {
        }
    }
}
