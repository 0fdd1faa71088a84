/*
 * Knowledge cost tiers; None is zero and the rest take consecutive values from nine to twelve.
 */
namespace MicroTown
{
    public enum KnowledgeCost
    {
        None = 0,
        Basic = 9,
        Regular = 10,
        Advanced = 11,
        Expert = 12,
    }
}
