/*
 * Holds an ordered list of gas components, each a name and a mole percent, and writes it to and
 * reads it from a comma-separated text file. Save turns each internal key such as "MolPercent_0"
 * into a readable name through ConvertFromNumberToName. It writes a version header, a column
 * header, one row per gas and a TOTAL row with the sum. Load clears the list, finds the column
 * header, and turns each row into a Gas through LoadGas and ConvertName until it meets a TOTAL
 * row. LoadSuccessful reports whether that TOTAL row was reached after at least one gas row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Reflection;

namespace WPF.PL.WPFMain.Utilities
{
    /// <summary>
    /// One component of a composition: after Load, Name holds a key from "MolPercent_0" to
    /// "MolPercent_20", or an empty string for an unrecognised name, and MolPct holds the value in
    /// percent.
    /// </summary>
    public class Gas
    {
        private string gasName;

        public string Name
        {
            get { return gasName; }
            set { gasName = value; }
        }

        private double gasMolPct;

        public double MolPct
        {
            get { return gasMolPct; }
            set { gasMolPct = value; }
        }

        /// <summary>
        /// A new Gas starts with an empty name and zero percent until the caller or LoadGas fills
        /// it in.
        /// </summary>
        public Gas()
        {
            gasName = string.Empty;
            gasMolPct = 0;
        }
    }

    public class GasList
    {
        /// <summary>
        /// Entries keep the order in which they were added or read, and Save writes them in that
        /// same order.
        /// </summary>
        private List<Gas> gasList;
        
        public void Add(Gas gas)
        {
            gasList.Add(gas);
        }

        /// <summary>
        /// Passes straight through to the list, so an index outside 0..Length-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Gas this[int index]
        {
            get { return gasList[index]; }
            set { gasList[index] = value; }
        }

        /// <summary>
        /// Only Load changes this flag inside the class, and it is false when the object is
        /// created.
        /// </summary>
        private bool loadSuccessful;

        public bool LoadSuccessful
        {
            get { return loadSuccessful; }
            set { loadSuccessful = value; }
        }

        public int Length
        {
            get { return gasList.Count; }
        }

        public GasList()
        {
            gasList = new List<Gas>();
            loadSuccessful = false;
        }

        public void ClearList()
        {
            gasList.Clear();
        }

        /// <summary>
        /// Keeps every entry and its name but resets each percentage, unlike ClearList, which
        /// removes the entries.
        /// </summary>
        public void ZeroList()
        {
            foreach (Gas g in gasList)
            {
                g.MolPct = 0;
            }
        }

        public string AssemblyVersion
        {
            get
            {
                // The version of the assembly running this code, which Save writes into the first
                // line of the file.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
        public void Save(string filename)
        {
            StreamWriter sw = null;
            FileStream fs = null;
            
            try
            {
                // FileMode.Create replaces any existing file of the same name.
                fs = new FileStream(filename, FileMode.Create);
                sw = new StreamWriter(fs);

                double sum = 0;

                string firstLine = "SonicExplorer Gas Comp " + AssemblyVersion;
                sw.WriteLine(firstLine);

                // The leading comma leaves column 0 unnamed and puts "MolPct" at index 1, which is
                // where LoadGas looks for the percentage.
                firstLine = ",MolPct";
                sw.WriteLine(firstLine);

                foreach (Gas g in gasList)
                {
                    // For example, "MolPercent_0" with 85.5 becomes "METHANE , 85.5"; Load later
                    // splits this on the comma and trims the quotes and spaces from the name.
                    string gasname = ConvertFromNumberToName(g.Name) + " , " + g.MolPct.ToString();

                    sw.WriteLine(gasname);
                    sum += g.MolPct;
                }

                // Load stops at the first line that contains "TOTAL", and it sets LoadSuccessful
                // only when it finds one.
                string totalLine = "TOTAL," + sum.ToString();
                sw.WriteLine(totalLine);
            }

            catch (Exception)
            {
                // The bare throw passes the exception on with its stack trace intact, and the
                // finally block below still closes the file.
                throw;
            }
            finally
            {
                //  Close StreamWrite and File Stream
                if (sw != null)
                {
                    // The writer is closed before the stream so that any text still in its buffer
                    // is flushed to the file.
                    sw.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }




        }

        /// <summary>
        /// The stream and reader are opened before the try, so if opening fails the exception
        /// leaves the method without reaching the finally block.
        /// </summary>
        public void Load(string filename)
        {


                FileStream fs = new FileStream(filename, FileMode.Open);
                StreamReader sr = new StreamReader(fs);
                try
                {

                int totalRows = 0;
                string[] columnNames;
                string[] values;

                string line = sr.ReadLine();
                // The first line is a title. A second title line is skipped only when the first
                // contains the lowercase text "stream", and a file written by Save has no such
                // line.
                if (line.Contains("stream"))
                {
                    sr.ReadLine();
                }
                // This line gives the column names that LoadGas matches by position.
                line = sr.ReadLine();

                //  Remove all gases from the current list
                columnNames = line.Split(',');
                // The flag is reset before the list is cleared, so if a row throws, the flag stays
                // false and the list keeps the rows read so far.
                loadSuccessful = false;
                gasList.Clear();

                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();

                    // Any line with "TOTAL" in it ends the read, and lines after it are ignored.
                    if (line.Contains("TOTAL"))
                    {
                        loadSuccessful = true;
                        break;
                    }
                    
                    //  read record and split by comma.
                    values = line.Split(',');

                    //  Load the gas values from the record values.
                    gasList.Add(LoadGas(columnNames, values));

                    // Counts gas rows so that a file whose TOTAL row follows the header directly
                    // is reported as unsuccessful.
                    totalRows += 1;
                }

                // Running out of lines without a TOTAL row also leaves the flag false, because it
                // was reset above.
                if (totalRows == 0)
                {
                    loadSuccessful = false;
                }
                }
                finally
                {
                // Closing the reader also closes the stream under it, and the extra Close and
                // Dispose calls here are repeat calls on objects already closed.
                sr.Close();
                fs.Close();
                fs.Dispose();
                sr.Dispose();
                }



        }

        private Gas LoadGas(string[] columnNames, string[] values)
        {

            Gas newGas = new Gas();
            // Field 0 of each row is the gas name, which ConvertName turns into a "MolPercent_n"
            // key.
            newGas.Name = ConvertName(values[0].ToString());

            // Columns are matched by the index they share with the header. Every column from index
            // 1 on is parsed as a number, but only the one named "MolPct" is stored in the Gas.
            for (int i = 1; i < columnNames.Length; i++)
            {
                string column = columnNames[i];
                //Do cleanup for reading XLS

                column = column.Replace("\"", string.Empty);
                column = column.Trim();
                double value;
                // A value marked PPM is turned into percent: "500 PPM" becomes 500, then 500 /
                // 10000 = 0.05. The array entry is overwritten with "0.05" before it is parsed.
                if (values[i].Contains("PPM"))
                {
                    double temp=Convert.ToDouble(values[i].Replace("PPM", string.Empty).Trim().Replace("\"",string.Empty).Trim());
                    temp = temp / 10000;
                    values[i] = Convert.ToString(temp); 
                }
                value = Convert.ToDouble(values[i]);


                if (column == "MolPct")
                {
                    newGas.MolPct = value;
                }
               
            }

            return newGas;
        }

        /// <summary>
        /// Maps an internal key back to the display name that Save writes; ConvertName performs the
        /// reverse mapping.
        /// </summary>
        private string ConvertFromNumberToName(string gasname)
        {
            // The default is the raw input, before trimming, so a name with no match is written
            // out unchanged, quotes and spaces included.
            string returnVal = gasname;
            
            //Do cleanup for reading XLS

            gasname = gasname.Replace("\"", string.Empty);
            gasname = gasname.Trim();

            // Keys 0 to 20 map to the short names that ConvertName also accepts, so a file written
            // by Save can be loaded back.
            switch (gasname)
            {
                case "MolPercent_0":
                    returnVal = "METHANE";
                    break;
                case "MolPercent_1":
                    returnVal = "NITROGEN";
                    break;
                case "MolPercent_2":
                    returnVal = "CO2";
                    break;
                case "MolPercent_3":
                    returnVal = "C2";
                    break;
                case "MolPercent_4":
                    returnVal = "C3";
                    break;
                case "MolPercent_5":
                    returnVal = "H20";
                    break;
                case "MolPercent_6":
                    returnVal = "H2S";
                    break;
                case "MolPercent_7":
                    returnVal = "H2";
                    break;
                case "MolPercent_8":
                    returnVal = "CO";
                    break;
                case "MolPercent_9":
                    returnVal = "O2";
                    break;
                case "MolPercent_10":
                    returnVal = "iC4";
                    break;
                case "MolPercent_11":
                    returnVal = "nC4";
                    break;
                case "MolPercent_12":
                    returnVal = "iC5";
                    break;
                case "MolPercent_13":
                    returnVal = "nC5";
                    break;
                case "MolPercent_14":
                    returnVal = "C6";
                    break;
                case "MolPercent_15":
                    returnVal = "C7";
                    break;
                case "MolPercent_16":
                    returnVal = "C8";
                    break;
                case "MolPercent_17":
                    returnVal = "C9";
                    break;
                case "MolPercent_18":
                    returnVal = "C10";
                    break;
                case "MolPercent_19":
                    returnVal = "He";
                    break;
                case "MolPercent_20":
                    returnVal = "Arg";
                    break;
            }
            return returnVal;
        }

        /// <summary>
        /// Turns a file name for a gas into the internal key. A name with no match gives an empty
        /// string.
        /// </summary>
        private string ConvertName(string gasname)
        {
            string returnVal = string.Empty;
            //Do cleanup for reading XLS

            gasname = gasname.Replace("\"", string.Empty);
            gasname = gasname.Trim();

            // The match is exact and case-sensitive. Both short formulas and spelled-out names are
            // accepted, so "C1" and "METHANE" both give "MolPercent_0".
            switch (gasname)
            {
                case "C1":
                    returnVal = "MolPercent_0";
                    break;
                case "METHANE":
                    returnVal = "MolPercent_0";
                    break;
                case "N2":
                    returnVal = "MolPercent_1";
                    break;
                case "NITROGEN":
                    returnVal = "MolPercent_1";
                    break;
                case "CO2":
                    returnVal = "MolPercent_2";
                    break;
                case "CARBON DIOXIDE":
                    returnVal = "MolPercent_2";
                    break;
                case "C2":
                    returnVal = "MolPercent_3";
                    break;
                    case "ETHANE":
                    returnVal = "MolPercent_3";
                    break;
                case "C3":
                    returnVal = "MolPercent_4";
                    break;
                case "PROPANE":
                    returnVal = "MolPercent_4";
                    break;
                case "H20":
                    returnVal = "MolPercent_5";
                    break;
                    case "WATER":
                    returnVal = "MolPercent_5";
                    break;
                case "H2S":
                    returnVal = "MolPercent_6";
                    break;
                    case "HYDROGEN SULFIDE":
                    returnVal = "MolPercent_6";
                    break;
                case "H2":
                    returnVal = "MolPercent_7";
                    break;
                    case "HYDROGREN":
                    returnVal = "MolPercent_7";
                    break;
                case "CO":
                    returnVal = "MolPercent_8";
                    break;
                case "CARBON MONOXIDE":
                    returnVal = "MolPercent_8";
                    break;
                case "O2":
                    returnVal = "MolPercent_9";
                    break;
                case "OXYGEN":
                    returnVal = "MolPercent_9";
                    break;
                case "iC4":
                    returnVal = "MolPercent_10";
                    break;
                    case "i-BUTANE":
                    returnVal = "MolPercent_10";
                    break;
                case "nC4":
                    returnVal = "MolPercent_11";
                    break;
                    case "n-BUTANE":
                    returnVal = "MolPercent_11";
                    break;
                case "iC5":
                    returnVal = "MolPercent_12";
                    break;
                    case "i-PENTANE":
                    returnVal = "MolPercent_12";
                    break;
                case "nC5":
                    returnVal = "MolPercent_13";
                    break;
                    case "n-PENTANE":
                    returnVal = "MolPercent_13";
                    break;
                case "C6":
                    returnVal = "MolPercent_14";
                    break;
                case "n-HEXANE":
                    returnVal = "MolPercent_14";
                    break;
                case "C7":
                    returnVal = "MolPercent_15";
                    break;
                case "n-HEPTANE":
                    returnVal = "MolPercent_15";
                    break;
                case "C8":
                    returnVal = "MolPercent_16";
                    break;
                case "n-OCTANE":
                    returnVal = "MolPercent_16";
                    break;
                case "C9":
                    returnVal = "MolPercent_17";
                    break;
                case "n-NONAE":
                    returnVal = "MolPercent_17";
                    break;
                case "C10":
                    returnVal = "MolPercent_18";
                    break;
                case "n-DECANE":
                    returnVal = "MolPercent_18";
                    break;
                case "He":
                    returnVal = "MolPercent_19";
                    break;
                    case "HELIUM":
                    returnVal = "MolPercent_19";
                    break;
                case "Arg":
                    returnVal = "MolPercent_20";
                    break;
                    case "ARGON":
                    returnVal = "MolPercent_20";
                    break;
                
            }

            //Separate statments if input file format is different 

            if (gasname.Contains("C6"))
            {
                // These substring checks run after the switch and override it. For example, "C6+"
                // has no case above, but it contains "C6" and becomes "MolPercent_14"; a name
                // containing "C10" is mapped last, to "MolPercent_18".
                returnVal = "MolPercent_14";
            }
            if (gasname.Contains("C7"))
            {
                returnVal = "MolPercent_15";
            }
            if (gasname.Contains("C8"))
            {
                returnVal = "MolPercent_16";
            }
            if (gasname.Contains("C9"))
            {
                returnVal = "MolPercent_17";
            }
            if (gasname.Contains("C10"))
            {
                returnVal = "MolPercent_18";
            }

            ///Separate statements for other gas formats
            if (gasname == "n-HEXANE")
            {
                    // These exact-name checks give the same keys as the matching cases in the
                    // switch, so they do not change the result.
                    returnVal = "MolPercent_14";
            }
            if (gasname == "n-HEPTANE")
            {
                returnVal = "MolPercent_15";
            }
            if (gasname == "n-OCTANE")
            {
                returnVal = "MolPercent_16";
            }
            if (gasname == "n-NONAE")
            {
                returnVal = "MolPercent_17";
            }
            if (gasname == "n-DECANE")
            {
                returnVal = "MolPercent_18";
            }
            // The caller stores this key as Gas.Name, and Save later turns it back into a display
            // name.
            return returnVal;
        }
    }
}
