// Stand-in for ComponentOne C1.WPF.Docking: the library's XAML namespace maps to its docking types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Docking")]
