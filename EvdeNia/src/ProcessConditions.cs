/*
 * Holds process and gas conditions as plain settable values, with the unit of each measured
 * quantity kept in a separate string.
 */
namespace EvdeNia
{
    using System.Collections.Generic;

    public class ProcessConditions
    {
        #region Constructors and Destructors

        public ProcessConditions()
        {
            // Starts with an empty list, so components can be added without a null check.
            this.GasComponents = new List<GasComponent>();
        }
        #endregion

        #region Public Properties

        public double BasePressure { get; set; }

        public double BaseTemperature { get; set; }

        public List<GasComponent> GasComponents { get; set; }

        public double LineCompressability { get; set; }

        public double LineDensity { get; set; }

        public string LineDensityUnit { get; set; }

        public double Pressure { get; set; }

        public string PressureUnit { get; set; }

        public double Temperature { get; set; }

        public string TemperatureUnit { get; set; }

        public double VOS { get; set; }

        public string VOSUnit { get; set; }

        #endregion

        //vos aga10 comparison
        public string AGA10VOS { get; set; }
    }
}
