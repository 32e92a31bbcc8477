using System;

namespace C1.WPF {
    /// <summary>
    /// Provides data for the <see cref="C1MaskedTextBox.MaskedTextChanged"/> event.
    /// </summary>
    public class MaskedTextChangedEventArgs : EventArgs{
        private readonly string _oldText;
        private readonly string _newText;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskedTextChangedEventArgs"/> class using the specified values.
        /// </summary>
        /// <param name="newText">The new text</param>
        /// <param name="oldText">The old text</param>
        public MaskedTextChangedEventArgs(string newText, string oldText) {
            this._newText = newText;
            this._oldText = oldText;
        }

        /// <summary>
        /// Gets the old value of the <see cref="C1MaskedTextBox.Text"/> property.
        /// </summary>
        public string OldText {
            get { return this._oldText; }
        }

        /// <summary>
        /// Gets the new value of the <see cref="C1MaskedTextBox.Text"/> property.
        /// </summary>
        public string NewText {
            get { return this._newText; }
        }
    }
}
