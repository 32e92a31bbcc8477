// Stand-in for Midafen.Languages.LanguageManager: an XmlDataProvider over a .lng language file whose
// texts are elements under the root (named by Identification) carrying the text in their Value attribute.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Xml;

namespace Midafen.Languages
{
    public class LanguageManager : XmlDataProvider
    {
        private XmlDocument mTexts;

        public LanguageManager()
        {
            Identification = "Language";
            // Load the file on the calling thread, so the texts are there once Source is set.
            IsAsynchronous = false;
        }

        /// <summary>Name of the language, e.g. "English"; the file is Languages\&lt;Language&gt;.lng.</summary>
        public virtual string Language { get; set; }

        /// <summary>Name of the root element of the language file.</summary>
        public string Identification { get; set; }

        /// <summary>Reads the texts of the language file named by Source (the provider itself loads Document for bindings).</summary>
        public virtual void Load()
        {
            if (Source == null)
                return;
            var doc = new XmlDocument();
            doc.Load(Source.LocalPath);
            mTexts = doc;
        }

        /// <summary>The text stored under key (an element path below the root); the key itself when there is none.</summary>
        public virtual string GetText(string key)
        {
            XmlNode node = FindNode(key);
            if (node == null)
                return key;
            XmlAttribute value = node.Attributes == null ? null : node.Attributes["Value"];
            return value != null ? value.Value : node.InnerText;
        }

        /// <summary>GetText with the arguments put into the text's {0}, {1} ... places (as FormatText).</summary>
        public string GetText(string key, params object[] args)
        {
            return FormatText(key, args);
        }

        /// <summary>The text under key with the arguments put into its {0}, {1} ... places.</summary>
        public virtual string FormatText(string key, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetText(key), args);
        }

        /// <summary>True when the language file holds a text under key.</summary>
        public virtual bool StringExists(string key)
        {
            return FindNode(key) != null;
        }

        private XmlNode FindNode(string key)
        {
            XmlDocument doc = mTexts ?? Document;
            if (doc == null || doc.DocumentElement == null || string.IsNullOrEmpty(key))
                return null;
            try
            {
                return doc.DocumentElement.SelectSingleNode(key);
            }
            catch (System.Xml.XPath.XPathException)
            {
                return null;
            }
        }
    }
}
