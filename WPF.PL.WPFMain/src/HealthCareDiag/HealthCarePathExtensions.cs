/*
 * File names that go with a health-care report. A report "HCR-<meter>-<type>-<date>.pdf" has its sample
 * data beside it as "HCR-<meter>-<type>-<date>_SAMPLE_DATA.<ext>" and the sample data of the
 * configuration as "..._SAMPLE_DATA_CONFIG.<ext>", the names the data visualization looks for.
 */
using System.IO;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag
{
    public static class HealthCarePathExtensions
    {
        /// <summary>
        /// The sample-data file of a report: "C:\r\HCR-A.pdf" with "csv" gives "C:\r\HCR-A_SAMPLE_DATA.csv",
        /// and with config "C:\r\HCR-A_SAMPLE_DATA_CONFIG.csv".
        /// </summary>
        public static string ConvertHealthCarePathToSampleDataPath(this string reportPath, string extension, bool config)
        {
            string basePath = reportPath.Substring(0, reportPath.Length - Path.GetExtension(reportPath).Length);
            return basePath + "_SAMPLE_DATA" + (config ? "_CONFIG" : string.Empty) + "." + extension;
        }
    }
}
