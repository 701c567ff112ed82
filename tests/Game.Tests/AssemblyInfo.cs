using Xunit;

// The game's singletons are static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
