/*
 * Splits text into symbol lists, where each symbol is a substring whose length TextSegmentBreaker
 * gives. It also joins such lists back into strings and compares two lists to find the one edited
 * span between them. GetTextChange works on symbols rather than chars, so the offsets and lengths
 * it reports count symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C1.Globalization;
using System.Windows;

namespace C1.WPF {
    static class CompositeTextUtils {
        public static readonly IList<string> EmptySymbolList = new List<string>();
        public static IList<string> ConvertToSymbolList(string text) {
            // Null and empty text both return the shared EmptySymbolList instance rather than a
            // new list.
            if (string.IsNullOrEmpty(text)) return EmptySymbolList;
            List<string> result = new List<string>();
            int lenOfSurrogatePair = 0;
            for (int i = 0; i < text.Length; i += lenOfSurrogatePair) {
                int start = i;
                lenOfSurrogatePair = TextSegmentBreaker.GetLengthOfSurrogatePair(text, start);
                int end = start + lenOfSurrogatePair;
                result.Add(text.Substring(start, end - start));
            }
            return result;
        }

        public static IList<string> ConvertToSymbolList(char value) {
            List<string> result = new List<string>();
            string symbol = value.ToString();
            // A char that IsSurrogate accepts gets a trailing space, so the symbol holds two
            // chars.
            if (TextSegmentBreaker.IsSurrogate(value)) symbol += " ";
            result.Add(symbol);
            return result;
        }

        public static string ConvertSymbolListToString(IList<string> symbolList) {
            StringBuilder builder = new StringBuilder();
            foreach (string i in symbolList) {
                builder.Append(i);
            }
            return builder.ToString();
        }

        public static TextChangeInfo GetTextChange(IList<string> oldText, IList<string> newText, int position) {
            if (oldText == null) oldText = EmptySymbolList;
            if (newText == null) newText = EmptySymbolList;
            int minLen = Math.Min(oldText.Count, newText.Count);
            int offsetFromStart = 0;
            while (offsetFromStart < minLen && oldText[offsetFromStart] == newText[offsetFromStart]) {
                offsetFromStart++;
            }
            int offsetFromEnd = 0;
            // The suffix scan is capped at minLen - offsetFromStart so it never overlaps the
            // common prefix; for example, old [a,b,c] and new [a,b,b,c] give prefix 2 and suffix
            // 1, hence Offset 2, RemovedLength 0 and AddedLength 1.
            while (offsetFromEnd < minLen - offsetFromStart && oldText[oldText.Count - 1 - offsetFromEnd] == newText[newText.Count - 1 - offsetFromEnd]) {
                offsetFromEnd++;
            }

            TextChangeInfo change = new TextChangeInfo();
            // With no common suffix, a growing list and a caret past the prefix, the change start
            // moves one symbol beyond the prefix: old [a,b], new [a,c,d] and position 2 give
            // Offset 2, RemovedLength 0 and AddedLength 1.
            if (offsetFromEnd == 0 && oldText.Count < newText.Count && position > offsetFromStart && offsetFromStart < oldText.Count) {
                change.Offset = offsetFromStart + 1;
            } else {
                change.Offset = offsetFromStart;
            }
            change.RemovedLength = (oldText.Count - offsetFromEnd) - change.Offset;
            change.AddedLength = (newText.Count - offsetFromEnd) - change.Offset;
            return change;
        }
    }
}
