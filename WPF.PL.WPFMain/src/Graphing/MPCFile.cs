/*
 * Holds a data file as a list of rows, each built by MPCFileRow from one shared reader until the
 * stream is used up. The path is set first, which sends change notices for FilePath and Name, and
 * then reading starts. LoadMPCFile does the same on an existing instance. NumSamplesPerRow takes
 * its count from the first row only.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;

namespace WPF.PL.WPFMain.Windows.Main.Graphing
{
    public class MPCFile : List<MPCFileRow>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string mFilePath;
        public string FilePath
        {
            get
            {
                return mFilePath;
            }
            set
            {
                mFilePath = value;
                RaisePropertyChanged ( "FilePath" );
                RaisePropertyChanged ( "Name" );
            }
        }

        public string Name
        {
            get
            {
                return ToString ();
            }
        }

        public int NumSamplesPerRow
        {
            get
            {
                int iRet = -1;
                // An empty list yields -1. Otherwise only row 0 is measured, so a first row of 8
                // samples gives 8.
                if ( Count > 0 )
                {
                    iRet = this [ 0 ].Samples.Length;
                }
                return iRet;
            }
        }
        public int NumberOfFiles { get; set; }

        public MPCFile()
        {
            NumberOfFiles = 1;
        }

        /// <summary>
        /// Sets the path without reading the file, which leaves the list empty.
        /// </summary>
        public MPCFile ( string sPath, bool loadfull )
        {
            FilePath = sPath;
            NumberOfFiles = 1;
        }

        public MPCFile ( string sPath )
        {
            FilePath = sPath;
            FileStream fs = null;
            try
            {
                fs = new FileStream ( FilePath, FileMode.Open, FileAccess.Read );
                StreamReader sr = new StreamReader ( fs );
                NumberOfFiles = 1;
                // Each MPCFileRow gets the reader and this list. The loop stops once the reader
                // reaches the end of the stream.
                while ( !sr.EndOfStream )
                {
                    Add ( new MPCFileRow ( sr, this ) );
                }
            }
            finally
            {
                // This is null if the FileStream constructor threw, so there is nothing to close.
                if ( fs != null )
                {
                    fs.Close ();
                }
            }
        }

        /// <summary>
        /// Rows are added after any already held, and the file is opened with FileMode.Open's
        /// default access rather than read-only.
        /// </summary>
        public void LoadMPCFile ( string sPath )
        {
            FilePath = sPath;
            FileStream fs = null;
            try
            {
                fs = new FileStream ( FilePath, FileMode.Open );
                StreamReader sr = new StreamReader ( fs );
                NumberOfFiles = 1;
                while ( !sr.EndOfStream )
                {
                    Add ( new MPCFileRow ( sr, this ) );
                }
            }
            finally
            {
                if ( fs != null )
                {
                    fs.Close ();
                }
            }
        }

        public override string ToString ()
        {
            return Path.GetFileNameWithoutExtension(FilePath);
        }

        public void RaisePropertyChanged ( string sProperty )
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged ( this, new PropertyChangedEventArgs ( sProperty ) );
            }
        }
    }
}
