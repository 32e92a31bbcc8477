/*
 * Progress window for signal acquisition: it shows a status text and reports the Cancel button to
 * subscribers through the Canceled event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WPF.PL.WPFMain.Styles;
using WPF.PL.WPFMain.CustomControls;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using System.Windows.Threading;

namespace WPF.PL.WPFMain.Windows.Main.Graphing
{
    /// <summary>
    /// Interaction logic for frmSignalAcqProgress.xaml
    /// </summary>
    public partial class frmSignalAcqProgress : SonicWindow
    {
        public frmSignalAcqProgress()
        {
            InitializeComponent();

            // The localized title is set only when the LangNew resource is found.
            LanguageManagerEx mgr = this.FindResource("LangNew") as LanguageManagerEx;
            if (mgr != null)
            {
                SetWindowTitle(mgr.GetText("SigAcqProgress"));
                this.WindowTitle = mgr.GetText("SigAcqProgress");
                this.Title = mgr.GetText("SigAcqProgress");
            }
        }

        public string Status
        {
            get { return (string)lblStatus.Content; }
            // The setter goes through Dispatcher.Invoke so worker threads can update the label;
            // the getter reads the label directly and so must be called on the UI thread.
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblStatus.Content = value;
                }));
            }
        }

        public delegate void CanceledHandler(object sender);
        public event CanceledHandler Canceled;

        /// <summary>
        /// Only raises Canceled and does not close the window; exceptions from handlers are logged.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.Canceled != null)
                {
                    this.Canceled(this);
                }

            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex);
            }
        }
    }
}
