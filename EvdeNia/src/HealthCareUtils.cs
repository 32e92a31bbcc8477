/*
 * Decides whether the mean of the latest PathVOG values over good paths is below the meter's
 * minimum velocity preference. Before comparing, it converts that preference into the unit system
 * named by the first accumulator's tag, or by the manager's tags when that tag is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrireRia.Utils;


namespace EvdeNia
{
  internal class HealthCareUtils
  {
    public static bool ReturnMinVelocity(MasterTestManager TestManager)
    {
      bool minVelocity = false;
      List<WPFIssTagAccumulator> pathVogAccs = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"];

      string unitSmeter = "";

      if (pathVogAccs[0].Tag != null)
      {
        unitSmeter = pathVogAccs[0].Tag.MetricUnit;
        
      }
      else
      {
        unitSmeter = TestManager.Tags.Unit;

      }

      string unitSHOM = TestManager.Meter.Units;

      double minVelocitySHOM = Convert.ToDouble(TestManager.Meter.Preferences.MinimumVelocity);

      // The preference is converted only when its unit system and the tag's unit disagree; for any
      // other unit text it is used unchanged.
      if ((unitSmeter.ToUpper().Contains("METER")) && (unitSHOM == "US"))
      {
        minVelocitySHOM = ConversionFactors.ConvertFeetPerSecondToMetersPerSecond(minVelocitySHOM);
      }
      if ((unitSmeter.ToUpper().Contains("FEET")) && (unitSHOM == "METRIC"))
      {
        minVelocitySHOM = ConversionFactors.ConvertMeterPerSecondToFeetPerSecond(minVelocitySHOM);
      }

      double vLast = 0;
      int counter = 0;

      // Accumulators are indexed the same way as the configured paths.
      for (int i = 0; i < TestManager.TestSubMeter.PathConfigurations.Paths.Count; i++)
      {
        if (TestManager.IsGoodPath(i))
        {
          vLast = vLast + pathVogAccs[i].LastValue;
          counter++;
        }
      }

      if (counter != 0)
      {
        vLast = vLast / counter;
      }

      // If no path is good, the mean stays 0, so any positive minimum returns true. Because of the
      // absolute value, flow direction does not matter, and a mean equal to the minimum returns
      // false.
      if (minVelocitySHOM > Math.Abs(vLast))
      {
        minVelocity = true;
      }
      return minVelocity;
    }
  }
}
