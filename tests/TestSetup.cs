// Tests share the engine stand-in's static state (objects, time, input, PlayerPrefs), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
