/*
 * Root of the saveable world hierarchy. It holds the map width and length and gives subclasses an
 * empty ManagedUpdate and an early OnLoaded hook to chain onto.
 */
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public abstract class WorldBase
    {
        [Save]
        public int Width { get; private set; }
        [Save]
        public int Length { get; private set; }

        protected WorldBase(int width, int length)
        {
            Width = width;
            Length = length;
        }

        [LoadConstructor]
        protected WorldBase()
        {
        }

        [OnLoaded(LoadOrder.first)]
        private void OnLoaded()
        {
        }

        public virtual void ManagedUpdate(float deltaTime)
        {
        }
    }
}
