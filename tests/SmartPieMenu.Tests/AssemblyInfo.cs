using Xunit;

// The loggers, the Eto desktop stand-in and Rhino's documents are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
