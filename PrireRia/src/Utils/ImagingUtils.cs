/*
 * Image helpers: the bytes of a saved chart image, to store with the health-care results
 * (TestResultsChart.Data in the MeasCon database), and a rendered chart as a GDI bitmap.
 */
using System.IO;
using System.Windows.Media.Imaging;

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

        /// <summary>
        /// The WPF bitmap as a GDI bitmap (encoded as BMP and read back), e.g. to save a rendered chart.
        /// </summary>
        public static System.Drawing.Bitmap GetBitmap(BitmapSource source)
        {
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return new System.Drawing.Bitmap(stream);
        }
    }
}
