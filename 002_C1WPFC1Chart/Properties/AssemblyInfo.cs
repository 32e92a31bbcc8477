// Lets the tests reach the chart's internal logic (splines, data ranges).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GasFlowMeters.Tests")]
