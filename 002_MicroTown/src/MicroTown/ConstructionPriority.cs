/*
 * Four ordered construction priority levels, from None at zero to Highest at three.
 */
namespace MicroTown
{
    public enum ConstructionPriority
    {
        None = 0,
        Normal = 1,
        High = 2,
        Highest = 3,
    }
}
