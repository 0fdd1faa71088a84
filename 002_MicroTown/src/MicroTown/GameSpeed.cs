/*
 * Game speed states: Regular at zero, then three sped-up variants.
 */
namespace MicroTown
{
    public enum GameSpeed
    {
        Regular = 0,
        SpedUp = 1,
        SpedUpInitial = 2,
        SpedUpHeld = 3,
    }
}
