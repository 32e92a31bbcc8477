/*
 * Dialog that creates or edits a meter. The caller passes the meter object, an edit flag and the
 * existing meter list, and the form binds to that meter. On confirm it checks that the name is
 * non-empty, has no invalid file-name characters and is unique unless editing. It then requires
 * the address to match an IPv4 or IPv6 pattern, or the simulator box to be checked. Results are
 * written back into the same meter, and the dialog closes with DialogResult true. Cancel sets
 * Meter to null and DialogResult to false, so callers must check the result before using Meter.
 * The simulator checkbox disables the address box, and a routed command, enabled only while it is
 * checked, opens the simulator data editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WPF.PL.WPFMain.Styles;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using Midafen.Languages;
using WPF.PL.WPFMain.CustomControls;

namespace WPF.PL.WPFMain.Windows
{
  /// <summary>
  /// Interaction logic for NewMeter.xaml
  /// </summary>
  public partial class FrmNewMeter : SonicWindow
  {
    /// <summary>
    /// When true, the name box is disabled and the uniqueness check in BtnCreate_Click is skipped.
    /// </summary>
    public bool Edit { get; set; }

    private LanguageManagerEx mLanguage;

    /// <summary>
    /// Static routed command whose enabled state comes from CmdSimData_OnCanExecute, which ties it
    /// to the simulator checkbox.
    /// </summary>
    public static readonly RoutedUICommand cmdSimData = 
      new RoutedUICommand("Sim Data", "cmdSimData", typeof(FrmNewMeter));

    public RoutedUICommand CommandSimData
    {
      get { return cmdSimData; }
    }

    public MeterList<Main.SonicMeter> Meters { get; set; }

    public Main.SonicMeter Meter { get; set; }

    /// <summary>
    /// In edit mode, a meter whose address contains SIMDEVICE in any case is shown with the
    /// simulator box checked and an empty, disabled address box.
    /// </summary>
    public FrmNewMeter(Main.SonicMeter meter, bool edit, MeterList<Main.SonicMeter> meters)
    {
      InitializeComponent();

      mLanguage = FindResource("LangNew") as LanguageManagerEx;

      Meters = meters;
      Meter = meter;
      DataContext = Meter;
      InitMeterTypeComboBox();
      WindowType = "CloseOnly";
      btnSimData.Visibility = Visibility.Hidden;
      Edit = edit;

      if (!edit)
      {
        txtMeterName.Focus();
        btnSimData.Visibility = Visibility.Hidden;
        if (mLanguage != null) WindowTitle = mLanguage.GetText("CreateMeter");
      }
      else
      {
        txtMeterName.IsEnabled = false;
        txtIPAddress.Focus();
        if (mLanguage != null) btnCreate.Content = mLanguage.GetText("ButtonOK");
        if (mLanguage != null) WindowTitle = mLanguage.GetText("EditMeter");

        // Case-insensitive match. The "SimDevice=..." address written by BtnCreate_Click
        // uppercases to contain SIMDEVICE.
        if (Meter.IPAddress.ToUpper().Contains("SIMDEVICE"))
        {
          txtIPAddress.Text = string.Empty;
          chkSimulator.IsChecked = true;
          txtIPAddress.IsEnabled = false;
        }
        else
          btnSimData.Visibility = Visibility.Hidden;
      }
    }

    private void InitMeterTypeComboBox()
    {
      List<object> meterTypeData = new List<object>();
      foreach (PathConfigurations meterType in MeterPathTypeConfigurations.GetAllConfigurations())
      {
        // Each item is a two-element object array holding the type value and its display name.
        meterTypeData.Add(new object[] { meterType.MeterType, meterType.MeterTypeName });
      }
      // set combo box items          
      cmbMeterType.ItemsSource = meterTypeData;
      // Selects the sixth entry in the order GetAllConfigurations returns them.
      cmbMeterType.SelectedIndex = 5;
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        DialogResult = false;
        // A null Meter together with DialogResult false tells the caller that nothing was created.
        Meter = null;
        Close();
      }
      catch (Exception ex)
      {
        Utils.WriteException(ex);
      }
    }

    /// <summary>
    /// Returns false if any listed meter's Name equals the trimmed name. The comparison is exact
    /// and case-sensitive, so "Meter1" and "meter1" count as different names.
    /// </summary>
    private bool CheckMeterName(string metername)
    {
      bool valid = true;
      foreach (Main.SonicMeter meter in Meters)
      {
        if (metername.Trim() == meter.Name)
          valid = false;
      }

      return valid;
    }

    /// <summary>
    /// Checks run in a fixed order, and each failing check shows a message and leaves the window
    /// open. Typed text replaces Meter.Name only when non-empty; otherwise the name already on the
    /// meter is validated.
    /// </summary>
    private void BtnCreate_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (!string.IsNullOrEmpty(txtMeterName.Text))
        {
          Meter.Name = txtMeterName.Text;
        }

        if (!string.IsNullOrEmpty(Meter.Name))
        {
          Meter.Name = Meter.Name.Trim();

          // The index locates the offending character for the message. For example, "A/B" gives
          // index 1 and shows "/".
          int index = Meter.Name.IndexOfAny(Path.GetInvalidFileNameChars());
          if (index == -1)
          {
            if ((Edit) || (CheckMeterName(Meter.Name.Trim())))
            {
              // An empty string replaces null because Regex.IsMatch throws on a null input.
              if (Meter.IPAddress == null)
                Meter.IPAddress = string.Empty;

              if (RegEx.ip4reg.IsMatch(Meter.IPAddress) || RegEx.ip6reg.IsMatch(Meter.IPAddress) ||
                  chkSimulator.IsChecked == true)
              {
                if (chkSimulator.IsChecked == true)
                {
                  // A checked simulator box overwrites any typed address with "SimDevice=" plus
                  // the configuration folder, "\Simulator\" and "NGQ".
                  Meter.IPAddress = @"SimDevice=" + Utils.GetDevicesMeterConfigurationFolder("") + @"\Simulator\" + "NGQ";
                }

                DialogResult = true;
                // MeterType is set to METER_NGQ on every successful confirm.
                Meter.MeterType = eMeterType.METER_NGQ;
                Close();
              }
              else
              {
                MidafenMessageBox.ShowDialog(mLanguage.FormatText("IPAddressNotValid", new object[] { Meter.IPAddress }),
                                            mLanguage.GetText("AddNewMeter"), MessageBoxButton.OK);
              }
            }
            else
            {
              MidafenMessageBox.ShowDialog(mLanguage.GetText("MeterNameIsAlreadyInUse"),
                                          mLanguage.GetText("AddNewMeter"),
                                          MessageBoxButton.OK);
            }
          }
          else
          {
            MidafenMessageBox.ShowDialog("Meter name may not contain the character: " + Meter.Name.Substring(index, 1),
                                        mLanguage.GetText("AddNewMeter"), MessageBoxButton.OK);
          }
        }
        else
        {
          MidafenMessageBox.ShowDialog(mLanguage.GetText("Metermusthaveanametocontinue"),
                                      mLanguage.GetText("AddNewMeter"), MessageBoxButton.OK);
        }
      }
      catch (Exception ex)
      {
        // Any exception is logged and the window closes without DialogResult being set to true.
        Utils.WriteException(ex);
        Close();
      }
    }

    /// <summary>
    /// In edit mode, text containing SIMDEVICE is cleared from the address box.
    /// </summary>
    private void UpdateUI(object sender, TextChangedEventArgs e)
    {
      try
      {
        if (Edit && txtIPAddress.Text.ToUpper().Contains("SIMDEVICE"))
        {
          txtIPAddress.Text = string.Empty;
        }

        // The create button is enabled only when the address binding reports no validation error
        // and a name has been typed. Without a binding, the button state is left as it is.
        BindingExpression bindingExpression = txtIPAddress.GetBindingExpression(TextBox.TextProperty);
        if (bindingExpression != null)
        {
          bool valid = (bindingExpression.ValidationError == null) &&
                       (txtMeterName.Text.Length > 0);
          btnCreate.IsEnabled = valid;
        }
      }
      catch (Exception ex)
      {
        Utils.WriteException(ex);
      }
    }

    private void CmdSimData_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      bool value = false;
      try
      {
        // Only an explicit true enables the command; false or null leaves it disabled.
        if (chkSimulator.IsChecked == true)
        {
          value = true;
        }

        e.CanExecute = value;
      }
      catch (Exception ex)
      {
        Utils.WriteException(ex);
      }
    }

    private void CmdSimData_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        // Answering No does nothing. On Yes, this window is hidden while the modal simulator data
        // dialog is open and is shown again after it closes.
        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("Simulationfactorydefaults"),
                                        mLanguage.GetText("EditSimulationData"),
                                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
          frmSimData frmsimdata = new frmSimData(Meter);
          Visibility = Visibility.Hidden;
          frmsimdata.ShowDialog();
          Visibility = Visibility.Visible;
        }
      }
      catch (Exception ex)
      {
        Utils.WriteException(ex);
      }
    }

    private void ChkSimulator_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        CheckBox cbx = sender as CheckBox;
        if (cbx != null)
        {
          // A null IsChecked leaves the address box state unchanged.
          if (cbx.IsChecked != null)
          {
            txtIPAddress.IsEnabled = !cbx.IsChecked.Value;
            Utils.SetVisible(btnSimData, cbx.IsChecked.Value);
          }
        }
        btnSimData.Visibility = Visibility.Hidden;
      }
      catch (Exception ex) { Utils.WriteException(ex); }

     }
  }
}
