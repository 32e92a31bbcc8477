using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF {
    /// <summary>
    /// The <see cref="C1MaskedTextBox"/> control represents a Windows masked text box control.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Always)]
    [System.ComponentModel.LicenseProviderAttribute()]
    public class C1MaskedTextBox : C1TextBoxBase {
        private readonly TokenizedMask _tokenizedMask = new TokenizedMask();

        private IList<string> _prevTextSymbols = new List<string>();

        private int _lastCorrectCursorPosition;

        private Flags _flags;

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(C1MaskedTextBox),
            new PropertyMetadata(OnValuePropertyChanged));

        /// <summary>
        /// Identifies the Mask dependency property.
        /// </summary>
        public static readonly DependencyProperty MaskProperty =
             DependencyProperty.Register("Mask", typeof(string), typeof(C1MaskedTextBox),
            new PropertyMetadata(OnMaskPropertyChanged));

        /// <summary>
        /// Identifies the PromptChar dependency property.
        /// </summary>
        public static readonly DependencyProperty PromptCharProperty =
             DependencyProperty.Register("PromptChar", typeof(char), typeof(C1MaskedTextBox),
            new PropertyMetadata(OnPromptCharPropertyChanged));

        /// <summary>
        /// Identifies the TextMaskFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty TextMaskFormatProperty =
             DependencyProperty.Register("TextMaskFormat", typeof(MaskFormat), typeof(C1MaskedTextBox),
            new PropertyMetadata(OnTextMaskFormatPropertyChanged));

        /// <summary>
        /// Identifies the ReplaceMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ReplaceModeProperty =
             DependencyProperty.Register("ReplaceMode", typeof(bool), typeof(C1MaskedTextBox),
            new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MaskedTextBox"/> class.
        /// </summary>
        public C1MaskedTextBox() {
            this.DefaultStyleKey = typeof(C1TextBoxBase);
            SetCustomDefaultValues();
        }

        private void SetCustomDefaultValues() {
            this.Culture = System.Globalization.CultureInfo.CurrentCulture;

            this.PromptChar = '_';

            this.SelectionChanged += new RoutedEventHandler(C1MaskedTextBox_SelectionChanged);
            this.TextMaskFormat = MaskFormat.IncludePrompt;
        }

        /// <summary>
        /// Returns <c>true</c> if the mask is valid.
        /// </summary>
        public bool IsValid {
            get { return this._tokenizedMask.GetIsValid(); }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="Text"/> property changes.
        /// </summary>
        public event MaskedTextChangedEventHandler MaskedTextChanged;

        /// <summary>
        /// The value of the input text when the mask excludes prompts and literals.
        /// You can specify the value of this property at design time 
        /// by using the <i>Properties</i> window in a Visual Studio Windows Forms designer, or at run time by assigning the value to this property.
        /// Such changes to the value will be reflected in the masked text box control by displaying that value in the appropriately masked manner; 
        /// for example, if the value is a zip code and the mask excludes prompts and literals, 
        /// the value "12345" is displayed as "12345-    " in the masked text box control because the mask appends the extra 4 prompt underscore characters ("_") to the value. 
        /// Similarly, the value's length after masking ("12345-    ") is 10, which is appropriately reported by the masked text box Length property.
        /// </summary>
        public void UpdateValue() {
        }

        #region internal properties
        internal System.Globalization.CultureInfo Culture {
            get { return _tokenizedMask.Culture; }
            set {
                if (_tokenizedMask.Culture != value) {
                    _tokenizedMask.Culture = value;
                    UpdateText(0, true);
                }
            }
        }
        #endregion

        #region event handlers
        private void OnMaskChanged(string old) {
            bool wasEmpty = this._tokenizedMask.IsEmpty;
            String prevContent = CompositeTextUtils.ConvertSymbolListToString(
                this._tokenizedMask.GetTextSymbols(
                    MaskFormat.IncludePrompt, true)).TrimEnd(new char[] { ' ' });
            this._tokenizedMask.UpdateMask(CompositeTextUtils.ConvertToSymbolList(Mask), true);
            UpdatePromptFromMask();
            if (!wasEmpty && this._tokenizedMask.IsEmpty) {
                Text = prevContent;
            } else {
                if (wasEmpty && !_tokenizedMask.IsEmpty) {
                    int pos;
                    _tokenizedMask.ProcessTextChange(0, null, CompositeTextUtils.ConvertToSymbolList(Text), 0, false, out pos);
                }
                UpdateText(0, true);
            }
        }

        private void OnPromptCharChanged(char old) {
            if (GetFlag(Flags.IgnorePromptChange)) return;
            this._tokenizedMask.PromptPresenter = this.PromptChar.ToString();
            UpdateText(0, true);
        }

        private void OnTextMaskFormatChanged(MaskFormat old) {
            UpdateValueProperty();
        }

        private void OnValueChanged(string old) {
            if (GetFlag(Flags.IgnoreValueChange)) return;
            Text = Value ?? "";
        }

        internal override void OnWatermarkChanged(object oldValue) {
            base.OnWatermarkChanged(oldValue);
            UpdateIsWatermarked();
        }

        protected override bool GetIsWatermarked() {
            if (!IsFocused && (_tokenizedMask.IsEmpty ? string.IsNullOrEmpty(Text) : _tokenizedMask.GetTextSymbols(MaskFormat.ExcludePromptAndLiterals).Count == 0) && Watermark != null) {
                return Watermark.ToString().Length > 0;
            }
            return false;
        }

        internal override void OnTextTranslation() {
            base.OnTextTranslation();
            if (GetFlag(Flags.IgnoreTextChange)) return;
            ProcessTextChangeAndUpdate();
        }
        #endregion

        #region methods
        /// <summary>
        /// Fires the MaskedTextChanged event.
        /// </summary>
        protected virtual void OnMaskedTextChanged(MaskedTextChangedEventArgs e) {
            if (MaskedTextChanged != null) {
                MaskedTextChanged(this, e);
            }
        }

        private C1MaskedTextBox.TextProcessingInfo ProcessTextChange() {
            bool toReplaceMode = this.ReplaceMode;
            if (this._tokenizedMask.IsEmpty) {
                return new C1MaskedTextBox.TextProcessingInfo(this.Text, this.SelectionStart, true);
            }
            IList<string> symbols = CompositeTextUtils.ConvertToSymbolList(this.Text);
            TextChangeInfo change = CompositeTextUtils.GetTextChange(this._prevTextSymbols, symbols, this.SelectionStart);
            List<string> removed = new List<string>();
            List<string> added = new List<string>();
            int removedLen = 0;
            int minLen = Math.Min(change.AddedLength, change.RemovedLength);
            int i;
            for (i = change.Offset; i < change.Offset + minLen; i++) {
                removed.Add(symbols[i]);
            }
            if (change.AddedLength > change.RemovedLength) {
                int k = change.Offset + minLen;
                int len = change.AddedLength - change.RemovedLength;
                for (i = k; i < k + len; i++) {
                    added.Add(symbols[i]);
                }
            } else {
                removedLen = change.RemovedLength - change.AddedLength;
            }

            int position = this.SelectionStart;
            int pos;
            bool result = this._tokenizedMask.ProcessTextChange(change.Offset, removed, added, removedLen, toReplaceMode, out pos);

            return new C1MaskedTextBox.TextProcessingInfo(
                CompositeTextUtils.ConvertSymbolListToString(
                    this._tokenizedMask.GetTextSymbols()),
                    pos,
                result);
        }

        private void ProcessTextChangeAndUpdate() {
            C1MaskedTextBox.TextProcessingInfo info = this.ProcessTextChange();
            UpdateText(info.CursorPosition, info.IsSuccess);
        }

        private void UpdateText(int cursorPosition, bool success) {
            MaskedTextChangedEventArgs args = null;
            string oldText = CompositeTextUtils.ConvertSymbolListToString(this._prevTextSymbols);
            if (_tokenizedMask.IsEmpty) {
                _prevTextSymbols = CompositeTextUtils.ConvertToSymbolList(Text);
                if (oldText != Text) {
                    args = new MaskedTextChangedEventArgs(Text, oldText);
                }
                UpdateValueProperty();
            } else {
                int oldIndex = SelectionStart;
                SetFlag(Flags.IgnoreTextChange, true);
                try{
                    IList<string> symbols = this._tokenizedMask.GetTextSymbols();
                    String content = CompositeTextUtils.ConvertSymbolListToString(symbols);
                    if (Text != content) {
                        Text = content;
                        if (!success) {
                            SelectionStart = _lastCorrectCursorPosition;
                        } else {
                            if (oldIndex != 0 && cursorPosition >= 0)
                                SelectionStart = cursorPosition;
                            _lastCorrectCursorPosition = SelectionStart;
                        }
                    }
                
                    _prevTextSymbols = symbols;
                    if (oldText != content) {
                        args = new MaskedTextChangedEventArgs(content, oldText);
                    }
                    UpdateValueProperty();
                }
                finally{
                    SetFlag(Flags.IgnoreTextChange, false);
                }
            }
            if (args != null) {
                OnMaskedTextChanged(args);
            }
        }

        private void UpdateValueProperty() {
            SetFlag(Flags.IgnoreValueChange, true);
            try {
                string newText = _tokenizedMask.IsEmpty ? Text : CompositeTextUtils.ConvertSymbolListToString(_tokenizedMask.GetTextSymbols(TextMaskFormat));
                if (Value != newText) {
                    Value = newText;
                }
            } finally {
                SetFlag(Flags.IgnoreValueChange, false);
            }
        }

        private void UpdatePromptFromMask() {
            if (_tokenizedMask.PromptPresenter[0] == this.PromptChar) return;
            SetFlag(Flags.IgnorePromptChange, true);
            try {
                this.PromptChar = _tokenizedMask.PromptPresenter[0];
            } finally {
                SetFlag(Flags.IgnorePromptChange, false);
            }
        }

        void C1MaskedTextBox_SelectionChanged(object sender, RoutedEventArgs e) {
            this._lastCorrectCursorPosition = SelectionStart;
        }

        private bool GetFlag(Flags flag) {
            return (_flags & flag) == flag;
        }

        private void SetFlag(Flags flag, bool on) {
            if (on) {
                _flags |= flag;
            } else {
                _flags &= ~flag;
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the value of the input text when the mask excludes prompts and literals.
        /// </summary>
        public string Value {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValuePropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            C1MaskedTextBox target = d as C1MaskedTextBox;
            string oldValue = (string)e.OldValue;
            target.OnValueChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the input mask for the <see cref="C1MaskedTextBox"/> control.
        /// </summary>
        public string Mask {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        private static void OnMaskPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            C1MaskedTextBox target = d as C1MaskedTextBox;
            string oldValue = (string)e.OldValue;
            target.OnMaskChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the character used to show the placeholders in the masked text box control.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.CharConverter))]
        public char PromptChar {
            get { return (char)GetValue(PromptCharProperty); }
            set { SetValue(PromptCharProperty, value); }
        }

        private static void OnPromptCharPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            C1MaskedTextBox target = d as C1MaskedTextBox;
            char oldValue = (char)e.OldValue;
            target.OnPromptCharChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value indicating whether prompts, literals and mask characters are returned as part of the test.
        /// </summary>
        public MaskFormat TextMaskFormat {
            get { return (MaskFormat)GetValue(TextMaskFormatProperty); }
            set { SetValue(TextMaskFormatProperty, value); }
        }

        private static void OnTextMaskFormatPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            C1MaskedTextBox target = d as C1MaskedTextBox;
            MaskFormat oldValue = (MaskFormat)e.OldValue;
            target.OnTextMaskFormatChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text in the control will be overwritten when typing.
        /// </summary>
        public bool ReplaceMode {
            get { return (bool)GetValue(ReplaceModeProperty); }
            set { SetValue(ReplaceModeProperty, value); }
        }
        #endregion

        private class TextProcessingInfo {
            public TextProcessingInfo(string text, int cursorPosition, bool isSuccess) {
                Text = text;
                CursorPosition = cursorPosition;
                IsSuccess = isSuccess;
            }

            public string Text { get; private set; }

            public int CursorPosition { get; private set; }

            public bool IsSuccess { get; private set; }
        }

        private enum Flags {
            IgnoreTextChange = 1,
            IgnoreValueChange = 2,
            IgnorePromptChange = 32,
            LASTCOMMON = 2,
        }
    }
}
