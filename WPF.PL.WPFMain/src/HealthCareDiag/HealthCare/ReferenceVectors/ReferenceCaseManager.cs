/*
 * Manages reference cases for meters and their reference sets: it builds them from the "(default)"
 * template case, copies, deletes, activates per sub-meter instance, recomputes test limits, and
 * exports or imports them with BinaryFormatter. A case owns reference sets, and each set owns
 * limit factors and points through TestLimits_ID to a TestLimit1 header whose ID groups its
 * TestLimit rows. All methods work on the one MeasConEntities2 context given to the constructor;
 * some call SaveChanges themselves, while others such as DeleteReferenceSet leave pending changes
 * for the caller to save. Export writes objects in a fixed order that the import methods read back
 * in the same order.
 */
namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors
{
    using Midafen.Languages;
    using PrireRia;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows;
    using System.Windows.Controls;
    using HealthCareDataModel;
    using PrireRia.Utils;

    public class ReferenceCaseManager
    {
        /// <summary>
        /// Supplies the localized comment templates used when test limit headers are created; set
        /// from the "LangNew" application resource, so it is null if that resource is missing or is
        /// not a LanguageManagerEx.
        /// </summary>
        LanguageManager mLanguage;
        /// <summary>
        /// Shared context that every query, insert and delete in this class goes through; the
        /// caller owns it and decides when any changes left pending are saved.
        /// </summary>
        private readonly MeasConEntities2 mMce;

        public ReferenceCaseManager(MeasConEntities2 mce)
        {
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            mMce = mce;
        }

        public void BuildDefaultLimitVectors(ReferenceSet refSet)
        {
            // Single throws unless exactly one "(default)" case has this case type, and only that
            // case's first reference set is used as the template; its factors are copied onto
            // refSet.
            var lstRSLFs = mMce.ReferenceCases.Single(rc => rc.Meter == "(default)" && rc.CaseType == refSet.ReferenceCase.CaseType).ReferenceSets.First().ReferenceSetLimitFactors.ToList();
            this.CopyReferenceSetLimitFactors(lstRSLFs, refSet);
        }

        public void BuildDefaultTestLimits(ReferenceSet refSet)
        {
            // Uses the same template lookup as BuildDefaultLimitVectors; when the template set has
            // no limit header, refSet gets no test limits.
            var refSetDefault = mMce.ReferenceCases.Single(rc => rc.Meter == "(default)" && rc.CaseType == refSet.ReferenceCase.CaseType).ReferenceSets.First();
            if (refSetDefault.TestLimits_ID != null)
            {
                var defaultTestLimitID = (long)refSetDefault.TestLimits_ID;
                var lstTLs = mMce.TestLimits.Where(tl => tl.TestLimits_ID == defaultTestLimitID).ToList();
                // Copies the template's TestLimit rows under a new header and points refSet at the
                // template's test run; CopyTestLimits saves the header even though save is false
                // here.
                this.CopyTestLimits(lstTLs, refSetDefault.TestRun_ID, refSet, false);
            }
        }

        /// <summary>
        /// Creates a reference set for rc and fills it with the default factors and test limits of
        /// rc's case type.
        /// </summary>
        public ReferenceSet BuildReferenceSet(ReferenceCase rc, double vog, double? stdDev, DateTime date, bool save = false)
        {
            var xdrs = mMce.CreateObject<ReferenceSet>();
            xdrs.VOG = vog;
            xdrs.VOGStdDev = stdDev;
            xdrs.ReferenceCase_ID = rc.ID;
            xdrs.TestRun_RunDate = date;
            rc.ReferenceSets.Add(xdrs);

            // With save true the set is stored before the defaults are built, so its ID is set
            // when CopyReferenceSetLimitFactor records it in each factor.
            if (save)
                mMce.SaveChanges();

            this.BuildDefaultLimitVectors(xdrs);
            this.BuildDefaultTestLimits(xdrs);

            if (save)
                mMce.SaveChanges();

            return xdrs;
        }

        /// <summary>
        /// Clones a case and all of its sets under metername; the copy is inactive unless
        /// copyactive is true, and its SubMeterActive mask is copied either way.
        /// </summary>
        public ReferenceCase CopyReferenceCase(ReferenceCase rhs, string metername, bool addcopytext, bool copyactive = false, bool createmeter = false)
        {
            var xdrc = mMce.CreateObject<ReferenceCase>();
            if (copyactive)
                xdrc.Active = rhs.Active;
            else
                xdrc.Active = false;
            xdrc.CaseType = rhs.CaseType;
            xdrc.CreateDate = DateTime.Now;
            xdrc.Engineer = rhs.Engineer;
            xdrc.Meter = metername;
            xdrc.MinVOG = rhs.MinVOG;
            xdrc.SubMeterActive = rhs.SubMeterActive;
            var newcopytext = string.Empty;
            if (addcopytext)
                newcopytext = " - Copy";
            xdrc.Name = rhs.Name + newcopytext;
            xdrc.Notes = rhs.Notes;
            mMce.ReferenceCases.AddObject(xdrc);

            foreach (var rs in rhs.ReferenceSets)
            {
                // createmeter is passed on as CopyReferenceSet's save flag, so it decides whether
                // each copied set is saved as it is built.
                this.CopyReferenceSet(rs, xdrc, createmeter);
            }

            return xdrc;
        }

        /// <summary>
        /// Copies VOG and its deviation, the limit factors and the test limits of rhs into a new
        /// set under rc; the copy keeps rhs's test run ID.
        /// </summary>
        public ReferenceSet CopyReferenceSet(ReferenceSet rhs, ReferenceCase rc, bool save = false)
        {
            var xdrs = mMce.CreateObject<ReferenceSet>();
            xdrs.ReferenceCase_ID = rc.ID;
            rc.ReferenceSets.Add(xdrs);
            xdrs.VOG = rhs.VOG;
            xdrs.VOGStdDev = rhs.VOGStdDev;
            if (save)
                mMce.SaveChanges();
            this.CopyReferenceSetLimitFactors(rhs.ReferenceSetLimitFactors.ToList(), xdrs);
            // Loads the TestLimit rows under rhs's header; CopyTestLimits puts copies of them
            // under a new header, so the copy and rhs do not share limit rows.
            var lstLimits = mMce.TestLimits.Where(tl => tl.TestLimits_ID == rhs.TestLimits_ID).ToList();
            this.CopyTestLimits(lstLimits, rhs.TestRun_ID, xdrs, save);
            if (save)
                mMce.SaveChanges();
            return xdrs;
        }

        /// <summary>
        /// Creates a new TestLimit1 header, points refSet at it and at rhsTestRunID, then copies
        /// the alarm and warning bounds and test name of each row in rhs under that header.
        /// </summary>
        public void CopyTestLimits(List<TestLimit> rhs, long? rhsTestRunID, ReferenceSet refSet, bool save)
        {
            var xdtl = mMce.CreateObject<TestLimit1>();
            xdtl.Date = DateTime.Now;
            xdtl.Engineer = "Calibration";
            xdtl.Comment = string.Format(mLanguage.GetText("CreatedfornewCalibrationPointforReferenceCase"), refSet.ID);
            mMce.TestLimits1.AddObject(xdtl);
            // Saved at once so xdtl.ID holds the key used by refSet and by every copied row;
            // because of this the header is stored even when save is false.
            mMce.SaveChanges();
            refSet.TestLimits_ID = xdtl.ID;
            refSet.TestRun_ID = rhsTestRunID;

            foreach (var lim in rhs)
            {
                var xdlim = mMce.CreateObject<TestLimit>();
                xdlim.AlarmHigh = lim.AlarmHigh;
                xdlim.AlarmLow = lim.AlarmLow;
                xdlim.WarnHigh = lim.WarnHigh;
                xdlim.WarnLow = lim.WarnLow;
                xdlim.TestName = lim.TestName;
                xdlim.TestLimits_ID = xdtl.ID;
                mMce.TestLimits.AddObject(xdlim);
            }

            if (save)
                mMce.SaveChanges();
        }

        /// <summary>
        /// Opens the AddReferenceCase dialog and, only if it returns true, creates and saves a case
        /// from its inputs; returns null when the dialog is cancelled.
        /// </summary>
        public ReferenceCase CreateReferenceCase(string meterName, double minVOG)
        {
            ReferenceCase rc = null;
            var rcUC = new AddReferenceCase(meterName, mMce);
            if (rcUC.ShowDialog() == true)
            {
                rc = mMce.CreateObject<ReferenceCase>();
                rc.Name = rcUC.CaseName;
                rc.Meter = rcUC.MeterName;
                rc.Notes = rcUC.Notes;
                rc.MinVOG = minVOG;
                rc.CaseType = rcUC.CalType;
                rc.Engineer = "System";
                rc.CreateDate = DateTime.Now;
                // A mask of 0 means the new case is active for no sub-meter instance.
                rc.SubMeterActive = 0;
                mMce.ReferenceCases.AddObject(rc);
                mMce.SaveChanges();
            }
            return rc;
        }

        public void DeleteReferenceCase(ReferenceCase rc)
        {
            try
            {
                // Each loop walks a ToList copy, because deleting an entity also removes it from
                // the related collections being walked.
                foreach (var rs in rc.ReferenceSets.ToList())
                {
                    foreach (var rslf in rs.ReferenceSetLimitFactors.ToList())
                        this.mMce.ReferenceSetLimitFactors.DeleteObject(rslf);
                    //delete testlimits both new and old in order to keep the db table clean
                    foreach (var tl in mMce.TestLimits.Where(tempTL => tempTL.TestLimits_ID == rs.TestLimits_ID).ToList())
                        this.mMce.TestLimits.DeleteObject(tl);
                    // Removes the TestLimit1 header that groups this set's limit rows.
                    foreach (var tl in mMce.TestLimits1.Where(tempTL => tempTL.ID == rs.TestLimits_ID).ToList())
                        this.mMce.TestLimits1.DeleteObject(tl);
                    mMce.ReferenceSets.DeleteObject(rs);
                }
                this.mMce.ReferenceCases.DeleteObject(rc);
                // All deletions for the case are stored in one SaveChanges; any failure is logged
                // and rethrown.
                mMce.SaveChanges();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                throw;
            }
        }

        public bool ContainsRefCase()
        {
            bool containsAny = false;
            var rcs = mMce.ReferenceCases.Where(s => s.Name == "" && s.Name == "" && s.Name == "").ToList();
            if (rcs.Count > 0)
            {
                containsAny = true;
            }
            return containsAny;
        }

        public void DeleteReferenceSet(ReferenceSet rs)
        {
            // The test run is deleted only when this set is the last one that refers to it, since
            // other sets may share the run.
            if (this.mMce.ReferenceSets.Count(rs1 => rs1.TestRun_ID == rs.TestRun_ID) == 1)
                this.mMce.DeleteObject(this.mMce.TestRuns.Single(tr => tr.ID == rs.TestRun_ID));
            // The same rule holds for the limit header: it is deleted only when no other set
            // points to it.
            if (this.mMce.ReferenceSets.Count(rs1 => rs1.TestLimits_ID == rs.TestLimits_ID) == 1)
            {
                TestLimit1 testLimit1 = mMce.TestLimits1.SingleOrDefault(tl => tl.ID == rs.TestLimits_ID);
                if (testLimit1 != null)
                    this.mMce.DeleteObject(testLimit1);
            }
            // Nothing is saved here; the deletions stay pending until the caller calls
            // SaveChanges.
            mMce.DeleteObject(rs);
        }

        /// <summary>
        /// File layout: the number of sets, then for each set the objects written by
        /// ExportReferenceSet, then the case itself. Returns false and logs the error if anything
        /// fails.
        /// </summary>
        public bool ExportReferenceCase(ReferenceCase rc, string fileName)
        {
            bool exported = true;
            FileStream fs = null;
            try
            {
                var xs = new BinaryFormatter();
                fs = new FileStream(fileName, FileMode.Create);
                xs.Serialize(fs, rc.ReferenceSets.Count());
                foreach (var rs in rc.ReferenceSets)
                    this.ExportReferenceSet(rs, fs, xs);
                xs.Serialize(fs, rc);
                fs.Close();
            }
            catch (Exception e)
            {
                Utils.WriteException(e);
                exported = false;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return exported;
        }

        /// <summary>
        /// Returns the first case for metername whose bit (instance - 1) is set in SubMeterActive;
        /// for example a mask of 6 marks instances 2 and 3. When none matches, a new unsaved
        /// ReferenceCase is returned instead of null.
        /// </summary>
        public ReferenceCase GetActiveReferenceCase(string metername, int instance)
        {
            ReferenceCase refcase = new ReferenceCase();
            foreach (ReferenceCase rc in this.mMce.ReferenceCases)
            {
                if ((rc.SubMeterActive >> (instance - 1) & 1) != 0 && rc.Meter == metername)
                {
                    refcase = rc;
                    break;
                }
            }
            return refcase;
        }

        /// <summary>
        /// Reads objects one after another until it finds a ReferenceCase and returns its name;
        /// since the case is written last, every set is read through first.
        /// </summary>
        public string GetReferenceCaseImportName(string importmetername, string fileName)
        {
            string name = string.Empty;
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open);
                var xs = new BinaryFormatter { Binder = new ReferenceCaseBinder() };
                bool retrieved = false;
                // If the stream ends before a case is found, Deserialize throws, the error is
                // logged and an empty string is returned.
                while (!retrieved)
                {
                    var ob = xs.Deserialize(fs);
                    var rc1 = ob as ReferenceCase;
                    if (rc1 != null)
                    {
                        name = rc1.Name;
                        retrieved = true;
                    }
                }
                fs.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return name;
        }

        /// <summary>
        /// Imports a case file under importmetername, optionally renamed to refcasename. Returns
        /// null after logging any failure, although rows saved before the failure stay in the
        /// database.
        /// </summary>
        public ReferenceCase ImportReferenceCase(string importmetername, string fileName, string refcasename = "")
        {
            FileStream fs = null;
            ReferenceCase rc = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open);
                var xs = new BinaryFormatter { Binder = new ReferenceCaseBinder() };
                // Reads the same set count that ExportReferenceCase writes first.
                int count = (int)xs.Deserialize(fs);
                var lstRefSets = new List<ReferenceSet>();
                var lstLimitFactors = new List<List<ReferenceSetLimitFactor>>();
                for (int i = 0; i < count; i++)
                {
                    var lstLimFactors = new List<ReferenceSetLimitFactor>();
                    var rs = this.ImportReferenceSetTest(fs, xs, lstLimFactors);
                    // Sets without an AGCLevel_DirectComparison_Test factor get one copied from
                    // their AGCLevel_AxialComparison_Test factor; First throws if that factor is
                    // also missing, and the import then fails.
                    if (!rs.ReferenceSetLimitFactors.Any(rslf => rslf.TestName == "AGCLevel_DirectComparison_Test"))
                    {
                        var temprslf = rs.ReferenceSetLimitFactors.First(rslf => rslf.TestName == "AGCLevel_AxialComparison_Test");
                        var xdrslf = mMce.ReferenceSetLimitFactors.CreateObject();
                        xdrslf.AlarmHigh = temprslf.AlarmHigh;
                        xdrslf.DefaultValue = temprslf.DefaultValue;
                        xdrslf.AlarmLow = temprslf.AlarmLow;
                        xdrslf.WarnHigh = temprslf.WarnHigh;
                        xdrslf.WarnLow = temprslf.WarnLow;
                        xdrslf.IsCalculated = temprslf.IsCalculated;
                        xdrslf.ReferenceSet = temprslf.ReferenceSet;
                        xdrslf.ReferenceSet_ID = temprslf.ReferenceSet_ID;
                        xdrslf.TestName = "AGCLevel_DirectComparison_Test";

                        // The matching TestLimit row is added from the axial row only when the
                        // set's header does not already have a direct-comparison row.
                        if (!mMce.TestLimits.Any(tl => tl.TestName == "AGCLevel_DirectComparison_Test" && tl.TestLimits_ID == rs.TestLimits_ID))
                        {
                            TestLimit temptl = mMce.TestLimits.First(tl => tl.TestName == "AGCLevel_AxialComparison_Test" && tl.TestLimits_ID == rs.TestLimits_ID);
                            TestLimit xdtl = mMce.TestLimits.CreateObject();
                            xdtl.AlarmHigh = temptl.AlarmHigh;
                            xdtl.AlarmLow = temptl.AlarmLow;
                            xdtl.Path = temptl.Path;
                            xdtl.TestLimits_ID = temptl.TestLimits_ID;
                            xdtl.TestName = "AGCLevel_DirectComparison_Test";
                            xdtl.VOG = temptl.VOG;
                            xdtl.WarnHigh = temptl.WarnHigh;
                            xdtl.WarnLow = temptl.WarnLow;
                            mMce.TestLimits.AddObject(xdtl);
                        }
                        rs.ReferenceSetLimitFactors.Add(xdrslf);
                        lstLimFactors.Add(xdrslf);
                    }
                    lstRefSets.Add(rs);
                    lstLimitFactors.Add(lstLimFactors);
                }
                rc = (ReferenceCase)xs.Deserialize(fs);

                rc = rc.Clone(this.mMce);
                // An imported case is active for no instance until MakeReferenceCaseActive is
                // called.
                rc.SubMeterActive = 0;

                if (refcasename != string.Empty)
                    rc.Name = refcasename;

                rc.Meter = importmetername;

                mMce.ReferenceCases.AddObject(rc);
                // Saved first so rc.ID is available to link the imported sets in the loop below.
                mMce.SaveChanges();

                for (int i = 0; i < lstRefSets.Count; i++)
                {
                    lstRefSets[i].ReferenceCase_ID = rc.ID;
                    int i1 = i;
                    // Each factor list is linked by index to the set it was read with, so
                    // lstRefSets and lstLimitFactors must stay in step.
                    lstLimitFactors[i].ForEach(lf => lf.ReferenceSet_ID = lstRefSets[i1].ID);
                }
                lstRefSets.ForEach(rs => rs.ReferenceCase_ID = rc.ID);
                mMce.SaveChanges();
                fs.Close();
            }
            catch (Exception e)
            {
                Utils.WriteException(e);
                rc = null;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return rc;
        }

        /// <summary>
        /// Makes rc the active case of its meter for one instance, using bits 1, 2 and 4 for
        /// instances 1, 2 and 3; any other instance uses bit 1.
        /// </summary>
        public void MakeReferenceCaseActive(ReferenceCase rc, int instance)
        {
            if (rc != null)
            {
                int instancebitvalue = 1;
                switch (instance)
                {
                    case 1:
                        instancebitvalue = 1;
                        break;
                    case 2:
                        instancebitvalue = 2;
                        break;
                    case 3:
                        instancebitvalue = 4;
                        break;
                    default:
                        instancebitvalue = 1;
                        break;
                }
                // Every case on the same meter that already has this instance's bit loses it
                // first. If rc itself is among them, it is cleared and then set again: with mask 1
                // and instance 1, 1 becomes 0 and then 1, so the bit never carries into the next
                // one.
                var rccheck = mMce.ReferenceCases.Cast<ReferenceCase>().Where(refcase => refcase.Meter == rc.Meter);
                if (rccheck.Count() > 0)
                {
                    foreach (var xdrc in rccheck)
                    {
                        if ((xdrc.SubMeterActive >> (instance - 1) & 1) != 0)
                        {
                            xdrc.SubMeterActive -= instancebitvalue;

                        }
                    }
                }
                rc.SubMeterActive += instancebitvalue;
                mMce.SaveChanges();
            }
        }

        /// <summary>
        /// Rebuilds the TestLimit rows of refSet from its limit factors and saves them; when
        /// allresults is true, a non-default set with results takes each test's value from its test
        /// run.
        /// </summary>
        public void UpdateTestLimits(ReferenceSet refSet, bool allresults = true)
        {
            TestRun testRun;
            List<TestResult> lstTRs = null;
            if (!refSet.IsDefault)
            {
                if (refSet.TestRun_ID != null)
                {
                    testRun = mMce.TestRuns.Where(tr1 => tr1.ID == refSet.TestRun_ID).FirstOrDefault();
                    if (testRun != null)
                        lstTRs = mMce.TestResults.Where(tr2 => tr2.TestRun_ID == testRun.ID).ToList();
                }
            }

            var lstTestLimits = mMce.TestLimits.Where(tl => tl.TestLimits_ID == refSet.TestLimits_ID).ToList();
            // When the set has no limit rows, a new header is made and saved so that its ID can
            // key the rows created below.
            if (lstTestLimits.Count() == 0)
            {
                var xdLim = mMce.CreateObject<TestLimit1>();
                xdLim.Date = DateTime.Now;
                xdLim.Comment = mLanguage.GetText("Createdfromreferenceset") + refSet.ID.ToString();
                xdLim.Engineer = "Engineer";
                mMce.TestLimits1.AddObject(xdLim);
                this.mMce.SaveChanges();
                refSet.TestLimits_ID = xdLim.ID;
            }
            foreach (var rslf in refSet.ReferenceSetLimitFactors)
            {
                TestLimit rsTestLimit;
                // Single throws if the header has two rows with the same test name.
                if (lstTestLimits.Count(tl1 => tl1.TestName == rslf.TestName) > 0)
                {
                    rsTestLimit = lstTestLimits.Single(tl1 => tl1.TestName == rslf.TestName);
                    rsTestLimit.VOG = refSet.VOG;
                }
                else
                {
                    rsTestLimit = this.mMce.TestLimits.CreateObject<TestLimit>();
                    rsTestLimit.TestLimits_ID = (long)refSet.TestLimits_ID;
                    rsTestLimit.TestName = rslf.TestName;
                    rsTestLimit.VOG = refSet.VOG;
                    this.mMce.TestLimits.AddObject(rsTestLimit);
                }
                double value;
                if (lstTRs != null)
                {
                    // Only results with a value and a matching TestLimitName are averaged; the
                    // average also replaces the factor's DefaultValue. For example, results 10 and
                    // 14 give 12.
                    var xdtRs = lstTRs.Where(tr1 => tr1.TestLimitName == rslf.TestName && tr1.Result != null);
                    if (!refSet.IsDefault && lstTRs != null && xdtRs.Count() > 0 && allresults)
                    {
                        value = xdtRs.ToList().Average(tr2 => (double)tr2.Result);
                        rslf.DefaultValue = value;
                    }
                    else
                        value = (double)rslf.DefaultValue;
                }
                else
                    value = (double)rslf.DefaultValue;

                // For Performance_Test and Turbulence_Test factors, bounds strictly between -1 and
                // 1 are treated as fractions and scaled to percent, so 0.05 becomes 5 and 0 stays
                // 0. The scaled value is written back to the factor, so a bound of 5 is left as it
                // is on the next call.
                if ((rslf.TestName.Contains("Performance_Test") || rslf.TestName.Contains("Turbulence_Test")) && rslf.AlarmHigh > -1 && rslf.AlarmHigh < 1)
                    rslf.AlarmHigh *= 100;
                if ((rslf.TestName.Contains("Performance_Test") || rslf.TestName.Contains("Turbulence_Test")) && rslf.AlarmLow > -1 && rslf.AlarmLow < 1)
                    rslf.AlarmLow *= 100;
                if ((rslf.TestName.Contains("Performance_Test") || rslf.TestName.Contains("Turbulence_Test")) && rslf.WarnHigh > -1 && rslf.WarnHigh < 1)
                    rslf.WarnHigh *= 100;
                if ((rslf.TestName.Contains("Performance_Test") || rslf.TestName.Contains("Turbulence_Test")) && rslf.WarnLow > -1 && rslf.WarnLow < 1)
                    rslf.WarnLow *= 100;

                if (rslf.IsCalculated != null)
                {
                    // For calculated factors the bounds are offsets from the value: with a value
                    // of 20, AlarmHigh 5 and AlarmLow -5 give limits of 25 and 15. Otherwise the
                    // factor bounds are used as they are.
                    if ((bool)rslf.IsCalculated)
                    {
                        rsTestLimit.AlarmHigh = value + rslf.AlarmHigh;
                        rsTestLimit.AlarmLow = value + rslf.AlarmLow;
                        rsTestLimit.WarnHigh = value + rslf.WarnHigh;
                        rsTestLimit.WarnLow = value + rslf.WarnLow;
                    }
                    else
                    {
                        rsTestLimit.AlarmHigh = rslf.AlarmHigh;
                        rsTestLimit.AlarmLow = rslf.AlarmLow;
                        rsTestLimit.WarnHigh = rslf.WarnHigh;
                        rsTestLimit.WarnLow = rslf.WarnLow;
                    }
                }
                else
                {
                    rsTestLimit.AlarmHigh = rslf.AlarmHigh;
                    rsTestLimit.AlarmLow = rslf.AlarmLow;
                    rsTestLimit.WarnHigh = rslf.WarnHigh;
                    rsTestLimit.WarnLow = rslf.WarnLow;
                }
            }
            this.mMce.SaveChanges();
        }

        /// <summary>
        /// The copy is not added to the context here; CopyReferenceSetLimitFactors attaches it by
        /// adding it to the target set's collection.
        /// </summary>
        private ReferenceSetLimitFactor CopyReferenceSetLimitFactor(ReferenceSetLimitFactor rhs, long lhsRefSetID)
        {
            ReferenceSetLimitFactor lhs = mMce.CreateObject<ReferenceSetLimitFactor>();
            lhs.AlarmHigh = rhs.AlarmHigh;
            lhs.AlarmLow = rhs.AlarmLow;
            lhs.WarnHigh = rhs.WarnHigh;
            lhs.WarnLow = rhs.WarnLow;
            lhs.DefaultValue = rhs.DefaultValue;
            lhs.TestName = rhs.TestName;
            lhs.IsCalculated = rhs.IsCalculated;
            lhs.ReferenceSet_ID = lhsRefSetID;
            return lhs;
        }

        private void CopyReferenceSetLimitFactors(IEnumerable<ReferenceSetLimitFactor> rhs, ReferenceSet rs)
        {
            foreach (var rslf in rhs)
            {
                var xdrslf = this.CopyReferenceSetLimitFactor(rslf, rs.ID);
                rs.ReferenceSetLimitFactors.Add(xdrslf);
            }
        }

        /// <summary>
        /// Writes one set in this order: its test run when one exists, the limit header, the list
        /// of TestLimit rows, the list of limit factors, and then the set. Single throws if the
        /// set's header row is missing.
        /// </summary>
        private void ExportReferenceSet(ReferenceSet rs, FileStream fs, BinaryFormatter xs)
        {
            if (rs.TestRun_ID != null)
            {
                if (this.mMce.TestRuns.SingleOrDefault(tr => tr.ID == rs.TestRun_ID) != null)
                    xs.Serialize(fs, mMce.TestRuns.Single(tr => tr.ID == rs.TestRun_ID));
            }
            xs.Serialize(fs, mMce.TestLimits1.Single(tl1 => tl1.ID == rs.TestLimits_ID));
            var lstTLs = mMce.TestLimits.Where(tl => tl.TestLimits_ID == rs.TestLimits_ID).ToList();
            xs.Serialize(fs, lstTLs);
            var lstRSLFs = mMce.ReferenceSetLimitFactors.Where(rslf => rslf.ReferenceSet_ID == rs.ID).ToList();
            xs.Serialize(fs, lstRSLFs);
            xs.Serialize(fs, rs);
        }

        /// <summary>
        /// Reads objects until it has taken the four parts of a set, skipping any other object such
        /// as an exported TestRun. The header must arrive before the limit rows, because they are
        /// placed under tl1.ID.
        /// </summary>
        private ReferenceSet ImportReferenceSetTest(FileStream fs, BinaryFormatter xs, List<ReferenceSetLimitFactor> lstLimitFactors)
        {
            ReferenceSet rs = new ReferenceSet();
            try
            {
                int count = 0;
                TestLimit1 tl1 = new TestLimit1();
                while (count < 4)
                {
                    object ob1 = xs.Deserialize(fs);

                    if (typeof(TestLimit1) == ob1.GetType())
                    {
                        tl1 = ((TestLimit1)ob1).Clone(mMce);
                        mMce.TestLimits1.AddObject(tl1);
                        // Saved at once so tl1.ID holds the key the imported TestLimit rows and
                        // the set point to.
                        mMce.SaveChanges();
                        count++;
                        continue;
                    }
                    if (typeof(List<TestLimit>) == ob1.GetType())
                    {
                        foreach (var tl in (List<TestLimit>)ob1)
                        {
                            var newtl = tl.Clone(mMce);
                            newtl.TestLimits_ID = tl1.ID;
                            mMce.TestLimits.AddObject(newtl);
                        }
                        count++;
                        continue;
                    }
                    if (typeof(List<ReferenceSetLimitFactor>) == ob1.GetType())
                    {
                        foreach (var rslf in (List<ReferenceSetLimitFactor>)ob1)
                        {
                            var newrslf = rslf.Clone(mMce);
                            mMce.ReferenceSetLimitFactors.AddObject(newrslf);
                            // The new factors are also returned through lstLimitFactors, so
                            // ImportReferenceCase can link them to the set once the set has its
                            // ID.
                            lstLimitFactors.Add(newrslf);
                        }
                        count++;
                        continue;
                    }
                    if (typeof(ReferenceSet) == ob1.GetType())
                    {
                        rs = ((ReferenceSet)ob1).Clone(mMce);
                        rs.TestLimits_ID = tl1.ID;
                        mMce.ReferenceSets.AddObject(rs);
                        count++;
                        continue;
                    }
                }
                mMce.SaveChanges();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                throw;
            }
            return rs;
        }

        /// <summary>
        /// Reads one set in the export order; when the first object is a TestRun it is discarded
        /// and the header is read next, otherwise the first object is used as the header. A failed
        /// first read is logged, and the method then reads the next object as the header.
        /// </summary>
        private ReferenceSet ImportReferenceSet(FileStream fs, BinaryFormatter xs, List<ReferenceSetLimitFactor> lstLimitFactors)
        {
            TestLimit1 tl1 = new TestLimit1();
            bool runNotCreated = false;
            try
            {
                object ob1 = xs.Deserialize(fs);
                if (!(ob1.GetType() == typeof(TestRun)))
                {
                    if (ob1.GetType() == typeof(TestLimit1))
                    {
                        tl1 = ((TestLimit1)ob1).Clone(mMce);
                        runNotCreated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }

            if (!runNotCreated)
                tl1 = ((TestLimit1)xs.Deserialize(fs)).Clone(mMce);

            mMce.TestLimits1.AddObject(tl1);

            mMce.SaveChanges();

            var lstTL = (List<TestLimit>)xs.Deserialize(fs);
            foreach (var tl in lstTL)
            {
                var newtl = tl.Clone(mMce);
                newtl.TestLimits_ID = tl1.ID;
                mMce.TestLimits.AddObject(newtl);
            }
            var lstRSLF = (List<ReferenceSetLimitFactor>)xs.Deserialize(fs);
            foreach (var rslf in lstRSLF)
            {
                var newrslf = rslf.Clone(mMce);
                mMce.ReferenceSetLimitFactors.AddObject(newrslf);
                lstLimitFactors.Add(newrslf);
            }
            // The set, its limit rows and its factors are left pending; only the header is saved
            // in this method.
            var rs = ((ReferenceSet)xs.Deserialize(fs)).Clone(mMce);
            rs.TestLimits_ID = tl1.ID;
            mMce.ReferenceSets.AddObject(rs);
            return rs;
        }

    }
}
