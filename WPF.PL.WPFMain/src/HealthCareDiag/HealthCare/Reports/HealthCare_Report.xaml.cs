/*
 * Hosts a report viewer that renders a health-care test-run report for a meter, either only to
 * display it or also to save it to disk. BuildReport renders the report, writes it as a PDF
 * through ExportReport, and then raises ReportReady with the path of the file it wrote. When the
 * user exports from the viewer's toolbar, the viewer's own export is cancelled and a save dialog
 * supplies the target, which ExportReport then writes. The Meter property is set by each render
 * and later chooses the dialog's starting folder. On load, the viewer's report sandbox is given
 * this assembly as a full-trust module and unrestricted base permissions.
 */
using C1.WPF;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Microsoft.Reporting.WinForms;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Windows.Resources;
using PrireRia.Utils;
using PrireRia.Meters;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.Reports
{
	/// <summary>
	/// Interaction logic for HealthCare_Report.xaml
	/// </summary>
	public partial class HealthCare_Report : UserControl
	{
		/// <summary>
		/// Routed command whose can-execute handler below always enables it.
		/// </summary>
		public static RoutedUICommand CmdSaveReport = new RoutedUICommand("Save Health Care Results Report", "CmdSaveReport", typeof(HealthCare_Results));
		public HealthCare_Report()
		{
			InitializeComponent();
		}

        public delegate void ReportReadyHandler(object sender, string reportPath);
        
        public event ReportReadyHandler ReportReady;

		public string ReportPath { get; set; }
        public SonicMeter Meter { get; set; }
        /// <summary>
        /// Rendering must come before exporting, because ExportReport renders whatever the viewer's
        /// LocalReport currently holds; ReportPath is only set by ExportReport, so ReportReady must
        /// be raised after it.
        /// </summary>
        public void BuildReport(long testRunID, string reportFolder, string reportName, DateTime executionTime, SonicMeter meter)
        {
            Meter = meter;
            mReportViewer.RenderHealthCareReport(testRunID, Meter);
            ExportReport(reportFolder, reportName + ".pdf", "PDF");
            RaiseReportReady();
        }

        
        public void ExportReport(string reportFolder, string reportName, string filetype)
        {
            Warning[] warnings;
            string[] streamids;
            string mimetype;
            string encoding;

            // The whole file comes back as one byte array; filetype is then overwritten by the out
            // argument and is not used again.
            byte[] bytes = mReportViewer.LocalReport.Render(filetype, null, out mimetype, out encoding, out filetype, out streamids, out warnings);

            FileStream fs = null;

            
            try
            {
                Utils.EnsureLastChar(ref reportFolder, '\\');
                // The name is appended as given, so callers must include the extension themselves.
                ReportPath = reportFolder + reportName;
                // FileMode.Create replaces any existing file with the same path.
                fs = new FileStream(ReportPath, FileMode.Create);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        public void ShowReport(long testRunID, SonicMeter meter)
        {
            Meter = meter;
            mReportViewer.RenderHealthCareReport(testRunID, Meter);
        }

        /// <summary>
        /// The command is always allowed; the catch only logs.
        /// </summary>
        public void CmdSaveReport_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        
        private void RaiseReportReady()
        {
            // With no subscribers the event is skipped rather than invoked on null.
            if (ReportReady != null)
            {
                ReportReady(this, ReportPath);
            }
        }


        private void mReportViewer_ReportExport(object sender, ReportExportEventArgs e)
        {
            // Cancelling the built-in export lets the dialog and ExportReport below write the file
            // instead.
            e.Cancel = true;

            string ext = string.Empty;
            string filter = string.Empty;

            // Names are compared in upper case; any other extension leaves ext and filter empty,
            // so the dialog gets no filter and no default extension.
            if (e.Extension.Name.ToUpper() == "EXCEL")
            {
                ext = ".xls";
                filter = "Excel Files (*.xls)|*.xls";
            }
            if (e.Extension.Name.ToUpper() == "PDF")
            {
                ext = ".pdf";
                filter = "PDF Files (*.pdf)|*.pdf";
            }
            if (e.Extension.Name.ToUpper() == "WORD")
            {
                ext = ".doc";
                filter = "Word Files (*.doc)|*.doc";
            }
            
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // The suggested name is "HCR_" followed by the converted current time and the chosen
            // extension.
            saveFileDialog.FileName = string.Format("HCR_{0}{1}", Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)), ext);
            saveFileDialog.InitialDirectory = Utils.GetReportFolderPath(Meter);
            saveFileDialog.Filter = filter;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(saveFileDialog.FileName);
                // FileInfo splits the chosen path so ExportReport can rejoin folder and name; the
                // extension's own name is passed as the render format.
                ExportReport(fileInfo.DirectoryName, fileInfo.Name, e.Extension.Name);
            }
        }

        private void Host_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The strong name is built from this assembly's public key, name and version, so it
            // matches the running assembly.
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();

            StrongName fullTrustAssembly =
                new StrongName(
                    new StrongNamePublicKeyBlob(
                        assemblyName.GetPublicKey()),
                        assemblyName.Name,
                        assemblyName.Version);
            mReportViewer.LocalReport.AddFullTrustModuleInSandboxAppDomain(fullTrustAssembly);

            // grant full trust for all parts of the sandbox and appdomain
            PermissionSet permissions = new PermissionSet(PermissionState.Unrestricted);
            mReportViewer.LocalReport.SetBasePermissionsForSandboxAppDomain(permissions);            
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }        
    }
}
