/*
 * Hosts a ComboBox and flags the bound ParmItem as edited whenever its selection changes, except
 * for the first change after construction. The firstload field is the only state. It starts true,
 * the first SelectionChanged event clears it without marking, and every later change with a
 * Parameter present sets ValueChanged. The items and the selected value are not set here, so they
 * come from outside the control.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrireRia.Parm;
using PrireRia.Utils;

namespace PrireRia.UserControls
{
    /// <summary>
    /// ParameterComboBox
    /// </summary>
    public partial class ParameterComboBox : UserControl,
                                             INotifyPropertyChanged
    {
        #region DependencyProperties

        // Using a DependencyProperty as the backing store for Parameter.
        private static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter",
                                        typeof(ParmItem),
                                        typeof(ParameterComboBox),
                                        new FrameworkPropertyMetadata()); 

        #endregion //DependencyProperties

        //###########################################
        /// <summary>
        /// Parameter
        /// </summary>
        public ParmItem Parameter
        {
            get
            {
                return (ParmItem)GetValue(ParameterProperty);
            }
            
            set
            {
                // A binding that targets Parameter writes the dependency property without passing
                // through this setter, and then no PropertyChanged is raised.
                SetValue(ParameterProperty,
                         value);
                NotifyPropertyChanged("Parameter");
            }
        }

        /// <summary>
        /// Stays true until the first SelectionChanged event, which is taken as the initial value
        /// being filled in rather than as a user edit.
        /// </summary>
        bool firstload = true;

        //##############################################################################
        /// <summary>
        /// ParameterComboBox
        /// </summary>
        public ParameterComboBox()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// PropertyChanged event for bindings
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(String property)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this,
                                new PropertyChangedEventArgs(property));
            }
        }

        #endregion //INotifyPropertyChanged Members

        //##############################################################################

        /// <summary>
        /// combobox selection changed
        /// value for refreshing a combox does not work with databinding
        /// without selectionchanged an endless loop occurs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Example: the first event, with firstload true, goes to else and only clears the
            // flag. A second event with Parameter set marks the parameter changed. An event while
            // Parameter is null also lands in else and marks nothing.
            if (!firstload && Parameter != null)
            {
                Parameter.ValueChanged = true;
            }
            else
            {
                firstload = false;
            }

        }
    }
}
