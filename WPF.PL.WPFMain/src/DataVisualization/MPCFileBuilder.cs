/*
 * Converts a folder of raw binary meter captures into rows of an MPC text file. BuildFile first
 * reads detectiondata.bin into two Int16 words per channel and transducer. It then calls
 * LoadSampleData2, which reads each of sampledata_p1.bin to sampledata_p8.bin into one Int16 array
 * per transducer plus an offset value for each. Finally it appends one comma-separated row per
 * channel and transducer pair through WriteMPCRow, every row stamped with the creation time of
 * detectiondata.bin. The input folder must hold these files under these exact names, and the
 * output file is appended to rather than replaced.
 */
using System;
using System.Linq;
using PrireRia.Utils;
using System.IO;
using System.Windows;
using Utils = PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Holds only the two paths, so each BuildFile call reads all input files again.
    /// </summary>
    public class MPCFileBuilder
    {
        public MPCFileBuilder(string sOutputFile, string sInputFolder)
        {
            OutputFilePath = sOutputFile;
            // Every input path below is built by plain concatenation, such as InputFolder +
            // "detectiondata.bin", so the folder is passed through EnsureLastChar with the
            // directory separator before it is stored.
            Utils.Utils.EnsureLastChar(ref sInputFolder,Path.DirectorySeparatorChar);
            InputFolder = sInputFolder;
        }

        //Load All 8 Channels, 2 Sonic Transducers.
        public string InputFolder { get; set; }     //holds the folder path (and meter name) to build the MPC file with. 
        public string OutputFilePath { get; set; }  //Holds the output path (and meter name) to create the MPC file.

        public void BuildFile() 
        {
            try
            {
                // Indexed [channel 0-7, transducer 0-1, word]: word 0 is the first Int16 read for
                // that pair and word 1 the second.
                short[,,] arrDetectionData = new short[8, 2, 2];
                // Each cell receives an Int16[] from LoadSampleData2; a cell stays null when that
                // channel's sample file does not exist.
                Array[,] arrSampleData = new short[8, 2][];
                // Per channel, [.,0] is the offset value for transducer 1 and [.,1] the one for
                // transducer 2; LoadSampleData2 sets both to 0 when a file fails its layout check.
                int[,] offsetinfo = new int[8, 2];
                LoadDetectionData(ref arrDetectionData);
                LoadSampleData2(arrSampleData, ref offsetinfo);
                //Timestamp file stamp
                DateTime dtFile = new FileInfo(InputFolder + "detectiondata.bin").CreationTime;

                // FileMode.Append creates the file if it is absent and otherwise adds the new rows
                // after the existing content.
                StreamWriter swMPCFile = new StreamWriter(new FileStream(OutputFilePath, FileMode.Append));   
            
                // Rows come out channel-major: channel 1 transducer 1, channel 1 transducer 2,
                // channel 2 transducer 1, and so on. A null sample array makes WriteMPCRow write
                // nothing, so a missing sample file drops both rows of its channel.
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        // The start sample is always written as 0, and the two detection words and
                        // the channel's offset fill the last three arguments.
                        WriteMPCRow(swMPCFile, dtFile, i, j, 0, ((Int16[])arrSampleData[i, j]),
                            arrDetectionData[i, j, 1], arrDetectionData[i, j, 0], offsetinfo[i, j]);
                    }
                }
                swMPCFile.Close();
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
                // The exception is logged and then rethrown with its stack trace intact, so
                // callers still see the failure.
                throw;
            }
        }

        /// <summary>
        /// Reads detectiondata.bin as 32 little-endian Int16 values, two per transducer, two
        /// transducers per channel and eight channels, in that nested order. A shorter file makes
        /// ReadInt16 throw EndOfStreamException.
        /// </summary>
        private void LoadDetectionData(ref short[,,] arrDetectionData)
        {
            //Ref: 5.1.2.6.4
            using (BinaryReader brdDetection = new BinaryReader(new FileStream(InputFolder + "detectiondata.bin", FileMode.Open)))
            {
            for (int iChannel = 0; iChannel < 8; iChannel++)
            {
                for (int iTransducer = 0; iTransducer < 2; iTransducer++)
                {
                    arrDetectionData[iChannel, iTransducer, 0] = brdDetection.ReadInt16(); //DC Offset
                    arrDetectionData[iChannel, iTransducer, 1] = brdDetection.ReadInt16(); //Detection Point
                }
            }

            brdDetection.Close();
            }
        }


        /// <summary>
        /// Reads each channel's sample file whole as Int16 values. The first value gives datastart,
        /// and the value at index datastart gives the second transducer's count. The layout is
        /// accepted only when datastart plus that count equals the total number of values;
        /// otherwise the file is split into two equal halves with zero offsets. The parameter is
        /// typed as Array so the 8x2 array from BuildFile can be filled through SetValue.
        /// </summary>
        public void LoadSampleData2(Array arrSampleData, ref int[,] offsetinfo)
        {
            BinaryReader brdSampleData = null;
            try
            {
                // File names number channels 1 to 8, but results are stored at index iChannel - 1.
                for (int iChannel = 1; iChannel <= 8; iChannel++)
                {
                    string sFile = string.Format("{0}sampledata_p{1}.bin", InputFolder, iChannel);
                    bool correctsamples = false;
                    //Make Sure the file exists                    
                    FileInfo fi = new FileInfo(sFile);
                    if (fi.Exists)
                    {
                        int totalbytes = (int)fi.Length;
                        // Integer division drops a trailing odd byte: 2001 bytes give 1000
                        // samples.
                        int totalsamples = totalbytes / 2;
                        Int16[] alldata = new Int16[totalsamples];
                        if (totalsamples != 0)
                        {
                            brdSampleData = new BinaryReader(new FileStream(sFile, FileMode.Open));
                            for (int i = 0; i < totalsamples; i++)
                            {
                                Int16 x = brdSampleData.ReadInt16();
                                alldata[i] = x;
                            }
                            brdSampleData.Close();
                            int datastart = alldata[0];
                            int trandatasamples = -1;
                            // When datastart is negative or past the end of the data,
                            // trandatasamples stays at -1.
                            if(datastart < alldata.Length && datastart>=0)
                            {
                                trandatasamples = alldata[datastart];                                
                            }
                            // Example: 1000 values with alldata[0] = 600 and alldata[600] = 400
                            // pass, since 600 + 400 = 1000. Transducer 1 then takes values 0-599
                            // and transducer 2 takes values 600-999.
                            if (datastart + trandatasamples == totalsamples)
                            {
                                correctsamples = true;
                            }

                            if (correctsamples)
                            {
                                //format is: data start index, 20 offset samples, trans01 number, trans02 number, trans01 data, trans02 data, 20 offset samples
                                //before or after samples
                                offsetinfo[iChannel - 1, 0] = alldata[datastart-1];
                                // Together with the line above, the value just before index
                                // datastart becomes transducer 1's offset and the last value in
                                // the file becomes transducer 2's. In the example above these are
                                // alldata[599] and alldata[999].
                                offsetinfo[iChannel - 1, 1] = alldata[alldata.Length-1];

                                int trans1number = datastart;
                                int trans2number = trandatasamples;

                                for (int iTransducer = 0; iTransducer < 2; iTransducer++)
                                {
                                    if (iTransducer == 0)
                                    {
                                        int offsetnumber = offsetinfo[iChannel - 1, 0];
                                        // A negative offset is clamped to 0 for the array layout
                                        // only; offsetinfo keeps the raw value, which WriteMPCRow
                                        // later writes out.
                                        if (offsetnumber < 0)
                                        {
                                            offsetnumber = 0;
                                        }
                                        // The array is longer than the transducer's data by the
                                        // offset. Indexes 0-20 get the first 21 values unchanged,
                                        // every later value moves up by offsetnumber, and the gap
                                        // at 21..20+offsetnumber stays zero. Example: an offset of
                                        // 10 with 600 values gives a 610-element array with zeros
                                        // at indexes 21-30.
                                        Int16[] iarrT1 = new Int16[trans1number + offsetnumber];
                                        arrSampleData.SetValue(iarrT1, (iChannel - 1), iTransducer);
                                        //assign transducer 1 data
                                        for (int k = 0; k < trans1number; k++)
                                        {
                                            if (k < 21)
                                            {
                                                Int16 x = alldata[k];
                                                iarrT1[k] = x;
                                            }
                                            else
                                            {
                                                Int16 x = alldata[k];
                                                iarrT1[k + offsetnumber] = x;
                                            }                                            
                                        }                                       
                                    }
                                    else
                                    {
                                        int offsetnumber = offsetinfo[iChannel - 1, 1];
                                        if (offsetnumber < 0)
                                        {
                                            offsetnumber = 0;
                                        }
                                        Int16[] iarrT2 = new Int16[trans2number + offsetnumber];
                                        arrSampleData.SetValue(iarrT2, (iChannel - 1), iTransducer);
                                        for (int k = 0; k < trans2number; k++)
                                        {
                                            int index = (k + trans1number);
                                            // Any index outside alldata is skipped, leaving that
                                            // slot at zero.
                                            if(index>=alldata.Length || index < 0){continue;}
                                            // Same split as for transducer 1: the first 21 of its
                                            // values keep their index and the rest shift up by
                                            // this transducer's offset.
                                            if (k < 21)
                                            {
                                                Int16 x = alldata[index];
                                                iarrT2[k] = x;
                                            }
                                            else
                                            {
                                                Int16 x = alldata[index];
                                                iarrT2[k + offsetnumber] = x;
                                            }            
                                        }
                                    }
                                } 
                            }
                            else
                            {
                                offsetinfo[iChannel - 1, 0] = 0;
                                offsetinfo[iChannel - 1, 1] = 0;
                                // Fallback when the layout check fails: each transducer gets half
                                // the value count. For example, 1001 values give 500 each, with
                                // transducer 2 starting at index 500 and the last value left out.
                                int samplesPerTransducer = ( ((int)fi.Length)/2)/2;
                                for (int iTransducer = 0; iTransducer < 2; iTransducer++)
                                {
                                    Int16[] iarr = new Int16[samplesPerTransducer];
                                    arrSampleData.SetValue(iarr, (iChannel - 1), iTransducer);
                                    int offset = 0;
                                    if (iTransducer == 1)
                                    {
                                        offset = samplesPerTransducer;
                                    }
                                    for (int i = 0; i < samplesPerTransducer; i++)
                                    {
                                        Int16 x = alldata[i + offset];
                                        iarr[i] = x;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A zero-length file yields empty arrays rather than nulls, so
                            // WriteMPCRow still writes rows for that channel.
                            Int16[] iarrT1 = new Int16[0];
                            arrSampleData.SetValue(iarrT1, (iChannel - 1), 0);
                            Int16[] iarrT2 = new Int16[0];
                            arrSampleData.SetValue(iarrT2, (iChannel - 1), 1);
                        }
                      
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
                throw;
            }
        }


        private void LoadSampleData(System.Array arrSampleData)
        {
            BinaryReader brdSampleData = null;
            try
            {
                for (int iChannel = 1; iChannel <= 8; iChannel++)
                {
                    string sFile = string.Format("{0}sampledata_p{1}.bin", InputFolder, iChannel);

                    //Make Sure the file exists
                    FileInfo fi = new FileInfo(sFile);
                    if (fi.Exists)
                    {
                        //Each Transducer (DCTDR Status and DCTDR Status).
                        int nSamplesPerTransducer = ((int)fi.Length) / 2;
                        brdSampleData = new BinaryReader(new FileStream(sFile, FileMode.Open));
                        for (int iTransducer = 0; iTransducer < 2; iTransducer++)
                        {
                            Int16[] iarr = new Int16[(nSamplesPerTransducer)];
                            arrSampleData.SetValue(iarr, iChannel - 1, iTransducer);
                            for (int i = 0; i < nSamplesPerTransducer ; i++)
                            {
                                Int16 x = brdSampleData.ReadInt16();
                                iarr[i] = x;
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                throw ex;
            }
            finally
            {
                if (brdSampleData != null)
                    brdSampleData.Close();
            }
        }

        /// <summary>
        /// Builds one row: a date field, a time field (the format string itself contains a comma),
        /// 1-based channel, 1-based transducer, start sample, one field per sample, then detection
        /// point and DC offset. Example: channel index 0, transducer index 1, offset 10 and three
        /// samples give "date,time,1,2,0,10,s1,s2,DP,DC".
        /// </summary>
        private static void WriteMPCRow(StreamWriter sw, DateTime dtDate, int iChannel, int iTransducer, int iStartSample, Int16[] arrSamples, int iDCOffset, int iDetectionPoint, int offset)
        {
            // "MMMMM" writes the full month name, which MPCFileRow maps back to a number through
            // GetMonthNumber.
            string sRow = string.Format("{0:yyyy:MMMMM:dd,HH:mm:ss},{1},{2},{3},",
                dtDate, iChannel + 1, iTransducer + 1, iStartSample);
            // A null array writes nothing at all, not even the leading fields.
            if (arrSamples != null)
            {
                for (int i = 0; i < arrSamples.GetLength(0); i++)
                {
                    // The first sample column carries the offset value instead of sample 0;
                    // MPCFileRow.GraphingFFT reads it back as Samples[0].
                    if (i == 0)
                    {
                        sRow += offset.ToString() + ",";
                    }
                    else
                    {
                        sRow += ((Int16)arrSamples.GetValue(i)).ToString() + ",";
                    }
                }
                // A non-negative detection point is moved by the offset, while a negative one is
                // written unchanged.
                if (iDetectionPoint >= 0)
                {
                    iDetectionPoint += offset;
                }
                sRow += iDetectionPoint.ToString() + "," + iDCOffset.ToString();
                sw.WriteLine(sRow);
            }
        }
    }
}
