using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PrireRia.ISS;
using PrireRia.Utils;
using PrireRia.Parm;
using WPF.PL.WPFMain.Windows;
using WPF.PL.WPFMain.Windows.Main;
using PrireRia.Meters;
using PrireRia.UserControls;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.VModule
{
    //*********************************************************
    // Description: Window for the V-Module tab
    //*********************************************************

    /// <summary>
    /// Interaction logic for TabVModule.xaml
    /// </summary>
    public partial class TabVModule : UserControl
    {
        public WPFIssTagList mTags;
        public object oldValue;
        public List<TagNameValue> tagNamesToSave = new List<TagNameValue>();

        #region Constructor

        public TabVModule()
        {
            InitializeComponent();
        }
        #endregion

        #region Init
        //*****************************************************
        // Method:		Init
        // Description:	Initializes the start page for the Iss.
        // Inputs:		PrireRia.ISS.WPFIssTagList tags
        // Outputs:		n/a
        //*****************************************************
        public void Init(WPFIssTagList tags)
        {
            mTags = tags;
            // DataContext allows the controls to easily access the Tags collection
            // to create the binding for the Value property.
            //
            this.DataContext = tags;
        }
        #endregion

        #region InputParam_GotFocus

        //*****************************************************
        // Method:		InputParam_GotFocus
        // Description:	This function saves the control value prior to
        //				the user manipulating the control which may attempt an
        //				immediate update of the control value.
        // Inputs:		RoutedEvent Event args
        // Outputs:		n/a
        //*****************************************************
        private void InputParam_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                oldValue = Utils.SaveOldValue(sender);
            }
            catch (Exception s)
            {

                Utils.WriteException(s, "");
            }
        }

        #endregion

        #region InputParam_LostFocus

        //*****************************************************
        // Method:		InputParam_LostFocus
        // Description:	This function detects when the control loses focus.
        //				If the value has changed, then the tagnamevaluelist
        //				is updated with the new value.
        //				This method also converts from the displayed US or Metric
        //				value based on mode into KI units based on the MetricUnit
        //				stored in the WPFISSTag.
        // Inputs:		RoutedEvent Event args
        // Outputs:		n/a
        //*****************************************************
        private void InputParam_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Utils.IsValidTextBoxNumber(((TextBoxUnit)sender).Text))
                {
                    if (((TextBoxUnit)sender).Foreground == System.Windows.Media.Brushes.Red)
                        ((TextBoxUnit)sender).Foreground = Utils.defaultBrush;

                    if (Utils.CheckIfValueChanged(sender, oldValue))
                    {
                        RemoveTagNameValueFromList(((TextBoxUnit)sender).WPFIssTag, tagNamesToSave);
                        string val;
                        if (mTags.Unit == "US")
                            val = ConversionFactors.ConvertFromUSValueToMeter((System.Convert.ToDouble(((TextBox)e.OriginalSource).Text)), ((TextBoxUnit)sender).WPFIssTag.MetricUnit, mTags.Preferences, ((TextBoxUnit)sender).WPFIssTag.Version28, ((TextBoxUnit)sender).WPFIssTag.Ph).ToString();
                        else
                            val = ConversionFactors.ConvertFromMetricValueToMeter(System.Convert.ToDouble(((TextBox)e.OriginalSource).Text), ((TextBoxUnit)sender).WPFIssTag.MetricUnit, mTags.Preferences, true, ((TextBoxUnit)sender).WPFIssTag.Version28, ((TextBoxUnit)sender).WPFIssTag.Ph).ToString();

                        TagNameValue T = new TagNameValue(((TextBoxUnit)sender).WPFIssTag.Name, val);
                        tagNamesToSave.Add(T);

                        if (System.Math.Round(System.Convert.ToDouble(((TextBoxUnit)sender).WPFIssTag.TrueValue), 5) == System.Math.Round(System.Convert.ToDouble(val), 5))
                            ((TextBoxUnit)sender).WPFIssTag.FontColor = Utils.defaultBrush;
                        else
                        {
                            ((TextBoxUnit)sender).WPFIssTag.FontColor = Utils.changedBrush;
                            UpdateMeterWindow(mTags.MeterName);
                        }
                    }
                }
                else ((TextBoxUnit)sender).Foreground = System.Windows.Media.Brushes.Red;

            }
            catch (Exception s)
            {

                Utils.WriteException(s, "");
            }
        }

        #endregion

        #region UpdateMeterWindow
        //*****************************************************
        // Method:		UpdateMeterWindow
        // Description:	Updates the Meter Window
        // Inputs:		string name - name of the current meter
        // Outputs:		n/a
        //*****************************************************
        public void UpdateMeterWindow(string name)
        {
            MeterConfiguration lwindow = Utils.FindVisualParent<MeterConfiguration>(this) as MeterConfiguration;
            if (lwindow != null)
            {
                if (lwindow.Title.Contains("*") == false)
                    lwindow.Title += "*";
                if (lwindow.WindowTitle.Contains("*") == false)
                    lwindow.SetWindowTitle(lwindow.WindowTitle + "*");
            }
        }

        #endregion

        #region RemoveTagNameValueFromList

        //*****************************************************
        // Method:		RemoveTagNameValueFromList
        // Description:	This function remove the item in the TagNameValue list
        //				if ethere is an existing entire for the current name.
        // Inputs:		Iss Tag name, TagNameValue list
        // Outputs:		n/a
        //*****************************************************/
        private void RemoveTagNameValueFromList(WPFIssTag s, IEnumerable<TagNameValue> tagnamevaluelist)
        {
            foreach (TagNameValue t in tagnamevaluelist)
            {
                if (t.TagName == s.Name)
                {
                    tagNamesToSave.Remove(t);
                    return;
                }
            }
        }
        #endregion
    }
}
