/*
 * Pooled-element hooks for creation, activation and recycling, plus a ManagedUpdate taking elapsed
 * time.
 */
namespace MicroTown
{
    public interface IPooledElement
    {
        void Created();
        void Activated();
        void Recycled();
        bool ManagedUpdate(float deltaTime);
    }
}
