/*
 * Image helpers: the bytes of a saved chart image, to store with the health-care results
 * (TestResultsChart.Data in the MeasCon database).
 */
using System.IO;

namespace PrireRia.Utils
{
    public static class ImagingUtils
    {
        /// <summary>
        /// The content of the image file as it is stored on disk (its own format, e.g. PNG).
        /// </summary>
        public static byte[] ConvertImageToByteArray(string file)
        {
            return File.ReadAllBytes(file);
        }
    }
}
