// Stand-in for Microsoft.Reporting.WinForms.RenderingExtension (report viewer): an export format.
namespace Microsoft.Reporting.WinForms
{
    public sealed class RenderingExtension
    {
        public RenderingExtension(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
