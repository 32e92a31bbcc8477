/*
 * Wraps a single CheckBox and writes its state into the bound ParmItem as the string "1" or "0",
 * flagging the parameter as edited on every click. Parameter is a dependency property so it can be
 * a binding target. The click handler reads it at click time, so it must be set before the user
 * can click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Parm;
using PrireRia.Utils;
using System.ComponentModel;

namespace PrireRia.UserControls
{
    /// <summary>
    /// ParameterCheckBox
    /// </summary>
    public partial class ParameterCheckBox : UserControl,
                                             INotifyPropertyChanged
    {
        #region DependencyProperties

        // Using a DependencyProperty as the backing store for Parameter.
        private static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter",
                                        typeof(ParmItem),
                                        typeof(ParameterCheckBox),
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
                // WPF bindings write ParameterProperty directly and skip this setter, so
                // PropertyChanged is raised only when Parameter is assigned in code.
                SetValue(ParameterProperty,
                         value);
                NotifyPropertyChanged("Parameter");
            }
        }

        //##############################################################################
        /// <summary>
        /// ParameterCheckBox
        /// </summary>
        public ParameterCheckBox()
        {
            InitializeComponent();
        }

        #region Events
        //##############################################################################

        /// <summary>
        /// checkbox value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CheckBox_Click(object sender,
                            RoutedEventArgs e)
        {
            // Click fires on user interaction and not when IsChecked is set from code, so showing
            // a stored value never marks the parameter as changed.
            bool? check = ((CheckBox)sender).IsChecked;

            // Comparing the nullable to true sends both false and the indeterminate null state to
            // the else branch, so either of those stores "0".
            if (check == true)
            {
                Parameter.Val = "1";
                Parameter.ValueChanged = true;
            }
            else
            {
                Parameter.Val = "0";
                Parameter.ValueChanged = true;
            }
        }
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// PropertyChanged event for bindings
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(String property)
        {
            // The null check skips raising the event when no listener has subscribed, which avoids
            // a NullReferenceException.
            if (null != PropertyChanged)
            {
                PropertyChanged(this,
                                new PropertyChangedEventArgs(property));
            }
        }
        #endregion //INotifyPropertyChanged Members
    }
}
