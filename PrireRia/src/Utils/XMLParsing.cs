/*
 * Resolves link strings made of "@", one or more carets, a dot and a name; each link points from a
 * node or path to a child of one of its ancestors. GetLevelCount and GetLinkedNodeName split a
 * link into a climb count and a target name. CheckedLinkValue applies them to a live XmlNode tree,
 * and GetLinkedXPath applies them to a delimited path string. GetLinkedValue reads a link from a
 * definition node and resolves it against another node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

namespace PrireRia.Utils
{
    public static class XmlParsing
    {
        /// <summary>
        /// Not anchored, so IsMatch succeeds if the pattern occurs anywhere in the text; group 1
        /// holds the carets, and group 2 holds everything after the dot that follows them.
        /// </summary>
        public static Regex LinkedValue = new Regex(@"\@(\^+)\.(.*)"); 

        #region IO_PROP
        public static string GetLinkedValue(XmlNode parnode, XmlNode defnode, string nodename, string defaultvalue)
        {
            string retVal = defaultvalue;
            if ((defnode != null) && (parnode != null))
            {
                // A value is resolved, through the linked node's Val child, only when the named
                // child's text is a link; otherwise, including for plain text, defaultvalue is
                // returned.
                XmlNode node = defnode.SelectSingleNode(nodename);
                if ((node != null) && (XmlParsing.LinkedValue.IsMatch(node.InnerText)))
                {
                    retVal = XmlParsing.CheckedLinkValue(parnode, node.InnerText, "Val");
                }
            }
            return retVal;
        }

        #endregion

        private static XmlNode GetParentNode(XmlNode currentNode, int number)
        {
            XmlNode _retVal = currentNode;
            for (int i = 0; i < number; i++)
            {
                _retVal = _retVal.ParentNode;
            }
            return _retVal;
        }

        public static string CheckedLinkValue(XmlNode currentnode, string value, string nodename)
        {
            string _retVal = value;
            if (XmlParsing.LinkedValue.IsMatch(value))
            {
                // Example: "@^^.Limits" climbs one parent from currentnode and returns the
                // InnerXml of the first nodename child under that parent's first child named
                // Limits; if no such node or child exists, the link string itself is returned.
                int levels = GetLevelCount(value);
                string linkNodeName = GetLinkedNodeName(value);
                XmlNode parentNode = GetParentNode(currentnode, levels);
                foreach (XmlNode node in parentNode)
                {
                    if (node.Name == linkNodeName)
                    {
                        foreach (XmlNode parentchild in node.ChildNodes)
                        {
                            if (parentchild.Name == nodename)
                            {
                                _retVal = parentchild.InnerXml; 
                                break;
                            }
                        }
                        // Stops at the first node with the linked name, even if it has no nodename
                        // child.
                        break;
                    }
                }
            }
            return _retVal;
        }

        /// <summary>
        /// Given an XPath string and destination node name, determine the level of the 
        /// destination relative to the current and return the linke value XPath
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="value"></param>
        /// <returns>XPath for the linked node</returns>
        public static string GetLinkedXPath(string xpath, string value, char delim = '/')
        {
            string retPath = string.Empty;
            if (XmlParsing.LinkedValue.IsMatch(value))
            {
                int levels = GetLevelCount(value);
                string linkedNodeName = GetLinkedNodeName(value).Replace('.', delim);
                string partialPath = GetParentXPath(xpath, levels, delim);
                // Example: xpath "a/b/c" with "@^^.x.y" gives one level, name "x/y", parent path
                // "a/b" and result "a/b/x/y"; a value that is not a link returns an empty string.
                retPath = string.Format("{0}{1}{2}", partialPath, delim, linkedNodeName);
            }
            return retPath;
        }

        public static string GetParentXPath(string path, int levels, char delim = '/')
        {
            string retPath = string.Empty;
            if (!string.IsNullOrEmpty(path))
            {
                retPath = path;
                for (int i = 0; i < levels; i++)
                {
                    // Each level cuts off the last delimiter and everything after it; once no
                    // delimiter remains, the result is empty, e.g. "a/b" with two levels gives "a"
                    // and then "".
                    if (retPath.LastIndexOf(delim) != -1)
                        retPath = retPath.Remove(retPath.LastIndexOf(delim));
                    else
                    {
                        retPath = string.Empty;
                        break;
                    }
                }
            }
            return retPath;
        }

        public static int GetLevelCount(string value)
        {
            int count = 0;
            if ((!string.IsNullOrEmpty(value)) && (LinkedValue.IsMatch(value)))
            {
                // One caret means zero levels, so the current node or path itself is used; each
                // extra caret climbs one more parent.
                count = Regex.Match(value, @"\@(\^+)\.(.*)").Groups[1].Length - 1;
            }
            return count;
        }

        public static string GetLinkedNodeName(string value)
        {
            string node = string.Empty;
            if ((!string.IsNullOrEmpty(value)) && (LinkedValue.IsMatch(value)))
            {
                node = LinkedValue.Match(value).Groups[2].Value;
            }
            return node;
        }

    }

}
