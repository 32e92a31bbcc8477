// Stand-in for Midafen.CommManager: the information reports the meter sends (program output, status,
// security and connection updates).
namespace Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations
{
    public class MmsInformationReport
    {
        public string DeviceName { get; set; }
        public string Message { get; set; }
        /// <summary>The meter's error code for the request (0 = none).</summary>
        public int ErrCode { get; set; }
    }

    public class MmsInformationReportInfo : MmsInformationReport { }

    public class MmsInformationReportStatus : MmsInformationReport { }

    public class MmsInformationReportQuery : MmsInformationReport { }

    public class MmsSucceedUpdate : MmsInformationReport { }

    public class MmsConnectUpdate : MmsInformationReport { }

    public class MmsSecurityUpdate : MmsInformationReport
    {
        public bool LoggedIn { get; set; }
        public bool InMaintenance { get; set; }
    }
}
