using System;
using System.Linq;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Plots transducer sample waveforms on the charting library's chart and overlays markers in
    /// the parent Grid. Raw series from a path view carry a "detectionPoint|dcOffset" string in
    /// Tag. When a series' line element loads, DrawDetectionPoint parses that string and places a
    /// dot using GetPointForDataPos. Series can also come from a dropped
    /// "MPCFileRowView|file|path|transducer" descriptor, which opens the file and adds that row
    /// with axis ranges fitted to it. Overlays are found by name ("detPointN", "dcOffsetN") so they
    /// can be reused or toggled, and Shutdown detaches the load handlers before base cleanup.
    /// </summary>
    public class SonicSignalChart : SonicChart
    {
        public SonicSignalChart()
        {
            DisableToolTips();
        }

        /// <summary>
        /// xducer 0 is labelled A and anything else B; pallete is indexed by xducer, so it needs an
        /// entry for each transducer used.
        /// </summary>
        public void AddRawDataSeries(DataVisualization.MPCFilePathView pathView, int xducer, System.Windows.Media.Brush[] pallete)
        {
            //Insert at the top of the list so the
            //maia is always last and rendered last.
            int insertIndex = (xducer == 0) ? 0 : Data.Children.Count == 1 ? 1 : 0;

            C1.WPF.C1Chart.DataSeries ds = new C1.WPF.C1Chart.DataSeries();
            // Overwrites the last sample with the one before it in the path view's own array, not
            // the copy. The array needs at least two samples.
            pathView.Transducers[xducer].FileRow.Samples[pathView.Transducers[xducer].FileRow.Samples.GetUpperBound(0)] =
                pathView.Transducers[xducer].FileRow.Samples[pathView.Transducers[xducer].FileRow.Samples.GetUpperBound(0) - 1];
            int[] raw = pathView.Transducers[xducer].FileRow.Samples.ToArray();
            // Zeroes the first 21 samples of the copy only; fewer than 21 samples throws
            // IndexOutOfRangeException.
            for (int i = 0; i < 21; i++)
            {
                raw[i] = 0;
            }
            ds.ValuesSource = raw;//need to copy it otherwise reorganizing the data will affect the original data
            ds.ConnectionStroke = pallete[xducer];
            ds.ConnectionStrokeThickness = 1;
            ds.Label = "Transducer " + ((xducer == 0) ? "A" : "B");
            // Both fields are later parsed with int.Parse by DrawDetectionPoint and DrawDCOffset,
            // so they must format as integers.
            ds.Tag = pathView.Transducers[xducer].FileRow.DetectionPoint.ToString() + "|" + pathView.Transducers[xducer].FileRow.DCOffset.ToString();

            // Drawing the detection point waits for this event because pixel positions are only
            // known once the line is laid out.
            ds.PlotElementLoaded += cd_PlotElementLoaded;
            Data.Children.Insert(insertIndex, ds);

        }

        /// <summary>
        /// iPath is 1-based and rows are stored two per path. Example: path 3, transducer 1 gives
        /// row (3-1)*2+1 = 5. Tag here is the raw DetectionPoint, not the "a|b" string, and no load
        /// handler is attached, so no marker is drawn for this series.
        /// </summary>
        public void AddSeriesFromMPCFile(MPCFile mpcFile, int iPath, int iTransducer)
        {
            iPath--;//Translate to index base zero.
            C1.WPF.C1Chart.DataSeries cs = new C1.WPF.C1Chart.DataSeries();
            cs.ValuesSource = mpcFile[(iPath * 2) + iTransducer].Samples;
            cs.Tag = mpcFile[(iPath * 2) + iTransducer].DetectionPoint;
            Data.Children.Add(cs);

            C1.WPF.C1Chart.Axis axisX = View.AxisX;
            C1.WPF.C1Chart.Axis axisY = View.AxisY;

            // The axes are fitted to this one series, replacing any ranges set for earlier series.
            // Min and Max throw if Samples is empty.
            axisX.Min = 0;
            axisX.Max = mpcFile[(iPath * 2) + iTransducer].Samples.Length;
            axisY.Min = mpcFile[(iPath * 2) + iTransducer].Samples.Min();
            axisY.Max = mpcFile[(iPath * 2) + iTransducer].Samples.Max();

            cs.Display = C1.WPF.C1Chart.SeriesDisplay.Lines;
            cs.Label = string.Format("Path: {0} - Transducer: {1}", (iPath + 1), ((iTransducer == 0) ? "A" : "B"));
            CustomPalette = GetSeriesBrushes();
        }

        /// <summary>
        /// Fields 1 to 3 are the file, the 1-based path and the transducer. For example,
        /// "MPCFileRowView|file|2|0" adds path 2, transducer A. Missing fields or non-numeric
        /// values throw.
        /// </summary>
        public void DropMPCFileRow(string sDescriptor)
        {
            string[] sAux = sDescriptor.Split('|');
            MPCFile mpcFile = new MPCFile(sAux[1]);

            Tag = Windows.Main.DataVisualization.DV_PANE_TYPE.SIGNAL_DATA_GRAPH;
            AddSeriesFromMPCFile(mpcFile, int.Parse(sAux[2]), int.Parse(sAux[3]));
        }

        /// <summary>
        /// The series number must match the one used when the line was named, which is the series'
        /// index in Data.Children. Hidden keeps the line's layout slot.
        /// </summary>
        public void ShowDCOffset(bool show, int series)
        {
            System.Windows.Shapes.Line targetOffsetLine = PrireRia.Utils.Utils.FindVisualChildByName(Parent as System.Windows.Controls.Grid, "dcOffset" + series.ToString()) as System.Windows.Shapes.Line;
            if (targetOffsetLine != null)
            {
                targetOffsetLine.Visibility = (show) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Dots are named with 0 for A and 1 for B when the series string contains those letters;
        /// see DrawDetectionPoint.
        /// </summary>
        public void ShowDetectionPoint(bool show, int series)
        {
            System.Windows.Shapes.Ellipse detPoint = PrireRia.Utils.Utils.FindVisualChildByName(Parent as System.Windows.Controls.Grid, "detPoint" + series.ToString()) as System.Windows.Shapes.Ellipse;
            if (detPoint != null)
            {
                detPoint.Visibility = (show) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// The cast in the foreach requires every child to be a DataSeries.
        /// </summary>
        public virtual void Shutdown()
        {
            //Remove the update eventhandlers.
            foreach (C1.WPF.C1Chart.DataSeries ds in Data.Children)
            {
                ds.PlotElementLoaded -= cd_PlotElementLoaded;
            }
            base.Shutdown();
        }

        /// <summary>
        /// Fires for each plot element that loads, so the marker is repositioned whenever the line
        /// is rebuilt. The existing ellipse is found by name and reused rather than duplicated.
        /// </summary>
        public void cd_PlotElementLoaded(object sender, EventArgs e)
        {
            try
            {
                C1.WPF.C1Chart.PlotElement pe = sender as C1.WPF.C1Chart.PlotElement;
                if (pe != null && pe is C1.WPF.C1Chart.Lines)
                {
                    C1.WPF.C1Chart.DataSeries ds = pe.DataPoint.Series;
                    DrawDetectionPoint(ds);
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Only text payloads starting with "MPCFileRowView" are handled; others are ignored. A
        /// non-text drop gives a null descriptor, and the resulting exception is logged.
        /// </summary>
        protected override void OnDrop(System.Windows.DragEventArgs e)
        {
            try
            {
                string sDescriptor = e.Data.GetData(System.Windows.DataFormats.Text) as string;
                string[] sAux = sDescriptor.Split('|');

                if (sAux[0] == "MPCFileRowView")
                {
                    DropMPCFileRow(sDescriptor);
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Rendering exceptions from the base chart are logged instead of propagating.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            try
            {
                base.OnRender(dc);
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        public void DrawDCOffset(C1.WPF.C1Chart.DataSeries ds)
        {
            // DC Offset is stored in tag as a string, using | delimiter.
            int dcOffset = int.Parse((ds.Tag as string).Split('|')[1]);

            // Only positive offsets are drawn; zero or negative draws nothing and leaves any
            // earlier line in place.
            if (dcOffset > 0)
            {
                try
                {
                    // The chart must sit directly in a Grid. Otherwise parentGrid is null and the
                    // exception is caught and logged.
                    System.Windows.Controls.Grid parentGrid = (Parent as System.Windows.Controls.Grid);
                    int series = Data.Children.IndexOf(ds);
                    string target = "dcOffset" + series.ToString();
                    System.Windows.Shapes.Line targetOffsetLine = PrireRia.Utils.Utils.FindVisualChildByName(parentGrid, target) as System.Windows.Shapes.Line;

                    BeginUpdate();

                    if (targetOffsetLine == null)
                    {
                        targetOffsetLine = new System.Windows.Shapes.Line();
                        targetOffsetLine.Name = target;
                        // Colour alternates by series index: even is red, odd is yellow.
                        targetOffsetLine.Stroke = (series % 2 == 0) ? System.Windows.Media.Brushes.Red :
                                                        System.Windows.Media.Brushes.Yellow;
                        targetOffsetLine.StrokeThickness = 1.0;
                        targetOffsetLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        targetOffsetLine.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        targetOffsetLine.ToolTip = "DC Offset: " + dcOffset.ToString();

                        parentGrid.Children.Add(targetOffsetLine);
                    }

                    // The line spans the visible X range at y = dcOffset, converted from data to
                    // pixel coordinates.
                    System.Windows.Point start = GetPointForDataPos(new System.Windows.Point(View.AxisX.ActualMin, dcOffset));
                    System.Windows.Point end = GetPointForDataPos(new System.Windows.Point(View.AxisX.ActualMax, dcOffset));

                    targetOffsetLine.X1 = start.X;
                    targetOffsetLine.Y1 = start.Y;
                    targetOffsetLine.X2 = end.X;
                    targetOffsetLine.Y2 = end.Y;
                }
                catch (Exception ex)
                {
                    PrireRia.Utils.Utils.WriteException(ex, string.Empty);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        public void DrawDetectionPoint(C1.WPF.C1Chart.DataSeries ds)
        {
            const double dotWidth = 5;
            const double dotHeight = 5;
            // Detection Point is stored in tag as a string, using | delimiter.
            string[] detectionPointInfo = (ds.Tag as string).Split('|');
            int detPoint = int.Parse(detectionPointInfo[0]);
            // Detection points below 100 or at or beyond the sample count are ignored. For
            // example, 50 draws nothing.
            if (detPoint >= 100 && detPoint < (ds.ValuesSource as int[]).Length)
            {
                try
                {
                    int series;
                    System.Windows.Controls.Grid parentGrid = (Parent as System.Windows.Controls.Grid);
                    series = Data.Children.IndexOf(ds);
                    // The " B" check runs last, so it wins if the string contains both.
                    if (ds.ToString().Contains(" A"))
                    {
                        series = 0;
                    }
                    if (ds.ToString().Contains(" B"))
                    {
                        series = 1;
                    }

                    string target = "detPoint" + series.ToString();
                    System.Windows.Shapes.Ellipse targetDetPoint = PrireRia.Utils.Utils.FindVisualChildByName(parentGrid, target) as System.Windows.Shapes.Ellipse;
                    double detPointValue = (ds.ValuesSource as int[])[detPoint];
                    // The sample read above is replaced, so the dot's y and the tooltip use the
                    // tag's second field. For example, tag "250|12" places the dot at (250, 12).
                    detPointValue = int.Parse(detectionPointInfo[1]);

                    BeginUpdate();

                    if (targetDetPoint == null)
                    {
                        targetDetPoint = new System.Windows.Shapes.Ellipse();
                        targetDetPoint.Name = target;
                        targetDetPoint.Fill = (series % 2 == 0) ? System.Windows.Media.Brushes.Red :
                                                                    System.Windows.Media.Brushes.Yellow;
                        targetDetPoint.Width = dotWidth;
                        targetDetPoint.Height = dotHeight;
                        targetDetPoint.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        targetDetPoint.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        // The tooltip is set only when the ellipse is created; later calls move
                        // the dot but keep the first text.
                        targetDetPoint.ToolTip = string.Format("Detection Point.\r\nX: {0}\r\nY: {1}", detPoint, detPointValue);

                        parentGrid.Children.Add(targetDetPoint);
                    }

                    System.Windows.Point detVisual = GetPointForDataPos(new System.Windows.Point(detPoint, detPointValue));

                    // With Left/Top alignment the margin is an absolute offset in the grid cell,
                    // and subtracting 2.5 centres the 5×5 dot on the point.
                    targetDetPoint.Margin = new System.Windows.Thickness(detVisual.X - (dotWidth / 2), detVisual.Y - (dotHeight / 2), 0, 0);
                }
                catch (Exception ex)
                {
                    PrireRia.Utils.Utils.WriteException(ex, string.Empty);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }
    }
}
