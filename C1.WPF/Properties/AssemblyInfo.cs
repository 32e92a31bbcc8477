// Lets the tests reach the library's internal logic (aggregating table, text utilities, range checks).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GasFlowMeters.Tests")]
