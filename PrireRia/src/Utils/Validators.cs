/*
 * Provides WPF validation rules for text input. The numeric rules parse the string and check its
 * sign. The file, address, host-name, regex and tag-map rules also build their messages through
 * the LanguageManagerEx resource named LangNew. Those rules take optional ValidTextPath and
 * InvalidTextPath keys, and when InvalidTextPath is null they fall back to a fixed key under
 * ValidationErrors. Each rule builds a new ValidationResult per call and keeps no state besides
 * its configured properties.
 */
using System;
using System.Windows.Controls;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;

namespace PrireRia.Utils
{
    public class PosIntValidator : System.Windows.Controls.ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int iVal;
            var result = new ValidationResult(true, null);
            // Zero passes, since only values below zero are rejected; text outside int's range
            // fails TryParse and is rejected too.
            if ((!(int.TryParse((string)value, out iVal))) || (iVal < 0))
                result = new ValidationResult(false, "Entrymustbeapositiveinteger");

            return result;
        }
    }

    public class IntValidator : System.Windows.Controls.ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            int iVal;
            var result = new ValidationResult(true, null);
            if (!(int.TryParse((string)value, out iVal)))
                result = new ValidationResult(false, "Entrymustbeaninteger");

            return result;
        }
    }

    public class PosDoubleValidator : System.Windows.Controls.ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double dVal;
            var result = new ValidationResult(true, null);
            // Written as !(dVal >= 0) so that a parsed NaN, which compares false to everything,
            // fails along with negative numbers.
            if ((!(double.TryParse((string)value, out dVal))) || !(dVal >= 0))
                result = new ValidationResult(false, "Entrymustbeapositivefloatingpointnumber");

            return result;
        }
    }

    public class DoubleValidator : System.Windows.Controls.ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double dVal;
            var result = new ValidationResult(true, null);
            // The cultureInfo argument is not used; TryParse without a format provider parses with
            // the current culture.
            if (!(double.TryParse((string)value, out dVal)))
                result = new ValidationResult(false, "Entrymustbeafloatingpointnumber");

            return result;
        }
    }

    public class FileExistsValidator : System.Windows.Controls.ValidationRule
    {
        public string ValidTextPath { get; set; }
        public string InvalidTextPath { get; set; }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result;
            // The language manager is looked up in application resources on each call, so
            // Application.Current must hold a LanguageManagerEx under that key for any message to
            // be built.
            var langMgr = Application.Current.FindResource("LangNew") as LanguageManagerEx;

            // The value's ToString is taken as a file path and checked at validation time, so the
            // result can change as files appear or disappear.
            if (!File.Exists(value.ToString()))
            {
                string msg;

                if (InvalidTextPath != null)
                {
                    msg = langMgr.FormatText(InvalidTextPath, value);
                }
                else 
                {
                    msg = langMgr.FormatText("ValidationErrors/FileExists", value);
                }
                result = new ValidationResult(false, msg);
            }
            else
                result = new ValidationResult(true, langMgr.FormatText(ValidTextPath, value));

            return result;
        }
    }

    public class IPAddressValidator : System.Windows.Controls.ValidationRule
    {
        public string ValidTextPath { get; set; }
        public string InvalidTextPath { get; set; }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result;
            var IPRegex = new Regex(@"^((25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])$");
            var langMgr = Application.Current.FindResource("LangNew") as LanguageManagerEx;
            // A failed match has length zero, so any non-empty string that does not match in full
            // is invalid, while an empty string passes this check.
            if (IPRegex.Match((string)value).Length < ((string)value).Length)
            {
                string msg;

                if (InvalidTextPath != null)
                {
                    msg = langMgr.FormatText(InvalidTextPath, value);
                }
                else
                {
                    msg = langMgr.FormatText("ValidationErrors/IPAddress", value);
                }
                result = new ValidationResult(false, msg);
            }
            else
                result = new ValidationResult(true, langMgr.FormatText(ValidTextPath, value));
 
            return result;
        }
    }


    public class HostNameValidator : System.Windows.Controls.ValidationRule
    {
        public string ValidTextPath { get; set; }
        public string InvalidTextPath { get; set; }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result;
            // Unanchored, so Match finds the first run of letters, digits, dots, hyphens or
            // underscores; the length test below accepts the value only if that run covers the
            // whole string, e.g. "host-1.lan" passes but "my host" fails because the run stops at
            // the space.
            var IPRegex = new Regex(@"[a-zA-Z0-9\.\-_]+");
            var langMgr = Application.Current.FindResource("LangNew") as LanguageManagerEx;
            if (IPRegex.Match((string)value).Length < ((string)value).Length)
            {
                string msg;

                if (InvalidTextPath != null)
                {
                    msg = langMgr.FormatText(InvalidTextPath, value);
                }
                else
                {
                    // Falls back to the same text key that IPAddressValidator uses.
                    msg = langMgr.FormatText("ValidationErrors/IPAddress", value);
                }
                result = new ValidationResult(false, msg);
            }
            else
                result = new ValidationResult(true, langMgr.FormatText(ValidTextPath, value));

            return result;
        }
    }

    public class RegExValidator : System.Windows.Controls.ValidationRule
    {
        public string ValidTextPath { get; set; }
        public string InvalidTextPath { get; set; }
        public string RegexText { get; set; }
        public bool ExactMatch { get; set; }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result;
            // The pattern is built from RegexText on every call; a null or malformed pattern makes
            // the Regex constructor throw.
            var RegexObject = new Regex(RegexText);
            var langMgr = Application.Current.FindResource("LangNew") as LanguageManagerEx;
            var match = RegexObject.Match((string)value);
            // Without ExactMatch, a match anywhere in the text passes; with it, the first match
            // must be as long as the whole text, e.g. pattern "\d+" on "12a" passes only when
            // ExactMatch is false.
            if (!match.Success || (ExactMatch && (match.Length < ((string)value).Length)))
            {
                string msg;

                if (InvalidTextPath != null)
                {
                    msg = langMgr.FormatText(InvalidTextPath, value);
                }
                else
                {
                    msg = langMgr.FormatText("ValidationErrors/Generic", value);
                }
                result = new ValidationResult(false, msg);
            }
            else
                result = new ValidationResult(true, langMgr.FormatText(ValidTextPath, value));

            return result;
        }
    }

    public class TagMapValidator : System.Windows.Controls.ValidationRule
    {
        public string ValidTextPath { get; set; }
        public string InvalidTextPath { get; set; }
        public override ValidationResult Validate(object value,System.Globalization.CultureInfo cultureInfo)
        {
            // Starts invalid: an empty address stays invalid, a missing file gets the FileExists
            // text, and an existing file becomes valid.
            var result = new ValidationResult(false, null);
            string address = value as string;
            var langMgr = Application.Current.FindResource("LangNew") as LanguageManagerEx;
            if (address.Length > 0)
            {
                string msg;
                if (File.Exists(address))
                {
                    // Only the formatting of the valid message runs inside the try, so an
                    // exception from FormatText turns the result invalid with the TagMap text; a
                    // null ValidTextPath gives a valid result with no message.
                    try
                    {
                        if (ValidTextPath != null)
                        {
                            msg = langMgr.FormatText(ValidTextPath, value);
                        }
                        else
                        {
                            msg = null;
                        }
                        result = new ValidationResult(true, msg);
                    }
                    catch (Exception)
                    {
                        if (InvalidTextPath != null)
                        {
                            msg = langMgr.FormatText(InvalidTextPath, value);
                        }
                        else
                        {
                            msg = langMgr.FormatText("ValidationErrors/TagMap", value);
                        }
                        result = new ValidationResult(false, msg);
                    }
                }
                else
                {
                    // This branch ignores InvalidTextPath and uses the FileExists key.
                    msg = langMgr.FormatText("ValidationErrors/FileExists", value);
                    result = new ValidationResult(false, msg);
                }
            }
            else
                result = new ValidationResult(false, langMgr.FormatText(InvalidTextPath ?? "ValidationErrors/TagMap", value));

            return result;
        }
    }
}
