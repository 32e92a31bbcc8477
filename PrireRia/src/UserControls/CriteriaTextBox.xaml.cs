/*
 * Labelled input box for one ParmItem. The XAML binds a LabelUnit to the parameter's Name and
 * Unit, and binds a TextBox to its Value, MaxLength, ReadOnly and Tooltip through the Parameter
 * property. Text is written back to Parameter.Value only when the box loses focus. Method and
 * DetectionMethod are kept as dependency properties alongside Parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Parm;

namespace PrireRia.UserControls
{
    /// <summary>
    /// Interaction logic for CriteriaTextBox.xaml
    /// </summary>
    public partial class CriteriaTextBox : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region - Dependency Properties -

        private static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter", typeof(ParmItem), typeof(CriteriaTextBox), new FrameworkPropertyMetadata());

        public ParmItem Parameter
        {
            get { return (ParmItem)GetValue(ParameterProperty); }
            // WPF bindings and styles call SetValue directly and skip this setter, so
            // PropertyChanged fires only when Parameter is assigned in code. The ElementName
            // bindings in the XAML follow the dependency property in both cases.
            set
            {
                SetValue(ParameterProperty, value);
                NotifyPropertyChanged("Parameter");
            }
        }

        private static readonly DependencyProperty MethodProperty =
            DependencyProperty.Register("Method", typeof(int), typeof(CriteriaTextBox), new FrameworkPropertyMetadata());

        public int Method
        {
            get { return (int)GetValue(MethodProperty); }
            set
            {
                SetValue(MethodProperty, value);
                NotifyPropertyChanged("Method");
            }
        }

        private static readonly DependencyProperty DetectionMethodProperty =
            DependencyProperty.Register("DetectionMethod", typeof(ParmItem), typeof(CriteriaTextBox), new FrameworkPropertyMetadata());

        public ParmItem DetectionMethod
        {
            get { return (ParmItem)GetValue(DetectionMethodProperty); }
            set
            {
                SetValue(DetectionMethodProperty, value);
                NotifyPropertyChanged("DetectionMethod");
            }
        }

        #endregion

        //notify parameter property changed
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on the calling thread, and does nothing when no handler is
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        public CriteriaTextBox()
        {
            InitializeComponent();
        }
    }
}
