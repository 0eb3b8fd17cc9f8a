using Xunit;

// The engine stand-in's state is static: the tests that drive it share one collection and never run in parallel.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}
