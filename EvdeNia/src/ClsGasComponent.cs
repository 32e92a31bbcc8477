/*
 * Lets a gas component's mole percentage and normalization setting be read and written as doubles,
 * while the two linked ParmItem entries store them as text. Replacing either entry raises
 * PropertyChanged with that property's name. Writing MolPercent or Normalization only changes the
 * entry's Val and raises nothing here. Both entries must be assigned before the numeric properties
 * are used, and they are left out of XML and binary serialization.
 */
using PrireRia.Parm;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EvdeNia
{
    [Serializable()]
    public class ClsGasComponent : INotifyPropertyChanged
    {
        [NonSerialized]
        private ParmItem normalizationparmitem;
        [NonSerialized]
        private ParmItem molpercentparmitem;


        public string ComponentAcronym { get; set; }

        [XmlIgnore]
        public ParmItem NormalizationParmItem
        {

            get
            {
                return normalizationparmitem;
            }
            set
            {
                normalizationparmitem = value;
                NotifyPropertyChanged("NormalizationParmItem");
            }
        }

        [XmlIgnore()]
        public double MolPercent
        {
            get
            {
                double ret = 0;
                // Text that does not parse as a double, including an empty Val, gives 0 instead of
                // an exception.
                if (double.TryParse(MolPercentParmItem.Val, out double dtemp))
                {
                    ret = dtemp;
                }
                return ret;
            }
            set
            {
                // ToString here and TryParse in the getter both use the current culture, so a
                // value read back on the same machine matches.
                MolPercentParmItem.Val = value.ToString();
            }
        }

        [XmlIgnore()]
        public double Normalization
        {
            get
            {
                double ret = 0;
                // Numeric text is used directly. Otherwise "true" or "false" in any letter case
                // gives 1 or 0, so "True" yields 1.0. Any other text also falls through to 0.
                if (double.TryParse(NormalizationParmItem.Val, out double dtemp))
                {
                    ret = dtemp;
                }
                else
                {
                    if (NormalizationParmItem.Val.ToUpper() == "TRUE")
                    {
                        ret = 1;
                    }
                    else
                    {
                        if (NormalizationParmItem.Val.ToUpper() == "FALSE")
                        {
                            ret = 0;
                        }
                    }
                }
                return ret;
            }
            set
            {
                NormalizationParmItem.Val = value.ToString();
            }
        }

        [XmlIgnore()]
        public ParmItem MolPercentParmItem
        {
            get
            {
                return molpercentparmitem;
            }
            set
            {
                molpercentparmitem = value;
                NotifyPropertyChanged("MolPercentParmItem");
            }
        }
        public string ComponentName { get; set; }

        /// <summary>
        /// Targets the event's backing delegate field, so subscribers are not dragged into binary
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            // The null-conditional call skips raising the event when no listener is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
