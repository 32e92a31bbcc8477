/*
 * Loads every activity row from the given entity context into an observable collection that the
 * list view binds to through this window as its data context. The export button writes each entry
 * as a comma-joined line of user, data, meter and date, then one closing line carrying the
 * executing assembly's version. Any exception during export goes to the shared exception writer
 * instead of propagating.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPF.PL.WPFMain.Styles;
using WPF.PL.WPFMain.Windows;
using HealthCareDataModel;
using PrireRia.Utils;
using System.IO;
using Microsoft.Win32;

namespace WPF.PL.WPFMain.Windows
{
    /// <summary>
    /// Interaction logic for frmActivity.xaml
    /// </summary>
    public partial class frmActivity : SonicWindow, INotifyPropertyChanged
    {
        public ObservableCollection<Activity> ActivityEntrys
        {
            get;
            set;
        }

        public frmActivity(MeasConEntities2 MCE)
        {
            InitializeComponent();
            // ToList runs the query once, so the window shows a snapshot of the rows at
            // construction.
            ActivityEntrys = new ObservableCollection<Activity>(MCE.Activities.ToList());
            this.activityview.DataContext = this;
        }

        //This is the override of the INotifyPropertyChanged interface
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private static String CsvField(object value)
        {
            String s = value == null ? String.Empty : value.ToString();
            if (s.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
            {
                s = "\"" + s.Replace("\"", "\"\"") + "\"";
            }
            return s;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog()
                {
                    FileName = String.Empty,
                    DefaultExt = ".csv",
                    Filter = "CSV Files (.csv)|*.csv",
                };
                // ShowDialog returns a nullable bool that is true only on confirmation; cancelling
                // yields false and nothing is written.
                if (dlg.ShowDialog().Value)
                {
                    // CreateText overwrites an existing file; disposing the writer flushes and
                    // closes it.
                    using (StreamWriter sw = File.CreateText(dlg.FileName))
                    {
                        for (int i = 0; i < ActivityEntrys.Count; i++)
                        {
                            String csv = String.Empty;
                            csv = CsvField(ActivityEntrys[i].User) + "," + CsvField(ActivityEntrys[i].Data) + "," + CsvField(ActivityEntrys[i].Meter) + "," + CsvField(ActivityEntrys[i].Date);
                            sw.WriteLine(csv);
                        }
                        sw.WriteLine(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + ",,,");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
    }
}
