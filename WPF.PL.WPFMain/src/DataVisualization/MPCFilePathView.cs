using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WPF.PL.WPFMain.Windows.Main.Graphing;
using Midafen.Languages;
using PrireRia;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// MPC file path view
    /// </summary>
    public class MPCFilePathView
    {
        /// <summary>
        /// Images closed
        /// </summary>
        public BitmapImage[] ImagesClosed;

        /// <summary>
        /// Images open
        /// </summary>
        public BitmapImage[] ImagesOpen;

        /// <summary>
        /// Language Manager
        /// </summary>
        private LanguageManager mLanguage;

        /// <summary>
        /// Initializes a new instance of the MPC file path view class
        /// </summary>
        /// <param name="iPathNumber">Path number</param>
        /// <param name="xDucerA">Transducer a</param>
        /// <param name="xDucerB">Transducer b</param>
        /// <param name="name">Name</param>
        /// <param name="numberoffiles">Number of files</param>
        public MPCFilePathView(int iPathNumber, MPCFileRow xDucerA, MPCFileRow xDucerB, string name, int numberoffiles)
        {
            mLanguage = App.Current.Resources["LangNew"] as LanguageManagerEx;
            Name = name;
            PathNumber = iPathNumber;
            MPCFileNumber = numberoffiles;
            Transducers = new List<MPCFileRowView>();
            Transducers.Add(new MPCFileRowView(xDucerA));
            Transducers.Add(new MPCFileRowView(xDucerB));
        }

        /// <summary>
        /// MPC file number
        /// </summary>
        public int MPCFileNumber { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Path number
        /// </summary>
        public int PathNumber { get; set; }

        /// <summary>
        /// Tooltip
        /// </summary>
        public string Tooltip 
        {
            get { return ToString(); }
        }

        /// <summary>
        /// Transducers
        /// </summary>
        public List<MPCFileRowView> Transducers { get; set; }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return string.Format( mLanguage.GetText( "PathVar" ), PathNumber);
        }
    }
}
