using Xunit;

// The projects the tests open share the process-wide database write-guard registration (ProtocolGuard), so test classes
// run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
