// Stand-in for Microsoft.Reporting.WinForms.ReportParameter (report viewer): a named report parameter and its values.
using System.Collections.Specialized;

namespace Microsoft.Reporting.WinForms
{
    public sealed class ReportParameter
    {
        public ReportParameter(string name, string[] values)
        {
            Name = name;
            Values = new StringCollection();
            if (values != null)
            {
                Values.AddRange(values);
            }
            Visible = true;
        }

        public ReportParameter(string name, string value)
            : this(name, new[] { value })
        {
        }

        public ReportParameter(string name, string value, bool visible)
            : this(name, new[] { value })
        {
            Visible = visible;
        }

        public string Name { get; set; }
        public StringCollection Values { get; private set; }
        public bool Visible { get; set; }
    }
}
