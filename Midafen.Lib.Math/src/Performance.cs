/*
 * Times four ways of passing five doubles across the native boundary: scalars in and out, a struct
 * in with scalars out, scalars in with a struct out, and structs both ways. Each public TestN
 * forwards to its native counterpart and widens the short result to int. Test calls each variant
 * 35,000,000 times and checks that every output equals its input plus its position, 1 through 5.
 * It reports the elapsed milliseconds per variant, or -1 when a check fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math
{
	public class Performance
	{
		#region Test

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern short Elm_Performance_Test1(double inPar1, double inPar2, double inPar3, double inPar4, double inPar5, out double outPar1, out double outPar2, out double outPar3, out double outPar4, out double outPar5);

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern short Elm_Performance_Test2(ref InputParametersStruct inPar, out double outPar1, out double outPar2, out double outPar3, out double outPar4, out double outPar5);

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern short Elm_Performance_Test3(double inPar1, double inPar2, double inPar3, double inPar4, double inPar5, out OutputParametersStruct outPar);

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern short Elm_Performance_Test4(ref InputParametersStruct inPar, out OutputParametersStruct outPar);

		/// <summary>
		/// The native short result is widened to int, and Test ignores it.
		/// </summary>
		public static int Test1(double inPar1, double inPar2, double inPar3, double inPar4, double inPar5, out double outPar1, out double outPar2, out double outPar3, out double outPar4, out double outPar5)
		{
			return Elm_Performance_Test1(inPar1, inPar2, inPar3, inPar4, inPar5, out outPar1, out outPar2, out outPar3, out outPar4, out outPar5);
		}

		public static int Test2(ref InputParametersStruct inParStruct, out double outPar1, out double outPar2, out double outPar3, out double outPar4, out double outPar5)
		{
			return Elm_Performance_Test2(ref inParStruct, out outPar1, out outPar2, out outPar3, out outPar4, out outPar5);
		}

		public static int Test3(double inPar1, double inPar2, double inPar3, double inPar4, double inPar5, out OutputParametersStruct outParStruct)
		{
			return Elm_Performance_Test3(inPar1, inPar2, inPar3, inPar4, inPar5, out outParStruct);
		}

		public static int Test4(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			return Elm_Performance_Test4(ref inParStruct, out outParStruct);
		}

		public static List<string> Test()
		{
			List<string> ret = new List<string>();

			bool res = false;
			// Test1
			{
				// Used only by Test2; Test1 uses the separate scalar copies, which hold the same
				// values.
				InputParametersStruct inPar = new InputParametersStruct(1, 2, 3, 4, 5);
				double inPar1 = 1, inPar2 = 2, inPar3 = 3, inPar4 = 4, inPar5 = 5;

				double outPar1, outPar2, outPar3, outPar4, outPar5;


				Stopwatch sw = new Stopwatch();

				res = true;
				// The same stopwatch serves Test1 and Test2, so it is reset before each run to
				// keep the timings from adding up.
				sw.Reset();
				sw.Start();
				for (int i = 0; i < 35000000; i++)
				{
					Test1(inPar1, inPar2, inPar3, inPar4, inPar5, out outPar1, out outPar2, out outPar3, out outPar4, out outPar5);
					// For example, inPar3 = 3 must give outPar3 = 6; exact comparison holds
					// because these small whole numbers are exact in double, and the first
					// mismatch stops the loop.
					if (outPar1 != inPar1 + 1 || outPar2 != inPar2 + 2 || outPar3 != inPar3 + 3 || outPar4 != inPar4 + 4 || outPar5 != inPar5 + 5)
					{
						res = false;
						break;
					}
				}
				sw.Stop();

				// -1 marks a failed check; otherwise the time covers the per-call check as well as
				// the native call.
				ret.Add((res == false ? -1 : sw.ElapsedMilliseconds).ToString());

				// Test2
				res = true;
				sw.Reset();
				sw.Start();
				for (int i = 0; i < 35000000; i++)
				{
					// inPar is passed by ref, and the check reads its fields after each call.
					Test2(ref inPar, out outPar1, out outPar2, out outPar3, out outPar4, out outPar5);
					if (outPar1 != inPar.inPar1 + 1 || outPar2 != inPar.inPar2 + 2 || outPar3 != inPar.inPar3 + 3 || outPar4 != inPar.inPar4 + 4 || outPar5 != inPar.inPar5 + 5)
					{
						res = false;
						break;
					}
				}
				sw.Stop();

				ret.Add((res == false ? -1 : sw.ElapsedMilliseconds).ToString());
			}

			// Test3
			{
				// Test3 and Test4 share this block's stopwatch and output struct.
				OutputParametersStruct outPar;
				double inPar1 = 1, inPar2 = 2, inPar3 = 3, inPar4 = 4, inPar5 = 5;

				Stopwatch sw = new Stopwatch();

				res = true;
				sw.Reset();
				sw.Start();
				for (int i = 0; i < 35000000; i++)
				{
					Test3(inPar1, inPar2, inPar3, inPar4, inPar5, out outPar);
					if (outPar.outPar1 != inPar1 + 1 || outPar.outPar2 != inPar2 + 2 || outPar.outPar3 != inPar3 + 3 || outPar.outPar4 != inPar4 + 4 || outPar.outPar5 != inPar5 + 5)
					{
						res = false;
						break;
					}
				}
				sw.Stop();

				ret.Add((res == false ? -1 : sw.ElapsedMilliseconds).ToString());

				// Test4
				InputParametersStruct inPar = new InputParametersStruct(inPar1, inPar2, inPar3, inPar4, inPar5);
				res = true;
				sw.Reset();
				sw.Start();
				for (int i = 0; i < 35000000; i++)
				{
					Test4(ref inPar, out outPar);
					if (outPar.outPar1 != inPar.inPar1 + 1 || outPar.outPar2 != inPar.inPar2 + 2 || outPar.outPar3 != inPar.inPar3 + 3 || outPar.outPar4 != inPar.inPar4 + 4 || outPar.outPar5 != inPar.inPar5 + 5)
					{
						res = false;
						break;
					}
				}
				sw.Stop();

				ret.Add((res == false ? -1 : sw.ElapsedMilliseconds).ToString());
			}
			// Returns four entries, in the order Test1, Test2, Test3, Test4.
			return ret;
		}

		#endregion

		// Types -------------------------------------------------------------------------------

		#region Types

		public struct InputParametersStruct
		{
			/// <summary>
			/// Default sequential layout means declaration order is the order the native functions
			/// read these values.
			/// </summary>
			public double inPar1;
			public double inPar2;
			public double inPar3;
			public double inPar4;
			public double inPar5;

			public InputParametersStruct(double inPar1, double inPar2, double inPar3, double inPar4, double inPar5)
			{
				this.inPar1 = inPar1;
				this.inPar2 = inPar2;
				this.inPar3 = inPar3;
				this.inPar4 = inPar4;
				this.inPar5 = inPar5;
			}
		}

		/// <summary>
		/// The native functions write the fields in declaration order, so this struct must keep the
		/// same layout as its native counterpart.
		/// </summary>
		public struct OutputParametersStruct
		{
			public double outPar1;
			public double outPar2;
			public double outPar3;
			public double outPar4;
			public double outPar5;

			public OutputParametersStruct(double outPar1, double outPar2, double outPar3, double outPar4, double outPar5)
			{
				this.outPar1 = outPar1;
				this.outPar2 = outPar2;
				this.outPar3 = outPar3;
				this.outPar4 = outPar4;
				this.outPar5 = outPar5;
			}
		}

		#endregion
	}
}
