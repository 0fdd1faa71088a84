using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
    /// <summary>
    /// Task: deconstruct a road over WorkDuration, a builder's task. This type does not implement
    /// the output interface, so it has no ProducedOutputItem.
    /// </summary>
    [Saveable]
    public class DeconstructRoadTask : Task, ITaskWithRoad, ITaskWithOccupation, ITaskWithPotentialInput, ITaskWithProfession
    {

        /// <summary>
        /// The road to deconstruct.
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
            // This is not part of any output interface implemented here, but it is always false.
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

        public override string DescriptionString
        {
            // Reads Road without a null check. The constructor takes a non-null road.
            get { return "Deconstruct [R=" + Road.RoadDefinition.designation + "]"; }
        }

        /// <summary>
        /// The duration is supplied by the caller and saved.
        /// </summary>
        public DeconstructRoadTask([NotNull] Road road, float workDuration)
        {
            Road = road;
            WorkDuration = workDuration;
        }

        /// <summary>
        /// Empty constructor used by QuickSaver when loading.
        /// </summary>
        [LoadConstructor]
        private DeconstructRoadTask()
        {
        }
    }
}
