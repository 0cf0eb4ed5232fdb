using Xunit;

// The tests share Settings.Default, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
