/*
 * Pairs a text box with a label and checks every edit against a number format and a Min–Max range
 * before passing it on. Edits go from the inner TextBox through UcTxtBox_TextChanged, which calls
 * Validate. Valid text is copied to the two-way TextBoxText dependency property and coloured with
 * the changed brush; invalid text turns red and is not copied. Range and units come either from
 * SetValidationValues or from assigning WPFIssTag, which reads the tag definition and a sibling
 * unit tag from the same client. Dependency property callbacks route bound values for text, label,
 * foreground and tag into the inner controls.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace PrireRia.UserControls
{
    /// <summary>
    /// Interaction logic for TextBoxUnit.xaml
    /// </summary>
    public partial class TextBoxUnit : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TextBoxUnit()
        {
            // Must come first, because it creates ucTxtBox and ucLabel from the XAML that the next
            // lines use.
            InitializeComponent();
            ucTxtBox.Foreground = Utils.Utils.defaultBrush; // default color of text box
            // Accepts an optional sign, optional integer digits, an optional point followed by at
            // least one digit, and an optional exponent. So "12", "-3.5", ".5" and "1e-3" match,
            // while "5.", "1,5" and "" do not.
            this.ValidNumber = new System.Text.RegularExpressions.Regex(@"^[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?$"); // regex for numbers
            // With false, every valid edit turns the text to the changed brush. With true, valid
            // text keeps its colour except that red is reset to the default.
            this.DontChangeBrush = false; // setup for setting different color to textbox (grey)
        }

        /// <summary>
        /// PropertyChanged event for notify property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private System.Text.RegularExpressions.Regex ValidNumber; // regex for numbers

        /// <summary>
        /// The getter returns this field, not the dependency property value.
        /// </summary>
        private PrireRia.ISS.WPFIssTag tag = null; // tag to display
        /// <summary>
        /// Wpf Iss Tag to display in text box
        /// </summary>
        public PrireRia.ISS.WPFIssTag WPFIssTag 
        {   get {   return tag; }
            set 
            {
                tag = value;
                // SetValue runs ChangeTag, which calls UpdateTag and so this setter again with the
                // same value. That second SetValue changes nothing, so the recursion stops after
                // one extra pass.
                this.SetValue(WpfIssTagProperty, value);

                // Without a tag and a client, Min, Max, UnitType and GlobalUnit keep their
                // previous values.
                if ((tag != null) && (WPFIssTag.Client != null))
                {
                    this.min = value.Definition.Minimum;
                    this.max = value.Definition.Maximum;

                    // we assume that Un tag name is TagName without G_xx and Un
                    string UnTagName = WPFIssTag.Name.Substring(0, (WPFIssTag.Name.Length - 3)) + "Un";
                 
                    // The unit tag name drops the last three characters of the tag name and
                    // appends "Un", so "Speed_G1" looks for "SpeedUn". If no such tag exists
                    // (index -1) or it has no value, UnitType keeps its previous value.
                    int idxU = WPFIssTag.Client.Tags.FindIndexByName(UnTagName);
                    if ((idxU != -1) && (WPFIssTag.Client.Tags[idxU].Value != null))
                        this.unit = WPFIssTag.Client.Tags[idxU].Value.ToString();

                    // GlobalUnit comes from the client's tag collection, not from the tag itself.
                    this.globalUnit = value.Client.Tags.Unit;
                }
                this.NotifyPropertyChanged("WPFIssTag"); // notify that property changed
            } // set
          } // WPFIssTag

        private float min; // minimum value
        /// <summary>
        /// Minimum value for tag
        /// </summary>
        public float Min
        {
            // Changing Min or Max affects only the next Validate call. The current text keeps its
            // colour until it is edited again.
            get { return min; }
            set { min = value; }
        } // Min

        private float max; // maximum value
        /// <summary>
        ///  Maximum value for tag
        /// </summary>
        public float Max
        {
            get { return max; }
            set { max = value; }
        }

        private string globalUnit;  // global unit (SI, US, etc)
        /// <summary>
        /// Global unit (SI,US, etc.)
        /// </summary>
        public string GlobalUnit
        {
            get { return globalUnit; }
            set { globalUnit = value; }
        } // end Unit

        /// <summary>
        /// The value "String" turns off the number format check in Validate.
        /// </summary>
        private string unit; // varibale for unit
        /// <summary>
        /// unit type
        /// </summary>
        public string UnitType
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// Text of TextBox
        /// </summary>
        public string Text 
        { 
            get { return ucTxtBox.Text; } 
            set 
            { 
                // Writing the inner box raises its TextChanged, so text set here is validated and,
                // if valid, copied to TextBoxText just like typed input.
                ucTxtBox.Text = value;
                this.NotifyPropertyChanged("Text"); // notify that text changed
            } 
        } // end Text

        /// <summary>
        /// Returns text of TextBox
        /// </summary>
        public String TextBoxText
        {
            get { return (String)GetValue(TextBoxTextProperty); }
            set 
            { 
                // This property binds two-way by default, so the value also reaches the bound
                // source. A changed value reaches the inner box through ChangeTextBoxText.
                SetValue(TextBoxTextProperty, value);
                this.NotifyPropertyChanged("TextBoxText"); // notify that text changed
            }
        } // End TextBoxText


        /// <summary>
        /// Get/Set foreground of TextBox
        /// </summary>
        public Brush TextBoxForeground
        {
            get { return (Brush)GetValue(TextBoxForegroundProperty); }
            set 
            { 
                // ChangeTextBoxForeground applies the brush to the inner box.
                SetValue(TextBoxForegroundProperty, value);
                this.NotifyPropertyChanged("TextBoxForeground"); // notify that foreground changed
            }
        } // end TextBoxForeground

        /// <summary>
        ///  Set/Get TextBox height
        /// </summary>
        public double TextBoxHeight
        {
            // This and the following size, border, background and margin properties are plain CLR
            // wrappers over the inner controls. They can be set in code or XAML but cannot be
            // binding targets.
            get { return ucTxtBox.Height; }
            set 
            { 
                ucTxtBox.Height = value;
            }
        } // end TextBoxHeight

        /// <summary>
        /// Set/Get TextBox width
        /// </summary>
        public double TextBoxWidth
        {
            get { return ucTxtBox.Width; }
            set 
            { 
                ucTxtBox.Width = value;
            }
        } // end TextBoxWidth

        /// <summary>
        /// Set/Get TextBox border
        /// </summary>
        public Brush TextBoxBorder
        {
            get { return ucTxtBox.BorderBrush; }
            set 
            { 
                ucTxtBox.BorderBrush = value;
            }
        } // end TextBoxBorder

        /// <summary>
        ///  Set/Get TextBox border thickness
        /// </summary>
        public Thickness TextBoxThickness
        {
            get { return ucTxtBox.BorderThickness; }
            set 
            { 
                ucTxtBox.BorderThickness = value;
            }
        } // end TextBoxThickness

        /// <summary>
        /// Set/Get TextBox background
        /// </summary>
        public Brush TextBoxBackground
        {
            get { return ucTxtBox.Background; }
            set 
            { 
                ucTxtBox.Background = value;
            }
        } // end TextBoxBackground

        /// <summary>
        /// Set/Get TextBox margin
        /// </summary>
        public Thickness TextBoxMargin
        {
            get { return ucTxtBox.Margin; }
            set 
            { 
                ucTxtBox.Margin = value;
            }
        } // TextBoxMargin   

        /// <summary>
        /// Label text
        /// </summary>
        public String LabelText
        {
            get { return (String)GetValue(LabelTextProperty); }
            set 
            { 
                SetValue(LabelTextProperty, value);
                this.NotifyPropertyChanged("LabelText"); // notify that text changed
            }
        } // end LabelText

        /// <summary>
        ///  Set/GetLabelHeight
        /// </summary>
        public double LabelHeight
        {
            get { return ucLabel.Height; }
            set 
            { 
                ucLabel.Height = value;
            }
        } // end LabelHeight

        /// <summary>
        ///  Set/Get DontChange
        /// </summary>
        public bool DontChangeBrush { get; set; }

        /// <summary>
        /// Set/Get Label width
        /// </summary>
        public double LabelWidth
        {
            get { return ucLabel.Width; }
            set 
            { 
                ucLabel.Width = value;
            }
        } // end LabelWidth

        /// <summary>
        /// Set/Get Label margin
        /// </summary>
        public Thickness LabelMargin
        {
            get { return ucLabel.Margin; }
            set 
            { 
                ucLabel.Margin = value;
            }
        } // end LabelMargin


        /// <summary>
        /// Set/Get TextBox read-only
        /// </summary>
        public bool IsReadOnly
        {
            // Read-only text cannot be typed into, but text set through Text or TextBoxText is
            // still validated and coloured.
            get { return ucTxtBox.IsReadOnly; }
            set { ucTxtBox.IsReadOnly = value; }
        } // end IsReadOnly

        /// <summary>
        /// Sets validation values of parameter
        /// </summary>
        /// <param name="inMin">minimum value</param>
        /// <param name="inMax">maximum value</param>
        /// <param name="inUnit">unit - local</param>
        /// <param name="inGlobalUnit">unit - global</param>
        public void SetValidationValues(float inMin, float inMax, string inUnit, string inGlobalUnit)
        {
            // Overwrites whatever a WPFIssTag assignment set; the later of the two wins. Nothing
            // is revalidated here.
            this.min = inMin;
            this.max = inMax;
            this.unit = inUnit;
            this.globalUnit = inGlobalUnit;
        } // end SetValidationValues(float inMin, float inMax, string inUnit, string inGlobalUnit)

        /// <summary>
        /// Validate new value if is in range and proper format
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>ValidationResult</returns>
        public ValidationResult Validate(Object value) // check if value is in correct format
        {
            // Starts as success, so an empty string, or any text when UnitType is "String", is
            // judged only by the range check below, using a value of 0.
            ValidationResult result = new ValidationResult(true, null); // success
            Double localValue = 0.0; // set value to 0
            float localMin = min;  // set local min & max to separate values to prevent change of min & max
            float localMax = max;

            try 
            {
                // A null value, or one that is not a string, throws here. The catch logs it and
                // returns an invalid result.
                if (((string)value).Length > 0)
                {
                    if (unit != "String")
                    {
                        if (!(this.ValidNumber.IsMatch((string)value))) // use regular expression to check if entered value is double
                        {
                            result = new ValidationResult(false, "Please enter number in valid format."); // fails if invalid
                        }
                        // Parses with the invariant culture, matching the point the format check
                        // accepts. If parsing fails, for example because "1e999" overflows,
                        // localValue stays 0.
                        Double.TryParse((string)value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out localValue); // convert to double
                    }
                }
            
            }
            catch ( Exception e )
            {
                // Any exception, including a failed cast, ends validation as invalid, with the
                // exception message appended to the error text.
                Utils.Utils.WriteException(e, ""); // write to log

                min = localMin;
                max = localMax;
                 
                return new ValidationResult(false, "Illegalcharactersor" + e.Message); ;
            }


            // When Min equals Max, as both do at 0 before any range is set, no range check runs
            // and the format result stands. Otherwise the parsed value decides: with Min 0 and Max
            // 10, "12.5" fails with "Please enter0 - 10." and "7" passes.
            if ((min != max) && result.IsValid)
            {
                if ((localValue >= min) && (localValue <= max))
                {
                    result = new ValidationResult(true, null);
                }
                else
                {
                    result = new ValidationResult(false, "Please enter" + min.ToString() + " - " + max.ToString() + ".");
                }
            }
            min = localMin;
            max = localMax;

            return result; // return value
        } // Validate

        #region Dependency properties

        /// <summary>
        /// TextBoxText property
        /// </summary>
        public static readonly DependencyProperty TextBoxTextProperty =
        DependencyProperty.Register("TextBoxText", typeof(String), typeof(TextBoxUnit),
            new FrameworkPropertyMetadata
            (
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(ChangeTextBoxText),
                new CoerceValueCallback(CoerceChangeTextBoxText)
            )
        ); // TextBoxText





        /// <summary>
        /// WPFIssTag property
        /// </summary>
        private static readonly DependencyProperty WpfIssTagProperty =
        DependencyProperty.Register("WPFIssTag", typeof(PrireRia.ISS.WPFIssTag), typeof(TextBoxUnit),
            new FrameworkPropertyMetadata
            (
                new PropertyChangedCallback(ChangeTag)           
            )
        ); // WPFIssTag

        /// <summary>
        /// Runs when the bound tag changes and hands the new tag to the WPFIssTag setter, which
        /// reads the range and units.
        /// </summary>
        private static void ChangeTag(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((TextBoxUnit)source).UpdateTag((PrireRia.ISS.WPFIssTag)e.NewValue);
        }

        /// <summary>
        ///  LabelText property
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
        DependencyProperty.Register("LabelText", typeof(String), typeof(TextBoxUnit),
            new FrameworkPropertyMetadata
            (
                new PropertyChangedCallback(ChangeLabelText)
            )
        ); // LabelText

        private static void ChangeLabelText(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // A null label is ignored, so the label keeps its previous content.
            if (e.NewValue != null)
            {
                ((TextBoxUnit)source).UpdateLabelText(e.NewValue.ToString());
            } // nevalue != null
        } // ChangeLabelText

   
        /// <summary>
        /// used to Change Foreground
        /// </summary>
        public static readonly DependencyProperty TextBoxForegroundProperty =
        DependencyProperty.Register("TextBoxForeground", typeof(Brush), typeof(TextBoxUnit),
            new FrameworkPropertyMetadata
            (
                new PropertyChangedCallback(ChangeTextBoxForeground)
            )
        ); // Foreground

        private static void ChangeTextBoxForeground(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Null values, or values whose text form is empty, are ignored and the current
            // foreground stays.
            if ((e.NewValue != null) && (e.NewValue.ToString() != String.Empty))
            {
                // A solid brush is turned into its text form and parsed back, giving a new brush
                // of the same colour. Other brushes are passed on as they are.
                Brush newBrush = (e.NewValue is SolidColorBrush) ? new BrushConverter().ConvertFromString(e.NewValue.ToString()) as SolidColorBrush : e.NewValue as Brush;
                
                ((TextBoxUnit)source).UpdateTextBoxForeground(newBrush);
            }
        } // ChangeTextBoxForeground

        /// <summary>
        /// used to validate text of textbox    
        /// </summary>
        private static bool ValidateTextBoxText(object value)
        {
            return (true);
        } // ValidateTextBoxText

        /// <summary>
        /// used to coerce text of textbox
        /// </summary>
        private static object CoerceChangeTextBoxText(DependencyObject sender, object basevalue)
        {
            // Returns the value unchanged, so no coercion takes place.
            return (basevalue);
        } // CoerceChangeTextBoxText

        /// <summary>
        /// used to Change text of textbox
        /// </summary>
        private static void ChangeTextBoxText(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // A null value leaves the inner box's text unchanged.
            if (e.NewValue != null)
            {
                ((TextBoxUnit)source).UpdateTextBoxText(e.NewValue.ToString());
            } // newvalue != null
        } // ChangeTextBoxText

        #endregion properties

        /// <summary>
        /// Update Tag value
        /// </summary>
        /// <param name="newTag">new Tag value</param>
        private void UpdateTag(PrireRia.ISS.WPFIssTag newTag)
        {
            this.WPFIssTag = newTag;
        }

        /// <summary>
        /// Update label text
        /// </summary>
        /// <param name="newText">new Label text</param>
        private void UpdateLabelText(String newText)
        {
            // The label shows the text as its content.
            this.ucLabel.Content = newText;
            // notify label text changed
            this.NotifyPropertyChanged("LabelText"); 
        }

        /// <summary>
        /// Update Textbox text
        /// </summary>
        /// <param name="newText">new text</param>
        private void UpdateTextBoxText(String newText)
        {
            // Writing the inner box raises its TextChanged. A value pushed in from a binding is
            // therefore validated and coloured like typed input, and gets the changed brush unless
            // DontChangeBrush is true.
            this.ucTxtBox.Text = newText;
            // notify textbox text changed
            this.NotifyPropertyChanged("TextBoxText"); 
        }


        /// <summary>
        /// Update Textbox foreground color
        /// </summary>
        /// <param name="newBrush">brush containing new color</param>
        private void UpdateTextBoxForeground(Brush newBrush)
        {
            this.ucTxtBox.Foreground = newBrush;
            // notify foreground changed
            NotifyPropertyChanged("TextBoxForeground"); 
        }

        /// <summary>
        ///  work as sender
        /// </summary>
        /// <param name="sender">textbox</param>
        /// <param name="e">event</param>
        private void UcTxtBox_TextChanged(object sender, TextChangedEventArgs e) // procedure to process text changed
        {
            // Exceptions are logged and swallowed, so a failing edit never propagates out of the
            // event.
            try
            {
                    // Only valid text reaches TextBoxText and its bound source. Invalid text stays
                    // visible in the box while the source keeps the last valid value.
                    if (Validate(ucTxtBox.Text).IsValid)
                    {
                        TextBoxText = ucTxtBox.Text;
                        // The comparison works by reference, because invalid text is always given
                        // the shared Brushes.Red instance.
                        if (ucTxtBox.Foreground == Brushes.Red)
                        {
                            ucTxtBox.Foreground = Utils.Utils.defaultBrush;
                        }
                        // With DontChangeBrush false, valid text always ends in the changed brush,
                        // whatever colour the reset above left.
                        if (DontChangeBrush == false)
                        {
                            ucTxtBox.Foreground = Utils.Utils.changedBrush;
                        } // end DontChange
                    }
                    else
                    {
                        ucTxtBox.Foreground = Brushes.Red; // if entered value is wrong highlight text box in red
                    }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            } // catch
        } // end UcTxtBox_TextChanged

        #region Private Methods

        /// <summary>
        /// Notifies the property changes.
        /// </summary>
        /// <param name="info">The property.</param>
        private void NotifyPropertyChanged(string info)
        {
            // Does nothing when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion Private Methods

} // TextBoxUnit
} // Namespace
