using System.Runtime.CompilerServices;

// The data manager's tests (tests/DataMngr.Tests) use its internal classes directly.
[assembly: InternalsVisibleTo("DataMngr.Tests")]
