/*
 * Dialog that collects a new reference case for one meter. The caller reads CaseName, Notes and
 * CalType after DialogResult is true. Those properties stay null until OK passes both checks, and
 * a failed check only shows a message and keeps the dialog open. MeterName is set at construction
 * and scopes the duplicate check.
 */
namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors
{
    using System;
    using System.Linq;
    using System.Windows;
    using HealthCareDataModel;

    /// <summary>
    /// Asks for the name, calibration type and notes of a new reference case of a meter. The types
    /// offered are the calibration types of the database (ReferenceCalibrationType); a name that the
    /// meter already uses is refused.
    /// </summary>
    public partial class AddReferenceCase : Window
    {
        private readonly MeasConEntities2 mMce;

        public AddReferenceCase(string meterName, MeasConEntities2 mce)
        {
            InitializeComponent();
            mMce = mce;
            MeterName = meterName;
            txtMeterName.Text = meterName;

            if (mMce != null)
            {
                foreach (string caseType in mMce.ReferenceCalibrationTypes.Select(t => t.Name))
                {
                    cmbCalType.Items.Add(caseType);
                }
            }
            if (cmbCalType.Items.Count > 0)
            {
                cmbCalType.SelectedIndex = 0;
            }
            // The proposed name is the meter name, an underscore, then the local date as eight
            // digits, another underscore and the time as four digits.
            txtCaseName.Text = meterName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmm");
        }

        public string CaseName { get; private set; }

        public string MeterName { get; private set; }

        public string Notes { get; private set; }

        public string CalType { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string name = txtCaseName.Text.Trim();
            // Trim runs first, so a name of only spaces counts as empty.
            if (name.Length == 0)
            {
                txtError.Text = "Enter a name for the reference case.";
                return;
            }
            // With no context passed, the duplicate check is skipped. Otherwise the trimmed name
            // is compared with the names of this meter's cases only.
            if (mMce != null && mMce.ReferenceCases.Any(rc => rc.Meter == MeterName && rc.Name == name))
            {
                txtError.Text = "The meter already has a reference case of that name.";
                return;
            }
            CaseName = name;
            Notes = txtNotes.Text;
            // Null when the list is empty, since no item is selected then.
            CalType = cmbCalType.SelectedItem as string;
            DialogResult = true;
        }
    }
}
