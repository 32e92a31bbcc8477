/*
 * Builds a tree of named nodes from a tag list by splitting each tag name on '$', so tags that
 * share leading segments share parent nodes. Create makes a root node and keeps only tags whose
 * names contain '$' and end in "$Val", optionally also requiring one of the filter strings. It
 * hands each kept tag to AddDecendant on that root. AddDecendant follows the existing nodes that
 * match the leading segments, then creates the missing intermediate nodes and one leaf that wraps
 * the tag in a TagView. FindChild walks a '$'-separated path back down to a node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrireRia.ISS;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Hierachical tag view list
    /// </summary>
    public class HierachicalTagViewList : ObservableCollection<HierachicalTagViewList>
    {
        #region STATIC METHODS

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="tags">tags</param>
        /// <param name="DomFilters">Dom filters</param>
        /// <returns>Hierachical tag view list</returns>
        public static HierachicalTagViewList Create( WPFIssTagList tags, string[] DomFilters = null )
        {
            HierachicalTagViewList items = new HierachicalTagViewList( "Meter Data Values", null );
            // IsRoot makes AddDecendant start matching at the first name segment instead of
            // looking up this node's own name among the segments.
            items.IsRoot = true;

            foreach (WPFIssTag tag in tags)
            {
                //Assume domains are delimited with $ and the last domain always ends with $Val
                if (tag.Name.Contains( "$" ) && tag.Name.EndsWith( "$Val" ))
                {
                    
                    bool bAdd = true;
                    // A null filter array accepts every "$Val" tag; a non-null array, even an
                    // empty one, accepts only names that contain at least one filter as a
                    // substring.
                    if (DomFilters != null)
                    {
                        bAdd = false;

                        foreach (string sFilter in DomFilters)
                        {
                            if (tag.Name.Contains( sFilter ))
                            {
                                bAdd = true;
                                break;
                            }
                        }
                    }

                    if (bAdd == true)
                    {
                        items.AddDecendant( tags, tag );
                    }
                }
            }

            return items;
        }

        #endregion	
        /// <summary>
        /// Is root
        /// </summary>
        public bool IsRoot { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Tag view
        /// </summary>
        public TagView TagView { get; set; }

        /// <summary>
        /// Initializes a new instance of the Hierachical tag view list class
        /// </summary>
        /// <param name="sName">Name</param>
        /// <param name="value">Value</param>
        public HierachicalTagViewList( string sName, WPFIssTag value = null )
        {
            Name = sName;
            // Only leaves get a TagView; intermediate nodes are built with a null tag and keep
            // TagView null.
            TagView = value == null ? null : new TagView( value );
        }

        /// <summary>
        /// Add decendant
        /// </summary>
        /// <param name="tagList">Tag list</param>
        /// <param name="tag">Tag</param>
        /// <returns>Children</returns>
        public HierachicalTagViewList AddDecendant( WPFIssTagList tagList, WPFIssTag tag )
        {
            HierachicalTagViewList children = null;
            HierachicalTagViewList tagViewList = this;

            int iExistingCount = 0;
            string[] sDomText = tag.Name.Split( '$' );

            int iCurrentStart;
            if (IsRoot)
            {
                // Starting at -1 makes the walk below begin at segment 0.
                iCurrentStart = -1;
            }
            else
            {
                iCurrentStart = sDomText.ToList().IndexOf( Name );
            }

            // Descends through existing children whose Name equals the next segment, so
            // iExistingCount ends as the number of leading segments already present. For
            // "A$B$D$Val" after "A$B$C$Val" was added, A and B match and D does not, giving 2.
            for (int i = iCurrentStart + 1; i < sDomText.Length; i++)
            {
                string sText = sDomText[i];
                HierachicalTagViewList foundChildren = null;

                foreach (HierachicalTagViewList newTagViewList in tagViewList)
                {
                    if (newTagViewList.Name == sText)
                    {
                        tagViewList = newTagViewList;
                        foundChildren = newTagViewList;
                        break;
                    }
                }

                if (foundChildren == null)
                {
                    break;
                }

                iExistingCount++;
            }

            for (int i = iExistingCount; i < sDomText.Length; i++)
            {
                // Segments before the last two become intermediate nodes, the segment before "Val"
                // becomes the leaf, and the final "Val" never gets a node. With [A,B,D,Val] and 2
                // existing, the loop goes straight to the else branch and adds leaf D under B.
                if (i < (sDomText.Length - 2))
                {
                    tagViewList.Add( new HierachicalTagViewList( sDomText[i], null ) );
                    tagViewList = tagViewList.Last();
                }
                else
                {
                    string sDomValue;

                    // A GenericName without '$' is used as the leaf label in place of the name
                    // segment.
                    if (tag.GenericName.Contains( "$" ))
                        sDomValue = sDomText[sDomText.Length - 2];
                    else
                        sDomValue = tag.GenericName;

                    tagViewList.Add( new HierachicalTagViewList( sDomValue, tag ) );
                    children = tagViewList.Last();
                    break;
                }
            }

            // Null if the second loop adds nothing; otherwise the newly created leaf.
            return children;
        }

        /// <summary>
        /// Find child
        /// </summary>
        /// <param name="sDOMName">DOM Name</param>
        /// <returns>Hierachical tag view list</returns>
        public HierachicalTagViewList FindChild( string sDOMName )
        {
            HierachicalTagViewList children = null;
            HierachicalTagViewList tagViewList = this;
            int iNumFound = 0;
            String[] sDomText = sDOMName.Split( '$' );

            foreach (string sDOM in sDomText)
            {
                // Where several children share a name, First takes the earliest added.
                IEnumerable<HierachicalTagViewList> found = tagViewList.Cast<HierachicalTagViewList>().Where( c => c.Name == sDOM );

                if (found.Count() <= 0)
                    break;

                iNumFound++;
                tagViewList = found.First();
            }

            // Only a path whose every segment matched returns a node; stopping early at an
            // unmatched segment yields null.
            if (iNumFound == sDomText.Length)
                children = tagViewList;

            return children;
        }
    }
}
