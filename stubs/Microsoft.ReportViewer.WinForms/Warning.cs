// Stand-in for Microsoft.Reporting.WinForms.Warning (report viewer): a message left by rendering.
namespace Microsoft.Reporting.WinForms
{
    public sealed class Warning
    {
        public Warning(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
