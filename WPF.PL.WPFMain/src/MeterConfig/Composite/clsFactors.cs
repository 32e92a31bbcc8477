/*
 * Builds in-memory lists of combination factors from a tag list: three FT factors and four
 * weighting factors, each holding the tag it was read from, that tag's user value converted to
 * double, and a display ID. Each collection's Init looks up tags by an indexed name, so the tag
 * list must hold every CombinationFTFactor_n or CombinationWFactor_n tag for n below the
 * collection's count. An empty tag list leaves the collection empty. Item casts a stored entry
 * back to its factor type.
 */
using System;
using System.Collections.Generic;
using PrireRia.ISS;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Composite
{
    public class clsFTFactor    //v3.1.7
    {
        public PrireRia.ISS.WPFIssTag       ftfactortag;
        /// <summary>
        /// Set once from the tag's UserValue in Init; assigning FactorValue later changes only this
        /// field, not the tag.
        /// </summary>
        public double       factorvalue;
       
        public string FactorID
        {
            get;
            set;
        }
        
        public WPFIssTag FTFactorTag
        {
            get    { return ftfactortag; }
            set    { ftfactortag = value; }
        }

        public double FactorValue
        {
            get    { return factorvalue; }
            set    { factorvalue = value; }
        }
    }

    public class colFTFactors : System.Collections.CollectionBase    //v3.1.7
    {
        WPFIssTagList          mTags;

        public void Init(WPFIssTagList tags)
        {
            mTags = tags;

            // Only an empty tag list skips population; a non-empty list is expected to contain all
            // three FT factor tags.
            if (mTags.Count > 0)
            {
                for (int i = 0; i < NumFTFactors; i++)
                {
                    clsFTFactor newFactor = new clsFTFactor();
                    string      tagname = string.Format("CombinationFTFactor_{0}", i);
                    newFactor.FTFactorTag = mTags[tagname];
                    newFactor.FactorValue = Convert.ToDouble(mTags[tagname].UserValue);
                    newFactor.FactorID = string.Format("{0}{1}", 'C', i);   //C0...C2
                    List.Add(newFactor);
                }
            }
        }

        /// <summary>
        /// Index is zero-based and must be below Count; the CollectionBase List indexer rejects
        /// anything else.
        /// </summary>
        public clsFTFactor Item(int index)    
        {
            return (clsFTFactor)List[index];
        }
        
        public const int     NumFTFactors = 3;
    }
    
    public class clsWeightingFactor    //v3.1.7
    {
        public PrireRia.ISS.WPFIssTag weightingfactortag;
        public double       factorvalue;
         
        public string FactorID
        {
            get;
            set;
        }
        
        public WPFIssTag WeightingFactorTag
        {
            get    { return weightingfactortag; }
            set    { weightingfactortag = value; }
        }

        public double FactorValue
        {
            get    { return factorvalue; }
            set    { factorvalue = value; }
        }
    }

    public class colWeightingFactors : System.Collections.CollectionBase    //v3.1.7
    {
        WPFIssTagList          mTags;
        /// <summary>
        /// Indexed in step with the weighting factor number, so it needs at least
        /// NumWeightingFactors entries.
        /// </summary>
        readonly string[]       pathTypes = { "Ax", "Sw", "HS", "Cu" };
        public const int     NumWeightingFactors = 4;
        /// <summary>
        /// Added to the loop index to give the ID letter, e.g. i = 2 gives 'A' + 2 = 'C'.
        /// </summary>
        public const char   FactorIDStart = 'A';

        public void Init(WPFIssTagList tags)
        {
            mTags = tags;

            if (mTags.Count > 0)
            {
                for (int i = 0; i < NumWeightingFactors; i++)
                {
                    clsWeightingFactor newFactor = new clsWeightingFactor();
                    string      tagname = string.Format("CombinationWFactor_{0}", i);
                    newFactor.WeightingFactorTag = mTags[tagname];
                    newFactor.FactorValue = Convert.ToDouble(mTags[tagname].UserValue);

                    //name of factor identifies the path type this weighting factor is associated with
                    newFactor.FactorID = string.Format("{0} {1}", (char)(FactorIDStart + i), pathTypes[i]);     // A Ax..D Cu
                    List.Add(newFactor);
                }
            }
        }

        /// <summary>
        /// Zero-based index, matching the order the factors were added in Init.
        /// </summary>
        public clsWeightingFactor Item(int index)    
        {
            return (clsWeightingFactor)List[index];
        }
    }
}
