/*
 * Wraps a single TextBox and forwards its text changes and loss of focus as the control's own
 * TextBoxChanged and TextBoxLostFocus events, with the whole control as sender rather than the
 * inner box. It also carries a parameter item, a unit text and a unit visibility for bindings. Of
 * these, only Parameter and ShowUnit raise PropertyChanged from their setters.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PrireRia.UserControls
{
    /// <summary>
    /// Interaction logic for ParameterTextBox.xaml
    /// </summary>
    public partial class ParameterTextBox : UserControl, INotifyPropertyChanged
    {
        static readonly DependencyProperty SonicUnitProperty = DependencyProperty.Register("SonicUnit",
          typeof(String), typeof(ParameterTextBox), new FrameworkPropertyMetadata());

        static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter",
          typeof(PrireRia.Parm.ParmItem), typeof(ParameterTextBox), new FrameworkPropertyMetadata());   
        public string SonicUnit
        {
            get { return (string)GetValue(SonicUnitProperty); }
            set { SetValue(SonicUnitProperty, value); }
        }

        private Visibility showunit;
        public Visibility ShowUnit
        {
            get
            {
                return showunit;
            }
            set
            {
                showunit = value;
                this.NotifyPropertyChanged("ShowUnit");
            }
        }

        public PrireRia.Parm.ParmItem Parameter
        {
            get { return (PrireRia.Parm.ParmItem)GetValue(ParameterProperty); }
            set { 
                SetValue(ParameterProperty, value);
                
                // Runs after SetValue, so ConvertUserValue already sees the new Parameter.
                ConvertUserValue(); 
                this.NotifyPropertyChanged("Parameter");
            }
        }

        private void ConvertUserValue()
        {

        }

        public delegate void ParameterTextBoxChanged(object sender);
        public delegate void ParameterTextBoxLostFocus(object sender);

        public event ParameterTextBoxChanged TextBoxChanged;
        public event ParameterTextBoxLostFocus TextBoxLostFocus;

        public ParameterTextBox()
        {
            this.InitializeComponent();
            // Units are shown unless a caller changes ShowUnit later.
            ShowUnit = Visibility.Visible;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Private Methods

        /// <summary>
        /// Notifies the property changes.
        /// </summary>
        /// <param name="property">The property.</param>
        private void NotifyPropertyChanged(String property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
           RaiseTextChanged();
        }

        /// <summary>
        /// Public so callers can raise TextBoxChanged themselves without any edit of the text. It
        /// does nothing when no handler is attached.
        /// </summary>
        public void RaiseTextChanged()
        {
            if (this.TextBoxChanged != null)
                this.TextBoxChanged(this);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The null check keeps a control with no subscribers from throwing when focus leaves
            // the box.
            if (this.TextBoxLostFocus != null)
                this.TextBoxLostFocus(this);
        }
    }
}
