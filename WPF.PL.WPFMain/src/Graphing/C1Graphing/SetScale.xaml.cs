/*
 * A dialog that holds an axis minimum, maximum and auto-scale flag as properties. Its own markup
 * binds to these properties, because the window is its own data context. Each setter raises
 * PropertyChanged so the bound controls stay in step. Both closing paths set DialogResult before
 * Close, so a caller of ShowDialog gets true or false and can then read the properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Interaction logic for SetScale.xaml
    /// </summary>
    public partial class SetScale : WPF.PL.WPFMain.Styles.SonicWindow, INotifyPropertyChanged
    {
        private double _min;
        private double _max;
        private bool _autoScale;

        // Create the OK command.
        public static RoutedUICommand cmdOK = new RoutedUICommand("OK", "cmdOK", typeof(SetScale));

        public event PropertyChangedEventHandler PropertyChanged;

        public double Min
        {
            get { return _min; }
            set 
            { 
                _min = value; 
                RaisePropertyChanged("Min");
            }
        }

        public double Max
        {
            get { return _max; }
            set 
            { 
                _max = value;
                RaisePropertyChanged("Max");
            }
        }

        public bool AutoScale
        {
            get { return _autoScale; }
            set 
            { 
                _autoScale = value;
                RaisePropertyChanged("AutoScale");
            }
        }

        public SetScale()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this window's own properties.
            DataContext = this;
        }

        private void RaisePropertyChanged(string property)
        {
            // The event is null when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        // Event Handle routines

        // Close
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The text boxes update Min and Max while the user types, so those properties may
            // already hold edited values even after Cancel.
            DialogResult = false;
            this.Close();
        }

        // Determine whether or not we can execute the 'OK' command.
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            double val;
            // A failed parse leaves the bound property at its last valid value, so the raw text is
            // checked as well. With Min 0 and Max 10, typing "1x" as the maximum keeps Max at 10,
            // which still passes the comparison, but TryParse fails and OK stays disabled.
            e.CanExecute = (Min < Max) && 
                double.TryParse(txtMax.Text, out val) &&
                double.TryParse(txtMin.Text, out val); 
        }

        // Respond to the 'OK' command.
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
    }
}
