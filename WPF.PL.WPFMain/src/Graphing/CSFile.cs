/*
 * Wraps a data file path for WPF binding and shows the file by its bare name. Setting FilePath
 * sends change notices for both FilePath and Name, so bound views refresh the displayed name.
 */
using System.ComponentModel;
using System.IO;

namespace WPF.PL.WPFMain.Windows.Main.Graphing
{
    public class CSFile : INotifyPropertyChanged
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
                // Name is derived from the path, so it has to be announced as changed too.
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

        public CSFile ()
        {

        }

        public CSFile ( string sPath )
        {
            FilePath = sPath;
        }

        public override string ToString ()
        {
            // For example, "data/run1.csv" gives "run1".
            return Path.GetFileNameWithoutExtension(FilePath);
        }

        public void RaisePropertyChanged ( string sProperty )
        {
            // This is null when nothing has subscribed.
            if ( PropertyChanged != null )
            {
                PropertyChanged ( this, new PropertyChangedEventArgs ( sProperty ) );
            }
        }

    }
}
