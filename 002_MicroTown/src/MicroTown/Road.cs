/*
 * Concrete saveable road entity that adds nothing to EmployerRoad. It forwards construction
 * arguments to the base class and provides the load constructor the save system uses.
 */
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Road : EmployerRoad
    {
        #region Life cycle

        public Road([NotNull] World owner, [NotNull] RoadDefinition definition,
            Coord coord, State state)
            : base(owner, definition, coord, state)
        {
        }

        [LoadConstructor]
        protected Road() {}

        #endregion
    }
}
