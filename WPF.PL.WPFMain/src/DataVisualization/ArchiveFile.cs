/*
 * Reads a comma- or tab-separated text file into rows, then regroups those rows by column into one
 * series per column. Each series is named from the header line, with its unit rewritten. The file
 * object is itself the list of rows, so LoadArchiveFile appends each line to it as a row. Each
 * series keeps a reference back to the file and one text value per data line. Setting FilePath
 * notifies both FilePath and Name, because Name is derived from the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class ArchiveFile : List<ArchiveFileRow>, INotifyPropertyChanged
    {
        #region ArchiveFile Properties

        public string mFilePath;
        public List<ArchiveData> ArchiveData;

        public ArchiveFile()
        {
            ArchiveData = new List<ArchiveData>();
        }

        /// <summary>
        /// Only sets the path: ArchiveData stays null and nothing is read until LoadArchiveFile is
        /// called.
        /// </summary>
        public ArchiveFile(string sPath, bool loadfull)
        {
            FilePath = sPath;
        }

        public ArchiveFile(string sPath)
        {
            ArchiveData = new List<ArchiveData>();
            FilePath = sPath;
            LoadArchiveFile();
        }

        public void LoadArchiveFile()
        {
            ArchiveData = new List<ArchiveData>();
            FileStream sr = null;
            try
            {
                sr = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader fs = new StreamReader(sr);
                Clear();

                while (!fs.EndOfStream)
                {
                    // Either a comma or a tab ends a field, so one line may mix the two.
                    object[] row = fs.ReadLine().Split(new char[] { ',', '\t' });
                    Add(new ArchiveFileRow(row, this));
                }

                // Row 0 is the header and its field count sets the number of series; an empty file
                // has no row 0, so indexing it throws.
                for (int i = 0; i < this[0].Data.Length; i++)
                {
                    ArchiveData DataRow = new ArchiveData();
                    DataRow.ArchiveFile = this as ArchiveFile;
                    // The header is excluded, so data line j is stored at index j - 1.
                    DataRow.Data = new object[this.Count - 1];
                    // For a header "Flow [m3_LR]", the name becomes "Flow" and the unit text
                    // becomes "m3" before it is converted; a header without brackets keeps its
                    // full text and passes an empty unit.
                    string sName = System.Text.RegularExpressions.Regex.Replace(this[0].Data[i].ToString(), @"(\s*)\[(.*)\]", String.Empty);
                    string sUnit = System.Text.RegularExpressions.Regex.Match(this[0].Data[i].ToString(), @"\[(.*)\]").Groups[1].Value.Replace("_LR", String.Empty);
                    sUnit = PrireRia.Utils.Utils.GetUnitStringFromTrueUnitName(sUnit);
                    DataRow.Name = sName + "[" + sUnit + "]";
                    for (int j = 1; j < this.Count; j++)
                    {
                        // Lines with fewer fields leave the missing slots of this series null
                        // instead of throwing.
                        if (this.Count > j && this[j] != null && this[j].Data.Length > i && this[j].Data[i] != null)
                        {
                            // do not parse double here, some Value could be a piece of text
                            DataRow.Data[j - 1] = this[j].Data[i].ToString();
                        }
                    }

                    ArchiveData.Add(DataRow);
                }
            }
            finally
            {
                // Closing the FileStream releases the file even when reading or parsing throws.
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        public string FilePath
        {
            get { return mFilePath; }
            set
            {
                mFilePath = value;
                // Name is computed from the path, so views bound to it must be told too.
                RaisePropertyChanged("FilePath");
                RaisePropertyChanged("Name");
            }
        }

        public string Name
        {
            get
            {
                return this.ToString();
            }
        }

        /// <summary>
        /// For example, "logs\run1.csv" gives "run1".
        /// </summary>
        public override string ToString()
        {
            return Path.GetFileNameWithoutExtension(FilePath);
        }
        #endregion

        #region INotifyPropertyChanged Member
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }
        #endregion
    }
}
