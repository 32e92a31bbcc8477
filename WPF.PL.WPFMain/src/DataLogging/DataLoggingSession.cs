/*
 * Records the live values of a sub-meter to a .dat data log and reads such a log back. The file
 * starts with a fixed block: the text "DLOG", a format version, the size reserved for the header
 * and the length of the header, which is the binary-serialized DataLoggingHeader. Rows follow the
 * reserved block, one per DataSequence update of the meter: the time (DateTime.ToBinary) and one
 * double per logged tag, in the order of Header.Items. A value that is no number is stored as NaN.
 * The row count is taken from the file length, so a log whose header was last saved before a crash
 * still reads all its rows. The header is saved again when the state changes and when a segment,
 * annotation or process-conditions entry is added; if it outgrows its reserved block, the file is
 * rewritten with a larger one. WPFLogFileClient replays a log through GetValuesAsDataTable, whose
 * first column is "Time" and whose further columns are named after the tags' generic names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using ISSLib.Delegates;
using Midafen.Languages;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;
using SonicExplorerUtils.TagMap;
using Path = System.IO.Path;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    public class DataLoggingSession : INotifyPropertyChanged
    {
        #region Types

        public enum LogState
        {
            STOPPED = 0,
            STARTED = 1,
            PAUSED = 2
        }

        public delegate void DataUpdated_Handler(object sender, DataUpdatedEventArgs e);

        #endregion

        #region Fields

        private const string FileMagic = "DLOG";
        private const int FileVersion = 1;
        private const int FixedBlockSize = 16;
        private const int DefaultHeaderReserve = 256 * 1024;

        private readonly object mFileLock = new object();
        private LanguageManager mLanguage;
        private LogState mState = LogState.STOPPED;
        private string mOutputFile;
        private int mHeaderReserve;
        private WPFIssTag mDataSequenceTag;
        private object[] mLastDataRow;

        /// <summary>
        /// When set and the log file is no longer where it was, reading asks the user for it.
        /// </summary>
        public bool browseforfiles;

        #endregion

        public DataLoggingSession()
        {
            if (Application.Current != null)
            {
                mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            }
        }

        #region Events

        public event DataUpdated_Handler DataUpdated;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public DataLoggingHeader Header { get; private set; }

        public SonicMeter Meter { get; set; }

        public SubMeter SubMeter { get; set; }

        /// <summary>
        /// The logged tags, in column order: the sub-meter's live tags while recording, tags built
        /// from the header items when the log is read from a file.
        /// </summary>
        public WPFIssTagList Tags { get; private set; }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(OutputFile); }
        }

        public string OutputFile
        {
            get { return mOutputFile; }
            set
            {
                mOutputFile = value;
                RaisePropertyChanged("OutputFile");
                RaisePropertyChanged("Name");
            }
        }

        public LogState State
        {
            get { return mState; }
            private set
            {
                mState = value;
                RaisePropertyChanged("State");
                RaisePropertyChanged("Running");
                RaisePropertyChanged("Paused");
            }
        }

        public bool Running
        {
            get { return State == LogState.STARTED; }
        }

        public bool Paused
        {
            get { return State == LogState.PAUSED; }
        }

        #endregion

        #region Init

        /// <summary>
        /// Makes a new, empty log of the sub-meter's live values (the first sub-meter when none is
        /// given) with the meter's parameters in its header.
        /// </summary>
        public void InitNewLog(string outputFileName, SonicMeter meter, SubMeter submeter, bool isSystemLog)
        {
            Meter = meter;
            SubMeter = submeter ?? meter.SubMeters[0];
            OutputFile = outputFileName;

            Header = new DataLoggingHeader(meter.Units, meter.Name, SubMeter.MeterType, SubMeter.PathConfigurations.Paths.Count, isSystemLog);
            // The header's configuration is the meter's parameter tags (each has a TagMap entry, which a replay reads).
            Header.ParameterTags = meter.ParameterTags == null ? null : meter.ParameterTags.GetTagListByRegEx(@"\$Parameter\$", true);
            if (Header.ParameterTags != null)
            {
                Header.InitConfigurationParameters(SubMeter.ionumber);
            }
            else
            {
                Header.ConfigurationParameters = new List<ConfigurationParameter>();
            }

            Tags = new WPFIssTagList(mLanguage);
            foreach (WPFIssTag tag in SubMeter.LiveValues)
            {
                Tags.Add(tag, false);
                Header.Add(new DataLoggingHeaderItem(meter.Name, tag.GenericName, tag.Label, tag.Unit));
            }
            Tags.MeterName = meter.Name;
            Tags.Unit = meter.Units;

            Header.PropertyChanged += Header_PropertyChanged;

            string folder = Path.GetDirectoryName(outputFileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            lock (mFileLock)
            {
                mHeaderReserve = DefaultHeaderReserve;
                WriteNewFile(outputFileName, null, 0);
            }
        }

        /// <summary>
        /// Reads only the header, for the list of logs; the rows are read when asked for.
        /// </summary>
        public void InitLogShell(string fileName, SonicMeter meter)
        {
            InitFromExistingFile(fileName, meter, false);
        }

        /// <summary>
        /// Opens a log written before. With dialog set, a log that cannot be read is reported to
        /// the user; otherwise the error is thrown to the caller.
        /// </summary>
        public void InitFromExistingFile(string fileName, SonicMeter meter, bool dialog)
        {
            try
            {
                OutputFile = fileName;
                Meter = meter;
                lock (mFileLock)
                {
                    Header = ReadHeader(fileName, out mHeaderReserve);
                }
                Header.TotalDataRows = CountRows();
                Header.PropertyChanged += Header_PropertyChanged;

                if (meter != null)
                {
                    SubMeter = meter.SubMeters.FirstOrDefault(s => s.MeterType == Header.MeterType) ?? meter.SubMeters.FirstOrDefault();
                }

                Tags = new WPFIssTagList(mLanguage);
                TagNameMap tagMap = new TagNameMap(true);
                foreach (DataLoggingHeaderItem item in Header.Items)
                {
                    // The header holds generic names; the tag is named by the TagMap key (DOM name) whose value it is.
                    string name = tagMap.Where(e => e.Value.Value == item.TagName).Select(e => e.Key).FirstOrDefault() ?? item.TagName;
                    ISSLib.Tag.IssTag issTag = new ISSLib.Tag.IssTag(name);
                    WPFIssTag tag = new WPFIssTag(mLanguage) { Name = name, GenericName = item.TagName, Label = item.Label, Unit = item.Unit, mIssTag = issTag };
                    Tags.Add(tag, false);
                }
                Tags.MeterName = Header.MeterName;
                Tags.IsLogFile = true;
                Tags.LogFileUnit = Header.Units;
                Tags.Unit = Header.Units;
                State = LogState.STOPPED;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                if (!dialog)
                {
                    throw;
                }
                MessageBox.Show(ex.Message, Path.GetFileName(fileName));
            }
        }

        #endregion

        #region Recording

        public void Start()
        {
            if (Meter != null && Meter.Tags != null)
            {
                mDataSequenceTag = Meter.Tags["DataSequence"];
                if (mDataSequenceTag != null)
                {
                    mDataSequenceTag.TagValueChanged -= DataSequence_TagValueChanged;
                    mDataSequenceTag.TagValueChanged += DataSequence_TagValueChanged;
                }
            }
            Header.StartTime = DateTime.Now;
            Header.EndTime = DateTime.MinValue;
            Header.LastPauseTime = DateTime.MinValue;
            State = LogState.STARTED;
            SaveHeader();
        }

        public void Pause()
        {
            if (State == LogState.STARTED)
            {
                Header.LastPauseTime = DateTime.Now;
                State = LogState.PAUSED;
                SaveHeader();
            }
        }

        public void Resume()
        {
            if (State == LogState.PAUSED)
            {
                Header.LastPauseTime = DateTime.MinValue;
                State = LogState.STARTED;
                SaveHeader();
            }
        }

        public void Stop()
        {
            if (mDataSequenceTag != null)
            {
                mDataSequenceTag.TagValueChanged -= DataSequence_TagValueChanged;
                mDataSequenceTag = null;
            }
            Header.LastPauseTime = DateTime.MinValue;
            Header.EndTime = DateTime.Now;
            State = LogState.STOPPED;
            SaveHeader();
        }

        /// <summary>
        /// Appends one row, taken at the given time from the tags' current values, and tells the
        /// DataUpdated listeners. Rows that arrive while the log is not running are dropped.
        /// </summary>
        public void AddDataRow(DateTime time)
        {
            if (State != LogState.STARTED)
            {
                return;
            }
            object[] values = new object[Tags.Count + 1];
            values[0] = time;
            for (int i = 0; i < Tags.Count; i++)
            {
                values[i + 1] = ToDouble(Tags[i].Value);
            }
            lock (mFileLock)
            {
                using (FileStream fs = new FileStream(OutputFile, FileMode.Append, FileAccess.Write, FileShare.Read))
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    WriteRow(bw, values);
                }
                mLastDataRow = values;
            }
            Header.TotalDataRows++;
            Header.LastUpdateTime = time;
            for (int i = 0; i < Header.LogSegments.Count; i++)
            {
                LogSegment segment = Header.LogSegments[i];
                if (!segment.EndTime.HasValue && segment.StartTime <= time)
                {
                    segment.RecordCount++;
                }
            }
            if (DataUpdated != null)
            {
                DataUpdated(this, new DataUpdatedEventArgs(values));
            }
        }

        public void AddProcessConditionsEntry(EvdeNia.ColGasComposition gasComp, string pressureType, double basePressure, double baseTemperature,
            double pressure, double temperature, string units, DateTime entryTime)
        {
            Header.AddProcessConditionsEntry(gasComp, pressureType, basePressure, baseTemperature, pressure, temperature, units, entryTime);
            SaveHeader();
        }

        private void DataSequence_TagValueChanged(object sender, object data)
        {
            try
            {
                AddDataRow(DateTime.Now);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LogSegments" || e.PropertyName == "Annotations")
            {
                SaveHeader();
            }
        }

        #endregion

        #region Reading

        /// <summary>
        /// The column of a tag, found by its generic name, name or label; -1 when not logged.
        /// Column 0 of a row is the time, so the tag's value is at this index + 1.
        /// </summary>
        public int GetTagIndexByName(string name)
        {
            List<DataLoggingHeaderItem> items = Header.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].TagName == name)
                {
                    return i;
                }
            }
            if (Tags != null)
            {
                for (int i = 0; i < Tags.Count && i < items.Count; i++)
                {
                    WPFIssTag tag = Tags[i];
                    if (tag.Name == name || tag.GenericName == name || tag.Label == name)
                    {
                        return i;
                    }
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Label == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// One row per log entry: [i, 0] the time, [i, 1] the tag's value.
        /// </summary>
        public object[,] GetTagValues(string name)
        {
            int index = GetTagIndexByName(name);
            if (index < 0)
            {
                throw new ArgumentException(string.Format("{0} is not in the log {1}", name, Name));
            }
            List<object[]> rows = ReadRows(0, int.MaxValue);
            object[,] ret = new object[rows.Count, 2];
            for (int i = 0; i < rows.Count; i++)
            {
                ret[i, 0] = rows[i][0];
                ret[i, 1] = rows[i][index + 1];
            }
            return ret;
        }

        /// <summary>
        /// The tag's values as chart points: X the time as an OLE date, Y the value.
        /// </summary>
        public List<Point> GetTagValuesAsPoints(string name)
        {
            object[,] values = GetTagValues(name);
            List<Point> points = new List<Point>(values.GetLength(0));
            for (int i = 0; i < values.GetLength(0); i++)
            {
                points.Add(new Point(((DateTime)values[i, 0]).ToOADate(), (double)values[i, 1]));
            }
            return points;
        }

        /// <summary>
        /// The last row written (time, then one value a tag), or null for an empty log.
        /// </summary>
        public object[] GetLastDataRow()
        {
            if (mLastDataRow != null)
            {
                return mLastDataRow;
            }
            int count = CountRows();
            if (count == 0)
            {
                return null;
            }
            return ReadRows(count - 1, count - 1)[0];
        }

        /// <summary>
        /// Rows firstRow to lastRow (both included, counted from 0).
        /// </summary>
        public DataTable GetValuesAsDataTable(int firstRow, int lastRow)
        {
            return BuildDataTable(ReadRows(firstRow, lastRow));
        }

        /// <summary>
        /// The rows logged from startTime to endTime, both included.
        /// </summary>
        public DataTable GetValuesAsDataTable(DateTime startTime, DateTime endTime)
        {
            return BuildDataTable(ReadRows(0, int.MaxValue).Where(r => (DateTime)r[0] >= startTime && (DateTime)r[0] <= endTime).ToList());
        }

        private DataTable BuildDataTable(List<object[]> rows)
        {
            DataTable table = new DataTable(Name);
            table.Columns.Add("Time", typeof(DateTime));
            foreach (DataLoggingHeaderItem item in Header.Items)
            {
                string columnName = item.TagName;
                int n = 2;
                while (table.Columns.Contains(columnName))
                {
                    columnName = item.TagName + "_" + n++;
                }
                table.Columns.Add(columnName, typeof(double));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        #endregion

        #region Export

        /// <summary>
        /// Writes the whole log as delimited text: with exportParams, first the header (meter,
        /// type, units, times) and the configuration parameters, then a blank line; then a line of
        /// column titles and one line a row, numbered from 1.
        /// </summary>
        public void ExportData_CSV(string fileName, char delimiter, bool exportParams)
        {
            ExportData_CSV(fileName, delimiter, exportParams, DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// As above for the rows from startTime to endTime; with maxRows >= 0 only the last
        /// maxRows of them, numbered from firstSampleNumber.
        /// </summary>
        public void ExportData_CSV(string fileName, char delimiter, bool exportParams, DateTime startTime, DateTime endTime,
            int maxRows = -1, int firstSampleNumber = 1)
        {
            List<object[]> rows = ReadRows(0, int.MaxValue).Where(r => (DateTime)r[0] >= startTime && (DateTime)r[0] <= endTime).ToList();
            if (maxRows >= 0 && rows.Count > maxRows)
            {
                rows = rows.Skip(rows.Count - maxRows).ToList();
            }
            string d = delimiter.ToString();
            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                if (exportParams)
                {
                    sw.WriteLine(string.Join(d, "Meter", Quote(Header.MeterName, delimiter)));
                    sw.WriteLine(string.Join(d, "Meter Type", Header.MeterType.ToString()));
                    sw.WriteLine(string.Join(d, "Paths", Header.NumPaths.ToString(CultureInfo.InvariantCulture)));
                    sw.WriteLine(string.Join(d, "Units", Quote(Header.Units, delimiter)));
                    sw.WriteLine(string.Join(d, "Start Time", FormatTime(Header.StartTime)));
                    sw.WriteLine(string.Join(d, "End Time", Header.EndTime == DateTime.MinValue ? string.Empty : FormatTime(Header.EndTime)));
                    sw.WriteLine(string.Join(d, "Rows", rows.Count.ToString(CultureInfo.InvariantCulture)));
                    if (Header.ConfigurationParameters != null)
                    {
                        foreach (ConfigurationParameter cp in Header.ConfigurationParameters)
                        {
                            sw.WriteLine(string.Join(d, Quote(cp.Label, delimiter), Quote(Convert.ToString(cp.Value, CultureInfo.InvariantCulture), delimiter), Quote(cp.Unit, delimiter)));
                        }
                    }
                    sw.WriteLine();
                }

                List<string> titles = new List<string> { "Sample", "Time" };
                foreach (DataLoggingHeaderItem item in Header.Items)
                {
                    string title = string.IsNullOrEmpty(item.Label) ? item.TagName : item.Label;
                    if (!string.IsNullOrEmpty(item.Unit))
                    {
                        title += " [" + item.Unit + "]";
                    }
                    titles.Add(Quote(title, delimiter));
                }
                sw.WriteLine(string.Join(d, titles));

                int sample = firstSampleNumber;
                foreach (object[] row in rows)
                {
                    string[] fields = new string[row.Length + 1];
                    fields[0] = (sample++).ToString(CultureInfo.InvariantCulture);
                    fields[1] = FormatTime((DateTime)row[0]);
                    for (int i = 1; i < row.Length; i++)
                    {
                        fields[i + 1] = ((double)row[i]).ToString("R", CultureInfo.InvariantCulture);
                    }
                    sw.WriteLine(string.Join(d, fields));
                }
            }
        }

        /// <summary>
        /// Writes the log as a tab-separated data log: a title line, the meter and start time,
        /// the column titles, the units and then the rows.
        /// </summary>
        public void ExportData_UDataLog(string fileName)
        {
            List<object[]> rows = ReadRows(0, int.MaxValue);
            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                sw.WriteLine("UDataLog");
                sw.WriteLine("Meter\t" + Header.MeterName);
                sw.WriteLine("Start\t" + FormatTime(Header.StartTime));
                sw.WriteLine("Time\t" + string.Join("\t", Header.Items.Select(i => i.TagName)));
                sw.WriteLine("\t" + string.Join("\t", Header.Items.Select(i => i.Unit)));
                foreach (object[] row in rows)
                {
                    sw.WriteLine(FormatTime((DateTime)row[0]) + "\t" + string.Join("\t", row.Skip(1).Select(v => ((double)v).ToString("R", CultureInfo.InvariantCulture))));
                }
            }
        }

        private static string FormatTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        private static string Quote(string text, char delimiter)
        {
            text = text ?? string.Empty;
            if (text.IndexOf(delimiter) >= 0 || text.IndexOf('"') >= 0)
            {
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        #endregion

        #region File

        /// <summary>
        /// Writes the header into its reserved block; a header grown past the block makes the
        /// file be written anew with a block twice the size.
        /// </summary>
        public void SaveHeader()
        {
            try
            {
                lock (mFileLock)
                {
                    byte[] header = SerializeHeader(Header);
                    if (header.Length > mHeaderReserve)
                    {
                        List<object[]> rows = ReadRows(0, int.MaxValue);
                        while (mHeaderReserve < header.Length)
                        {
                            mHeaderReserve *= 2;
                        }
                        WriteNewFile(OutputFile, rows, mHeaderReserve);
                        return;
                    }
                    using (FileStream fs = new FileStream(OutputFile, FileMode.Open, FileAccess.Write, FileShare.Read))
                    {
                        WriteFixedBlock(fs, header);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void WriteNewFile(string fileName, List<object[]> rows, int reserve)
        {
            byte[] header = SerializeHeader(Header);
            if (reserve < header.Length)
            {
                reserve = header.Length;
            }
            mHeaderReserve = Math.Max(reserve, mHeaderReserve);
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                WriteFixedBlock(fs, header);
                fs.SetLength(FixedBlockSize + mHeaderReserve);
                fs.Seek(0, SeekOrigin.End);
                if (rows != null)
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    foreach (object[] row in rows)
                    {
                        WriteRow(bw, row);
                    }
                    bw.Flush();
                }
            }
        }

        private void WriteFixedBlock(FileStream fs, byte[] header)
        {
            fs.Seek(0, SeekOrigin.Begin);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(Encoding.ASCII.GetBytes(FileMagic));
            bw.Write(FileVersion);
            bw.Write(mHeaderReserve);
            bw.Write(header.Length);
            bw.Write(header);
            bw.Flush();
        }

        private static void WriteRow(BinaryWriter bw, object[] values)
        {
            bw.Write(((DateTime)values[0]).ToBinary());
            for (int i = 1; i < values.Length; i++)
            {
                bw.Write((double)values[i]);
            }
        }

        private static byte[] SerializeHeader(DataLoggingHeader header)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, header);
                return ms.ToArray();
            }
        }

        private static DataLoggingHeader ReadHeader(string fileName, out int reserve)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                BinaryReader br = new BinaryReader(fs);
                string magic = Encoding.ASCII.GetString(br.ReadBytes(4));
                int version = br.ReadInt32();
                if (magic != FileMagic || version != FileVersion)
                {
                    throw new InvalidDataException(fileName + " is not a data log.");
                }
                reserve = br.ReadInt32();
                int length = br.ReadInt32();
                using (MemoryStream ms = new MemoryStream(br.ReadBytes(length)))
                {
                    return (DataLoggingHeader)new BinaryFormatter().Deserialize(ms);
                }
            }
        }

        private int RowSize
        {
            get { return 8 + 8 * Header.Items.Count; }
        }

        private int CountRows()
        {
            long length = new FileInfo(LocateFile()).Length - FixedBlockSize - mHeaderReserve;
            return length <= 0 ? 0 : (int)(length / RowSize);
        }

        /// <summary>
        /// The file to read; with browseforfiles set, a log that has been moved is asked for.
        /// </summary>
        private string LocateFile()
        {
            if (!File.Exists(OutputFile) && browseforfiles)
            {
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog()
                {
                    FileName = Path.GetFileName(OutputFile),
                    Filter = "*.dat|*.dat"
                };
                if (ofd.ShowDialog() == true)
                {
                    OutputFile = ofd.FileName;
                }
            }
            return OutputFile;
        }

        private List<object[]> ReadRows(int firstRow, int lastRow)
        {
            List<object[]> rows = new List<object[]>();
            int columns = Header.Items.Count;
            lock (mFileLock)
            {
                using (FileStream fs = new FileStream(LocateFile(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long dataStart = FixedBlockSize + mHeaderReserve;
                    long count = Math.Max(0, (fs.Length - dataStart) / RowSize);
                    if (firstRow < 0)
                    {
                        firstRow = 0;
                    }
                    long last = Math.Min(lastRow, count - 1);
                    fs.Seek(dataStart + (long)firstRow * RowSize, SeekOrigin.Begin);
                    BinaryReader br = new BinaryReader(fs);
                    for (long r = firstRow; r <= last; r++)
                    {
                        object[] row = new object[columns + 1];
                        row[0] = DateTime.FromBinary(br.ReadInt64());
                        for (int c = 1; c <= columns; c++)
                        {
                            row[c] = br.ReadDouble();
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        private static double ToDouble(object value)
        {
            try
            {
                if (value == null)
                {
                    return double.NaN;
                }
                if (value is string)
                {
                    double d;
                    return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        #endregion

        private void RaisePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
    }
}
