/*
 * The meter pictures that the main window's meter tiles start with, loaded once from the
 * application's Pictures/MeterImages resources (the same files MeterView switches between for
 * single and twin heads).
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPF.PL.WPFMain.Windows.Main
{
    public static class SonicImages
    {
        private static ImageSource meterheaddefault;
        private static ImageSource meterlightheaddefault;

        /// <summary>
        /// The single meter head.
        /// </summary>
        public static ImageSource MeterHeadDefault
        {
            get
            {
                if (meterheaddefault == null)
                {
                    meterheaddefault = Load("DefaultMeterHead.png");
                }
                return meterheaddefault;
            }
        }

        /// <summary>
        /// The status light on the meter head.
        /// </summary>
        public static ImageSource MeterLightHeadDefault
        {
            get
            {
                if (meterlightheaddefault == null)
                {
                    meterlightheaddefault = Load("DefaultHeadLight.png");
                }
                return meterlightheaddefault;
            }
        }

        private static ImageSource Load(string filename)
        {
            BitmapImage image = new BitmapImage(new Uri("Pack://application:,,,/Pictures/MeterImages/" + filename));
            image.Freeze();
            return image;
        }
    }
}
