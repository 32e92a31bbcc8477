/*
 * Shows a tab header made of a health-check status light and a title, exposing both as dependency
 * properties so they can be set in code or through bindings. Each CLR setter stores the value with
 * SetValue and then copies it straight into the matching child element from the XAML. The header
 * text callback sends a value that was set some other way back through its setter; the outcome
 * callback copies the value into the indicator itself, so a binding on the outcome stays in place.
 * Either way the child elements stay in step whichever path set the value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using EvdeNia;
using PrireRia;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Interaction logic for StatusTabItemHeader.xaml
    /// </summary>
    public partial class StatusTabItemHeader : UserControl
    {
        // for tabitem header
        public static DependencyProperty HeaderTextProperty = DependencyProperty.Register(
                                                                 "HeaderText",
                                                                 typeof(String),
                                                                 typeof(StatusTabItemHeader),
                                                                 new FrameworkPropertyMetadata(new PropertyChangedCallback(HeaderTextChanged)));


        /// <summary>
        /// No default value is given in the metadata, so an instance made with the parameterless
        /// constructor holds the enum's default value, and its indicator is not touched until
        /// something assigns this property.
        /// </summary>
        public static DependencyProperty HealthCareOutcomeProperty = DependencyProperty.Register(
                                                        "HealthCareOutcome",
                                                        typeof(EHealthcareTestOutcome),
                                                        typeof(StatusTabItemHeader),
                                                        new FrameworkPropertyMetadata(new PropertyChangedCallback(HealthCareOutcomeChanged)));
        
        public StatusTabItemHeader()
        {
            InitializeComponent();
        }

        public StatusTabItemHeader(string sText)
        { 
            // Must run before the two assignments below, because their setters write to mHeader
            // and mIndicator, which exist only after the XAML is loaded.
            InitializeComponent();
            HeaderText= sText;
            HealthCareOutcome = EHealthcareTestOutcome.NotPerformed;
        }

       public string HeaderText
        {
            get { return ((string)GetValue(HeaderTextProperty)); }
            set 
            { 
                this.SetValue(HeaderTextProperty, value);
                mHeader.Text = value;
            }
        }

       public EHealthcareTestOutcome HealthCareOutcome
        {
            get { return ((EHealthcareTestOutcome)GetValue(HealthCareOutcomeProperty)); }
            set
            {

                this.SetValue(HealthCareOutcomeProperty, value);
                mIndicator.HealthCareOutcome = value;
            }
        }

       private static void HeaderTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
       {
           StatusTabItemHeader header = (StatusTabItemHeader)source;
           // Going back through the setter calls SetValue again with the same value. WPF raises no
           // callback for an unchanged value, so this does not loop, and the setter then updates
           // the TextBlock.
           header.HeaderText = e.NewValue as string;
       }
       private static void HealthCareOutcomeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
       {
           StatusTabItemHeader header = (StatusTabItemHeader)source;
           header.mIndicator.HealthCareOutcome = (EHealthcareTestOutcome)e.NewValue;
       }
    }
}
