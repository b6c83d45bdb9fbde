using Xunit;

// The code under test keeps static state (the SVG render target, the registry root, the loggers).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
