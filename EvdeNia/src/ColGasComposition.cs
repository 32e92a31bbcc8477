/*
 * Keeps an ordered, observable list of gas components with mole percentages and moves it between
 * memory and files. A composition can come from XML through the two static loaders or from binary
 * serialization through the ISerializable constructor. It can also come from a text file through
 * LoadGasFile, which sniffs the header with CheckFileHeader and hands the same positioned reader
 * to either the comma-separated loader or the column-aligned analyser report loader. Both text
 * loaders zero every component first, then fill matched components, clamping negatives to zero and
 * turning ppm values into percent. SaveGasFile writes the comma-separated form that LoadCSVFile
 * reads back, Normalize rescales a total near 100, and component edits surface as MolSum and
 * refresh notifications once handlers are attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;
using Midafen.Languages;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;

namespace EvdeNia
{
    /// <summary>
    ///    Represents a collection of gas composition system.
    /// </summary>
    [Serializable]
    public class ColGasComposition : ObservableCollection<ClsGasComponent>, ISerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached version text; a value restored by deserialization is kept, otherwise the
        /// AssemblyVersion getter fills it lazily.
        /// </summary>
        private string mAssemblyVersion;
        /// <summary>
        /// Set only by the LanguageManager constructor and skipped by binary serialization; it
        /// supplies the dialog texts in the error branches of LoadGasFile and SaveGasFile.
        /// </summary>
        [NonSerialized()]
        private LanguageManager mLanguage;
        /// <summary>
        /// Guards only the notification raised in CalcMolSum; MolSum itself is recomputed on each
        /// read without it.
        /// </summary>
        private readonly object mLock = new object();

        /// <summary>
        /// Leaves the language manager unset; XmlSerializer needs a public parameterless
        /// constructor to build the collection.
        /// </summary>
        public ColGasComposition() { }

        public ColGasComposition(LanguageManager languageManager)
        {
            mLanguage = languageManager;
        }

        /// <summary>
        /// Binary deserialization reads the keys written by GetObjectData and adds components in
        /// stored order as GC_0, GC_1 and so on, up to NumGasComponents minus one. The stored
        /// MolSum is not read because the getter derives it from the items, and no component
        /// handlers are attached here.
        /// </summary>
        public ColGasComposition(SerializationInfo info, StreamingContext context)
        {
            AssemblyVersion = info.GetString("AssemblyVersion");

            var count = info.GetInt32("NumGasComponents");
            for (var i = 0; i < count; i++)
            {
                var key = String.Format("GC_{0}", i);
                var value = (ClsGasComponent)info.GetValue(key, typeof(ClsGasComponent));

                Add(value);
            }
        }

        /// <summary>
        /// These events belong to this class, apart from the base collection's own notifications,
        /// and are raised only by RaiseCollectionChanged and RaisePropertyChanged; the field
        /// attribute keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized()]
        public event CollectionChangeEventHandler CollectionChanged;
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null or empty stored value is replaced on first read by the version of the assembly
        /// running this code, and that value is then kept.
        /// </summary>
        public string AssemblyVersion
        {
            get
            {
                if (string.IsNullOrEmpty(mAssemblyVersion))
                {
                    mAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                return mAssemblyVersion;
            }
            private set => mAssemblyVersion = value;
        }

        /// <summary>
        /// Built fresh on each read, with one entry per component in collection order, so index i
        /// matches Item(i) and GetAdjustedGasComp()[i].
        /// </summary>
        public string[] GasComponentAcronyms
        {
            get
            {
                var retval = new string[Count];

                var i = 0;
                foreach (var gas in this)
                {
                    retval[i++] = gas.ComponentAcronym;
                }
                return retval;
            }
        }

        /// <summary>
        /// Same order and length as GasComponentAcronyms, so the two arrays can be paired by index.
        /// </summary>
        public string[] GasComponentNames
        {
            get
            {
                var retval = new string[Count];

                var i = 0;
                foreach (var gas in this)
                {
                    retval[i++] = gas.ComponentName;
                }
                return retval;
            }
        }

        /// <summary>
        /// Summed on every read, so it is never stale, and an empty collection gives 0; telling
        /// views to reread it is left to UpdatedMolSum, CalcMolSum or the component handler.
        /// </summary>
        public double MolSum
        {
            get
            {
                var sum = 0.0;
                foreach (var item in Items)
                {
                    sum += item.MolPercent;
                }

                return sum;
            }
        }

        /// <summary>
        /// Raises the MolSum notification without taking mLock, unlike CalcMolSum.
        /// </summary>
        public void UpdatedMolSum()
        {
            RaisePropertyChanged("MolSum");
        }

        /// <summary>
        /// Deserializes a composition from an XML file opened with shared read-write access. Any
        /// failure, including a missing file, is logged and gives null, so callers must check the
        /// result. No component handlers are attached, so later component edits raise no MolSum
        /// notice from this collection.
        /// </summary>
        public static ColGasComposition GetDefaultGasComposition(string gascomplocation)
        {
            ColGasComposition gcdefs = null;
            var xs = new XmlSerializer(typeof(ColGasComposition));

            FileStream fs = null;
            try
            {
                fs = new FileStream(gascomplocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                gcdefs = (ColGasComposition)xs.Deserialize(fs);
            }
            catch (Exception)
            {
                Utils.WriteDebug("Error opening file " + gascomplocation);
            }
            finally
            {
                fs?.Close();
            }

            return gcdefs;
        }

        /// <summary>
        /// Performs the same XML load as GetDefaultGasComposition, but on success also subscribes
        /// to each component's PropertyChanged so that edits raise MolSum and refresh notices.
        /// Returns null on any failure, with the handlers not attached.
        /// </summary>
        public static ColGasComposition ColGasCompFactory(WPFIssTagList tags, string gasCompDefs, bool config = false, ParmTreeManager ptm = null)
        {
            ColGasComposition gcDefs = null;
            var xs = new XmlSerializer(typeof(ColGasComposition));

            FileStream fs = null;
            try
            {
                fs = new FileStream(gasCompDefs, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                gcDefs = (ColGasComposition)xs.Deserialize(fs);
                gcDefs.SetComponentChangedEventHandlers();
            }
            catch (Exception)
            {
                Utils.WriteDebug("Error opening file " + gasCompDefs);
            }
            finally
            {
                fs?.Close();
            }

            return gcDefs;
        }

        /// <summary>
        /// No sum is stored here; it only notifies, under mLock, that MolSum should be reread.
        /// </summary>
        public void CalcMolSum()
        {
            lock (mLock)
            {
                RaisePropertyChanged("MolSum");
            }
        }

        /// <summary>
        /// Converts percentages to fractions in collection order; for example, 85.5 becomes 0.855
        /// and 0 stays 0.
        /// </summary>
        public double[] GetAdjustedGasComp()
        {
            var gc = new double[Count];
            for (var i = 0; i < Count; i++)
            {
                gc[i] = Item(i).MolPercent * .01;
            }
            return gc;
        }

        /// <summary>
        /// Writes the version, the derived MolSum, the count and each component under GC_i keys,
        /// which is the layout the serialization constructor reads back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AssemblyVersion", AssemblyVersion);
            info.AddValue("MolSum", MolSum);
            info.AddValue("NumGasComponents", this.Count());

            for (var i = 0; i < this.Count(); i++)
            {
                var key = string.Format("GC_{0}", i);
                info.AddValue(key, this[i]);
            }
        }

        /// <summary>
        /// Zero-based position in collection order; an index out of range throws.
        /// </summary>
        public ClsGasComponent Item(int index) => this[index];

        /// <summary>
        /// Matches ComponentName exactly and case-sensitively; the first match wins, and First
        /// throws InvalidOperationException when nothing matches.
        /// </summary>
        public ClsGasComponent Item(string name)
            => this.Where(gc => gc.ComponentName == name)
                .First();

        /// <summary>
        /// Reads the comma-separated body from the reader's current position, which LoadGasFile
        /// leaves just past the detected header line. It first skips ahead to the column line
        /// containing MOLPCT in any case. If the stream ends first, the components are still zeroed
        /// and no rows are read.
        /// </summary>
        public void LoadCSVFile(StreamReader r)
        {
            var lineString = r.ReadLine();

            if (lineString != null)
            {
                while (!lineString.ToUpper().Contains("MOLPCT"))
                {
                    lineString = r.ReadLine();
                    if (lineString == null)
                    {
                        break;
                    }
                }

                // Zeroing first means a component not listed in the file ends at 0 instead of
                // keeping its old value.
                ZeroValues();

                while (!r.EndOfStream)
                {
                    lineString = r.ReadLine();
                    // This stop test is case-sensitive and matches the TOTAL row that SaveGasFile
                    // writes last.
                    if (lineString == null || lineString.Contains("TOTAL"))
                    {
                        break;
                    }
                    // Only the first two fields are used. A line without a comma throws on
                    // values[1], and LoadGasFile's handler catches it, with earlier rows already
                    // applied.
                    var values = lineString.Split(',');
                    // An unknown name returns the placeholder named default, which is skipped, so
                    // unrecognised rows change nothing.
                    var gas = FindClsGasByName(values[0]);
                    if (gas.ComponentName != "default")
                    {
                        // For example, 50 ppm becomes 0.005. Text that TryParse rejects leaves
                        // dbValue at 0, and negative values are clamped to 0.
                        values[1] = ConvertPPM(values[1]);
                        double dbValue;
                        if (!double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dbValue))
                        {
                            double.TryParse(values[1], out dbValue);
                        }
                        if (dbValue < 0)
                        {
                            dbValue = 0;
                        }
                        gas.MolPercent = dbValue;
                        // Set for every matched row, even when the new value equals the old one.
                        gas.MolPercentParmItem.ValueChanged = true;
                    }
                }
            }
        }


        /// <summary>
        /// Opens the file for shared reading and lets CheckFileHeader consume lines up to the
        /// deciding header line. It then passes the same reader on, so the chosen loader continues
        /// from there. An empty type, returned when no header was recognised, falls to the default
        /// branch and also uses the comma-separated loader. Any exception is logged and shown in a
        /// dialog, and the method returns true on every path.
        /// </summary>
        public bool LoadGasFile(string filename)
        {
            FileStream myStream = null;
            StreamReader r = null;
            try
            {
                myStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                r = new StreamReader(myStream);

                var fileType = CheckFileHeader(r);

                if (fileType != null)
                {
                    switch (fileType)
                    {
                        case "ABB":
                            LoadABBFile(r);
                            break;
                        case "CSV":
                            LoadCSVFile(r);
                            break;
                        default:
                            LoadCSVFile(r);
                            break;
                    }
                }
                else
                {
                    LoadCSVFile(r);
                }
            }
            catch (Exception)
            {
                Utils.WriteDebug("Problem writing to " + filename);
                MessageBox.Show(mLanguage?.GetText("ErrorOpeningFile"), mLanguage?.GetText("ErrorOpeningFile"),
                                        MessageBoxButtons.OK);
            }
            finally
            {
                // Closing the reader also closes the stream beneath it; the later Close and
                // Dispose on the stream then have no further effect.
                if (r != null)
                {
                    r.Close();
                    r.Dispose();
                }

                if (myStream != null)
                {
                    myStream.Close();
                    myStream.Dispose();
                }
            }
            return true;
        }



        /// <summary>
        /// Rescales only when the total of all components lies within 99.5 to 100.5 inclusive;
        /// otherwise nothing changes and false is returned. Each nonzero component whose
        /// Normalization is exactly 1.0 is multiplied by 100 / total, so 80 with a total of 99.8
        /// becomes about 80.16. The total includes unflagged components, so the new sum is exactly
        /// 100 only when every nonzero component carries the flag.
        /// </summary>
        public bool Normalize()
        {
            var normalize = false;
            // The total is taken once before the loop, so every rescaled component uses the same
            // factor, however many are changed.
            var totalMolPercent = this.Sum(c => c.MolPercent);
            if ((totalMolPercent <= 100.5) & (totalMolPercent >= 99.5))
            {
                foreach (var gas in this)
                {
                    // Only a flag of exactly 1.0 qualifies, and components at zero stay zero.
                    if (gas.Normalization == 1.0 && gas.MolPercent != 0.0)
                    {
                        gas.MolPercent = 100.0 / totalMolPercent * gas.MolPercent;
                        gas.MolPercentParmItem.ValueChanged = true;
                        normalize = true;
                    }
                }
            }
            return normalize;
        }



        /// <summary>
        /// Writes a version line, the column line GasName,MolPct, one row per component in the form
        /// name , value, and a closing TOTAL row with the sum. When the file is read back,
        /// CheckFileHeader recognises the version line as the comma-separated format and
        /// LoadCSVFile finds the MolPct line.
        /// </summary>
        public bool SaveGasFile(string filename)
        {
            StreamWriter mySW = null;
            FileStream fileOut = null;
            var savedToFile = false;
            try
            {
                fileOut = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);

                mySW = new StreamWriter(fileOut);

                var total = 0.0;
                var outstr = "SonicExplorer Gas Comp " + AssemblyVersion;

                mySW.WriteLine(outstr);
                outstr = "GasName,MolPct";
                mySW.WriteLine(outstr);

                foreach (var aGasComponent in Items)
                {
                    // Names that ConvertFromNumberToName knows are written in readable form, and
                    // others are written unchanged. On load, FindClsGasByName trims the spaces
                    // around the comma, and TryParse accepts the leading space before the number.
                    var outputString = ConvertFromNumberToName(aGasComponent.ComponentName) + " , " + aGasComponent.MolPercent.ToString(CultureInfo.InvariantCulture);
                    mySW.WriteLine(outputString);
                    total += aGasComponent.MolPercent;
                }
                var strTotal = "TOTAL," + total;
                mySW.WriteLine(strTotal);

                // Set only after every row is written, so an exception anywhere above returns
                // false.
                savedToFile = true;
            }
            catch (Exception)
            {
                Utils.WriteDebug("Problem writing to " + filename);
                MessageBox.Show(mLanguage?.GetText("Errorsavingfile"), mLanguage?.GetText("Errorsavingfile"),
                                        MessageBoxButtons.OK);
            }
            finally
            {
                if (mySW != null)
                {
                    mySW.Close();
                }
                if (fileOut != null)
                {
                    fileOut.Close();
                }
            }

            return savedToFile;
        }

        /// <summary>
        /// Only nonzero components are touched, so components already at 0 keep their change flag
        /// as it was.
        /// </summary>
        public void ZeroValues()
        {
            foreach (var gas in this)
            {
                if (gas.MolPercent != 0.0)
                {
                    gas.MolPercentParmItem.ValueChanged = true;
                    gas.MolPercent = 0.0;
                }
            }
        }

        /// <summary>
        /// Specifically for ABB 
        /// </summary>
        private static string[] ABBHeaderSplit(string stringLine)
        {
            // Splits a column-aligned line into fields separated by two or more spaces, while a
            // single space stays inside a field. For example, Carbon Dioxide, three spaces, 1.25
            // and two spaces gives Carbon Dioxide and 1.25. A field is added when the second space
            // of a gap is reached, and further spaces after an empty field add nothing.
            var retArray = new List<string>();
            var numSpaces = 0;
            var strAdd = string.Empty;

            for (var i = 0; i < stringLine.Length; i++)
            {
                if (stringLine[i] == ' ')
                {
                    numSpaces++;
                    if (numSpaces > 1 && strAdd.Length > 0)
                    {
                        retArray.Add(strAdd);
                        strAdd = string.Empty;
                    }
                }
                else
                {
                    // A single pending space is put back into the field before the next character,
                    // and numSpaces is then reset by the following line.
                    if (numSpaces == 1)
                    {
                        strAdd = strAdd + " " + stringLine[i];
                    }
                    else
                    {
                        strAdd += stringLine[i];
                    }
                    numSpaces = 0;
                }
            }

            if (strAdd.Length > 0)
            {
                retArray.Add(strAdd);
            }

            return retArray.ToArray();
        }

        /// <summary>
        /// Reads lines until one format is decided and leaves the reader just after the deciding
        /// line. Six analyser marker lines, counting repeats, give the analyser type: printed date,
        /// station id, device id with location, system with state, lease with producer, and
        /// operator with buyer. One line containing STREAM, or the tool name that SaveGasFile
        /// writes first, gives CSV, but only while no analyser line has been counted. If neither is
        /// reached, the whole stream is consumed and an empty string is returned.
        /// </summary>
        private static string CheckFileHeader(StreamReader gasReader)
        {
            var fileType = string.Empty;
            var r = gasReader;
            var abbHeaderParms1 = 0;
            var csvHeaderParms1 = 0;

            while (!r.EndOfStream)
            {
                var lineString = r.ReadLine();

                if (lineString != null)
                {
                    if (lineString.ToUpper().Contains("PRINTED DATE"))
                    {
                        abbHeaderParms1++;
                    }

                    else if (lineString.ToUpper().Contains("STATION ID"))
                    {
                        abbHeaderParms1++;
                    }

                    else if (lineString.ToUpper().Contains("DEVICE ID") && lineString.ToUpper().Contains("LOCATION"))
                    {
                        abbHeaderParms1++;
                    }

                    else if (lineString.ToUpper().Contains("SYSTEM") && lineString.ToUpper().Contains("STATE"))
                    {
                        abbHeaderParms1++;
                    }

                    else if (lineString.ToUpper().Contains("LEASE") && lineString.ToUpper().Contains("PRODUCER"))
                    {
                        abbHeaderParms1++;
                    }

                    else if (lineString.ToUpper().Contains("OPERATOR") && lineString.ToUpper().Contains("BUYER"))
                    {
                        abbHeaderParms1++;
                    }

                    else if (lineString.ToUpper().Contains("STREAM") && abbHeaderParms1 == 0)
                    {
                        csvHeaderParms1++;
                    }
                    else if (lineString.ToUpper().Contains("SONICEXPLORER") && abbHeaderParms1 == 0)
                    {
                        csvHeaderParms1++;
                    }

                    // Both thresholds are tested after every line, so whichever is reached first
                    // decides, and a single CSV marker is enough.
                    if (abbHeaderParms1 == 6)
                    {
                        fileType = "ABB";
                        break;
                    }
                    if (csvHeaderParms1 == 1)
                    {
                        fileType = "CSV";
                        break;
                    }
                }
            }
            return fileType;
        }

        /// <summary>
        /// Maps the keys MolPercent_0 to MolPercent_20 to the names that SaveGasFile writes. Quotes
        /// and surrounding spaces are ignored for matching, but an unknown input is returned
        /// exactly as passed in, untrimmed.
        /// </summary>
        private static string ConvertFromNumberToName(string gasname)
        {
            var retValue = gasname;

            gasname = gasname.Replace("\"", string.Empty);
            gasname = gasname.Trim();

            switch (gasname)
            {
                case "MolPercent_0":
                    retValue = "METHANE";
                    break;
                case "MolPercent_1":
                    retValue = "NITROGEN";
                    break;
                case "MolPercent_2":
                    retValue = "CO2";
                    break;
                case "MolPercent_3":
                    retValue = "C2";
                    break;
                case "MolPercent_4":
                    retValue = "C3";
                    break;
                case "MolPercent_5":
                    retValue = "H20";
                    break;
                case "MolPercent_6":
                    retValue = "H2S";
                    break;
                case "MolPercent_7":
                    retValue = "H2";
                    break;
                case "MolPercent_8":
                    retValue = "CO";
                    break;
                case "MolPercent_9":
                    retValue = "O2";
                    break;
                case "MolPercent_10":
                    retValue = "iC4";
                    break;
                case "MolPercent_11":
                    retValue = "nC4";
                    break;
                case "MolPercent_12":
                    retValue = "iC5";
                    break;
                case "MolPercent_13":
                    retValue = "nC5";
                    break;
                case "MolPercent_14":
                    retValue = "C6";
                    break;
                case "MolPercent_15":
                    retValue = "C7";
                    break;
                case "MolPercent_16":
                    retValue = "C8";
                    break;
                case "MolPercent_17":
                    retValue = "C9";
                    break;
                case "MolPercent_18":
                    retValue = "C10";
                    break;
                case "MolPercent_19":
                    retValue = "He";
                    break;
                case "MolPercent_20":
                    retValue = "Arg";
                    break;
            }

            return retValue;
        }

        /// <summary>
        /// Inverse lookup used for analyser report rows. Quotes are removed and the name is trimmed
        /// and uppercased, then common formulas and names map to a key, such as Propane to
        /// MolPercent_4. Unknown names give an empty string.
        /// </summary>
        private static string ConvertNameToNumber(string gasname)
        {
            var retValue = string.Empty;

            gasname = gasname.Replace("\"", string.Empty);
            gasname = gasname.Trim().ToUpper();

            switch (gasname)
            {
                case "C1":
                    retValue = "MolPercent_0";
                    break;
                case "METHANE":
                    retValue = "MolPercent_0";
                    break;
                case "N2":
                    retValue = "MolPercent_1";
                    break;
                case "NITROGEN":
                    retValue = "MolPercent_1";
                    break;
                case "CO2":
                    retValue = "MolPercent_2";
                    break;
                case "CARBON DIOXIDE":
                    retValue = "MolPercent_2";
                    break;
                case "CARBONDIOXIDE":
                    retValue = "MolPercent_2";
                    break;
                case "C2":
                    retValue = "MolPercent_3";
                    break;
                case "ETHANE":
                    retValue = "MolPercent_3";
                    break;
                case "C3":
                    retValue = "MolPercent_4";
                    break;
                case "PROPANE":
                    retValue = "MolPercent_4";
                    break;
                case "H20":
                    retValue = "MolPercent_5";
                    break;
                case "WATER":
                    retValue = "MolPercent_5";
                    break;
                case "H2S":
                    retValue = "MolPercent_6";
                    break;
                case "HYDROGEN SULFIDE":
                    retValue = "MolPercent_6";
                    break;
                case "HYDROGENSULFIDE":
                    retValue = "MolPercent_6";
                    break;
                case "H2":
                    retValue = "MolPercent_7";
                    break;
                case "HYDROGEN":
                    retValue = "MolPercent_7";
                    break;
                case "CO":
                    retValue = "MolPercent_8";
                    break;
                case "CARBON MONOXIDE":
                    retValue = "MolPercent_8";
                    break;
                case "CARBONMONOXIDE":
                    retValue = "MolPercent_8";
                    break;
                case "O2":
                    retValue = "MolPercent_9";
                    break;
                case "OXYGEN":
                    retValue = "MolPercent_9";
                    break;
                case "IC4":
                    retValue = "MolPercent_10";
                    break;
                case "I-BUTANE":
                    retValue = "MolPercent_10";
                    break;
                case "ISOBUTANE":
                    retValue = "MolPercent_10";
                    break;
                case "NC4":
                    retValue = "MolPercent_11";
                    break;
                case "N-BUTANE":
                    retValue = "MolPercent_11";
                    break;
                case "BUTANE":
                    retValue = "MolPercent_11";
                    break;
                case "IC5":
                    retValue = "MolPercent_12";
                    break;
                case "I-PENTANE":
                    retValue = "MolPercent_12";
                    break;
                case "ISOPENTANE":
                    retValue = "MolPercent_12";
                    break;
                case "NC5":
                    retValue = "MolPercent_13";
                    break;
                case "N-PENTANE":
                    retValue = "MolPercent_13";
                    break;
                case "PENTANE":
                    retValue = "MolPercent_13";
                    break;
                case "HE":
                    retValue = "MolPercent_19";
                    break;
                case "HELIUM":
                    retValue = "MolPercent_19";
                    break;
                case "ARG":
                    retValue = "MolPercent_20";
                    break;
                case "ARGON":
                    retValue = "MolPercent_20";
                    break;
            }

            // These substring tests run after the switch and override it, with later tests
            // winning, so a label such as C6+ maps to MolPercent_14.
            if (gasname.Contains("C6") || gasname == "N-HEXANE" || gasname == "HEXANE")
            {
                retValue = "MolPercent_14";
            }

            if (gasname.Contains("C7") || gasname == "N-HEPTANE" || gasname == "HEPTANE")
            {
                retValue = "MolPercent_15";
            }

            if (gasname.Contains("C8") || gasname == "N-OCTANE" || gasname == "OCTANE")
            {
                retValue = "MolPercent_16";
            }

            if (gasname.Contains("C9") || gasname == "N-NONANE" || gasname == "NONANE")
            {
                retValue = "MolPercent_17";
            }

            if (gasname.Contains("C10") || gasname == "N-DECANE" || gasname == "DECANE")
            {
                retValue = "MolPercent_18";
            }

            return retValue;
        }

        /// <summary>
        /// A value containing ppm in any case is divided by 10000 to give percent, so 250 ppm gives
        /// 0.025, while other text passes through unchanged. A ppm value whose number cannot be
        /// converted throws a FormatException.
        /// </summary>
        private static string ConvertPPM(string value)
        {
            var convertedValue = value;
            if (value.ToUpper().Contains("PPM"))
            {
                convertedValue = Convert.ToString(Convert.ToDouble(value.ToUpper().Replace("PPM", string.Empty).Trim().Replace("\"", string.Empty).Trim()) / 10000.0);
            }

            return convertedValue;
        }

        /// <summary>
        /// Compares trimmed, uppercased text against both the acronym and the name. With no match,
        /// a new placeholder named default is returned instead of null, so callers test for that
        /// name.
        /// </summary>
        private ClsGasComponent FindClsGasByName(string name)
        {
            var retItem = new ClsGasComponent { ComponentName = "default" };
            var tempStr = name.Trim().ToUpper();
            foreach (var gc in Items)
            {
                if (gc.ComponentAcronym.Trim().ToUpper() == tempStr || gc.ComponentName.Trim().ToUpper() == tempStr)
                {
                    retItem = gc;
                    break;
                }
            }

            return retItem;
        }


        /// <summary>
        /// Attached by SetComponentChangedEventHandlers, so any change on a component makes views
        /// reread MolSum and sends a Refresh event carrying that component. Exceptions thrown by
        /// subscribers are logged and not rethrown.
        /// </summary>
        private void GasComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                CalcMolSum();
                RaiseCollectionChanged(CollectionChangeAction.Refresh, sender);
            }
            catch (Exception err)
            {
                Utils.WriteException(err, "");
            }
        }

        /// <summary>
        /// Reads an analyser report from where CheckFileHeader stopped: one more line is skipped,
        /// then the column line containing RESPONSE and UNNORM% is split into column names, and the
        /// first dashed line ends the header. Data rows follow until a line containing TOTAL, with
        /// dashed lines skipped. Each row is split the same way and applied from its Comp and Norm%
        /// columns.
        /// </summary>
        private void LoadABBFile(StreamReader r)
        {
            var headerColumnNameValues = new string[1];
            string lineString;

            // Zeroing first means components not listed in the report end at 0.
            ZeroValues();

            r.ReadLine();
            while (!r.EndOfStream)
            {
                // loops to find the header values for the correlation names
                lineString = r.ReadLine();
                if (lineString != null)
                {
                    if (lineString.ToUpper().Contains("RESPONSE") && lineString.ToUpper().Contains("UNNORM%"))
                    {
                        headerColumnNameValues = ABBHeaderSplit(lineString);
                    }
                    else if (lineString.Contains("---------------"))
                    {
                        break;
                    }
                }
            }

            while (!r.EndOfStream)
            {
                lineString = r.ReadLine();
                if (lineString != null)
                {
                    if (lineString.ToUpper().Contains("TOTAL"))
                    {
                        break;
                    }

                    if (!lineString.Contains("--------"))
                    {
                        var gasValues = ABBHeaderSplit(lineString);
                        SetGasValue(headerColumnNameValues, gasValues, "Comp", "Norm%");
                    }
                }
            }
        }

        private void RaiseCollectionChanged(CollectionChangeAction action, object element)
        {
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, element));
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called only from ColGasCompFactory; running it a second time would subscribe each
        /// component twice and double every notification.
        /// </summary>
        private void SetComponentChangedEventHandlers()
        {
            foreach (var gasComp in this)
            {
                gasComp.PropertyChanged += GasComponentPropertyChanged;
            }
        }

        /// <summary>
        /// Finds the positions of the gasName and gasValue columns by exact, case-sensitive match.
        /// It then applies the row to the component whose ComponentAcronym equals the MolPercent_N
        /// key that ConvertNameToNumber gives for the row's name. Both columns must exist and the
        /// row must be long enough, or the indexing throws and LoadGasFile's handler catches it.
        /// Returns the updated component's name, or an empty string when none matched.
        /// </summary>
        private string SetGasValue(IList<string> columnNames, IList<string> values, string gasName, string gasValue)
        {
            var updatedName = string.Empty;

            var nameIndex = -1;
            var valueIndex = -1;
            for (var i = 0; i < columnNames.Count; i++)
            {
                if (columnNames[i] == gasName)
                {
                    nameIndex = i;
                }
                else if (columnNames[i] == gasValue)
                {
                    valueIndex = i;
                }

                // Stops as soon as both columns are found; the else-if means a single column name
                // cannot fill both indices.
                if (nameIndex > -1 && valueIndex > -1)
                {
                    break;
                }
            }

            foreach (var gc in Items)
            {
                if (gc.ComponentAcronym == ConvertNameToNumber(values[nameIndex]))
                {
                    // Applies the same conversion as the comma-separated loader: ppm becomes
                    // percent, unparseable text becomes 0 and negatives are clamped to 0. As in
                    // that loader, the parameter item's change flag is set here.
                    values[valueIndex] = ConvertPPM(values[valueIndex]);
                    double dbValue;
                    double.TryParse(values[valueIndex], out dbValue);
                    if (dbValue < 0)
                    {
                        dbValue = 0;
                    }
                    gc.MolPercent = dbValue;
                    gc.MolPercentParmItem.ValueChanged = true;
                    updatedName = gc.ComponentName;
                    break;
                }
            }

            return updatedName;
        }
    }
}
