/*
 * Hosts a named ComboBox that flags the bound ParmItem as edited when the user picks a value. It
 * ignores the first selection change and any change that leaves no selected value. The constructor
 * swaps the item panel for a virtualizing one, and firstload carries the only state between
 * selection events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Parm;

namespace PrireRia.UserControls
{
    /// <summary>
    /// ParameterImportComboBox
    /// </summary>
    public partial class ParameterImportComboBox : UserControl,
                                                   INotifyPropertyChanged
    {
        #region DependencyProperties

        // Using a DependencyProperty as the backing store for Parameter.
        private static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter",
                                        typeof(ParmItem),
                                        typeof(ParameterImportComboBox),
                                        new FrameworkPropertyMetadata());

        #endregion //DependencyProperties
        //##############################################################################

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
                SetValue(ParameterProperty,
                         value);
                NotifyPropertyChanged("Parameter");
            }
        }

        bool firstload = true;
        //##############################################################################

        /// <summary>
        /// ParameterImportCombobox
        /// </summary>
        public ParameterImportComboBox()
        {
            InitializeComponent();

            // This must come after InitializeComponent, which assigns the importcombobox field.
            // The panel template is built in code with a VirtualizingStackPanel as its root, so
            // WPF creates item containers only for rows in view rather than for the whole list.
            importcombobox.ItemsPanel = new ItemsPanelTemplate();

            FrameworkElementFactory itemsPanel = new FrameworkElementFactory(typeof(VirtualizingStackPanel));

            importcombobox.ItemsPanel.VisualTree = itemsPanel;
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

        private void importcombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, with SelectedValue null, takes the else branch, so resetting
            // the value or the items doesn't mark the parameter. That branch also consumes the
            // first event, since firstload only ever goes from true to false.
            if (!firstload && Parameter != null && importcombobox.SelectedValue != null)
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
