using System;
using System.Text.RegularExpressions;

using PrireRia.Utils;

namespace PrireRia.Parm
{
    /// <summary>
    /// Class that holds the Live value information.
    /// </summary>
    public class ResultItem
    {
        private string fullname;
        private string displayrootnode;
        public ResultItem()
        {
            Name = string.Empty;
            Lr = string.Empty;
            Ph = string.Empty;
            Un = string.Empty;
            AFBName = string.Empty;
            AppUnit = string.Empty;
            Usage = string.Empty;
            Type = string.Empty;
            At = string.Empty;
            NodeName = string.Empty;
            XPath = string.Empty;
            PathName = string.Empty;
            Template = string.Empty;
            ParXPath = string.Empty;
            LinkXPath = string.Empty;
            Instance = string.Empty;
            FltProperty = string.Empty;
            FltCondition = string.Empty;
            AddToImport = true;
        }

        public string Instance {get;set;}
        public string FltProperty { get; set; }
        public string FltCondition { get; set; }
        /// <summary>
        /// Attribute that holds the name of the live value.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Attribute that holds the node name of the live value.
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// Attribute that holds the usage of the live value.
        /// </summary>
        public string Usage { get; set; }
       /// <summary>
       /// Attribute that holds the path name of the live value.
       /// </summary>
       public string PathName { get; set; }
       /// <summary>
       /// Attribute that holds the app unit of the live value.
       /// </summary>
       public string AppUnit { get; set; }
       public string Lr { get; set; }
       /// <summary>
       /// Attribute that holds the at of the live value.
       /// </summary>
       public string At { get; set; }
       /// <summary>
       /// Attribute that holds the Ph of the live value.
       /// </summary>
       public string Ph { get; set; }  
       /// <summary>
       /// Attribute that holds the unit of the live value.
       /// </summary>
       public string Un { get; set; }
       /// <summary>
       /// Attribute that holds the afb name of the live value.
       /// </summary>
       public string AFBName { get; set; }
       /// <summary>
       /// Attribute that holds the type of the live value.
       /// </summary>
       public string Type { get; set; }
       /// <summary>
       /// Attribute that holds the fullname of the live value.
       /// </summary>
       public string FullName { get { return fullname; } set { fullname = value; } }
       /// <summary>
       /// Attribute that holds the xpath of the live value.
       /// </summary>
       public string XPath { get; set; }
       /// <summary>
       /// Attribute that holds the parxpath of the live value.
       /// </summary>
       public string ParXPath { get; set; }
       /// <summary>
       /// Attribute that holds the xpath of the linkresult.
       /// </summary>
       public string LinkXPath { get; set; }
       /// <summary>
       /// Attribute that holds the template of the live value.
       /// </summary>
       public string Template { get; set; }
       /// <summary>
       /// Attribute that holds the Root Node of the live value.
       /// </summary>
       public string RootNode { get; set; }
       public bool AddToImport {get;set;}
       public string DisplayRootNode 
       { 
           get { return displayrootnode; }
           set
           {
               string rn = value;
               string afbname = FullName.Replace(rn, string.Empty);
               afbname = FullName.Remove(0, rn.Length);
               displayrootnode = rn + "." +  Instance + afbname;
               if (displayrootnode.Contains("System") && displayrootnode.Contains("Module"))
               {
                   if (!string.IsNullOrEmpty(AFBName))
                   {
                       displayrootnode = Regex.Replace(displayrootnode, "Module [0-9]+", AFBName);                   
                   }
                   else
                   {
                       AddToImport = false;
                   }
               }
           }
       }
       public override string ToString()
       {
           string returnvalue = FullName;
           if (FullName != null && FullName.Contains("."))
           {
               returnvalue = DisplayRootNode;
           }
           return returnvalue;
       }
    }
}
