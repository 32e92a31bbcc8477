// Stand-in for Microsoft.Reporting.WinForms.ProcessingMode (report viewer): where a report is processed.
namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode
    {
        Local,
        Remote
    }
}
