/*
 * Holds one linearization row: the Q and factor values with the tags they were read from. Each
 * property reads and writes the public field of the same name, so both routes share storage.
 */
using PrireRia.ISS;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction.Linearization
{
    public class clsLinearizationTableItem 
    {
        public PrireRia.ISS.WPFIssTag factortag;
        public PrireRia.ISS.WPFIssTag qtag;
        public double factor;
        public double q;

        public PrireRia.ISS.WPFIssTag FactorTag
        {
            get { return factortag; }
            set { factortag = value; }
        }

        public PrireRia.ISS.WPFIssTag QTag
        {
            get { return qtag; }
            set { qtag = value; }
        }

        public double Factor
        {
            get { return factor; }
            set { factor = value; }
        }

        public double Q
        {
            get { return q; }
            set { q = value; }
        }
    }
}
