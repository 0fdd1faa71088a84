using Xunit;

namespace Tests.MicroTownLibs {
    // Tests that drive the engine stand-in's static state (frames, time, objects) share this
    // collection, so they never run in parallel with each other.
    [CollectionDefinition("Engine")]
    public class EngineCollection { }
}
