/*
 * Canvas carrying three public Rect fields for data and view bounds, with no behavior.
 */
using System.Windows;
using System.Windows.Controls;


namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    public class MyChartViewPort2D : Canvas
    {
        public Rect DataBounds;
        public Rect DataBounds2D;
        public Rect ViewBounds;
        
    }
}
