/*
 * Deconstruction priority levels on the same scale, from None (0) to Highest (3).
 */
namespace MicroTown
{
    public enum DeconstructionPriority
    {
        None = 0,
        Normal = 1,
        High = 2,
        Highest = 3,
    }
}
