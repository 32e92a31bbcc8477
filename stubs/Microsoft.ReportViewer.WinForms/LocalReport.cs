// Stand-in for Microsoft.Reporting.WinForms.LocalReport (report viewer): loads an .rdlc definition, takes parameters and
// data sources, and renders the definition's text boxes (parameter values filled in) and the data sources' rows.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public sealed class LocalReport
    {
        private readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        public LocalReport()
        {
            DataSources = new Collection<ReportDataSource>();
        }

        public string ReportPath { get; set; }
        public bool EnableExternalImages { get; set; }
        public Collection<ReportDataSource> DataSources { get; private set; }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter p in parameters)
            {
                this.parameters[p.Name] = p;
            }
        }

        /// <summary>
        /// The three sandbox methods have empty bodies in this stub, whereas the report viewer's
        /// LocalReport uses them to set up and release the AppDomain in which report expressions
        /// run.
        /// </summary>
        public void AddFullTrustModuleInSandboxAppDomain(StrongName assemblyName)
        {
        }

        public void SetBasePermissionsForSandboxAppDomain(PermissionSet permissions)
        {
        }

        public void ReleaseSandboxAppDomain()
        {
        }

        /// <summary>
        /// Lines of the report: each text box of the definition in order, "=Parameters!Name.Value" replaced by the
        /// parameter's values; then each data source as a header line and one line a row.
        /// </summary>
        public IList<string> RenderLines()
        {
            XDocument rdl = XDocument.Load(ReportPath);
            var lines = new List<string>();
            foreach (XElement value in rdl.Descendants().Where(e => e.Name.LocalName == "Value" && e.Parent != null && e.Parent.Name.LocalName == "TextRun"))
            {
                lines.Add(Regex.Replace(value.Value, @"=?Parameters!(\w+)\.Value", m => ParameterText(m.Groups[1].Value)));
            }
            foreach (ReportDataSource source in DataSources)
            {
                lines.Add(source.Name);
                DataTable table = source.Value as DataTable;
                if (table == null)
                {
                    continue;
                }
                lines.Add(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in table.Rows)
                {
                    lines.Add(string.Join(" | ", row.ItemArray.Select(o => Convert.ToString(o))));
                }
            }
            return lines;
        }

        /// <summary>
        /// This stub renders only "PDF", as plain paragraphs of text, and turns any other format
        /// name into UTF-8 text, ignoring deviceInfo; the report viewer lays out the full report
        /// design and applies deviceInfo.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension,
                             out string[] streams, out Warning[] warnings)
        {
            IList<string> lines = RenderLines();
            streams = new string[0];
            warnings = new Warning[0];
            encoding = "utf-8";
            if (string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            {
                mimeType = "application/pdf";
                fileNameExtension = "pdf";
                using (var ms = new MemoryStream())
                {
                    var document = new iTextSharp.text.Document();
                    iTextSharp.text.pdf.PdfWriter.GetInstance(document, ms);
                    document.Open();
                    foreach (string line in lines)
                    {
                        document.Add(new iTextSharp.text.Paragraph(line.Length == 0 ? " " : line));
                    }
                    document.Close();
                    return ms.ToArray();
                }
            }
            mimeType = "text/plain";
            fileNameExtension = "txt";
            return Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, lines));
        }

        private string ParameterText(string name)
        {
            ReportParameter p;
            return parameters.TryGetValue(name, out p) ? string.Join(", ", p.Values.Cast<string>()) : string.Empty;
        }
    }
}
