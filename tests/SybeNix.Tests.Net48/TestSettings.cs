using Xunit;

// The tests that show windows answer them through the process-wide list of open forms, so no two may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
