using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: a builder constructs a road over WorkDuration. This type implements the input
    /// interface but never produces an item.
    /// </summary>
    [Saveable]
    public class ConstructRoadTask : Task, ITaskWithRoad, ITaskWithOccupation, ITaskWithPotentialInput, ITaskWithProfession
    {

        /// <summary>
        /// The road to construct.
        /// </summary>
        [Save]
        public Road Road { get; private set; }

        /// <summary>
        /// The duration of work.
        /// </summary>
        [Save]
        public float WorkDuration { get; private set; }

        /// <summary>
        /// Whether the delivery of item as output is enabled.
        /// </summary>
        public bool ProducesOutputItem
        {
            // This class has no ProducedOutputItem, unlike the building variant, because it does
            // not implement ITaskWithPotentialOutput.
            get { return false; }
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
            get { return UnitProfession.Builder; }
        }

        public override string DescriptionString {
            // Reads Road without a null check. The constructor takes a non-null road.
            get { return "Construct [R=" + Road.RoadDefinition.designation + "]"; }
        }

        /// <summary>
        /// Unlike ConstructBuildingTask, the duration is supplied here and saved.
        /// </summary>
        public ConstructRoadTask([NotNull] Road road, float workDuration)
        {
            Road = road;
            WorkDuration = workDuration;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading saved members.
        /// </summary>
        [LoadConstructor]
        private ConstructRoadTask()
        {
        }
    }
}
