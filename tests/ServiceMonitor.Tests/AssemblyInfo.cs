using Xunit;

// The monitor keeps its settings, its services and the connection-string switch process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
