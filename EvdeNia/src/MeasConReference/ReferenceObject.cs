/*
 * Defines serializable data-contract types for reference data: a set of four limit values, a meter
 * geometry made of per-path lengths and angles, and a reference that pairs two doubles with a set
 * of limits. MeterGeometry owns an array of PathGeometry objects whose size comes from
 * NumberOfPaths. Its copy constructor builds new PathGeometry objects, so the copy shares no path
 * objects with the source. Reference and Limits are structs, so plain assignment already copies
 * them by value.
 */
using System.Runtime.Serialization;
using PrireRia;

namespace EvdeNia.MeasConReference
{
    [DataContract]
    public struct Limits
    {
        /// <summary>
        /// The this() call zero-fills every backing field first, which lets the constructor assign
        /// through the property setters inside a struct.
        /// </summary>
        public Limits(double la, double lw, double hw, double ha)
            : this()
        {
            La = la;
            Lw = lw;
            Hw = hw;
            Ha = ha;
        }

        /// <summary>
        /// This copies the four values one by one, which gives the same result as assigning the
        /// struct.
        /// </summary>
        public Limits(Limits other)
            : this()
        {
            La = other.La;
            Lw = other.Lw;
            Hw = other.Hw;
            Ha = other.Ha;
        }

        [DataMember]
        public double La
        {
            get { return _la; }
            set { _la = value; }
        }

        [DataMember]
        public double Lw
        {
            get { return _lw; }
            set { _lw = value; }
        }

        [DataMember]
        public double Hw
        {
            get { return _hw; }
            set { _hw = value; }
        }

        [DataMember]
        public double Ha
        {
            get { return _ha; }
            set { _ha = value; }
        }

        private double _la;
        private double _lw;
        private double _hw;
        private double _ha;
    }

    /// <summary>
    /// GetPathLengths, GetPathAngles and the copy constructor loop up to NumberOfPaths.
    /// PathGeometries must therefore hold at least that many non-null entries, including when
    /// either property is set directly or by deserialization.
    /// </summary>
    [DataContract]
    public class MeterGeometry
    {
        [DataMember]
        public int NumberOfPaths { get; set; }
        [DataMember]
        public PathGeometry[] PathGeometries { get; set; }

        public MeterGeometry()
        {
            NumberOfPaths = 0;
            // With zero paths, the array is empty rather than null, so both getters return empty
            // arrays.
            PathGeometries = new PathGeometry[NumberOfPaths];            
        }

        public MeterGeometry(int numberOfPaths)
        {
            NumberOfPaths = numberOfPaths;
            PathGeometries = new PathGeometry[NumberOfPaths];
            for (int Path = 0; Path < NumberOfPaths; Path++)
            {
                PathGeometries[Path] = new PathGeometry();
            }
        }

        /// <summary>
        /// Paths beyond the end of either input array get NaN, and extra input entries are ignored.
        /// For example, 3 paths with lengths {1.2, 1.5} give the third path a length of NaN.
        /// Neither array may be null.
        /// </summary>
        public MeterGeometry(int numberOfPaths, double[] pathLengths, double[] pathAngles)
        {
            NumberOfPaths = numberOfPaths;
            PathGeometries = new PathGeometry[NumberOfPaths];
            for (int Path = 0; Path < NumberOfPaths; Path++)
            {
                double PathLength = Path < pathLengths.Length ? pathLengths[Path] : double.NaN;
                double PathAngle = Path < pathAngles.Length ? pathAngles[Path] : double.NaN;
                PathGeometries[Path] = new PathGeometry(PathLength, PathAngle);
            }
        }
        
        public MeterGeometry(MeterGeometry other)
        {
            NumberOfPaths = other.NumberOfPaths;
            PathGeometries = new PathGeometry[NumberOfPaths];
            for (int Path = 0; Path < NumberOfPaths; Path++)
            {
                // Each path is copied into a new PathGeometry object, so a later edit to the
                // source geometry does not change this copy.
                PathGeometries[Path] = new PathGeometry(other.PathGeometries[Path]);
            }
        }

        /// <summary>
        /// A new array is built on each call, so writing to the result does not change the stored
        /// geometry.
        /// </summary>
        public double[] GetPathLengths()
        {
            double[] PathLengths = new double[NumberOfPaths];
            for (int Path = 0; Path < NumberOfPaths; Path++)
            {
                PathLengths[Path] = PathGeometries[Path].Length;
            }
            return PathLengths;
        }
        public double[] GetPathAngles()
        {
            double[] PathAngles = new double[NumberOfPaths];
            for (int Path = 0; Path < NumberOfPaths; Path++)
            {
                PathAngles[Path] = PathGeometries[Path].Angle;
            }
            return PathAngles;
        }
    }

    [DataContract]
    public class PathGeometry
    {
        [DataMember]
        public double Length { get; set; }
        [DataMember]
        public double Angle { get; set; }

        public PathGeometry()
        {
            Length = 0;
            Angle = 0;
        }

        public PathGeometry(double length, double angle)
        {
            Length = length;
            Angle = angle;
        }

        public PathGeometry(PathGeometry other)
        {
            Length = other.Length;
            Angle = other.Angle;
        }
    }

    [DataContract]
    public struct Reference
    {
        /// <summary>
        /// As in Limits, this() zero-fills the fields so that the property setters can be used.
        /// </summary>
        public Reference(double vog, double value, Limits lowHighValues)
            : this()
        {
            Vog = vog;
            Value = value;
            LowHighValues = lowHighValues;
        }

        public Reference(Reference other)
            : this()
        {
            Vog = other.Vog;
            Value = other.Value;
            // Because Limits is a struct, this explicit copy gives the same result as assigning
            // other.LowHighValues.
            LowHighValues = new Limits(other.LowHighValues);
        }

        [DataMember]
        public double Vog
        {
            get { return _vog; }
            set { _vog = value; }
        }
        [DataMember]
        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
        [DataMember]
        public Limits LowHighValues
        {
            get { return _lowHighValues; }
            set { _lowHighValues = value; }
        }

        private double _vog;
        private double _value;
        private Limits _lowHighValues;
    }
}
