/*
 * Wraps the txtValue text box so that typing lets through only digits, a leading negative sign
 * and, when Decimals is above zero, one decimal separator followed by no more than Decimals
 * digits. The static constructor registers the dependency properties; HasError and ErrorText carry
 * change callbacks that restyle the border and set the tooltip. PreviewTextInput rejects a
 * keystroke through AreAllValidNumericChars before it lands, and TextChanged afterwards rewrites
 * any '.' or ',' into the current culture's separator. Both treat either key as the separator, so
 * the two handlers agree on what the text holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using System.Linq;
using PrireRia.Utils;

namespace PrireRia.UserControls
{
    /// <summary>
    /// UserControl of numeric field box control with Number constraints.
    /// </summary>
    public partial class NumericTextBox : UserControl
    {
        #region Constructor

        static NumericTextBox()
        {
            ValueProperty = DependencyProperty.Register("Value",
                typeof(ElDouble), typeof(NumericTextBox),
                new FrameworkPropertyMetadata(new ElDouble()));

            DecimalsProperty = DependencyProperty.Register("Decimals",
                typeof(Int32), typeof(NumericTextBox),
                new FrameworkPropertyMetadata((Int32)0));

            // Min and Max default to negative and positive infinity.
            MinProperty = DependencyProperty.Register("Min",
                typeof(double), typeof(NumericTextBox),
                new FrameworkPropertyMetadata(double.NegativeInfinity));

            MaxProperty = DependencyProperty.Register("Max",
                typeof(double), typeof(NumericTextBox),
                new FrameworkPropertyMetadata(double.PositiveInfinity));

            // HasError and ErrorText call OnHasErrorChanged and OnErrorTextChanged on each change,
            // which is how the error state reaches the border and the tooltip.
            HasErrorProperty = DependencyProperty.Register("HasError",
                    typeof(bool), typeof(NumericTextBox),
                    new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnHasErrorChanged)));


            ErrorTextProperty = DependencyProperty.Register("ErrorText",
                typeof(string), typeof(NumericTextBox),
                new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(OnErrorTextChanged)));


        }

        /// <summary>
        /// Initialize the numeric textbox control.
        /// </summary>
        public NumericTextBox()
        {          
            InitializeComponent();
            txtValue.PreviewTextInput += new TextCompositionEventHandler(TxtValue_PreviewTextInput);
            txtValue.TextChanged += new TextChangedEventHandler(TxtValue_TextChanged);
        }

        #endregion

        #region Members

        /// <summary>
        /// Minimum value for allowing value.
        /// </summary>
        public static readonly DependencyProperty MinProperty;

        /// <summary>
        /// Maximum value for allowing value.
        /// </summary>
        public static readonly DependencyProperty MaxProperty;

        /// <summary>
        /// Value of the NumericTextBox.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// no. of decimal to accept
        /// </summary>
        public static readonly DependencyProperty DecimalsProperty;

        /// <summary>
        /// Error state of the NumericTextBox.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty;

        /// <summary>
        /// Error message of the NumericTextBox.
        /// </summary>
        public static readonly DependencyProperty ErrorTextProperty;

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
        /// Gets/Sets the error message text.
        /// </summary>
        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the error
        /// </summary>
        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        /// <summary>
        /// Gets or sets Maximum value.
        /// </summary>
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets Minimum value.
        /// </summary>
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        public ElDouble Value
        {
            get { return (ElDouble)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

      

        #endregion

        #region Methods

        /// <summary>
        /// Sets focus on text box
        /// </summary>
        public new void Focus()
        {
            // Declared with new, this hides UserControl.Focus rather than overriding it, so only
            // calls made through a NumericTextBox reference move focus into the inner text box.
            txtValue.Focus();
        }

        private static void OnErrorTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                string message = (string)e.NewValue;

                NumericTextBox nxtBox = (NumericTextBox)sender;
                // A null or empty message removes the tooltip instead of showing an empty one.
                if (!string.IsNullOrEmpty(message))
                {
                    nxtBox.ToolTip = new ToolTip() { Content = message };
                }
                else
                {
                    nxtBox.ToolTip = null;
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }

        private static void OnHasErrorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                bool hasError = (bool)e.NewValue;
                NumericTextBox nTxt = (NumericTextBox)sender;
                if (hasError)
                {
                    // FindResource throws when the brush key cannot be resolved; the catch below
                    // logs it and the border keeps its previous brush and thickness.
                    nTxt.BorderBrush = (System.Windows.Media.Brush)nTxt.FindResource("FaultyBorderBrush");
                    nTxt.BorderThickness = new System.Windows.Thickness(1.0D);
                }
                else
                {
                    nTxt.BorderBrush = (System.Windows.Media.Brush)nTxt.FindResource("DefaultedBorderBrush");
                    // With no error the border thickness drops to 0, so no border is drawn at all.
                    nTxt.BorderThickness = new System.Windows.Thickness(0.0D);
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }


        private void TxtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Setting Handled to true drops the typed text before txtValue inserts it; if the
                // check throws, the exception is logged and Handled is left as it was.
                e.Handled = !AreAllValidNumericChars(e.Text);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }

        private void TxtValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Assigning Text moves the caret, so its position is saved here and restored
                // afterwards; with a one-character separator each replacement swaps one character
                // for one, so the saved index still fits.
                int iselection = txtValue.SelectionStart;
                txtValue.Text = txtValue.Text.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                // With '.' as the separator the first Replace changes nothing and this one turns
                // commas into dots; with ',' it is the other way round.
                txtValue.Text = txtValue.Text.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                txtValue.SelectionStart = iselection;
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }
        private bool AreAllValidNumericChars(string str)
        {
            // A typed '.' or ',' is read as the culture's separator, matching the rewrite that
            // TxtValue_TextChanged applies once the text lands.
            string _strtext = str.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            _strtext = _strtext.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            string sTxtText = txtValue.Text;

            if (txtValue.SelectionLength > 0)
            {
                // The selection will be replaced by the input, so the checks look at the text
                // without it; removal starts at SelectionStart, so positions before the caret are
                // unchanged.
                sTxtText = sTxtText.Remove(txtValue.SelectionStart, txtValue.SelectionLength);
            }
            // allow negative sign and only if not already contains
            if (_strtext == NumberFormatInfo.CurrentInfo.NegativeSign)
            {
                // The sign may only be typed at the very start of the text, and only once.
                if (txtValue.SelectionStart != 0)
                {
                    return false;
                }
                return !sTxtText.Contains(_strtext);
            }

            // allow decimal separator if decimals > 0 and not already contains
            if (_strtext == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
            {
                return (Decimals > 0 && !sTxtText.Contains(_strtext));
            }
            // check no. of decimals
            if (sTxtText.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) < txtValue.SelectionStart)
            {
                // Reached when the separator lies before the caret, or is absent since IndexOf
                // then returns -1; with no separator the split yields one part and nothing is
                // rejected, and a separator at or after the caret means the digit goes into the
                // integer part, which has no limit.
                string[] parts = sTxtText.Split(new string[] { NumberFormatInfo.CurrentInfo.NumberDecimalSeparator }, StringSplitOptions.None);

                // Example: Decimals 2, text 3,14 with ',' as separator and the caret at 4: parts
                // are 3 and 14, which already has 2 digits, so another digit is refused; with the
                // caret at 1 the check is skipped and the digit passes.
                if (parts.Length > 1 && parts[1].Length == Decimals)
                {
                    return false;
                }
            }
            // validate alphanumeric
            bool allvalidchars = true;
            for (int i = 0; i < _strtext.Length; i++)
            {
                // Every character must be a digit, the sign or the separator, so one bad character
                // rejects the whole input; Convert.ToChar throws FormatException when the
                // culture's sign or separator is not one character.
                allvalidchars &= char.IsDigit(_strtext[i]) | (_strtext[i] == System.Convert.ToChar(NumberFormatInfo.CurrentInfo.NegativeSign)) | (_strtext[i] == System.Convert.ToChar(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            }

            return allvalidchars;
        }
        #endregion
    }
}
