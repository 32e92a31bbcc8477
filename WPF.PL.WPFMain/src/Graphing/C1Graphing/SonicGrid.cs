/*
 * Fills a C1 FlexGrid from whatever data is dropped on it: CSV files, archive values, healthcare
 * configuration values, samples and test results, MPC file samples, and tags or calculated items
 * from data logging sessions and meters. Every drop method adds columns to the existing grid and
 * then writes values by row index or column name. Tag and session drops also subscribe to live
 * events. Each later meter sequence change or session update adds one row, marshalled onto the
 * grid's dispatcher, and the grid scrolls to that row if it was already at the bottom. The fields
 * DataSource, Meter, Tags and CalculatedValues remember the live source between drops, and
 * Shutdown uses them to remove the handlers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrireRia;
using PrireRia.ISS;
using System.Data;
using System.Text.RegularExpressions;
using Midafen.Languages;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using ISSLib.Tag;
using ISSLib.Delegates;
using PrireRia.Utils;
using C1.WPF.FlexGrid;
using HealthCareDataModel;
using WPF.PL.WPFMain.CustomControls;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    public class SonicGrid : C1.WPF.FlexGrid.C1FlexGrid
    {

        /// <summary>
        /// Gives localized header and message text. It is null if the "LangNew" resource is not a
        /// LanguageManagerEx, because the constructor assigns it with `as`.
        /// </summary>
        LanguageManager mLanguage;

        /// <summary>
        /// Holds the data logging session whose rows were created by the first session drop. Later
        /// session drops are refused unless they come from this same instance, and Shutdown uses it
        /// to unsubscribe.
        /// </summary>
        object DataSource;

        /// <summary>
        /// Holds the first meter passed to AddTagView. Shutdown reads its "DataSequence" tag to
        /// remove the handler.
        /// </summary>
        SonicMeter Meter { get; set; }
        /// <summary>
        /// Holds the live meter tags shown as columns. It stays null until the first meter tag
        /// drop, which also adds the Time column.
        /// </summary>
        List<WPFIssTag> Tags { get; set; }
        /// <summary>
        /// Holds the calculated items shown as columns. UpdateData skips these columns because live
        /// session values cover only real tags.
        /// </summary>
        List<WPF.PL.WPFMain.Windows.Main.DataVisualization.ParmSetItem> CalculatedValues = new List<WPF.PL.WPFMain.Windows.Main.DataVisualization.ParmSetItem>();
        public SonicGrid()
        {
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
        }

        /// <summary>
        /// Adds one column per DataTable column, headed by its name, and then copies each table row
        /// cell by cell into a newly added grid row.
        /// </summary>
        public void DropCSVFile(string path, bool headersInFirstRow)
        {
            DataTable datatable = PrireRia.Utils.Utils.CSVFileToDataTable(path, headersInFirstRow);

            foreach (DataColumn col in datatable.Columns)
            {
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = col.ColumnName });
            }
            int r_index = 0;
            for (int i = 0; i < datatable.Rows.Count; i++)
            {
                this.Rows.Add(new C1.WPF.FlexGrid.Row());
                for (int j = 0; j < this.Columns.Count; j++)
                {
                    this[r_index, j] = datatable.Rows[r_index][j];
                }
                r_index++;
            }
        }

        /// <summary>
        /// Swaps in the tag cell factory, then adds either one calculated item or every dropped tag
        /// view. Any exception, including the "Cannotdrop" refusal from a different session, is
        /// shown in a localized dialog instead of propagating.
        /// </summary>
        public void DropDataLoggingSessionTag(Main.DataVisualization.DataLoggingSessionViewDragDropInfo data)
        {
            this.CellFactory = new TagGridCellFacctory();
            try
            {
                if (data.ParmSetItem != null && data.ParmSetItem.IsCalculated == true)
                {
                    AddCalculatedParmSetItem(data.DataLoggingSession, data.ParmSetItem);
                }
                else
                {
                    foreach (Main.DataVisualization.TagView tv in data.TagViews)
                    {
                        AddTagView(data.DataLoggingSession, tv);
                    }
                }
            }
            catch (Exception ex)
            {
                MidafenMessageBox.ShowDialog(mLanguage.GetText("Anerrorhasoccuredattemptingtoadda") + ex.Message, mLanguage.GetText("Erroraddingvalue"), MessageBoxButton.OK);
            }
        }

        public void DropHealthCareConfigurationValues(List<TestConfigurationValue> configurationValues)
        {
            // Pairs each configuration value's name with its unit. The pairs are then passed
            // through Distinct, and each resulting pair becomes one column.
            IEnumerable<NameUnitPair<string, string>> cols = from cfgval in configurationValues.Cast<TestConfigurationValue>()
                                                  select new NameUnitPair<string, string>(cfgval.Name, cfgval.Unit);


            foreach (NameUnitPair<string,string> p in cols.Distinct())
            {
                string labelstr;
                // A unit is appended in brackets, so "Pressure" with unit "bar" is headed
                // "Pressure [bar]". The column name stays the bare parameter name so values can be
                // written by name.
                if (p.Unit.Length > 0)
                {
                    labelstr = String.Format("{0} [{1}]", p.ParameterName, p.Unit);
                }
                else
                {
                    labelstr = p.ParameterName;
                }

                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = labelstr, ColumnName = p.ParameterName });
            }
            this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = "Time", ColumnName = "Time" });
            // Each configuration value gets its own new row, and only the cell under its own name
            // is filled.
            foreach (var cfgval in configurationValues)
            {
                this.Rows.Add(new C1.WPF.FlexGrid.Row());
                {
                    double dval = 0;
                    // A numeric text is reformatted to four decimals, so "3.14159265" is shown as
                    // "3.1416". Text that does not parse is written unchanged.
                    if (double.TryParse(cfgval.Value, out dval))
                    {
                        this[this.Rows.Count - 1, cfgval.Name] = dval.ToString("F4");
                    }
                    else
                    {
                        this[this.Rows.Count - 1, cfgval.Name] = cfgval.Value;
                    }
                }
            }
        }

        public void DropArchiveValues(WPF.PL.WPFMain.Windows.Main.DataVisualization.ArchiveDataDragDropInfo adddi)
        {
            string ColHeader = adddi.ArchiveView.ArchiveData.DisplayName;
            // Removes a bracketed suffix and any whitespace before it, so "Flow [x]" becomes
            // "Flow". The full display name is kept as the column name.
            string ColName = Regex.Replace(ColHeader, @"(\s*)\[(.*)\]", string.Empty);
            string Unit = Utils.GetTrueUnitNameFromUnitString(adddi.ArchiveView.ArchiveData.Unit);

            if (Unit != string.Empty)
            {
                // Re-appends the helper's unit without a space, giving a header such as
                // "Flow[unit]".
                ColName = ColName + "[" + Unit + "]";
            }
            this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = ColName, ColumnName = ColHeader  });
                

            // Each data item is added as a new row below any existing rows, with its text written
            // only into the column just added, which is the last one.
            for (int i = 0; i < Enumerable.Count(adddi.ArchiveView.ArchiveData.Data); i++)
            {
                this.Rows.Add(new C1.WPF.FlexGrid.Row());
                string tstr = adddi.ArchiveView.ArchiveData.Data[i].ToString();
                int ncol = this.Columns.Count;
               
                this[this.Rows.Count - 1, ncol - 1] = adddi.ArchiveView.ArchiveData.Data[i].ToString();
            }

        }

        public void DropArchiveValues(WPF.PL.WPFMain.Windows.Main.DataVisualization.ArchiveFileDragDropInfo afv)
        {
            // Entry 0 of the archive file is its header line, and its item count sets how many
            // columns are added.
            int ncol = Enumerable.Count(afv.ArchiveView.archivefile[0].Data);

            for (int i = 0; i < ncol; i++)
            {
                string str = afv.ArchiveView.archivefile[0].Data[i].ToString();
                string ColName = Regex.Replace(str, @"(\s*)\[(.*)\]", string.Empty);
                // Takes the text inside the brackets and removes "_LR" from it, so "Level [m_LR]"
                // is headed "Level[m]". The full original text is kept as the column name.
                string LR = Regex.Match(str, @"\[(.*)\]").Groups[1].Value.Replace("_LR", string.Empty);
                if (LR != string.Empty)
                {
                    ColName = ColName + "[" + LR + "]";
                }
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = ColName, ColumnName = str });
            }
            

            // Archive file entry j (from 1 up) is written into grid row j - 1, with one cell for
            // each header column.
            for (int j = 1; j < Enumerable.Count(afv.ArchiveView.archivefile); j++)
            {
                this.Rows.Add(new C1.WPF.FlexGrid.Row());
                for (int i = 0; i < ncol; i++)
                {
                    string tstr = afv.ArchiveView.archivefile[j].Data[i].ToString();
                    int ncolt = this.Columns.Count;
                    int nrow = this.Rows.Count;

                    this[j - 1, i] = afv.ArchiveView.archivefile[j].Data[i].ToString();
                }
            }
        }
        public void DropHealthCareSampleData(List<TestParameter> sampleData)
        {
            // Sorts the samples by index. The largest index then sets how many rows are built,
            // from 0 up to and including that maximum.
            sampleData = sampleData.OrderBy(tp => tp.SampleIndex).ToList();
            int maxIndex = (int)sampleData.Max(tp => tp.SampleIndex);

            IEnumerable<NameUnitPair<string, string>> cols = from sample in sampleData.Cast<TestParameter>()
                   select new NameUnitPair<string, string>(sample.ParameterName, sample.SampleUnit);
            // Column order is Index, then one column per distinct name and unit pair, then Time.
            this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = "Index", ColumnName = "Index" });
            foreach (NameUnitPair<string, string> p in cols.Distinct())
            {
                string labelstr;
                if (p.Unit.Length > 0)
                {
                    labelstr = String.Format("{0} [{1}]", p.ParameterName, p.Unit);
                }
                else
                {
                    labelstr = p.ParameterName;
                }

                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = labelstr, ColumnName = p.ParameterName });
            }

            this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = "Time", ColumnName = "Time" });
            // Row position equals the sample index. The time is taken from the first parameter at
            // that index, and each parameter's value goes into its named column with four
            // decimals.
            for (int sampleIndex = 0; sampleIndex <= maxIndex; sampleIndex++)
            {
                int index = sampleIndex;
                List<TestParameter> sampleParms = sampleData.FindAll(tp => tp.SampleIndex == index);
                this.Rows.Add(new C1.WPF.FlexGrid.Row());
                this.Rows[sampleIndex]["Index"] = sampleIndex;
                this.Rows[sampleIndex]["Time"] = sampleParms.First().SampleTime;
                foreach (TestParameter sampleVal in sampleData.FindAll(tp => tp.SampleIndex == sampleIndex))
                {
                    this[sampleIndex, sampleVal.ParameterName] = sampleVal.SampleValue.ToString("F4");
                }
            }
        }


        public void DropHealthCareTest(TestRun tr, List<TestLimit> testLimits, string testName)
        {
            // Keeps only the results of the named test, ordered by ResultSequence. The unit for
            // every limit and measured header comes from the first results, as GetTestResultssUnit
            // picks it.
            this.CellFactory = new HealthCareTestGridCellFacctory();
            List<TestResult> testResults =tr.TestResults.ToList().FindAll(r => r.TestName == testName).OrderBy(r=>r.ResultSequence).ToList();
            string unitstr = GetTestResultssUnit(testResults);
            if (unitstr.Length > 0)
            {
                unitstr = String.Format(" [{0}]", unitstr);
            }

            string[] colNames = { mLanguage.GetText("Test"), mLanguage.GetText("UpperLimit")+unitstr,mLanguage.GetText("HighWarning")+unitstr,mLanguage.GetText("LowWarning")+unitstr,"Lower Limit"+unitstr,
                                    mLanguage.GetText("Measured")+unitstr,mLanguage.GetText("Outcome"),mLanguage.GetText("Detail") };
            // These keys line up index by index with colNames, and the row cells below are written
            // by these keys.
            string[] colKeys = { "Test", "Upper_Limit", "High_Warning", "Low_Warning", "Lower_Limit", "Measured", "Outcome", "Detail" };
            for (int c = 0; c < colNames.Length; c++)
            {
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = colNames[c], ColumnName = colKeys[c] });
            }

            int rowindex = 0;
            foreach (TestResult result in testResults)
            {
                // Results marked "NotPerformed" add no row. rowindex therefore counts only the
                // rows actually added, which keeps Rows[rowindex] on the new row.
                if (result.Outcome != "NotPerformed")
                {
                    // The limit is looked up by the result's limit name first, then by its test
                    // name. If neither matches, every limit cell shows "N/A".
                    TestLimit limit = testLimits.Find(tl => tl.TestName == result.TestLimitName);
                    if (limit == null)
                    {
                        limit = testLimits.Find(tl => tl.TestName == result.TestName);
                    }
                    this.Rows.Add(new C1.WPF.FlexGrid.Row());

                    // A result with ResultSequence -1 is labelled with its test name. Any other
                    // result is labelled with its own label, with line breaks removed so it fits
                    // one cell.
                    string TestStr = result.ResultSequence != -1 ? result.ResultLabel.Replace(Environment.NewLine, string.Empty) : result.TestName ;
                    this.Rows[rowindex]["Test"] = TestStr;
                    this.Rows[rowindex]["Upper_Limit"] = limit != null && limit.AlarmHigh.HasValue ? limit.AlarmHigh.Value.ToString("F4") : "N/A";
                    this.Rows[rowindex]["High_Warning"] = limit != null && limit.WarnHigh.HasValue ? limit.WarnHigh.Value.ToString("F4") : "N/A";
                    this.Rows[rowindex]["Low_Warning"] = limit != null && limit.WarnLow.HasValue ? limit.WarnLow.Value.ToString("F4") : "N/A";
                    this.Rows[rowindex]["Lower_Limit"] = limit != null && limit.AlarmLow.HasValue ? limit.AlarmLow.Value.ToString("F4") : "N/A";
                    this.Rows[rowindex]["Measured"] = result.Result.HasValue ? result.Result.Value.ToString("F4") : "N/A";
                    this.Rows[rowindex]["Outcome"] = result.Outcome;
                    this.Rows[rowindex]["Detail"] = result.ResultDetail;
                    rowindex++;
                }
            }
        }

        public void DropMPCFileView(Main.DataVisualization.MPCFileView data)
        {
            try
            {
                int index = 0;
                int MaxColumns = 0;
                // The first pass finds the longest sample array. Columns are headed "0", "1" and
                // so on up to that length minus one.
                foreach (var pv in data.PathViews)
                {
                    foreach (var rv in pv.Transducers)
                    {
                        int count = rv.FileRow.Samples.Length;
                        if (MaxColumns < count)
                        {
                            MaxColumns = count;
                        }
                    }
                }
                for (int i = 0; i < MaxColumns; i++)
                {
                    this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = Convert.ToString(i) });
                }
                // The second pass adds one row per transducer across all path views in order. A
                // shorter sample array leaves the trailing cells of its row empty.
                foreach (var pv in data.PathViews)
                {
                    foreach (var rv in pv.Transducers)
                    {
                        this.Rows.Add(new C1.WPF.FlexGrid.Row());
                        for (int i = 0; i < rv.FileRow.Samples.Length; i++)
                        {
                            this.Rows[index][i] = rv.FileRow.Samples[i];
                        }
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                MidafenMessageBox.ShowDialog(mLanguage.GetText("Anerrorhasoccuredattemptingtoadda") + ex.Message, mLanguage.GetText("Erroraddingvalue"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Adds each dropped tag as a live column fed by the meter's sequence events.
        /// </summary>
        public void DropMeterTag(Main.DataVisualization.DataVisMeterViewDragDropInfo data)
        {
            this.CellFactory = new TagGridCellFacctory();

            foreach (Main.DataVisualization.TagView tv in data.TagViews)
            {
                AddTagView(data.MeterView.Meter, tv);
            }

        }
        /// <summary>
        /// Works like the meter overload above, but takes the meter from the dropped sub-meter
        /// view.
        /// </summary>
        public void DropMeterTag(Main.DataVisualization.DataVisSubMeterViewDragDropInfo data)
        {
            this.CellFactory = new TagGridCellFacctory();

            foreach (Main.DataVisualization.TagView tv in data.TagViews)
            {
                AddTagView(data.SubMeterView.Meter, tv);
            }

        }
        /// <summary>
        /// A session source is unsubscribed and the method returns. Otherwise, if tags were added,
        /// the handler is removed from the remembered meter's "DataSequence" tag.
        /// </summary>
        public void Shutdown()
        {
            if (DataSource is WPF.PL.WPFMain.Windows.Main.DataLogging.DataLoggingSession)
            {
                ((WPF.PL.WPFMain.Windows.Main.DataLogging.DataLoggingSession)DataSource).DataUpdated -= dls_DataUpdated;
                return;
            }
            if (Tags != null)
            {
                ((ISSLib.Tag.IssTag)Meter.Tags["DataSequence"]).TagValueChanged -= new ISSLib.Delegates.DataEventHandler(Tag_TagValueChanged);
            }
        }

        /// <summary>
        /// Column 0 of the calculated array holds times and column 1 holds values. The item is
        /// recorded first so UpdateData later skips its column.
        /// </summary>
        void AddCalculatedParmSetItem(Main.DataLogging.DataLoggingSession dls, Main.DataVisualization.ParmSetItem psi)
        {
            CalculatedValues.Add(psi);
            object[,] parameterValues = psi.CalculatePreviousDataLoggingSessionValues();

            // An empty grid makes this session the source: one row is created per calculated time,
            // and the session's updates are subscribed.
            if (this.Rows.Count() == 0)
            {
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = "Time", ColumnName = "Time" });

                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = psi.Name, ColumnName = psi.Name });
                this.DataSource = dls;
                for (int i = 0; i < parameterValues.GetLength(0); i++)
                {
                    this.Rows.Add(new C1.WPF.FlexGrid.Row());
                    this.Rows[i]["Time"] = parameterValues[i, 0];
                }
                dls.DataUpdated += dls_DataUpdated;
            }
            else
            {
                // Once rows exist, only the same session may add columns, so every column shares
                // one time axis.
                if (DataSource != dls)
                {
                    throw new Exception(mLanguage.GetText("Cannotdrop"));
                }
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = psi.Name, ColumnName = psi.Name});
            }
            int r_index = 0;
            // Values are written in grid row order, so the array needs at least as many rows as
            // the grid has.
            foreach (var r in this.Rows)
            {
                r[psi.Name] = parameterValues[r_index++, 1];
            }
        }

        void AddTagView(SonicMeter meter, Main.DataVisualization.TagView tv)
        {
            // Keeps the first meter. Later tags are still listed, but sequence events are only
            // subscribed on the meter passed with the first tag.
            Meter = Meter ?? meter;
            if (Tags == null)
            {
                Tags = new List<WPFIssTag>();
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = "Time", ColumnName = "Time" });
            }
            Tags.Add(tv.Tag);
            string header = tv.Label;
            if (!String.IsNullOrEmpty(tv.Unit))
            {
                header += String.Format(" [{0}]", tv.Unit);
            }
            // The column is named by the tag's GenericName, which Tag_TagValueChanged uses to
            // place each new value.
            this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = header, ColumnName = tv.Tag.GenericName});

            // Subscribes only when the first tag is added, so each sequence change adds exactly
            // one row however many tags are shown.
            if (Tags.Count() == 1)
            {
                ((IssTag)meter.Tags["DataSequence"]).TagValueChanged += new DataEventHandler(Tag_TagValueChanged);
            }
        }

        void AddTagView(Main.DataLogging.DataLoggingSession dls, Main.DataVisualization.TagView tv)
        {
            // Works like AddCalculatedParmSetItem: column 0 of the array gives the row times for
            // an empty grid, and column 1 fills the new tag column. The header falls back to the
            // tag view's name when it has no label.
            object[,] parameterValues = dls.GetTagValues(tv.Tag.GenericName);
            string header = String.IsNullOrEmpty(tv.Label) ? tv.Name : tv.Label;
            if (!String.IsNullOrEmpty(tv.Unit))
            {
                header += String.Format(" [{0}]", tv.Unit);
            }
            if (this.Rows.Count() == 0)
            {
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = "Time", ColumnName = "Time" });
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = header, ColumnName = tv.Tag.GenericName });
                this.DataSource = dls;
                for (int i = 0; i < parameterValues.GetLength(0); i++)
                {
                    this.Rows.Add(new C1.WPF.FlexGrid.Row());
                    this.Rows[i]["Time"] = parameterValues[i, 0];
                }
                dls.DataUpdated += dls_DataUpdated;
            }
            else
            {
                if (DataSource != dls)
                {
                    throw new Exception(mLanguage.GetText("Cannotdrop"));
                }
                this.Columns.Add(new C1.WPF.FlexGrid.Column() { Header = header, ColumnName = tv.Tag.GenericName});
            }
            int r_index = 0;
            foreach (var r in this.Rows)
            {
                r[tv.Tag.GenericName] = parameterValues[r_index++, 1];
            }
        }

        /// <summary>
        /// Returns null when no column is visible, and ScrollToRow then does nothing.
        /// </summary>
        public C1.WPF.FlexGrid.Column FindVisibleColumn()
        {

            return this.Columns.FirstOrDefault(c => c.IsVisible);
        }

        /// <summary>
        /// Uses the first result's unit if it has one, otherwise the second result's unit (null
        /// becomes empty). For example, units ("", "bar") give "bar", while a single result with no
        /// unit gives an empty string.
        /// </summary>
        public string GetTestResultssUnit(List<TestResult> results)
        {
            string retVal = String.Empty;
            if (!String.IsNullOrEmpty(results[0].ResultUnit))
            {
                retVal = results[0].ResultUnit;
            }
            else if (results.Count() > 1)
            {
                retVal = results[1].ResultUnit == null ? String.Empty : results[1].ResultUnit;
            }
            return retVal;
        }

        public bool IsScrolledToBottom()
        {
            // Looks only at the first vertical scrollbar found among the visual children. When
            // none is found, FirstOrDefault returns false.
            var retVal = (from sb in Utils.FindVisualChildren<ScrollBar>(this, false).Cast<ScrollBar>()
                          where sb.Orientation == Orientation.Vertical
                          select sb.Value == sb.Maximum).FirstOrDefault<Boolean>();
            return retVal;
        }
        public void ScrollToRow(Row r)
        {
            var col = FindVisibleColumn();
            if (col != null)
            {
                // Saves the horizontal scrollbar position before scrolling and restores it
                // afterwards, so bringing the row into view changes only the vertical position.
                var hsb = (from sb in Utils.FindVisualChildren<ScrollBar>(this, false).Cast<ScrollBar>()
                           where sb.Orientation == Orientation.Horizontal
                           select sb).FirstOrDefault<ScrollBar>();
                double? hsbval = null;
                if (hsb != null)
                {
                    hsbval = hsb.Value;
                }
                this.ScrollIntoView(r.Index, col.Index);
                if (hsbval != null)
                {
                    hsb.Value = hsbval.Value;
                }

            }
        }

        /// <summary>
        /// Queues the work on the grid's dispatcher, so the row is added on the UI thread. Failures
        /// are logged rather than thrown.
        /// </summary>
        public void Tag_TagValueChanged(object sender, object data)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // The scroll state is read before the row is added. If the view was at the
                    // bottom beforehand, it follows the new row.
                    bool ScrolltoBottom = IsScrolledToBottom();
                    var row = new Row
                    {
                    };
                    this.Rows.Add(row);
                    row["Time"] = String.Format("{0:HH:mm:ss}", DateTime.Now);
                    foreach (var t in Tags)
                    {
                        // Every listed tag's current value is formatted with the localized
                        // "numbers" format into its GenericName column, and the Time cell holds
                        // the local clock time.
                        row[t.GenericName] = String.Format(mLanguage.GetText("numbers"), t.Value);
                    }
                    if (ScrolltoBottom)
                    {
                        ScrollToRow(row);
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
            }));
        }

        public void UpdateData(Main.DataLogging.DataLoggingSession dls, object[] values)
        {
            bool ScrolltoBottom = IsScrolledToBottom();
            // Skips the first column, which is Time, leaving the tag and calculated column names.
            var colnames = this.Columns.Select(c => c.ColumnName).Skip(1).ToArray<string>();
            var row = new C1.WPF.FlexGrid.Row();
            this.Rows.Add(row);
            row["Time"] = (DateTime)values[0];
            foreach (var s in colnames)
            {
                if (CalculatedValues.Any(p => p.Name == s))
                {
                    continue;
                }
                // The values array holds the time at position 0, so a tag at session index 2 reads
                // values[3].
                int index = dls.GetTagIndexByName(s) + 1;
                row[dls.Tags[s].GenericName] = values[index];
            }
            if (ScrolltoBottom)
            {
                ScrollToRow(row);
            }
        }

        /// <summary>
        /// Session updates are handled on the grid's dispatcher through UpdateData, and any
        /// exception is logged.
        /// </summary>
        public void dls_DataUpdated(object sender, Main.DataLogging.DataUpdatedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    UpdateData((Main.DataLogging.DataLoggingSession)sender, e.Values);
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
            }));
        }

    }
}
