/*
 * A plain holder for one gas component: its sequence number, name, acronym and mole percentage,
 * all settable after construction.
 */
namespace EvdeNia
{
    public class GasComponent
    {
        public int Sequence { get; set; }
        public string Name { get; set; }
        public string Acronym { get; set; }
        public double MolPercent { get; set; }

        public GasComponent(int seq, string name, string acronym, double molPercent)
        {
            this.Sequence = seq;
            this.Name = name;
            this.Acronym = acronym;
            this.MolPercent = molPercent;
        }
    }

}
