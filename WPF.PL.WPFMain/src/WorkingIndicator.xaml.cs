/*
 * Shows a status window while work runs. When it loads, it hides the template's caption buttons
 * and resize grip, then shows or hides the progress bar and the spinning animation according to
 * two flags. Callers set the status text, toggle a cancel button, and subscribe to Canceled, which
 * is raised when that button is clicked. Set the flags before the window loads, since the Loaded
 * handler is the only code that reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ISSLib.Delegates;
using WPF.PL;
using WPF.PL.WPFMain;
using WPF.PL.WPFMain.Windows;
using WPF.PL.WPFMain.Windows.Main;

namespace WPF.PL.WPFMain.Windows.Main {
    /// <summary>
    /// Interaction logic for WorkingIndicator.xaml
    /// </summary>
    public partial class WorkingIndicator : WPF.PL.WPFMain.Styles.SonicWindow {
        /// <summary>
        /// Raised when the user presses the cancel button
        /// </summary>
        public event ISSLib.Delegates.DataEventHandler Canceled;

        /// <summary>
        /// Read only in the Loaded handler, so changing it after load does not alter visibility.
        /// </summary>
        public bool ShowProgressBar { get; set; }
        public bool ShowCircleIndicator { get; set; }

        public WorkingIndicator()
        {
            InitializeComponent();

            ShowProgressBar = false;
            ShowCircleIndicator = true;

            // The bar runs from 0 to 100, so callers can set Value as a percentage.
            ProgressBarStatus.Minimum = 0;
            ProgressBarStatus.Maximum = 100;
            ProgressBarStatus.Value = 0;
            this.Loaded += WorkingIndicator_Loaded;
        }

        /// <summary>
        /// Each template part is looked up by name and skipped when absent, so a template lacking a
        /// part still loads.
        /// </summary>
        public void WorkingIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            try {
                var btnStackPanel = GetTemplateChild("PART_btnStackPanel") as StackPanel;
                if(btnStackPanel != null) {
                    btnStackPanel.Visibility = Visibility.Collapsed;
                }

                var btnClose = GetTemplateChild("PART_btnClose") as Button;
                if(btnClose != null) {
                    btnClose.Visibility = Visibility.Collapsed;
                }

                var btnMaximize = GetTemplateChild("PART_btnMaximize") as Button;
                if(btnMaximize != null) {
                    btnMaximize.Visibility = Visibility.Collapsed;
                }

                var btnMinimize = GetTemplateChild("PART_btnMinimize") as Button;
                if(btnMinimize != null) {
                    btnMinimize.Visibility = Visibility.Collapsed;
                }

                var resizeGrip = GetTemplateChild("PART_WindowResizeGrip") as System.Windows.Controls.Primitives.ResizeGrip;
                if(resizeGrip != null) {
                    resizeGrip.Visibility = Visibility.Collapsed;
                }

                if(ShowProgressBar) {
                    ProgressBarStatus.Visibility = Visibility.Visible;
                } else {
                    ProgressBarStatus.Visibility = Visibility.Collapsed;
                }

                if(ShowCircleIndicator) {
                    anmAnimation.Visibility = Visibility.Visible;
                    // The animation is started only when the indicator is shown, so a hidden
                    // indicator never runs it.
                    anmAnimation.StartAnimation();
                } else {
                    anmAnimation.Visibility = Visibility.Collapsed;
                }
            } catch(Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

        public void SetStatusText(string text)
        {
            StatusText.Content = text;
        }

        /// <summary>
        /// Grows the window by 65 when revealing the button and shrinks it by 65 when hiding it.
        /// The visibility check stops repeated calls with the same value from resizing more than
        /// once. For example, calling true twice adds 65 only once.
        /// </summary>
        public void ShowCancel(bool bShow)
        {
            if(bShow && btnCancel.Visibility != Visibility.Visible) {
                this.Height += 65;
                btnCancel.Visibility = Visibility.Visible;
            } else {
                if(!bShow && btnCancel.Visibility == Visibility.Visible) {
                    btnCancel.Visibility = Visibility.Collapsed;
                    this.Height -= 65;
                }
            }
        }

        /// <summary>
        /// Raises Canceled with this window as sender and null data; doing nothing else, it leaves
        /// closing the window to subscribers.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try {
                if(Canceled != null) {
                    Canceled(this, null);
                }
            } catch(Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

    }
}
