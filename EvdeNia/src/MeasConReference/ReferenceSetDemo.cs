/*
 * A console program that round-trips two reference set XML files. XmlFileObject.Read loads each
 * file into a ReferenceSet, XmlFileObject.Write saves it under a copy name, and the two files are
 * then compared byte for byte. Both files sit in a folder derived from the executable's base
 * directory. A byte-equal result shows that the serialized model and the writer settings reproduce
 * the input exactly, whitespace included.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml.Serialization;
using System.IO;


namespace EvdeNia.MeasConReference
{
    public class ReferenceSetDemo
    {
        /// <summary>
        /// Prints the header fields, the path lengths and angles, and the RelativeTimingDifference
        /// entries of reference point index 10. The set must hold at least eleven reference points,
        /// or the indexing throws.
        /// </summary>
        private static void Log(ReferenceSet referenceSet)
        {
            var ReferenceData = referenceSet.ReferenceData;
            var MeterGeometry = ReferenceData.MeterGeometry;

            Console.WriteLine("----------");
            Console.WriteLine("MeterType = " + referenceSet.MeterType.ToString());
            Console.WriteLine("MeterSerialNumber = " + referenceSet.MeterSerialNumber);
            Console.WriteLine("NumberOfPaths = " + ReferenceData.NumberOfPaths.ToString());
            Console.WriteLine("NumberOfReferencePoints = " + ReferenceData.NumberOfReferencePoints.ToString());
            Console.WriteLine("IsActive = " + ReferenceData.IsActive.ToString());
            Console.WriteLine("StartDateTime = " + ReferenceData.StartDateTime.ToString());
            Console.WriteLine("StopDateTime = " + ReferenceData.StopDateTime.ToString());
            Console.WriteLine("ChangeDateTime = " + ReferenceData.ChangeDateTime.ToString());
            Console.WriteLine("Description = " + ReferenceData.Description);
            Console.WriteLine("ReferenceSetType = " + ReferenceData.ReferenceSetType.ToString());
            Console.WriteLine("PathLengths = " + string.Join(" | ", MeterGeometry.GetPathLengths()));
            Console.WriteLine("PathAngles = " + string.Join(" | ", MeterGeometry.GetPathAngles()));
            Console.WriteLine("SnrMinFactor = " + ReferenceData.SnrMinFactor.ToString());
            var result = ReferenceData.ReferencePoints[10].RelativeTimingDifference;
            for (var i = 0; i < result.Length; i++)
            {
                // Each entry prints as La, Lw, the value, Hw, Ha, separated by bars.
                Console.WriteLine("RelativeTimingDifference[" + i.ToString() + "] = " + result[i].LowHighValues.La.ToString() + " | " + result[i].LowHighValues.Lw.ToString() + " | " + result[i].Value.ToString() + " | " + result[i].LowHighValues.Hw.ToString() + " | " + result[i].LowHighValues.Ha.ToString());
            }
            Console.WriteLine("----------");
        }

        static void Main()
        {
            // BaseDirectory normally ends with a separator, so the first GetDirectoryName only
            // drops it. For C:\proj\bin\Debug\ the three calls give C:\proj\bin\Debug, then
            // C:\proj\bin, then C:\proj, the folder two levels above the output directory.
            var appPath = System.AppDomain.CurrentDomain.BaseDirectory;
            appPath = System.IO.Path.GetDirectoryName(appPath);
            appPath = System.IO.Path.GetDirectoryName(appPath);
            appPath = System.IO.Path.GetDirectoryName(appPath);
            
            // GetDirectoryName returns null once a root is passed, which happens when the base
            // directory is too shallow; nothing is read then.
            if (appPath != null)
            {
                // Each pair is a source file and the copy to write; StreamWriter replaces an
                // existing copy on every run.
                var fileNames = new Tuple<string, string>[]
                {
                    new Tuple<string, string>("example_per_subtest.xml", "example_per_subtest_copy.xml"),
                    new Tuple<string, string>("example_per_test.xml", "example_per_test_copy.xml")
                };

                for (var i = 0; i < fileNames.Length; i++)
                {
                    var fileName = fileNames[i].Item1;
                    var fileNameNew = fileNames[i].Item2;
                    

                    var filePath = System.IO.Path.Combine(appPath, fileName);
                    var filePathNew = System.IO.Path.Combine(appPath, fileNameNew);

                    Console.WriteLine(appPath);
                    Console.WriteLine("read reference set from '" + fileName + "' ...");
                    var referenceSet = XmlFileObject.Read<ReferenceSet>(filePath);
                    Console.WriteLine("done");

                    Console.WriteLine("write reference set to '" + fileNameNew + "' ...");
                    XmlFileObject.Write<ReferenceSet>(filePathNew, referenceSet);
                    Console.WriteLine("done");

                    // The length check short-circuits, so both files are read in full only when
                    // their sizes match.
                    Console.WriteLine
                    (
                          (
                               new System.IO.FileInfo(filePath).Length == new System.IO.FileInfo(filePathNew).Length
                            && System.IO.File.ReadAllBytes(filePath).SequenceEqual(System.IO.File.ReadAllBytes(filePathNew))
                          ) ? "files are equal" : "files are not equal"
                    );

                    Console.WriteLine();
                }
            }
            else
            {
                Console.WriteLine("error");
            }

            // Blocks until a key is pressed, so the output stays visible before the process exits.
            Console.ReadKey();
        }
    }
}
