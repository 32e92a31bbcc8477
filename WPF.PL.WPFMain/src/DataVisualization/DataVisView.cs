/*
 * Wraps a health care test run for data visualization views. DataVisHCResultsConfigParamView
 * copies the name, unit and value of one configuration value. DataVisHealthCareReportView stores
 * the run, limits, sample data and configuration values, then fills Items in a fixed order: the
 * string "Report", a titled list of results sorted into a preset test order, and a titled list of
 * the configuration values. Engineer, MeterType, RunDate and Results read straight through to
 * TestRun, and the constructor dereferences testRun at once, so a null run throws there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
	public class DataVisHCResultsConfigParamView
	{
		public DataVisHCResultsConfigParamView(HealthCareDataModel.TestConfigurationValue tcv)
		{
			Name = tcv.Name;
			Unit = tcv.Unit;
			Value = tcv.Value;
		}

		#region Public Properties

		public HealthCareDataModel.TestConfigurationValue ConfigurationParameter { get; set; }

		public string Name { get; set; }
		public string Unit { get; set; }
		public string Value { get; set; }

		#endregion
	}

	#region DataVisHealthCareReportView

	public class DataVisHealthCareReportView
	{
		private List<HealthCareDataModel.TestParameter> mTestParameters;
        private List<HealthCareDataModel.TestResultsChart> mTestResultsCharts;

		public DataVisHealthCareReportView(HealthCareDataModel.TestRun testRun, List<HealthCareDataModel.TestLimit> limits, List<HealthCareDataModel.TestParameter> sampleData, List<HealthCareDataModel.TestConfigurationValue> configurationValues)
		{
			MeterName = testRun.MeterName;
			TestRun = testRun;
			Limits = limits;
			SampleData = sampleData;
			ConfigurationValues = configurationValues;

			Items = new List<object>();

			Items.Add("Report");

			PrireRia.LanguageManagerEx languageManager = Application.Current.FindResource("LangNew") as PrireRia.LanguageManagerEx;

			// Sets the display order of known tests; each name also forms its translation key by
			// appending "2", so "SNR_Test" looks up "SNR_Test2".
			List<string> testOrder = new List<string>();
			testOrder.Add("Performance_Test");
			testOrder.Add("VOSRatio_Test");
			testOrder.Add("VOS_Test");
			testOrder.Add("VelocityPathRatio_Test");
			testOrder.Add("ProfileFactor_Test");
			testOrder.Add("SwirlAngle_Test");
			testOrder.Add("Asymmetry_Test");
			testOrder.Add("AGCLevel_AxialComparison_Test");
			testOrder.Add("AGCLevel_DirectComparison_Test");
			testOrder.Add("AGCLevel_SwirlComparison_Test");
			testOrder.Add("AGCElevated_Level_Test");
			testOrder.Add("SNR_Test");
			testOrder.Add("AGCRatioAvsB_Test");
			testOrder.Add("PeakSkipTransitTime_Test");
			testOrder.Add("Turbulence_Test");

			// Results copies TestRun.TestResults into a new list, and only results whose
			// ResultSequence is -1 are kept, so any other result never reaches the report.
			System.Collections.ObjectModel.ObservableCollection<HealthCareDataModel.TestResult> remainingResults = new System.Collections.ObjectModel.ObservableCollection<HealthCareDataModel.TestResult>(Results.FindAll(r => r.ResultSequence == -1));
			System.Collections.ObjectModel.ObservableCollection<HealthCareDataModel.TestResult> orderedResults = new System.Collections.ObjectModel.ObservableCollection<HealthCareDataModel.TestResult>();

			for (int i = 0; i < testOrder.Count; i++)
			{
				// For each test name in turn, the first remaining result with that name moves to
				// orderedResults and gets its translated RealName.
				foreach (HealthCareDataModel.TestResult result in remainingResults)
				{
					if (result.TestName == testOrder[i])
					{
						orderedResults.Add(result);
						result.RealName = ((Midafen.Languages.LanguageManager)languageManager).GetText(testOrder[i] + "2", new object[0]);
						// The break right after Remove is required: changing remainingResults
						// while the foreach still enumerates it would make the loop throw. It also
						// means only the first result per name is moved; duplicates stay behind.
						remainingResults.Remove(result);
						break;
					}
				}
			}

			// Unmatched results and duplicates are appended after the ordered ones in their
			// original order, without RealName set. Example: remaining [SNR_Test, Foo, VOS_Test]
			// becomes [VOS_Test, SNR_Test, Foo].
			foreach (HealthCareDataModel.TestResult result in remainingResults)
			{
				orderedResults.Add(result);
			}

			Items.Add(new DataVisItemList<HealthCareDataModel.TestResult>(this, orderedResults, "Results"));
			// The configuration list is copied into a new collection, so later changes to that
			// collection do not alter ConfigurationValues.
			Items.Add(new DataVisItemList<HealthCareDataModel.TestConfigurationValue>(this, new System.Collections.ObjectModel.ObservableCollection<HealthCareDataModel.TestConfigurationValue>(ConfigurationValues), "Configuration"));
		}

		#region Public Properties

		public List<HealthCareDataModel.TestConfigurationValue> ConfigurationValues { get; private set; }

		public string DataFilePath { get; private set; }

		public string Engineer
		{
			get
			{
				return TestRun.EngineerName;
			}
		}

		/// <summary>
		/// Builds a new list on every read, so adding to or removing from the returned list does
		/// not change TestRun.TestResults.
		/// </summary>
		public List<HealthCareDataModel.TestResult> Results
		{
			get
			{
				return TestRun.TestResults.ToList();
			}
		}

		public string FirmwareVersion { get; private set; }

		public List<object> Items { get; set; }

		public List<HealthCareDataModel.TestLimit> Limits { get; private set; }

		public string MeterName { get; private set; }

		public string MeterType
		{
			get
			{
				return TestRun.InstrumentType;
			}
		}

		public string Name { get; private set; }

		public string Outcome { get; private set; }

		public EvdeNia.ProcessConditions ProcessConditions { get; set; }

		public string ReportFilePath { get; private set; }

		public string ReportFolderPath { get; private set; }

		public DateTime RunDate
		{
			get
			{
				return TestRun.RunDate;
			}
		}

		/// <summary>
		/// Backed by mTestParameters and set from the constructor's sampleData argument.
		/// </summary>
		public List<HealthCareDataModel.TestParameter> SampleData
		{
			get { return mTestParameters; }
			set { mTestParameters = value; }
		}

		public string SiteFileName { get; private set; }

		public List<HealthCareDataModel.TestResultsChart> TestResultsCharts
        {
            get { return mTestResultsCharts; }
            set { mTestResultsCharts = value; }
        }

		public HealthCareDataModel.TestRun TestRun { get; private set; }
		#endregion
	}

	#endregion

}
