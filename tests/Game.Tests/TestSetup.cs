// The game keeps its state in statics (the engine's object tree, Instance, Config), as Unity does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
