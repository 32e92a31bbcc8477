// Stand-in for Export (the chart library's C1.WPF.C1Chart.Extended): saves a chart as it is shown, as an image.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.C1Chart.Extended
{
    public static class Export
    {
        /// <summary>Renders the element at its current size (96 dpi) and writes it to the stream in the given format.</summary>
        public static void SaveImage(FrameworkElement element, Stream stream, ImageFormat format)
        {
            var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            bitmap.Render(element);
            BitmapEncoder encoder;
            if (format == ImageFormat.Jpeg)
                encoder = new JpegBitmapEncoder();
            else if (format == ImageFormat.Bmp)
                encoder = new BmpBitmapEncoder();
            else
                encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
