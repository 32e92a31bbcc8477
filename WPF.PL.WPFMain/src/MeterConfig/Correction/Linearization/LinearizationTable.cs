/*
 * Builds a fixed ten-row, two-column linearization table for one flow direction from a tag list.
 * Init looks up tags named LinearizationTable{Forward|Reverse}_{row}_{column}. Column 0 supplies
 * each row's Q and column 1 its Factor, and each row stores both the tag and its UserValue
 * converted to double.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PrireRia.ISS;


namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction.Linearization
{
    public class LinearizationTable : CollectionBase
    {
        public enum enumDirection
        {
            eForward,
            eReverse
        }

        public const int NumDataPoints = 10;
        public const int NumColumns = 2;

        private WPFIssTagList mTags;

        public void Init(WPFIssTagList tags, enumDirection edirection)
        {
            mTags = tags;
            string sdir;
            string TagLbl;

            if (edirection == enumDirection.eForward)
            {
                sdir = "Forward";
            }
            else
            {
                sdir = "Reverse";
            }

           // Example: with eReverse, row 3 reads LinearizationTableReverse_3_0 for Q and
           // LinearizationTableReverse_3_1 for the factor. Init appends rows without clearing, so
           // a second call adds ten more.
           for (int i = 0; i < NumDataPoints; i++)
            {
                clsLinearizationTableItem obj = new clsLinearizationTableItem();

                for (int j = 0; j < NumColumns; j++)
                {
                    TagLbl = String.Format("LinearizationTable{0}_{1}_{2}", sdir, i, j);

                    if (j == 0)
                    {
                        obj.QTag = mTags[TagLbl];
                        obj.Q = Convert.ToDouble(mTags[TagLbl].UserValue);
                    }
                    else
                    {
                        obj.FactorTag = mTags[TagLbl];
                        obj.Factor = Convert.ToDouble(mTags[TagLbl].UserValue);
                    }
                }
                List.Add(obj);
            }
        }
        public void Add(clsLinearizationTableItem item)
        {
            List.Add(item);
        }

        /// <summary>
        /// Casts the stored object back; throws for an index outside 0 to Count - 1.
        /// </summary>
        public clsLinearizationTableItem Item(int index)
        {
            return (clsLinearizationTableItem)List[index];
        }
    }
}
