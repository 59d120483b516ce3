// The engine stand-in keeps static state (scene, singletons, time): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
