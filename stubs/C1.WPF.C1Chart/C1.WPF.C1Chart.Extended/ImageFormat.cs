// Stand-in for ImageFormat (the chart library's C1.WPF.C1Chart.Extended): the formats a chart image is saved in.
namespace C1.WPF.C1Chart.Extended
{
    public enum ImageFormat
    {
        Png,
        Jpeg,
        Bmp
    }
}
