using Xunit;

// The stand-ins (FTDI device list, registry, program folder) are shared by the whole process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
