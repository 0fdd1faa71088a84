/*
 * Read-only access to an AnimationSetup for types that carry one.
 */
namespace MicroTown
{
    public interface IAnimatorSetupProvider
    {
        AnimationSetup AnimationSetup { get; }
    }
}
