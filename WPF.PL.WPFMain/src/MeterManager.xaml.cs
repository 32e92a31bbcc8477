/*
 * The main window's meter area: the program's menu and a tile (MeterView) for every meter of the
 * meter list, which it reads from the database at start (InitMeters). Selecting a tile selects
 * the meter (SelectedMeter), which connects it to the local ISS engine. From here the meters are
 * added, edited and searched (FrmNewMeter, frmSearchMeter), a recorded .dat log is replayed as a
 * meter (frmLogControl), the user logs in, and the selected meter's screens open: configuration,
 * preferences, health care, archives, signals and the customer-service package. The window-wide
 * jobs (activity, logs, exports, about ...) are FrmMain's commands, bound to the menu.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.C1Chart3D;
using Microsoft.Win32;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using SonicExplorerUtils.TagMap;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.CustomControls.WorkInProgress;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare;

namespace WPF.PL.WPFMain.Windows.Main
{
    public partial class MeterManager : UserControl, INotifyPropertyChanged
    {
        private LanguageManagerEx mLanguage;
        private SonicMeter selectedmeter;

        public MeterManager()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// The meters of the database's meter table whose configuration folder exists.
        /// </summary>
        public MeterList<SonicMeter> Meters { get; private set; }

        /// <summary>
        /// One tile per meter, in the order of Meters.
        /// </summary>
        public ObservableCollection<MeterView> MeterViews { get; } = new ObservableCollection<MeterView>();

        /// <summary>
        /// The meter the window's commands act on. Selecting a meter asks it to connect; the tile
        /// of the one selected before goes back to its small form.
        /// </summary>
        public SonicMeter SelectedMeter
        {
            get { return selectedmeter; }
            set
            {
                if (selectedmeter == value)
                {
                    return;
                }
                MeterView oldview = FindView(selectedmeter);
                selectedmeter = value;
                if (oldview != null)
                {
                    oldview.MeterUnSelected();
                }
                MeterView newview = FindView(selectedmeter);
                if (newview != null)
                {
                    newview.MeterSelected();
                }
                if (lstMeters.SelectedItem != newview)
                {
                    lstMeters.SelectedItem = newview;
                }
                NotifyPropertyChanged("SelectedMeter");
            }
        }

        private FrmMain MainForm
        {
            get { return (Window.GetWindow(this) ?? Application.Current.MainWindow) as FrmMain; }
        }

        private string EngineAddress
        {
            get { return MainForm.ISSEngineIPAddress; }
        }

        #region Meters

        /// <summary>
        /// Reads the meter list from the database and makes a tile for each meter.
        /// </summary>
        public void InitMeters()
        {
            mLanguage = FindResource("LangNew") as LanguageManagerEx;
            FrmMain main = MainForm;
            Meters = new MeterList<SonicMeter>(main.MCE, EngineAddress, mLanguage, Dispatcher);
            Meters.Error += (sender, data) => Utils.WriteException(data as Exception, "");
            MeterViews.Clear();
            foreach (SonicMeter meter in Meters)
            {
                AddView(meter);
            }
            NotifyPropertyChanged("Meters");
        }

        /// <summary>
        /// Stops what the meters run in the background before the program ends.
        /// </summary>
        public void Shutdown()
        {
            if (Meters == null)
            {
                return;
            }
            foreach (SonicMeter meter in Meters)
            {
                try
                {
                    meter.StopBackgroundSignalsTimer();
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
            }
        }

        private MeterView FindView(SonicMeter meter)
        {
            return meter == null ? null : MeterViews.FirstOrDefault(v => v.Meter == meter);
        }

        private void AddView(SonicMeter meter)
        {
            MeterView view = new MeterView(meter)
            {
                MeterManagerDispatcher = Dispatcher,
                ConnectingLoadingAnimation = new LoadingAnimation()
            };
            view.WorkingAnimation = view.ConnectingLoadingAnimation;
            MeterViews.Add(view);
        }

        private SonicMeter CreateMeter()
        {
            return new SonicMeter
            {
                languageManager = mLanguage,
                MeterManagerDispatcher = Dispatcher,
                IPAddress = string.Empty
            };
        }

        /// <summary>
        /// Adds a meter made in FrmNewMeter or for a replayed log: its configuration folder,
        /// its connection set-up, its row in the meter table and its tile. Like the meters read
        /// at start, it connects when it is selected, once its tile follows its events.
        /// </summary>
        private void AddMeter(SonicMeter meter, WPF.PL.WPFMain.Windows.Main.DataLogging.WPFLogFileClient logclient)
        {
            FrmMain main = MainForm;
            Directory.CreateDirectory(Utils.GetDevicesMeterConfigurationFolder(meter.Name));
            meter.InitMeter(EngineAddress, logclient, false);
            meter.Units = main.Unit;
            Meters.Add(meter);
            Meters.ListofMeters[meter.Name] = meter;
            Meters.Save();
            AddView(meter);
            DataBaseUtils.WriteToActivity(main.MCE, "", "Added meter", meter.Name);
            SelectedMeter = meter;
        }

        private void lstMeters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MeterView view = lstMeters.SelectedItem as MeterView;
            if (view != null)
            {
                SelectedMeter = view.Meter;
            }
        }

        private void AddMeter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowNewMeter(CreateMeter());
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void ShowNewMeter(SonicMeter meter)
        {
            FrmNewMeter frmnewmeter = new FrmNewMeter(meter, false, Meters) { Owner = Window.GetWindow(this) };
            if (frmnewmeter.ShowDialog() == true && frmnewmeter.Meter != null)
            {
                meter.SimulationMode = meter.IPAddress.ToUpper().Contains("SIMDEVICE");
                AddMeter(meter, null);
            }
        }

        private void EditMeter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedMeter == null)
                {
                    return;
                }
                FrmNewMeter frmnewmeter = new FrmNewMeter(SelectedMeter, true, Meters) { Owner = Window.GetWindow(this) };
                if (frmnewmeter.ShowDialog() == true)
                {
                    SelectedMeter.SimulationMode = SelectedMeter.IPAddress.ToUpper().Contains("SIMDEVICE");
                    Meters.Save();
                    DataBaseUtils.WriteToActivity(MainForm.MCE, "", "Edited meter", SelectedMeter.Name);
                    if (SelectedMeter.Client != null && !(SelectedMeter.Client is WPFLogFileClient) && SelectedMeter.Client.DeviceAddress != SelectedMeter.IPAddress)
                    {
                        // The client takes the new address (a replayed log keeps its file); once the engine is reached the meter reconnects to it at once.
                        SelectedMeter.Client.DeviceAddress = SelectedMeter.IPAddress;
                        SelectedMeter.Client.SimulationMode = SelectedMeter.SimulationMode;
                        if (SelectedMeter.Client.IsConnectedToISS)
                        {
                            SelectedMeter.Client.Disconnect();
                            SelectedMeter.ConnectToMeter();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Selects the meter with the address typed; an address no meter has opens a new meter
        /// with that address.
        /// </summary>
        private void SearchMeter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                frmSearchMeter frmsearch = new frmSearchMeter { Owner = Window.GetWindow(this) };
                if (frmsearch.ShowDialog() == true && !string.IsNullOrEmpty(frmsearch.IpAdress))
                {
                    string address = frmsearch.IpAdress.Trim();
                    SonicMeter found = Meters.FirstOrDefault(m => string.Equals(m.IPAddress, address, StringComparison.OrdinalIgnoreCase));
                    if (found != null)
                    {
                        SelectedMeter = found;
                    }
                    else
                    {
                        SonicMeter meter = CreateMeter();
                        meter.IPAddress = address;
                        ShowNewMeter(meter);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Replays a recorded .dat log as a meter: the meter's address is the log file, its client
        /// plays the log's rows back, and frmLogControl moves and speeds the playback.
        /// </summary>
        private void ReplayLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = "Data log (*.dat)|*.dat", CheckFileExists = true };
                if (dialog.ShowDialog() != true)
                {
                    return;
                }
                string name = Path.GetFileNameWithoutExtension(dialog.FileName);
                string unique = name;
                for (int i = 2; Meters.Any(m => m.Name == unique); i++)
                {
                    unique = name + "_" + i;
                }
                SonicMeter meter = CreateMeter();
                meter.Name = unique;
                meter.IPAddress = dialog.FileName;
                meter.SimulationMode = true;
                WPFLogFileClient logclient = new WPFLogFileClient(unique, dialog.FileName, new TagNameMap(true), mLanguage);
                AddMeter(meter, logclient);

                DataLoggingSession dls = new DataLoggingSession();
                dls.InitFromExistingFile(dialog.FileName, meter, false);
                frmLogControl logcontrol = new frmLogControl(mLanguage, meter, dls) { Owner = Window.GetWindow(this) };
                logcontrol.Show();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        #endregion

        #region The selected meter's screens

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedMeter != null)
                {
                    MainForm.CmdLogin_OnExecuted(sender, null);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void ShowHealthCare(SonicMeter meter, int ionumber)
        {
            tabHealthCare healthcare = new tabHealthCare();
            healthcare.Init(meter, ionumber);
            healthcare.Show();
        }

        private void HealthCare_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedMeter != null && SelectedMeter.IsConnectedToMeter)
                {
                    ShowHealthCare(SelectedMeter, 1);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void SubMeterHealthCare_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SubMeterView view = ((FrameworkElement)sender).Tag as SubMeterView;
                if (view != null && view.Meter.IsConnectedToMeter)
                {
                    ShowHealthCare(view.Meter, view.SubMeter.ionumber);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void Archives_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedMeter != null)
                {
                    frmArchives archives = new frmArchives(SelectedMeter);
                    archives.Show();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void Signals_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedMeter != null && SelectedMeter.IsConnectedToMeter)
                {
                    SelectedMeter.MPCFileManager.RequestSignals(false, 1, Window.GetWindow(this), false, false);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void CSPackage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedMeter != null && SelectedMeter.IsConnectedToMeter)
                {
                    SelectedMeter.CSPackageManager.BuildPackage(Window.GetWindow(this));
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void Chart3D_Loaded(object sender, RoutedEventArgs e)
        {
            C1Chart3D chart = sender as C1Chart3D;
            SubMeterView view = chart == null ? null : chart.DataContext as SubMeterView;
            if (view != null && view.ProfileChart == null)
            {
                view.InitProfileChart(chart);
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
