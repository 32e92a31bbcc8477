/*
 * Calculated accumulators store a figure worked out by the subclass's CalculateValue in the base
 * ring, stamped with the current time, instead of one tag's reading. The swirl-angle branch gets
 * its inputs from a MasterTestManager: path lists from its path configurations, path angles from
 * the meter's parameter tree and per-path gas velocities from the last readings of its PathVOG
 * accumulators. For half-square spools the beam angle is fixed when the object is built, while the
 * velocities are read anew on each accumulation. So a new swirl reading reflects the latest
 * velocities only if the PathVOG accumulators were filled first.
 */
using System;
using System.Collections.Generic;

using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;

namespace EvdeNia
{
    public abstract class WpfIssCalculatedAccumulator : WPFIssTagAccumulator
    {
        protected abstract double CalculateValue();

        /// <summary>
        /// maxValues sets the ring size, and the multiplier is fixed at 1. A null tag list turns
        /// off the validity check below.
        /// </summary>
        protected WpfIssCalculatedAccumulator(WPFIssTagList tags, String name, int maxValues)
            : base(name, maxValues, 1f)
        {
            Tags = tags;
        }

        /// <summary>
        /// List of tags that we are using for the accumulator.
        /// </summary>
        protected WPFIssTagList Tags { get; private set; }
		
		
		/// <summary>
        ///   Accumulates next value.
        /// </summary>
		 public override void AccumulateNextValue (DateTime readTime = default (DateTime), double val = double.NaN)
        {
            // readTime and val are ignored. If any listed tag has no value, nothing is stored and
            // no change is announced. With no tag list, as for the swirl-angle accumulators, the
            // check always passes.
            if (AllTagValuesAreValid() == false)
                return;

            lock (Values)
            {
                if (mNextIndex == MaxValues)
                {
                    Array.Copy(Values, 1, Values, 0, MaxValues - 1);
                    Array.Copy(ValueTimes, 1, ValueTimes, 0, MaxValues - 1);
                    mNextIndex--;
                }

              // Computed under the lock, after the shift. The result is stored as is, without the
              // base Multiplier.
              var temp = CalculateValue();

                // The reading is stamped with the current time, not with a passed readTime.
                ValueTimes[mNextIndex] = DateTime.Now;
                Values[mNextIndex++] = temp;
            }

            // inform anyone who's interested that we changed values.
            RaiseNotifyPropertyChanged("Values");
            RaiseNotifyPropertyChanged("Sum");
            RaiseNotifyPropertyChanged("Average");
            RaiseNotifyPropertyChanged("ValueTimes");
            RaiseNotifyPropertyChanged("LastValue");
        }

        private bool AllTagValuesAreValid()
        {
            int badValues = 0;
            if (Tags != null)
            {
                foreach (var tag in Tags)
                {
                    if (tag.Value == null)
                   {
                        badValues++;
                    }
                }
            }

            return Tags == null || badValues == 0;
        }
    }

    /// <summary>
    /// Built on a null tag list, so every accumulation goes straight to CalculateValue.
    /// </summary>
    public abstract class WpfIssSwirlAngleAccumulator : WpfIssCalculatedAccumulator
    {
        /// <summary>
        ///   Path Information
        /// </summary>
        protected ePathType mPathType;

        /// <summary>
        /// Path angles and velocities are read through this manager on every calculation.
        /// </summary>
        protected MasterTestManager testmanager;
        protected int IONumber;
        protected eMeterType SubMeterType;

        /// <summary>
        ///   Construtor for the swirlangle accumlator
        /// </summary>
        /// <param name="mtm"> </param>
        /// <param name="sName"> </param>
        /// <param name="iMaxValues"> </param>
        protected WpfIssSwirlAngleAccumulator(MasterTestManager mtm, string sName, int iMaxValues)
            : base(null, sName, iMaxValues)
        {
            testmanager = mtm;
        }

        /// <summary>
        /// Average beam angle of the paths passed in by array
        /// </summary>
        /// <param name="arrPaths">paths to retrieve the angle for</param>
        /// <returns>average angle</returns>
        protected double GetAverageBeamAngle(int[] arrPaths)
        {
            var beamValue = 0.0;

            foreach (var path in arrPaths)
            {
                // get this path's beam angle
                var pathangle = string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathAngle$Path_{1}", testmanager.TestSubMeter.ionumber, path + 1);
                // The parameter name uses the one-based path number, hence path + 1. A path whose
                // angle parameter is absent adds nothing to the sum.
                if (testmanager.Meter.ParmTreeManager.Listofparmitems.ContainsKey(pathangle))
                {
                    var angleValue = (ParmItem)testmanager.Meter.ParmTreeManager.Listofparmitems[pathangle];
                    beamValue += Convert.ToDouble(angleValue.Val);
                }
            }

            // Divides by the number of paths passed in, counted or not. An empty array gives 0.
            if (arrPaths.Length > 0)
            {
                // divide by to get average
                beamValue /= arrPaths.Length;
            }

            // return averaged beam angle
            return beamValue;
        }

        protected double GetAverageVOGForPaths(int[] arrPaths, double[] vogs)
        {
            var vog = 0.0;
            var count = 0;
            foreach (var path in arrPaths)
            {
                var currentVog = vogs[path];

                // Velocities of 1000000 or more are left out. Example: vogs 5, 7 and 1e7 for paths
                // 0, 1 and 2 give (5 + 7) / 2 = 6. If no velocity is usable, the result is
                // double.MaxValue.
                if (currentVog < 1000000)
                {
                    vog += currentVog;
                    count++;
                }
            }

            if (count > 0)
            {
                vog = vog / count;
            }
            else
            {
                vog = double.MaxValue;
            }
            return vog;
        }



        protected double GetAverageVOGForPaths(int[] arrPaths)
        {
            // Paths index this list directly, so entry n is taken as the accumulator of zero-based
            // path n.
            var lstAccumulators = (List<WPFIssTagAccumulator>)testmanager.Accumulators["PathVOG"];
            var vog = 0.0;
            var count = 0;
            foreach (var path in arrPaths)
            {
                var accumulator = lstAccumulators[path];
                // An empty accumulator's LastValue is NaN, which fails this test, so it is skipped
                // like an out-of-range velocity.
                if (accumulator.LastValue < 1000000)
                {
                    vog += accumulator.LastValue;
                    count++;
                }

            }
            if (count > 0)
            {
                vog /= count;
            }
            else
            {
                vog = double.MaxValue;
            }
            return vog;
        }
    }

    /// <summary>
    /// Swirl angle accumulator for half square path spool pieces
    /// </summary> 
    public class WPFIssSwirlAngleAccumulator_HalfSquarePaths : WpfIssSwirlAngleAccumulator
    {

        /// <summary>
        /// Contructor for half square path spool swirl angle
        /// </summary>
        /// <param name="name"></param>
        /// <param name="maxValues"></param>
        /// <param name="mtm"></param>
        public WPFIssSwirlAngleAccumulator_HalfSquarePaths(string name, int maxValues, MasterTestManager mtm)
            : base(mtm, name, maxValues)
        {
            // Paths and angles are read once here, so later parameter changes are not picked up.
            this.CWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.HalfSquare, ePathDirection.Clockwise);
            this.CCWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.HalfSquare, ePathDirection.CounterClockwise);
            this.AverageCWPathAngle = this.GetAverageBeamAngle(this.CWPaths);
            this.AverageCCWPathAngle = this.GetAverageBeamAngle(this.CCWPaths);
            // The mean of the clockwise and counter-clockwise average angles, converted from
            // degrees to radians.
            this.BeamAngle = (this.AverageCWPathAngle + this.AverageCCWPathAngle) / 2 * (Math.PI / 180);

        }

        private int[] CWPaths { get; set; }
        private int[] CCWPaths { get; set; }
        private double AverageCWPathAngle { get; set; }
        private double AverageCCWPathAngle { get; set; }
        private double BeamAngle { get; set; }

        protected override double CalculateValue()
        {
            var cwVog = GetAverageVOGForPaths(this.CWPaths);
            var ccwVog = GetAverageVOGForPaths(this.CCWPaths);
            var vogDifferences = Math.Abs(cwVog - ccwVog);
            var vogAverages = Math.Abs((cwVog + ccwVog) / 2);

            // Returns the angle in degrees of atan(k / sqrt(2 tan beam)), where k is the velocity
            // difference over the mean velocity. Example: with a 45° beam, CW 10.2 and CCW 9.8
            // give k = 0.4 / 10 = 0.04. Then 0.04 / 1.414 = 0.0283 rad, which is about 1.62°.
            return (180 / Math.PI) * Math.Atan(1 / Math.Sqrt(2 * Math.Tan(this.BeamAngle)) * (vogDifferences / vogAverages));
        }
    }
}
