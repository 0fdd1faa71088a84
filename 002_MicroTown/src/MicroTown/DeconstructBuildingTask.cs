using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: a builder deconstructs the building. Neither an input nor an output item is reported.
    /// </summary>
    [Saveable]
    public class DeconstructBuildingTask : Task, ITaskWithBuilding, ITaskWithPotentialOutput, ITaskWithPotentialInput, ITaskWithOccupation, ITaskWithProfession
    {

        /// <summary>
        /// The building to deconstruct.
        /// </summary>
        [Save]
        public Building Building { get; private set; }

        /// <summary>
        /// This is still saved but marked obsolete. No constructor sets it, so it stays 0 unless
        /// loaded from a save.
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
            // Builder profession with Worker occupation, the same as construction.
            get { return UnitProfession.Builder; }
        }

        public override string DescriptionString {
            // Reads Building directly. The constructor requires a non-null building.
            get { return "Deconstruct [B=" + Building.BuildingDefinition.designation + "]"; }
        }

        public DeconstructBuildingTask([NotNull] Building building)
        {
            Building = building;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private DeconstructBuildingTask()
        {
        }
    }
}
