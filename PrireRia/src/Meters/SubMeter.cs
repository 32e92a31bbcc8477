/*
 * Keeps one measuring unit's path list and status in step with its live device tags. Setting
 * MeterType loads the path configurations, and setting LiveValues then rebuilds Paths from them
 * with one diagnostic-bits tag per configured path, so MeterType has to be set first. Once
 * CPU3Version and LiveValues are set, InitalizeOpStatus subscribes to the unit's
 * operational-status tag. Each change of that tag is decoded into Status, and every Status change
 * also refreshes the derived StatusDescription.
 */
using Midafen.Languages;
using PrireRia.ISS;
using ISSLib.Delegates;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace PrireRia.Meters
{
    public class SubMeter : INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from the application resource "LangNew" in the constructor; StatusDescription
        /// reads every text through it.
        /// </summary>
        public LanguageManager languageManager;
        /// <summary>
        /// Unit number inserted after "I0" in every tag name this class looks up, e.g. 2 gives
        /// "MeasAppl$I02$...".
        /// </summary>
        public int ionumber;

        #region TagLists

        private WPFIssTagList livevalues;

        /// <summary>
        /// Read by the status handler to choose the decoding; while it is null the comparison
        /// throws and the handler falls back to UNKNOWN_STATUS.
        /// </summary>
        public Version CPU3Version { get; set; }

        public WPFIssTagList LiveValues
        {
            get
            { return livevalues; }
            set
            {
                // The field is stored before InitPaths runs because InitPaths looks tags up
                // through the LiveValues getter.
                livevalues = value;
                // Paths is rebuilt on every assignment, and PathConfigurations must already be
                // non-null here.
                InitPaths();
                NotifyPropertyChanged("LiveValues");
            }
        }

        #endregion TagLists

        #region Meter type specific stuff

        private eMeterType metertype;

        public eMeterType MeterType
        {
            get { return metertype; }
            set
            {
                metertype = value;
                // Replaces the path configurations but does not rebuild Paths; that happens only
                // on the next LiveValues assignment.
                PathConfigurations = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(metertype);
                NotifyPropertyChanged("MeterType");
            }
        }

        private PathConfigurations pathconfigurations;

        public PathConfigurations PathConfigurations
        {
            get { return pathconfigurations; }
            set
            {
                pathconfigurations = value;
                NotifyPropertyChanged("PathConfigurations");
            }
        }

        /// <summary>
        /// Stays null until InitPaths runs, and its setter raises no change notification.
        /// </summary>
        public List<Path> Paths { get; set; }

        #endregion Meter type specific stuff

        #region Meter status

        private Meter.MeterStatus mStatus;

        public Meter.MeterStatus Status
        {
            get
            {
                return mStatus;
            }
            set
            {
                mStatus = value;
                NotifyPropertyChanged("Status");
                // StatusDescription has no field of its own, so bound views are told to re-read it
                // whenever Status changes.
                NotifyPropertyChanged("StatusDescription");
            }
        }

        /// <summary>
        /// Maps each status to a language key. SECOND_CONNECT shares the "Connecting" text, and
        /// statuses with no case here, such as OPERATIONAL_INIT, get the unknown-status text
        /// through the default branch.
        /// </summary>
        public string StatusDescription
        {
            get
            {
                string strResult = string.Empty;
                switch (Status)
                {
                    case Meter.MeterStatus.ISSENGINE_ERROR:
                        strResult = languageManager.GetText("NoconnectiontoISSEngine");
                        break;

                    case Meter.MeterStatus.DISCONNECTED:
                        strResult = languageManager.GetText("Disconnected");
                        break;

                    case Meter.MeterStatus.CONNECTING:
                        strResult = languageManager.GetText("Connecting");
                        break;

                    case Meter.MeterStatus.OK:
                        strResult = languageManager.GetText("ButtonOK");
                        break;

                    case Meter.MeterStatus.REDUCED_ACCURACY:
                        strResult = languageManager.GetText("ReducedAccuracy");
                        break;

                    case Meter.MeterStatus.ERROR_NON_FISCAL:
                        strResult = languageManager.GetText("Errornonfiscal");
                        break;

                    case Meter.MeterStatus.ERROR_NO_MEASUREMENT:
                        strResult = languageManager.GetText("Errornomeasurement");
                        break;

                    case Meter.MeterStatus.ERROR_NON_FISCAL_HIGH_SWIRL:
                        strResult = languageManager.GetText("Errornonfiscalhighswirl");
                        break;

                    case Meter.MeterStatus.UNKNOWN_STATUS:
                        strResult = languageManager.GetText("ErrorUnknownStatus");
                        break;

                    case Meter.MeterStatus.ERROR_DSP_STOP:
                        strResult = languageManager.GetText("DSPStop");
                        break;

                    case Meter.MeterStatus.SECOND_CONNECT:
                        strResult = languageManager.GetText("Connecting");
                        break;

                    default:
                        strResult = languageManager.GetText("ErrorUnknownStatus");
                        break;
                }
                return strResult;
            }
        }

        #endregion Meter status

        /// <summary>
        /// Throws while Paths is still null, that is, before LiveValues has been assigned.
        /// </summary>
        public int NumPaths
        {
            get { return Paths.Count; }
        }

        public SubMeter(int measapplnumbers)
        {
            ionumber = measapplnumbers;
            languageManager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
        }

        public void InitPaths()
        {
            Paths = new List<Path>();
            for (int i = 0; i < PathConfigurations.Paths.Count; i++)
            {
                // Path i is paired with the DiagBits tag numbered i + 1, so with ionumber 2 path 0
                // reads "MeasAppl$I02$Results$DiagBits$DiagBits_1$Val".
                Paths.Add(new Path(i,
                                   PathConfigurations.GetPathType(i),
                                   LiveValues[String.Format("MeasAppl$I0{0}$Results$DiagBits$DiagBits_{1}$Val", ionumber, i + 1)],
                                   true));
            }
        }

        public void InitalizeOpStatus()
        {
            // Nothing is subscribed when the unit has no operational-status tag, so Status keeps
            // its current value.
            if (LiveValues[String.Format("MeasAppl$I0{0}$Results$OpStatus$Val", ionumber)] != null)
            {
                // Removing the handler before adding it keeps a repeated call from attaching it
                // twice, which would decode each change twice.
                LiveValues[String.Format("MeasAppl$I0{0}$Results$OpStatus$Val", ionumber)].TagValueChanged -= TagOperationalStatus_TagValueChanged;
                LiveValues[String.Format("MeasAppl$I0{0}$Results$OpStatus$Val", ionumber)].TagValueChanged += TagOperationalStatus_TagValueChanged;

                // Decodes the current value at once, so Status is correct without waiting for the
                // next change; the handler ignores both arguments.
                if(LiveValues[String.Format("MeasAppl$I0{0}$Results$OpStatus$Val", ionumber)].Value != null)
                    TagOperationalStatus_TagValueChanged(this, this);
            }
        }

        private void TagOperationalStatus_TagValueChanged(object sender, object data)
        {
            try
            {
                // A result of zero or more means the firmware is at or above 02.04.00.0000 and the
                // code is decoded as a bitmask; a lower firmware version uses exact codes.
                int versioncompare = this.CPU3Version.CompareTo(new Version("02.04.00.0000"));
                // A null tag value makes ToString throw, and the catch block then sets
                // UNKNOWN_STATUS.
                var statusstr = LiveValues[String.Format("MeasAppl$I0{0}$Results$OpStatus$Val", ionumber)].Value.ToString();

                if (versioncompare >= 0)
                {
                    #region >= CPU3 V02.04.00.0000
                    // A non-numeric or negative string makes this conversion throw, which the
                    // catch block also turns into UNKNOWN_STATUS.
                    var statuscode = Convert.ToUInt32(statusstr);
                    var REDUCED_ACCURACY = Convert.ToUInt32("1");
                    var ERROR_NON_FISCAL = Convert.ToUInt32("2");
                    var ERROR_NO_MEASUREMENT = Convert.ToUInt32("4");
                    var ERROR_NON_FISCAL_HIGH_SWIRL = Convert.ToUInt32("8");
                    var OPERATIONAL_OK = Convert.ToUInt32("16");
                    var ERROR_DSP_STOP = Convert.ToUInt32("32");
                    var OPERATIONAL_INIT = Convert.ToUInt32("64");
                    var OPERATIONAL_PARMETERIZING = Convert.ToUInt32("128");
                    var OPERATIONAL_SENDING_DIAGNOSTICS = Convert.ToUInt32("256");

                    // Bits are tested from lowest to highest, so the first set bit wins. For
                    // example, 6 (bits 2 and 4) gives ERROR_NON_FISCAL, 16 ends as OK, and 0 sets
                    // none of the tested bits and ends as UNKNOWN_STATUS.
                    if ((statuscode & REDUCED_ACCURACY) != 0)
                        Status = Meter.MeterStatus.REDUCED_ACCURACY;
                    else if ((statuscode & ERROR_NON_FISCAL) != 0)
                        Status = Meter.MeterStatus.ERROR_NON_FISCAL;
                    else if ((statuscode & ERROR_NO_MEASUREMENT) != 0)
                        Status = Meter.MeterStatus.ERROR_NO_MEASUREMENT;
                    else if ((statuscode & ERROR_NON_FISCAL_HIGH_SWIRL) != 0)
                        Status = Meter.MeterStatus.ERROR_NON_FISCAL_HIGH_SWIRL;
                    else if ((statuscode & ERROR_DSP_STOP) != 0)
                        Status = Meter.MeterStatus.ERROR_DSP_STOP;
                    else if ((statuscode & OPERATIONAL_INIT) != 0)
                        Status = Meter.MeterStatus.OPERATIONAL_INIT;
                    else if ((statuscode & OPERATIONAL_PARMETERIZING) != 0)
                        Status = Meter.MeterStatus.OPERATIONAL_PARMETERIZING;
                    else if ((statuscode & OPERATIONAL_SENDING_DIAGNOSTICS) != 0)
                        Status = Meter.MeterStatus.OPERATIONAL_SENDING_DIAGNOSTICS;
                    else if ((statuscode & OPERATIONAL_OK) != 0)
                        Status = Meter.MeterStatus.OK;
                    else
                        Status = Meter.MeterStatus.UNKNOWN_STATUS;

                    #endregion >= CPU3 V02.04.00.0000
                }
                else
                {
                    #region < CPU3 V02.04.00.0000

                    // Only an exact single code matches, so a combination such as "6" and the
                    // value "16" both give UNKNOWN_STATUS, and "0" alone means OK.
                    switch (statusstr)
                    {
                        case "0":
                            Status = Meter.MeterStatus.OK;
                            break;

                        case "1":
                            Status = Meter.MeterStatus.REDUCED_ACCURACY;
                            break;

                        case "2":
                            Status = Meter.MeterStatus.ERROR_NON_FISCAL;
                            break;

                        case "4":
                            Status = Meter.MeterStatus.ERROR_NO_MEASUREMENT;
                            break;

                        case "8":
                            Status = Meter.MeterStatus.ERROR_NON_FISCAL_HIGH_SWIRL;
                            break;

                        case "32":
                            Status = Meter.MeterStatus.ERROR_DSP_STOP;
                            break;

                        case "64":
                            Status = Meter.MeterStatus.OPERATIONAL_INIT;
                            break;

                        case "128":
                            Status = Meter.MeterStatus.OPERATIONAL_PARMETERIZING;
                            break;

                        case "256":
                            Status = Meter.MeterStatus.OPERATIONAL_SENDING_DIAGNOSTICS;
                            break;

                        default:
                            Status = Meter.MeterStatus.UNKNOWN_STATUS;
                            break;
                    }

                    #endregion < CPU3 V02.04.00.0000
                }
            }
            catch
            {
                // Any failure in the lookup, the version comparison or the conversion leaves the
                // unit in UNKNOWN_STATUS.
                Status = Meter.MeterStatus.UNKNOWN_STATUS;
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            // The null check covers the case where no view has subscribed yet.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
