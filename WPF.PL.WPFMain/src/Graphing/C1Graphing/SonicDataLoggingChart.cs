/*
 * Plots meter tag values, data-logging session values and archive rows as time series on a C1Chart
 * control. Drops add series through AddTagSeries or AddGenericSeries and either rename the default
 * Y axis (first series) or add one Y axis per unit name, which series then bind to by AxisY. Live
 * series grow when a subscribed data-sequence tag or session event is marshalled to the UI thread;
 * each redraw appends points to the per-series lists in LiveData, trims old points and rescales
 * the axes. CheckLoggingTypeData turns values into absolute or relative VOS/VOG values according
 * to currentlogstyle, which the context menu radio items switch. Clear detaches every
 * subscription, and IXmlSerializable saves only the name, chart type and ParmSets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using C1.WPF;
using C1.WPF.C1Chart;
using C1.C1Zip;
using EvdeNia;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;

using Midafen.Languages;

using HealthCareDataModel;
using ISSLib;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.CustomControls;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
  /// <summary>
  /// Binary-serializable, while the language manager field below is excluded from serialization by
  /// NonSerialized.
  /// </summary>
  [Serializable]
  public class SonicDataLoggingChart : SonicChart, IXmlSerializable
  {
    /// <summary>
    /// Attribute names written by WriteXml and read back by ReadXml, so renaming one breaks loading
    /// of charts saved earlier.
    /// </summary>
    public const string XML_CHART_TYPE = "ChartType";
    public const string XML_NAME = "Name";
    public const string XML_PARM_SETS = "ParmSets";

    /// <summary>
    /// Looked up in the application resources when the instance is constructed, so those resources
    /// must be loaded before any chart is created; every menu header and error dialog text comes
    /// from it.
    /// </summary>
    [NonSerialized]
    private LanguageManager mLanguage = (App.Current.Resources["LangNew"] as LanguageManagerEx);
    private DateTime FirstUpdateTime { get; set; }
    /// <summary>
    /// Counts data-sequence changes since the last redraw; it is reset to 0 when it exceeds
    /// maxupdate, so it throttles redraws.
    /// </summary>
    private int currentupdate = 0;

    /// <summary>
    /// Tag whose TagValueChanged event drives live redraws; only a drop onto an empty chart assigns
    /// and subscribes it, and Clear unsubscribes it.
    /// </summary>
    public WPFIssTag mDataSequenceTag;
    /// <summary>
    /// Replaced by ChartMeter.Preferences.ServiceScreenUpdates on every data-sequence change, so
    /// the value 3 only applies before the first change.
    /// </summary>
    private int maxupdate = 3;

    /// <summary>
    /// DoDataSequenceChanged reads Preferences from this meter on every change, so it must be set
    /// before the data-sequence tag fires.
    /// </summary>
    public SonicMeter ChartMeter { get; set; }

    /// <summary>
    /// Together with the name and chart type, the only chart content that WriteXml and ReadXml
    /// persist.
    /// </summary>
    public List<ParmSetItem> ParmSets = new List<ParmSetItem>();

    /// <summary>
    /// Length in minutes of the live-data window; TrimDataToMaxTimeOnScreen and
    /// DoNewDataSequenceChanged drop points older than the newest point minus this span.
    /// </summary>
    private readonly int mMaxLiveDataMinutesOnScreen = 30;

    private Dictionary<string, WPFIssTag> ChartTags = new Dictionary<string, WPFIssTag>();
    /// <summary>
    /// Tags polled on each live redraw, in drop order; CheckLoggingTypeData also averages their
    /// current values for relative VOS.
    /// </summary>
    private List<WPFIssTag> mTags = new List<WPFIssTag>();
    private Dictionary<string, WPFIssTag> ExtraChartTags = new Dictionary<string, WPFIssTag>();
    /// <summary>
    /// The first entry supplies the VOG line value that CheckLoggingTypeData stores in ExtraData
    /// and divides by in relative VOG mode.
    /// </summary>
    private List<WPFIssTag> extraTags = new List<WPFIssTag>();
    /// <summary>
    /// Kept only so Clear can unsubscribe from the session's DataUpdated event.
    /// </summary>
    private DataLoggingSession mDataLoggingSession;

    public SonicDataLoggingChart()
    {
      // When the MaxLiveDataMinutesInChart setting exists and parses as an integer, the window
      // becomes 8 minutes whatever the parsed number is; without the setting the 30-minute
      // initializer stays.
      if (int.TryParse(ConfigurationManager.AppSettings["MaxLiveDataMinutesInChart"], out int minutes))
      {
        mMaxLiveDataMinutesOnScreen = 8; // 5.0.18 - set live data to be 8 minutes long - was getting hanging taking too long to loop through max 30 min
      }

      IsZoomable = true;
      // Series are created explicitly by the Add*Series calls rather than being generated from
      // bound data.
      AutoGenerateSeries = false;

      currentupdate = 0;
      maxupdate = 3;

      // The palette is set before any series exists, so every series that is added later draws
      // from it.
      InitializePallete();
    }

    /// <summary>
    /// Has a routed-event signature so it can be wired directly to a button or menu item.
    /// </summary>
    public void Clear(object sender, RoutedEventArgs e)
    {
      try
      {
        // Unsubscribing first stops a late tag change from redrawing series that are about to be
        // removed; removal with a new delegate instance works because delegates compare by target
        // and method.
        if (mDataSequenceTag != null)
          mDataSequenceTag.TagValueChanged -= new ISSLib.Delegates.DataEventHandler(DataSequenceTagValueChanged);

        (Data.Children).Clear();
        mTags.Clear();
        extraTags.Clear();
        // Detaching the session stops DataUpdated from pushing rows into a chart that no longer
        // has series.
        if (mDataLoggingSession != null)
        {
          mDataLoggingSession.DataUpdated -= new DataLoggingSession.DataUpdated_Handler(DataLoggingSession_DataUpdated);
          mDataLoggingSession = null;
        }
      }
      catch (Exception ex)
      {
        // Errors are logged, not rethrown, so a failing clear leaves the chart partly cleared.
        Utils.WriteException(ex, "");
      }
    }

    /// <summary>
    /// Raised on the tag's own thread; BeginInvoke queues the redraw on the UI thread because
    /// series and axes are UI objects, and the catch inside the lambda keeps an error from
    /// surfacing on the dispatcher.
    /// </summary>
    public void DataSequenceTagValueChanged(object sender, object data)
    {
      Dispatcher.BeginInvoke(new Action(() =>
     {
       try
       {
         DoDataSequenceChanged();
       }
       catch (Exception ex)
       {
         Utils.WriteException(ex, "");
       }
     }), DispatcherPriority.Normal);


    }

    /// <summary>
    /// Runs synchronously on the calling thread, so it must be called from the UI thread; errors
    /// are logged, not rethrown.
    /// </summary>
    public void BatchDoDataSequenceChanged()
    {
      try
      {
        DoDataSequenceChanged();
      }
      catch (Exception ex)
      {
        Utils.WriteException(ex, "");
      }
    }

    public void DropDataLoggingSessionTag(DataLoggingSessionViewDragDropInfo data)
    {
      try
      {
        // Only a drop onto an empty chart subscribes to the session and sets the Y title; later
        // drops share the existing axis.
        if (Data.Children.Count() == 0)
        {
          // A stopped session produces no new rows, so its logged values are plotted once without
          // a subscription.
          if (data.DataLoggingSession.State != DataLoggingSession.LogState.STOPPED)
          {
            // Removing before adding keeps exactly one handler even if the same session is dropped
            // twice.
            data.DataLoggingSession.DataUpdated -= new DataLoggingSession.DataUpdated_Handler(DataLoggingSession_DataUpdated);
            data.DataLoggingSession.DataUpdated += new DataLoggingSession.DataUpdated_Handler(DataLoggingSession_DataUpdated);
            mDataLoggingSession = data.DataLoggingSession;
          }
          // Requires at least one tag view; the first one decides the axis unit.
          View.AxisY.Title = data.TagViews[0].Tag.Unit;
        }

        // Each tag view becomes a series seeded with the session's logged points, looked up by the
        // tag's GenericName.
        foreach (TagView tagView in data.TagViews)
          AddTagSeries(ChartType, data.DataLoggingSession.GetTagValuesAsPoints(tagView.Tag.GenericName), tagView.Tag, tagView.Name);

      }
      catch (Exception ex) // 3.0.6
      {
        // Shown as a dialog instead of being logged, so a bad log is reported to the user and the
        // chart keeps whatever series were added before the failure.
        MidafenMessageBox.ShowDialog(mLanguage.GetText("Anerrorhasoccuredattemptingtoreadthedatalog") + ex.Message, mLanguage.GetText("Erroropeningdatalog"), MessageBoxButton.OK);
      }
    }

    /// <summary>
    /// Plots a single archive column; ArchiveFile[0] is the header row of column names and rows
    /// from index 1 on hold the values.
    /// </summary>
    public void DropArchiveInfo(ArchiveDataDragDropInfo data)
    {
      try // 1.0.8.0488
      {
        List<Point> log1 = new List<Point>();
        int row1 = data.ArchiveView.ArchiveData.Data.Count();
        int startindex = data.ArchiveView.ArchiveData.ArchiveFile[0].Data.Length;
        int timeindex = -1;
        // Sized one larger than the row count with slot 0 unused, so value i pairs with
        // timestamps[i + 1]; with a header and three rows, values 0 to 2 use timestamps 1 to 3.
        DateTime[] timestamps = new DateTime[data.ArchiveView.ArchiveData.ArchiveFile.Count() + 1];
        List<double> pointsInTime = new List<double>();

        // If no header is OccurrenceTime, timeindex stays -1 and indexing a row with it throws,
        // which the catch below rethrows to the caller.
        for (int counter = 0; counter < startindex; counter++)
        {
          if (data.ArchiveView.ArchiveData.ArchiveFile[0].Data[counter].ToString() == "OccurrenceTime")
          {
            timeindex = counter;
            break;
          }
        }

        for (int counter = 1; counter < data.ArchiveView.ArchiveData.ArchiveFile.Count(); counter++)
        {
          timestamps[counter] = Convert.ToDateTime(data.ArchiveView.ArchiveData.ArchiveFile[counter].Data[timeindex]);
        }



        double count = 0;
        // -1 marks "no previous point"; each later point adds its gap in OADate days, so samples
        // one second apart add about 0.0000116.
        double lasttime = -1;

        // A single pass, because this drop carries one column only.
        for (int gph = 0; gph < 1; gph++) //for data only loop through once
        {
          List<Point> log = new List<Point>();
          // The series name is the view name with spaces removed, so "Flow Rate" becomes
          // "FlowRate".
          string tagname = data.ArchiveView.Name.Replace(" ", string.Empty);
          count = 0;
          for (int i = 0; i < data.ArchiveView.ArchiveData.Data.Length; i++)
          {
            count++;
            Point p = new Point();
            double dbl = Convert.ToDouble(data.ArchiveView.ArchiveData.Data[i].ToString());
            DateTime time = timestamps[i + 1];
            double time2 = time.ToOADate();

            if (lasttime == -1)
            {
              lasttime = time2;
            }
            else
            {
              double diff = time2 - lasttime;
              pointsInTime.Add(diff);
              lasttime = time2;
            }

            p = (new Point(time.ToOADate(), dbl));
            log.Add(p);
          }

          // A name ending in a bracketed part keeps the text before '[', and a full match then
          // replaces that with the bracket contents: "Flow[Velocity]" gives "Flow" and then
          // "Velocity".
          Regex regx = new Regex(@"^(.*)(\[)(.*)(\])$");
          string tagnamemod = tagname;
          if ((tagname).Contains('[')) { tagnamemod = tagname.Remove(tagname.IndexOf('[')); }
          if (regx.IsMatch(tagname)) { tagnamemod = regx.Match(tagname).Groups[3].Value; }

          string unitname = data.ArchiveView.ArchiveData.Unit;
          // SwirlAngle values get an axis named UnGrad with a degree title instead of the
          // archive's unit.
          if (tagnamemod == "SwirlAngle") { unitname = "UnGrad"; }

          // The first series renames the default Y axis; later series get a new Y axis named after
          // the unit, unless DoesAxisExist finds one already.
          if (((this.Data.Children)).Count > 0) // 1.0.8.0442 - added 8410
          {
            if (!DoesAxisExist(unitname))
            {
              // Timestamp, identifier and offset columns are never plotted, so they never get an
              // axis.
              if (tagnamemod != "OccurrenceTime" && tagnamemod != "EntryIdentifier" && tagnamemod != "UtcOffset")
              {
                // The axis title is the unit converted for metric display, using the meter's
                // Version28 flag.
                string strval = TestResults.ConvertUnitStringToNumeric(data.ArchiveView.ArchiveData.Unit, "METRIC", data.ArchiveView.Meter.Version28);
                Axis axis = new Axis();
                if (tagnamemod == "SwirlAngle")
                {
                  axis.Title = "°";
                  axis.Name = "UnGrad";
                }
                else
                {
                  axis.Title = strval;
                  axis.Name = data.ArchiveView.ArchiveData.Unit;
                }

                axis.AxisType = AxisType.Y;
                this.View.Axes.Add(axis);
              }

            }
          }
          else
          {
            string strval = TestResults.ConvertUnitStringToNumeric(data.ArchiveView.ArchiveData.Unit, "METRIC", data.ArchiveView.Meter.Version28);


            if (tagnamemod == "SwirlAngle")
            {
              this.View.AxisY.Title = "°";
              this.View.AxisY.Name = "UnGrad";
            }
            else
            {
              this.View.AxisY.Title = strval;
              this.View.AxisY.Name = data.ArchiveView.ArchiveData.Unit;
            }
          }

          // The series name drops any bracketed suffix, so "Flow[Velocity]" is plotted as "Flow".
          if ((tagname).Contains('['))
          {
            tagname = tagname.Remove(tagname.IndexOf('['));
          }
          if (tagname != "OccurrenceTime" && tagname != "EntryIdentifier" && tagname != "UtcOffset")
          {
            // AddGenericSeries appends, so the last child is the new series; setting its AxisY to
            // the unit name ties it to the axis of that Name.
            AddGenericSeries(ChartType, log, tagname);
            (this.Data.Children)[this.Data.Children.Count - 1].AxisY = unitname;
          }
        }
        // NaN when there were fewer than two points; NaN < 0.01 is false, so the major unit is
        // then left alone.
        double avg = pointsInTime.Count > 0 ? pointsInTime.Average() : double.NaN;

        View.AxisX.IsTime = true;
        // An average gap under 0.01 days (864 s) with one series sets the major tick to 0.001
        // days, about 86 s.
        if (avg < 0.01 && Data.Children.Count == 1)
        {
          View.AxisX.MajorUnit = 0.001;
        }

        // Counts the chart's own children, not the series, so the legend is inserted once, at the
        // front.
        if (Children.Count == 0)
        {
          var legend = new C1ChartLegend
          {
            Name = "chartLegend"
          };
          Children.Insert(0, legend);
        }
      }
      catch
      {
        // Rethrows with the original stack, so the caller handles any failure.
        throw;
      }
    }

    /// <summary>
    /// Plots every column of an archive file at once; row 0 holds the column names and each later
    /// row holds one sample for all columns.
    /// </summary>
    public void DropArchiveInfo(ArchiveFileDragDropInfo data)
    {
      try
      {
        List<Point> log1 = new List<Point>();
        int row1 = data.ArchiveView.archivefile.Count();
        int startindex = data.ArchiveView.archivefile[0].Data.Count();
        int timeindex = -1;
        DateTime[] timestamps = new DateTime[data.ArchiveView.archivefile.Count() + 1];

        for (int counter = 0; counter < startindex; counter++)
        {
          if (data.ArchiveView.archivefile[0].Data[counter].ToString() == "OccurrenceTime")
          {
            timeindex = counter;
            break;
          }
        }

        double lasttime = -1;
        List<double> pointsInTime = new List<double>();
        // Timestamp parsing and the gap statistics share one pass here, because every column uses
        // the same time base.
        for (int counter = 1; counter < data.ArchiveView.archivefile.Count(); counter++)
        {
          timestamps[counter] = Convert.ToDateTime(data.ArchiveView.archivefile[counter].Data[timeindex]);
          if (lasttime == -1)
          {
            lasttime = timestamps[counter].ToOADate();
          }
          else
          {
            double diff = timestamps[counter].ToOADate() - lasttime;
            pointsInTime.Add(diff);
            lasttime = timestamps[counter].ToOADate();
          }
        }

        double count = 0;
        // One series per header column; the excluded columns run through the loop but add no
        // points.
        for (int gph = 0; gph < startindex; gph++) //for data only loop through once
        {
          List<Point> log = new List<Point>();
          string tagname = data.ArchiveView.archivefile[0].Data[gph].ToString().Replace(" ", string.Empty);
          count = 0;
          for (int i = 1; i < data.ArchiveView.archivefile.Count(); i++)
          {
            count++;
            Point p = new Point();
            bool passedtest = true;
            if (data.ArchiveView.archivefile[0].Data[gph].ToString() == "OccurrenceTime" || data.ArchiveView.archivefile[0].Data[gph].ToString() == "EntryIdentifier" || data.ArchiveView.archivefile[0].Data[gph].ToString() == "UtcOffset")
              passedtest = false;
            else
            {
              double dbl = double.NaN;
              // Empty cells become NaN, which leaves a gap in the line instead of a zero.
              if (!String.IsNullOrEmpty(data.ArchiveView.archivefile[i].Data[gph].ToString()))
                dbl = Convert.ToDouble(data.ArchiveView.archivefile[i].Data[gph].ToString());
              DateTime time = timestamps[i];
              p = (new Point(time.ToOADate(), dbl));
            }
            if (passedtest)
              log.Add(p);
          }

          Regex regx = new Regex(@"^(.*)(\[)(.*)(\])$");
          string tagnamemod = tagname;
          if ((tagname).Contains('[')) { tagnamemod = tagname.Remove(tagname.IndexOf('[')); }
          // For a bracketed name the bracket contents are turned into a unit string, and that
          // string is both the axis name and the series' AxisY key.
          if (regx.IsMatch(tagname)) { tagnamemod = Utils.GetUnitStringFromTrueUnitName(regx.Match(tagname).Groups[3].Value); }

          if (((this.Data.Children)).Count > 0) // 1.0.8.0442
          {
            if (!DoesAxisExist(tagnamemod))
            {
              if (tagnamemod != "OccurrenceTime" && tagnamemod != "EntryIdentifier" && tagnamemod != "UtcOffset")
              {
                // The axis title is converted back from the unit string into the display unit
                // name.
                string test = Utils.GetTrueUnitNameFromUnitString(tagnamemod);

                Axis axis = new Axis();
                axis.Name = tagnamemod;
                axis.AxisType = AxisType.Y;
                axis.Title = test;
                this.View.Axes.Add(axis);
              }
            }
          }
          else
          {
            // "_LR" is stripped before conversion, so a unit with that suffix gets the same title
            // as the plain unit.
            string strval = TestResults.ConvertUnitStringToNumeric(tagnamemod.Replace("_LR", ""), "METRIC", data.ArchiveView.Meter.Version28);
            this.View.AxisY.Title = strval;
            this.View.AxisY.Name = tagnamemod;
          }
          if ((tagname).Contains('['))
          {
            tagname = tagname.Remove(tagname.IndexOf('['));
          }

          if (tagname != "OccurrenceTime" && tagname != "EntryIdentifier" && tagname != "UtcOffset") // 1.0.8.0442
          {
            AddGenericSeries(base.ChartType, log, tagname);
            (this.Data.Children)[this.Data.Children.Count - 1].AxisY = tagnamemod;
          }
        }
        double avg = pointsInTime.Count > 0 ? pointsInTime.Average() : double.NaN;

        View.AxisX.IsTime = true;
        // Unlike the other overload, the finer major tick applies whatever the series count is.
        if (avg < 0.01)
        {
          View.AxisX.MajorUnit = 0.001;
        }

        if (Children.Count == 0)
        {
          var legend = new C1ChartLegend
          {
            Name = "chartLegend"
          };
          Children.Insert(0, legend);
        }
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Accepts either an object[] pair of a session view and one TagView, or a full drag-drop info;
    /// any other payload leaves list null, and list[0] below then throws.
    /// </summary>
    public void DropDataLoggingSessionTagView(object data)
    {
      List<TagView> list = null;
      DataLoggingSession dataLoggingSession = null;
      if (data is object[] && ((object[])data)[0] is DataLoggingSessionView)
      {
        dataLoggingSession = ((DataLoggingSessionView)((object[])data)[0]).DataLoggingSession;
        list = new List<TagView>
            {
                ((object[])data)[1] as TagView
            };
      }
      else if (data is DataLoggingSessionViewDragDropInfo)
      {
        DataLoggingSessionViewDragDropInfo dataLoggingSessionViewDragDropInfo = (DataLoggingSessionViewDragDropInfo)data;
        list = dataLoggingSessionViewDragDropInfo.TagViews;
        dataLoggingSession = dataLoggingSessionViewDragDropInfo.DataLoggingSession;
      }

      if (Data.Children.Count() > 0) // 1.0.8.0442
      {
        // Axes are keyed by the first tag's metric unit and titled with its display unit.
        if (!DoesAxisExist(list[0].Tag.MetricUnit))
        {
          Axis axis = new Axis();
          axis.Name = list[0].Tag.MetricUnit;
          axis.AxisType = AxisType.Y;
          axis.Title = list[0].Tag.Unit;
          View.Axes.Add(axis);
        }
      }
      else
      {
        View.AxisY.Title = list[0].Tag.Unit;
        View.AxisY.Name = list[0].Tag.MetricUnit;
      }

      if (dataLoggingSession != null && list != null)
      {
        // Only the first drop onto an empty chart subscribes to the session, whatever state the
        // session is in.
        if (Data.Children.Count() == 0)
        {
          dataLoggingSession.DataUpdated -= new DataLoggingSession.DataUpdated_Handler(DataLoggingSession_DataUpdated);
          dataLoggingSession.DataUpdated += new DataLoggingSession.DataUpdated_Handler(DataLoggingSession_DataUpdated);
          mDataLoggingSession = dataLoggingSession;
          View.AxisY.Title = list[0].Tag.Unit;
        }

        foreach (TagView tagView in list)
        {
          // Each series is seeded from the session by tag Name and bound to the first tag's
          // metric-unit axis.
          AddTagSeries(ChartType, dataLoggingSession.GetTagValuesAsPoints(tagView.Tag.Name), tagView.Tag, "");
          Data.Children[Data.Children.Count() - 1].AxisY = list[0].Tag.MetricUnit;
        }
      }
    }

    public void DropMeterTag(SonicMeter meter, WPFIssTag tag, string unit = "", bool singlechart = false)
    {
      // True only for the first series, so the data-sequence subscription below happens once per
      // chart.
      bool calculateExtents = Data.Children.Count() == 0;

      // An explicit unit overrides the tag's own unit as the axis title.
      if (unit == string.Empty)
        View.AxisY.Title = tag.Unit;
      else
        View.AxisY.Title = unit;

      mTags.Add(tag);
      // Passing null points starts the series empty; UpdateTag fills it on each redraw.
      AddTagSeries(ChartType, null, tag, tag.GenericName);


      if (calculateExtents)
      {
        // The meter must expose a DataSequence tag, or the indexer lookup fails.
        mDataSequenceTag = meter.Tags["DataSequence"];
        // Only a single-tag chart subscribes and sets ChartMeter; otherwise the tag is stored but
        // not listened to.
        if (singlechart)
        {
          ChartMeter = meter;
          mDataSequenceTag.TagValueChanged += new ISSLib.Delegates.DataEventHandler(DataSequenceTagValueChanged);
        }
      }
    }

    /// <summary>
    /// A linear scan by Name; string == is ordinal and case-sensitive, so "m/s" and "M/S" count as
    /// different axes.
    /// </summary>
    private bool DoesAxisExist(string axisname)
    {
      bool axisfound = false;
      foreach (var tax in this.View.Axes)
      {
        if (tax.Name == axisname)
        {
          axisfound = true;
          break;
        }
      }
      return axisfound;
    }

    /// <summary>
    /// instance is 1-based: SubMeters[instance - 1] but TestManagers[instance], and the live-value
    /// key embeds it, giving "MeasAppl$I01$Results$Vline$Val" for instance 1.
    /// </summary>
    public void DropMeterTag(DataVisSubMeterViewDragDropInfo data, string unit = "", int instance = 1)
    {
      bool calculateExtents = Data.Children.Count() == 0;

      // The two unit branches differ only in the axis title: the tag's display unit, or the unit
      // that was passed in.
      if (unit == string.Empty)
      {
        if (Data.Children.Count() > 0)
        {
          if (!DoesAxisExist(data.TagViews[0].Tag.MetricUnit))
          {
            Axis axis = new Axis
            {
              Name = data.TagViews[0].Tag.MetricUnit,
              AxisType = AxisType.Y,
              Title = data.TagViews[0].Tag.Unit
            }; // 8410
            this.View.Axes.Add(axis);
          }
        }
        else
        {
          View.AxisY.Title = data.TagViews[0].Tag.Unit;
          View.AxisY.Name = data.TagViews[0].Tag.MetricUnit;
        }
      }
      else
      {
        if (Data.Children.Count() > 0)
        {
          if (!DoesAxisExist(data.TagViews[0].Tag.MetricUnit))
          {
            Axis axis = new Axis();
            axis.Name = data.TagViews[0].Tag.MetricUnit;
            axis.AxisType = AxisType.Y;
            axis.Title = unit;
            this.View.Axes.Add(axis);
          }
        }
        else
        {
          View.AxisY.Title = unit;
          View.AxisY.Name = data.TagViews[0].Tag.MetricUnit;
        }
      }

      foreach (TagView tagView in data.TagViews)
      {
        mTags.Add(tagView.Tag);
        AddTagSeries(ChartType, null, tagView.Tag, tagView.Name);
        // XY plots reconfigure all series after each add, so every tag is handled before the next
        // one is added.
        if (ChartType == ChartType.XYPlot)
          ConfigureAllDataSeriesForDynamicChart();

        // Every series from this drop binds to the first tag's metric-unit axis, even when the
        // tags have different units.
        Data.Children.LastOrDefault().AxisY = data.TagViews[0].Tag.MetricUnit;

        if (Data.Children.Count() > 1)
        {
          Data.Children.LastOrDefault().AxisY = data.TagViews[0].Tag.MetricUnit;
        }
      }

      // The parent parm-set name selects the logging mode: VOG adds a reference line tag, VOS only
      // needs the test accumulators.
      string logname = ((ParmSetItem)data.ParmSet.Parent).Name;
      if (logname == "VOG")
      {
        extrainfo = new System.Collections.Hashtable();
        extraTags.Add(data.SubMeterView.Meter.SubMeters[instance - 1].LiveValues[String.Format("MeasAppl$I0{0}$Results$Vline$Val", instance)]);
        extrainfo = data.SubMeterView.Meter.TestManagers[instance].Accumulators;
        currentlogstyle = SonicChart.LoggingDataType.AbsoluteVOG;
      }
      if (logname == "VOS")
      {
        extrainfo = new System.Collections.Hashtable();
        extrainfo = data.SubMeterView.Meter.TestManagers[instance].Accumulators;
        currentlogstyle = SonicChart.LoggingDataType.AbsoluteVOS;
      }

      // The first drop subscribes to the meter's data-sequence tag, but ChartMeter is not set
      // here.
      if (calculateExtents)
      {
        mDataSequenceTag = data.SubMeterView.Meter.Tags["DataSequence"];
        mDataSequenceTag.TagValueChanged += new ISSLib.Delegates.DataEventHandler(DataSequenceTagValueChanged);
      }
    }

    /// <summary>
    /// Same steps as the sub-meter overload, except that the meter comes from MeterView and
    /// homescreen suppresses the data-sequence subscription.
    /// </summary>
    public void DropMeterTag(DataVisMeterViewDragDropInfo data, string unit = "", int instance = 1, bool homescreen = false)
    {
      bool calculateExtents = Data.Children.Count() == 0;
      

      if (unit == string.Empty)
      {
        if (Data.Children.Count() > 0)
        {
          if (!DoesAxisExist(data.TagViews[0].Tag.MetricUnit))
          {
            Axis axis = new Axis();
            axis.Name = data.TagViews[0].Tag.MetricUnit;
            axis.AxisType = AxisType.Y;
            axis.Title = data.TagViews[0].Tag.Unit;
            this.View.Axes.Add(axis);
          }
        }
        else
        {
          View.AxisY.Title = data.TagViews[0].Tag.Unit;
          View.AxisY.Name = data.TagViews[0].Tag.MetricUnit;
        }
      }
      else
      {
        if (Data.Children.Count() > 0)
        {
          if (!DoesAxisExist(data.TagViews[0].Tag.MetricUnit))
          {
            Axis axis = new Axis();
            axis.Name = data.TagViews[0].Tag.MetricUnit;
            axis.AxisType = AxisType.Y;
            axis.Title = unit;
            this.View.Axes.Add(axis);
          }
        }
        else
        {
          View.AxisY.Title = unit;
          View.AxisY.Name = data.TagViews[0].Tag.MetricUnit;
        }
      }

      foreach (TagView tagView in data.TagViews)
      {
        mTags.Add(tagView.Tag);
        AddTagSeries(ChartType, null, tagView.Tag, tagView.Name);
        if (ChartType == ChartType.XYPlot)
          ConfigureAllDataSeriesForDynamicChart();

        Data.Children.LastOrDefault().AxisY = data.TagViews[0].Tag.MetricUnit;

        if (Data.Children.Count() > 1)
        {
          Data.Children.LastOrDefault().AxisY = data.TagViews[0].Tag.MetricUnit;
        }
      }

      string logname = ((ParmSetItem)data.ParmSet.Parent).Name;
      if (logname == "VOG")
      {
        extrainfo = new System.Collections.Hashtable();
        extraTags.Add(data.MeterView.Meter.SubMeters[instance - 1].LiveValues[String.Format("MeasAppl$I0{0}$Results$Vline$Val", instance)]);
        extrainfo = data.MeterView.Meter.TestManagers[instance].Accumulators;
        currentlogstyle = SonicChart.LoggingDataType.AbsoluteVOG;
      }
      if (logname == "VOS")
      {
        extrainfo = new System.Collections.Hashtable();
        extrainfo = data.MeterView.Meter.TestManagers[instance].Accumulators;
        currentlogstyle = SonicChart.LoggingDataType.AbsoluteVOS;
      }

      if (calculateExtents && !homescreen)
      {
        mDataSequenceTag = data.MeterView.Meter.Tags["DataSequence"];
        mDataSequenceTag.TagValueChanged += new ISSLib.Delegates.DataEventHandler(DataSequenceTagValueChanged);
      }
    }

    /// <summary>
    /// tags are keys into submeter.LiveValues; the first key decides the axis unit, and a non-empty
    /// unit skips all axis changes.
    /// </summary>
    public void DropMeterLiveValue(SonicMeter meter, SubMeter submeter, List<string> tags, string unit = "")
    {
      bool calculateExtents = Data.Children.Count() == 0;

      if (unit == string.Empty)
      {
        if (Data.Children.Count() > 0)
        {
          if (!DoesAxisExist(submeter.LiveValues[tags[0]].MetricUnit))
          {
            Axis axis = new Axis
            {
              Name = submeter.LiveValues[tags[0]].MetricUnit,
              AxisType = AxisType.Y,
              Title = unit == string.Empty ? submeter.LiveValues[tags[0]].Unit : unit
            };
            this.View.Axes.Add(axis);
          }
        }
        else
        {
          View.AxisY.Title = submeter.LiveValues[tags[0]].Unit;
          View.AxisY.Name = submeter.LiveValues[tags[0]].MetricUnit;
        }
      }

      foreach (string tagId in tags)
      {
        WPFIssTag tag = submeter.LiveValues[tagId];

        mTags.Add(tag);
        AddTagSeries(ChartType, null, tag, tag.Name);

        if (ChartType == ChartType.XYPlot)
          ConfigureAllDataSeriesForDynamicChart();

        Data.Children.LastOrDefault().AxisY = submeter.LiveValues[tags[0]].MetricUnit;

        if (Data.Children.Count() > 1)
        {
          Data.Children.LastOrDefault().AxisY = submeter.LiveValues[tags[0]].MetricUnit;
        }
      }
      // The mode is chosen by substring in the first key and always uses TestManagers[1]; the VOG
      // line key comes from submeter.ionumber.
      if (tags[0].Contains("VoGpath"))
      {
        extrainfo = new System.Collections.Hashtable();
        extraTags.Add(submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Vline$Val", submeter.ionumber)]);
        extrainfo = meter.TestManagers[1].Accumulators;
        currentlogstyle = SonicChart.LoggingDataType.AbsoluteVOG;
      }
      if (tags[0].Contains("VoSpath"))
      {
        extrainfo = new System.Collections.Hashtable();
        extrainfo = meter.TestManagers[1].Accumulators;
        currentlogstyle = SonicChart.LoggingDataType.AbsoluteVOS;
      }

      if (calculateExtents)
      {
        // The subscription uses a fixed I01 data-sequence key, whatever submeter was dropped.
        mDataSequenceTag = submeter.LiveValues["MeasAppl$I01$Results$DataSequence$Val"];
        mDataSequenceTag.TagValueChanged += new ISSLib.Delegates.DataEventHandler(DataSequenceTagValueChanged);
      }
    }

    #region IXmlSerializable
    /// <summary>
    /// IXmlSerializable convention: null means no schema is provided.
    /// </summary>
    public XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>
    /// The attributes are read while the reader is still on the wrapper element; a chart type that
    /// doesn't parse throws, and Enum.TryParse also accepts numeric strings.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
      Name = reader[XML_NAME];
      if (!Enum.TryParse(reader[XML_CHART_TYPE], out ChartType chartType))
        throw new Exception("Error reading chart type.");
      ChartType = chartType;

      // Steps into the wrapper so the serializer sees the ParmSetItem list element; ReadEndElement
      // then consumes the closing tag. Series and tags are not restored.
      reader.ReadStartElement();
      XmlSerializer serializer = new XmlSerializer(typeof(List<ParmSetItem>));
      ParmSets = (List<ParmSetItem>)serializer.Deserialize(reader);
      reader.ReadEndElement();
    }

    /// <summary>
    /// The caller writes the wrapper element; the attributes must come before the list element,
    /// mirroring the order ReadXml reads them in.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteAttributeString(XML_NAME, Name);
      writer.WriteAttributeString(XML_CHART_TYPE, ChartType.ToString());

      XmlSerializer serializer = new XmlSerializer(typeof(List<ParmSetItem>));
      serializer.Serialize(writer, ParmSets);
    }
    #endregion

    protected override void CreateContextMenu()
    {
      // A chart named VelocityPathRatio_Test gets no context menu from this override, not even the
      // base items.
      if (this.Name != "VelocityPathRatio_Test")
      {
        base.CreateContextMenu();
        MenuItem menuItemSetScale = new MenuItem() { Header = mLanguage.GetText("Setscale") };
        menuItemSetScale.Click -= new RoutedEventHandler(SetScale_Click);
        menuItemSetScale.Click += new RoutedEventHandler(SetScale_Click);
        this.ContextMenu.Items.Add(menuItemSetScale);
        MenuItem menuItemResetZoom = new MenuItem() { Header = mLanguage.GetText("Resetzoom") };
        menuItemResetZoom.Click -= new RoutedEventHandler(ResetZoom_Click);
        menuItemResetZoom.Click += new RoutedEventHandler(ResetZoom_Click);
        this.ContextMenu.Items.Add(menuItemResetZoom);

        // Only charts named exactly VOS or VOG get the absolute/relative radio pair.
        if (this.Name == "VOS")
          AddRelativeContextItem(mLanguage.GetText("Absolutevos"), mLanguage.GetText("Relativevos"), "vosabrel", SonicChart.LoggingDataType.AbsoluteVOS, SonicChart.LoggingDataType.RelativeVOS);
        if (this.Name == "VOG")
          AddRelativeContextItem(mLanguage.GetText("Absolutevog"), mLanguage.GetText("Relativevog"), "vogabrel", SonicChart.LoggingDataType.AbsoluteVOG, SonicChart.LoggingDataType.RelativeVOG);
      }
    }
    /// <summary>
    /// Both radio buttons share GroupName, so WPF keeps them mutually exclusive; the initial check
    /// follows currentlogstyle, and any mode that is not relative checks the absolute item.
    /// </summary>
    private void AddRelativeContextItem(string contexttext, string contexttext2, string group, SonicChart.LoggingDataType loggingtype, SonicChart.LoggingDataType loggingtype2)
    {
      System.Windows.Controls.RadioButton ctxctrl = new System.Windows.Controls.RadioButton() { Content = contexttext, GroupName = group };
      ctxctrl.Tag = loggingtype;
      System.Windows.Controls.RadioButton ctxctrl2 = new System.Windows.Controls.RadioButton() { Content = contexttext2, GroupName = group };
      ctxctrl2.Tag = loggingtype2;

      switch (currentlogstyle)
      {
        case SonicChart.LoggingDataType.AbsoluteVOS:
        case SonicChart.LoggingDataType.AbsoluteVOG:
          ctxctrl.IsChecked = true;
          ctxctrl2.IsChecked = false;
          break;
        case SonicChart.LoggingDataType.RelativeVOS:
        case SonicChart.LoggingDataType.RelativeVOG:
          ctxctrl.IsChecked = false;
          ctxctrl2.IsChecked = true;
          break;
        default:
          ctxctrl.IsChecked = true;
          ctxctrl2.IsChecked = false;
          break;
      }
      AddContextMenuItem(ctxctrl, loggingtype);
      AddContextMenuItem(ctxctrl2, loggingtype2);
    }

    /// <summary>
    /// Both the menu item and its radio button raise AbsoRel_Click, so clicking either part
    /// switches the mode; Tag carries the target mode.
    /// </summary>
    private void AddContextMenuItem(System.Windows.Controls.RadioButton rb, SonicChart.LoggingDataType logdatatype)
    {
      MenuItem menuItemContext = new MenuItem() { Header = rb };
      menuItemContext.Tag = logdatatype;
      menuItemContext.Click -= new RoutedEventHandler(AbsoRel_Click);
      menuItemContext.Click += new RoutedEventHandler(AbsoRel_Click);

      rb.Click -= new RoutedEventHandler(AbsoRel_Click);
      rb.Click += new RoutedEventHandler(AbsoRel_Click);
      this.ContextMenu.Items.Add(menuItemContext);
    }
    /// <summary>
    /// Formats are checked in this order and the first match wins; payloads of another type become
    /// null through the as casts.
    /// </summary>
    protected override void OnDrop(DragEventArgs e)
    {
      if (e.Data.GetFormats(false).Contains("DataLoggingSessionTag_Format"))
      {
        DropDataLoggingSessionTagView(e.Data.GetData("DataLoggingSessionTag_Format"));
      }
      else if (e.Data.GetFormats(false).Contains("MeterTag_Format"))
      {
        DropMeterTag(e.Data.GetData("MeterTag_Format") as DataVisSubMeterViewDragDropInfo);
      }
      else if (e.Data.GetFormats(false).Contains("ArchiveDataPath_Format"))
      {
        DropArchiveInfo(e.Data.GetData("ArchiveDataPath_Format") as ArchiveDataDragDropInfo);
      }
    }

    /// <summary>
    /// Raised on the session's thread and queued on the UI thread; DoDataUpdated catches its own
    /// errors, so none reach the dispatcher.
    /// </summary>
    private void DataLoggingSession_DataUpdated(object sender, DataUpdatedEventArgs e)
    {
      Dispatcher.BeginInvoke(
          new Action(
            () =>
           {
             this.DoDataUpdated(sender, e);
           }));
    }

    /// <summary>
    /// Redraw throttled by the same counter as DoDataSequenceChanged; per series it trims old
    /// points, folds the remaining extents into running minima and maxima, then appends the new
    /// point.
    /// </summary>
    private void DoNewDataSequenceChanged()
    {
      try
      {
        currentupdate++;
        maxupdate = ChartMeter.Preferences.ServiceScreenUpdates;
        if (currentupdate > maxupdate)
        {
          currentupdate = 0;
          BeginUpdate();
          double val_x_min = double.MaxValue, val_x_max = double.MinValue, val_y_min_prev = double.MaxValue, val_y_max_prev = double.MinValue;

          foreach (DataSeries ds in Data.Children)
          {
            ds.RenderMode = RenderMode.Fast;
            ds.ItemsSource = null;

            var tag = ds.Tag as WPFIssTag;
            var xyData = new XYNameData { Name = tag.GenericName, X = DateTime.Now.ToOADate(), Y = Convert.ToDouble(tag.Value), TrueY = Convert.ToDouble(tag.Value) };

            List<XYNameData> data = (List<XYNameData>)LiveData[tag.MeterName + tag.GenericName];
            // The cutoff is taken from this series' newest point; an empty list throws here, and
            // the catch logs it.
            DateTime minrecord = DateTime.FromOADate(data[data.Count() - 1].X) - TimeSpan.FromMinutes(mMaxLiveDataMinutesOnScreen);
            // index--, index++ cancel out, so index stays 0 and each pass checks the new head
            // after RemoveAt, until the first point inside the window.
            for (int index = 0; index < data.Count(); index--, index++)
            {
              if (DateTime.FromOADate(data[index].X) < minrecord)
              {
                data[index] = null;
                data.RemoveAt(index);
              }
              else
                break;
            }

            // DefaultIfEmpty supplies this zero point, so an empty series adds 0 to the extents
            // instead of throwing.
            var inital = new XYNameData { X = 0, Y = 0, TrueY = 0, ExtraData = 0 };

            // double.Equals treats NaN as equal to NaN, so these filters do exclude NaN
            // coordinates.
            double val_x_min_temp = data.Where(q => !q.X.Equals(double.NaN)).DefaultIfEmpty(inital).Min(p => p.X);
            double val_x_min_curr = Math.Min(val_x_min, val_x_min_temp);

            val_x_min = val_x_min_curr;

            double val_x_max_temp = data.Where(q => !q.X.Equals(double.NaN)).DefaultIfEmpty(inital).Max(p => p.X);
            double val_x_max_curr = Math.Max(val_x_max, val_x_max_temp);

            val_x_max = val_x_max_curr;

            double val_y_min_temp = data.Where(q => !q.Y.Equals(double.NaN)).DefaultIfEmpty(inital).Min(p => p.Y);
            double val_y_min_curr = Math.Min(val_y_min_prev, val_y_min_temp);

            val_y_min_prev = val_y_min_curr;

            double val_y_max_temp = data.Where(q => !q.Y.Equals(double.NaN)).DefaultIfEmpty(inital).Max(p => p.Y);
            double val_y_max_curr = Math.Max(val_y_max_prev, val_y_max_temp);

            val_y_max_prev = val_y_max_curr;


            // The new point is converted and appended after the extents are taken, so it does not
            // affect this redraw's axis range.
            CheckLoggingTypeData(xyData);
            data.Add(xyData);
            ds.ItemsSource = data;
          }

          // 7.0 - set the initial screen to be ChartScreenTimeSeconds long
          SetXAxisScaleToDefaultTimeOnScreen();

          // A range shorter than DefaultTimeOnXAxis seconds is widened to it: with 60 and points
          // spanning 20 s, max becomes min + 60 s.
          if (val_x_min == val_x_max || (DateTime.FromOADate(val_x_max) - DateTime.FromOADate(val_x_min)).TotalSeconds < DefaultTimeOnXAxis)
          {
            val_x_max = (DateTime.FromOADate(val_x_min) + TimeSpan.FromSeconds(DefaultTimeOnXAxis)).ToOADate();
          }

          if (Utils.IsValidDouble(val_x_min) && Utils.IsValidDouble(val_x_max))
          {
            View.AxisX.Min = val_x_min;
            View.AxisX.Max = val_x_max;
          }

          // Pads the Y range by 10%: 10..20 gives 9..21; a flat line at 5 uses span 5 and gives
          // 4.5..5.5.
          double span = val_y_max_prev - val_y_min_prev;
          if (span == 0) { span = val_y_max_prev; }
          double view_y_min = val_y_min_prev - (span * 0.10);
          double view_y_max = val_y_max_prev + (span * 0.10);


          if (Utils.IsValidDouble(view_y_min))
            View.AxisY.Min = view_y_min;
          if (Utils.IsValidDouble(view_y_max))
            View.AxisY.Max = view_y_max;

          DateTime min = DateTime.FromOADate(View.AxisX.ActualMin);
          TimeSpan diff = DateTime.FromOADate(View.AxisX.ActualMax) - min;
          // When more time is loaded than the default window, the scale shows only that window:
          // 600 s of data and a 60 s default give 0.1.
          if (diff.TotalSeconds > DefaultTimeOnXAxis)
          {
            double minscale = 1.0 / (diff.TotalSeconds / DefaultTimeOnXAxis);
            if (View.AxisX.Scale > minscale)
            {
              double xMinValue = View.AxisX.MinScale;
              double minscale2 = 1.0 / (double)((IEnumerable<XYNameData>)Data.Children[0].ItemsSource).Count() / MinPointsOnScreen;

              if (Utils.IsValidDouble(view_y_min))
                View.AxisX.MinScale = view_y_min;

              view_y_min = View.AxisX.Value - xMinValue;
              if (Utils.IsValidDouble(view_y_min))
                View.AxisX.Value = view_y_min;

              if (Utils.IsValidDouble(minscale))
                View.AxisX.Scale = minscale;
            }
          }
          UpdateScrollbars();

          this.EndUpdate();
        }
      }
      catch (Exception ex)
      {
        PrireRia.Utils.Utils.WriteException(ex, "");
      }
    }

    private void DoDataSequenceChanged()
    {
      bool updateBegun = false;
      try
      {
        // With ServiceScreenUpdates set to 3, changes 1 to 3 are skipped and the 4th redraws, so
        // one change in four updates the chart.
        currentupdate++;
        maxupdate = ChartMeter.Preferences.ServiceScreenUpdates;
        if (currentupdate > maxupdate)
        {

          currentupdate = 0;
          BeginUpdate();
          // updateBegun pairs EndUpdate only with a BeginUpdate that ran; exceptions still
          // propagate to the dispatcher lambda or the batch method, which log them.
          updateBegun = true;

          // Each tag gets one new point per redraw, stamped with the local clock rather than a
          // device time.
          foreach (var tag in mTags)
            UpdateTag(tag);


          // Trimming runs after the append, so the newest point sets the cutoff.
          TrimDataToMaxTimeOnScreen();

          SetAxisMinMaxFromAllSeries(mAutoDefaultScale);


          // 7.0 - set the initial screen to be ChartScreenTimeSeconds long
          if (ChartType == ChartType.Line)
            SetXAxisScaleToDefaultTimeOnScreen();

          UpdateScrollbars();
        }
      }
      finally
      {
        if (updateBegun)
          this.EndUpdate();
      }
    }

    private void DoDataUpdated(object sender, DataUpdatedEventArgs e)
    {

      // The sender must be a DataLoggingSession, or the cast throws before BeginUpdate.
      DataLoggingSession dataLoggingSession = (DataLoggingSession)sender;

      BeginUpdate();

      try
      {
        // The scroll state is captured before new data arrives, so the decision reflects what the
        // user was viewing.
        AxisScrollBar axisScrollBar = (AxisScrollBar)View.AxisX.ScrollBar;
        bool wasCollapsed = axisScrollBar.Visibility == Visibility.Collapsed;
        bool isEndLineVisible = View.AxisX.Value > 0.9;

        UpdateData(dataLoggingSession, e.Values);

        SetAxisMinMaxFromAllSeries(mAutoDefaultScale);


        // 7.0 - set the initial screen to be ChartScreenTimeSeconds long
        if (ChartType == ChartType.Line)
          SetXAxisScaleToDefaultTimeOnScreen();

        this.UpdateScrollbars();

        // Follows the newest data if the view was near the right end (Value > 0.9) or the
        // scrollbar has just appeared.
        if (isEndLineVisible || (wasCollapsed && axisScrollBar.Visibility == Visibility.Visible))
        {
          this.View.AxisX.Value = 1;
        }
      }
      catch (Exception ex)
      {
        Utils.WriteException(ex, "");
      }
      finally
      {
        // BeginUpdate ran before the try, so EndUpdate always runs, even after a logged error.
        EndUpdate();
      }
    }

    private void InitializePallete()
    {
      // ARGB hex strings, converted in order into brushes; a malformed entry makes
      // ConvertFromString throw in the constructor.
      string[] Colors = new string[]
      {
              "#FFFF0000", "#FF0000FF", "#FF00FF00", "#FFDF7110", "#FFA7D2E3", "#FF5B452E", "#FF000000",
              "#FFFF00FF","#FFF0D917","#FF726E6B","#FF8C0C82","#FF00FF8A","#FFF4BAEC","#FF4A0C8B","#FFF1D2A6",
              "#FF48716D","#FF030751"
      };

      Brush[] colorBrushs = new Brush[Colors.Length];

      for (int i = 0; i < Colors.Length; i++)
      {
        colorBrushs[i] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Colors[i]));
      }

      CustomPalette = colorBrushs;
    }

    /// <summary>
    /// The cutoff comes from the first series' newest point and applies to all series, so they
    /// share one left edge: newest at t and an 8-minute window remove everything before t − 8 min.
    /// </summary>
    private void TrimDataToMaxTimeOnScreen()
    {
      if (Data.Children.Count > 0)
      {
        List<XYNameData> data = (List<XYNameData>)LiveData[((WPFIssTag)Data.Children[0].Tag).MeterName + ((WPFIssTag)Data.Children[0].Tag).GenericName];
        DateTime minrecord = DateTime.FromOADate(data[data.Count() - 1].X) - TimeSpan.FromMinutes(mMaxLiveDataMinutesOnScreen);

        foreach (var ds in Data.Children)
        {
          data = (List<XYNameData>)LiveData[((WPFIssTag)ds.Tag).MeterName + ((WPFIssTag)ds.Tag).GenericName];
          int lastidx = 0;
          // Counts leading points older than the cutoff, assuming X ascends; the first point
          // inside the window stops the count.
          foreach (var item in data)
          {
            if (DateTime.FromOADate(item.X) < minrecord)
            {
              lastidx++;
            }
            else
              break;
          }
          if (lastidx > 0)
          {
            // Unbinding before the removals keeps the chart from seeing the list mid-change;
            // rebinding afterwards redraws it.
            ds.ItemsSource = null;
            for (int index = 0; index < lastidx; index++)
            {
              data[0] = null;
              data.RemoveAt(0);
            }
            ((DataSeries)ds).ItemsSource = data;
          }
        }
      }
    }

    /// <summary>
    /// values[0] is the row timestamp and values[i + 1] the value of tag column i: a tag at index 2
    /// reads values[3], which must be a boxed double.
    /// </summary>
    private void UpdateData(DataLoggingSession dls, object[] values)
    {
      try
      {
        // The names are copied with ToArray first, so rebinding series inside the loop doesn't
        // disturb the enumeration.
        foreach (string tagName in Data.Children.Select((ds) => ((WPFIssTag)ds.Tag).GenericName).ToArray())
        {
          int index = dls.GetTagIndexByName(tagName);
          XYNameData xyData = new XYNameData
          {
            Name = tagName,
            X = ((DateTime)values[0]).ToOADate(),
            Y = (double)values[index + 1],
            TrueY = (double)values[index + 1]
          };
          // XY and scatter series hold one point whose X is the series' position, so it is
          // replaced instead of appended.
          if (ChartType == ChartType.XYPlot || ChartType == ChartType.Scatter)
          {
            DataSeries ds = Data.Children.First((s) => s.Name == tagName);
            xyData.X = Data.Children.IndexOf(ds);
            ((List<XYNameData>)LiveData[tagName])[0] = xyData;
          }
          else
          {
            DataSeries key = Data.Children.First((s) => ((WPFIssTag)s.Tag).GenericName == tagName);
            // Line series append to the list keyed by meter name plus tag name and rebind so the
            // chart redraws.
            List<XYNameData> value = (List<XYNameData>)LiveData[dls.Meter.Name + tagName];
            value.Add(xyData);
            key.ItemsSource = null;
            key.ItemsSource = value;
          }
        }
      }
      catch (Exception ex)
      {
        // A failure is logged and skips the remaining tags of this row.
        Utils.WriteException(ex, "");
      }
    }

    /// <summary>
    /// Changes only Y and ExtraData according to currentlogstyle; TrueY keeps the raw value.
    /// </summary>
    private void CheckLoggingTypeData(XYNameData data)
    {
      switch (currentlogstyle)
      {
        case SonicChart.LoggingDataType.AbsoluteVOS:
          data.Y = data.Y;
          break;
        case SonicChart.LoggingDataType.RelativeVOS:
          double divisor = 0.0;

          // The path comes from the name: "$Path_3$Val" gives 3, a trailing "_2" gives 3 (one
          // added), and anything else stays 1; only single digits match.
          Regex rgxtnumber = new Regex(@"\$Path_([0-9])\$Val");
          Regex rgxpathwein = new Regex(@"^(.*_)([0-9])$");
          int pathnumber = 1;
          if (rgxtnumber.IsMatch(data.Name))
          {
            pathnumber = Convert.ToInt32(rgxtnumber.Match(data.Name).Groups[1].Value);
          }
          else if (rgxpathwein.IsMatch(data.Name))
          {
            pathnumber = Convert.ToInt32(rgxpathwein.Match(data.Name).Groups[2].Value);
            pathnumber++;
          }
          if (extrainfo != null)
          {
            // Relative values are used only when the path's Performance_Test accumulator (index
            // path − 1) averages above 20 and its VOS_Test accumulator (index path) is below the
            // 99999999 limit.
            if (((List<WPFIssTagAccumulator>)extrainfo["Performance_Test"])[pathnumber - 1].Average > 20.0 && ((List<WPFIssTagAccumulator>)extrainfo["VOS_Test"])[pathnumber].Average < 99999999.0)
            {
              foreach (var val in mTags)
              {
                divisor += Convert.ToDouble(val.Value);
              }
              if (mTags.Count != 0)
              {
                // Divides by the mean of all current tag values: 340, 342 and 344 give 342, so 344
                // becomes about 1.0058; a zero mean leaves Y unchanged.
                divisor = divisor / mTags.Count;
                if (divisor != 0.0)
                {
                  data.Y = data.Y / divisor;
                }
              }
            }
          }
          break;
        case SonicChart.LoggingDataType.AbsoluteVOG:
          data.Y = data.Y;
          // Absolute VOG keeps Y and records the first extra tag's value; an empty extraTags
          // throws here.
          data.ExtraData = Convert.ToDouble(extraTags[0].Value);
          break;
        case SonicChart.LoggingDataType.RelativeVOG:
          if (extraTags != null)
          {
            if (extrainfo != null)
            {
              // These variables were declared in the RelativeVOS section; all switch sections
              // share one scope, so here they are reassigned rather than redeclared.
              rgxtnumber = new Regex(@"\$Path_([0-9])\$Val");
              rgxpathwein = new Regex(@"^(.*_)([0-9])$");
              pathnumber = 1;
              if (rgxtnumber.IsMatch(data.Name))
              {
                pathnumber = Convert.ToInt32(rgxtnumber.Match(data.Name).Groups[1].Value);
              }
              else if (rgxpathwein.IsMatch(data.Name))
              {
                pathnumber = Convert.ToInt32(rgxpathwein.Match(data.Name).Groups[2].Value);
                pathnumber++;
              }
              if (((List<WPFIssTagAccumulator>)extrainfo["Performance_Test"])[pathnumber - 1].Average > 20.0 && ((List<WPFIssTagAccumulator>)extrainfo["VOS_Test"])[pathnumber].Average < 99999999.0)
              {
                data.ExtraData = Convert.ToDouble(extraTags[0].Value);

                // 6.0.26 - changed test to see if extra data = zero or NaN first
                if (data.ExtraData != 0.0 && !double.IsNaN(data.ExtraData))
                {
                  data.Y = data.Y / data.ExtraData;
                }
              }
            }
          }
          break;
        default:
          break;
      }
    }
    /// <summary>
    /// Appends one live point to its series; any failure is swallowed silently.
    /// </summary>
    private void NewUpdateTag(WPFIssTag tag)
    {
      try
      {
        var xyData = new XYNameData
        {
          Name = tag.GenericName,
          X = DateTime.Now.ToOADate(),
          Y = Convert.ToDouble(tag.Value),
          TrueY = Convert.ToDouble(tag.Value)
        };
        // Readings above 1,000,000 become NaN, so they show as a gap instead of a spike.
        if (xyData.Y > 1000000.0)
        {
          xyData.Y = double.NaN;
          xyData.TrueY = double.NaN;
          xyData.ExtraData = double.NaN;
        }
        if (Data.Children.Count > 0)
        {
          // The series is matched by both name and meter, so equal tag names from two meters stay
          // separate.
          DataSeries ds = Data.Children.First((s) => s.Name == tag.GenericName && ((WPFIssTag)s.Tag).MeterName == tag.MeterName);
          ds.ItemsSource = null;
          List<XYNameData> data = (List<XYNameData>)LiveData[tag.MeterName + tag.GenericName];
          
          CheckLoggingTypeData(xyData);
          data.Add(xyData);
          ds.ItemsSource = data;
        }
      }
      catch
      {
      }
    }

    private void UpdateTag(WPFIssTag tag)
    {
      try
      {
        // if end line visible, or scroll bar was collapsed but is now visible, show the end line
        bool isEndLineVisible = View.AxisX.Value > 0.9;
        AxisScrollBar axisScrollBar = (AxisScrollBar)View.AxisX.ScrollBar;
        bool wasCollapsed = axisScrollBar.Visibility == Visibility.Collapsed;


        var xyData = new XYNameData
        {
          Name = tag.GenericName,
          X = DateTime.Now.ToOADate(),
          Y = Convert.ToDouble(tag.Value),
          TrueY = Convert.ToDouble(tag.Value)
        };
        if (xyData.Y > 1000000.0)
        {
          xyData.Y = double.NaN;
          xyData.TrueY = double.NaN;
          xyData.ExtraData = double.NaN;
        }

        if (ChartType == ChartType.XYPlot || ChartType == ChartType.Scatter)
        {
          List<XYNameData> data = (List<XYNameData>)LiveData[tag.MeterName + tag.GenericName];
          DataSeries ds = Data.Children.First((s) => s.Name == tag.GenericName && ((WPFIssTag)s.Tag).MeterName == tag.MeterName);

          // XY and scatter series keep one point, whose X is the series' position; no logging
          // conversion is applied there.
          xyData.X = Data.Children.IndexOf(ds);
          data[0] = xyData;
        }
        else if (Data.Children.Count > 0)
        {
          var ds = Data.Children.First((s) => ((WPFIssTag)s.Tag).GenericName == ((WPFIssTag)tag).GenericName && ((WPFIssTag)s.Tag).MeterName == tag.MeterName);
          ds.ItemsSource = null;
          // Line series look up their list by meter name plus tag Name, then append the converted
          // point and rebind.
          List<XYNameData> data = (List<XYNameData>)LiveData[tag.MeterName + tag.Name];

          CheckLoggingTypeData(xyData);
          data.Add(xyData);
          ds.ItemsSource = data;
        }

        // if our old scroll bar was visible, and it was collapsed (start of charts), or at end of the chart, scroll to the end of the chart!
        if (isEndLineVisible || (wasCollapsed && axisScrollBar.Visibility == Visibility.Visible))
        {
          // Value 1 scrolls the X axis to its right end.
          this.View.AxisX.Value = 1;
        }
      }
      catch
      {
      }
    }
  }

}
