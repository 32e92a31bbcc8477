/*
 * Pairs a number-bearing string with its value and a translated value; setting EnumNumberString
 * also updates the read-only EnumNumber.
 */
using System;
using System.Text.RegularExpressions; 

namespace PrireRia.Parm
{
    public class ParameterEnum
    {
        private int enumnumber;
        public int EnumNumber
        {
            get { return enumnumber; }
        }
        private string enumnumberstring; 
        public string EnumNumberString
        {
            get { return enumnumberstring; }
            set
            {
                enumnumberstring = value;
                int outparse;
                // Every non-digit is removed before parsing, so "E-12" and "a1b2" both give 12; if
                // no digits are left or the value is too large for an int, EnumNumber keeps its
                // old value, 0 at first.
                if (int.TryParse(Regex.Replace(enumnumberstring, @"[^\d]", ""), out outparse))
                    enumnumber = outparse;
            }
        }
        public string EnumVal
        {
            get; 
            set; 
        }
        public string TranslatedEnumVal
        {
            get;
            set; 
        }
    }
}
