/*
 * Enumerations for healthcare settings: the ratio kind, whether a limit is absolute or a percent,
 * a profile type, and a test outcome that runs from NotPerformed to PASSED.
 */
namespace EvdeNia
{
    public enum EVOSRatioType
    {
        Normal,
        Direct,
        Axial,
        All
    }

    public enum LimitType
    {
        Absolute,
        Percent
    }
    
    public enum EProfileType
    {
        AxialSwirl,
        SwirlHalfsquare,
        AxialHalfsquare,
        SwirlAxial,
        DirectAxial,
        AxialDirect
    }
    
    public enum EHealthcareTestOutcome
    {
        NotPerformed,
        FAILED,
        WARNING,
        PASSED
    }
}
