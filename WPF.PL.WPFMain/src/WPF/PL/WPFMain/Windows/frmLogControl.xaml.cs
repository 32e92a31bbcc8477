/*
 * Replays a meter's recorded log data. The constructor sizes the slider to the number of logged
 * rows and binds the slider and current-row label to the meter. The jump button moves the meter's
 * current row, and the two speed buttons step the meter's playback timer through a fixed interval
 * table. The meter's SimulatorTagUpdateDelayTimer drives playback and is shared by all handlers.
 * timeoutindex is the only state the speed buttons share; it indexes both parallel arrays.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Midafen.Languages;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows
{
    /// <summary>
    ///     Interaction logic for frmLogControl.xaml
    /// </summary>
    public partial class frmLogControl : SonicWindow
    {
        /// <summary>
        /// Timer intervals, paired by index with the labels below. A smaller interval means faster
        /// playback, so 1000 is twice and 500 is four times the 2000 base.
        /// </summary>
        private readonly double[] timeoutspeeds = { 2000, 1000, 500 };
        private readonly string[] timeoutspeedslabels = { "x1", "x2", "x4" };
        private LanguageManager mLanguage;
        /// <summary>
        /// Kept between 0 and timeoutspeeds.Length - 1 by the two speed handlers; starts at 0,
        /// which is the slowest speed.
        /// </summary>
        private int timeoutindex;

        public frmLogControl()
        {
            InitializeComponent();
        }

        public frmLogControl(LanguageManager lang, Main.SonicMeter meter, Main.DataLogging.DataLoggingSession dls)
        {
            InitializeComponent();

            DataContext = LogMeter;

            MeterNameLabel.Content = " - " + meter.Name;
            mLanguage = lang;

            LogMeter = meter;
            DataLog = dls;
            timeoutindex = 0;
            Title = meter.Name;
            LogControlSlider.Minimum = 0;
            // The slider runs from 0 to the row count, so 300 logged rows give a range of 0 to
            // 300.
            LogControlSlider.Maximum = LogMeter.logdata.DataItems.Count;
            currentTime.DataContext = LogMeter;
            totalTime.Content = LogMeter.logdata.DataItems.Count;
            currentSpeedlbl.Content = timeoutspeedslabels[timeoutindex];
            LogControlSlider.DataContext = LogMeter;
        }


        public Main.SonicMeter LogMeter { get; set; }

        public Main.DataLogging.DataLoggingSession DataLog { get; set; }

        /// <summary>
        /// Accepts only rows 1 to Count. For example, with 300 rows, "0", "301" or non-numeric text
        /// is ignored without a message.
        /// </summary>
        private void gototimebtn_Click(object sender, RoutedEventArgs e)
        {
            int newlogrow = -1;
            if (int.TryParse(gototimetb.Text, out newlogrow))
            {
                if (newlogrow > 0 && newlogrow <= LogMeter.logdata.DataItems.Count)
                {
                    // The timer is stopped while the row and accumulators are reset, so no tick
                    // runs between the row change and the reset.
                    LogMeter.SimulatorTagUpdateDelayTimer.Stop();
                    LogMeter.CurrentLogRow = newlogrow;
                    LogMeter.TestManagers[1].ResetAccumulators();
                    LogMeter.TestManagers[1].NumUpdates = -1;
                    LogMeter.SimulatorTagUpdateDelayTimer.Start();
                }
            }
        }

        private void IncreaseSpeed_Click(object sender, RoutedEventArgs e)
        {
            // At the last index (x4) the click does nothing. Otherwise, for example, index 1
            // becomes 2, the interval becomes 500 and the label shows x4.
            if (timeoutindex != timeoutspeeds.Length - 1)
            {
                timeoutindex++;
                LogMeter.SimulatorTagUpdateDelayTimer.Interval = timeoutspeeds[timeoutindex];
                currentSpeedlbl.Content = timeoutspeedslabels[timeoutindex];
            }
        }

        private void SlowdownSpeed_Click(object sender, RoutedEventArgs e)
        {
            // At index 0 (x1) the click does nothing. Otherwise the interval and label move one
            // step back toward 2000 and x1.
            if (timeoutindex != 0)
            {
                timeoutindex--;
                LogMeter.SimulatorTagUpdateDelayTimer.Interval = timeoutspeeds[timeoutindex];
                currentSpeedlbl.Content = timeoutspeedslabels[timeoutindex];
            }
        }
    }
}
