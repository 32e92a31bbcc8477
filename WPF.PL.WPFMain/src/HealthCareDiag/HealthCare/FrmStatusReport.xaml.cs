/*
 * Opens a status window for one meter and sub-meter, binds to itself, and exposes the sub-meter's
 * live correction-factor tags and the meter's active event messages. The constructor must run
 * first because it fills every property before XAML bindings read them. Event messages are found
 * by turning each of the meter's event-status tag names into a parameter path and matching that
 * path against the event messages in the meter's parameter tree. The collection is filled once, at
 * construction.
 */
using PrireRia.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Parm;
using PrireRia.ISS;
using System.Collections.ObjectModel;
using PrireRia.Meters;
using Utils = PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    /// <summary>
    /// Interaction logic for FrmStatusReport.xaml
    /// </summary>
    public partial class FrmStatusReport
    {

        public SubMeter SubMeter { get; set; }

        public ObservableCollection<EventItem> EventMessages { get; set; }

        public WPFIssTag CorrectionKGeomA { get; set; }
        public WPFIssTag CorrectionKGeomB { get; set; }
        public WPFIssTag CorrectionKGeomC { get; set; }
        public WPFIssTag CorrectionKGeomD { get; set; }
        public WPFIssTag CorrectionKGeom { get; set; }

        public WPFIssTag CorrectionKAdjustment { get; set; }

        public WPFIssTag CorrectionKLinearize { get; set; }

        public WPFIssTag VOGCorrected { get; set; }

        /// <summary>
        /// Every tag key is built from the sub-meter's I/O number, so all eight correction
        /// properties read the same measurement channel; an indexer lookup fails before the window
        /// finishes building if the sub-meter's live values lack any of these keys.
        /// </summary>
        public FrmStatusReport(SonicMeter meter, SubMeter submeter)
        {
            InitializeComponent();
            Meter = meter;
            SubMeter = submeter;
            EventMessages = new ObservableCollection<EventItem>();
            
            DataContext = this;
            eventlistview.DataContext = this;

            WindowType = "CloseOnly";
            this.WindowTitle = "Meter Status - " + meter.Name;

            // For example, an ionumber of 1 gives the prefix "MeasAppl$I01", so the first key
            // becomes "MeasAppl$I01$Diagnostics$Correction$k_geom_A$Val".
            string iostring = "MeasAppl$I0" + submeter.ionumber;

            CorrectionKGeomA = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_geom_A$Val"];
            CorrectionKGeomB = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_geom_B$Val"];
            CorrectionKGeomC = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_geom_C$Val"];
            CorrectionKGeomD = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_geom_D$Val"];
            CorrectionKGeom = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_geom$Val"];

            CorrectionKAdjustment = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_adjustment$Val"];

            CorrectionKLinearize = submeter.LiveValues[iostring + "$Diagnostics$Correction$k_linearize$Val"];


            VOGCorrected = submeter.LiveValues[iostring + "$Diagnostics$Correction$V_corr$Val"];

            LoadEventMessages();
        }

        /// <summary>
        /// Each event tag name is turned into a parameter path and has its "/Val" suffix removed,
        /// then compared with every event message's XPath. Every match is added, so two tags that
        /// map to the same path add that message twice.
        /// </summary>
        void LoadEventMessages()
        {
            foreach (WPFIssTag evetvalue in this.Meter.EventStatus)
            {
                string param = PrireRia.Utils.Utils.ConvertTagNameToParName(evetvalue.Name).Replace("/Val", string.Empty);

                foreach (var parm in this.Meter.ParmTreeManager.EventMessages)
                {
                    if (parm.XPath == param)
                        this.EventMessages.Add(parm);
                }
            }


        }

        /// <summary>
        /// Walks up from the clicked button to its DataGrid row, then toggles the third TextBlock
        /// found inside that row between collapsed and visible. A row with fewer than three
        /// TextBlocks throws; the exception is only logged.
        /// </summary>
        private void BtnPathStatusClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DependencyObject[] txb = PrireRia.Utils.Utils.FindVisualChildren<TextBlock>(PrireRia.Utils.Utils.FindVisualParent<DataGridRow>(sender as Button), false);
                ((TextBlock)txb[2]).Visibility = ((TextBlock)txb[2]).Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;

            }
            catch (Exception ee) { PrireRia.Utils.Utils.WriteException(ee, ""); }
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ee) { PrireRia.Utils.Utils.WriteException(ee, ""); }
        }
    }
}
