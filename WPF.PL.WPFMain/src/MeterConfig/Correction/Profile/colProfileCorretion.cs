/*
 * Builds six profile correction entries from a tag list. Init first creates all six items with
 * their numbering and axial values. Three more passes then fill swirl, half-square and custom
 * values into those items by index, so the first loop has to run before them. When a tag lookup
 * returns null, that value stays 0 and its tag stays null.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction.Profile
{
    public  class  colProfileCorretion : CollectionBase

    {
        private PrireRia.ISS.WPFIssTagList mTags;

        public void Init(PrireRia.ISS.WPFIssTagList tags, int startagid)
        {
            mTags = tags;
            String TagLbl;
        
            // first fill in all 6 of the Profile axial
            for (int i = 0; i < 6; i++)
            {
                clsProfileCorrection obj = new clsProfileCorrection();
                obj.P = i+1;

                obj.PathName = "P" + obj.P.ToString();
                TagLbl = String.Format("ProfileAxial_{0}", i);

                if (mTags[TagLbl] != null)
                {
                    obj.ProfileAxialTag = mTags[TagLbl];
                    obj.ProfileAxial = Convert.ToDouble(mTags[TagLbl].UserValue);
                }
                List.Add(obj);
            }

            // second fill in all 6 Profile Swirl 
            for (int i = 0; i < 6; i++)
            {
                TagLbl = String.Format("ProfileSwirl_{0}", i);

                if (mTags[TagLbl] != null)
                {
                    Item(i).ProfileSwirlTag = mTags[TagLbl];
                    Item(i).ProfileSwirl= Convert.ToDouble(mTags[TagLbl].UserValue);
                }
            }

            for (int i = 0; i < 6; i++)
            {
                TagLbl = String.Format("ProfileHalfSq_{0}", i);

                if (mTags[TagLbl] != null)
                {
                    Item(i).ProfileHalfSquareTag  = mTags[TagLbl];
                    Item(i).ProfileHalfSquare = Convert.ToDouble(mTags[TagLbl].UserValue);
                }
            }

            for (int i = 0; i < 6; i++)
            {
                TagLbl = String.Format("ProfileCustom_{0}", i);

                if (mTags[TagLbl] != null)
                {
                    Item(i).ProfileCustomTag = mTags[TagLbl];
                    Item(i).ProfileCustom = Convert.ToDouble(mTags[TagLbl].UserValue);
                }
            }
        }

        /// <summary>
        /// Returns the entry at a 0-based index; for example, Item(0) is the entry numbered P1.
        /// </summary>
        public clsProfileCorrection Item(int index)
        {
            return (clsProfileCorrection)List[index];
        }
     
    }

}
