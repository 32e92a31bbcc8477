/*
 * A WPF numeric input control. It keeps a double Value in a dependency property and renders it
 * into a templated text box, using the display Format when unfocused and a derived editing format
 * while the text box has focus. UpdateFormat turns Format into that editing format, a decimal
 * count and a scale factor, and OnCultureChanged caches the culture's separators and symbols and
 * reruns it. Each edit reaches ElementText_TextTranslation, which diffs the text against the last
 * rendered symbols, parses it with TryParseValue, sets Value through SetValue and re-renders while
 * keeping the caret on the same digit. OnValueChanged applies AllowNull, the Minimum/Maximum range
 * and RangeValidationMode, re-renders the text and raises ValueChanged. Step keys and the
 * Increase/Decrease buttons move the value by Increment, and a suspend counter around each text
 * write stops the control from parsing its own output.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using C1.Util.Licensing;

namespace C1.WPF
{
	/// <summary>
	/// Represents a control that allows the user to enter or select numeric values.
	/// </summary>
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
	[LicenseProvider()]
	[TemplatePart(Name = C1NumericBox.TextElementName, Type = typeof(C1TextBoxBase))]
	[TemplatePart(Name = C1NumericBox.IncreaseElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = C1NumericBox.DecreaseElementName, Type = typeof(RepeatButton))]
	[TemplateVisualState(Name = "ShowButtons", GroupName = "ButtonsVisibilityStates")]
	[TemplateVisualState(Name = "HideButtons", GroupName = "ButtonsVisibilityStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	public class C1NumericBox : Control
	{
		#region Fields constants.

		/// <summary>
		/// Template part names; the control template must use exactly these names, and
		/// OnApplyTemplate marks Text as required and the two buttons as optional.
		/// </summary>
		internal const string TextElementName = "Text";
		internal const string IncreaseElementName = "Increase";
		internal const string DecreaseElementName = "Decrease";

		#endregion

		#region Fields.

		/// <summary>
		/// Culture symbols cached by OnCultureChanged; parsing strips them from the text, and the
		/// caret helpers compare against their first character.
		/// </summary>
		private string _numberGroupSeparator;
		private string _numberDecimalSeparator;
		private string _percentSymbol;
		private string _perMilleSymbol;
		private string _currencySymbol;
		/// <summary>
		/// Editing format used while the text box has focus, derived by UpdateFormat from Format;
		/// it is empty when Format is empty.
		/// </summary>
		private string _format;
		/// <summary>
		/// Decimal digits kept by the editing format; CutDecimals and ProcessText truncate typed
		/// fractions to this count.
		/// </summary>
		private int _decimals;
		/// <summary>
		/// Factor between the shown number and Value: parsed text and step sizes are divided by it.
		/// With "P2" the factor is 100, so the text 12.34 means a Value of 0.1234, and one
		/// Increment of 1 moves the shown percentage by one.
		/// </summary>
		private double _valueScale;

		/// <summary>
		/// Nesting depth of SuspendTextUpdate/ResumeTextUpdate; while it is above zero,
		/// TextTranslation ignores text changes so the control's own writes are not parsed back.
		/// </summary>
		private int _textUpdateCounter;

		/// <summary>
		/// Set by UpdateFormat. X formats turn on hex parsing and turn off exponent-key handling; X
		/// or D formats make UpdateText cast Value to int before formatting.
		/// </summary>
		private bool _isHex;
		private bool _isIntegerFormat;

		/// <summary>
		/// Symbols of the text as last rendered while focused; TextTranslation diffs the edited
		/// text against this list to find what the user added.
		/// </summary>
		private IList<string> _lastCorrectSymbols;
		/// <summary>
		/// Key seen by PreviewKeyDown, read once and reset by the next TextTranslation, so a numpad
		/// Decimal key is recognized even if the inserted character is not the culture separator.
		/// </summary>
		private Key _lastInputKey;
		/// <summary>
		/// Counts down the selection changes after focus arrives, during which the control's own
		/// selection is pushed back instead of being taken from the text box.
		/// </summary>
		private int _selectAfterGotFocus;
		/// <summary>
		/// Matches an exponent marker at the start of a substring: e or E, an optional sign and one
		/// or more zeros, e.g. "E+00" in "0.00E+00".
		/// </summary>
		private static readonly Regex ExpFormatRegex = new Regex("^(e|E)(\\+|\\-)?0+");

		internal C1TextBoxBase _elementText;
		internal RepeatButton _elementIncrease;
		internal RepeatButton _elementDecrease;

		#endregion

		#region Ctors, Methods.

		/// <summary>
		/// Runs from the constructor after the backing fields are initialized. The control is not a
		/// tab stop because focus is forwarded to the inner text box. The default Format and
		/// Culture are then applied, so _format, _decimals, _valueScale and the cached symbols are
		/// ready before any template exists.
		/// </summary>
		private void SetCustomDefaultValues()
		{
			LicenseHelper.License(typeof(C1NumericBox), this);

			IsTabStop = false;
			UpdateFormat(Format);
			OnCultureChanged(Culture);
		}
		/// <summary>
		/// Wires the focus, key and text events of the template's text box; called from
		/// OnApplyTemplate once that part is found.
		/// </summary>
		private void InitializeTextPart()
		{
			GotFocus += new RoutedEventHandler(C1NumericBox_GotFocus);
			LostFocus += new RoutedEventHandler(C1NumericBox_LostFocus);
			MouseEnter += new MouseEventHandler(C1NumericBox_MouseEnter);
			MouseLeave += new MouseEventHandler(C1NumericBox_MouseLeave);

			_elementText.GotFocus += new RoutedEventHandler(ElementText_GotFocus);
			_elementText.LostFocus += new RoutedEventHandler(ElementText_LostFocus);
			_elementText.TextTranslation += new EventHandler(ElementText_TextTranslation);
			// PreviewKeyDown lets the step keys be handled before the text box moves its caret.
			_elementText.PreviewKeyDown += new KeyEventHandler(ElementText_KeyDown);

			// Renders the current Value and selection before SelectionChanged is hooked, so this
			// initial selection is not mirrored back into the properties.
			UpdateText();
			UpdateSelection();
			_elementText.SelectionChanged += new RoutedEventHandler(ElementText_SelectionChanged);
		}
		private void InitializeDecreasePart()
		{
			_elementDecrease.Click += new RoutedEventHandler(ElementDecrease_Click);
		}
		private void InitializeIncreasePart()
		{
			_elementIncrease.Click += new RoutedEventHandler(ElementIncrease_Click);
		}

		private void OnIntervalChanged(int oldValue)
		{
		}
		private void OnFormatChanged(string oldValue)
		{
			if (!UpdateFormat(Format))
			{
				string str = Format;
				Format = oldValue;
				throw new ArgumentException(string.Format("Invalid format {0}", str));
			}
		}

		/// <summary>
		/// When true, OnValueChanged skips all coercion, both NaN replacement and range checks;
		/// SetValue turns it on only around a single assignment.
		/// </summary>
		private bool AllowOutOfRangeValues { get; set; }

		/// <summary>
		/// Value used for an empty entry when AllowNull is false, and for the first step from an
		/// empty box. It is 0 when Minimum &lt;= 0 &lt;= Maximum, otherwise the bound nearer zero:
		/// Minimum 5 gives 5, and Maximum -3 gives -3.
		/// </summary>
		private double DefaultValue
		{
			get
			{
				if (Minimum <= 0)
				{
					if (Maximum >= 0)
						return 0;

					return Maximum;
				}

				return Minimum;
			}
		}

		/// <summary>
		/// Assigns Value through the dependency property. With checkRange false, or for a value
		/// already in range, coercion is bypassed, so partial input such as 150 under Maximum 100
		/// can stay while typing. With checkRange true and an out-of-range value, OnValueChanged
		/// coerces it.
		/// </summary>
		internal void SetValue(double value, bool checkRange)
		{
			if (checkRange && !IsInRange(value))
			{
				var oldValue = Value;

				Value = value;

				// If the property did not change, or coercion brought it back to the old value, no
				// callback refreshes the text, so OnValueChanged is called directly. Focus loss
				// validates this way: with Maximum 100 in OnLostFocus mode, SetValue(150, true)
				// leaves Value at 150, and the direct call clamps it to 100 and sets Value again.
				if (Value == oldValue)
					OnValueChanged(oldValue);
			}
			else
			{
				AllowOutOfRangeValues = true;

				Value = value;

				AllowOutOfRangeValues = false;
			}
		}
		/// <summary>
		/// Property-changed callback for Value. It coerces the new value. If coercion changed it,
		/// Value is set again and the method returns so the nested callback does the rendering;
		/// otherwise it renders the text and raises ValueChanged.
		/// </summary>
		private void OnValueChanged(double oldValue)
		{
			double value = Value;

			if (!AllowOutOfRangeValues)
			{
				// NaN means empty: it is kept when AllowNull is true and otherwise replaced by
				// DefaultValue.
				if (double.IsNaN(value))
				{
					if (!AllowNull)
						value = DefaultValue;
				}
				else if (RangeValidationMode == RangeValidationMode.Instantly)
				{
					// Instantly mode rejects an out-of-range value by reverting to the previous
					// one: Maximum 10, old 8 and new 12 give 8.
					if (!IsInRange(value))
						value = oldValue;
				}
				else
				{
					// Any other mode clamps, so 12 under Maximum 10 becomes 10.
					if (value < Minimum)
						value = Minimum;

					if (value > Maximum)
						value = Maximum;
				}
			}

			// The NaN test is needed because NaN != NaN is always true; without it two empty
			// values would count as a change and Value would be set again.
			if ((double.IsNaN(value) == false || double.IsNaN(Value) == false)
				&& value != Value)
			{
				SetValue(ValueProperty, value);
				return;
			}

			// Reached once the value is final: the text is rendered for it first, then listeners
			// are notified.
			UpdateText();

			OnValueChanged(new PropertyChangedEventArgs<double>() { OldValue = oldValue, NewValue = Value });
		}

		/// <summary>
		/// NaN counts as in range only when AllowNull is true; with the default infinite bounds,
		/// every finite number is in range.
		/// </summary>
		private bool IsInRange(double value)
		{
			return (AllowNull && double.IsNaN(value)
				|| (value >= Minimum && value <= Maximum));
		}

		/// <summary>
		/// Callback for Culture. A null culture is refused by restoring the previous one. The
		/// separators and symbols are cached because parsing and caret mapping compare against
		/// them. UpdateFormat is rerun because standard formats take their decimal count from the
		/// culture and custom ones embed its percent and per-mille symbols.
		/// </summary>
		private void OnCultureChanged(CultureInfo oldValue)
		{
			if (Culture == null)
			{
				Culture = oldValue;
				return;
			}

			NumberFormatInfo nf = Culture.NumberFormat;

			_numberGroupSeparator = nf.NumberGroupSeparator;
			_numberDecimalSeparator = nf.NumberDecimalSeparator;
			_percentSymbol = nf.PercentSymbol;
			_perMilleSymbol = nf.PerMilleSymbol;
			_currencySymbol = nf.CurrencySymbol;

			if (Format != null) UpdateFormat(Format);
		}
		/// <summary>
		/// Runs after all template parts are looked up, so the buttons' enabled state matches
		/// IsReadOnly.
		/// </summary>
		private void OnAfterApplyTemplate()
		{
			HandleIsReadOnlyProperty();
		}
		private string GetTextValue()
		{
			return _elementText.Text;
		}

		// event ----

		#region Event ValueChanged.

		/// <summary>
		/// Event.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;
		/// <summary>
		/// Method to raise event <see cref="C1NumericBox.ValueChanged"/>.
		/// </summary>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected virtual void OnValueChanged(PropertyChangedEventArgs<double> e)
		{
			// Raised only after the text has been re-rendered for the new value.
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		#endregion
		
		/// <summary>
		/// Handles the step keys for PreviewKeyDown. Up and Down move by Increment, and Prior and
		/// Next (Page Up/Down) move by ten times Increment, each divided by _valueScale. Returns
		/// true to mark these keys handled even when Increment is 0, so the text box does not also
		/// move its caret; returns false for other keys or when HandleUpDownKeys is off.
		/// </summary>
		private bool ProcessInputKey(Key key, bool ctrlPressed)
		{
			switch (key)
			{
				case Key.Up:
				case Key.Down:
				case Key.Prior:
				case Key.Next:
					if (!HandleUpDownKeys)
						return false;

					if (Increment != 0)
					{
						double increment = 0;
						switch (key)
						{
							case Key.Up: increment = Increment; break;
							case Key.Prior: increment = Increment * 10; break;
							case Key.Down: increment = -Increment; break;
							case Key.Next: increment = -Increment * 10; break;
						}

						if (increment != 0)
						{
							// Increment is in shown units, so with "P0" (factor 100) Up adds 0.01
							// to Value, which is one percent.
							increment /= _valueScale;

							// An empty box starts from DefaultValue instead of stepping from NaN.
							if (double.IsNaN(Value))
								SetValue(DefaultValue, true);
							else
								SetValue(Value + increment, true);

							// Selects all of the text, so the next typed digit replaces the
							// stepped value.
							SelectDefaultText();
						}
					}

					return true;
				default:
					break;
			}

			return false;
		}

		/// <summary>
		/// Counts the characters before position that are digits, '-' or the first character of the
		/// decimal separator, skipping group separators and other symbols; in "1,234.5", position 5
		/// gives 4 ('1', '2', '3', '4').
		/// </summary>
		private int GetCursorPositionWithoutSymbols(string text, int position)
		{
			int res = 0;
			for (int i = 0; i < position; i++)
			{
				if (char.IsDigit(text[i]) ||
					text[i] == '-' || text[i] == _numberDecimalSeparator[0])
				{
					res++;
				}
			}
			return res;
		}
		/// <summary>
		/// Returns the counted position of the decimal separator and reports whether the caret sits
		/// just after it. With no separator, IndexOf is -1, which makes the count 0 and the flag
		/// true only for a caret at 0.
		/// </summary>
		private int GetDecimalSeparatorPosition(out bool afterDecimalSeparator)
		{
			string text = _elementText.Text;
			afterDecimalSeparator = text.IndexOf(_numberDecimalSeparator) + 1 == SelectionStart;
			return GetCursorPositionWithoutSymbols(text, text.IndexOf(_numberDecimalSeparator));
		}

		/// <summary>
		/// Inverse of GetCursorPositionWithoutSymbols: the caret goes before the (position+1)-th
		/// counted character, so position 4 in "1,234.5" lands at index 5, just before '.'.
		/// </summary>
		private void SetCursorPosition(int position, bool beforeThousandSeparator)
		{
			int counter = 0;
			string newText = _elementText.Text;

			// Trailing percent symbols are trimmed, so a caret past the last digit falls before
			// them rather than at the very end.
			if (string.IsNullOrEmpty(newText) == false)
				newText = newText.TrimEnd(new char[] { _percentSymbol[0] });

			_elementText.SelectionLength = 0;

			for (int i = 0; i < newText.Length; i++)
			{
				if (char.IsDigit(newText[i]) ||
					newText[i] == '-' || newText[i] == _numberDecimalSeparator[0])
				{
					counter++;
					if (counter > position)
					{
						_elementText.SelectionStart = i;
						return;
					}
				}
				// With beforeThousandSeparator set, a caret whose count is already reached stops
				// before a group separator instead of after it; DeleteText sets this flag when
				// Backspace removes such a separator.
				if (counter == position)
				{
					if (beforeThousandSeparator && newText[i] == _numberGroupSeparator[0])
					{
						_elementText.SelectionStart = i;
						return;
					}
				}
			}

			_elementText.SelectionStart = newText.Length;
		}

		/// <summary>
		/// Applies one typed or pasted string at the selection. It builds the candidate text,
		/// strips group separators and percent symbols, truncates fractional digits beyond
		/// _decimals, parses the result, divides by _valueScale and sets Value. cursorPosition is
		/// advanced in counted characters, as SetCursorPosition expects.
		/// </summary>
		private void ProcessText(string text, int selStart, int selLength, string newText, ref int cursorPosition)
		{
			// A minus sign is ignored when Minimum >= 0, since a negative number could not be in
			// range.
			if (newText == "-" && Minimum >= 0) return;

			string textToPaste = text;
			if (selLength > 0) textToPaste = textToPaste.Remove(selStart, selLength);

			if (newText == "-")//Input '-' symbol
			{
				// A minus is accepted only at the start. On empty text, or text not starting with
				// a digit such as ".5", it is prefixed directly without parsing.
				if (selStart != 0) return;

				if (textToPaste.Length == 0 || !char.IsDigit(textToPaste[0]))
				{
					_elementText.Text = "-" + textToPaste;
					cursorPosition++;
					return;
				}
			}

			textToPaste = textToPaste.Insert(selStart, newText);
			textToPaste = textToPaste.Replace(_numberGroupSeparator, "");
			textToPaste = textToPaste.Replace(_percentSymbol, "");

			// Rejects text with a minus after a leading digit, such as "12-3".
			if (textToPaste.Length > 1 && (char.IsDigit(textToPaste[0]) && textToPaste.IndexOf('-') > 0))
				return;

			// With a non-empty editing format, digits past the allowed decimals are cut: with
			// _decimals 2, "1.2345" becomes "1.23".
			if ((textToPaste.IndexOf(_numberDecimalSeparator) > -1) && _format.Length > 0)
			{
				int length = textToPaste.IndexOf(_numberDecimalSeparator) + 1 + _decimals;
				if (textToPaste.Length > length) textToPaste = textToPaste.Substring(0, length);
			}

			try
			{
				double value = double.Parse(textToPaste, Culture.NumberFormat) / _valueScale;

				SetValue(value, RangeValidationMode != RangeValidationMode.OnLostFocus);

				// The caret advances for the inserted character. The exception is a 0 typed at the
				// start in front of a leading separator: the rendering drops that leading zero
				// again, so the text does not grow.
				if (selStart > 0 || newText != "0" || !text.StartsWith(_numberDecimalSeparator))
					cursorPosition++;
				// One more step when the candidate began with the separator but the rendered text
				// now starts with a digit.
				if (textToPaste.StartsWith(_numberDecimalSeparator) && !Text.StartsWith(_numberDecimalSeparator))
					cursorPosition++;
				// With an empty editing format, the rendered number loses a trailing separator
				// ("1." renders as "1"), so the separator is appended back and decimals can still
				// be typed.
				if (textToPaste.EndsWith(_numberDecimalSeparator)
					&& !_elementText.Text.EndsWith(_numberDecimalSeparator) && _format.Length == 0)
				{
					_elementText.Text += _numberDecimalSeparator;
				}
				// Likewise, a trailing zero typed after the separator would vanish from the
				// rendering ("1.20" renders as "1.2"), so it is added back.
				if (Format == "" && newText == "0" && selStart == text.Length &&
					_elementText.Text.Contains(_numberDecimalSeparator))
				{
					_elementText.Text += "0";
				}
			}
			catch (OverflowException) { }
			catch (ArgumentException) { }
		}
		/// <summary>
		/// Removes length characters at from, re-parses the rest and sets Value. Text that no
		/// longer parses becomes NaN when AllowNull is true and DefaultValue otherwise.
		/// cursorPosition receives the counted position of the deletion point.
		/// </summary>
		private void DeleteText(string text, int from, int length, ref int cursorPosition,
			ref bool beforeThousandSeparator, bool isBackKey)
		{
			if (from >= 0 && length > 0)
			{
				string textToPaste = text;
				cursorPosition = GetCursorPositionWithoutSymbols(text, from);

				int decsSeparatorIndex = textToPaste.IndexOf(_numberDecimalSeparator[0]);

				// Backspace over a single group separator sets beforeThousandSeparator, so
				// SetCursorPosition keeps the caret in front of that separator.
				if (isBackKey && length == 1 && from > 0 && textToPaste[from] == _numberGroupSeparator[0])
					beforeThousandSeparator = true;

				// In a fixed-decimals format, deleting only the decimal separator leaves the text
				// as it is; Delete moves the counted caret past the separator instead.
				if (from == decsSeparatorIndex && length == 1 && _format.Length > 0)
				{
					if (!isBackKey)
						cursorPosition++;
				}
				else
				{
					if (from + length > textToPaste.Length)
						return;

					// With AllowNull, deleting one character from text made only of a separator
					// and zeros, such as ".00", empties the box.
					if (AllowNull && length == 1 && !isBackKey &&
						Regex.IsMatch(textToPaste, "^" + Regex.Escape(_numberDecimalSeparator) + "0+$"))
					{
						textToPaste = string.Empty;
					}
					else
					{
						textToPaste = textToPaste.Remove(from, length);
					}
				}

				textToPaste = textToPaste.Replace(_numberGroupSeparator, "");
				textToPaste = textToPaste.Replace(_percentSymbol, "");

				try
				{
					double value;
					try
					{
						value = double.Parse(textToPaste, Culture.NumberFormat) / _valueScale;
					}
					catch
					{
						if(AllowNull)
						{
							value = double.NaN;
						}
						else
						{
							value = DefaultValue;
						}
					}

					SetValue(value, RangeValidationMode != RangeValidationMode.OnLostFocus);

					if (textToPaste.EndsWith(_numberDecimalSeparator)
						&& !_elementText.Text.EndsWith(_numberDecimalSeparator) && _format.Length == 0)
					{
						_elementText.Text += _numberDecimalSeparator;
					}
				}
				catch (ArgumentException) { }
			}
		}

		/// <summary>
		/// Renders Value into the text box. While the box has logical focus and the control is
		/// editable, the editing format _format is used and the result becomes the diff baseline in
		/// _lastCorrectSymbols; otherwise the display Format is used. NaN renders as empty text.
		/// </summary>
		private void UpdateText()
		{
			// Suspended for the whole write, so the TextTranslation raised by setting Text is
			// ignored; the finally block keeps the counter balanced if formatting throws.
			SuspendTextUpdate();

			try
			{
				if (_elementText != null)
				{
					bool focused =
						PlatformIndependent.C1GetLogicalFocusedElement(this) == _elementText
						&& !IsReadOnly;

					string format = focused ? _format : Format;

					string value;
					if (double.IsNaN(Value))
					{
						value = "";
					}
					else
					{
						if (this._isIntegerFormat)
						{
							// The integer specifiers D and X reject double arguments, so Value is
							// cast to int, which truncates toward zero: 3.9 shows as 3.
							value = ((int)Value).ToString(format, Culture.NumberFormat);
						}
						else
						{
							value = Value.ToString(format, Culture.NumberFormat);	
						}
					}

					if (focused)
					{
						// A leading zero before the separator is removed while editing, so 0.5
						// shows as ".5"; GetNumericValue also catches zero digits of other
						// scripts.
						if (value.Length > 1 &&
							char.IsDigit(value[0]) && char.GetNumericValue(value[0]) == 0.0 &&
							value[1] == _numberDecimalSeparator[0])
						{
							value = value.Substring(1);
						}

						_lastCorrectSymbols = CompositeTextUtils.ConvertToSymbolList(value);
					}

					_elementText.Text = value;
					UpdateSelection();
				}
			}
			finally
			{
				ResumeTextUpdate();
			}
		}

		/// <summary>
		/// Derives _format, _decimals, _isHex, _isIntegerFormat and _valueScale from Format, then
		/// re-renders. There are three cases: an empty format (general formatting with no fixed
		/// decimals); a standard specifier with up to two precision digits; or a custom pattern,
		/// rebuilt into a simpler editing pattern that keeps the decimals, exponent, scaling commas
		/// and percent/per-mille signs.
		/// </summary>
		private bool UpdateFormat(string format)
		{
			_format = "0";
			_isHex = false;
			_isIntegerFormat = false;

			int percentIndex = 0;
			int perMilleIndex = 0;

			int thoudsSepIndex = 0;

			if (format.Length == 0)
			{
				_decimals = 0;
				_format = string.Empty;
			}
			else if (Regex.IsMatch(format, @"^(F|N|C|P|D|E|G|R|X)\d{0,2}$", RegexOptions.IgnoreCase))
			{
				// Decimals default per specifier, from the culture's currency, percent or number
				// digits, or 6 for E; an explicit precision overrides them, so "N3" gives 3 and
				// "C" gives the culture's currency digits.
				char formatChar = char.ToUpper(format[0]);
				switch (formatChar)
				{
					case 'C': _decimals = Culture.NumberFormat.CurrencyDecimalDigits; break;
					case 'P':
						_decimals = Culture.NumberFormat.PercentDecimalDigits;
						percentIndex = 1;
						break;
					case 'E': _decimals = 6; break;
					case 'G':
					case 'R':
					case 'X':
					case 'F':
					case 'N':
					case 'D':
					default: _decimals = Culture.NumberFormat.NumberDecimalDigits; break;
				}

				if (format.Length > 1 && char.IsDigit(format[1]))
				{
					try { _decimals = int.Parse(format.Substring(1)); }
					catch { }
				}

				// E is rewritten as a custom pattern that keeps the marker's case: "E2" becomes
				// "#.00E0", "E0" becomes "0E0", and a bare "E" becomes "#.000000E0".
				if (formatChar == 'E')
				{
					format = (_decimals > 0 ? "#." + new string('0', _decimals) : "0") + format[0] + "0";
				}

				_isHex = (formatChar == 'X');
				_isIntegerFormat = (formatChar == 'X' || formatChar == 'D');
				// Other standard specifiers are used for editing unchanged.
				_format = format;
			}
			else
			{
				// Custom pattern. One pass counts decimal placeholders after the first '.', and
				// commas placed between integer placeholders (grouping) or directly before '.' or
				// the exponent (each of these divides by 1000). It also counts percent and
				// per-mille signs and captures the exponent part.
				_decimals = 0;
				bool explicitGrouping = false;
				string expPart = null;
				bool escaped = false;
				int zeroCount = 0;
				bool digits = false, leadZeros = false, exp = false, zero = false;
				int commaCount = 0;
				// The step is normally 1; after an exponent match, zeroCount holds the match
				// length, so the loop jumps past it.
				for (int i = 0; i < format.Length; i += zeroCount)
				{
					zeroCount = 1;
					// A backslash-escaped character is skipped, so "0\%" does not scale by 100.
					if (escaped)// The last symbol was '\'
					{
						escaped = false;
						continue;
					}
					char symbol = format[i];
					// Only the first section of a ';'-separated pattern is analyzed.
					if (symbol == ';') break;
					switch (symbol)
					{
						case '#':
						case '0':
							// Placeholders after the exponent belong to it and are ignored. After
							// '.', each placeholder adds a decimal. Before '.', a placeholder that
							// follows commas marks those commas as grouping rather than scaling.
							if (exp)
								break;

							if (digits)
							{
								_decimals++;
							}
							else if (zero)
							{
								if (commaCount > 0)
									explicitGrouping = true;
								commaCount = 0;
							}
							else
								zero = true;

							break;
						case '.':
							// Only the first '.' counts, and the commas right before it give the
							// scaling count.
							if (digits || exp)
								break;

							thoudsSepIndex = commaCount;
							digits = true;
							break;
						case ',':
							commaCount++;
							break;
						case '%':
							percentIndex++;
							break;
						case '‰':
							perMilleIndex++;
							break;
						case 'e':
						case 'E':
							if (exp)
								break;

							// An E counts as an exponent only when followed by an optional sign
							// and zeros; otherwise the letter is ignored like a literal.
							Match expMatch = ExpFormatRegex.Match(format.Substring(i));
							if (expMatch.Success)
							{
								if (!digits)
									thoudsSepIndex = commaCount;
								expPart = expMatch.Value;
								zeroCount = expPart.Length;
								exp = true;
							}
							break;
						case '$':
						case '-':
						case '/':
							break;
						case '\\':
							escaped = true;
							break;
					}
				}

				// Builds the editing pattern. "#,##0.00" yields "#,#.00"; "0,,.0" stays "0,,.0"
				// with _valueScale 1e-6; "0.0%" yields "0.0" plus the culture percent symbol with
				// _valueScale 100; "0.00E+00" stays "0.00E+00".
				bool expDigits = (_decimals == 0);
				// Grouping is dropped when an exponent is present.
				explicitGrouping = explicitGrouping && expPart == null;
				StringBuilder fmt = new StringBuilder(expDigits || !explicitGrouping ? "0" : "#");
				if (explicitGrouping)
					fmt.Append(expDigits ? ",0" : ",#");
				if (thoudsSepIndex > 0)
					fmt.Append(',', thoudsSepIndex);
				if (!expDigits)
				{
					fmt.Append('.');
					fmt.Append('0', _decimals);
				}
				if (expPart != null)
					fmt.Append(expPart);
				if (percentIndex > 0)
					fmt.Insert(fmt.Length, _percentSymbol, percentIndex);
				if (perMilleIndex > 0)
					fmt.Insert(fmt.Length, _perMilleSymbol, perMilleIndex);

				_format = fmt.ToString();
			}

			// Each percent sign multiplies the shown number by 100, each per-mille sign by 1000,
			// and each scaling comma divides it by 1000. So "0.0%" gives a multiplier of 2 and a
			// factor of 100, and "0,,.0" gives -6 and a factor of 1e-6.
			int multiplier = percentIndex * 2 + (perMilleIndex - thoudsSepIndex) * 3;
			_valueScale = multiplier == 0 ? 1 : Math.Pow(10, multiplier);

			UpdateText();

			return true;
		}

		/// <summary>
		/// Selects the whole text through SelectionStart/SelectionLength, which UpdateSelection
		/// then pushes to the text box.
		/// </summary>
		internal void SelectDefaultText()
		{
			SelectionStart = 0;
			SelectionLength = _elementText.Text.Length;
			UpdateSelection();
		}
		/// <summary>
		/// Selects a range of text in the edit control.
		/// </summary>
		/// <param name="start">The zero-based character index of the first character in the current text selection.</param>
		/// <param name="length">The number of characters in the current text selection.</param>
		public void Select(int start, int length)
		{
			SelectionStart = start;
			SelectionLength = length;
			UpdateSelection();
		}
		/// <summary>
		/// Pushes SelectionStart and SelectionLength into the text box when they differ. Outside
		/// browser hosting, a text box not yet attached to a presentation source with a root visual
		/// is left alone, and the stored values wait for a later call.
		/// </summary>
		private void UpdateSelection()
		{
			if (_elementText != null && (
				_elementText.SelectionStart != SelectionStart || _elementText.SelectionLength != SelectionLength))
			{
				if (!BrowserInteropHelper.IsBrowserHosted)
				{
					PresentationSource source = PresentationSource.FromVisual(_elementText);
					if (source == null || source.RootVisual == null)
						return;
				}
				_elementText.Select(SelectionStart, SelectionLength);
			}
		}

		private void C1NumericBox_MouseEnter(object sender, MouseEventArgs e)
		{
		}
		private void C1NumericBox_MouseLeave(object sender, MouseEventArgs e)
		{
		}
		/// <summary>
		/// The control itself is not a tab stop; focus that reaches it is passed to the inner text
		/// box.
		/// </summary>
		private void C1NumericBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (_elementText != null)
				_elementText.Focus();
		}
		private void C1NumericBox_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Read-only mode swallows every key, so neither typing nor stepping changes the text.
		/// </summary>
		private void ElementText_KeyDown(object sender, KeyEventArgs e)
		{
			if (IsReadOnly)
			{
				e.Handled = true;
				return;
			}

			// Remembered for TextTranslation, which runs after the text has changed.
			_lastInputKey = e.Key;

			e.Handled = ProcessInputKey(e.Key, KeyboardUtil.Ctrl);
		}
		/// <summary>
		/// Parses each user edit of the text box back into Value. Changes made while text updates
		/// are suspended (the control's own writes), or while the box lacks logical focus, are
		/// ignored.
		/// </summary>
		private void ElementText_TextTranslation(object sender, EventArgs e)
		{
			// The key is taken and cleared first, so it never applies to a later change.
			Key lastInputKey = _lastInputKey;
			_lastInputKey = Key.None;

			if (IsTextUpdateSuspended) return;

			if (PlatformIndependent.C1GetLogicalFocusedElement(this) != _elementText) return;

			IList<string> newSymbols = CompositeTextUtils.ConvertToSymbolList(_elementText.Text);

			TextChangeInfo textChange = CompositeTextUtils.GetTextChange(
				_lastCorrectSymbols, newSymbols, _elementText.SelectionStart);

			// A single added decimal separator or exponent letter is not parsed. Instead the text
			// is re-rendered from Value and the caret moves just past the matching symbol already
			// in it, so typing '.' inside "12.00" jumps to the decimals instead of producing
			// "12..00".
			if (textChange.AddedLength == 1)
			{
				string symbol = newSymbols[textChange.Offset];

				string[] separator = null;
				if (lastInputKey == Key.Decimal || symbol == _numberDecimalSeparator)
				{
					separator = new string[] { _numberDecimalSeparator };
				}
				else if (!_isHex &&
					(string.Compare(symbol, "e", ignoreCase: true) == 0 || lastInputKey == Key.E))
				{
					separator = new string[] { "E", "e" };
				}

				if (separator != null)
				{
					this.UpdateText();

					int index;
					foreach (string ses in separator)
					{
						index = _lastCorrectSymbols.IndexOf(ses);
						if (index >= 0)
						{
							this.Select(index + 1, 0);
							return;
						}
					}
					return;
				}
			}

			string originalText;
			int originalTextPosition;

			double value;
			// Otherwise the whole text is parsed. Unparseable text is replaced by the rendering of
			// the unchanged Value, which undoes the keystroke; for example, a typed letter
			// disappears.
			if (TryParseValue(_elementText.Text, out value))
			{
				// Empty text becomes DefaultValue when AllowNull is false.
				if (double.IsNaN(value) && !AllowNull)
				{
					value = DefaultValue;
				}

				// An edit that parses to the same value is also undone by re-rendering: typing a
				// third decimal into "1.23" with 2 decimals truncates back to 1.23.
				var wasChanged = (value != Value);

				if (wasChanged)
				{
					// Text and caret are captured before SetValue replaces the text, so the caret
					// can be carried to the same digit in the new text.
					originalText = _elementText.Text;
					originalTextPosition = _elementText.SelectionStart;

					// In OnLostFocus mode the range is not checked while typing.
					SetValue(value, RangeValidationMode != RangeValidationMode.OnLostFocus);

					int translatedTextPosition = GetTranslatedCursorPosition(
						originalText, _elementText.Text, originalTextPosition);

					Select(translatedTextPosition, 0);
				}
				else
				{
					UpdateText();
				}
			}
			else
			{
				UpdateText();
			}
		}

		/// <summary>
		/// Takes focus, then steps by Increment in shown units (divided by _valueScale); an empty
		/// box takes DefaultValue. The result passes range coercion: with Maximum 10, Value 9.5 and
		/// Increment 1, it is clamped to 10 in OnLostFocus mode and stays at 9.5 in Instantly mode.
		/// </summary>
		internal void ElementIncrease_Click(object sender, RoutedEventArgs e)
		{
			Focus();
			if (double.IsNaN(Value))
				SetValue(DefaultValue, true);
			else
				SetValue(Value + Increment / _valueScale, true);
			SelectDefaultText();
		}
		internal void ElementDecrease_Click(object sender, RoutedEventArgs e)
		{
			Focus();
			if (double.IsNaN(Value))
				SetValue(DefaultValue, true);
			else
				SetValue(Value - Increment / _valueScale, true);
			SelectDefaultText();
		}

		/// <summary>
		/// Mirrors the text box selection into SelectionStart/SelectionLength, except during the
		/// first two selection changes after focus, when the stored selection is pushed back onto
		/// the text box instead.
		/// </summary>
		private void ElementText_SelectionChanged(object sender, RoutedEventArgs e)
		{
			if (_selectAfterGotFocus > 0)
			{
				_selectAfterGotFocus--;
				UpdateSelection();
				return;
			}
			SelectionStart = _elementText.SelectionStart;
			SelectionLength = _elementText.SelectionLength;
		}
		/// <summary>
		/// On focus, switches to the editing format and selects all text when no selection was
		/// stored; the counter then keeps that selection through the next two changes.
		/// </summary>
		private void ElementText_GotFocus(object sender, RoutedEventArgs e)
		{
			UpdateText();
			if (SelectionStart == 0 && SelectionLength == 0)
				SelectDefaultText();
			_selectAfterGotFocus = 2;
		}
		/// <summary>
		/// Leaving the box runs range validation (see SetValue) and re-renders with the display
		/// Format.
		/// </summary>
		private void ElementText_LostFocus(object sender, RoutedEventArgs e)
		{
			SetValue(Value, true);
			UpdateText();
		}

		private void OnIsReadOnlyChanged(bool oldValue)
		{
			HandleIsReadOnlyProperty();
		}

		/// <summary>
		/// Button parts may be absent, hence the null checks; read-only mode disables them so
		/// clicks cannot step.
		/// </summary>
		private void HandleIsReadOnlyProperty()
		{
			if (_elementDecrease != null)
				_elementDecrease.IsEnabled = !IsReadOnly;
			if (_elementIncrease != null)
				_elementIncrease.IsEnabled = !IsReadOnly;
		}

		private void SuspendTextUpdate()
		{
			_textUpdateCounter++;
		}
		private void ResumeTextUpdate()
		{
			// The counter never drops below zero, so an unmatched Resume leaves it at zero.
			if (_textUpdateCounter > 0)
				_textUpdateCounter--;
		}
		private bool IsTextUpdateSuspended
		{
			get { return _textUpdateCounter > 0; }
		}

		/// <summary>
		/// Turns edited text into a Value. It strips symbols and separators, maps other-script
		/// digits to ASCII and treats empty text as NaN (a successful parse). X formats are parsed
		/// as hex integers and everything else with NumberStyles.Any; fractions are truncated to
		/// _decimals and the result is divided by _valueScale. Under "P2", "12.345 %" becomes 12.34
		/// / 100 = 0.1234.
		/// </summary>
		private bool TryParseValue(string value, out double result)
		{
			result = 0.0d;

			value = PrepareForParsing(value);

			var isConverted = false;
			if (string.IsNullOrEmpty(value))
			{
				isConverted = true;
				result = double.NaN;
			}
			else
			{
				if (_isHex)
				{
					int tmpValue;
					// Hex text is parsed as a 32-bit int, so it cannot carry a fraction.
					isConverted = int.TryParse(value, NumberStyles.HexNumber, Culture.NumberFormat, out tmpValue);
					if (isConverted)
						result = tmpValue;
				}
				else
				{
					isConverted = double.TryParse(value, NumberStyles.Any, Culture.NumberFormat, out result);

					if (isConverted)
					{
						// The fraction is truncated, not rounded, to _decimals: with 2 decimals,
						// "3.149" gives 3.14.
						var cutedValue = this.CutDecimals(value);

						if (value == "")
						{
							result = 0;
						}
						else
						{
							double cutedResult;
							if (double.TryParse(cutedValue, NumberStyles.Any, Culture.NumberFormat, out cutedResult))
								result = cutedResult;
						}
					}
				}
			}
			if (isConverted)
			{
				result = result / _valueScale;
			}

			return isConverted;
		}
		/// <summary>
		/// Removes percent, per-mille, currency and group symbols, so only sign, digits, separator
		/// and exponent remain; for a culture using "$" and ",", "$1,234" becomes "1234".
		/// </summary>
		private string PrepareForParsing(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			value = value.Replace(_percentSymbol, "");
			value = value.Replace(_perMilleSymbol, "");
			value = value.Replace(_currencySymbol, "");
			value = value.Replace(_numberGroupSeparator, "");
			value = this.ConvertToInvariantNumber(value);

			return value;
		}
		/// <summary>
		/// Keeps the integer part and at most _decimals digits after the decimal separator. The
		/// separator is written only once a digit follows it, so with 0 decimals "7.9" becomes "7".
		/// The first non-digit after the fraction ends the cut and everything from it is kept, so
		/// with 2 decimals "1.2345E3" becomes "1.23E3".
		/// </summary>
		private string CutDecimals(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			value = value.Trim();

			int decimalSeparatorIndex = value.IndexOf(_numberDecimalSeparator);
			
			if (decimalSeparatorIndex < 0)
				return value;

			StringBuilder strBld = new StringBuilder(value.Length);

			strBld.Append(value.Substring(0, decimalSeparatorIndex));

			var resultDecimalCount = _decimals;
			var inputDecimalCount = 0;

			for (int charIndex = decimalSeparatorIndex + _numberDecimalSeparator.Length; 
				charIndex < value.Length; charIndex++)
			{
				char ch = value[charIndex];
				
				if (char.IsDigit(ch))
				{
					inputDecimalCount++;

					if (inputDecimalCount <= resultDecimalCount)
					{
						if (inputDecimalCount == 1)
						{
							strBld.Append(_numberDecimalSeparator);
						}

						strBld.Append(ch);
					}
				}
				else
				{
					strBld.Append(value.Substring(charIndex));

					break;
				}
			}

			return strBld.ToString();
		}
		/// <summary>
		/// char.IsDigit also accepts decimal digits of other scripts; those above '9' are replaced
		/// by the ASCII digit with the same numeric value so culture parsing can read them, e.g. an
		/// Arabic-Indic three becomes '3'.
		/// </summary>
		private string ConvertToInvariantNumber(string str)
		{
			if (string.IsNullOrEmpty(str))
				return str;

			StringBuilder strBld = new StringBuilder(str.Length);

			char ch;
			for (int i = 0; i < str.Length; i++)
			{
				ch = str[i];

				if (char.IsDigit(ch) && ch > '9')
				{
					strBld.Append((char)((int)'0' + (int)char.GetNumericValue(ch)));
				}
				else
				{
					strBld.Append(ch);
				}
			}

			return strBld.ToString();
		}

		/// <summary>
		/// True when substr occurs in str at idx; a null substr compares zero characters.
		/// </summary>
		private static bool SubstrEqual(string substr, string str, int idx)
		{
			return (string.Compare(substr, 0, str, idx, substr != null ? substr.Length : 0) == 0);
		}
		/// <summary>
		/// Maps a caret in the edited text to the re-rendered text by counting digits. The
		/// significant digits before the caret, with leading zeros skipped, are counted, and the
		/// caret goes after the digit with the same count in the new text. For example, "1234" with
		/// the caret at 4 becomes "1,234" under N0; its fourth digit is at index 4, so the caret
		/// goes to 5.
		/// </summary>
		private int GetTranslatedCursorPosition(string originalText, string translatedText, int originalPosition)
		{
			if (string.IsNullOrEmpty(originalText) || string.IsNullOrEmpty(translatedText)
				|| originalPosition == 0)
			{
				return originalPosition;
			}

			int resultPosition = originalPosition;

			// exponent notation not supported
			int translatedTextExpIndex = translatedText.ToUpper().IndexOf("E");
			// If only one of the two texts uses an exponent, the digits do not line up, so the
			// position is kept.
			if ((originalText.ToUpper().IndexOf("E") >= 0) != (translatedTextExpIndex >= 0))
			{
				return originalPosition;
			}

			originalText = originalText.Trim();
			translatedText = translatedText.Trim();

			int originalPositionYet = Math.Min(originalPosition, originalText.Length);
			originalText = originalText.Substring(0, originalPositionYet);
			// The character just before the caret.
			char lastSymbol = originalText[originalPositionYet - 1];

			int originalTextExpIndex = originalText.ToUpper().IndexOf("E");
			// Digit mapping applies only when no exponent precedes the caret; otherwise the
			// original position is returned.
			if (originalTextExpIndex < 0)
			{
				// A caret right after a sign goes after the sign in the new text, or to the start
				// if the sign was dropped.
				if (IsSign(lastSymbol))
				{
					if (!IsSign(translatedText[0]))
					{
						return 0;
					}

					return 1;
				}

				int digitsBeforeCount;
				int digitIndexOfNonNull;
				CalculateDigits(originalText, skipLeadingZeros: true, stopAtDigitCount: -1,
					digitCount: out digitsBeforeCount,
					digitIdx: out digitIndexOfNonNull);

				if (digitsBeforeCount > 0)
				{
					CalculateDigits(translatedText, skipLeadingZeros: true, stopAtDigitCount: digitsBeforeCount,
						digitCount: out digitsBeforeCount,
						digitIdx: out digitIndexOfNonNull);

					// If the new text has fewer significant digits, digitIdx is the last one found
					// and the caret goes after it; if there are none, the original position is
					// kept.
					if (digitIndexOfNonNull >= 0)
					{
						resultPosition = digitIndexOfNonNull + 1;
					}
				}
			}

			return resultPosition;
		}
		private static bool IsSign(char ch)
		{
			return (ch == '+' || ch == '-');
		}

		/// <summary>
		/// Returns the index of the first nonzero digit or of the decimal separator, whichever
		/// comes first; signs and other non-digits are passed over. "-0.05" gives 2 and "0012"
		/// gives 2, and an all-zero string gives its length.
		/// </summary>
		private int SkipLeadingZeros(string str)
		{
			if (string.IsNullOrEmpty(str))
				return 0;

			for (int i = 0; i < str.Length; ++i)
			{
				if (SubstrEqual(_numberDecimalSeparator, str, i))
					return i;

				char ch = str[i];
				if (char.IsDigit(ch) && char.GetNumericValue(ch) != 0.0)
					return i;
			}

			return str.Length;
		}
		/// <summary>
		/// Counts digits from the start, or from after the leading zeros, and returns the count and
		/// the index of the last counted digit. A positive stopAtDigitCount stops at that count, so
		/// digitIdx points at that digit; "1,234" with a stop of 4 gives index 4.
		/// </summary>
		private void CalculateDigits(string str, bool skipLeadingZeros, int stopAtDigitCount,
			out int digitCount, out int digitIdx)
		{
			digitCount = 0;
			digitIdx = -1;

			if (string.IsNullOrEmpty(str))
				return;

			int idx = 0;
			if (skipLeadingZeros)
				idx = this.SkipLeadingZeros(str);

			while (idx < str.Length)
			{
				if (char.IsDigit(str[idx]))
				{
					digitCount++;
					digitIdx = idx;

					if (stopAtDigitCount > 0 && digitCount == stopAtDigitCount)
						return;
				}

				idx++;
			}
		}

		#region Common for controls

		/// <summary>
		/// Changes the visual state of the button visibility.
		/// </summary>
		/// <param name="useTransitions">Indicating whether to use the transition or not.</param>
		protected void ChangeVisualStateButtonsVisibility(bool useTransitions)
		{
			// The two conditions are exclusive, so each call enters exactly one buttons state.
			if (!ShowButtons)
			{
				VisualStateHelper.GoToState(this, "HideButtons",
					useTransitions);
			}
			if (ShowButtons)
			{
				VisualStateHelper.GoToState(this, "ShowButtons",
					useTransitions);
			}
		}
		/// <summary>
		/// Changes the visual state of the common.
		/// </summary>
		/// <param name="useTransitions">Indicating whether to use the transition or not.</param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			// ForceMouseOver shows the hover state without the pointer; the three conditions are
			// exclusive, so exactly one common state is entered.
			if (!IsEnabled)
			{
				VisualStateHelper.GoToState(this, "Disabled",
					useTransitions);
			}
			if (IsEnabled && (IsMouseOver || ForceMouseOver))
			{
				VisualStateHelper.GoToState(this, "MouseOver",
					useTransitions);
			}
			if (IsEnabled && !IsMouseOver && !ForceMouseOver)
			{
				VisualStateHelper.GoToState(this, "Normal",
					useTransitions);
			}
		}
		/// <summary>
		/// Changes the visual state of the focus.
		/// </summary>
		/// <param name="useTransitions">Indicating whether to use the transition or not.</param>
		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			if (!IsFocused)
			{
				VisualStateHelper.GoToState(this, "Unfocused",
					useTransitions);
			}
			if (IsFocused)
			{
				VisualStateHelper.GoToState(this, "Focused",
					useTransitions);
			}
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a culture with formatting settings used to format text.
		/// </summary>
		public CultureInfo Culture
		{
			get { return (CultureInfo)GetValue(CultureProperty); }
			set { SetValue(CultureProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Culture"/> property.
		/// </summary>
		public static readonly DependencyProperty CultureProperty =
			DependencyProperty.Register("Culture", typeof(CultureInfo), typeof(C1NumericBox),
				new PropertyMetadata(CultureInfo.CurrentCulture,
					new PropertyChangedCallback(OnCulturePropertyChanged)));
		/// <summary>
		/// Culture callback. The default culture is the CurrentCulture read once, when the property
		/// is registered, and every instance uses it until Culture is set.
		/// </summary>
		private static void OnCulturePropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			CultureInfo oldValue = (CultureInfo)e.OldValue;
			c.OnCultureChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the value that indicates how to format the content.
		/// </summary>
		/// <remarks>
		/// The default format is "F0".
		/// The accepted formats are standard numeric formats defined in .NET Framework.
		/// </remarks>
		public string Format
		{
			get { return (string)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Format"/> property.
		/// </summary>
		public static readonly DependencyProperty FormatProperty =
			DependencyProperty.Register("Format", typeof(string), typeof(C1NumericBox),
				new PropertyMetadata("F0", new PropertyChangedCallback(OnFormatPropertyChanged)));
		private static void OnFormatPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			string oldValue = (string)e.OldValue;
			c.OnFormatChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the largest value of the range of acceptable values.
		/// </summary>
		public double Maximum
		{
			// Minimum and Maximum have no change callback, so changing them does not re-coerce the
			// current Value; it is checked on the next edit, step or focus loss.
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Maximum"/> property.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(double), typeof(C1NumericBox),
				new PropertyMetadata(double.PositiveInfinity));

		/// <summary>
		/// Gets or sets the smallest value of the range of acceptable values.
		/// </summary>
		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Minimum"/> property.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum", typeof(double), typeof(C1NumericBox),
				new PropertyMetadata(double.NegativeInfinity));

		/// <summary>
		/// Gets or sets the value to increment or decrement the value of the <see cref="C1NumericBox"/>
		/// when the 'Up' or 'Down' key is pressed.
		/// </summary>
		public double Increment
		{
			// In shown units; it is divided by _valueScale before being added to Value.
			get { return (double)GetValue(IncrementProperty); }
			set { SetValue(IncrementProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Increment"/> property.
		/// </summary>
		public static readonly DependencyProperty IncrementProperty =
			DependencyProperty.Register("Increment", typeof(double), typeof(C1NumericBox),
				new PropertyMetadata(1.0));

		/// <summary>
		/// Gets or sets a number that represents the current value.
		/// </summary>
		/// <remarks>Set to <i>double.NaN</i> to represent an empty value.</remarks>
		public double Value
		{
			// Every change goes through OnValuePropertyChanged, which may coerce the value and set
			// it again.
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Value"/> property.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(C1NumericBox),
				new PropertyMetadata(0.0, new PropertyChangedCallback(OnValuePropertyChanged)));
		private static void OnValuePropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			double oldValue = (double)e.OldValue;
			c.OnValueChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets an indicator if the buttons are displayed. 
		/// </summary>
		public bool ShowButtons
		{
			get { return (bool)GetValue(ShowButtonsProperty); }
			set { SetValue(ShowButtonsProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.ShowButtons"/> property.
		/// </summary>
		public static readonly DependencyProperty ShowButtonsProperty =
			DependencyProperty.Register("ShowButtons", typeof(bool), typeof(C1NumericBox),
				new PropertyMetadata(true, new PropertyChangedCallback(OnShowButtonsPropertyChanged)));
		private static void OnShowButtonsPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			c.ChangeVisualStateButtonsVisibility(true);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text in the control can be changed by the user.
		/// </summary>
		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.IsReadOnly"/> property.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(C1NumericBox),
				new PropertyMetadata(new PropertyChangedCallback(OnIsReadOnlyPropertyChanged)));
		private static void OnIsReadOnlyPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			bool oldValue = (bool)e.OldValue;
			c.OnIsReadOnlyChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets a <see cref="TextAlignment"/> value that describes 
		/// how inline content is horizontally aligned within the <see cref="C1NumericBox"/>.
		/// </summary>
		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.TextAlignment"/> property.
		/// </summary>
		public static readonly DependencyProperty TextAlignmentProperty =
			DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(C1NumericBox),
				new PropertyMetadata(TextAlignment.Right));

		/// <summary>
		/// Gets or sets the text contents of a <see cref="C1NumericBox"/>.
		/// </summary>
		internal string Text
		{
			// Reads the inner text box directly, not the Text dependency property.
			get { return GetTextValue(); }
			set { SetValue(TextProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1NumericBox.Text"/> property.
		/// </summary>
		internal static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the position of the first character in the current text selection. 
		/// </summary>
		public int SelectionStart
		{
			// Stored here and applied to the text box by UpdateSelection, so it can be set before
			// the template is loaded.
			get { return (int)GetValue(SelectionStartProperty); }
			set { SetValue(SelectionStartProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.SelectionStart"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionStartProperty =
			DependencyProperty.Register("SelectionStart", typeof(int), typeof(C1NumericBox), new PropertyMetadata(0));

		/// <summary>
		/// Gets or sets a value representing the current text selection.
		/// </summary>
		public int SelectionLength
		{
			get { return (int)GetValue(SelectionLengthProperty); }
			set { SetValue(SelectionLengthProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.SelectionLength"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionLengthProperty =
			DependencyProperty.Register("SelectionLength", typeof(int), typeof(C1NumericBox), new PropertyMetadata(0));

		/// <summary>
		/// Gets or sets an indicator if the Value property can be set to null.
		/// </summary>
		public bool AllowNull
		{
			// When false, a NaN reaching OnValueChanged while coercion is active is replaced by
			// DefaultValue.
			get { return (bool)GetValue(AllowNullProperty); }
			set { SetValue(AllowNullProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.AllowNull"/> property.
		/// </summary>
		public static readonly DependencyProperty AllowNullProperty =
			DependencyProperty.Register("AllowNull", typeof(bool), typeof(C1NumericBox), new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets the time in milliseconds that the buttons wait while being pressed before starting to
		/// call the OnClick method repeatedly.
		/// </summary>
		public int Delay
		{
			get { return (int)GetValue(DelayProperty); }
			set { SetValue(DelayProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Delay"/> property.
		/// </summary>
		public static readonly DependencyProperty DelayProperty =
			DependencyProperty.Register("Delay", typeof(int), typeof(C1NumericBox), new PropertyMetadata(300));

		/// <summary>
		/// Gets or sets the time, in milliseconds, between repeated occurrences of a button being pressed.
		/// </summary>
		public int Interval
		{
			get { return (int)GetValue(IntervalProperty); }
			set { SetValue(IntervalProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.Interval"/> property.
		/// </summary>
		public static readonly DependencyProperty IntervalProperty =
			DependencyProperty.Register("Interval", typeof(int), typeof(C1NumericBox),
				new PropertyMetadata(50,  new PropertyChangedCallback(OnIntervalPropertyChanged)));
		private static void OnIntervalPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			int oldValue = (int)e.OldValue;
			c.OnIntervalChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets content that is displayed in the <see cref="C1NumericBox"/> 
		/// if Value is null or set to <i>double.NaN</i>.
		/// </summary>
		/// <remarks>
		/// <para>Specify a string to display text as the watermark.</para>
		/// <para>Specify a <see cref="System.Windows.Controls.Control"/> to display any custom content as the watermark.</para>
		/// </remarks>
		public object Watermark
		{
			get { return GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1NumericBox.Watermark"/> property.
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty =
			DependencyProperty.Register("Watermark", typeof(object), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets an indicator of whether to allow to change the <see cref="C1NumericBox.Value"/> 
		/// using 'Up' or 'Down' keys.
		/// </summary>
		public bool HandleUpDownKeys
		{
			get { return (bool)GetValue(HandleUpDownKeysProperty); }
			set { SetValue(HandleUpDownKeysProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1NumericBox.HandleUpDownKeys"/> property.
		/// </summary>
		public static readonly DependencyProperty HandleUpDownKeysProperty =
			DependencyProperty.Register("HandleUpDownKeys", typeof(bool), typeof(C1NumericBox), new PropertyMetadata(true));

		/// <summary>
		/// Gets or sets an indicator of whether a value will be checked immediately.
		/// </summary>
		public RangeValidationMode RangeValidationMode
		{
			// The default OnLostFocus lets out-of-range numbers stay while typing and clamps them
			// when the text box loses focus; Instantly reverts such edits at once.
			get { return (RangeValidationMode)GetValue(RangeValidationModeProperty); }
			set { SetValue(RangeValidationModeProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.RangeValidationMode"/> property.
		/// </summary>
		public static readonly DependencyProperty RangeValidationModeProperty =
			DependencyProperty.Register("RangeValidationMode", typeof(RangeValidationMode), typeof(C1NumericBox),
				new PropertyMetadata(RangeValidationMode.OnLostFocus));

		/// <summary>
		/// Gets or sets an indicator if a visual cue is visible during focus.
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.FocusCuesVisibility"/> property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty =
			DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1NumericBox),
				new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Gets or sets an indicator if a visual cue is visible while disabled.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.DisabledCuesVisibility"/> property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
			DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1NumericBox),
				new PropertyMetadata(Visibility.Visible));

		// event ----

		#region Event IsMouseOverChanged.

		/// <summary>
		/// Event.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		private bool _throwIsMouseOverChanged = true;
		/// <summary>
		/// Called from OnPropertyChanged, because IsMouseOver is inherited and has no callback
		/// here; raises IsMouseOverChanged and updates the common visual state.
		/// </summary>
		private static void OnIsMouseOverPropertyChanged(
		  DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			if (c.IsMouseOverChanged != null && c._throwIsMouseOverChanged)
			{
				c.IsMouseOverChanged(c,
					new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
			}
			c.ChangeVisualStateCommon(true);
		}

		#endregion
			
		/// <summary>
		/// Gets or sets the property that forces to change a visual state to "MouseOver".
		/// </summary>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1NumericBox.ForceMouseOver"/> property.
		/// </summary>
		internal static readonly DependencyProperty ForceMouseOverProperty =
			DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1NumericBox),
				new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));
		private static void OnForceMouseOverPropertyChanged(
		  DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			c.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Called from OnPropertyChanged for the control's own IsFocused property.
		/// </summary>
		private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1NumericBox c = d as C1NumericBox;
			c.ChangeVisualStateFocus(true);
		}

		/// <summary>
		/// Gets or sets the <see cref="C1ValidationDecorator"/> style.
		/// </summary>
		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1NumericBox.ValidationDecoratorStyle"/> property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty =
			DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the background color of the <see cref="C1NumericBox"/> when the mouse pointer is over it.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.MouseOverBrush"/> property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the background color of the highlighted text in the <see cref="C1NumericBox"/>.
		/// </summary>
		public Brush SelectionBackground
		{
			get { return (Brush)GetValue(SelectionBackgroundProperty); }
			set { SetValue(SelectionBackgroundProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.SelectionBackground"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionBackgroundProperty =
			DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the <see cref="C1NumericBox"/> foreground color of the highlighted text.
		/// </summary>
		public Brush SelectionForeground
		{
			get { return (Brush)GetValue(SelectionForegroundProperty); }
			set { SetValue(SelectionForegroundProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.SelectionForeground"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionForegroundProperty =
			DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the brush used to paint the insertion point in the <see cref="C1NumericBox"/>.
		/// </summary>
		public Brush CaretBrush
		{
			get { return (Brush)GetValue(CaretBrushProperty); }
			set { SetValue(CaretBrushProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.CaretBrush"/> property.
		/// </summary>
		public static readonly DependencyProperty CaretBrushProperty =
			DependencyProperty.Register("CaretBrush", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the background color of buttons in <see cref="C1NumericBox"/> when the left mouse button is pressed down.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.PressedBrush"/> property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty =
			DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the background color of the <see cref="C1NumericBox"/> when it is in focus.
		/// </summary>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.FocusBrush"/> property.
		/// </summary>
		public static readonly DependencyProperty FocusBrushProperty =
			DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the background color of buttons in <see cref="C1NumericBox"/>.
		/// </summary>
		public Brush ButtonBackground
		{
			get { return (Brush)GetValue(ButtonBackgroundProperty); }
			set { SetValue(ButtonBackgroundProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.ButtonBackground"/> property.
		/// </summary>
		public static readonly DependencyProperty ButtonBackgroundProperty =
			DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1NumericBox), null);

		/// <summary>
		/// Gets or sets the foreground color of buttons in <see cref="C1NumericBox"/>.
		/// </summary>
		public Brush ButtonForeground
		{
			get { return (Brush)GetValue(ButtonForegroundProperty); }
			set { SetValue(ButtonForegroundProperty, value); }
		}
		/// <summary>
		/// Dependency property for <see cref="C1.WPF.C1NumericBox.ButtonForeground"/> property.
		/// </summary>
		public static readonly DependencyProperty ButtonForegroundProperty =
			DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1NumericBox), null);

		#endregion

		#region Ctors + Override methods.

		/// <summary>
		/// Constructor. Creates instance of the class.
		/// </summary>
		public C1NumericBox()
		{
			// The backing fields get usable values before SetCustomDefaultValues runs UpdateFormat
			// and OnCultureChanged.
			_format = string.Empty;
			_valueScale = 1;

			_lastCorrectSymbols = new List<string>();

			this.DefaultStyleKey = typeof(C1NumericBox);

			// Visual states are set without transitions on load, so the control appears in its
			// current state at once.
			Loaded += (a, b) =>
			{
				ChangeVisualStateButtonsVisibility(false);
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);
			};
			this.IsEnabledChanged += (s, a) =>
			{
				ChangeVisualStateCommon(true);
			};

			SetCustomDefaultValues();
		}
		/// <summary>
		/// Constructs automatic template member access for _elementsElements of the C1NumericBox class.
		/// </summary>
		/// <remarks>
		/// If a required template part is missing, an InvalidOperationException is thrown.
		/// </remarks>
		public override void OnApplyTemplate()
		{
			// Problems are gathered by ApplyTemplateHelper.VerifyTemplateChild, with the text part
			// marked required and both buttons optional.
			string errors = string.Empty;
			base.OnApplyTemplate();

			_elementText = GetTemplateChild<C1TextBoxBase>(TextElementName, true, ref errors);
			if (_elementText != null)
				InitializeTextPart();

			_elementIncrease = GetTemplateChild<RepeatButton>(IncreaseElementName, false, ref errors);
			if (_elementIncrease != null)
				InitializeIncreasePart();

			_elementDecrease = GetTemplateChild<RepeatButton>(DecreaseElementName, false, ref errors);
			if (_elementDecrease != null)
				InitializeDecreasePart();

			// Outside design mode a template error throws; in the designer the control stays
			// partly wired and no visual states are applied.
			if (!string.IsNullOrEmpty(errors))
			{
				if (!DesignerProperties.GetIsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
						"Template cannot be applied to C1NumericBox.\nDetails: {0}", errors));
			}
			else
			{
				ChangeVisualStateButtonsVisibility(false);
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);

				OnAfterApplyTemplate();
			}
		}

		/// <summary>
		/// Looks up a named part and records any problem in errors through ApplyTemplateHelper;
		/// returns null when the part is absent or of another type.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject obj = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
				"template part", childName, obj, required, ref errors);
			return obj as T;
		}
		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName,
			bool required, ref string errors) where T : class
		{
			object obj = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
				"resource", resourceName, obj, required, ref errors);
			return obj as T;
		}
		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName,
			bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		/// <summary>
		/// Routes changes of the inherited IsMouseOver and IsFocused properties to the visual state
		/// handlers, since those properties have no callbacks registered here.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == UIElement.IsMouseOverProperty)
				OnIsMouseOverPropertyChanged(this, e);
			else if (e.Property == UIElement.IsFocusedProperty)
				OnIsFocusedPropertyChanged(this, e);
		}

		#endregion
	}
}
