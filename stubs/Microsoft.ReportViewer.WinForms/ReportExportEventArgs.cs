// Stand-in for Microsoft.Reporting.WinForms.ReportExportEventArgs (report viewer): the export the user asked for.
using System.ComponentModel;

namespace Microsoft.Reporting.WinForms
{
    public sealed class ReportExportEventArgs : CancelEventArgs
    {
        public ReportExportEventArgs(RenderingExtension extension)
        {
            Extension = extension;
        }

        public RenderingExtension Extension { get; private set; }
    }

    public delegate void ExportEventHandler(object sender, ReportExportEventArgs e);
}
