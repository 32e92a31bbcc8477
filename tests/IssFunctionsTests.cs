/*
 * Tests the custom functions that Evaluate selects by name from string arguments: the set-reset
 * latch, maximum and its range form, and an unknown name. It also tests which names
 * IsCustomFunction accepts with and without its flag.
 */
using System.Collections;
using Xunit;
using Funcs = IssFunctions.IssFunctions;

namespace GasFlowMeters.Tests
{
    // The custom functions of the tag expressions (009), computed through Midafen.Lib.Math and the Elm.dll stand-in.
    public class IssFunctionsTests
    {
        /// <summary>
        /// The values go in as an ArrayList of strings; the tests below show that text that does
        /// not parse gives NaN.
        /// </summary>
        static object Eval(string name, params object[] values) => Funcs.Evaluate(name, new ArrayList(values));

        [Fact]
        public void SrLatchSetsHoldsAndResets()
        {
            Assert.Equal(1.0, Eval("sr", "1", "0", "0"));
            Assert.Equal(1.0, Eval("sr", "0", "0", "1"));   // held
            Assert.Equal(0.0, Eval("sr", "0", "0", "0"));
            Assert.Equal(0.0, Eval("SR", "1", "1", "1"));   // reset wins
            Assert.Equal(double.NaN, Eval("sr", "1", "0")); // too few values
            Assert.Equal(double.NaN, Eval("sr", "yes", "0", "0"));
        }

        [Fact]
        public void UnknownNameGivesNull()
        {
            Assert.Null(Eval("nosuchfunction", "1"));
        }

        [Fact]
        public void IsCustomFunctionKnowsItsNamesAndTheMclOnes()
        {
            Assert.True(Funcs.IsCustomFunction("Maximum", false));
            Assert.False(Funcs.IsCustomFunction("turbulence", false));
            Assert.True(Funcs.IsCustomFunction("turbulence", true));
            Assert.False(Funcs.IsCustomFunction("nosuchfunction", true));
        }

        [Fact]
        public void MaximumAndItsRangeForm()
        {
            Assert.Equal(7.5, Eval("maximum", "3", "7.5", "-1"));
            // The first value, 2, is the count, so only 3 and -1 are compared and the 7.5 after
            // them has no effect.
            Assert.Equal(3.0, Eval("maximumrange", "2", "3", "-1", "7.5")); // two values after the size
            Assert.Equal(double.NaN, Eval("maximum", "3", "abc"));
        }
    }
}
