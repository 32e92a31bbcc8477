using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WPF.PL.WPFMain.Windows.Main.Graphing;


namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// MPC file count row view
    /// </summary>
    public class MPCFileRowView
    {
        /// <summary>
        /// Initializes a new instance of the MPC file count row view class
        /// </summary>
        /// <param name="row">Row</param>
        public MPCFileRowView(MPCFileRow row )
        {
            FileRow = row;
            InitImages();            
        }

        /// <summary>
        /// File row
        /// </summary>
        public MPCFileRow FileRow { get; set; }

        /// <summary>
        /// Images
        /// </summary>
        public BitmapImage[] Images { get; set; }

        /// <summary>
        /// Tool tip
        /// </summary>
        public string Tooltip
        {
            get
            {
                return string.Format( "{0}\r\nDC Offset: {1}\r\nDetection Point: {2}",
                    this, FileRow.DCOffset, FileRow.DetectionPoint );
            }
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return string.Format( "Transducer {0}. DC Offset: {1}. Detection Point: {2}.",
                FileRow.Transducer == 1 ? "A" : "B", FileRow.DCOffset, FileRow.DetectionPoint );
        }

        /// <summary>
        /// Init images
        /// </summary>
        public void InitImages()
        {
            Images = new BitmapImage[3];
            Images[0] = new BitmapImage( new Uri( "Pack://application:,,,/Pictures/Signal-Large.png" ) );
            Images[1] = new BitmapImage( new Uri( "Pack://application:,,,/Pictures/Signal-Medium.png" ) );
            Images[2] = new BitmapImage( new Uri( "Pack://application:,,,/Pictures/Signal-Small.png" ) );
        }
    }
}
