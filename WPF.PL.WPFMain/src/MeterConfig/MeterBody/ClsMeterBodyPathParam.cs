/*
 * Holds one meter path's body settings: angle, length and timing constant as doubles, each paired
 * with its tag, plus a path name and number. The properties pass straight through to the fields so
 * the UI can bind to them.
 */
using WPF.PL.WPFMain.CustomControls;
using System.Windows.Controls;
using WPF.PL.WPFMain.Windows;
using System.Windows;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.MeterBody
{
    public class ClsMeterBodyPathParam
    {
        public PrireRia.ISS.WPFIssTag pathangletag;
        public PrireRia.ISS.WPFIssTag pathlengthtag;
        public PrireRia.ISS.WPFIssTag timingconstanttag;


        public double pathangle;
        public double timingconstant;
        /// <summary>
        /// This field is private, unlike the angle and timing constant fields, so outside code must
        /// read and write it through PathLength.
        /// </summary>
        private double pathlength;

        public PrireRia.ISS.WPFIssTag PathLengthTag
        {
            get { return pathlengthtag; }
            set { pathlengthtag = value; }
        }
        public PrireRia.ISS.WPFIssTag PathAngleTag
        {
            get { return pathangletag; }
            set { pathangletag = value; }
        }

        public PrireRia.ISS.WPFIssTag PathTimingConstantTag
        {
            get { return timingconstanttag; }
            set { timingconstanttag = value; }
        }
        public double PathAngle
        {
            get { return pathangle; }
            set { pathangle = value; }
        }
        public double PathLength
        {
            get { return pathlength; }
            set { pathlength = value; }
        }
        public string PathName { get; set; }
        public int PathNumber { get; set; }
        public double TimingConstant
        {
            get { return timingconstant; }
            set { timingconstant = value; }
        }
    }
}
