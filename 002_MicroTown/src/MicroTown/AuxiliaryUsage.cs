/*
 * A three-valued setting for auxiliary use, with None as the zero default.
 */
namespace MicroTown
{
    public enum AuxiliaryUsage
    {
        None = 0,
        AllNeeded = 1,
        AnyNeeded = 2,
    }
}
