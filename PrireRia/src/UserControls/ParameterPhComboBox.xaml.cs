/*
 * Fills a ComboBox with the physical units allowed for one parameter once the control is loaded.
 * The allowed codes come from the comma-separated Parameter.Rn. Each code's display name is looked
 * up through Utils.LoadUnitName in UnitDocument, using the UnitNames table. All three dependency
 * properties must be set before Loaded fires, otherwise the list stays as it was. The combo box is
 * bound once to the Units collection, which is cleared and refilled in place so the same instance
 * keeps feeding it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Parm;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections;
using PrireRia.Utils;

namespace PrireRia.UserControls
{
    /// <summary>
    /// ParameterPhComboBox
    /// </summary>
    public partial class ParameterPhComboBox : UserControl,
                                                INotifyPropertyChanged
    {
        #region DependencyProperties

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

        /// <summary>
        /// unit xml document
        /// </summary>
        public XmlDocument UnitDocument
        {
            get
            {
                return (XmlDocument)GetValue(UnitDocumentProperty);
            }

            set
            {
                SetValue(UnitDocumentProperty,
                         value);
                NotifyPropertyChanged("UnitDocument");
            }
        }

        /// <summary>
        /// unit hastable
        /// </summary>
        public Hashtable UnitNames
        {
            get
            {
                return (Hashtable)GetValue(UnitNamesProperty);
            }

            set
            {
                SetValue(UnitNamesProperty, value);
                NotifyPropertyChanged("UnitNames");
            }
        }

        // Using a DependencyProperty as the backing store for Parameter.
        private static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter",
                                        typeof(ParmItem),
                                        typeof(ParameterPhComboBox),
                                        new FrameworkPropertyMetadata(PropertyCallBack));

        /// <summary>
        /// The property required for unit xml document
        /// </summary>
        private static readonly DependencyProperty UnitDocumentProperty =
           DependencyProperty.Register("UnitDocument",
                                        typeof(XmlDocument),
                                        typeof(ParameterPhComboBox),
                                        new FrameworkPropertyMetadata(PropertyCallBack));

        /// <summary>
        /// The property required for combobox
        /// </summary>
        private static readonly DependencyProperty UnitNamesProperty =
           DependencyProperty.Register("UnitNames",
                                        typeof(Hashtable),
                                        typeof(ParameterPhComboBox),
                                        new FrameworkPropertyMetadata(PropertyCallBack));

        #endregion //DependencyProperties

        //##############################################################################

        /// <summary>
        /// Units
        /// </summary>
        public ObservableCollection<UnitType> Units { get; set; }

        /// <summary>
        /// Called if one property changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void PropertyCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        //##############################################################################
        private void CreateUnitItemSource()
        {
            PrireRia.Parm.UnitType unit;

            // If any of the three is missing the method returns without clearing, so the previous
            // list stays shown.
            if (UnitDocument != null && UnitNames != null && Parameter != null)
            {
                // Clearing first keeps a repeated Loaded event from adding duplicate entries,
                // since WPF raises Loaded each time the control re-enters the visual tree.
                Units.Clear();

                // Example: Rn "U1, PhNone,,U2" splits into "U1", " PhNone", "" and "U2". The
                // second is skipped for containing PhNone and the third for being empty, leaving
                // units with values U1 and U2. An entry of only spaces is not empty, so it passes
                // and becomes an empty Value after trimming.
                string[] consumertariffValues = Parameter.Rn.Split(',');

                foreach (string t in consumertariffValues)
                {
                    if (!t.Contains("PhNone") && t != String.Empty)
                    {
                        // The C# literal is a backslash, r, backslash, n as plain characters
                        // rather than a line break, so only that text sequence is removed. Trim
                        // then strips surrounding whitespace, including real line breaks.
                        unit = new PrireRia.Parm.UnitType() {Value = t.Replace("\\r\\n", String.Empty).Trim()};
                        unit.Name = Utils.Utils.LoadUnitName("//PhyClasses/PhyClass", unit.Value, UnitDocument, UnitNames);
                        Units.Add(unit);
                    }
                }
            }
        }
        //##############################################################################

        /// <summary>
        /// Parameterphcombobox
        /// </summary>
        public ParameterPhComboBox()
        {
            InitializeComponent();
            // The collection is created before it becomes the ItemsSource. Because
            // ObservableCollection reports Clear and Add, the combo box updates without its source
            // being reassigned.
            Units = new ObservableCollection<PrireRia.Parm.UnitType>();
            phcombobox.ItemsSource = Units;
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// PropertyChange events for bindings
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

        private void parameterphcomboboxuc_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is built only here. A Parameter, UnitDocument or UnitNames set after
            // loading shows up only on the next Loaded, because PropertyCallBack has an empty
            // body.
            CreateUnitItemSource();
        }
    }
}
