/*
 * The program's language manager (application resource "LangNew"). It reads the language files
 * <Language>.lng of the Languages folder beside the program: the root element "Language" holds
 * LanguageName and LanguagePrefix (each with a Value attribute) and one element per text, e.g.
 * <Unknownerror Value="Unknown error: {0}" />, grouped texts as nested elements
 * (ValidationErrors/FileExists). Setting Language loads that file at once; ChangeLanguage does the
 * same and tells the bindings to refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Midafen.Languages;

namespace PrireRia
{
    public class LanguageManagerEx : LanguageManager
    {
        private string mLanguage;

        public LanguageManagerEx()
        {
            Culture = CultureInfo.CurrentCulture;
            XPath = "/Language";
        }

        /// <summary>Culture used by FormatText.</summary>
        public CultureInfo Culture { get; set; }

        /// <summary>Folder holding the .lng files: Languages beside the program.</summary>
        private string LanguageFolder
        {
            get
            {
                string dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return System.IO.Path.Combine(dir, "Languages");
            }
        }

        /// <summary>Name of the language (file name of its .lng file); setting it loads the file.</summary>
        public override string Language
        {
            get { return mLanguage; }
            set
            {
                mLanguage = value;
                string file = System.IO.Path.Combine(LanguageFolder, value + ".lng");
                if (File.Exists(file))
                {
                    Source = new Uri(file);
                    Load();
                }
            }
        }

        public override string FormatText(string key, params object[] args)
        {
            return string.Format(Culture, GetText(key), args);
        }

        /// <summary>Names of the languages of all .lng files (their LanguageName), in file order.</summary>
        public List<string> GetLanguages()
        {
            var names = new List<string>();
            if (!Directory.Exists(LanguageFolder))
                return names;
            foreach (string file in Directory.GetFiles(LanguageFolder, "*.lng"))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(file);
                    XmlNode name = doc.SelectSingleNode("//LanguageName/@Value");
                    names.Add(name != null ? name.Value : System.IO.Path.GetFileNameWithoutExtension(file));
                }
                catch (XmlException ex)
                {
                    Utils.Utils.WriteException(ex, file);
                }
            }
            return names;
        }

        /// <summary>Loads another language and refreshes everything bound to the texts.</summary>
        public void ChangeLanguage(string language)
        {
            Language = language;
            Refresh();
        }
    }
}
