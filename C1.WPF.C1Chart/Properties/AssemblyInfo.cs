// Lets the tests reach the chart's internal logic (splines, data ranges); names the XML namespace of the chart controls.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GasFlowMeters.Tests")]

// The XML namespace the program's views use for the chart controls.
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.C1Chart")]
