using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Serialization;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using PrireRia;
using PrireRia.Meters;
using Midafen.Languages;
using System.Collections.Generic;
using PrireRia.Utils;
using System.Linq;
using PrireRia.ISS;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Parm set item
    /// </summary>
    [Serializable]
    public class ParmSetItem
    {
        /// <summary>
        /// Calc method
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public string CalcMethod;

        /// <summary>
        /// Calc param
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public string CalcParam;

        /// <summary>
        /// True if is path group
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public bool IsPathGroup;

        /// <summary>
        /// Language
        /// </summary>
        [XmlIgnore]
        private LanguageManagerEx mLanguage;

        /// <summary>
        /// Calc param PSI
        /// </summary>
        [XmlIgnore]
        private ParmSetItem CalcParamPSI;

        /// <summary>
        /// Name
        /// </summary>
        private string name;

        /// <summary>
        /// Gets or sets the value of Instance
        /// </summary>
        [XmlIgnore]
        public int Instance { get; set; }

        /// <summary>
        /// Initializes a new instance of the Parm set item class
        /// </summary>
        public ParmSetItem()
        {
            Items = new List<ParmSetItem>();
            mLanguage = App.Current.Resources["LangNew"] as LanguageManagerEx;
        }

        /// <summary>
        /// Initializes a new instance of the Parm set item class
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="tagName">Tag name</param>
        public ParmSetItem( string name, string tagName )
        {
            mLanguage = App.Current.Resources["LangNew"] as LanguageManagerEx;
            IsEnabled = true;
            Items = new List<ParmSetItem>();
            Name = name;
            TagName = tagName;
        }

        /// <summary>
        /// Gets a value indicating whether has items
        /// </summary>
        [XmlIgnore]
        public bool HasItems { get { return Items.Count > 0; } }

        /// <summary>
        /// Gets a value indicating whether is calculated
        /// </summary>
        [XmlIgnore]
        public bool IsCalculated { get { return CalcMethodInfo != null; } }
        
        /// <summary>
        /// Gets or sets a value indicating whether is enabled
        /// </summary>
        [XmlIgnore]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Items
        /// </summary>
        public List<ParmSetItem> Items { get; set; }

        /// <summary>
        /// Gets or sets the value of Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                String sName = value;
                if (!sName.Contains( " " ) // Has white spaces
                    && !sName.StartsWith( "#" ) // Starts with #
                    && mLanguage.StringExists( value )) // Exists in translation file
                {
                    sName = mLanguage.GetText( value );
                }

                name = sName;
            }
        }

        /// <summary>
        /// Parent
        /// </summary>
        [XmlIgnore]
        public object Parent { get; set; }

        /// <summary>
        /// Path name
        /// </summary>
        public string PathName { get; set; }

        /// <summary>
        /// Tag name
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// Gets or sets the value of TagView
        /// </summary>
        [XmlIgnore]
        public TagView TagView { get; set; }

        /// <summary>
        /// Gets or sets the value of Calc method info
        /// </summary>
        [XmlIgnore]
        private MethodInfo CalcMethodInfo { get; set; }

        /// <summary>
        /// Gets or sets the value of Calc method previous values info
        /// </summary>
        [XmlIgnore]
        private MethodInfo CalcMethodPreviousValuesInfo { get; set; }

        /// <summary>
        /// Update the name to include the parent label amd parent_parent labelt.
        /// </summary>
        /// <param name="psi"></param>
        /// <param name="pathConfigs"></param>
        public static void BuildFromParentLabels( ParmSetItem psi, PathConfigurations pathConfigs )
        {
            string localParentLabel;
            if (psi.Name.Contains( "#PARENT_PARENT_LABEL" ))
            {
                if ((psi.Parent is ParmSetItem) && (( ( ParmSetItem )psi.Parent ).Parent is ParmSetItem))
                {
                    localParentLabel = ( ( ParmSetItem )( ( ParmSetItem )( psi.Parent ) ).Parent ).Name;
                    psi.Name = psi.Name.Replace( "#PARENT_PARENT_LABEL", localParentLabel );
                }
            }
            if (psi.Name.Contains( "#PARENT_LABEL" ))
            {
                localParentLabel = ((ParmSetItem)psi.Parent).Name;
                psi.Name = psi.Name.Replace("#PARENT_LABEL", localParentLabel);
            }
        }

        public static void BuildLabels(ParmSetItem psi, PathConfigurations pathConfigs)
        {
            BuildPathLabels(psi, pathConfigs);
            BuildFromParentLabels(psi, pathConfigs);

            if (psi.Items != null)
                foreach (ParmSetItem childPsi in psi.Items)
                {
                    BuildLabels(childPsi, pathConfigs);
                }
        }

        /// <summary>
        /// Build path labels
        /// </summary>
        /// <param name="psi">PSI</param>
        /// <param name="pathConfigs">Path configs</param>
        public static void BuildPathLabels( ParmSetItem psi, PathConfigurations pathConfigs)
        {
            int pathNum;
            if (psi.Name.Contains( "#PATH_LABEL_" ))
            {
                string ss = psi.Name;
                int x = psi.Name.IndexOf( "#PATH_LABEL_" );
                if (int.TryParse( ss.Substring( x + "#PATH_LABEL_".Length, 1 ), out pathNum ))
                    if (pathNum <= pathConfigs.Paths.Count)
                    {
                        string pathLabel = pathConfigs.Paths[pathNum - 1].PathLabel;
                        psi.Name = ss.Replace( "#PATH_LABEL_" + pathNum.ToString(), pathLabel );
                    }
            }
        }

        public static void BuildTagViews(List<ParmSetItem> parmSets, WPFIssTagList tags, int instance)
        {
            string i01DomainLabel = PathParsing.UpdateI0Number("I01", instance);

            foreach (ParmSetItem psi in parmSets)
            {
                if (!String.IsNullOrEmpty(psi.TagName))
                {
                    string sTag = psi.TagName.Replace("{I01}", i01DomainLabel);
                    if (tags[sTag] != null)
                        psi.TagView = new TagView(tags[sTag]) { Name = psi.name };
                }
                else
                    psi.TagView = new TagView();
                
                if (psi.Items.Count() > 0)
                {
                    BuildTagViews(psi.Items, tags, instance);
                }
            }
        }

        public static ParmSetItem FindChildByPath(List<ParmSetItem> parmSets, string psiPath, int ionumber)
        {
            ParmSetItem foundChild = null;

            foreach (ParmSetItem psi in parmSets)
            {
                if(psi.Instance == ionumber)
                {
                    ParmSetItem child = psi.FindChildByPath(psiPath);
                    if (child != null)
                    {
                        foundChild = child;
                        break;
                    }
                }
            }

            return foundChild;
        }

        public static List<TagView> GetTagViews(ParmSetItem psi)
        {
            List<TagView> tags = new List<TagView>();
            if (psi.TagView != null && psi.TagView.Tag != null)
                tags.Add(psi.TagView);

            if (psi.Items.Count() > 0)
            {
                foreach (ParmSetItem childPsi in psi.Items)
                {
                    tags.AddRange(GetTagViews(childPsi));
                }
            }

            return tags;
        }

        public static List<ParmSetItem> Load( object parent, string path, PathConfigurations pathConfigs, WPFIssTagList tags = null, int instance = 1 )
        {
            XmlSerializer serializer;
            FileStream s;
            List<ParmSetItem> parameterSets;

            serializer = new XmlSerializer( typeof( List<ParmSetItem> ) );
            s = new FileStream( path, FileMode.Open, FileAccess.Read );
            try
            {
                parameterSets = ( List<ParmSetItem> )serializer.Deserialize( s );
            }
            finally
            {
                s.Close();
            }

            foreach (ParmSetItem p in parameterSets)
            {
                p.SetParent( parent );
                if (parent.GetType() == typeof( DataVisLogView ))
                {
                    LanguageManagerEx lang = App.Current.Resources["LangNew"] as LanguageManagerEx;
                    p.Name = lang.GetText("LogData");
                }
                SetupCalculatedPSI( p );
                BuildLabels(p, pathConfigs);
                TrimPathGroups(p, pathConfigs.Paths.Count);
            }

            if (tags != null)
            {
                //Attach tag list
                 BuildTagViews(parameterSets, tags, instance);
            }

            return parameterSets;
        }

        /// <summary>
        /// Trim path groups
        /// </summary>
        /// <param name="psi">PSI</param>
        /// <param name="numPaths">Num paths</param>
        public static void TrimPathGroups ( ParmSetItem psi, int numPaths)
        {
            if (psi.IsPathGroup)
            {
                psi.Items.RemoveRange(numPaths, psi.Items.Count - numPaths);
            }

            foreach (ParmSetItem childItem in psi.Items)
            {
                TrimPathGroups(childItem, numPaths);
            }
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="psi">PSI</param>
        public void Add( ParmSetItem psi )
        {
            Items.Add( psi );
        }

        /// <summary>
        /// Avg items
        /// </summary>
        /// <param name="values">Values</param>
        /// <returns>Double</returns>
        public double AvgItems( double[] values )
        {
            return values.Average();
        }

        /// <summary>
        /// Avg items
        /// </summary>
        /// <param name="psi">PSI</param>
        /// <returns>Double</returns>
        public double AvgItems( ParmSetItem psi )
        {
            double dValue;

            if (psi.TagView != null && psi.TagView.Tag != null)
            {
                dValue = (double)psi.TagView.Tag.Value;
            }
            else
            {
                List<double> values = new List<double>();
                foreach (ParmSetItem child in psi.Items)
                {
                    values.Add( AvgItems( child ) );
                }

                dValue = values.Average();
            }

            return dValue;
        }

        /// <summary>
        /// Calculate previous data logging session values
        /// </summary>
        /// <returns>Object</returns>
        public object[,] CalculatePreviousDataLoggingSessionValues()
        {
            DataLoggingSessionView dlsv = this.GetParent<DataLoggingSessionView>() as DataLoggingSessionView;

            // NOTE:  Maybe the data logging session is still running and new data has been streaming.
            // We need to temporarily pause the session and query the tags.  Then resume when we're finished.
            bool s_b_resumeRunning = false;
            if (dlsv.DataLoggingSession.Running)
            {
                s_b_resumeRunning = true;                
                dlsv.DataLoggingSession.Pause();
            }

            try
            {
            // Return a matrix of the recordID and the calculated value
            object[,] calculatedValues = new object[dlsv.RecordCount, 2];


            // Go get all the TagViews and cache them 
            // NOTE:  Right now there's only one parameter per calculation, but you never know....
            List<TagView> parameterTags = GetTagViews(CalcParamPSI);
            object[][,] recordIdValueParameters = new object[parameterTags.Count][,];
            int j = 0;

            // Go get all the parameter tags  
            // NOTE:  Right now there's only one parameter per calculation, but you never know....
            foreach (TagView tv in parameterTags)
            {
                recordIdValueParameters[j++] = dlsv.DataLoggingSession.GetTagValues(tv.Tag.GenericName);
            }
            
            // Calculate the values for each record
            for (int i = 0; i < dlsv.RecordCount; i++)
            {
                // Build the parameter row
                double[] parameterRow = new double[parameterTags.Count];
                // Go get all the parameter tags
                // NOTE:  Right now there's only one parameter per calculation, but you never know....
                int k = 0;
                for (int j2 = 0; j2 < parameterTags.Count; j2++)
                {
                    parameterRow[k] = (double)recordIdValueParameters[k][i, 1];
                    k++;
                }


                calculatedValues[i, 0] = recordIdValueParameters[0][i, 0];
                calculatedValues[i, 1] = (double)CalcMethodPreviousValuesInfo.Invoke(this, new object[] { parameterRow });
            }

            return calculatedValues;
            }
            finally
            {
                // If we paused the data logging session then resume it now
                if (s_b_resumeRunning)
                    dlsv.DataLoggingSession.Resume();
            }
        }
        
        /// <summary>
        /// Calculate value
        /// </summary>
        /// <returns>Double</returns>
        public double CalculateValue()
        {
            double dValue = Double.NaN;

            if (CalcMethodInfo != null)
            {
                dValue = (double)CalcMethodInfo.Invoke( this, new object[] { CalcParamPSI } );
            }

            return dValue;
        }

        /// <summary>
        /// Find child by path
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>PSI</returns>
        public ParmSetItem FindChildByPath( string path )
        {
            ParmSetItem foundChild = null;

            if (this.GetFullPath() == path)
                foundChild = this;
            else
            {
                foreach (ParmSetItem childPSI in Items)
                {
                    ParmSetItem child = childPSI.FindChildByPath(path);
                    if (child != null)
                    {
                        foundChild = child;
                        break;
                    }
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Get full path
        /// </summary>
        /// <returns>String</returns>
        public string GetFullPath()
        {
            string path = PathName;
            ParmSetItem parentPSI = this.Parent as ParmSetItem;
            
            if (parentPSI != null)
                path = parentPSI.GetFullPath() + "/" + this.PathName;

            return path;
        }

        /// <summary>
        /// Get parent
        /// </summary>
        /// <typeparam name="ParentType">Type of the parent</typeparam>
        /// <returns>Object</returns>
        public object GetParent<ParentType>()
        {
            ParmSetItem p = this;
            object parent = null;

            while (p != null)
            {
                if (p.Parent is ParentType)
                {
                    parent = p.Parent;
                    break;
                }
                p = p.Parent as ParmSetItem;
            }

            return parent;
        }

        /// <summary>
        /// Remove child items by reg ex
        /// </summary>
        /// <param name="sRegEx">Reg ex</param>
        public void RemoveChildItemsByRegEx( string sRegEx )
        {
            Regex r = new Regex( sRegEx );
            List<ParmSetItem> removeList = new List<ParmSetItem>();

            if (Items != null)
            {
                foreach (ParmSetItem item in Items)
                {
                    if (r.IsMatch( item.Name ))
                    {
                        removeList.Add( item );
                        continue;
                    }
                    else
                        item.RemoveChildItemsByRegEx( sRegEx );
                }

                foreach (ParmSetItem removeItem in removeList)
                {
                    Items.Remove( removeItem );
                }
            }
        }

        /// <summary>
        /// Set parent
        /// </summary>
        /// <param name="o">O</param>
        public void SetParent( object o )
        {
            Parent = o;
            foreach (ParmSetItem child in Items)
            {
                child.SetParent( this );
            }
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return GetFullPath();
        }

        /// <summary>
        /// Setup calculated PSI
        /// </summary>
        /// <param name="psi">PSI</param>
        private static void SetupCalculatedPSI(ParmSetItem psi)
        {
            if (!string.IsNullOrEmpty(psi.CalcMethod))
            {
                psi.CalcMethodInfo = psi.GetType().GetMethod(psi.CalcMethod, new Type[] { typeof(ParmSetItem) });
                psi.CalcMethodPreviousValuesInfo = psi.GetType().GetMethod(psi.CalcMethod, new Type[] { typeof(double[]) });
                
                ParmSetItem ppsi = psi.Parent as ParmSetItem;
                if (ppsi != null)
                {
                    psi.CalcParamPSI = ppsi.Items.Find((p) =>{
                        return p.Name == psi.CalcParam;
                    });
                }
            }
            else
            {
                foreach (ParmSetItem child in psi.Items)
                {
                    SetupCalculatedPSI(child);
                }
            }
        }
    }
}
