/*
 * Restricts what can be typed into the cmbNumber combo box to digits, one negative sign and, when
 * Decimals is above zero, one decimal separator with at most Decimals fractional digits. The
 * static constructor registers the Value and Decimals dependency properties. The instance
 * constructor hooks the combo box's PreviewTextInput, whose handler asks AreAllValidNumericChars
 * about each typed string and cancels it when the check fails. The sign and separator strings come
 * from the current culture's NumberFormatInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Linq;
using PrireRia.Utils;

namespace PrireRia.UserControls
{
    /// <summary>
    /// UserControl of numeric field box control with Number constraints.
    /// </summary>
    public partial class NumericComboBox : UserControl
    {
        #region Constructor

        static NumericComboBox()
        {
            // Value defaults to a new ElDouble and Decimals to 0, so until Decimals is set the
            // decimal separator is refused.
            ValueProperty = DependencyProperty.Register("Value",
                typeof(ElDouble), typeof(NumericComboBox),
                new FrameworkPropertyMetadata(new ElDouble()));

            DecimalsProperty = DependencyProperty.Register("Decimals",
                typeof(Int32), typeof(NumericComboBox),
                new FrameworkPropertyMetadata((Int32)0));
        }

        /// <summary>
        /// Initialize the numeric textbox control.
        /// </summary>
        public NumericComboBox()
        {
            InitializeComponent();
            cmbNumber.PreviewTextInput += new TextCompositionEventHandler(CmbNumber_PreviewTextInput);
        }

        #endregion

  #region Members

        /// <summary>
        /// Value of the NumericTextBox.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// no. of decimal to accept
        /// </summary>
        public static readonly DependencyProperty DecimalsProperty;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or Sets decimals.
        /// </summary>
        public int Decimals
        {
            get { return (int)GetValue(DecimalsProperty); }
            set { SetValue(DecimalsProperty, value); }
        }

       
        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        public ElDouble Value
        {
            get { return (ElDouble)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ElDouble[] ValueItems 
        {
            get;
            set;
        }

        #endregion

        #region Methods
         void CmbNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
             try
             {
                 // Setting Handled to true swallows the typed text before it reaches the combo
                 // box; if the check throws, the exception is logged and this handler leaves
                 // Handled unset.
                 e.Handled = !AreAllValidNumericChars(e.Text);
             }
             catch (Exception ex)
             {
                 Utils.Utils.WriteException(ex, "");
             }
        }

        private bool AreAllValidNumericChars(string str)
        {
            string sCombText = cmbNumber.Text;
            // allow negative sign and only if not already contains
            if (str == NumberFormatInfo.CurrentInfo.NegativeSign)
            {
                // The sign is accepted at any caret position, as long as the combo text holds none
                // yet.
                return !sCombText.Contains(str);
            }

            // allow decimal separator if decimals > 0 and not already contains
            if (str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
            {
                return (Decimals > 0 && !sCombText.Contains(str));
            }
            // check no. of decimals
            string sNewText = sCombText + str;
            // When the template's editable text box is found, the typed string replaces its
            // current selection, so the decimal count is checked on the text as it would look
            // after input; otherwise the typed string is simply appended.
            TextBox editBox = cmbNumber.Template != null ? cmbNumber.Template.FindName("PART_EditableTextBox", cmbNumber) as TextBox : null;
            if (editBox != null)
            {
                sNewText = editBox.Text.Remove(editBox.SelectionStart, editBox.SelectionLength).Insert(editBox.SelectionStart, str);
            }
            string[] parts = sNewText.Split(new string[] { NumberFormatInfo.CurrentInfo.NumberDecimalSeparator }, StringSplitOptions.RemoveEmptyEntries);

            // Example: Decimals 2, text 3.14 with '.' as separator, the caret at the end and 1
            // typed gives 3.141, parts 3 and 141, and 3 > 2 rejects it; empty pieces are dropped
            // by the split.
            if (parts.Length > 1 && parts[1].Length > Decimals)
            {
                return false;
            }

            // validate alphanumeric
            bool allvalidchars = true;
            for (int i = 0; i < str.Length; i++)
            {
                // Convert.ToChar throws FormatException if the culture's sign or separator is not
                // a single character.
                allvalidchars &= char.IsDigit(str[i]) | (str[i] == System.Convert.ToChar(NumberFormatInfo.CurrentInfo.NegativeSign)) | (str[i] == System.Convert.ToChar(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            }

            return allvalidchars;
        }

        #endregion
    }
}
