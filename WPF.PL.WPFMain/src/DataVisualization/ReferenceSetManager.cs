/*
 * Export turns a reference case into XML, and Import turns such XML back into new database rows
 * for ReferenceMeter. Optional values are written only when present, and Import reads each one
 * back with a nullable cast, so a missing attribute becomes null again. Import checks its input in
 * a fixed order (file exists, root element, meter type, case name) and reports through its out
 * value which check stopped it. Both methods read the first sub-meter's type and the meter's MCE
 * context, so ReferenceMeter must be set before either is called.
 */
namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using HealthCareDataModel;
    using PrireRia.Utils;
    using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors;

    /// <summary>
    /// Exports a reference case of ReferenceMeter to a readable .xml file and imports one into the
    /// meter's database. The file holds the case, the meter type it was made for and each reference
    /// set with its limit factors and test limits. An import makes new rows for all of them; a case
    /// name the meter already uses is asked for anew (AddReferenceCase), and a file of another meter
    /// type is refused.
    /// </summary>
    public class ReferenceSetManager
    {
        public SonicMeter ReferenceMeter { get; set; }

        public bool Export(ReferenceCase rc, string fileName)
        {
            try
            {
                // Attr and the conditionals give null for absent values, and LINQ to XML skips
                // null content, so a missing value leaves out the attribute rather than writing an
                // empty one. CreateDate uses the round-trip "o" format so the DateTime? cast on
                // import can read it back.
                XElement root = new XElement("ReferenceCase",
                    new XAttribute("Name", rc.Name ?? string.Empty),
                    new XAttribute("Meter", rc.Meter ?? string.Empty),
                    new XAttribute("MeterType", ReferenceMeter.SubMeters[0].MeterType.ToString()),
                    new XAttribute("CaseType", rc.CaseType ?? string.Empty),
                    new XAttribute("Engineer", rc.Engineer ?? string.Empty),
                    Attr("MinVOG", rc.MinVOG),
                    rc.CreateDate.HasValue ? new XAttribute("CreateDate", rc.CreateDate.Value.ToString("o", CultureInfo.InvariantCulture)) : null,
                    new XElement("Notes", rc.Notes ?? string.Empty));

                foreach (ReferenceSet rs in rc.ReferenceSets)
                {
                    XElement set = new XElement("ReferenceSet",
                        Attr("VOG", rs.VOG),
                        Attr("VOGStdDev", rs.VOGStdDev));
                    foreach (ReferenceSetLimitFactor lf in rs.ReferenceSetLimitFactors)
                    {
                        set.Add(new XElement("LimitFactor",
                            new XAttribute("TestName", lf.TestName),
                            Attr("AlarmHigh", lf.AlarmHigh), Attr("WarnHigh", lf.WarnHigh),
                            Attr("WarnLow", lf.WarnLow), Attr("AlarmLow", lf.AlarmLow),
                            Attr("DefaultValue", lf.DefaultValue),
                            lf.IsCalculated.HasValue ? new XAttribute("IsCalculated", lf.IsCalculated.Value) : null));
                    }
                    // The limits are not kept on the set itself. They are found in the context by
                    // the set's TestLimits_ID, so every limit row with that ID is written.
                    foreach (TestLimit tl in ReferenceMeter.MCE.TestLimits.Where(t => t.TestLimits_ID == rs.TestLimits_ID))
                    {
                        set.Add(new XElement("TestLimit",
                            new XAttribute("TestName", tl.TestName),
                            Attr("AlarmHigh", tl.AlarmHigh), Attr("WarnHigh", tl.WarnHigh),
                            Attr("WarnLow", tl.WarnLow), Attr("AlarmLow", tl.AlarmLow)));
                    }
                    root.Add(set);
                }
                new XDocument(root).Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                // Any failure while building or saving the document is logged and reported only as
                // false.
                return false;
            }
        }

        public ReferenceCase Import(string fileName, out RefCaseImportResponse result)
        {
            // NONE doubles as the success value: a non-null case is only returned with result left
            // at NONE.
            result = RefCaseImportResponse.NONE;
            if (!File.Exists(fileName))
            {
                result = RefCaseImportResponse.FILE_NOT_FOUND;
                return null;
            }

            XElement root;
            try
            {
                root = XDocument.Load(fileName).Root;
                // A file that is well-formed XML but has another root element counts as a parse
                // failure, just like unreadable XML.
                if (root == null || root.Name != "ReferenceCase")
                {
                    result = RefCaseImportResponse.PARSE_FAILURE;
                    return null;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                result = RefCaseImportResponse.PARSE_FAILURE;
                return null;
            }

            // The cast gives null when the attribute is missing, and null never equals the meter's
            // type string, so such a file is reported as a mismatch.
            if ((string)root.Attribute("MeterType") != ReferenceMeter.SubMeters[0].MeterType.ToString())
            {
                result = RefCaseImportResponse.METER_TYPE_MISMATCH;
                return null;
            }

            MeasConEntities2 mce = ReferenceMeter.MCE;
            string caseName = (string)root.Attribute("Name");
            // Names only clash within this meter, so the same name under another meter is
            // accepted. On a clash the dialog asks for a new name, and any result other than true
            // cancels the import.
            if (mce.ReferenceCases.Any(r => r.Meter == ReferenceMeter.Name && r.Name == caseName))
            {
                AddReferenceCase arc = new AddReferenceCase(ReferenceMeter.Name, mce);
                if (arc.ShowDialog() != true)
                {
                    result = RefCaseImportResponse.CANCELLED;
                    return null;
                }
                caseName = arc.CaseName;
            }

            try
            {
                ReferenceCase rc = mce.CreateObject<ReferenceCase>();
                rc.Name = caseName;
                rc.Meter = ReferenceMeter.Name;
                rc.CaseType = (string)root.Attribute("CaseType");
                rc.Engineer = (string)root.Attribute("Engineer");
                rc.Notes = (string)root.Element("Notes");
                rc.MinVOG = (double?)root.Attribute("MinVOG");
                // A file without CreateDate gets the time of the import.
                rc.CreateDate = (DateTime?)root.Attribute("CreateDate") ?? DateTime.Now;
                rc.SubMeterActive = 0;
                mce.ReferenceCases.AddObject(rc);

                foreach (XElement set in root.Elements("ReferenceSet"))
                {
                    ReferenceSet rs = mce.CreateObject<ReferenceSet>();
                    // VOG is required: the non-nullable cast throws when it is missing, and the
                    // catch below turns that into PARSE_FAILURE.
                    rs.VOG = (double)set.Attribute("VOG");
                    rs.VOGStdDev = (double?)set.Attribute("VOGStdDev");

                    // Each imported set gets its own new limit-set row, so its test limits never
                    // reuse the ID they had in the exporting database.
                    TestLimit1 parent = mce.CreateObject<TestLimit1>();
                    parent.Date = DateTime.Now;
                    parent.Engineer = "Calibration";
                    parent.Comment = "Imported from " + Path.GetFileName(fileName);
                    mce.AddToTestLimits1(parent);
                    // This save must run before the ID is read, or parent.ID would not yet hold
                    // the database value. It also stores everything already added, including the
                    // case, so a failure in a later set leaves those rows saved.
                    mce.SaveChanges(); // the database gives the limit set its ID
                    rs.TestLimits_ID = parent.ID;

                    foreach (XElement f in set.Elements("LimitFactor"))
                    {
                        ReferenceSetLimitFactor lf = mce.CreateObject<ReferenceSetLimitFactor>();
                        lf.TestName = (string)f.Attribute("TestName");
                        lf.AlarmHigh = (double?)f.Attribute("AlarmHigh");
                        lf.WarnHigh = (double?)f.Attribute("WarnHigh");
                        lf.WarnLow = (double?)f.Attribute("WarnLow");
                        lf.AlarmLow = (double?)f.Attribute("AlarmLow");
                        lf.DefaultValue = (double?)f.Attribute("DefaultValue");
                        lf.IsCalculated = (bool?)f.Attribute("IsCalculated");
                        rs.ReferenceSetLimitFactors.Add(lf);
                    }
                    foreach (XElement l in set.Elements("TestLimit"))
                    {
                        TestLimit tl = mce.CreateObject<TestLimit>();
                        tl.TestName = (string)l.Attribute("TestName");
                        tl.AlarmHigh = (double?)l.Attribute("AlarmHigh");
                        tl.WarnHigh = (double?)l.Attribute("WarnHigh");
                        tl.WarnLow = (double?)l.Attribute("WarnLow");
                        tl.AlarmLow = (double?)l.Attribute("AlarmLow");
                        // Both the key and the navigation property point at the new parent.
                        tl.TestLimits_ID = parent.ID;
                        tl.TestLimit1 = parent;
                        mce.TestLimits.AddObject(tl);
                    }
                    rc.ReferenceSets.Add(rs);
                }
                // Stores the factors, limits and sets added since the last save inside the loop.
                mce.SaveChanges();
                return rc;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                result = RefCaseImportResponse.PARSE_FAILURE;
                return null;
            }
        }

        /// <summary>
        /// Returns null for an absent value, so callers can pass the result straight into an
        /// XElement constructor.
        /// </summary>
        private static XAttribute Attr(string name, double? value)
        {
            return value.HasValue ? new XAttribute(name, value.Value) : null;
        }
    }
}
