/*
 * Saveable per-world statistics holding total play time. Each ManagedUpdate adds the elapsed time
 * to a double, which keeps precision over long play.
 */
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Stats
    {
        [Save] private World _world;

        [Save] public double PlayTime { get; private set; }

        public Stats(World world)
        {
            _world = world;
        }

        [LoadConstructor]
        private Stats() { } // save only
        
        public void ManagedUpdate(float deltaTime)
        {
            PlayTime += deltaTime;
        }
    }
}
