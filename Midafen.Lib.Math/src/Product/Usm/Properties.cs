/*
 * Exposes the meter data held in the native Elm.dll: values for axial, swirl and half-square paths
 * for a given path count, and a full property record looked up by meter id. Each managed method
 * forwards to one Cdecl export and returns its result unchanged. The id lookup has two overloads:
 * one returns the native success flag along with the struct, and the other wraps the struct in a
 * class or returns null. Test runs fixed cases and reports each outcome as a "True"/"False"
 * string, in call order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Product.Usm
{
    public class Properties
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Properties_AxialPaths", CallingConvention = CallingConvention.Cdecl)]
        private static extern short Elm_Product_Usm_Properties_AxialPaths(short numberOfPaths);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Properties_SwirlPaths", CallingConvention = CallingConvention.Cdecl)]
        private static extern short Elm_Product_Usm_Properties_SwirlPaths(short numberOfPaths);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Properties_HalfSquarePaths", CallingConvention = CallingConvention.Cdecl)]
        private static extern short Elm_Product_Usm_Properties_HalfSquarePaths(short numberOfPaths);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Properties_PropertiesFromUsmId", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool Elm_Product_Usm_Properties_PropertiesFromUsmId(
            short id,
            out OutputParametersStruct outPar);

        #endregion

        #region Managed methods

        /// <summary>
        /// Returns whatever the native export gives for the path count, with no range check; the
        /// test expects 24 for 8 paths. SwirlPaths and HalfSquarePaths follow the same pattern,
        /// with 102 and 129 expected for 8 paths.
        /// </summary>
        public static short AxialPaths(short numberOfPaths)
        {
            return Elm_Product_Usm_Properties_AxialPaths(numberOfPaths);
        }

        public static short SwirlPaths(short numberOfPaths)
        {
            return Elm_Product_Usm_Properties_SwirlPaths(numberOfPaths);
        }

        public static short HalfSquarePaths(short numberOfPaths)
        {
            return Elm_Product_Usm_Properties_HalfSquarePaths(numberOfPaths);
        }

        /// <summary>
        /// Raw form: the native bool is returned as is, and outParStruct holds whatever the export
        /// wrote, so callers must check the flag before reading the struct.
        /// </summary>
        public static bool PropertiesFromUsmId(short id, out OutputParametersStruct outParStruct)
        {
            return Elm_Product_Usm_Properties_PropertiesFromUsmId(id, out outParStruct);
        }

        public static OutputParameters PropertiesFromUsmId(short id)
        {    
            OutputParametersStruct outParStruct;
            // On a false result the struct is discarded and null is returned, so callers of this
            // overload test for null instead of a flag; an unknown id such as 1000 takes this path
            // in the test.
            bool calcOk = Elm_Product_Usm_Properties_PropertiesFromUsmId(id, out outParStruct);

            if (calcOk)
            {    
                return new OutputParameters(outParStruct);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// Field order and types set the layout the marshaller expects from the native record, so
        /// fields must not be reordered or retyped; DataContract lets the same struct also be
        /// serialized.
        /// </summary>
        [DataContract]
        public struct OutputParametersStruct
        {
            [DataMember]
            public short id;
            /// <summary>
            /// A string field makes the struct non-blittable, so the interop layer converts the
            /// record on every call rather than copying memory directly.
            /// </summary>
            [DataMember]
            public string name;
            [DataMember]
            public short series;
            [DataMember]
            public short numberOfPaths;
            [DataMember]
            public short axialPaths;
            [DataMember]
            public short swirlPaths;
            [DataMember]
            public short halfSquarePaths;

            public OutputParametersStruct(
                short id,
                string name,
                short series,
                short numberOfPaths,
                short axialPaths,
                short swirlPaths,
                short halfSquarePaths)
            {
                this.id = id;
                this.name = name;
                this.series = series;
                this.numberOfPaths = numberOfPaths;
                this.axialPaths = axialPaths;
                this.swirlPaths = swirlPaths;
                this.halfSquarePaths = halfSquarePaths;  
            }
        }

        /// <summary>
        /// Reference-type wrapper that lets the lookup overload express "not found" as null; it
        /// holds its own copy of the struct, so changing outParStruct here affects no other copy.
        /// </summary>
        public class OutputParameters
        {
            public OutputParametersStruct outParStruct;

            public OutputParameters(OutputParametersStruct outParStruct)
            {
                this.outParStruct = outParStruct;
            }
        }

        #endregion

        #region Test

        /// <summary>
        /// Produces five entries: the three path checks for 8 paths, a field-by-field match of id
        /// 68 against expected values, and True when id 1000 returns null.
        /// </summary>
        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();
            
            short axialPaths = AxialPaths(8);
            outputValues.Add((axialPaths == 24).ToString());

            short swirlPaths = SwirlPaths(8);
            outputValues.Add((swirlPaths == 102).ToString());

            short halfSquarePaths = HalfSquarePaths(8);
            outputValues.Add((halfSquarePaths == 129).ToString());

            OutputParameters outPar = PropertiesFromUsmId(68);
            OutputParametersStruct outParStruct = new OutputParametersStruct(
                68,
                "Q.Sonicmax",
                6,
                8,
                24,
                102,
                129);
            // outPar is checked for null first, so the && chain stops before it dereferences; the
            // expected record repeats the 24/102/129 values, tying the lookup to the three path
            // functions.
            bool ok =
                outPar != null &&
                outPar.outParStruct.id == outParStruct.id &&
                outPar.outParStruct.name == outParStruct.name && 
                outPar.outParStruct.series == outParStruct.series && 
                outPar.outParStruct.numberOfPaths == outParStruct.numberOfPaths && 
                outPar.outParStruct.axialPaths == outParStruct.axialPaths && 
                outPar.outParStruct.swirlPaths == outParStruct.swirlPaths &&
                outPar.outParStruct.halfSquarePaths == outParStruct.halfSquarePaths;
            outputValues.Add(ok.ToString());

            outPar = PropertiesFromUsmId(1000);
            ok = outPar == null;
            outputValues.Add(ok.ToString());

            return outputValues;
        }

        #endregion
    }
}
