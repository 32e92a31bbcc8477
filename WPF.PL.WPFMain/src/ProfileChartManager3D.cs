/*
 * Draws a 3D surface in a C1Chart3D from six live path values of a meter's sub meter. Init must
 * run first: it stores the chart, meter and meter type, styles the chart, and for the listed
 * digital meter types picks the sub meter's live values whose tag names match one per configured
 * path. Each data refresh calls DataSequenceChanged_3DChart. On every third call it reads the
 * first six of those values and hands them to Show6PathProfieSeries. That method spreads the
 * values over a 9x9 grid and replaces the chart's first series with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrireRia.ISS;
using PrireRia.Utils;
using C1.WPF.C1Chart3D;
using PrireRia.Meters;
using System.Windows.Media;

namespace WPF.PL.WPFMain.Windows.Main
{
    public class ProfileChartManager3D
    {        

        /// <summary>
        /// Chart property
        /// </summary>
        public C1Chart3D Chart { get; set; }

        /// <summary>
        /// Meter property
        /// </summary>
        public Meter ThreeDeeMeter { get; set; }

        /// <summary>
        /// Live values for one tag per configured path, set only by Init for the listed digital
        /// meter types. For other meter types it is not assigned.
        /// </summary>
        private WPFIssTagList vogTags;
        private eMeterType mMeterType;

        /// <summary>
        /// Loaded property
        /// </summary>
        public bool Loaded { get; set; }

        #region Functions

        /// <summary>
        /// Method to initialize the chart
        /// </summary>
        /// <param name="submeterview">Sub meter view for the current sub meter tab for the current meter</param>
        /// <param name="chart">Current Chart3D</param>
        /// <returns>returns true if the chart is initialized successfully</returns>
        public bool Init(SubMeterView submeterview,C1Chart3D chart)
        {
            // Loaded is set even when the meter type is not supported and Init returns false.
            Loaded = true;
            Boolean chartIsDrawn = true;
            ThreeDeeMeter = submeterview.ParentView.Meter;
            mMeterType = submeterview.ParentView.Meter.MeterType;
            Chart = chart;

            // Partly transparent colours (alpha 207 of 255) running green, yellow, red.
            // Show6PathProfieSeries reverses this order when any input is negative and restores it
            // afterwards.
            Chart.ColorPalette = new[] { Color.FromArgb(207, 0, 255, 0), 
                                     Color.FromArgb(207, 255, 255, 0),
                                     Color.FromArgb(207, 255, 0, 0)}; 
            Chart.ContourLevelsCount = 10;            

            // Reads Chart.Children[0], so the chart passed in must already hold a GridDataSeries.
            RemoveGridLines();

            List<string> ourTags;
            switch (mMeterType)
            {
                case eMeterType.DIGITAL:
                case eMeterType.IR_DIGITAL:
                case eMeterType.DR_DIGITAL:
                case eMeterType.PD_DIGITAL:
                case eMeterType.IONODE_DIGITAL:
                    ourTags = new List<string>();

                    // Path numbers in the tag names are 1-based: with six configured paths the
                    // tags end in Path_1 through Path_6. The sub meter's ionumber fills the first
                    // slot.
                    for (int i = 0; i < submeterview.SubMeter.PathConfigurations.GetAllPaths().Length; i++)
                    {
                        ourTags.Add(string.Format("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", submeterview.SubMeter.ionumber, i + 1));
                    }
                    vogTags = submeterview.SubMeter.LiveValues.GetSubSet(ourTags);
                    break;
                default:
                    // No tags are collected for other meter types, and the caller learns this from
                    // the false return.
                    chartIsDrawn = false;
                    break;
            }
            return chartIsDrawn;
        }

        /// <summary>
        /// Midpoint of two values plus an offset. For example, Avg(2, 4, 0) = 3. Every caller here
        /// passes an offset of 0.
        /// </summary>
        private static double Avg(double d1, double d2, double offset)
        {
            return (((d1 + d2) / 2) + offset);
        }



        /// <summary>
        /// Method to display the live values for chart on each data refresh
        /// </summary>
        public void DataSequenceChanged_3DChart()
        {
            try
            {
                currentupdatecount++;
                // With both counters starting at 3, the first call raises the count to 4 and draws
                // at once. After the reset to 0, drawing happens on every third call.
                if (currentupdatecount >= updatecount)
                {
                    switch (mMeterType)
                    {
                        case eMeterType.DIGITAL:
                            double[] vogVals = new double[6];
                            // Fewer than six tags means nothing is drawn. Tags past the sixth are
                            // ignored.
                            if (vogTags.Count >= 6)
                            {
                                for (var i = 0; i < 6; i++)
                                {
                                    vogVals[i] = Convert.ToDouble(vogTags[i].Value);
                                }
                                Show6PathProfieSeries(vogVals[0], vogVals[1], vogVals[2], vogVals[3], vogVals[4], vogVals[5]);
                            }
                            break;
                        case eMeterType.IR_DIGITAL:
                            double[] vogirVals = new double[8];
                            if (vogTags.Count >= 6)
                            {
                                for (var i = 0; i < 6; i++)
                                {
                                    vogirVals[i] = Convert.ToDouble(vogTags[i].Value);
                                }
                                Show6PathProfieSeries(vogirVals[0], vogirVals[1], vogirVals[2], vogirVals[3], vogirVals[4], vogirVals[5]);
                            }
                            break;
                        case eMeterType.DR_DIGITAL:
                        case eMeterType.PD_DIGITAL:
                        case eMeterType.IONODE_DIGITAL:
                            double[] vogdrVals = new double[6];
                            if (vogTags.Count >= 6)
                            {
                                for (var i = 0; i < 6; i++)
                                {
                                    vogdrVals[i] = Convert.ToDouble(vogTags[i].Value);
                                }
                                Show6PathProfieSeries(vogdrVals[0], vogdrVals[1], vogdrVals[2], vogdrVals[3], vogdrVals[4], vogdrVals[5]);
                            }
                            break;
                    }
                    // Reached only when no exception is thrown. After a failed read the counter
                    // keeps its value, so the next refresh tries again.
                    currentupdatecount = 0;
                }
            }
            catch (Exception ex)
            {
                // A failed conversion or chart update is logged and swallowed, so one bad value
                // does not stop later refreshes.
                Utils.WriteException(ex, "");
            }
        }

        #endregion
        /// <summary>
        /// Method to remove the grid lines from the window
        /// </summary>
        private void RemoveGridLines()
        {
            // Removing the gridline strokes and giving axis text a fully transparent brush hides
            // the axes, so only the surface shows.
            Chart.AxisX.MajorGridlineStroke = null;
            Chart.AxisX.Foreground = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            
            Chart.AxisY.MajorGridlineStroke = null;
            Chart.AxisY.Foreground = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

            Chart.AxisZ.MajorGridlineStroke = null;
            Chart.AxisZ.Foreground = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));                       

            //remove the line as well as the fill

            GridDataSeries s = Chart.Children[0]; 
            // These settings apply to the series present at Init. Show6PathProfieSeries later
            // replaces Children[0] with a new series.
            s.Stroke = null; 
            s.Fill = null; 
            s.BackStroke = null; 
            s.BackFill = null; 
        }

        /// <summary>
        /// Draw interval in refresh calls; lowering it to 1 redraws on every refresh.
        /// </summary>
        private int updatecount = 3;
        private int currentupdatecount = 3;
        /// <summary>
        /// Method to chart3d series
        /// </summary>
        /// <param name="ax1">double ax1 value</param>
        /// <param name="ax2">double ax2 value</param>
        /// <param name="sw1">double sw1 value</param>
        /// <param name="sw2">double sw2 value</param>
        /// <param name="sw3">double sw3 value</param>
        /// <param name="sw4">double sw4 value</param>
        private void Show6PathProfieSeries(double ax1, double ax2, double sw1, double sw2, double sw3, double sw4)
        {
            // Only cells 0 to 8 in each direction are used. The six measured values sit near the
            // middle, and the rest of the grid is derived from them.
            double[,] zdata = new double[9, 9];
            GridDataSeries ds = new GridDataSeries();

            // The palette and viewing angles are reassigned only when the sign state changes.
            // Repeated refreshes with the same signs leave the view alone.
            if (ax1 >= 0 && ax2 >= 0 && sw1 >= 0 && sw2 >= 0 && sw3 >= 0 && sw4 >= 0)
            {
                // All inputs are non-negative, but the view was flipped by an earlier negative
                // input: restore the green-to-red palette and the positive angles.
                if (Chart.Azimuth < 0 || Chart.Elevation < 0){
                    Chart.ColorPalette = new[] { Color.FromArgb(207, 0, 255, 0), 
                                     Color.FromArgb(207, 255, 255, 0),
                                     Color.FromArgb(207, 255, 0, 0)};
                    Chart.Azimuth = 100;
                    Chart.Elevation = 155;
                }
            }
            else if (Chart.Azimuth >= 0) {
                Chart.ColorPalette = new[] { Color.FromArgb(207, 255, 0, 0), 
                                     Color.FromArgb(207, 255, 255, 0),
                                     Color.FromArgb(207, 0, 255, 0)
            }; 
                Chart.Azimuth =  -100;
                Chart.Elevation = -155;
            }

            



            // Placement: ax1 and ax2 sit on the centre column at rows 3 and 5. sw1 to sw4 take the
            // four corners of the inner 5x5 block, rows and columns 2 and 6.
            zdata[3, 4] = ax1;
            zdata[5, 4] = ax2;
            zdata[2, 2] = sw1;
            zdata[2, 6] = sw2;
            zdata[6, 2] = sw3;
            zdata[6, 6] = sw4;

            // Centre peak is the axial average raised by 5%. For example, ax1 = 10 and ax2 = 12
            // give 11 * 1.05 = 11.55.
            zdata[4, 4] = Avg(ax1, ax2, 0) * 1.05;
            zdata[4, 6] = Avg(sw2, sw4, 0);

            zdata[3, 5] = Avg(sw2, ax1, 0);
            zdata[3, 3] = Avg(sw1, ax1, 0);
            zdata[5, 3] = Avg(sw3, ax2, 0);
            zdata[5, 5] = Avg(sw4, ax2, 0);
            zdata[4, 5] = Avg(zdata[3, 5], zdata[5, 5], 0);
            zdata[4, 3] = Avg(zdata[3, 3], zdata[5, 3], 0);
            zdata[3, 6] = Avg(zdata[2, 6], zdata[3, 5], 0);
            zdata[5, 6] = Avg(zdata[6, 6], zdata[5, 5], 0);
            zdata[4, 6] = Avg(zdata[3, 6], zdata[5, 6], 0);
            zdata[3, 2] = Avg(zdata[2, 2], zdata[3, 3], 0);
            zdata[5, 2] = Avg(zdata[6, 2], zdata[5, 3], 0);
            zdata[4, 2] = Avg(zdata[3, 2], zdata[5, 2], 0);
            zdata[2, 5] = Avg(zdata[2, 6], zdata[3, 5], 0);
            zdata[2, 3] = Avg(zdata[2, 2], zdata[3, 3], 0);
            zdata[2, 4] = Avg(zdata[2, 5], zdata[2, 3], 0);
            zdata[6, 5] = Avg(zdata[6, 6], zdata[5, 5], 0);
            zdata[6, 3] = Avg(zdata[6, 2], zdata[5, 3], 0);
            zdata[6, 4] = Avg(zdata[6, 3], zdata[6, 5], 0);
            // From here outward, each ring cell is half of its inward neighbour, so the surface
            // falls toward the edges. For example, sw2 = 8 gives [2,7] = 4, [1,7] = 4 and then
            // [0,7] = 2.
            zdata[2, 7] = zdata[2, 6] * 0.5;
            zdata[1, 6] = zdata[1, 7] = zdata[2, 7];
            zdata[1, 5] = zdata[2, 5] * 0.5;
            zdata[1, 4] = zdata[2, 4] * 0.5;
            zdata[1, 3] = zdata[2, 3] * 0.5;
            zdata[1, 2] = zdata[2, 2] * 0.5;
            zdata[1, 1] = zdata[2, 1] = zdata[2, 2] * 0.5;
            zdata[3, 1] = zdata[3, 2] * 0.5;
            zdata[4, 1] = zdata[4, 2] * 0.5;
            zdata[5, 1] = zdata[5, 2] * 0.5;
            zdata[6, 1] = zdata[6, 2] * 0.5;
            zdata[7, 1] = zdata[7, 2] = zdata[6, 2] * 0.5;
            zdata[7, 2] = zdata[6, 2] * 0.5;
            zdata[7, 3] = zdata[6, 3] * 0.5;
            zdata[7, 4] = zdata[6, 4] * 0.5;
            zdata[7, 5] = zdata[6, 5] * 0.5;
            zdata[7, 6] = zdata[7, 7] = zdata[6, 7] = zdata[6, 6] * 0.5;
            zdata[5, 7] = zdata[5, 6] * 0.5;
            zdata[4, 7] = zdata[4, 6] * 0.5;
            zdata[3, 7] = zdata[3, 6] * 0.5;
            // The outermost ring (row and column 0 and 8) halves ring 1 and ring 7 again. Corner
            // cells copy one shared value through chained assignment.
            zdata[1, 8] = zdata[0, 8] = zdata[0, 7] = zdata[1, 7] * 0.5;
            zdata[0, 6] = zdata[1, 6] * 0.5;
            zdata[0, 5] = zdata[1, 5] * 0.5;
            zdata[0, 4] = zdata[1, 4] * 0.5;
            zdata[0, 3] = zdata[1, 3] * 0.5;
            zdata[0, 2] = zdata[1, 2] * 0.5;
            zdata[0, 1] = zdata[0, 0] = zdata[1, 0] = zdata[1, 1] * 0.5;
            zdata[2, 0] = zdata[2, 1] * 0.5;
            zdata[3, 0] = zdata[3, 1] * 0.5;
            zdata[4, 0] = zdata[4, 1] * 0.5;
            zdata[5, 0] = zdata[5, 1] * 0.5;
            zdata[6, 0] = zdata[6, 1] * 0.5;
            zdata[7, 0] = zdata[8, 0] = zdata[8, 1] = zdata[7, 1] * 0.5;
            zdata[8, 2] = zdata[7, 2] * 0.5;
            zdata[8, 3] = zdata[7, 3] * 0.5;
            zdata[8, 4] = zdata[7, 4] * 0.5;
            zdata[8, 5] = zdata[7, 5] * 0.5;
            zdata[8, 6] = zdata[7, 6] * 0.5;
            zdata[8, 8] = zdata[8, 7] = zdata[7, 8] = zdata[7, 7] * 0.5;
            zdata[6, 8] = zdata[6, 7] * 0.5;
            zdata[5, 8] = zdata[5, 7] * 0.5;
            zdata[4, 8] = zdata[4, 7] * 0.5;
            zdata[3, 8] = zdata[3, 7] * 0.5;
            zdata[2, 8] = zdata[2, 7] * 0.5;


            if (Chart.Children.Count >= 0)
            {
                ds.ZData = zdata;
               
                // Assigning a new GridDataSeries replaces the series at index 0 instead of adding
                // one, so the chart keeps a single surface across refreshes.
                Chart.Children[0] = ds;

            }
        }
    }
}
