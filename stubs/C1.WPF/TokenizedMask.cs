// Stand-in for the control library's TokenizedMask (C1.WPF), the mask engine of C1MaskedTextBox, which no file of the project holds.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// An input mask split into tokens (literals and editable positions) with the text typed into it.
    /// Mask characters: 0 digit, 9 digit or space (optional), # digit, space, + or - (optional),
    /// L letter, ? letter (optional), A letter or digit, a letter or digit (optional), &amp; any character,
    /// C any character (optional), &gt; upper case, &lt; lower case, | case as typed, \ escapes the next character,
    /// . , : / $ the culture's decimal, group, time, date and currency symbols; anything else is a literal.
    /// </summary>
    internal class TokenizedMask
    {
        private class Token
        {
            public string Literal;
            public char Kind;
            public int Case;
            public string Value;

            public bool IsLiteral { get { return Literal != null; } }

            public bool IsRequired { get { return "0LA&".IndexOf(Kind) >= 0; } }
        }

        private List<Token> _tokens = new List<Token>();
        private IList<string> _mask = new List<string>();
        private CultureInfo _culture = CultureInfo.CurrentCulture;

        public TokenizedMask()
        {
            PromptPresenter = "_";
        }

        public string PromptPresenter { get; set; }

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                _culture = value ?? CultureInfo.CurrentCulture;
                UpdateMask(_mask, true);
            }
        }

        public bool IsEmpty
        {
            get { return _tokens.Count == 0; }
        }

        /// <summary>
        /// Parses a new mask; with <paramref name="keepText"/> the typed characters are placed into it again.
        /// </summary>
        public void UpdateMask(IList<string> mask, bool keepText)
        {
            var typed = new List<string>();
            if (keepText)
                foreach (Token t in _tokens)
                    if (!t.IsLiteral && t.Value != null) typed.Add(t.Value);

            _mask = mask ?? new List<string>();
            _tokens = new List<Token>();
            int letterCase = 0;
            for (int i = 0; i < _mask.Count; i++)
            {
                string s = _mask[i];
                char c = s.Length == 1 ? s[0] : '\0';
                switch (c)
                {
                    case '\\':
                        if (i + 1 < _mask.Count) _tokens.Add(new Token { Literal = _mask[++i] });
                        break;
                    case '>': letterCase = 1; break;
                    case '<': letterCase = -1; break;
                    case '|': letterCase = 0; break;
                    case '.': _tokens.Add(new Token { Literal = _culture.NumberFormat.NumberDecimalSeparator }); break;
                    case ',': _tokens.Add(new Token { Literal = _culture.NumberFormat.NumberGroupSeparator }); break;
                    case ':': _tokens.Add(new Token { Literal = _culture.DateTimeFormat.TimeSeparator }); break;
                    case '/': _tokens.Add(new Token { Literal = _culture.DateTimeFormat.DateSeparator }); break;
                    case '$': _tokens.Add(new Token { Literal = _culture.NumberFormat.CurrencySymbol }); break;
                    case '0': case '9': case '#': case 'L': case '?': case 'A': case 'a': case '&': case 'C':
                        _tokens.Add(new Token { Kind = c, Case = letterCase });
                        break;
                    default:
                        _tokens.Add(new Token { Literal = s });
                        break;
                }
            }

            int pos = 0;
            foreach (string symbol in typed)
            {
                int k = NextEditable(pos);
                while (k >= 0 && Accept(_tokens[k], symbol) == null) k = NextEditable(k + 1);
                if (k < 0) break;
                _tokens[k].Value = Accept(_tokens[k], symbol);
                pos = k + 1;
            }
        }

        /// <summary>
        /// True when every required position holds a character.
        /// </summary>
        public bool GetIsValid()
        {
            foreach (Token t in _tokens)
                if (!t.IsLiteral && t.IsRequired && t.Value == null) return false;
            return true;
        }

        public IList<string> GetTextSymbols()
        {
            return GetTextSymbols(MaskFormat.IncludePromptAndLiterals, false);
        }

        public IList<string> GetTextSymbols(MaskFormat format)
        {
            return GetTextSymbols(format, false);
        }

        /// <summary>
        /// The text in the given format; with <paramref name="promptAsSpace"/> empty positions show a space.
        /// </summary>
        public IList<string> GetTextSymbols(MaskFormat format, bool promptAsSpace)
        {
            bool prompts = format == MaskFormat.IncludePrompt || format == MaskFormat.IncludePromptAndLiterals;
            bool literals = format == MaskFormat.IncludeLiterals || format == MaskFormat.IncludePromptAndLiterals;
            var result = new List<string>();
            foreach (Token t in _tokens)
            {
                if (t.IsLiteral)
                {
                    if (literals) result.Add(t.Literal);
                }
                else if (t.Value != null)
                    result.Add(t.Value);
                else if (prompts)
                    result.Add(promptAsSpace ? " " : PromptPresenter);
            }
            return result;
        }

        /// <summary>
        /// Applies an edit of the shown text: at <paramref name="offset"/> the symbols <paramref name="replaced"/> overwrite
        /// positions, then <paramref name="added"/> are inserted (typed over in replace mode) and <paramref name="removedLength"/>
        /// positions are deleted. Returns false, leaving the text as it was, when a symbol doesn't fit the mask.
        /// <paramref name="position"/> is the cursor position after the edit.
        /// </summary>
        public bool ProcessTextChange(int offset, IList<string> replaced, IList<string> added, int removedLength, bool replaceMode, out int position)
        {
            string[] before = new string[_tokens.Count];
            for (int i = 0; i < _tokens.Count; i++) before[i] = _tokens[i].Value;

            position = offset;
            bool ok = true;
            if (replaced != null)
                foreach (string symbol in replaced)
                    if (ok) ok = Put(ref position, symbol, true);
            if (added != null)
                foreach (string symbol in added)
                    if (ok) ok = Put(ref position, symbol, replaceMode);
            if (ok && removedLength > 0)
                ok = Delete(position, removedLength);

            if (!ok)
            {
                for (int i = 0; i < _tokens.Count; i++) _tokens[i].Value = before[i];
                position = offset;
            }
            return ok;
        }

        private bool Put(ref int position, string symbol, bool overwrite)
        {
            if (position < _tokens.Count && _tokens[position].IsLiteral && _tokens[position].Literal == symbol)
            {
                position++;
                return true;
            }
            int k = NextEditable(position);
            if (k < 0) return false;
            string value = Accept(_tokens[k], symbol);
            if (value == null) return false;
            if (!overwrite && _tokens[k].Value != null && !ShiftRight(k)) return false;
            _tokens[k].Value = value;
            position = k + 1;
            return true;
        }

        private bool ShiftRight(int from)
        {
            var positions = Editables(from);
            if (_tokens[positions[positions.Count - 1]].Value != null) return false;
            for (int i = positions.Count - 1; i > 0; i--)
            {
                string moved = _tokens[positions[i - 1]].Value;
                if (moved != null && Accept(_tokens[positions[i]], moved) == null) return false;
                _tokens[positions[i]].Value = moved == null ? null : Accept(_tokens[positions[i]], moved);
            }
            _tokens[from].Value = null;
            return true;
        }

        private bool Delete(int position, int count)
        {
            int end = Math.Min(position + count, _tokens.Count);
            var kept = new List<string>();
            foreach (int k in Editables(end))
            {
                if (_tokens[k].Value != null) kept.Add(_tokens[k].Value);
                _tokens[k].Value = null;
            }
            for (int k = position; k < end; k++) _tokens[k].Value = null;

            var free = Editables(position);
            for (int i = 0; i < kept.Count; i++)
            {
                string value = Accept(_tokens[free[i]], kept[i]);
                if (value == null) return false;
                _tokens[free[i]].Value = value;
            }
            return true;
        }

        private List<int> Editables(int from)
        {
            var result = new List<int>();
            for (int k = from; k < _tokens.Count; k++)
                if (!_tokens[k].IsLiteral) result.Add(k);
            return result;
        }

        private int NextEditable(int from)
        {
            for (int k = from; k < _tokens.Count; k++)
                if (!_tokens[k].IsLiteral) return k;
            return -1;
        }

        /// <summary>
        /// The symbol as stored in the position (case applied), or null when the position doesn't take it.
        /// </summary>
        private string Accept(Token token, string symbol)
        {
            if (string.IsNullOrEmpty(symbol)) return null;
            char c = symbol[0];
            bool fits;
            switch (token.Kind)
            {
                case '0': fits = char.IsDigit(c); break;
                case '9': fits = char.IsDigit(c) || c == ' '; break;
                case '#': fits = char.IsDigit(c) || c == ' ' || c == '+' || c == '-'; break;
                case 'L': case '?': fits = char.IsLetter(c); break;
                case 'A': case 'a': fits = char.IsLetterOrDigit(c); break;
                case '&': fits = !char.IsWhiteSpace(c); break;
                default: fits = true; break;
            }
            if (!fits) return null;
            if (token.Case > 0) return symbol.ToUpper(_culture);
            if (token.Case < 0) return symbol.ToLower(_culture);
            return symbol;
        }
    }
}
