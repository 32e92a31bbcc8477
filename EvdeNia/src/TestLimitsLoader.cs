using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Data.Objects;
using PrireRia;
using PrireRia.Utils;
using Utils = PrireRia.Utils;
using Midafen.Languages;
using HealthCareDataModel;
using PrireRia.Meters;

namespace EvdeNia
{
    /// <summary>
    /// Utilty class to load test limits from a file and save it to the database for safekeeping.
    /// </summary>
    public class TestLimitsLoader
    {
        /// <summary>
        /// Hashtable of test limits - the key is the test name and the value is the HealthCareLimits object
        /// </summary>
        public SerializableHashtable<String, HealthCareLimits> mTestLimits;

        /// <summary>
        /// Managages the languages for localization support
        /// </summary>
        [NonSerialized]
        private LanguageManager mLanguage;

        public TestLimitsLoader(string globalUnits, LanguageManager languageManager)
        {
            mLanguage = languageManager;
            Units = globalUnits;
        }

        /// <summary>
        /// Custom or US
        /// </summary>
        public string Units { get; private set; }

        /// <summary>
        /// Gets the default test limits for a meter and case type from the database
        /// </summary>
        /// <param name="mce">MeasCOn Entities context</param>
        /// <param name="caseType">Case type</param>
        /// <param name="meter">Meter</param>
        /// <returns>Test limits</returns>
        public SerializableHashtable<String, HealthCareLimits> GetDefaultLimits(MeasConEntities2 mce, string caseType,
            Meter meter = null)
        {
            string metername = "(default)";
            if (meter != null)
            {
                metername = meter.Name;
            }
            long limitsId = mce.ReferenceCases
                                .Cast<ReferenceCase>()
                                .First(rc => rc.CaseType == caseType &&
                                               rc.Name == "(default)" &&
                                               rc.Meter == metername)
                                .ReferenceSets
                                .First()
                                .TestLimits_ID.Value;
            return GetLimitsByID(mce, limitsId);
        }

        /// <summary>
        /// Gets the interpolated test limits based on a given VOG from the database
        /// </summary>
        /// <param name="mce">MeasCOn Entities context</param>
        /// <param name="vog">VOG to interpolate test limits on</param>
        /// <param name="VOGStdDevLimit">VOG std dev limit used to calculate the limits </param>
        /// <param name="newLimitsID">New interpolated limits ID</param>
        /// <param name="saveLimitsToDatabase">Save limits to database otherwise the returned limtis are in memory only</param>
        /// <param name="instance">sub-meter</param>
        /// <returns>Test limits</returns>
        public SerializableHashtable<String, HealthCareLimits> GetInterpolatedLimitsBasedOnVOG(MeasConEntities2 mce, Double vog,
            out Double VOGStdDevLimit, out long newLimitsID, Meter meter, bool saveLimitsToDatabase = false, int instance = 1)
        {
            mTestLimits = null;
            //get reference case for meter and sub-meter if available
            IQueryable<ReferenceCase> allMeterCases = mce.ReferenceCases.Cast<ReferenceCase>().Where(refcase => refcase.Meter == meter.Name);//load all
            ReferenceCase refCase = null;
            if (allMeterCases.Count() > 0)
            {
                foreach (ReferenceCase rc in allMeterCases)
                {
                    if (((rc.SubMeterActive >> (instance-1)) & 1) != 0)
                    {
                        refCase = rc; //the reference case (or limits) that matches the sub-meter index
                        break; //one sub-meter reference per meter
                    }
                }
            }
            if (refCase == null)
            {
                foreach (ReferenceCase rc in allMeterCases)
                {
                    if ((rc.SubMeterActive & 1) != 0)
                    {
                        refCase = rc; //if available use default reference (most common case)
                        break; //one sub-meter reference per meter
                    }
                }
            }
            VOGStdDevLimit = 0;
            double[] limitVogStdDevs = new double[2];
            newLimitsID = 0;
            if (refCase != null)
            {
                mTestLimits = new SerializableHashtable<String, HealthCareLimits>();
                double[] limitVogs = new double[2];
                long[] limitIDs = GetTestLimitsFromReferenceCaseAndVOG(refCase, vog, limitVogs, limitVogStdDevs);
                //two limit sets
                long limitIDOne = limitIDs[0];
                long limitIDTwo = limitIDs[1];
                if (limitIDTwo == -1)
                {
                    limitIDTwo = limitIDOne;
                    limitVogStdDevs[1] = limitVogStdDevs[0];
                }
                VOGStdDevLimit = limitVogStdDevs.Average();

                SerializableHashtable<String, HealthCareLimits> defaultLimits = GetDefaultLimits(mce, refCase.CaseType, meter);
                List<TestLimit> limits1 = mce.TestLimits.Where(tl => tl.TestLimits_ID == limitIDOne).ToList();
                List<TestLimit> limits2 = mce.TestLimits.Where(tl => tl.TestLimits_ID == limitIDTwo).ToList();

                //create a test limit set in the database and store its ID for the newly created test limits
                TestLimit1 testLimitSet = new TestLimit1
                {
                    Date = DateTime.Now,
                    Comment = String.Format("Interpolated limits created for VOG: {0:F4}", vog),
                    Engineer = "System"
                };
                //only save limits to database if requested
                //we may be calling this to calculate VOG's only
                if (saveLimitsToDatabase)
                {
                    mce.TestLimits1.AddObject(testLimitSet);
                    mce.SaveChanges();
                    newLimitsID = testLimitSet.ID;//auto inserted ID
                }
                else
                {
                    newLimitsID = 0;//set in memory limits (calling just to get VOG)
                }
                //end newly created test limit sets
                //interpolate between limits one and limis two and create the limits and add to the database
                for (int i = 0; i < limits1.Count; i++)
                {
                    String sTestName = limits1[i].TestName.Trim();
                    TestLimit limit2 = limits2.FirstOrDefault(tl => tl.TestName.Trim() == sTestName) ?? limits1[i];
                    Double lowLimit;
                    Double lowWarn;
                    Double highLimit;
                    Double highWarn;
                    //is this test interpolatable?
                    if (!(mce.HealthCareTests.Single(hct => hct.TestName.Trim() == sTestName).IsReferenceTest == null ||
                        mce.HealthCareTests.Single(hct => hct.TestName.Trim() == sTestName).IsReferenceTest == 0))
                    {

                        lowLimit = GetInterpolatedLimit(limitVogs[0], limitVogs[1], limits1[i].AlarmLow, limit2.AlarmLow, vog);
                        lowWarn = GetInterpolatedLimit(limitVogs[0], limitVogs[1], limits1[i].WarnLow, limit2.WarnLow, vog);
                        highLimit = GetInterpolatedLimit(limitVogs[0], limitVogs[1], limits1[i].AlarmHigh, limit2.AlarmHigh, vog);
                        highWarn = GetInterpolatedLimit(limitVogs[0], limitVogs[1], limits1[i].WarnHigh, limit2.WarnHigh, vog);
                    }
                    else
                    {
                        //set to default test limit here
                        HealthCareLimits limits = defaultLimits[sTestName];
                        lowLimit = limits.LowLimit;
                        lowWarn = limits.LowWarning;
                        highLimit = limits.HighLimit;
                        highWarn = limits.HighWarning;
                    }

                    //now add the test limit to our current set of limits and save to database
                    if (saveLimitsToDatabase)
                    {
                        TestLimit t1 = mce.CreateObject<TestLimit>();
                        t1.AlarmHigh = highLimit;
                        t1.AlarmLow = lowLimit;
                        t1.WarnHigh = highWarn;
                        t1.WarnLow = lowWarn;
                        t1.VOG = vog;
                        t1.TestLimits_ID = newLimitsID;
                        t1.TestName = sTestName;
                        t1.Path = limits1[i].Path;
                        mce.TestLimits.AddObject(t1);
                    }

                    //memory test limits
                    mTestLimits.Add(new Entry<String, HealthCareLimits>
                    {
                        Key = limits1[i].TestName.Trim(),
                        Value = new HealthCareLimits
                        {
                            LowLimit = lowLimit,
                            LowWarning = lowWarn,
                            HighLimit = highLimit,
                            HighWarning = highWarn,
                            Name = limits1[i].TestName.Trim()
                        }
                    });
                }
                //save changes for each case we are trying to create limits for
                if (saveLimitsToDatabase)
                {
                    mce.SaveChanges();
                }
            }
            return mTestLimits;
        }

        /// <summary>
        /// Gets the latest test limits (in time) from the database
        /// </summary>
        /// <param name="mce">MeasCon Entities context</param>
        /// <param name="limitsID">Test limit ID</param>
        /// <returns>Test limits</returns>
        public SerializableHashtable<String, HealthCareLimits> GetLatestFromDatabase(MeasConEntities2 mce, out long limitsID)
        {
            mTestLimits = new SerializableHashtable<String, HealthCareLimits>();
            TestLimit1 tls = mce.TestLimits1.OrderBy(tls1 => tls1.Date).ToList().Last();
            limitsID = tls.ID;
            mTestLimits = GetLimitsByID(mce, limitsID);
            return mTestLimits;
        }

        /// <summary>
        /// Gets the test limits by an ID from the database
        /// </summary>
        /// <param name="mce">MeasCon Entities context</param>
        /// <param name="limitsID">Test limit ID</param>
        /// <returns>Test limits</returns>
        public SerializableHashtable<String, HealthCareLimits> GetLimitsByID(MeasConEntities2 mce, long limitsID)
        {
            SerializableHashtable<String, HealthCareLimits> limits = new SerializableHashtable<String, HealthCareLimits>();
            List<TestLimit> limitsList = mce.TestLimits.Cast<TestLimit>().Where(tl => tl.TestLimits_ID == limitsID).ToList();
            foreach (TestLimit limit in limitsList)
            {
                limits.Add(new Entry<String, HealthCareLimits>
                {
                    Key = limit.TestName.Trim(),
                    Value = new HealthCareLimits
                    {
                        LowLimit = Utils.Utils.NullToNaN(limit.AlarmLow),
                        LowWarning = Utils.Utils.NullToNaN(limit.WarnLow),
                        HighLimit = Utils.Utils.NullToNaN(limit.AlarmHigh),
                        HighWarning = Utils.Utils.NullToNaN(limit.WarnHigh),
                        Name = limit.TestName.Trim()
                    }
                });
            }
            return limits;
        }

        /// <summary>
        /// Gets the two limit IDs that we need to interpolate from, from a reference case and VOG
        /// </summary>
        /// <param name="refCase">Reference case</param>
        /// <param name="vog">VOG</param>
        /// <param name="vogsOut">VOGs of the two limit sets</param>
        /// <param name="VOGStdDev">VOG std devs of the two limit sets</param>
        /// <returns>The two limit IDs</returns>
        public long[] GetTestLimitsFromReferenceCaseAndVOG(ReferenceCase refCase, double vog,
            double[] vogsOut, double[] VOGStdDev)
        {
            long[] limitIDs = new long[] { -1, -1 };
            double minimumVog = Double.MaxValue;
            if (Units == "US")
            {
                vog = ConversionFactors.ConvertFeetToMeters(vog);
            }
            VOGStdDev[0] = 0;
            bool low = false;
            foreach (ReferenceSet rs in refCase.ReferenceSets)
            {
                if (rs.TestLimits_ID != null &&
                    rs.VOG <= vog &&
                    Math.Abs(rs.VOG - vog) < Math.Abs(minimumVog - vog))
                {
                    minimumVog = rs.VOG;
                    limitIDs[0] = rs.TestLimits_ID.Value;
                    if (rs.VOGStdDev.HasValue)
                    {
                        VOGStdDev[0] = rs.VOGStdDev.Value;
                    }
                    vogsOut[0] = rs.VOG;
                    low = true;
                }
            }

            //if the limit ID is still -1, means we have no limits <= than our vog, so assign the limits element with the lowest vog
            //in this case the limits list is equal to our only limits element
            if (limitIDs[0] == -1)
            {
                double minVog = refCase.ReferenceSets.Min(rs => rs.VOG);
                limitIDs[0] = refCase.ReferenceSets.First(rs => rs.VOG == minVog).TestLimits_ID.Value;
            }


            VOGStdDev[1] = 0;
            minimumVog = Double.MaxValue;
            foreach (ReferenceSet rs in refCase.ReferenceSets)
            {
                if (rs.TestLimits_ID != null &&
                    rs.VOG >= vog &&
                    Math.Abs(rs.VOG - vog) < Math.Abs(minimumVog - vog))
                {
                    minimumVog = rs.VOG;
                    limitIDs[1] = rs.TestLimits_ID.Value;
                    if (rs.VOGStdDev.HasValue)
                    {
                        VOGStdDev[1] = rs.VOGStdDev.Value;
                    }
                    vogsOut[1] = rs.VOG;
                }
            }

            //we only have one test limit (special case)
            if (refCase.ReferenceSets.Count == 1)
            {
                if (low)
                {
                    vogsOut[1] = vogsOut[0]; //from low
                    VOGStdDev[1] = VOGStdDev[0];
                }
                else
                {
                    vogsOut[0] = vogsOut[1];//from high
                    VOGStdDev[0] = VOGStdDev[1];
                }
            }

            if (Units == "US")
            {
                for (int i = 0; i < 2; i++)
                {
                    vogsOut[i] = ConversionFactors.ConvertMetersToFeet(vogsOut[i]);
                    VOGStdDev[i] = ConversionFactors.ConvertMetersToFeet(VOGStdDev[i]);
                }
            }

            return limitIDs;
        }

        /// <summary>
        /// Initalizes the limits from the given XML file.
        /// The limits XML file is not meant to be used for real time runtime operations. It's only to aid in the conversion
        /// of the file to the database.
        /// </summary>
        /// <param name="path">Path of the limits file</param>
        public void InitLimits(String path)
        {
            string xmlFile = path;

            if (File.Exists(xmlFile))
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(xmlFile, FileMode.Open);
                    XmlSerializer reader =
                        new XmlSerializer(typeof(SerializableHashtable<String, HealthCareLimits>));
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Ignore,
                        XmlResolver = null
                    };
                    using (XmlReader xmlReader = XmlReader.Create(fs, settings))
                    {
                        mTestLimits = (SerializableHashtable<String, HealthCareLimits>)reader.Deserialize(xmlReader);
                    }
                    fs.Close();
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            else
            {
                throw new FileNotFoundException(
                    mLanguage.GetText("FileNotFoundExceptionexceptionloadingtestlimits"), (string)null);
            }
        }

        /// <summary>
        /// Loads the test limits to the database from the current in memory test limits
        /// </summary>
        /// <param name="mce">Measurement control database context</param>
        /// <param name="comment">Comment to give the test limit set</param>
        public void LoadToDataBase(MeasConEntities2 mce, String comment)
        {
            DateTime d = DateTime.Now;
            TestLimit1 tl = mce.TestLimits1.CreateObject<TestLimit1>();
            tl.Engineer = "system";
            tl.Date = d;
            tl.Comment = comment;
            mce.AddToTestLimits1(tl);
            mce.SaveChanges();//save so we have an auto incremented ID

            foreach (Entry<String, HealthCareLimits> kvp in mTestLimits)
            {
                try
                {
                    TestLimit test = mce.TestLimits.CreateObject<TestLimit>();
                    test.TestLimits_ID = tl.ID;
                    test.TestName = kvp.Key;
                    test.AlarmHigh = Utils.Utils.NaNToNull(kvp.Value.HighLimit);
                    test.AlarmLow = Utils.Utils.NaNToNull(kvp.Value.LowLimit);
                    test.WarnHigh = Utils.Utils.NaNToNull(kvp.Value.HighWarning);
                    test.WarnLow = Utils.Utils.NaNToNull(kvp.Value.LowWarning);
                    mce.AddToTestLimits(test);
                }
                catch (Exception e)
                {
                    Utils.Utils.WriteException(e, "");
                }
            }
            mce.SaveChanges();
        }

        /// <summary>
        /// Loads the test limits to the database from a XML limits file
        /// </summary>
        /// <param name="mce">Measurement control database context</param>
        /// <param name="sLimitsFile">Limits file</param>
        public void LoadToDataBaseFromFile(MeasConEntities2 mce, String sLimitsFile)
        {
            InitLimits(sLimitsFile);
            LoadToDataBase(mce, sLimitsFile);
        }

        /// <summary>
        /// Gets the interpolated limit from two Y-coordinates and an X coordinate
        /// </summary>
        /// <param name="x1">X1 coordinate</param>
        /// <param name="x2">X2 coordniate</param>
        /// <param name="y1">Y1 coodinate</param>
        /// <param name="y2">Y# coordinate</param>
        /// <param name="xVal">X coordinate to interpolate Y on</param>
        /// <returns>Interpolated Y/limit</returns>
        private static double GetInterpolatedLimit(double x1, double x2, double? y1, double? y2, double xVal)
        {
            double interpLimit = double.NaN;
            if (y1 != null && y2 != null)
            {
                if ((x1 == x2))
                {
                    interpLimit = ((double)y1 + (double)y2) / 2;
                }
                else
                {
                    interpLimit = Utils.Utils.FindYIntercept(x1, x2, (double)y1, (double)y2, xVal);
                }
            }
            return interpLimit;
        }
    }
}
