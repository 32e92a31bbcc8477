/*
 * Shows an icon for a healthcare test outcome held in a dependency property. Every change of the
 * property, from code or from a binding, reaches ChangeOutcome, which loads the bitmap chosen by
 * GetImageFill into the Image declared in XAML. The CLR setter stores the value and loads the same
 * bitmap. Setting the same value again raises no second change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvdeNia;
using PrireRia.Utils;
using PrireRia;
using System.Windows.Media.Imaging;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
   /// <summary>
   /// Interaction logic for HealthCareStatusIndicator.xaml
   /// </summary>
   public partial class HealthCareStatusIndicator : UserControl
   {
      /// <summary>
      /// The change callback is registered because bindings and styles set the value without
      /// calling the CLR setter, and the image would otherwise never update.
      /// </summary>
      public static DependencyProperty HealthCareOutcomeProperty =
          DependencyProperty.Register("HealthCareOutcome",
                                      typeof(EHealthcareTestOutcome),
                                      typeof(HealthCareStatusIndicator),
                                      new FrameworkPropertyMetadata(
                                          new PropertyChangedCallback(ChangeOutcome)));

      //***********************************************************
      public EHealthcareTestOutcome HealthCareOutcome {
         get { return (EHealthcareTestOutcome)GetValue(HealthCareOutcomeProperty); }
         set { 
            SetValue(HealthCareOutcomeProperty, value);
            // A new BitmapImage is built from the pack URI on every set, even when the outcome has
            // not changed.
            this.mStatusRectImage.Source = new BitmapImage(new Uri(GetImageFill(value)));
         }
      }

      //***********************************************************
      public HealthCareStatusIndicator() {
         InitializeComponent();
      }


      //***********************************************************
      private static void ChangeOutcome(DependencyObject source, DependencyPropertyChangedEventArgs e) {
         HealthCareStatusIndicator indicator = source as HealthCareStatusIndicator;
         indicator.mStatusRectImage.Source = new BitmapImage(new Uri(indicator.GetImageFill((EHealthcareTestOutcome)e.NewValue)));
      }


      //***********************************************************
      private string GetImageFill(EHealthcareTestOutcome outcome) {
         // Builds an application pack URI into the Pictures folder. Error and Unknown both map to
         // the same error picture.
         string mFillColor = "Pack://application:,,,/Pictures/";
         switch (outcome) {
            case EHealthcareTestOutcome.FAILED:
               mFillColor += "hrederror.png";
               break;
            case EHealthcareTestOutcome.WARNING:
               mFillColor += "Warning-Small.png";
               break;
            case EHealthcareTestOutcome.PASSED:
               mFillColor += "hgreencheck.png";
               break;
            case EHealthcareTestOutcome.NotPerformed:
               mFillColor += "hrederror.png";
               break;
         }

         return mFillColor;
      }

      //***********************************************************
      private Brush GetFillBrush(EHealthcareTestOutcome outcome) {
         // Maps an outcome to the key of a brush resource. Error and Unknown share the alarm
         // brush, and any other value keeps the nominal default.
         string mFillColor = "LimitNominalGelBrush";
         switch (outcome) {
            case EHealthcareTestOutcome.FAILED:
               mFillColor = "LimitAlarmGelBrush";
               break;
            case EHealthcareTestOutcome.WARNING:
               mFillColor = "LimitWarningGelBrush";
               break;
            case EHealthcareTestOutcome.PASSED:
               mFillColor = "LimitNominalGelBrush";
               break;
            case EHealthcareTestOutcome.NotPerformed:
               mFillColor = "LimitAlarmGelBrush";
               break;
         }

         // FindResource throws when the key is found in no resource dictionary the application can
         // reach.
         return (Brush)Application.Current.FindResource(mFillColor);
      }
   }
}
