/*
 * A reservable, numbered position on a building; it holds only the owning building and its index,
 * and both are saved.
 */
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class BuildingSlot : Reservable
    {
        [Save]
        public Building Building { get; private set; }
        [Save]
        public int Index { get; private set; }

        public BuildingSlot(Building building, int index)
        {
            Building = building;
            Index = index;
        }

        [LoadConstructor]
        private BuildingSlot() { }
    }
}
