/*
 * Lists import outcomes, including unit-system mismatches and cancellation.
 */
namespace PrireRia.Utils
{
    public enum ImportResponse
    { 
        Failed,
        Success,
        UnitsMismatchUS,
        UnitsMismatchMetric,
        Canceled
    }
}
