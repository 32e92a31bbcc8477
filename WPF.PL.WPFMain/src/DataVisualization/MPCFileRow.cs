/*
 * Represents one row of an MPC CSV file, holding the samples of one channel and transducer, and
 * turns it into frequency-domain data for graphing. A row is either parsed from the next line of a
 * StreamReader or built from values. On parsing, SetMPCFileNumber numbers the row among those rows
 * of its MPCFile that share its channel and transducer. GraphingFFT drops the leading block, pads
 * the data to a power of two, runs AForge's forward FFT and pairs each bin with its frequency, and
 * GraphingFFTAsPoints thins that result into WPF points.
 */
using AForge.Math;
using PrireRia;
using PrireRia.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows;
using WPF.PL.WPFMain.Windows.Main.Graphing;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class MPCFileRow
    {
        #region Constructor
        public MPCFileRow(System.IO.StreamReader sr, MPCFile mpcFile)
        {
            mLanguage = (System.Windows.Application.Current.Resources["LangNew"] as LanguageManagerEx);



            this.MPCFile = mpcFile;
            // The field layout matches MPCFileBuilder.WriteMPCRow: date, time, channel,
            // transducer, start sample, sample fields, detection point, DC offset.
            string[] rows = sr.ReadLine().Split(',');
            // Splitting on ':' gives year, month name and day, and hours, minutes and seconds. If
            // parsing fails, the error is logged and Date keeps its default value; the int.Parse
            // calls after the try are not guarded and throw on bad fields.
            string[] datePart = rows[0].Split(':');
            string[] timePart = rows[1].Split(':');
            try
            {
                this.Date = new DateTime(int.Parse(datePart[0]), GetMonthNumber(datePart[1]), int.Parse(datePart[2]), int.Parse(timePart[0]), int.Parse(timePart[1]), int.Parse(timePart[2]));
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex);
            }
            this.Channel = int.Parse(rows[2]);
            this.Transducer = int.Parse(rows[3]);

            // Must run after Channel and Transducer are set, since the numbering compares them.
            SetMPCFileNumber();

            this.StartSample = int.Parse(rows[4]);
            // Sized to the fields between the five leading fields and the two trailing ones.
            this.Samples = new int[rows.Length - 7];
            for (int i = 5; i < rows.Length - 3; i++)
            {
                this.Samples[i - 5] = int.Parse(rows[i]);
            }
            DCOffset = int.Parse(rows[rows.Length - 1]);
            DetectionPoint = int.Parse(rows[rows.Length - 2]);
        }

        //Constructor used to make Files                     
        public MPCFileRow(DateTime dtDate, int iChannel, int iTransducer, int iStartSample, int[] arrSamples, int iDCOffset, int iDetectionPoint, MPCFile mpcFile)
        {
            mLanguage = (System.Windows.Application.Current.Resources["LangNew"] as LanguageManagerEx);

            this.Date = dtDate;
            this.Channel = iChannel;
            this.Transducer = iTransducer;
            this.StartSample = iStartSample;
            this.Samples = arrSamples;
            this.DCOffset = iDCOffset;
            this.DetectionPoint = iDetectionPoint;
            this.MPCFile = mpcFile;
        }
        #endregion //Constructor

        Midafen.Languages.LanguageManager mLanguage;
        #region Properties
        public int Channel { get; set; }
        public int DCOffset { get; set; }
        public DateTime Date { get; set; }
        public int DetectionPoint { get; set; }
        public MPCFile MPCFile { get; set; }
        public int MPCFileNumber { get; set; }
        public int[] Samples { get; set; }
        public int[] FFTArray { get; set; }
        public int StartSample { get; set; }
        public int Transducer { get; set; }
        #endregion //Properties

        #region Methods
        public double[,] GraphingFFT(bool bABS = false, bool bSQR = false, bool bBiPolar = false)
        {
            //Put this value in SE.config so it can be changed at runtime to reflect possibly differnt hardware
            double Fs = double.Parse(ConfigurationManager.AppSettings["SampleRate"]);

            //Find DC Offset
            int iStart = this.Samples[0] + 21;

            //Remove DC Offset
            this.FFTArray = new int[this.Samples.Length - iStart];
            // For rows written by MPCFileBuilder, Samples[0] holds the channel offset, so iStart
            // skips the 21 leading values plus the offset-length block inserted after them.
            // Example: Samples[0] = 10 gives iStart = 31, and 600 samples leave 569 values in
            // FFTArray.
            int j = 0;

            for (int i = 0; i < this.Samples.Length; i++)
            {
                if (i >= iStart)
                {
                    //this belongs to the new array.
                    this.FFTArray[j] = this.Samples[i];
                    j++;
                }
            }

            //The length of the FFT has to be the next 2^N place.
            int iPadding = Tools.GetNextPowerOf2(this.FFTArray.Length);
            double[,] xy = new double[this.FFTArray.Length, 2];
            // DataPointsToComplex appends zeros up to the padded length, which AForge's FFT
            // requires to be a power of two; bBiPolar decides whether DCOffset is subtracted.
            AForge.Math.Complex[] FFT = DataPointsToComplex(iPadding - this.FFTArray.Length, bBiPolar);
            AForge.Math.FourierTransform.FFT(FFT, AForge.Math.FourierTransform.Direction.Forward);

            // Bins are Fs divided by the padded length apart: Fs = 1,024,000 with 1024 points
            // gives 1000 per bin. Only the first FFTArray.Length bins are returned.
            double Cnt = Fs / FFT.Length;
            double dX = 0;
            for (int i = 0; i < this.FFTArray.Length; i++)
            {
                xy[i, 0] = dX;

                // bSQR selects the complex magnitude; otherwise the real part is used, made
                // absolute when bABS is set.
                if (bSQR)
                {
                    xy[i, 1] = FFT[i].Magnitude;
                }
                else
                {
                    xy[i, 1] = (bABS == false) ? FFT[i].Re : Math.Abs(FFT[i].Re);
                }

                dX = (dX + Cnt);
            }
            return xy;
        }

        // Split the FFT into an array of points.        
        public System.Collections.Generic.List<Point> GraphingFFTAsPoints(bool bABS = false, bool bSQR = false, bool bBiPolar = false)
        {
            double[,] xy = GraphingFFT(bABS, bSQR, bBiPolar);

            System.Collections.Generic.List<Point> points = new System.Collections.Generic.List<Point>();
            // Keeps only the first half of the rows and, within that half, every even index.
            // Example: 569 rows give i = 0, 2, ..., 282, which is 142 points.
            for (int i = 0; i < xy.GetLength(0) / 2; i++)
            {
                if (i % 2 == 0)
                {
                    points.Add(new Point(xy[i, 0], xy[i, 1]));
                }
            }
            return points;
        }

        /// <summary>
        /// Counts the rows that MPCFile enumerates with the same channel and transducer and adds 1,
        /// so two matching rows give 3. NumberOfFiles on the MPCFile changes only when at least one
        /// match is found.
        /// </summary>
        public void SetMPCFileNumber()
        {
            //We need to get the file number for this graph.
            MPCFileNumber = 1;
            foreach (MPCFileRow mpcRow in this.MPCFile)
            {
                if (mpcRow.Channel == this.Channel && mpcRow.Transducer == this.Transducer)
                {
                    MPCFileNumber++;
                    this.MPCFile.NumberOfFiles = MPCFileNumber;
                }
            }
        }
        
        public AForge.Math.Complex[] DataPointsToComplex(int iPadding, bool bSubtractDCOffset = false)
        {
            AForge.Math.Complex[] FFT = new AForge.Math.Complex[this.FFTArray.Length + iPadding];

            for (int i = 0; i < FFT.Length; i++)
            {
                //Pad any values that are not DataPoints with zeros to speed up the FFT
                int value;

                if (i < FFTArray.Length)
                {
                    // Zero samples and the padding stay 0 even when the DC offset is subtracted.
                    if (FFTArray[i] != 0)
                    {
                        value = (bSubtractDCOffset) ? FFTArray[i] - DCOffset : FFTArray[i];
                    }
                    else
                    {
                        value = 0;
                    }
                }
                else
                {
                    value = 0;
                }
                FFT[i].Re = value;
            }
            return FFT;
        }

        /// <summary>
        /// Compares sMonth, ignoring case, against the twelve month names from the language manager
        /// and returns its 1-based position; the localized name for March gives 3.
        /// </summary>
        public int GetMonthNumber(string sMonth)
        {
            string[] arrMonthNames = { mLanguage.GetText("January"), mLanguage.GetText("February"), mLanguage.GetText("March"), mLanguage.GetText("April"), mLanguage.GetText("May"), mLanguage.GetText("June"), mLanguage.GetText("July"), mLanguage.GetText("August"), mLanguage.GetText("September"), mLanguage.GetText("October"), mLanguage.GetText("November"), mLanguage.GetText("December") };
            int iCnt = 0;
            foreach (string month in arrMonthNames)
            {
                iCnt++;
                if (month.ToUpper() == sMonth.ToUpper())
                {
                    break;
                }
            }
            return iCnt;
        }

        #endregion //Methods
    }
}
