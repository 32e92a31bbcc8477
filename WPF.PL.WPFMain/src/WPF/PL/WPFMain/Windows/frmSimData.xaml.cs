/*
 * Edits the data of a simulated meter: the files of its simulator folder (the folder named in
 * the meter's "SimDevice=" address, or the default NGQ simulator of the configuration folder),
 * shown one at a time as text. Save writes the shown file back; choosing another file or closing
 * drops unsaved changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Utils;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows
{
    public partial class frmSimData : SonicWindow
    {
        /// <summary>
        /// Marks the address of a simulated meter. The part after it, matched ignoring case, is the
        /// simulator folder, so "simdevice=C:\Sim\A" gives "C:\Sim\A".
        /// </summary>
        private const string SimDevicePrefix = "SimDevice=";
        private readonly string simulatorfolder;

        public frmSimData(Main.SonicMeter meter)
        {
            InitializeComponent();
            Meter = meter;
            WindowType = "CloseOnly";
            // A null meter or an empty address falls through to the default folder below.
            string address = meter == null ? null : meter.IPAddress;
            if (!string.IsNullOrEmpty(address) && address.StartsWith(SimDevicePrefix, StringComparison.OrdinalIgnoreCase))
            {
                simulatorfolder = address.Substring(SimDevicePrefix.Length);
            }
            else
            {
                simulatorfolder = Utils.GetDevicesMeterConfigurationFolder("") + @"\Simulator\NGQ";
            }
            WindowTitle = simulatorfolder;
            Title = simulatorfolder;
            if (Directory.Exists(simulatorfolder))
            {
                // Lists every file under the folder, subfolders included, as a path relative to
                // the folder with leading separators trimmed, sorted by that path. For example,
                // "C:\Sim\A\data\x.txt" becomes "data\x.txt".
                cmbFiles.ItemsSource = Directory.GetFiles(simulatorfolder, "*", SearchOption.AllDirectories)
                    .Select(f => f.Substring(simulatorfolder.Length).TrimStart('\\', '/')).OrderBy(f => f).ToList();
                // An empty folder, or one that does not exist, leaves the list unselected, so
                // SelectedPath stays null and Save writes nothing.
                if (cmbFiles.Items.Count > 0)
                {
                    cmbFiles.SelectedIndex = 0;
                }
            }
        }

        private string SelectedPath
        {
            // Joins the relative name back onto the folder to give the full path that reading and
            // saving use.
            get { return cmbFiles.SelectedItem == null ? null : Path.Combine(simulatorfolder, (string)cmbFiles.SelectedItem); }
        }

        private void cmbFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // No selection, or a file that has gone, clears the text. A read error is logged
                // and leaves the previous text shown.
                txtData.Text = SelectedPath != null && File.Exists(SelectedPath) ? File.ReadAllText(SelectedPath) : string.Empty;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes over the selected file. A failure is only logged, so the user gets no
                // message from here.
                if (SelectedPath != null)
                {
                    Utils.SetFileAttributesNormal(new FileInfo(SelectedPath));
                    File.WriteAllText(SelectedPath, txtData.Text);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
