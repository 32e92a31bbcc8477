/*
 * Settable record for one named chart point: X, Y, TrueY and an ExtraData number.
 */
namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    public class XYNameData
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
		public double TrueY { get; set; }
        public double ExtraData { get; set; }
    }
}
