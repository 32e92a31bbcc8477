/*
 * Holds the profile correction values for one entry: axial, swirl, half-square and custom, each
 * kept as a double beside the tag it was read from. colProfileCorretion creates six of these and
 * fills them. Every tag and value property wraps the public lower-case field of the same name, so
 * either route changes the same value.
 */
using System;
using PrireRia.ISS;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction.Profile
{
    public class clsProfileCorrection 
    {
        public PrireRia.ISS.WPFIssTag profileaxialtag;
        public double profileaxial;

        public PrireRia.ISS.WPFIssTag profileswirltag;
        public double profileswirl;

        public PrireRia.ISS.WPFIssTag profilehalfsquaretag;
        public double profilehalfsquare;

        public PrireRia.ISS.WPFIssTag profilecustomtag;
        public double profilecustom;

        /// <summary>
        /// Set to 1 through 6 by colProfileCorretion.Init, with PathName being "P" plus that
        /// number; for example, 3 gives P3.
        /// </summary>
        public int P { get; set;}
        public String PathName { get; set; }

        public  PrireRia.ISS.WPFIssTag ProfileAxialTag
        {
            get { return profileaxialtag; }
            set { profileaxialtag = value; }
        }
        public double ProfileAxial
        {
            get { return profileaxial; }
            set { profileaxial = value; }
        }

        public  PrireRia.ISS.WPFIssTag ProfileSwirlTag
        {
            get { return profileswirltag; }
            set { profileswirltag = value; }
        }
        public double ProfileSwirl
        {
            get { return profileswirl; }
            set { profileswirl = value; }
        }

        public  PrireRia.ISS.WPFIssTag ProfileHalfSquareTag
        {
            get { return profilehalfsquaretag; }
            set { profilehalfsquaretag = value; }
        }
        public double ProfileHalfSquare
        {
            get { return profilehalfsquare; }
            set { profilehalfsquare = value; }
        }

        public PrireRia.ISS.WPFIssTag ProfileCustomTag
        {
            get { return profilecustomtag; }
            set { profilecustomtag = value; }
        }
        public double ProfileCustom
        {
            get { return profilecustom; }
            set { profilecustom = value; }
        }  

    }
}
