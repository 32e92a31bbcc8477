// Stand-in for C1.WPF.Docking's XAML namespace mapping: the library's schema names the docking types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Docking")]
