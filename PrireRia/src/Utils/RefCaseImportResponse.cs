/*
 * Lists reference case import outcomes, such as a missing file or another meter type.
 */
namespace PrireRia.Utils
{
    public enum RefCaseImportResponse
    {
        FileNotFound,
        DiffrentMeterType,
        Error,
        Cancel,
        Success
    }
}
