/*
 * An empty saveable class with only a parameterless constructor and no state.
 */
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Reservable
    {
        public Reservable()
        {
        }
    }
}
