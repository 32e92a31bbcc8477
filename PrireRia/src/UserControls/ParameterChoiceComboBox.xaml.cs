/*
 * Hosts a plain ComboBox and carries a ParmTreeItem in the Parameter dependency property, so a
 * binding can set it. No selection handler is attached, so unlike the other parameter controls
 * nothing here sets a changed flag. The control only stores the item and announces assignments
 * through PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrireRia.Parm;

namespace PrireRia.UserControls
{
    /// <summary>
    /// ParameterChoiceComboBox
    /// </summary>
    public partial class ParameterChoiceComboBox : UserControl,
                                                   INotifyPropertyChanged
    {
        #region DependencyProperties

        // Using a DependencyProperty as the backing store for Parameter.
        private static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter",
                                        typeof(ParmTreeItem),
                                        typeof(ParameterChoiceComboBox),
                                        new FrameworkPropertyMetadata());



        #endregion //DependencyProperties

        //##############################################################################
        /// <summary>
        /// Parameter
        /// </summary>
        public ParmTreeItem Parameter
        {
            get
            {
                return (ParmTreeItem)GetValue(ParameterProperty);
            }

            set
            {
                // Binding updates call SetValue on ParameterProperty directly and bypass this
                // setter, so the notification below fires only for assignments made in code.
                SetValue(ParameterProperty,
                         value);
                NotifyPropertyChanged("Parameter");
            }
        }

        //##############################################################################
        /// <summary>
        /// ParameterChoiceComboBox
        /// </summary>
        public ParameterChoiceComboBox()
        {
            // InitializeComponent builds the ComboBox from the XAML; the control adds nothing else
            // at construction.
            InitializeComponent();
        }
        
        #region INotifyPropertyChanged Members
        /// <summary>
        /// PropertyChanged event for bindings
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(String property)
        {
            // Without subscribers the event field is null, and raising it is skipped.
            if (null != PropertyChanged)
            {
                PropertyChanged(this,
                                new PropertyChangedEventArgs(property));
            }
        }

        #endregion //INotifyPropertyChanged Members
    }
}
