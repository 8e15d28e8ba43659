// The tests share singletons and the stand-in's device list, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
