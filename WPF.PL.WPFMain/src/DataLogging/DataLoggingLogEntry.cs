/*
 * Defines serializable records for logged data: a unit paired with a double value, and a snapshot
 * of process conditions at a point in time. The snapshot holds gas composition, pressure and
 * temperature with their base values, and several derived quantities. The constructor fills only
 * the inputs; the derived values are assigned separately.
 */
using System;
using EvdeNia;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    [Serializable]
    public class UnitValue
    {
        /// <summary>
        /// Leaves Unit null and Value 0 until the properties are set.
        /// </summary>
        public UnitValue()
        {
        }

        public UnitValue(string unit, double value)
        {
            Unit = unit;
            Value = value;
        }

        public string Unit
        {
            get;
            set;
        }

        public double Value
        {
            get;
            set;
        }
    }

    [Serializable]
    public class ProcessConditionsLogEntry
    {
        /// <summary>
        /// Leaves every property at its default: null strings and composition, zero doubles, and
        /// DateTime.MinValue.
        /// </summary>
        public ProcessConditionsLogEntry()
        {
        }

        /// <summary>
        /// Sets only the measured and base conditions and the entry time. AtmosphericPressure,
        /// LineCompressibility, LineDensity and VOS stay 0 until assigned afterwards.
        /// </summary>
        public ProcessConditionsLogEntry(ColGasComposition gasComp,
                                string pressureType,
                                double basePressure,
                                double baseTemperature, double pressure,
                                double temperature,
                                string units,
                                DateTime entryTime)
        {
            GasComponents = gasComp;
            Units = units;
            PressureType = pressureType;
            BasePressure = basePressure;
            BaseTemperature = baseTemperature;
            Pressure = pressure;
            Temperature = temperature;
            EntryTime = entryTime;
        }

        public double AtmosphericPressure { get; set; }

        public double BasePressure { get; set; }

        public double BaseTemperature { get; set; }

        public DateTime EntryTime { get; set; }

        public ColGasComposition GasComponents { get; set; }

        public double LineCompressibility { get; set; }

        public double LineDensity { get; set; }

        public double Pressure { get; set; }

        public string PressureType { get; set; }

        public double Temperature { get; set; }

        public string Units { get; set; }

        public double VOS { get; set; }

        /// <summary>
        /// Evaluates to 21 at compile time. It is a const, so it is not stored per instance or
        /// serialized.
        /// </summary>
        public const int NumGasComponents = 2 * 7 + 7;
    }
}
