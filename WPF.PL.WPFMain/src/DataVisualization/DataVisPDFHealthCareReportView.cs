/*
 * Holds a PDF report file for display with its name, plus log and config files attached only when
 * the given paths exist at construction; otherwise those properties stay null, and Items is not
 * set here.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
	public class DataVisPDFHealthCareReportView
	{
		public List<object> Items { get; set; }
		public string Name { get; set; }
		public FileInfo PDFFile { get; set; }
		public FileInfo LogFile { get; set; }
		public FileInfo ConfigFile { get; set; }

		public DataVisPDFHealthCareReportView(FileInfo file, string logfilepath, string configfilepath)
		{
			this.Name = file.Name;
			this.PDFFile = file;
			if (File.Exists(logfilepath))
			{
				this.LogFile = new FileInfo(logfilepath);
			}

			if (File.Exists(configfilepath))
			{
				this.ConfigFile = new FileInfo(configfilepath);
			}
		}
	}
}
