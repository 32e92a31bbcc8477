/*
 * Converts measurement values between a gas flow meter's internal units and the metric or US units
 * shown to the user. Most public static methods multiply or divide by one of the private factor
 * constants below; temperatures and gauge/absolute pressure use an offset instead. Four
 * dispatchers (meter to US, meter to metric, US to meter, metric to meter) take a unit name string
 * and pick one of those methods in a switch. Two more dispatchers toggle shown values between US
 * and metric. Pressure passes through a second layer that reads the user's Preferences (gauge or
 * absolute, bar or MPa, atmospheric pressure) and the Ph string, which says whether the meter's
 * value is absolute or gauge. No state is kept between calls; when a pressure unit arrives with a
 * null Preferences, one is created and loaded for that call.
 */
using System;

namespace PrireRia.Utils
{
    /// <summary>
    /// Holds only static methods and constants, so nothing needs creating or initialising first and
    /// calls may come in any order. The only outside types it relies on are Preferences and the
    /// pressure and unit-system constants on Utils.
    /// </summary>
    public class ConversionFactors
    {
        /// <summary>
        /// Multipliers that bring the meter's metric pressure units to bar, which is where the
        /// preference pressure helpers start. For example, 3 MPa × 10 = 30 bar and 150 kPa × 0.01 =
        /// 1.5 bar.
        /// </summary>
        const double MilliBarToBar          = 0.001; //MBAR to Bar
        const double KilopascalToBar        = 0.01;     //KPA to Bar
        const double MegaPascalToBar        = 10;           //MPA to Bar
        /// <summary>
        /// Turns kilogram-force per square centimetre into bar: 2 × 0.980665 = 1.96133 bar.
        /// BarToKgPerScm further down is its reciprocal, so a round trip returns the input to
        /// within rounding.
        /// </summary>
        const double KgPerScmToBar          = 0.980665; // KPG/SCM to Bar
        /// <summary>
        /// Length factors. MetersToFeet also serves velocity: the feet-per-second methods divide by
        /// it to reach metres per second, because the time unit cancels. For example, 10 ft /
        /// 3.28084 = 3.048 m.
        /// </summary>
        const double MetersToFeet           = 3.28084; //Meter to Feet
        const double MilliMetersToFeet      = 0.00328084;   //MMTR to FEET
        const double MilliMetersToMeter     = 0.001;            // MMTR to METER
        const double InchesToMeters         = 0.0254;   //INCH to MTR
        const double InchesToMilliMeters    = 25.4;     //INCH to MM
        /// <summary>
        /// Holds the number of inches in one foot. ConvertFeetToInches multiplies by it (2 ft → 24
        /// in) and ConvertInchesToFeet divides by it (36 in → 3 ft).
        /// </summary>
        const double InchesToFeet           = 12; // INCH to FT
        /// <summary>
        /// This is a rounded reciprocal of 3600, so results carry a small rounding error: 3600 m/h
        /// × 0.0002777778 = 1.00000008 m/s, not exactly 1.
        /// </summary>
        const double MetersPerHourToMetersPerSeconds    = 0.0002777778; //(1/3600); //M/HR to M/SEC
        /// <summary>
        /// Equals 0.3048 / 3600, rounded, so 3600 ft/h × 0.00008466667 gives about 0.3048 m/s.
        /// </summary>
        const double FeetPerHourToMetersPerSeconds      = 0.00008466667; //(0.3048/3600); // FT/HR to M/SEC
        const double MetersPerSecondToFeetPerSeconds    = 3.28084; // M/SEC to FT/SEC
        const double FeetPerHourToFeetPerSeconds        = 0.0002777778;//(1/3600); // FT/HR to FT/SEC
        /// <summary>
        /// Flow factors toward cubic metres per hour, the flow unit that the meter-to-metric
        /// dispatcher produces. For example, 0.5 m³/s × 3600 = 1800 m³/h.
        /// </summary>
        const double CbmPerSecondToCubicPerHour         = 3600;  // M3/SEC to M3/HR
        const double LiterPerHourToCubicPerHour         = 0.001;// (1/1000); // L/HR to M3/HR
        const double LiterPerSecondToCubicPerHour       = 3.6; //(3600/1000); //L/SEC to M3/HR
        const double CftPerHourToCubicPerHour           = 0.02831685; //(1/35.31467); // FT3/HR to M3/HR
        /// <summary>
        /// Equals 3600 seconds divided by 35.31467 cubic feet per cubic metre, so 1 ft³/s becomes
        /// 101.94 m³/h.
        /// </summary>
        const double CftPerSecondToCubicPerHour         = 101.9406; //(3600/35.31467); // FT3/SEC to M3/HR
        /// <summary>
        /// The number of cubic feet in one cubic metre. It is reused for plain volume
        /// (ConvertCubicMeterToCubicFoot), and ConvertCftPerHourToCbmPerHour and
        /// ConvertCftPerHourToCubicPerHour divide by it to go back. For example, 10 m³/h gives
        /// 353.1467 ft³/h.
        /// </summary>
        const double CbmPerHourToCftPerHour             = 35.31467; // M3/HR to FT3/HR
        /// <summary>
        /// Combines the volume and time factors: 35.31467 × 3600 = 127132.8, so 0.01 m³/s becomes
        /// 1271.328 ft³/h.
        /// </summary>
        const double CbmPerSecondToCftPerHour           = 127132.8; //(35.31467*3600); // M3/SEC to FT3/HR.
        const double LiterPerHourToCftPerHour           = 0.03531467;// (1/28.31685); //LITER/HR to FT3/HR
        const double LiterPerSecondToCftPerHour         = 127.1328 ;//(35.31467*3600/1000);// LITER/Sec to FT3/HR
        const double CftPerSecondToCftPerHour           = 3600; // FT3/SEC to FT3/HR
        /// <summary>
        /// Mass factors. LbToKg is the rounded reciprocal of KgToLb, so a kg → lb → kg round trip
        /// lands close to the input but not exactly on it.
        /// </summary>
        const double KgToLb                             = 2.204623; //KG to LB
        const double LbToKg                             = 0.4535924; // (1/2.204623); // LB to KG
        /// <summary>
        /// The meter-to-display dispatchers turn minutes and hours into seconds with these. The
        /// reverse dispatchers use SecondsToMinutes and SecondsToHours further down.
        /// </summary>
        const double MinutesToSeconds                   = 60; //1min = 60sec
        const double HoursToSeconds                     = 3600; // 1hour = 3600 Sec
        /// <summary>
        /// Energy factors toward megajoules, the metric energy unit: 2 kWh × 3.6 = 7.2 MJ and 0.5
        /// GJ × 1000 = 500 MJ.
        /// </summary>
        const double KilowattHourToMJ                   = 3.6;// KWHr to M Joule
        const double GJToMJ                             = 1000;// GJ To MJ
        const double KiloCalorieToMJ                    = 0.004184;// (1/239.006); // kCal To MJ
        /// <summary>
        /// Energy factors toward BTU, used by the meter-to-US dispatcher. 1 kWh × 3412.14163 gives
        /// 3412.14 BTU, which agrees with 3.6 MJ × 947.81712.
        /// </summary>
        const double KiloWattHourToBTU                  = 3412.14163;// KWHr To BTU
        const double GJToBTU                            = 947817.12;//(1/1.055E-6); // GJ to BTU
        const double MJToBTU                            = 947.81712; // (1/1.055E-3); // MJ To BTU
        const double KiloCalorieToBTU                   = 3.96566683; // kCal to BTU
        /// <summary>
        /// Volume factors. CubicFootToCubicMeter has the same value as CftPerHourToCubicPerHour
        /// because the time unit is the same on both sides.
        /// </summary>
        const double CubicFootToCubicMeter              = 0.02831685; // (1/35.31467); // ft3 to m3
        const double LitersToCubicMeter                 = 0.001;// (1/1000); // L to m3
        const double LitersToCubicFeet                  = 0.03531467;// (1/28.31685); // L to ft3
        /// <summary>
        /// Factors for counts per volume, used for the units UnImpPerLiter and UnImpPerCft. A count
        /// per litre is 1000 times the count per cubic metre, so 2 per L becomes 2000 per m³.
        /// </summary>
        const double InverseLiterToInverseCubicMeter    = 1000; // (1/L) to (1/M3)
        const double InverseCubicFeetToInverseCubicMeter= 35.31467; // 1/FT3 to 1/M3
        const double InverseCubicMeterToInverseLiter    = 0.001; // (1/m3) to (1/L)
        const double InverseCubicMeterToInverseCubicFeet= 0.02831685; // (1/m3) to (1/FT3)
        /// <summary>
        /// Density factors that change one part and keep the other. The first changes the mass unit
        /// (10 lb/m³ × 0.45359237 = 4.5359 kg/m³); the second changes the volume unit (10 lb/m³ ×
        /// 0.02831685 = 0.2832 lb/ft³).
        /// </summary>
        const double LbM3ToKgM3                         = 0.45359237; // Lb/M3 to Kg/M3
        const double LbM3ToLbft3                        = 0.02831685; // Lb/m3 to Lb/ft3
        /// <summary>
        /// A reciprocal pascal/psi pair: their product is 1 to about eleven digits. Neither carries
        /// an atmospheric offset; the methods that need a gauge/absolute shift add or subtract it
        /// separately.
        /// </summary>
        const double PsiaToPa                           = 6894.757279867757; // PSIA to Pa
        const double PaToPsia                           = 0.00014503773801; // (1/6894.7573) // Pa to PSIA
        /// <summary>
        /// Dynamic viscosity: 1 cP is 0.001 Pa·s. The constant cPtoPas further down has the same
        /// value, and that is the one ConvertcpToPas uses.
        /// </summary>
        const double CPtoPas                            = 0.001; // (1/1000); // cP to Pas
        const double PastocP                            = 1000; // (cP/Pas) // Pas to cP
        /// <summary>
        /// 0.1 MPa × 145.03773801 = 14.5038 psi. PsiaToMPa is its reciprocal.
        /// </summary>
        const double MPaToPsia                          = 145.03773801; // MPa to PSIA
        const double PsiaToMPa                          = 0.0068947572798678;// 1/145.03773801
        /// <summary>
        /// Psi to bar. ConvertBarToPsi divides by this same value instead of keeping a second
        /// constant: 1 bar / 0.06894757 = 14.5038 psi, and 14.5038 psi × 0.06894757 = 1.0000 bar.
        /// </summary>
        const double PSIAToBar                          = 0.06894757;//PSIA to Bar
        const double MPaToBar                           = 10;//MPA to Bar
        /// <summary>
        /// Holds the number of square feet in one square metre. ConvertSquareFeetToSquareMeters
        /// divides by it (107.64 ft² → 10 m²) and ConvertSquareMetersToSquareFeet multiplies by it.
        /// </summary>
        const double SquareFeetToSquareMeters           = 10.764; // FT2 to M2
        /// <summary>
        /// Hold square inches per square metre (1550) and square inches per square foot (144). The
        /// methods going to square metres or square feet divide, for example 288 in² / 144 = 2 ft².
        /// </summary>
        const double SquareInchesToSquareMeters         = 1550; //In2 to M2
        const double SquareInchesToSquareFeet           = 144; //In2 to Ft2
        /// <summary>
        /// Viscosity in pound-force time per square foot. 1 lbf·s/ft² = 47.88 Pa·s, and the hourly
        /// form is about 47.88 × 3600 ≈ 172369. The centipoise forms are those values times 1000
        /// (47880, and about 1.724E+8).
        /// </summary>
        const double LbForceSecondPerSftToPaS               = 47.88; // from lb/f.sec/ft2 to Pa.s
        const double LbForceHourPerSftToPaS                 = 172369; //lbf/hr.ft2 to p..s    
        const double LbForceHourPerSftTocP                  = 1.724E+8; // lbf.hr/ft2 to cP
        const double LbForceSecondPerSftTocp                = 47880; // lbf.s/ft2 to cP
        /// <summary>
        /// 304.8 mm per foot and 1000 mm per metre. The US-to-meter and metric-to-meter dispatchers
        /// use them for UnMilliMeter.
        /// </summary>
        const double FeetToMilliMeters                      = 304.8; // FT to MM
        const double MeterToMilliMeters                     = 1000; // M to MM                    
        //=============Conversion to US Unit========================
        const double MetersPerSecondsToMetersPerHour        = 3600; // M/s to M/h 
        /// <summary>
        /// Velocity factors out of metres or feet per second. 11811.027 ≈ 3.28084 × 3600, so 1 m/s
        /// becomes 11811 ft/h; 1097.287 ≈ 0.3048 × 3600, so 1 ft/s becomes 1097.3 m/h.
        /// </summary>
        const double MetersPerSecondsToFeetPerHour          = 11811.027; // M/s to ft/h
        const double MetersPerSecondsToFeetPerSecond        = 3.28084; // M/s to ft/s
        const double FeetPerSecondsToMetersPerHour          = 1097.287; // ft/s to m/h
        const double FeetPerSecondsToMetersPerSecond        = 0.3048; // ft/s to m/s
        const double FeetPerSecondsToFeetPerHour            = 3600; // ft/s to ft/h
        /// <summary>
        /// Flow factors out of cubic metres or cubic feet per hour, the reverse of the group above.
        /// For example, 0.2777778 turns 36 m³/h into 10 L/s, and 0.00980963 turns 100 m³/h into
        /// 0.981 ft³/s.
        /// </summary>
        const double CubicPerHourToCbmPerSecond             = 0.0002777778; // M3/HR to M3/SEC
        const double CubicPerHourToLiterPerHour             = 1000; // m3/h to L/hr
        const double CubicPerHourToLiterPerSecond           = 0.2777778;// m3/h to L/s
        const double CubicPerHourToCftPerSecond             = 0.00980963; // m3/h to ft3/s
        const double CftPerHourToCbmPerSecond               = 0.000007865791; // ft3/h to m3/s
        const double CftPerHourToLiterPerHour               = 28.31685; // ft3/h to L/h
        const double CftPerHourToLiterPerSecond             = 0.007865791; // ft3/h to L/s
        const double CftPerHourToCftPerSecond               = 0.0002777778; // ft3/h to ft3/s       
        /// <summary>
        /// Rounded reciprocals of 60 and 3600. The reverse dispatchers use them to undo the
        /// minute-to-second and hour-to-second step, so 120 s becomes 2.0000004 min.
        /// </summary>
        const double SecondsToMinutes                       = 0.01666667; // s to min
        const double SecondsToHours                         = 0.0002777778; // s to h
        /// <summary>
        /// Energy factors out of megajoules. MJToBtu has more digits than MJToBTU above;
        /// ConvertMJToBtu uses one and ConvertMJToBTU uses the other.
        /// </summary>
        const double MJToKilowattHour                       = 0.277777778; // MJ to kWh
        const double MJToGJ                                 = 0.001; // MJ to GJ
        const double MJToKiloCalorie                        = 239.0057361376673; // MJ to kCal
        const double MJToBtu                                = 947.8171226670133; // MJ to Btu
        /// <summary>
        /// Energy factors out of BTU: 1 BTU = 0.000293071 kWh = 0.001055056 MJ, so 1000 BTU becomes
        /// 1.055056 MJ.
        /// </summary>
        const double BTUToKiloWattHour                      = 0.0002930710704408832; // BTU to KWHr
        const double BTUToGJ                                = 1.055055852968766E-6; // BTU to GJ 
        const double BTUToMJ                                = 0.001055055852968; // BTU to MJ
        const double BTUToKiloCalorie                       = 0.25216440081024;
        /// <summary>
        /// 1 m³ = 1000 L and 1 ft³ = 28.31685 L.
        /// </summary>
        const double CubicMeterToLiters                     = 1000; // M3 to L
        const double CubicFeetToLiters                      = 28.31685; // ft3 to L
        /// <summary>
        /// Turns lb/ft³ into kg/m³. ConvertlbFt3ToKgM3 and ConvertLbFt3ToKgM3 both multiply by it,
        /// and ConvertKgM3ToLbFt3 divides by it, so 16.01846 kg/m³ becomes 1 lb/ft³.
        /// </summary>
        const double lbFt3ToKgM3                            = 16.01846; // lb/ft3 to kg/m3        
        const double KgM3ToLbM3                             = 2.20462262; // kg/m3 to lb/m3
        const double Lbft3ToLbM3                            = 35.31467; // lb/ft3 to lb/m3
        const double cPtoPas                                = 0.001; // cP to Pa.s        
        /// <summary>
        /// Factors out of bar, applied once a value has been brought to bar. For example, 2 bar
        /// becomes 0.2 MPa, 2000 mbar, 200 kPa or 2.0394 kgf/cm².
        /// </summary>
        const double BarToMPa                               = 0.1; // bar to MPa
        const double BarToKgPerScm                          = 1.019716212; // bar to kg/cm2
        const double BarToMilliBar                          = 1000; // bar to mbar
        const double BarToKilopascal                        = 100; // bar to kPa
        /// <summary>
        /// Kinematic viscosity factors into square metres per second: 1 cSt = 1e-6 m²/s and 1 cm²/s
        /// = 1e-4 m²/s. The methods going out of m²/s divide by these same factors.
        /// </summary>
        const double ScmPerSecondToSmPerSecond              = 0.0001; // Cm2/s to m2/s
        const double CentiStokesToSmPerSecond               = 0.000001; // cSt to m2/s
        const double SftPerSecondToSmPerSecond              = 0.0929; // Ft2/s to m2/s
        const double SquareInchePerSecondToSmPerSecond      = 0.0006452; // In2/s to m2/s
        /// <summary>
        /// Kinematic viscosity factors into square feet per second. For example, 100 cSt ×
        /// 0.00001076 = 0.001076 ft²/s.
        /// </summary>
        const double SmPerSecondToSftPerSecond              = 10.76; // m2/s to ft2/s
        const double ScmPerSecondToSftPerSecond             = 0.001076; // cm2/s to ft2/s
        const double CentiStokesToSftPerSecond              = 0.00001076; // cSt os ft2/s
        const double SquareInchePerSecondToSftPerSecond     = 0.006944; // in2/s to ft2/s
        /// <summary>
        /// Specific volume: 1 ft³/lb ≈ 0.06243 m³/kg, and 1 cm³/g = 0.001 m³/kg ≈ 0.01602 ft³/lb.
        /// The reverse methods divide by the same factors.
        /// </summary>
        const double CftPerLbToCbmPerKilogram               = 0.06243; // ft3/lb to m3/kg
        const double CcmPerGramToCbmPerKilogram             = 0.001; // cc/g to m3/kg
        const double CcmPerGramToCftPerLb                   = 0.01602; // cc/g to ft3/lb
        /// <summary>
        /// Molar energy factor. ConvertWattHourPerMolToKiloJoulePerMol multiplies by it and
        /// ConvertKiloJoulePerMolToWattHourPerMol divides by it, so each undoes the other.
        /// </summary>
        const double WattHourPerMolToKiloJoulePerMol        = 3.6; // Watt.h/mol to kJ/mol

        /// <summary>
        /// Multiplies m/s by 3600, so 2 m/s becomes 7200 m/h. The metric-to-meter dispatcher calls
        /// it for UnMeterPerHour.
        /// </summary>
        public static double ConvertMetersPerSecondsToMetersPerHour(double metersPerSeconds)
        {
            return (metersPerSeconds * MetersPerSecondsToMetersPerHour);
        }
        /// <summary>
        /// 1 m/s becomes 11811.027 ft/h. The metric-to-meter dispatcher calls it for UnFeetPerHour.
        /// </summary>
        public static double ConvertMetersPerSecondsToFeetPerHour(double metersPerSeconds)
        {
            return (metersPerSeconds * MetersPerSecondsToFeetPerHour);
        }
        /// <summary>
        /// Gives the same result as ConvertMeterPerSecondToFeetPerSecond, whose constant has the
        /// same value.
        /// </summary>
        public static double ConvertMetersPerSecondsToFeetPerSecond(double metersPerSeconds)
        {
            return (metersPerSeconds * MetersPerSecondsToFeetPerSecond);
        }
        /// <summary>
        /// 2 ft/s × 1097.287 = 2194.574 m/h.
        /// </summary>
        public static double ConvertFeetPerSecondsToMetersPerHour(double feetPerSeconds)
        {
            return (feetPerSeconds * FeetPerSecondsToMetersPerHour);
        }
        /// <summary>
        /// Divides by MetersToFeet instead of multiplying by the 0.3048 constant. Either way, 1
        /// ft/s gives about 0.3048 m/s.
        /// </summary>
        public static double ConvertFeetPerSecondsToMetersPerSecond(double feetPerSeconds)
        {
            return (feetPerSeconds / MetersToFeet);
        }
        public static double ConvertFeetPerSecondsToFeetPerHour(double feetPerSeconds)
        {
            return (feetPerSeconds * FeetPerSecondsToFeetPerHour);
        }
        /// <summary>
        /// 36 m³/h × 0.0002777778 gives 0.01 m³/s.
        /// </summary>
        public static double ConvertCubicPerHourToCbmPerSecond(double cubicPerHour)
        {
            return (cubicPerHour * CubicPerHourToCbmPerSecond);
        }
        public static double ConvertCubicPerHourToLiterPerHour(double cubicPerHour)
        {
            return (cubicPerHour * CubicPerHourToLiterPerHour);
        }
        public static double ConvertCubicPerHourToLiterPerSecond(double cubicPerHour)
        {
            return (cubicPerHour * CubicPerHourToLiterPerSecond);
        }
        /// <summary>
        /// Reuses the volume factor 35.31467, because the per-hour time unit does not change.
        /// </summary>
        public static double ConvertCubicPerHourToCftPerHour(double cubicPerHour)
        {
            return (cubicPerHour * CbmPerHourToCftPerHour);
        }
        public static double ConvertCubicPerHourToCftPerSecond(double cubicPerHour)
        {
            return (cubicPerHour * CubicPerHourToCftPerSecond);
        }
        /// <summary>
        /// Divides by 35.31467, so 353.1467 ft³/h becomes 10 m³/h. It does the same arithmetic as
        /// ConvertCftPerHourToCubicPerHour.
        /// </summary>
        public static double ConvertCftPerHourToCbmPerHour(double cftPerHour)
        {
            return (cftPerHour / CbmPerHourToCftPerHour);
        }
        /// <summary>
        /// 1 ft³/h becomes 7.865791e-6 m³/s, which is 0.02831685 / 3600.
        /// </summary>
        public static double ConvertCftPerHourToCbmPerSecond(double cftPerHour)
        {
            return (cftPerHour * CftPerHourToCbmPerSecond);
        }
        public static double ConvertCftPerHourToLiterPerHour(double cftPerHour)
        {
            return (cftPerHour * CftPerHourToLiterPerHour);
        }
        public static double ConvertCftPerHourToLiterPerSecond(double cftPerHour)
        {
            return (cftPerHour * CftPerHourToLiterPerSecond);
        }
        public static double ConvertCftPerHourToCftPerSecond(double cftPerHour)
        {
            return (cftPerHour * CftPerHourToCftPerSecond);
        }
        /// <summary>
        /// Multiplies by 0.4535924, so 10 lb becomes 4.535924 kg.
        /// </summary>
        public static double ConvertLbToKg(double lb)
        {
            return (lb * LbToKg);
        }
        public static double ConvertKgToLb(double kg)
        {
            return (kg * KgToLb);
        }
        /// <summary>
        /// Undoes ConvertMinutesToSeconds, apart from the rounding in the factor.
        /// </summary>
        public static double ConvertSecondsToMinutes(double seconds)
        {
            return (seconds * SecondsToMinutes);
        }
        public static double ConvertSecondsToHours(double seconds)
        {
            return (seconds * SecondsToHours);
        }
        /// <summary>
        /// 3.6 MJ becomes 1.0000000 kWh.
        /// </summary>
        public static double ConvertMJToKilowattHour(double mJ)
        {
            return (mJ * MJToKilowattHour);
        }
        public static double ConvertMJToGJ(double mJ)
        {
            return (mJ * MJToGJ);
        }
        public static double ConvertMJToKiloCalorie(double mJ)
        {
            return (mJ * MJToKiloCalorie);
        }
        /// <summary>
        /// Uses MJToBtu (947.8171226670133). ConvertMJToBTU, which uses MJToBTU, gives the same
        /// value to seven digits.
        /// </summary>
        public static double ConvertMJToBtu(double mJ)
        {
            return (mJ * MJToBtu);
        }
        /// <summary>
        /// 3412.14163 BTU becomes about 1 kWh.
        /// </summary>
        public static double ConvertBTUToKiloWattHour(double bTU)
        {
            return (bTU * BTUToKiloWattHour);
        }
        public static double ConvertBTUToGJ(double bTU)
        {
            return (bTU * BTUToGJ);
        }
        public static double ConvertBTUToMJ(double bTU)
        {
            return (bTU * BTUToMJ);
        }
        /// <summary>
        /// 1 BTU becomes 0.2521644 kcal, so 3.96566683 BTU becomes about 1 kcal; this undoes
        /// ConvertKiloCalorieToBTU.
        /// </summary>
        public static double ConvertBTUToKiloCalorie(double bTU)
        {
            return (bTU * BTUToKiloCalorie);
        }
        /// <summary>
        /// 10 ft³ becomes 0.2831685 m³.
        /// </summary>
        public static double ConvertCubicFootToCubicMeter(double cubicFoot)
        {
            return (cubicFoot * CubicFootToCubicMeter);
        }
        /// <summary>
        /// Uses the flow constant CbmPerHourToCftPerHour; the same 35.31467 factor holds for plain
        /// volume.
        /// </summary>
        public static double ConvertCubicMeterToCubicFoot(double cubicMeter)
        {
            return (cubicMeter * CbmPerHourToCftPerHour);
        }
        public static double ConvertCubicMeterToLiters(double cubicMeter)
        {
            return (cubicMeter * CubicMeterToLiters);
        }
        public static double ConvertCubicFeetToLiters(double cubicFeet)
        {
            return (cubicFeet * CubicFeetToLiters);
        }
        /// <summary>
        /// Counts per volume scale the opposite way to volume. A cubic metre holds 35.31467 cubic
        /// feet, so 1 per ft³ is 35.31467 per m³.
        /// </summary>
        public static double ConvertInverseCubicFeetToInverseCubicMeter(double inversecubicfeet)
        {
            return (inversecubicfeet * InverseCubicFeetToInverseCubicMeter);
        }
        /// <summary>
        /// 2 per litre becomes 2000 per m³.
        /// </summary>
        public static double ConvertInverseLitersToInverseCubicMeter(double inverseliters)
        {
            return (inverseliters * InverseLiterToInverseCubicMeter);
        }
        /// <summary>
        /// This and the next method undo the two above: 2000 per m³ becomes 2 per L, and 35.31467
        /// per m³ × 0.02831685 becomes 1 per ft³.
        /// </summary>
        public static double ConvertInverseCubicMeterToInverseLiters(double inversecubicmeters)
        {
            return (inversecubicmeters * InverseCubicMeterToInverseLiter);
        }
        public static double ConvertInverseCubicMeterToInverseCubicFeet(double inversecubicmeters)
        {
            return (inversecubicmeters * InverseCubicMeterToInverseCubicFeet);
        }
        /// <summary>
        /// 2 lb/ft³ becomes 32.03692 kg/m³. ConvertLbFt3ToKgM3 further down does the same
        /// multiplication; the two names differ only in letter case.
        /// </summary>
        public static double ConvertlbFt3ToKgM3 (double LbFt3)
        {
            return (LbFt3 * lbFt3ToKgM3);
        }
        /// <summary>
        /// Divides by lbFt3ToKgM3 instead of keeping a separate factor, so 32.03692 kg/m³ becomes 2
        /// lb/ft³.
        /// </summary>
        public static double ConvertKgM3ToLbFt3(double kgM3)
        {
            return (kgM3 / lbFt3ToKgM3);
        }
        /// <summary>
        /// 10 kg/m³ becomes 22.0462 lb/m³; the volume unit stays the same.
        /// </summary>
        public static double ConvertKgM3ToLbM3(double kgM3)
        {
            return (kgM3 * KgM3ToLbM3);
        }
        /// <summary>
        /// A cubic metre holds 35.31467 cubic feet, so the same mass per the larger volume scales
        /// up: 1 lb/ft³ becomes 35.31467 lb/m³.
        /// </summary>
        public static double ConvertLbft3ToLbM3(double lbft3)
        {
            return (lbft3 * Lbft3ToLbM3);
        }
        /// <summary>
        /// 0.001 lbf·h/ft² × 172369 = 172.369 Pa·s.
        /// </summary>
        public static double ConvertLbForceHourPerSftToPaS(double lbforce)
        {
            return (lbforce * LbForceHourPerSftToPaS);
        }
        /// <summary>
        /// 2 lbf·s/ft² becomes 95.76 Pa·s.
        /// </summary>
        public static double ConvertLbForceSecondPerSftToPaS(double lbforce)
        {
            return (lbforce * LbForceSecondPerSftToPaS);
        }
        /// <summary>
        /// This and the next method divide by the factors the two methods above multiply by. A
        /// result passed back therefore returns the original input.
        /// </summary>
        public static double ConvertPaSToLbForceHourPerSft(double pas)
        {
            return (pas / LbForceHourPerSftToPaS);
        }
        public static double ConvertPaSToLbForceSecondPerSft(double pas)
        {
            return (pas / LbForceSecondPerSftToPaS);
        }
        /// <summary>
        /// 1 lbf·h/ft² becomes 1.724E+8 cP. The meter-to-US dispatcher calls it when version28 is
        /// set.
        /// </summary>
        public static double ConvertLbForceHourPerSftTocp(double lbforce)
        {
            return (lbforce * LbForceHourPerSftTocP);
        }
        public static double ConvertLbForceSecondPerSftTocp(double lbforce)
        {
            return (lbforce * LbForceSecondPerSftTocp);
        }
        /// <summary>
        /// Takes the centipoise value and divides by 1.724E+8, which undoes
        /// ConvertLbForceHourPerSftTocp.
        /// </summary>
        public static double ConvertcPToLbForceHourPerSft(double lbforce)
        {
            return (lbforce / LbForceHourPerSftTocP);
        }
        /// <summary>
        /// 47880 cP becomes 1 lbf·s/ft².
        /// </summary>
        public static double ConvertcPToLbForceSecondPerSft(double lbforce)
        {
            return (lbforce / LbForceSecondPerSftTocp);
        }
        /// <summary>
        /// 5 cm²/s × 0.0001 = 0.0005 m²/s.
        /// </summary>
        public static double ConvertScmPerSecondToSmPerSecond(double scmpersecond)
        {
            return (scmpersecond * ScmPerSecondToSmPerSecond);
        }
        /// <summary>
        /// 1 cSt is 1e-6 m²/s, so 100 cSt becomes 0.0001 m²/s.
        /// </summary>
        public static double ConvertCentiStokesToSmPerSecond(double centistokes)
        {
            return (centistokes * CentiStokesToSmPerSecond);
        }
        /// <summary>
        /// 2 ft²/s becomes 0.1858 m²/s.
        /// </summary>
        public static double ConvertSftPerSecondToSmPerSecond(double sftpersecond)
        {
            return (sftpersecond * SftPerSecondToSmPerSecond);
        }
        /// <summary>
        /// 1 in²/s becomes 0.0006452 m²/s.
        /// </summary>
        public static double ConvertSquareInchePerSecondToSmPerSecond(double sinpersecond)
        {
            return (sinpersecond * SquareInchePerSecondToSmPerSecond);
        }
        /// <summary>
        /// This method and the three after it undo the four above by dividing by the same factors.
        /// For example, 0.0005 m²/s / 0.0001 = 5 cm²/s, and 1 m²/s / 0.0929 ≈ 10.764 ft²/s.
        /// </summary>
        public static double ConvertSmPerSecondToScmPerSecond(double scmpersecond)
        {
            return (scmpersecond / ScmPerSecondToSmPerSecond);
        }
        public static double ConvertSmPerSecondToCentiStokes(double centistokes)
        {
            return (centistokes / CentiStokesToSmPerSecond);
        }
        public static double ConvertSmPerSecondToSftPerSecond(double sftpersecond)
        {
            return (sftpersecond / SftPerSecondToSmPerSecond);
        }
        public static double ConvertSmPerSecondToSquareInchePerSecond(double sinpersecond)
        {
            return (sinpersecond / SquareInchePerSecondToSmPerSecond);
        }
        /// <summary>
        /// 10 cm²/s × 0.001076 = 0.01076 ft²/s.
        /// </summary>
        public static double ConvertScmPerSecondToSftPerSecond(double scmpersecond)
        {
            return (scmpersecond * ScmPerSecondToSftPerSecond);
        }
        public static double ConvertCentiStokesToSftPerSecond(double centistokes)
        {
            return (centistokes * CentiStokesToSftPerSecond);
        }
        /// <summary>
        /// 144 in²/s × 0.006944 = 0.99994 ft²/s.
        /// </summary>
        public static double ConvertSquareInchePerSecondToSftPerSecond(double sinpersecond)
        {
            return (sinpersecond * SquareInchePerSecondToSftPerSecond);
        }
        /// <summary>
        /// This and the next two divide by the matching factors above to come back from ft²/s. For
        /// example, 0.01076 ft²/s becomes 10 cm²/s.
        /// </summary>
        public static double ConvertSftPerSecondToScmPerSecond(double scmpersecond)
        {
            return (scmpersecond / ScmPerSecondToSftPerSecond);
        }
        public static double ConvertSftPerSecondToCentiStokes(double centistokes)
        {
            return (centistokes / CentiStokesToSftPerSecond);
        }
        public static double ConvertSftPerSecondToSquareInchePerSecond(double sinpersecond)
        {
            return (sinpersecond / SquareInchePerSecondToSftPerSecond);
        }
        /// <summary>
        /// Multiplies by the literal 0.0068947572798678, which has the same value as PsiaToMPa.
        /// There is no atmospheric offset, so 145.038 psi becomes 1.0000 MPa.
        /// </summary>
        public static double ConvertPsiToMPa(double psia)
        {//PSIAtoMPa            
            return (psia * 0.0068947572798678);
        }
        /// <summary>
        /// The atmospheric argument goes through ConvertBarToPsi, so it is read as bar and added in
        /// psi. For example, 0.5 MPa with 1.01325 gives 72.519 + 14.696 = 87.215. The dispatchers
        /// in this class do not call it.
        /// </summary>
        public static double ConvertMPaToPsia(double mPa, double atmosphericPSI)
        {
            double psi    = ConvertBarToPsi(atmosphericPSI);
            return (mPa*MPaToPsia)+psi;
        }
        /// <summary>
        /// These four scale a bar value into one of the meter's metric pressure units. The
        /// US-to-meter and metric-to-meter dispatchers call them after the preference pressure step
        /// has produced bar.
        /// </summary>
        public static double ConvertBarToMPa(double bar)
        {//BARtoMPA
            return (bar * BarToMPa);
        }
        public static double ConvertBarToKgPerScm(double bar)
        {//BARtoKgPerScm
            return (bar * BarToKgPerScm);
        }
        public static double ConvertBarToMilliBar(double bar)
        {//BARtoMBAR
            return (bar * BarToMilliBar);
        }
        public static double ConvertBarToKilopascal(double bar)
        {//BARtoKPa
            return (bar * BarToKilopascal);
        }
        /// <summary>
        /// 5 MPa becomes 50 bar. There is no atmospheric offset, so a gauge value stays gauge.
        /// </summary>
        public static double ConvertMPaToBar(double mPa)
        {//MPAtoBAR
            return (mPa * MPaToBar);
        }
        /// <summary>
        /// Adds atmospheric before scaling, so atmospheric must be in MPa. For example, 0.4 MPa
        /// with 0.101325 gives 0.501325 × 10 = 5.01325 bar.
        /// </summary>
        public static double ConvertMPagToBar(double mPa, double atmopshic)
        {//MPAtoBARg
            return ((mPa+atmopshic) * MPaToBar);
        }
        /// <summary>
        /// Divides by MetersToFeet, so 10 ft becomes 3.048 m.
        /// ConvertFeetPerSecondsToMetersPerSecond and ConvertFeetPerSecondToMetersPerSecond do the
        /// same division.
        /// </summary>
        public static double ConvertFeetToMeters(double feet)
        {
            return (feet / MetersToFeet);
        }
        /// <summary>
        /// 2 in becomes 0.0508 m.
        /// </summary>
        public static double ConvertInchesToMeters(double inches)
        {
            return (inches * InchesToMeters);
        }
        /// <summary>
        /// 2 ft becomes 609.6 mm.
        /// </summary>
        public static double ConvertFeetToMilliMeters(double feet)
        {
            return (feet * FeetToMilliMeters);
        }
        public static double ConvertMeterToMilliMeters(double meter)
        {
            return (meter * MeterToMilliMeters);
        }
        /// <summary>
        /// 2 m becomes 6.56168 ft. ConvertMeterPerSecondToFeetPerSecond does the same
        /// multiplication.
        /// </summary>
        public static double ConvertMetersToFeet(double meters)
        {
            return (meters * MetersToFeet);
        }
        /// <summary>
        /// Divides by 0.0254, so 1 m becomes 39.3701 in.
        /// </summary>
        public static double ConvertMetersToInches(double meters)
        {
            return (meters / InchesToMeters);
        }
        /// <summary>
        /// 50.8 mm / 25.4 = 2 in.
        /// </summary>
        public static double ConvertMilliMetersToInches(double millimeters)
        {
            return (millimeters / InchesToMilliMeters);
        }
        public static double ConvertInchesToMilliMeters(double inches)
        {
            return (inches * InchesToMilliMeters);
        }
        public static double ConvertSquareFeetToSquareMeters(double squarefeet)
        {
            return (squarefeet / SquareFeetToSquareMeters);
        }
        public static double ConvertSquareMetersToSquareFeet(double squaremeters)
        {
            return (squaremeters * SquareFeetToSquareMeters);
        }
        /// <summary>
        /// 3100 in² / 1550 = 2 m².
        /// </summary>
        public static double ConvertSquareInchesToSquareMeters(double squareinches)
        {
            return (squareinches / SquareInchesToSquareMeters);
        }
        public static double ConvertSquareInchesToSquareFeet(double squareinches)
        {
            return (squareinches / SquareInchesToSquareFeet);
        }
        /// <summary>
        /// This and the next method multiply by the same factors the two divisions above use: 2 m²
        /// becomes 3100 in², and 2 ft² becomes 288 in².
        /// </summary>
        public static double ConvertSquareMetersToSquareInches(double squaremeters)
        {
            return (squaremeters * SquareInchesToSquareMeters);
        }
        public static double ConvertSquareFeetToSquareInches(double squarefeet)
        {
            return (squarefeet * SquareInchesToSquareFeet);
        }
        /// <summary>
        /// 250 mbar becomes 0.25 bar. This method and the next three feed the pressure cases of
        /// both meter-to-display dispatchers.
        /// </summary>
        public static double ConvertMilliBarToBar(double millibar)
        {
            return (millibar * MilliBarToBar);
        }
        public static double ConvertKilopascalToBar(double kilopascal)
        {
            return (kilopascal * KilopascalToBar);
        }
        public static double ConvertMegaPascalToBar(double megapascal)
        {
            return (megapascal * MegaPascalToBar);
        }
        /// <summary>
        /// 1 kgf/cm² becomes 0.980665 bar.
        /// </summary>
        public static double ConvertKgPerScmToBar(double kgperscm)
        {
            return (kgperscm * KgPerScmToBar);
        }
        /// <summary>
        /// ConvertPsiToBar and ConvertPsiaToBar further down multiply by the same factor. Neither
        /// adds nor removes atmospheric pressure.
        /// </summary>
        public static double ConvertPsiToBar(double psi)
        {
            return (psi * PSIAToBar);
        }
        /// <summary>
        /// 1500 cP becomes 1.5 Pa·s.
        /// </summary>
        public static double ConvertcpToPas(double cp)
        {
            return (cp * cPtoPas);
        }
        /// <summary>
        /// 1.5 Pa·s becomes 1500 cP.
        /// </summary>
        public static double ConvertPasTocp(double pas)
        {
            return (pas * PastocP);
        }
        public static double ConvertPsiaToBar(double psia)
        {
            return (psia * PSIAToBar);
        }
        /// <summary>
        /// A plain sum with no scaling, so both arguments must be in the same unit. For example, 5
        /// + 1.01325 = 6.01325.
        /// </summary>
        public static double ConvertToAtmospheric(double bara, double atmopsheric)
        {
            return bara + atmopsheric;
        }
        /// <summary>
        /// 100 °C becomes 212 °F, and −40 °C stays −40 °F.
        /// </summary>
        public static double ConvertCtoF(double celsius)
        {
            return (celsius * (9.0 / 5.0) + 32.0);
        }
        /// <summary>
        /// 212 °F becomes 100 °C, and 32 °F becomes 0 °C.
        /// </summary>
        public static double ConvertFtoC(double fahrenheit)
        {
            return ((fahrenheit - 32.0) * (5.0 / 9.0));
        }
        public static double ConvertKtoC(double kelvin)
        {
            return (kelvin - 273.15);
        }
        public static double ConvertCtoK(double kelvin)
        {
            return (kelvin + 273.15);
        }
        public static double ConvertKtoF(double kelvin)
        {
            return (((9.0 / 5.0) * (kelvin - 273.0)) + 32.0);
        }
        public static double ConvertFtoK(double fahrenheit)
        {
            return (((5.0 / 9.0) * (fahrenheit - 32.0)) + 273.0);
        }
        public static double ConvertFeetToInches(double feet)
        {
            return (feet * InchesToFeet);
        }
        public static double ConvertInchesToFeet(double inches)
        {
            return (inches / InchesToFeet);
        }
        /// <summary>
        /// 100 mm becomes 0.328084 ft.
        /// </summary>
        public static double ConvertMilliMetersToFeet(double millimeter)
        {
            return (millimeter * MilliMetersToFeet);
        }
        /// <summary>
        /// 250 mm becomes 0.25 m.
        /// </summary>
        public static double ConvertMilliMetersToMeter(double millimeter)
        {
            return (millimeter * MilliMetersToMeter);
        }
        /// <summary>
        /// The meter-to-metric dispatcher calls this to bring UnMeterPerHour to metres per second.
        /// </summary>
        public static double ConvertMetersPerHourToMetersPerSecond(double meterperhour)
        {
            return (meterperhour * MetersPerHourToMetersPerSeconds);
        }
        /// <summary>
        /// The metric dispatcher calls this for UnFeetPerHour: 3600 ft/h becomes about 0.3048 m/s.
        /// </summary>
        public static double ConvertFeetPerHourToMetersPerSecond(double feetperhour)
        {
            return feetperhour * FeetPerHourToMetersPerSeconds;
        }
        /// <summary>
        /// A third method that does this same division. The meter-to-metric dispatcher calls this
        /// one for UnFeetPerSecond.
        /// </summary>
        public static double ConvertFeetPerSecondToMetersPerSecond(double feetpersecond)
        {
            return feetpersecond / MetersToFeet;
        }
        public static double ConvertMetersPerHourToFeetPerSecond(double meterperhour)
        {
             return meterperhour * MetersPerHourToMetersPerSeconds * MetersToFeet;
        }
        /// <summary>
        /// 3600 ft/h becomes about 1 ft/s. The meter-to-US dispatcher calls it for UnFeetPerHour.
        /// </summary>
        public static double ConvertFeetPerHourToFeetPerSecond(double feetperhour)
        {
            return feetperhour * FeetPerHourToFeetPerSeconds;
        }
        /// <summary>
        /// The meter-to-US dispatcher calls this for UnMeterPerSecond: 2 m/s becomes 6.56168 ft/s.
        /// </summary>
        public static double ConvertMeterPerSecondToFeetPerSecond(double meterpersecond)
        {
             return meterpersecond * MetersToFeet;
        }
        /// <summary>
        /// The argument is in m³/s, as the factor shows: 0.5 m³/s becomes 1800 m³/h.
        /// </summary>
        public static double ConvertCbmPerSecondToCubicPerHour(double cbmperhour)
        {
            return cbmperhour * CbmPerSecondToCubicPerHour;
        }
        /// <summary>
        /// 2000 L/h becomes 2 m³/h.
        /// </summary>
        public static double ConvertLiterPerHourToCubicPerHour(double cbmperhour)
        {
            return cbmperhour * LiterPerHourToCubicPerHour;
        }
        /// <summary>
        /// 10 L/s becomes 36 m³/h.
        /// </summary>
        public static double ConvertLiterPerSecondToCubicPerHour(double cbmperhour)
        {
            return cbmperhour * LiterPerSecondToCubicPerHour;
        }
        /// <summary>
        /// Divides by 35.31467 instead of multiplying by CftPerHourToCubicPerHour, so 353.1467
        /// ft³/h becomes 10 m³/h.
        /// </summary>
        public static double ConvertCftPerHourToCubicPerHour(double cbmperhour)
        {
            return cbmperhour / CbmPerHourToCftPerHour;
        }
        /// <summary>
        /// 1 ft³/s becomes 101.9406 m³/h.
        /// </summary>
        public static double ConvertCftPerSecondToCubicPerHour(double cbmperhour)
        {
            return cbmperhour * CftPerSecondToCubicPerHour;
        }
        /// <summary>
        /// This method and the four after it go toward ft³/h, the US flow unit the meter-to-US
        /// dispatcher produces. For example, 10 m³/h becomes 353.1467, 2 L/s becomes 254.2656, and
        /// 1 ft³/s becomes 3600.
        /// </summary>
        public static double ConvertCbmPerHourToCftPerHour(double cftperhour)
        {
            return cftperhour * CbmPerHourToCftPerHour;
        }
        public static double ConvertCbmPerSecondToCftPerHour(double cftperhour)
        {
            return cftperhour * CbmPerSecondToCftPerHour;
        }
        public static double ConvertLiterPerHourToCftPerHour(double cftperhour)
        {
            return cftperhour * LiterPerHourToCftPerHour;
        }
        public static double ConvertLiterPerSecondToCftPerHour(double cftperhour)
        {
            return cftperhour * LiterPerSecondToCftPerHour;
        }
        public static double ConvertCftPerSecondToCftPerHour(double cftperhour)
        {
            return cftperhour * CftPerSecondToCftPerHour;
        }
        /// <summary>
        /// Both meter-to-display dispatchers turn minutes and hours into seconds: 2 min becomes 120
        /// s, and 1.5 h becomes 5400 s.
        /// </summary>
        public static double ConvertMinutesToSeconds(double minutes)
        {
            return minutes * MinutesToSeconds;
        }
        public static double ConvertHourstoSeconds(double hours)
        {
            return hours * HoursToSeconds;
        }
        public static double ConvertKilowattHourToMJ(double kilowatthour)
        {
            return kilowatthour * KilowattHourToMJ;
        }
        public static double ConvertGJToMJ(double gj)
        {
            return gj * GJToMJ;
        }
        /// <summary>
        /// 1000 kcal becomes 4.184 MJ.
        /// </summary>
        public static double ConvertKiloCalorieToMJ(double kilocalorie)
        {
            return kilocalorie * KiloCalorieToMJ;
        }
        /// <summary>
        /// Does the same as ConvertBTUToMJ; both multiply by BTUToMJ.
        /// </summary>
        public static double ConvertBtuToMJ(double btu)
        {
            return btu * BTUToMJ;
        }
        /// <summary>
        /// This method and the three after it go toward BTU, for the energy cases of the
        /// meter-to-US dispatcher. For example, 2 kWh becomes 6824.28 BTU, 1 GJ becomes 947817.12
        /// BTU, and 1 kcal becomes 3.9657 BTU.
        /// </summary>
        public static double ConvertKiloWattHourToBTU(double kilowatthour)
        {
            return kilowatthour * KiloWattHourToBTU;
        }
        public static double ConvertGJToBTU(double GJ)
        {
            return GJ * GJToBTU;
        }
        /// <summary>
        /// Multiplies by the shorter MJToBTU constant, so 1 MJ becomes 947.81712 BTU here, against
        /// 947.8171226670133 from ConvertMJToBtu.
        /// </summary>
        public static double ConvertMJToBTU(double MJ)
        {
            return MJ * MJToBTU;
        }
        public static double ConvertKiloCalorieToBTU(double kilocalorie)
        {
            return kilocalorie * KiloCalorieToBTU;
        }
        public static double ConvertWattHourPerMolToKiloJoulePerMol(double watthourpermol)
        {
            return watthourpermol * WattHourPerMolToKiloJoulePerMol;
        }
        /// <summary>
        /// Divides by 3.6, undoing the method above: 3.6 becomes 1.
        /// </summary>
        public static double ConvertKiloJoulePerMolToWattHourPerMol(double kilojoulepermol)
        {
            return kilojoulepermol / WattHourPerMolToKiloJoulePerMol;
        }
        /// <summary>
        /// 2 ft³/lb becomes 0.12486 m³/kg.
        /// </summary>
        public static double ConvertCftPerLbToCbmPerKilogram(double cftperlb)
        {
            return cftperlb * CftPerLbToCbmPerKilogram;
        }
        /// <summary>
        /// 5 cm³/g becomes 0.005 m³/kg.
        /// </summary>
        public static double ConvertCcmPerGramToCbmPerKilogram(double ccmpergram)
        {
            return ccmpergram * CcmPerGramToCbmPerKilogram;
        }
        /// <summary>
        /// This and the next method divide by the same factors to go back: 0.06243 m³/kg becomes 1
        /// ft³/lb, and 0.005 m³/kg becomes 5 cm³/g.
        /// </summary>
        public static double ConvertCbmPerKilogramToCftPerLb(double cbmperkg)
        {
            return cbmperkg / CftPerLbToCbmPerKilogram;
        }
        public static double ConvertCbmPerKilogramToCcmPerGram(double cbmperkg)
        {
            return cbmperkg / CcmPerGramToCbmPerKilogram;
        }
        /// <summary>
        /// 1 cm³/g becomes 0.01602 ft³/lb; the division in the next method returns it.
        /// </summary>
        public static double ConvertCcmPerGramToCftPerLb(double ccmpergram)
        {
            return ccmpergram * CcmPerGramToCftPerLb;
        }
        public static double ConvertCftPerLbToCcmPerGram(double cftperlb)
        {
            return cftperlb / CcmPerGramToCftPerLb;
        }
        /// <summary>
        /// 500 L becomes 0.5 m³ here, and 17.657 ft³ in the next method.
        /// </summary>
        public static double ConvertLitersToCubicMeter(double liters)
        {
            return liters * LitersToCubicMeter;
        }
        public static double ConvertLitersToCubicFeet(double liters)
        {
            return liters * LitersToCubicFeet;
        }
        public static double ConvertLbM3ToLbFt3(double lbm3)
        {
            return lbm3 * LbM3ToLbft3;
        }
        public static double ConvertLbM3ToKgM3(double lbm3)
        {
            return lbm3 * LbM3ToKgM3;
        }
        /// <summary>
        /// Changes the value in place through ref. When Units is exactly "US" (the comparison is
        /// case-sensitive), the temperature is read as °F and replaced by °C, so 68 becomes 20. For
        /// any other Units string, including null, dTemp is left as it was.
        /// </summary>
        public static void ConvertTforSkidFlow(ref double dTemp,string Units)
        {
            if (Units == "US")
            {
                dTemp = ConvertFtoC(dTemp);
            }
        }
        /// <summary>
        /// Does the same arithmetic as ConvertlbFt3ToKgM3 above; the dispatchers call this
        /// spelling.
        /// </summary>
        public static double ConvertLbFt3ToKgM3(double lbft3)
        {
            return lbft3 * lbFt3ToKgM3;
        }
        /// <summary>
        /// Atmosphere is added before scaling, so both psig and atmosphere are in psi. For example,
        /// 100 psig + 14.696 = 114.696 psi × 6894.757, about 790801 Pa.
        /// </summary>
        public static double ConvertPsigToPa(double psig, double atmosphere)
        {
            return ((psig + atmosphere) * PsiaToPa);
        }
        /// <summary>
        /// 100 psig with 14.696 gives 114.696 × 0.06894757 = 7.908 bar absolute. Here the
        /// atmospheric value is in psi, unlike ConvertPsigtoBara further down, which takes it in
        /// bar.
        /// </summary>
        public static double ConvertPsigToBar(double psig, double atmosphere)
        {
            return ((psig + atmosphere) * PSIAToBar);
        }
        /// <summary>
        /// The same pattern into MPa: 114.696 psi becomes 0.79080 MPa.
        /// </summary>
        public static double ConvertPsigToMPa(double psig, double atmosphere)
        {
            return ((psig + atmosphere) * PsiaToMPa);
        }
        /// <summary>
        /// No atmospheric offset is applied, so the result keeps whatever reference the input had.
        /// </summary>
        public static double ConvertPaToPsig(double pa)
        {
            return pa*PaToPsia;
        }
        /// <summary>
        /// Like ConvertPaToPsig, this only scales. ConvertToUsValues uses it for UnMegaPascal.
        /// </summary>
        public static double ConvertMPaToPsig(double mpa)
        {
            return mpa*MPaToPsia;
        }

        /// <summary>
        /// The argument is in bar, as the division by PSIAToBar shows: 1 bar becomes 14.5038 psi.
        /// The psi helpers below pass their atmospheric argument through this method, so they treat
        /// that argument as bar.
        /// </summary>
        public static double ConvertBarToPsi(double pa)
        {
            return pa / PSIAToBar;
        }

       
        /// <summary>
        /// Turns a value in the meter unit named by unit into the US display unit: lengths to feet
        /// or inches, velocities to ft/s, volumes to ft³ and flows to ft³/h. Masses go to lb,
        /// energies to BTU, temperatures to °F, times to seconds, viscosities to cP, and pressures
        /// to psi as the preference sets. version28 shows lengths in inches instead of feet and
        /// turns on several conversions that otherwise leave the value as is. Unlisted unit names
        /// return the value untouched.
        /// </summary>
        public static double ConvertFromMeterToUSValue(double value, String unit, Preferences pref, bool version28, string Ph)
        {
            // Starts as the input, so the default case and every branch that makes no change
            // return the value as given.
            double retValue = value;

            // Pressure units need a Preferences object for the gauge/absolute step. The ToUpper
            // comparison matches these names in any letter case, but the switch below matches
            // exact case only. So "UNBAR", for example, loads preferences, then falls to default
            // and is returned unchanged.
            if (pref == null && unit != null)
            {
                if (unit.ToUpper() == "UNBAR" || unit.ToUpper() == "UNMILLIBAR" || unit.ToUpper() == "UNKILOPASCAL" || unit.ToUpper() == "UNKGPERSCM" || unit.ToUpper() == "UNPSI" || unit.ToUpper() == "UNMEGAPASCAL")
                {
                    // A new object is built and LoadPreferences(false) is called before use. It is
                    // assigned only to the local parameter, so the caller's variable stays null
                    // and the load repeats on every such call.
                    Preferences PreferenceObj = new Preferences(true, String.Empty, false);
                    PreferenceObj.LoadPreferences(false);
                    pref = PreferenceObj;
                }
            }


            if (unit != null)
            {
                switch (unit)
                {
                    // With version28, lengths are shown in inches, otherwise in feet: 0.0508 m
                    // becomes 2 in, or 3.048 m becomes 10 ft.
                    case "UnMeter":
                        if (version28)
                        {
                            retValue = ConvertMetersToInches(value);
                        }
                        else
                        {
                            retValue = ConvertMetersToFeet(value);
                        }
                        break;
                    // The same split for millimetres: 50.8 mm becomes 2 in, or 304.8 mm becomes
                    // about 1 ft. The braces only scope the block; the break inside still leaves
                    // the switch.
                    case "UnMilliMeter":
                        {
                            if (version28)
                            {
                                retValue = ConvertMilliMetersToInches(value);
                            }
                            else
                            {
                                retValue = ConvertMilliMetersToFeet(value);
                            }

                            break;
                        }

                    // Feet are already a US unit; only version28 moves them to inches (2 ft → 24
                    // in).
                    case "UnFeet":
                        if (version28)
                        {
                            retValue = ConvertFeetToInches(value);
                        }
                        break;
                    // The cases from here through UnSquareInches convert only when version28 is
                    // set. Without it, the meter value is shown as is.
                    case "UnKiloJoulePerMol":
                        if (version28)
                        {
                            retValue = ConvertKiloJoulePerMolToWattHourPerMol(value);
                        }
                        break;
                    case "UnCbmPerKilogram":
                        if (version28)
                        {
                            retValue = ConvertCbmPerKilogramToCftPerLb(value);
                        }
                        break;
                    case "UnCcmPerGram":
                        if (version28)
                        {
                            retValue = ConvertCcmPerGramToCftPerLb(value);
                        }
                        break;
                    case "UnSmPerSecond":
                        if (version28)
                        {
                            retValue = ConvertSmPerSecondToSftPerSecond(value);
                        }
                        break;
                    case "UnScmPerSecond":
                        if (version28)
                        {
                            retValue = ConvertScmPerSecondToSftPerSecond(value);
                        }
                        break;
                    case "UnCentistokes":
                        if (version28)
                        {
                            retValue = ConvertCentiStokesToSftPerSecond(value);
                        }
                        break;
                    case "UnSquareInchPerSecond":
                        if (version28)
                        {
                            retValue = ConvertSquareInchePerSecondToSftPerSecond(value);
                        }
                        break;
                    case "UnSquaremeter":
                        if (version28)
                        {
                            retValue = ConvertSquareMetersToSquareFeet(value);
                        }
                        break;
                    case "UnSquareInches":
                        if (version28)
                        {
                            retValue = ConvertSquareInchesToSquareFeet(value);
                        }
                        break;
                    case "UnMeterPerHour" :
                        retValue = ConvertMetersPerHourToFeetPerSecond(value);
                        break;
                    // 1 m/s becomes 3.28084 ft/s.
                    case "UnMeterPerSecond":
                        retValue = ConvertMeterPerSecondToFeetPerSecond(value);
                        break;
                    // Feet per hour are shown per second: 3600 ft/h becomes about 1 ft/s.
                    case "UnFeetPerHour":
                        retValue = ConvertFeetPerHourToFeetPerSecond(value);
                        break;             
                    case "UnCbm":
                        retValue = ConvertCubicMeterToCubicFoot(value);
                        break;
                    case "UnLiter":
                        retValue = ConvertLitersToCubicFeet(value);
                        break;
                    // 25 °C becomes 77 °F.
                    case "UnGradCelsius":
                        retValue = ConvertCtoF(value);
                        break;
                    case "UnGradKelvin":
                        retValue = ConvertKtoF(value);
                        break;
                    // The inverse temperature cases call the per-degree helpers. UnInverseKelvin
                    // is the only one with an else branch; without version28 it goes to per °C.
                    case "UnInverseGrad":
                        if (version28)
                        {
                            retValue = ConvertInverseCToInverseF(value);
                        }
                        break;
                    case "UnInverseKelvin":
                        if (version28)
                        {
                            retValue = ConvertInverseKToInverseF(value);
                        }
                        else
                        {
                            retValue = ConvertInverseKToInverseC(value);
                        }
                        break;
                    // Density ends in lb/ft³, from kg/m³ (divided by 16.01846) or from lb/m³
                    // (multiplied by 0.02831685).
                    case "UnKilogramPerCbm":
                        retValue = ConvertKgM3ToLbFt3(value);
                        break;
                    case "UnLbPerCbm":
                        retValue = ConvertLbM3ToLbFt3(value);
                        break;
                    // All flow units end in ft³/h: 10 m³/h becomes 353.1467, 0.01 m³/s becomes
                    // 1271.328, and 1 ft³/s becomes 3600.
                    case "UnCbmPerHour":
                        retValue = ConvertCbmPerHourToCftPerHour(value);
                        break;
                    case "UnCbmPerSecond":
                        retValue = ConvertCbmPerSecondToCftPerHour(value);
                        break;
                    case "UnLiterPerHour":
                        retValue = ConvertLiterPerHourToCftPerHour(value);
                        break;
                    case "UnLiterPerSecond":
                        retValue = ConvertLiterPerSecondToCftPerHour(value);
                        break;
                    case "UnCftPerSecond":
                        retValue = ConvertCftPerSecondToCftPerHour(value);
                        break;
                    case "UnKilogram":
                        retValue = ConvertKgToLb(value);
                        break;
                    // Times are shown in seconds: 2 min becomes 120, and 1.5 h becomes 5400.
                    case "UnMinute":
                        retValue = ConvertMinutesToSeconds(value);
                        break;
                    case "UnHour":
                        retValue = ConvertHourstoSeconds(value);
                        break;
                    // Energies end in BTU: 1 kWh becomes 3412.14, 1 MJ becomes 947.817, 1 GJ
                    // becomes 947817.12, and 1 kcal becomes 3.9657.
                    case "UnKiloWattHour":
                        retValue = ConvertKiloWattHourToBTU(value);
                        break;
                    case "UnMegajoule":
                        retValue = ConvertMJToBTU(value);
                        break;
                    case "UnGigajoule":
                        retValue = ConvertGJToBTU(value);
                        break;
                    case "UnKiloCalorie":
                        retValue = ConvertKiloCalorieToBTU(value);
                        break;
                    // pref cannot be null here, because the block at the top loads one for
                    // "UnBar". The same holds for the pref != null checks in the pressure cases
                    // below, so those checks always pass.
                    case "UnBar":
                        retValue = value;
                       
                            retValue = ConvertMeterBarToUSPreferencePressure(retValue, pref, Ph);
                        
                        break;
                    // Each metric pressure unit is first scaled to bar.
                    // ConvertMeterBarToUSPreferencePressure then turns that into psi, gauge or
                    // absolute, from Ph and the preference. For example, 5000 mbar becomes 5 bar,
                    // then 72.519 psi when Ph and the preference agree.
                    case "UnMillibar":
                        retValue = ConvertMilliBarToBar(value);
                        if (pref != null)
                        {
                            retValue = ConvertMeterBarToUSPreferencePressure(retValue, pref, Ph);
                        }
                        break;
                    case "UnKilopascal":
                        retValue = ConvertKilopascalToBar(value);
                        if (pref != null)
                        {
                            retValue = ConvertMeterBarToUSPreferencePressure(retValue, pref, Ph);
                        }
                        break;
                    case "UnMegaPascal":
                        retValue = ConvertMegaPascalToBar(value);
                        if (pref != null)
                        {
                            retValue = ConvertMeterBarToUSPreferencePressure(retValue, pref, Ph);
                        }
                        break;
                    case "UnKgPerScm":
                        retValue = ConvertKgPerScmToBar(value);
                        if (pref != null)
                        {
                            retValue = ConvertMeterBarToUSPreferencePressure(retValue, pref, Ph);
                        }
                        break;
                    // A psi value from the meter needs no scaling, only the gauge/absolute shift;
                    // retValue still equals value at this point.
                    case "UnPsi":
                        retValue = ConvertMeterPsiToUSPreferencePressure(retValue, pref, Ph);
                        break;
                    // Units with no metric/US difference pass through unchanged.
                    case "UnGrad":
                        retValue = value;
                        break;
                    case "UnHertz":
                        retValue = value;
                        break;
                    case "UnPercent":
                    case "UnMolPercent":
                        retValue = value;
                        break;
                    // With version28, both pound-force viscosity units are shown in centipoise;
                    // without it they stay as they are.
                    case "UnLbForceHourPerSft":
                        if (version28)
                        {
                            retValue = ConvertLbForceHourPerSftTocp(value);
                        }
                        break;
                    case "UnLbForceSecondPerSft":
                        if (version28)
                        {
                            retValue = ConvertLbForceSecondPerSftTocp(value);
                        }
                        break;
                    // 1.5 Pa·s becomes 1500 cP.
                    case "UnPascalSecond":
                        retValue = ConvertPasTocp(value);
                        break;
                    default:
                        break;
                }
            }

            return retValue;
        }
        /// <summary>
        /// Turns a value in the meter unit named by unit into the metric display unit: lengths to
        /// metres, velocities to m/s, volumes to m³ and flows to m³/h. Masses go to kg, energies to
        /// MJ, temperatures to °C, times to seconds, viscosities to Pa·s, and pressures to the
        /// preference's bar or MPa form. usesonicval decides whether pressures other than psi get
        /// the preference step. version28 turns on several conversions that otherwise pass through.
        /// Unlisted or null units return the value unchanged.
        /// </summary>
        public static double ConvertFromMeterToMetricValue(double value, String unit, Preferences pref, bool usesonicval, bool version28, string Ph)
        {
            double retValue = value;

            if (unit != null)
            {
                // Here the null check on unit comes first, so a null unit skips both the
                // preference load and the switch.
                if (unit.ToUpper() == "UNBAR" || unit.ToUpper() == "UNMILLIBAR" || unit.ToUpper() == "UNKILOPASCAL" || unit.ToUpper() == "UNKGPERSCM" || unit.ToUpper() == "UNPSI" || unit.ToUpper() == "UNMEGAPASCAL")
                {
                    if (pref == null)
                    {
                        Preferences PreferenceObj = new Preferences(true, String.Empty, false);
                        PreferenceObj.LoadPreferences(false);
                        pref = PreferenceObj;
                    }
                }

                // Always true at this point, because the enclosing block has already checked unit.
                if (unit != null)
                {
                    switch (unit)
                    {
                        case "UnMeter": //Except these all is having a KEY=Sonic_Value. So we nee to check that
                            break;
                        // Units already in their metric form leave the switch with the value
                        // unchanged.
                        case "UnImpPerCbm": 
                            break;
                        case "UnPascalSecond": 
                            break;
                        // Per-volume counts go to per cubic metre: 2 per L becomes 2000, and 1 per
                        // ft³ becomes 35.31467.
                        case "UnImpPerCft":
                            retValue = ConvertInverseCubicFeetToInverseCubicMeter(value);
                            break;
                        case "UnImpPerLiter":
                            retValue = ConvertInverseLitersToInverseCubicMeter(value);
                            break;
                        // Lengths end in metres: 250 mm becomes 0.25, 2 in becomes 0.0508, and 10
                        // ft becomes 3.048.
                        case "UnMilliMeter":
                            retValue = ConvertMilliMetersToMeter(value);
                            break;
                        case "UnInches":
                            retValue = ConvertInchesToMeters(value);
                            break;
                        case "UnFeet":
                            retValue = ConvertFeetToMeters(value);
                            break;
                        // The cases from here through UnSquareFeet convert only when version28 is
                        // set.
                        case "UnWattHourPerMol":
                            if (version28)
                            {
                                retValue = ConvertWattHourPerMolToKiloJoulePerMol(value);
                            }
                            break;
                        case "UnCftPerLb":
                            if (version28)
                            {
                                retValue = ConvertCftPerLbToCbmPerKilogram(value);
                            }
                            break;
                        case "UnCcmPerGram":
                            if (version28)
                            {
                                retValue = ConvertCcmPerGramToCbmPerKilogram(value);
                            }
                            break;
                        case "UnScmPerSecond":
                            if (version28)
                            {
                                retValue = ConvertScmPerSecondToSmPerSecond(value);
                            }
                            break;
                        case "UnCentistokes":
                            if (version28)
                            {
                                retValue = ConvertCentiStokesToSmPerSecond(value);
                            }
                            break;
                        case "UnSftPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSftPerSecondToSmPerSecond(value);
                            }
                            break;
                        case "UnSquareInchPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSquareInchePerSecondToSmPerSecond(value);
                            }
                            break;
                        case "UnSquareInches":
                            if (version28)
                            {
                                retValue = ConvertSquareInchesToSquareMeters(value);
                            }
                            break;
                        case "UnSquareFeet":
                            if (version28)
                            {
                                retValue = ConvertSquareFeetToSquareMeters(value);
                            }
                            break;
                        // Velocities end in m/s: 3600 m/h becomes about 1, 3600 ft/h about 0.3048,
                        // and 1 ft/s 0.3048.
                        case "UnMeterPerHour":
                            retValue = ConvertMetersPerHourToMetersPerSecond(value);
                            break;
                        case "UnFeetPerHour":
                            retValue = ConvertFeetPerHourToMetersPerSecond(value);
                            break;                    
                        case "UnFeetPerSecond":
                            retValue = ConvertFeetPerSecondToMetersPerSecond(value);
                            break;
                        // 500 L becomes 0.5 m³, and 10 ft³ becomes 0.2831685 m³.
                        case "UnLiter":
                            retValue = ConvertLitersToCubicMeter(value);
                            break;
                        case "UnCft":
                            retValue = ConvertCubicFootToCubicMeter(value);
                            break;
                        // 212 °F becomes 100 °C.
                        case "UnGradFahrenheit":
                            retValue = ConvertFtoC(value);
                            break;
                        case "UnGradKelvin":
                            retValue = ConvertKtoC(value);
                            break;
                        // Per °F is converted only with version28; UnInverseKelvin below is
                        // converted either way.
                        case "UnInverseFahrenheit":
                            if (version28)
                            {
                                retValue = ConvertInverseFToInverseC(value);
                            }
                            break;
                        case "UnInverseKelvin":
                            retValue = ConvertInverseKToInverseC(value);
                            break;
                        // Density ends in kg/m³: 10 lb/m³ becomes 4.5359, and 2 lb/ft³ becomes
                        // 32.037.
                        case "UnLbPerCbm":
                            retValue = ConvertLbM3ToKgM3(value);
                            break;
                        case "UnLbPerCft":
                            retValue = ConvertLbFt3ToKgM3(value);
                            break;
                        // Flows end in m³/h: 0.5 m³/s becomes 1800, 2000 L/h becomes 2, 10 L/s
                        // becomes 36, 353.1467 ft³/h becomes 10, and 1 ft³/s becomes 101.94.
                        case "UnCbmPerSecond":
                            retValue = ConvertCbmPerSecondToCubicPerHour(value);
                            break;
                        case "UnLiterPerHour":
                            retValue = ConvertLiterPerHourToCubicPerHour(value);
                            break;
                        case "UnLiterPerSecond":
                            retValue = ConvertLiterPerSecondToCubicPerHour(value);
                            break;
                        case "UnCftPerHour":
                            retValue = ConvertCftPerHourToCubicPerHour(value);
                            break;
                        case "UnCftPerSecond":
                            retValue = ConvertCftPerSecondToCubicPerHour(value);
                            break;
                        // 10 lb becomes 4.535924 kg. Minutes and hours become seconds here as
                        // well, as in the US dispatcher.
                        case "UnLb":
                            retValue = ConvertLbToKg(value);
                            break;
                        case "UnMinute":
                            retValue = ConvertMinutesToSeconds(value);
                            break;
                        case "UnHour":
                            retValue = ConvertHourstoSeconds(value);
                            break;
                        // Energies end in MJ: 2 kWh becomes 7.2, 0.5 GJ becomes 500, 1000 kcal
                        // becomes 4.184, and 1000 BTU becomes 1.0551.
                        case "UnKiloWattHour":
                            retValue = ConvertKilowattHourToMJ(value);
                            break;
                        case "UnGigajoule":
                            retValue = ConvertGJToMJ(value);
                            break;
                        case "UnKiloCalorie":
                            retValue = ConvertKiloCalorieToMJ(value);
                            break;
                        case "UnBtu":
                            retValue = ConvertBtuToMJ(value);
                            break;
                        // When usesonicval is false, bar-family pressures are only scaled to bar
                        // and the gauge/absolute preference is not applied. When it is true,
                        // ConvertMeterBarToMetricPreferencePressure shifts and rescales them to
                        // the user's bar or MPa form.
                        case "UnBar":
                            retValue = value;
                            if (usesonicval)
                            {
                                retValue = ConvertMeterBarToMetricPreferencePressure(retValue, pref, Ph);
                            }
                            break;
                        case "UnMillibar":
                            retValue = ConvertMilliBarToBar(value);
                            if (usesonicval)
                            {
                                retValue = ConvertMeterBarToMetricPreferencePressure(retValue, pref, Ph);
                            }
                            break;
                        case "UnKilopascal":
                            retValue = ConvertKilopascalToBar(value);
                            if (usesonicval)
                            {
                                retValue = ConvertMeterBarToMetricPreferencePressure(retValue, pref, Ph);
                            }
                            break;
                        case "UnMegaPascal":
                            retValue = ConvertMegaPascalToBar(value);
                            if (usesonicval)
                            {
                                retValue = ConvertMeterBarToMetricPreferencePressure(retValue, pref, Ph);
                            }
                            break;
                        case "UnKgPerScm":
                            retValue = ConvertKgPerScmToBar(value);
                            if (usesonicval)
                            {
                                retValue = ConvertMeterBarToMetricPreferencePressure(retValue, pref, Ph);
                            }
                            break;
                        // Psi is always converted to bar and then given the preference step,
                        // whatever usesonicval is. For example, 14.5038 psi becomes 1 bar, then 1
                        // − 1.01325 = −0.01325 barg when Ph is absolute and the preference is
                        // gauge bar.
                        case "UnPsi":
                            retValue = ConvertPsiToBar(value);
                            retValue = ConvertMeterBarToMetricPreferencePressure(retValue, pref, Ph);
                            break;
                        case "UnGrad":
                            retValue = value;
                            break;
                        case "UnHertz":
                            retValue = value;
                            break;
                        case "UnPercent":
                        case "UnMolPercent":
                            retValue = value;
                            break;
                        // With version28, the pound-force viscosity units go to Pa·s (2 lbf·s/ft²
                        // → 95.76 Pa·s), and the centipoise case turns 1500 cP into 1.5 Pa·s.
                        case "UnLbForceHourPerSft":
                            if (version28)
                            {
                                retValue = ConvertLbForceHourPerSftToPaS(value);
                            }
                            break; 
                        case "UnLbForceSecondPerSft":
                            if (version28)
                            {
                                retValue = ConvertLbForceSecondPerSftToPaS(value);
                            }
                            break; 
                         case "UnCentipoise":
                                if (version28)
                                {
                                    retValue = ConvertcpToPas(value);
                                }
                                break;                        
                        default:
                            break;
                    }
                }
            }

            return retValue;
        }
        /// <summary>
        /// Converts a shown US value back to metric when the display is toggled. Here the case name
        /// is the metric unit being produced, not the source unit. Inches go to metres, ft/s to
        /// m/s, lb/ft³ to kg/m³, °F to °C, ft³ or ft³/h to m³ or m³/h, and cP to Pa·s. Pressure
        /// names, UnMegaPascal included, return the value unchanged.
        /// </summary>
        public static double ConvertToMetricValues(double value, String unit, Preferences pref, bool version28, string Ph)
        {
            double retValue = value;


            if (unit != null)
            {
                if (unit.ToUpper() == "UNBAR" || unit.ToUpper() == "UNMILLIBAR" || unit.ToUpper() == "UNKILOPASCAL" || unit.ToUpper() == "UNKGPERSCM" || unit.ToUpper() == "UNPSI" || unit.ToUpper() == "UNMEGAPASCAL")
                {
                    if (pref == null)
                    {
                        Preferences PreferenceObj = new Preferences(true, String.Empty, false);
                        PreferenceObj.LoadPreferences(false);
                        pref = PreferenceObj;
                    }
                }

                if (unit != null)
                {
                    switch (unit)
                    {
                        case "UnMegaPascal":
                            break;
                        case "0"://In used for UnIpDoesNotMatter..,So while toggling these units,We are just get the same value.and send theat value to internal functions.
                            retValue = value;
                            break;
                        case "1"://In used for UnIpDoesNotMatter..,So while toggling these units,We are just get the same value.and send theat value to internal functions.
                            retValue = value;
                            break;
                        // 2 in becomes 0.0508 m.
                        case "UnMeter":

                            retValue = ConvertInchesToMeters(value);

                            break;
                        // Per °F goes to per °C through the per-degree helper: 0.005 per °F is
                        // 0.009 per °C.
                        case "UnInverseGrad":
                            retValue = ConvertInverseFToInverseC(value);
                            break;
                        case "UnInverseKelvin":
                            if (version28)
                            {
                                retValue = ConvertInverseFToInverseK(value);
                            }
                            break;
                        // Velocity uses the length factor because the per-second part does not
                        // change: 10 ft/s becomes 3.048 m/s.
                        case "UnMeterPerSecond":
                      
                            retValue = ConvertFeetToMeters(value);
                            break;

                        case "UnKilogramPerCbm":
                            retValue = ConvertLbFt3ToKgM3(value);
                            break;
                        case "UnGradCelsius":
                            retValue = ConvertFtoC(value);
                            break;

                        // Volume and hourly flow both use the cubic-foot factor: 10 becomes
                        // 0.2831685.
                        case "UnCbmPerHour":
                        case "UnCbm":
                      
                                retValue = ConvertCubicFootToCubicMeter(value);
                            break;

                        case "UnGrad":
                            retValue = value;
                            break;
                        case "UnHertz":
                            retValue = value;
                            break;
                        case "UnPercent":
                        case "UnMolPercent":
                            retValue = value;
                            break;
                        // Reads the shown US viscosity as centipoise: 1500 becomes 1.5 Pa·s.
                        case "UnPascalSecond":
                            retValue = ConvertcpToPas(value);
                            break;
                        default:
                            break;
                    }
                }
            }
            return retValue;
        }
        /// <summary>
        /// The reverse of ConvertToMetricValues, for toggling the display to US. Each case name is
        /// the metric unit of the shown value, and the value becomes inches, ft/s, lb/ft³, °F, ft³
        /// or ft³/h, or cP. UnMegaPascal becomes psi. This is the only toggle method that changes a
        /// pressure; it only scales MPa to psi, so the value keeps its gauge or absolute reference.
        /// </summary>
        public static double ConvertToUsValues(double value, String unit, Preferences p, bool version28, string Ph)
        {
            double retValue = value;



            if (unit != null)
            {
                if (unit.ToUpper() == "UNBAR" || unit.ToUpper() == "UNMILLIBAR" || unit.ToUpper() == "UNKILOPASCAL" || unit.ToUpper() == "UNKGPERSCM" || unit.ToUpper() == "UNPSI" || unit.ToUpper() == "UNMEGAPASCAL")
                {
                    // The loaded object is stored in p; the caller's variable does not change.
                    if (p == null)
                    {
                        p = new Preferences(true, String.Empty, false);
                        p.LoadPreferences(false);
                    }
                }

                if (unit != null)
                {
                    switch (unit)
                    {
                        case "0"://In used for UnIpDoesNotMatter..,So while toggling these units,We are just get the same value.and send theat value to internal functions.
                            retValue = value;
                            break;
                        case "1"://In used for UnIpDoesNotMatter..,So while toggling these units,We are just get the same value.and send theat value to internal functions.
                            retValue = value;
                            break;
                        // 1 m becomes 39.3701 in.
                        case "UnMeter":

                            retValue = ConvertMetersToInches(value);

                            break;
                        // Per °C goes to per °F under UnInverseGrad without version28, and under
                        // UnInverseFahrenheit with it. For example, 0.018 per °C is 0.01
                        // per °F.
                        case "UnInverseGrad":
                            if (!version28)
                            {
                                retValue = ConvertInverseCToInverseF(value);
                            }
                            break;
                        case "UnInverseFahrenheit":
                            if (version28)
                            {
                                retValue = ConvertInverseCToInverseF(value);
                            }
                            break;
                        case "UnInverseKelvin":
                            if (version28)
                            {
                                retValue = ConvertInverseCToInverseK(value);
                            }
                           
                            break;
                        // Uses the length factor again with time unchanged: 3.048 m/s becomes 10
                        // ft/s.
                        case "UnMeterPerSecond":
                            retValue = ConvertMetersToFeet(value);
                            break;

                        // 32.03692 kg/m³ becomes 2 lb/ft³.
                        case "UnKilogramPerCbm":
                            retValue = ConvertKgM3ToLbFt3(value);
                            break;

                        case "UnGradCelsius":
                            retValue = ConvertCtoF(value);
                            break;

                        // 0.2831685 becomes 10, for both volume and hourly flow.
                        case "UnCbmPerHour":
                        case "UnCbm":
                           
                                retValue = ConvertCubicMeterToCubicFoot(value);
                            
                            break;                
                        case "UnGrad":
                            retValue = value;
                            break;
                        case "UnHertz":
                            retValue = value;
                            break;
                        case "UnPercent":
                        case "UnMolPercent":
                            retValue = value;
                            break;
                        case "UnPascalSecond":
                            retValue = ConvertPasTocp(value);
                            break;
                        // The shown MPa value already carries the preference's gauge or absolute
                        // reference, so it is only scaled (0.5 MPa → 72.519 psi).
                        case "UnMegaPascal":
                            retValue = ConvertMPaToPsig(value);
                            break;
                        default:
                            break;
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Takes a value entered in US display units and returns it in the meter unit named by
        /// unit. Most cases apply the reverse of ConvertFromMeterToUSValue's conversion for the
        /// same case name; for example, UnMeter goes from inches or feet to metres. Pressures first
        /// go through ConvertUSPreferencePressureToMeterBar or
        /// ConvertUSPreferencePressureToMeterPsi, which undo the user's gauge/absolute choice, and
        /// are then scaled to the meter's unit.
        /// </summary>
        public static double ConvertFromUSValueToMeter(double value, String unit, Preferences pref, bool version28, string Ph)
        {
            double retValue = value;


            if (unit != null)
            {
                if (unit.ToUpper() == "UNBAR" || unit.ToUpper() == "UNMILLIBAR" || unit.ToUpper() == "UNKILOPASCAL" || unit.ToUpper() == "UNKGPERSCM" || unit.ToUpper() == "UNPSI" || unit.ToUpper() == "UNMEGAPASCAL")
                {
                    if (pref == null)
                    {
                        Preferences PreferenceObj = new Preferences(true, String.Empty, false);
                        PreferenceObj.LoadPreferences(false);
                        pref = PreferenceObj;
                    }
                }

                if (unit != null)
                {
                    switch (unit)
                    {
                        // With version28, lengths are read as inches, otherwise as feet: 2 in
                        // becomes 0.0508 m, and 10 ft becomes 3.048 m.
                        case "UnMeter":
                            if (version28)
                            {
                                retValue = ConvertInchesToMeters(value);
                            }
                            else
                            {
                                retValue = ConvertFeetToMeters(value);
                            }
                            break;
                        // 2 in becomes 50.8 mm, or 1 ft becomes 304.8 mm.
                        case "UnMilliMeter":
                            {
                                if (version28)
                                {
                                    retValue = ConvertInchesToMilliMeters(value);
                                }
                                else
                                {
                                    retValue = ConvertFeetToMilliMeters(value);
                                }

                                break;
                            }

                        // 24 in becomes 2 ft, but only when version28 is set.
                        case "UnFeet":
                            if (version28)
                            {
                                retValue = ConvertInchesToFeet(value);
                            }
                            break;
                        // These version28-only cases undo the forward ones. For example, 0.01602
                        // ft³/lb becomes 1 cm³/g, and 10.764 ft²/s becomes about 1 m²/s.
                        case "UnKiloJoulePerMol":
                            if (version28)
                            {
                                retValue = ConvertWattHourPerMolToKiloJoulePerMol(value);
                            }
                            break;
                        case "UnCbmPerKilogram":
                            if (version28)
                            {
                                retValue = ConvertCftPerLbToCbmPerKilogram(value);
                            }
                            break;
                        case "UnCcmPerGram":
                            if (version28)
                            {
                                retValue = ConvertCftPerLbToCcmPerGram(value);
                            }
                            break;
                        case "UnSmPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSftPerSecondToSmPerSecond(value);
                            }
                            break;
                        case "UnScmPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSftPerSecondToScmPerSecond(value);
                            }
                            break;
                        case "UnCentistokes":
                            if (version28)
                            {
                                retValue = ConvertSftPerSecondToCentiStokes(value);
                            }
                            break;
                        case "UnSquareInchPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSftPerSecondToSquareInchePerSecond(value);
                            }
                            break;
                       
                        case "UnSquaremeter":
                            if (version28)
                            {
                                retValue = ConvertSquareFeetToSquareMeters(value);
                            }
                            break;
                        case "UnSquareInches":
                            if (version28)
                            {
                                retValue = ConvertSquareFeetToSquareInches(value);
                            }
                            break;
                        case "UnMeterPerHour":
                            retValue = ConvertFeetPerSecondsToMetersPerHour(value);
                            break;
                        // US velocities are in ft/s: 10 ft/s becomes 3.048 m/s.
                        case "UnMeterPerSecond":
                            retValue = ConvertFeetPerSecondsToMetersPerSecond(value);
                            break;
                        // 1 ft/s becomes 3600 ft/h.
                        case "UnFeetPerHour":
                            retValue = ConvertFeetPerSecondsToFeetPerHour(value);
                            break;             
                        // Cubic feet go back to the meter's volume unit: 10 ft³ becomes 0.2831685
                        // m³, or 283.1685 L.
                        case "UnCbm":
                            retValue = ConvertCubicFootToCubicMeter(value);
                            break;
                        case "UnLiter":
                            retValue = ConvertCubicFeetToLiters(value);
                            break;
                        // 77 °F becomes 25 °C.
                        case "UnGradCelsius":
                            retValue = ConvertFtoC(value);
                            break;
                        case "UnGradKelvin":
                            retValue = ConvertFtoK(value);
                            break;
                        case "UnInverseGrad":
                            if (version28)
                            {
                                retValue = ConvertInverseFToInverseC(value);
                            }
                            break;
                        case "UnInverseKelvin":
                            if (version28)
                            {
                                retValue = ConvertInverseFToInverseK(value);
                            }
                            else
                            {
                                retValue = ConvertInverseCToInverseK(value);
                            }
                            break;
                        // 2 lb/ft³ becomes 32.037 kg/m³, or 1 lb/ft³ becomes 35.31467 lb/m³.
                        case "UnKilogramPerCbm":
                            retValue = ConvertLbFt3ToKgM3(value);
                            break;
                        case "UnLbPerCbm":
                            retValue = ConvertLbft3ToLbM3(value);
                            break;
                        // US flows are in ft³/h: 353.1467 becomes 10 m³/h, 1271.328 about 0.01
                        // m³/s, and 3600 about 1 ft³/s.
                        case "UnCbmPerHour":
                            retValue = ConvertCftPerHourToCbmPerHour(value);
                            break;
                        case "UnCbmPerSecond":
                            retValue = ConvertCftPerHourToCbmPerSecond(value);
                            break;
                        case "UnLiterPerHour":
                            retValue = ConvertCftPerHourToLiterPerHour(value);
                            break;
                        case "UnLiterPerSecond":
                            retValue = ConvertCftPerHourToLiterPerSecond(value);
                            break;
                        case "UnCftPerSecond":
                            retValue = ConvertCftPerHourToCftPerSecond(value);
                            break;
                        // Seconds go back to minutes or hours: 120 s becomes 2.0000004 min, and
                        // 5400 s becomes 1.5 h.
                        case "UnKilogram":
                            retValue = ConvertLbToKg(value);
                            break;
                        case "UnMinute":
                            retValue = ConvertSecondsToMinutes(value);
                            break;
                        case "UnHour":
                            retValue = ConvertSecondsToHours(value);
                            break;
                        // BTU goes back to the meter's energy unit: 3412.14163 becomes about 1
                        // kWh, and 947.817 about 1 MJ.
                        case "UnKiloWattHour":
                            retValue = ConvertBTUToKiloWattHour(value);
                            break;
                        case "UnMegajoule":
                            retValue = ConvertBTUToMJ(value);
                            break;
                        case "UnGigajoule":
                            retValue = ConvertBTUToGJ(value);
                            break;
                        case "UnKiloCalorie":
                            retValue = ConvertBTUToKiloCalorie(value);
                            break;
                        // The pressure first goes from the user's psi gauge/absolute form to bar
                        // in the meter's reference, then it is scaled. With Ph and the preference
                        // both absolute, 72.519 psi becomes 5 bar, then 5000 mbar, 500 kPa, 0.5
                        // MPa or 5.0986 kgf/cm².
                        case "UnBar":
                            retValue = ConvertUSPreferencePressureToMeterBar(value, pref, Ph);
                            break;

                        case "UnMillibar":
                            retValue = ConvertUSPreferencePressureToMeterBar(value, pref, Ph);
                            retValue = ConvertBarToMilliBar(retValue);
                            break;
                        case "UnKilopascal":
                            retValue = ConvertUSPreferencePressureToMeterBar(value, pref, Ph);
                            retValue = ConvertBarToKilopascal(retValue);
                            break;
                        case "UnMegaPascal":
                            retValue = ConvertUSPreferencePressureToMeterBar(value, pref, Ph);
                            retValue = ConvertBarToMPa(retValue);
                            break;
                        case "UnKgPerScm":
                            retValue = ConvertUSPreferencePressureToMeterBar(value, pref, Ph);
                            retValue = ConvertBarToKgPerScm(retValue);
                            break;
                        // Psi stays psi; only the gauge/absolute shift is undone.
                        case "UnPsi":
                            retValue = ConvertUSPreferencePressureToMeterPsi(value, pref, Ph);
                            break;
                        case "UnGrad":
                            retValue = value;
                            break;
                        case "UnHertz":
                            retValue = value;
                            break;
                        case "UnPercent":
                        case "UnMolPercent":
                            retValue = value;
                            break;
                        // With version28, the US value is in centipoise and goes back to
                        // pound-force units: 47880 cP becomes 1 lbf·s/ft².
                        case "UnLbForceHourPerSft":
                            if (version28)
                            {
                                retValue = ConvertcPToLbForceHourPerSft(value);
                            }
                            break; 
                        case "UnLbForceSecondPerSft":
                            if (version28)
                            {
                                retValue = ConvertcPToLbForceSecondPerSft(value);
                            }
                            break; 
                        // 1500 cP becomes 1.5 Pa·s.
                        case "UnPascalSecond":
                            retValue = ConvertcpToPas(value);
                            break;

                        default:
                            break;
                    }
                }
            }

            return retValue;
        }
        /// <summary>
        /// The reverse of ConvertFromMeterToMetricValue: takes a metric display value and returns
        /// it in the meter unit named by unit. Each case applies the reverse of the forward case,
        /// for example metres to millimetres, m³/h to L/s, or MJ to BTU. Pressure cases undo the
        /// preference step with ConvertMetricPreferencePressureToMeterBar, then scale bar to the
        /// meter's unit. usesonicvalues controls that undo for every pressure unit.
        /// </summary>
        public static double ConvertFromMetricValueToMeter(double value, String unit, Preferences pref, bool usesonicvalues, bool version28, string Ph)
        {
            double retValue = value;



            if (unit != null)
            {
                if (unit.ToUpper() == "UNBAR" || unit.ToUpper() == "UNMILLIBAR" || unit.ToUpper() == "UNKILOPASCAL" || unit.ToUpper() == "UNKGPERSCM" || unit.ToUpper() == "UNPSI" || unit.ToUpper() == "UNMEGAPASCAL")
                {
                    if (pref == null)
                    {
                        Preferences PreferenceObj = new Preferences(true, String.Empty, false);
                        PreferenceObj.LoadPreferences(false);
                        pref = PreferenceObj;
                    }
                }

                if (unit != null)
                {
                    switch (unit)
                    {
                        // Metres and Pa·s are already the metric units, so the value is returned
                        // as is.
                        case "UnMeter":
                            break;
                        case "UnPascalSecond":

                            break;
                        // 2000 per m³ becomes 2 per L, and 35.31467 per m³ becomes 1 per ft³.
                        case "UnImpPerCft":
                            retValue = ConvertInverseCubicMeterToInverseCubicFeet(value);
                            break;
                        case "UnImpPerLiter":
                            retValue = ConvertInverseCubicMeterToInverseLiters(value);
                            break;
                        // 0.25 m becomes 250 mm, 3.048 m becomes 10 ft, and 0.0508 m becomes 2 in.
                        case "UnMilliMeter":
                            retValue = ConvertMeterToMilliMeters(value);
                            break;
                        case "UnFeet":
                            retValue = ConvertMetersToFeet(value);
                            break;
                        case "UnInches":
                            retValue = ConvertMetersToInches(value);
                            break;
                        // The cases from here through UnSquareFeet change the value only when
                        // version28 is set.
                        case "UnWattHourPerMol":
                            if (version28)
                            {
                                retValue = ConvertKiloJoulePerMolToWattHourPerMol(value);
                            }
                            break;
                        case "UnCftPerLb":
                            if (version28)
                            {
                                retValue = ConvertCbmPerKilogramToCftPerLb(value);
                            }
                            break;
                        case "UnCcmPerGram":
                            if (version28)
                            {
                                retValue = ConvertCbmPerKilogramToCcmPerGram(value);
                            }
                            break;
                        case "UnScmPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSmPerSecondToScmPerSecond(value);
                            }
                            break;
                        case "UnCentistokes":
                            if (version28)
                            {
                                retValue = ConvertSmPerSecondToCentiStokes(value);
                            }
                            break;
                        case "UnSftPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSmPerSecondToSftPerSecond(value);
                            }
                            break;
                        case "UnSquareInchPerSecond":
                            if (version28)
                            {
                                retValue = ConvertSmPerSecondToSquareInchePerSecond(value);
                            }
                            break;
                        case "UnSquareInches":
                            if (version28)
                            {
                                retValue = ConvertSquareMetersToSquareInches(value);
                            }
                            break;
                        case "UnSquareFeet":
                            if (version28)
                            {
                                retValue = ConvertSquareMetersToSquareFeet(value);
                            }
                            break;
                        // 1 m/s becomes 3600 m/h, 11811.027 ft/h, or 3.28084 ft/s.
                        case "UnMeterPerHour":
                            retValue = ConvertMetersPerSecondsToMetersPerHour(value);
                            break;
                        case "UnFeetPerHour":
                            retValue = ConvertMetersPerSecondsToFeetPerHour(value);
                            break;
                       
                        case "UnFeetPerSecond":
                            retValue = ConvertMetersPerSecondsToFeetPerSecond(value);
                            break;
                        // 0.5 m³ becomes 500 L, or 17.657 ft³.
                        case "UnLiter":
                            retValue = ConvertCubicMeterToLiters(value);
                            break;
                        case "UnCft":
                            retValue = ConvertCubicMeterToCubicFoot(value);
                            break;
                        // 100 °C becomes 212 °F.
                        case "UnGradFahrenheit":
                            retValue = ConvertCtoF(value);
                            break;
                        case "UnGradKelvin":
                            retValue = ConvertCtoK(value);
                            break;
                        case "UnInverseKelvin":
                            retValue = ConvertInverseCToInverseK(value);
                            break;
                        // 10 kg/m³ becomes 22.046 lb/m³, and 32.03692 kg/m³ becomes 2 lb/ft³.
                        case "UnLbPerCbm":
                            retValue = ConvertKgM3ToLbM3(value);
                            break;
                        case "UnLbPerCft":
                            retValue = ConvertKgM3ToLbFt3(value);
                            break;
                        // 36 m³/h becomes 0.01 m³/s, 2 m³/h becomes 2000 L/h, 36 m³/h becomes 10
                        // L/s, 10 m³/h becomes 353.1467 ft³/h, and 100 m³/h becomes 0.981 ft³/s.
                        case "UnCbmPerSecond":
                            retValue = ConvertCubicPerHourToCbmPerSecond(value);
                            break;
                        case "UnLiterPerHour":
                            retValue = ConvertCubicPerHourToLiterPerHour(value);
                            break;
                        case "UnLiterPerSecond":
                            retValue = ConvertCubicPerHourToLiterPerSecond(value);
                            break;
                        case "UnCftPerHour":
                            retValue = ConvertCubicPerHourToCftPerHour(value);
                            break;
                        case "UnCftPerSecond":
                            retValue = ConvertCubicPerHourToCftPerSecond(value);
                            break;
                        // 4.535924 kg becomes 10 lb; seconds go back to minutes or hours.
                        case "UnLb":
                            retValue = ConvertKgToLb(value);
                            break;
                        case "UnMinute":
                            retValue = ConvertSecondsToMinutes(value);
                            break;
                        case "UnHour":
                            retValue = ConvertSecondsToHours(value);
                            break;
                        // MJ goes to the meter's energy unit: 7.2 MJ becomes 2 kWh, 500 MJ becomes
                        // 0.5 GJ, 4.184 MJ becomes 1.0000 kcal, and 1 MJ becomes 947.817 BTU.
                        case "UnKiloWattHour":
                            retValue = ConvertMJToKilowattHour(value);
                            break;
                        case "UnGigajoule":
                            retValue = ConvertMJToGJ(value);
                            break;
                        case "UnKiloCalorie":
                            retValue = ConvertMJToKiloCalorie(value);
                            break;
                        case "UnBtu":
                            retValue = ConvertMJToBtu(value);
                            break;
                        // Each pressure case undoes the preference only when usesonicvalues is
                        // true.
                        case "UnBar":
                            if (usesonicvalues)
                            {
                                retValue = ConvertMetricPreferencePressureToMeterBar(value, pref, Ph);
                            }
                            break;
                        // The undo writes retValue from value. When usesonicvalues is false,
                        // retValue still equals value, so the input is read as plain bar and only
                        // scaled: 0.25 becomes 250 mbar.
                        case "UnMillibar":
                            if (usesonicvalues)
                            {
                                retValue = ConvertMetricPreferencePressureToMeterBar(value, pref, Ph);
                            }
                            retValue = ConvertBarToMilliBar(retValue);
                            break;
                        case "UnKilopascal":
                            if (usesonicvalues)
                            {
                                retValue = ConvertMetricPreferencePressureToMeterBar(value, pref, Ph);
                            }
                            retValue = ConvertBarToKilopascal(retValue);
                            break;
                        case "UnMegaPascal":
                            if (usesonicvalues)
                            {
                                retValue = ConvertMetricPreferencePressureToMeterBar(value, pref, Ph);
                            }
                            retValue = ConvertBarToMPa(retValue);
                            break;
                        case "UnKgPerScm":
                            if (usesonicvalues)
                            {
                                retValue = ConvertMetricPreferencePressureToMeterBar(value, pref, Ph);
                            }
                            retValue = ConvertBarToKgPerScm(retValue);
                            break;
                        // After the optional undo, bar goes back to psi: 1 bar becomes 14.5038
                        // psi.
                        case "UnPsi":
                            if (usesonicvalues)
                            {
                                retValue = ConvertMetricPreferencePressureToMeterBar(value, pref, Ph);
                            }
                            retValue = ConvertBarToPsi(retValue);
                            break;
                        case "UnGrad":
                            retValue = value;
                            break;
                        case "UnHertz":
                            retValue = value;
                            break;
                        case "UnPercent":
                        case "UnMolPercent":
                            retValue = value;
                            break;
                        // With version28 only, Pa·s goes back to pound-force units (95.76 Pa·s → 2
                        // lbf·s/ft²), and the centipoise case turns 1.5 Pa·s into 1500 cP.
                        case "UnLbForceHourPerSft":
                            if (version28)
                            {
                                retValue = ConvertPaSToLbForceHourPerSft(value);
                            }
                            break; 
                        case "UnLbForceSecondPerSft":
                            if (version28)
                            {
                                retValue = ConvertPaSToLbForceSecondPerSft(value);
                            }
                            break; 
                         case "UnCentipoise":
                                if (version28)
                                {
                                    retValue = ConvertPasTocp(value);
                                }
                                break;      
                        default:
                            break;
                    }
                }
            }
            return retValue;
        }


        /// <summary>
        /// Takes a psi value in the user's chosen reference (gauge or absolute, from
        /// preference.PressureType) and returns bar in the meter's reference, which Ph names. When
        /// the two references match, only the psi-to-bar scaling is applied. When they differ, the
        /// atmospheric pressure, added or subtracted in bar after scaling, bridges them. A null Ph,
        /// a Ph that matches neither constant, or an unrecognised PressureType leaves the value
        /// unchanged.
        /// </summary>
        public static double ConvertUSPreferencePressureToMeterBar(double value, Preferences preference, string Ph)
        {
            double retValue = value;
            if (Ph != null)
            {
                if (Ph == Utils.PressurePhAbsolutePressure)
                {
                    // Meter absolute and user gauge, with atmospheric 1.01325: 100 psig becomes
                    // 6.894757 + 1.01325 = 7.908 bara.
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        retValue = ConvertPsigtoBara(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        retValue = ConvertPsiToBar(value);
                    }

                }

                else if (Ph == Utils.PressurePhGaugePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        retValue = ConvertPsiToBar(value);
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        // Meter gauge and user absolute: 114.7 psia becomes 7.9083 − 1.01325 =
                        // 6.895 barg.
                        retValue = ConvertPsiatoBarg(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }

                }
            }
            return retValue;
        }
        /// <summary>
        /// Takes a bar value in the meter's reference (Ph) and returns it in the user's metric
        /// preference. The reference stays the same or is shifted according to PressureType, and
        /// the result is bar or MPa according to MetricPressureUnits. A MetricPressureUnits that is
        /// neither bar nor MPa leaves the value unchanged, as does a null or unrecognised Ph or
        /// PressureType.
        /// </summary>
        public static double ConvertMeterBarToMetricPreferencePressure(double value, Preferences preference, string Ph)
        {
            double retValue = value;
            if (Ph != null)
            {
                if (Ph == Utils.PressurePhAbsolutePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {

                            // Meter absolute and user gauge bar: 5 bara − 1.01325 = 3.98675 barg.
                            retValue = ConvertBaratoBarg(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertBaratoMPag(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {
                            // The references match, so bar is kept as is, or in the next branch 5
                            // bar becomes 0.5 MPa.
                            retValue = value;
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertBarToMPa(value);
                        }
                    }

                }

                else if (Ph == Utils.PressurePhGaugePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {
                            retValue = value;
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertBarToMPa(value);
                        }
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {
                            // Meter gauge and user absolute bar: 3.98675 + 1.01325 = 5 bara.
                            retValue = ConvertBargToBara(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertBargtoMPaa(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                    }

                }
            }
            return retValue;
        }
        /// <summary>
        /// The reverse of ConvertMeterBarToMetricPreferencePressure: reads a bar or MPa value in
        /// the user's reference and returns bar in the meter's reference given by Ph. Unrecognised
        /// Ph, PressureType or MetricPressureUnits values leave the input unchanged.
        /// </summary>
        public static double ConvertMetricPreferencePressureToMeterBar(double value, Preferences preference, string Ph)
        {
            double retValue = value;
            if (Ph != null)
            {
                if (Ph == Utils.PressurePhAbsolutePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {

                            // User gauge and meter absolute: 3.98675 barg becomes 3.98675 +
                            // 1.01325 = 5 bara. In MPa, 0.398675 MPag is scaled to 3.98675 bar and
                            // likewise becomes 5 bara.
                            retValue = ConvertBargToBara(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertMPagtoBara(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {
                            // Same reference: bar is kept, or 0.5 MPa becomes 5 bar.
                            retValue = value;
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertMPaToBar(value);
                        }
                    }

                }

                else if (Ph == Utils.PressurePhGaugePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {
                            retValue = value;
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertMPaToBar(value);
                        }
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        if (preference.MetricPressureUnits == Utils.PressureBar)
                        {
                            // User absolute and meter gauge: 5 bara becomes 3.98675 barg, and 0.5
                            // MPa absolute becomes 5 − 1.01325 = 3.98675 barg.
                            retValue = ConvertBaratoBarg(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                        else if (preference.MetricPressureUnits == Utils.PressureMPa)
                        {
                            retValue = ConvertMPaatoBarg(value, Convert.ToDouble(preference.AtmosphericPressure));
                        }
                    }

                }
            }
            return retValue;
        }
        /// <summary>
        /// Takes a bar value in the meter's reference (Ph) and returns psi in the user's reference.
        /// It divides by PSIAToBar, and when the references differ it also adds or subtracts the
        /// atmospheric pressure, converted to psi. A null or unrecognised Ph or PressureType
        /// returns the bar value without conversion.
        /// </summary>
        public static double ConvertMeterBarToUSPreferencePressure(double value, Preferences preference, string Ph)
        {
            double retValue = value;
            if (Ph != null)
            {
                if (Ph == Utils.PressurePhAbsolutePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        // Meter absolute and user gauge, with atmospheric 1.01325 bar: 5 bara
                        // becomes 72.519 − 14.696 = 57.823 psig.
                        retValue = ConvertBaratoPsig(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        retValue = ConvertBarToPsi(value);
                    }

                }

                else if (Ph == Utils.PressurePhGaugePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        retValue = ConvertBarToPsi(value);
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        // Meter gauge and user absolute: 5 barg becomes 72.519 + 14.696 = 87.215
                        // psia.
                        retValue = ConvertBargtoPsia(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }

                }
            }
            return retValue;
        }
        /// <summary>
        /// Uses the same reference logic for a meter value that is already in psi. Only the
        /// atmospheric shift, converted from bar to psi, is applied, and only when Ph and
        /// PressureType differ.
        /// </summary>
        public static double ConvertMeterPsiToUSPreferencePressure(double value, Preferences preference, string Ph)
        {
            double retValue = value;
            if (Ph != null)
            {
                if (Ph == Utils.PressurePhAbsolutePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        // With atmospheric 1.01325 bar, 72.519 psia becomes 57.823 psig.
                        retValue = ConvertPsiatoPsig(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        retValue = value;
                    }

                }

                else if (Ph == Utils.PressurePhGaugePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        retValue = value;
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        retValue = ConvertPsigtoPsia(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }

                }
            }
            return retValue;
        }
        /// <summary>
        /// The reverse of ConvertMeterPsiToUSPreferencePressure: shifts the user's psi value to the
        /// meter's reference. For example, 57.823 psig becomes 72.519 psia when Ph is absolute.
        /// </summary>
        public static double ConvertUSPreferencePressureToMeterPsi(double value, Preferences preference, string Ph)
        {
            double retValue = value;
            if (Ph != null)
            {
                if (Ph == Utils.PressurePhAbsolutePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        retValue = ConvertPsigtoPsia(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        retValue = value;
                    }

                }

                else if (Ph == Utils.PressurePhGaugePressure)
                {
                    if (preference.PressureType == Utils.PressureGauge)
                    {
                        retValue = value;
                    }
                    else if (preference.PressureType == Utils.PressureAbsolute)
                    {
                        retValue = ConvertPsiatoPsig(value, Convert.ToDouble(preference.AtmosphericPressure));
                    }

                }
            }
            return retValue;
        }


        /// <summary>
        /// Atmospheric is in bar and is added once the value is in bar: 0.5 MPag with 1.01325
        /// becomes 5 + 1.01325 = 6.01325 bara.
        /// </summary>
        public static double ConvertMPagtoBara(double mpag, double atmospheric)
        {
            return ConvertMPaToBar(mpag) + atmospheric;
        }
        /// <summary>
        /// Subtracts atmospheric after scaling, so the argument is read as absolute psi: 114.7
        /// becomes 7.9083 − 1.01325 = 6.895 barg.
        /// </summary>
        public static double ConvertPsiatoBarg(double psig, double atmopsheric)
        {
            return ConvertPsiToBar(psig) - atmopsheric;
        }
        /// <summary>
        /// 100 psig becomes 6.894757 + 1.01325 = 7.908 bara.
        /// </summary>
        public static double ConvertPsigtoBara(double psig, double atmopsheric)
        {
            return ConvertPsiToBar(psig) + atmopsheric;
        }
        /// <summary>
        /// Both values must already be in bar: 3.98675 + 1.01325 = 5.
        /// </summary>
        public static double ConvertBargToBara(double barg, double atmopsheric)
        {
            return barg + atmopsheric;
        }


        /// <summary>
        /// 0.6 MPa absolute becomes 6 − 1.01325 = 4.98675 barg.
        /// </summary>
        private static double ConvertMPaatoBarg(double value, double atmospheric)
        {
            return ConvertMPaToBar(value) - atmospheric;
        }

        private static double ConvertBargtoMPaa(double value, double atmospheric)
        {
            return ConvertBarToMPa(value + atmospheric);
        }


        private static double ConvertBaratoMPag(double value, double atmospheric)
        {
            return ConvertBarToMPa(value - atmospheric);
        }
        /// <summary>
        /// Both values must be in bar: 5 − 1.01325 = 3.98675.
        /// </summary>
        private static double ConvertBaratoBarg(double value, double atmospheric)
        {
            return value - atmospheric;
        }
        /// <summary>
        /// Atmospheric arrives in bar and is turned into psi before the subtraction; the psi value
        /// itself is not rescaled.
        /// </summary>
        private static double ConvertPsiatoPsig(double value, double atmospheric)
        {
            double atmospheric_psi = ConvertBarToPsi(atmospheric);
            return value - atmospheric_psi;
        }
        /// <summary>
        /// Adds the same psi-converted atmospheric pressure: 57.823 + 14.696 = 72.519.
        /// </summary>
        private static double ConvertPsigtoPsia(double value, double atmospheric)
        {
            double atmospheric_psi = ConvertBarToPsi(atmospheric);
            return value + atmospheric_psi;
        }
        /// <summary>
        /// Both the value and atmospheric are scaled from bar to psi before they are added.
        /// </summary>
        private static double ConvertBargtoPsia(double value, double atmospheric)
        {
            double atmospheric_psi = ConvertBarToPsi(atmospheric);
            return ConvertBarToPsi(value) + atmospheric_psi;
        }
        private static double ConvertBaratoPsig(double value, double atmospheric)
        {
            double atmospheric_psi = ConvertBarToPsi(atmospheric);
            return ConvertBarToPsi(value) - atmospheric_psi;
        }

        /// <summary>
        /// Each inverse-temperature helper converts a per-degree value, such as an expansion
        /// coefficient, so no temperature offset applies: a kelvin and a degree Celsius are the same
        /// size, and a degree Fahrenheit is 5/9 of either.
        /// </summary>
        private static double ConvertInverseKToInverseF(double value)
        {
            return value * (5.0 / 9.0);
        }
        private static double ConvertInverseFToInverseK(double value)
        {
            return value * (9.0 / 5.0);
        }
        private static double ConvertInverseKToInverseC(double value)
        {
            return value;
        }
        private static double ConvertInverseCToInverseK(double value)
        {
            return value;
        }
        /// <summary>
        /// 0.018 per °C is 0.01 per °F.
        /// </summary>
        private static double ConvertInverseCToInverseF(double value)
        {
            return value * (5.0 / 9.0);
        }
        /// <summary>
        /// 0.01 per °F is 0.018 per °C.
        /// </summary>
        private static double ConvertInverseFToInverseC(double value)
        {
            return value * (9.0 / 5.0);
        }

        /// <summary>
        /// Turns a pressure in the user's preference form into absolute bar; unit names the display
        /// system (Utils.UnitsMetric or Utils.UnitsUS), not a pressure unit. Metric MPa gauge adds
        /// atmospheric after scaling (0.4 MPag → 4 + 1.01325 = 5.01325 bara), and metric bar gauge
        /// adds it directly. Any PressureType other than gauge is treated as absolute here: MPa is
        /// only scaled, bar is returned as is, and US psi is only scaled. A null or unrecognised
        /// unit returns the input.
        /// </summary>
        public static double ConvertPreferencePressureToBara(double prefpressure, Preferences pref, string unit)
        {
            double retValue = prefpressure;
            if (unit != null)
            {
                if (unit == Utils.UnitsMetric)
                {
                    if (pref.MetricPressureUnits == Utils.PressureMPa)
                    {
                        if (pref.PressureType == Utils.PressureGauge)
                        {
                            retValue = ConvertMPagtoBara(prefpressure, Convert.ToDouble(pref.AtmosphericPressure));
                        }
                        else
                        {
                            retValue = ConvertMPaToBar(prefpressure);
                        }
                    }
                    else
                    {
                        if (pref.PressureType == Utils.PressureGauge)
                        {
                            retValue = ConvertBargToBara(prefpressure, Convert.ToDouble(pref.AtmosphericPressure));
                        }
                    }
                }
                else if (unit == Utils.UnitsUS)
                {
                    if (pref.PressureType == Utils.PressureGauge)
                    {
                        retValue = ConvertPsigtoBara(prefpressure, Convert.ToDouble(pref.AtmosphericPressure));
                    }
                    else
                    {
                        retValue = ConvertPsiToBar(prefpressure);
                    }
                }
            }
            return retValue;
        }
    }
}
