// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (report viewer control): holds a LocalReport and shows its
// rendered lines in a read-only text box.
using System;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly TextBox view = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(view);
        }

        public event ExportEventHandler ReportExport;

        public LocalReport LocalReport { get; private set; }
        public ProcessingMode ProcessingMode { get; set; }

        public void RefreshReport()
        {
            view.Lines = new System.Collections.Generic.List<string>(LocalReport.RenderLines()).ToArray();
        }

    }
}
