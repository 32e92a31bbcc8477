/*
 * Wraps an MmsClient for a WPF front end, turning its callbacks into this class's own events and
 * keeping a WPFIssTagList in step with what the client reports. The usual sequence is: construct
 * with a meter address, call ConnectISS to reach the engine, then call Connect to define the meter
 * and start communication. After that, tags are read, subscribed or written, and Stop tears
 * everything down. Incoming client events update the IsConnectedToISS and IsConnectedToMeter flags
 * before the matching event is raised. New tag values pass through a pending-write check and
 * optional simulated totals before being stored in Tags.
 */
namespace PrireRia.ISS {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Windows;
    using Midafen.CommManager.Protocols.Mms.MMSBase;
    using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;
    using Midafen.CommManager.Protocols.Mms.MMSBase.VMD;
    using Midafen.Languages;
    using Preferences = PrireRia.Utils.Preferences;
    using ISSLib.Communication.Enums;
    using ISSLib.CommBlocks;
    using ISSLib.Config;
    using ISSLib.Delegates;
    using ISSLib.Enums;
    using ISSLib.Tag;
    using SonicExplorerUtils.TagMap;

    /// <summary>
    /// Holds one MmsClient and one tag list per meter; the device name stored by Connect is reused
    /// by every directory, file, program-invocation and parameter-upload call.
    /// </summary>
    public class WPFMMSClient {
        /// <summary>
        /// Delegate for tag events
        /// </summary>
        /// <param name="sender">The caller of the event.</param>
        /// <param name="tag">The tag for whom the event was called.</param>
        public delegate void TagEventCallback(object sender, WPFIssTag tag);

        /// <summary>
        /// Delegate for tag list events
        /// </summary>
        /// <param name="sender">The caller of the event.</param>
        /// <param name="tagList">The tag list for whom the event was called.</param>
        public delegate void TagListEventCallback(object sender, WPFIssTagList tagList);

        /// <summary>
        /// Delegate for connection state events
        /// </summary>
        /// <param name="sender">The caller of the event.</param>
        /// <param name="e">The e.</param>
        public delegate void ConnectionStateCallback(object sender, EventArgs e);

        /// <summary>
        /// Shared shape for parameter success/failure, health status and tag status events; data is
        /// forwarded unchanged from the client.
        /// </summary>
        public delegate void ParamCallback(object sender, object data);

        public delegate void FileReadCallback(object sender, object data);

        /// <summary>
        /// The node is the client's data cast to VmdNode, so it is null when the data has another
        /// type.
        /// </summary>
        public delegate void DirectoryReadCallback(object sender, VmdNode arrFiles);

        public delegate void InformationReportReceivedCallback(object sender, object informationReport);

        /// <summary>
        /// Assigned by Connect; calls made before Connect pass whatever value this holds at that
        /// time.
        /// </summary>
        public string devicename;

        private readonly LanguageManager   mLanguage;
        private readonly MmsClient         mMMSClient;
        /// <summary>
        /// Running forward-volume total used only in simulation mode; it starts at 0 and grows by 9
        /// per simulated update.
        /// </summary>
        private long                       SimulateForwardVolumeValue;
        /// <summary>
        /// Decremented once per tag value fully processed by MMSClient_NewTagValue; nothing in this
        /// class increments it.
        /// </summary>
        private int                        mPendingTagUpdates;
        private          WPFIssTagList     mTags;

        /// <summary>
        /// Full constructor: creates the MmsClient, wires all of its events to this instance, and
        /// builds a tag list with preferences for the meter.
        /// </summary>
        public WPFMMSClient(string meterName, string meterAddress, TagNameMap tagMap, LanguageManager language) {
            IsConnectedToISS     = false;
            IsConnectedToMeter   = false;
            GetOneTag            = false;
            DeviceAddress        = meterAddress;
            // Both write tables are keyed by TagId and must be filled together, because
            // MMSClient_NewTagValue casts the count entry to int whenever the value cache holds
            // the key.
            PendingWriteValueCache = new Hashtable();
            PendingWriteReadCount  = new Hashtable();
            // Handlers are attached before any connect call, so no connection or tag event from
            // the client can arrive unobserved.
            mMMSClient                        = new MmsClient();
            mMMSClient.ClientConnected       += MMSClient_ClientConnected;
            mMMSClient.ClientDisconnected    += MMSClient_ClientDisConnected;
            mMMSClient.DeviceConnected       += MMSClient_DeviceConnected;
            mMMSClient.DeviceDisconnected    += MMSClient_DeviceDisconnected;
            mMMSClient.TagListReceived       += MMSClient_TagListReceived;
            mMMSClient.NewTagValue           += MMSClient_NewTagValue;
            mMMSClient.FileRead              += MMSClient_FileRead;

            mMMSClient.DirectoryRead         += MMSClient_DirectoryRead;
            mMMSClient.ParamError            += MMSClient_ParamError;
            mMMSClient.ParamSuccess          += MMSClient_ParamSuccess;
            mMMSClient.InformationReport     += new DataEventHandler(MMSClientInformationReport);

            Tags = new WPFIssTagList(language);
            var p = new Preferences(true, meterName, false);
            Tags.Preferences = p;
            Tags.TagMap      = tagMap;
            Tags.MeterName   = meterName;
            // Back-reference that lets the tag list reach this wrapper; it is restored every time
            // a new list replaces Tags.
            Tags.MmsClient   = this;
            mLanguage        = language;
        }

        /// <summary>
        /// Lighter constructor that sets only the flags, the write tables and the tag list; unlike
        /// the other overload, it leaves Client, DeviceAddress and Tags.Preferences unset and
        /// attaches no client events.
        /// </summary>
        public WPFMMSClient(string meterName, TagNameMap tagMap, LanguageManager language) {
            IsConnectedToISS       = false;
            IsConnectedToMeter     = false;
            GetOneTag              = false;
            PendingWriteValueCache = new Hashtable();
            PendingWriteReadCount  = new Hashtable();
            Tags                   = new WPFIssTagList(language) { TagMap = tagMap, MeterName = meterName, MmsClient = this };
            mLanguage              = language;
        }

        /// <summary>
        /// Gives callers the raw client; MMSClient_TagListReceived also adds wrapper tags to
        /// Client.Tags so that name lookups through it succeed.
        /// </summary>
        public MmsClient Client {
            get {
                return mMMSClient;
            }
        }

        /// <summary>
        /// Expected as "host" or "host:port" and parsed by Connect; it must be non-null by then,
        /// because Regex.IsMatch throws on null input.
        /// </summary>
        public string DeviceAddress {
            get;
            set;
        }

        /// <summary>
        /// When true, every incoming tag value is raised only as TagStatus, and Tags is left
        /// unchanged.
        /// </summary>
        public bool GetOneTag {
            get;
            set;
        }

        public bool IsConnectedToISS {
            get;
            private set;
        }

        public bool IsConnectedToMeter {
            get;
            private set;
        }

        /// <summary>
        /// Counts, per TagId, how many reads disagreed with a pending written value; see
        /// MMSClient_NewTagValue for the limit of two.
        /// </summary>
        public Hashtable PendingWriteReadCount {
            get;
            private set;
        }

        public Hashtable PendingWriteValueCache {
            get;
            private set;
        }

        /// <summary>
        /// Passed to each rebuilt WPFIssTagList and enables CheckAndSetSimulatedTotals.
        /// </summary>
        public bool SimulationMode {
            get;
            set;
        }

        public WPFIssTagList Tags {
            get {
                return mTags;
            }
            set {
                mTags = value;
            }
        }

        /// <summary>
        /// Both properties are stored by Connect only when dynamic tags are supplied.
        /// </summary>
        private TagList DynamicTags {
            get;
            set;
        }

        private DeviceDefinitionList DeviceDefinitions {
            get;
            set;
        }

        #region Not Generated
        /// <summary>
        /// Returns the client's AFB list, or an empty list if the call throws; the exception is
        /// logged and not rethrown.
        /// </summary>
        public List<MmsClient.AfbInfo> GetAFBs(string devicename, string coreName = "CoreNGQ") {
            var afbs = new List<MmsClient.AfbInfo>();
            try {
                afbs = mMMSClient.GetAfbs(devicename, coreName, false);
            } catch (Exception e) {
                Utils.Utils.WriteException(e, "");
            }
            return afbs;
        }

        /// <summary>
        /// Any exception from the client is logged and swallowed, so the caller gets no sign of
        /// failure.
        /// </summary>
        public void SetTime(string devicename, DateTime dateTime) {
            try {
                mMMSClient.SetTime(devicename, dateTime);
            } catch (Exception e) {
                Utils.Utils.WriteException(e, "");
            }
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="metername"></param>
        /// <param name="dynamictags"></param>
        public virtual void Connect(string metername,TagList dynamictags = null) {
            // Stored first because the device definition built below, the dynamic tags and later
            // file/directory calls all use this name.
            devicename = metername;
            int devaddr      = 102;
            var regexFetchIp = new Regex(@"(.*):(.*)");
            var host         = DeviceAddress;
            if (regexFetchIp.IsMatch(DeviceAddress)) {
                var match = regexFetchIp.Match(DeviceAddress);
                if (!int.TryParse(match.Groups[2].ToString(), out devaddr)) {
                    devaddr = 102;
                } else {
                    host = match.Groups[1].ToString();
                }
            }

            var deflist = new DeviceDefinitionList();
            var def        = new DeviceDefinition
                                 {
                                     DeviceName = devicename,
                                     Description = "Device for MMS TestClient",
                                     Settings = string.Format("TCPIP:{0}:{1}", host, devaddr),
                                     Protocol = "MMS"
                                 };
            deflist.Add(def);
            // Each dynamic tag is re-pointed at this device name, so tags built for another meter
            // are retargeted before they reach the client.
            if (dynamictags != null) {
                foreach (var tag in dynamictags) {
                    tag.Definition.DeviceName = devicename;
                }
                DynamicTags        = dynamictags;
                DeviceDefinitions  = deflist;
            }
            // Logging is initialised with the same device list that is passed to SetCommSettings
            // below, with an empty comm block list in both places.
            MmsCommLayer.InitializeLogging(deflist, new CommBlockDefinitionList());
            // A null tag list is replaced by an empty TagList, so the client always receives a
            // list.
            if (dynamictags == null) {
                mMMSClient.SetCommSettings(new TagList(), deflist, new CommBlockDefinitionList());
            } else {
                mMMSClient.SetCommSettings(dynamictags, deflist, new CommBlockDefinitionList());
            }
            // Communication starts only after the settings are in place; connection progress is
            // reported later through DeviceConnected and TagListReceived.
            mMMSClient.StartCommunication(false, true, 60000);
        }

        public virtual void ConnectISS(string issIPAddress) {
            try {
                // A null or empty address falls back to the local loopback address; the port
                // always comes from MmsCommLayer.VirtualISSPort.
                if (string.IsNullOrEmpty(issIPAddress)) { issIPAddress = "127.0.0.1"; }
                mMMSClient.Connect(issIPAddress, MmsCommLayer.VirtualISSPort);
            } catch (Exception ex) {
                // Failures are logged only, so callers learn of success solely through
                // ISSEngineConnect.
                Utils.Utils.WriteException(ex, "");
            }
        }

        public virtual void Disconnect() {
            // Stops meter communication; the engine connection itself is closed by Stop, which
            // also calls mMMSClient.Disconnect.
            mMMSClient.StopCommunication();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="device"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public virtual bool LoginToDevice(string device, string userName,string password) {
            // Returns the client's login result unchanged; the login state is also reported later
            // through information reports, as LoggedIn or LoggedOut.
            return mMMSClient.LoginToDevice(device,userName, password);
        }

        public virtual void LogoutFromDevice(string device) {
            mMMSClient.LogoutFromDevice(device);
        }

        public virtual void GetTagList() {
        }

        public virtual void ReadDirectory(string dir) {
            // Results arrive asynchronously through MMSClient_DirectoryRead as a DirectoryRead
            // event.
            mMMSClient.ReadDirectory(devicename, dir);
        }

        public virtual void ReadFile(string source,string dest = null) {
            // Results arrive asynchronously through MMSClient_FileRead as a FileRead event.
            mMMSClient.ReadFile(devicename, source);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="lstTagNames"></param>
        public virtual void RequestTagUpdate(List<string> lstTagNames) {
            // Selects the named tags from the wrapper list and sends them as one read; the values
            // come back one by one through MMSClient_NewTagValue.
            var sendTags = Tags.GetSubSet(lstTagNames);
            mMMSClient.ReadTags(sendTags.GetTagList());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tagname"></param>
        public virtual void RequestTagUpdate(string tagname) {
            // Looks the tag up in the client's own collection, which MMSClient_TagListReceived
            // fills with wrapper tags.
            mMMSClient.ReadTag(mMMSClient.Tags[tagname]);
        }

        public virtual void ReadTags(TagList tags) {
            mMMSClient.ReadTags(tags);
        }
        public virtual void ReadTag(WPFIssTag t) {
            mMMSClient.ReadTag(t);
        }
        public virtual void ReadTag(IssTag t) {
            mMMSClient.ReadTag(t);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tag"></param>
        public virtual void RequestTagUpdate(WPFIssTag tag) {
            mMMSClient.ReadTag(tag);
        }

        public virtual void StartProgramInvocation(string program,string arg) {
            mMMSClient.StartProgramInvocation(devicename, program, arg);
        }

        public virtual void Stop() {
            // The meter is disconnected only if the flag says it is connected; the engine
            // connection is then closed, and the client is disposed last.
            if (IsConnectedToMeter) { Disconnect(); }
            mMMSClient.Disconnect();
            mMMSClient.Dispose();
        }

        public virtual void StopProgramInvocation(string program) {
            mMMSClient.StopProgramInvocation(devicename, program);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tagname"></param>
        public virtual void SubscribeTag(string tagname) {
            // Subscription is reference counted on the tag itself; the matching release happens in
            // UnsubscribeTag.
            Tags[tagname].AddRef();
        }

        public virtual void SubscribeTag(IssTag tag) {
        }

        public virtual void SubscribeTagList() {
            // Adds one reference to the whole list, in contrast to the per-tag count used by
            // SubscribeTag.
            Tags.AddRef();
        }

        public virtual void SubscribeTagList(List<string> lstTagNames) {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tagname"></param>
        public virtual void UnsubscribeTag(string tagname) {
            // Wraps the single tag in a throw-away list so that the release goes through the
            // list's Release path.
            var tagList = new WPFIssTagList(mLanguage);
            tagList.Add(Tags[tagname], true);
            tagList.Release();
        }

        public virtual void UnsubscribeTagList(WPFIssTagList tags = null) {
        }

        public void UploadParameters(string path, string path2 = "", string path3 = "", List<string> afbstoremove = null) {
            try {
                // A null list and an empty list are treated the same way, and both send null to
                // the client.
                if (afbstoremove != null && afbstoremove.Count > 0) {
                    mMMSClient.UploadParameters(devicename, path, path2, path3, null, afbstoremove);
                } else {
                    mMMSClient.UploadParameters(devicename, path, path2, path3, null, null);
                }
            } catch (Exception e) {
                // Upload failures are logged and swallowed, so completion or failure reaches
                // callers only through ParamSuccess and ParamFail.
                Utils.Utils.WriteException(e, "");
            }
        }

        /// <summary>
        /// Variant taking a list of AFB locations; it applies the same null/empty rule and the same
        /// exception handling as the path overload.
        /// </summary>
        public void UploadParameters(List<string> afblocations, List<string> afbstoremove = null) {
            try {
                if (afbstoremove != null && afbstoremove.Count > 0) {
                    mMMSClient.UploadParameters(devicename, afblocations, null, afbstoremove);
                } else {
                    mMMSClient.UploadParameters(devicename, afblocations, null, null);
                }
            } catch (Exception e) {
                Utils.Utils.WriteException(e, "");
            }
        }
        #region Event Handler

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected void MMSClientInformationReport(object sender, object data) {
            // Dispatches on the runtime type of the report; the first matching type handles it and
            // returns, and unknown types are dropped without notice.
            if (data != null) {
                var updtSec = data as MmsSecurityUpdate;
                // Security updates are handled before the subscriber check, so LoggedIn and
                // LoggedOut fire even when nobody listens to InformationReportReceived.
                if (updtSec != null) {
                    Utils.Utils.WriteDebug(string.Format("Information Security Update: Logged In: {0} Maint: {1}", updtSec.LoggedIn, updtSec.InMaintenance));
                    if (updtSec.LoggedIn) {
                        RaiseLoggedInEvent();
                    } else if (updtSec.LoggedIn == false) {
                        RaiseLoggedOutEvent();
                    }
                    return;
                }

                // Every remaining report type is only forwarded, so there is nothing left to do
                // without a subscriber.
                if (InformationReportReceived == null) {
                    return;
                }
                var updtInfoRep = data as MmsInformationReportInfo;
                if (updtInfoRep != null) {
                    Utils.Utils.WriteDebug("Information Report Info: " + updtInfoRep.Message);
                    InformationReportReceived(this, updtInfoRep);
                    return;
                }
                var updtInfoSt = data as MmsInformationReportStatus;
                if (updtInfoSt != null) {
                    Utils.Utils.WriteDebug("Information Report Status: " + updtInfoSt.Message);
                    InformationReportReceived(this, updtInfoSt);
                    return;
                }
                var updtConnect = data as MmsConnectUpdate;
                if (updtConnect != null) {
                    Utils.Utils.WriteDebug("MMSConnectUpdate: Received");
                    InformationReportReceived(this, updtConnect);
                    return;
                }
                var queryRes = data as MmsInformationReportQuery;
                if (queryRes != null) {
                    Utils.Utils.WriteDebug("MmsInformationReportQuery: Received");
                    InformationReportReceived(this, queryRes);
                    return;
                }
                var succUpdate = data as MmsSucceedUpdate;
                if (succUpdate != null) {
                    Utils.Utils.WriteDebug("MmsSuceedUpdate: " + succUpdate.Message);
                    InformationReportReceived(this, succUpdate);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected void MMSClient_ClientConnected(object sender, object data) {
            try {
                // The flag is set before the event, so handlers that read IsConnectedToISS already
                // see true.
                IsConnectedToISS = true;
                RaiseISSEngineConnect();
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected void MMSClient_ClientDisConnected(object sender, object data) {
            try {
                // Losing the engine implies losing the meter: MeterDisconnect is raised first, and
                // only if the meter was marked connected, then ISSEngineDisconnect.
                if (IsConnectedToMeter) {
                    IsConnectedToMeter = false;
                    RaiseMeterDisconnect();
                }
                IsConnectedToISS = false;
                RaiseISSEngineDisconnect();
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sender"></param>
        protected void MMSClient_DeviceConnected(object sender, object data) {
            try {
                // The flag is set before raising the event, in the same way as for the engine
                // connection.
                IsConnectedToMeter = true;
                RaiseMeterConnect();
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sender"></param>
        protected void MMSClient_DeviceDisconnected(object sender, object data) {
            try {
                IsConnectedToMeter = false;
                RaiseMeterDisconnect();
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sender"></param>
        protected void MMSClient_FileRead(object sender, object data) {
            try {
                RaiseFileRead(data);
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        private void MMSClient_DirectoryRead(object sender, object data) {
            try {
                // Raised directly rather than through RaiseDirectoryRead; a payload that is not a
                // VmdNode reaches subscribers as null.
                if (DirectoryRead != null) DirectoryRead(this,data as VmdNode);
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        private void MMSClient_ParamError(object sender, object data) {
            try {
                RaiseParamFail(data);
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        private void MMSClient_ParamSuccess(object sender, object data) {
            try {
                RaiseParamSucess(data);
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// New value for Tag delivered
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sender"></param>
        protected void MMSClient_NewTagValue(object sender, object data) {
            try {
                // The pipeline for each value is: System tags go to TagStatus, then either a
                // GetOneTag short-circuit or health status, the write check, simulated totals and
                // storage in Tags.
                var newvalue = data as IssTag;
                // A match on the tag name or on the device name raises TagStatus; if GetOneTag is
                // also true, the same value is raised as TagStatus twice.
                if (newvalue.Name.Contains("System") || newvalue.Definition.DeviceName.Contains("System")) {
                    RaiseTagStatus(newvalue);
                }
                // This early return skips HealthStatus, the write check, the update of Tags and
                // the decrement of mPendingTagUpdates.
                if (GetOneTag) {
                    RaiseTagStatus(newvalue);
                    return;
                }
                // Status-type tags are reported as health status and are still stored in Tags
                // below.
                if (newvalue != null && newvalue.Definition.TagType == ETagType.eStatus) {
                    RaiseHealthStatus(newvalue);
                }

                var writeok = true;
                // Suppresses stale reads after a write. Example: 5 is written while the device
                // still reports 3. The first read of 3 raises the count to 1, the second raises it
                // to 2, and both are ignored. A third read of 3, or any read of 5, clears both
                // entries and stores the value.
                if (newvalue != null && PendingWriteValueCache.ContainsKey(newvalue.TagId)) {
                    var cacheoldvalue = PendingWriteValueCache[newvalue.TagId];
                    // object.Equals compares boxed values, so an int 5 and a long 5 count as
                    // different and use up a retry.
                    if (!object.Equals(newvalue.TagValue, cacheoldvalue) && ((int)PendingWriteReadCount[newvalue.TagId]) < 2) {
                        PendingWriteReadCount[newvalue.TagId] = ((int)PendingWriteReadCount[newvalue.TagId]) + 1;
                        writeok = false;
                    } else {
                        PendingWriteValueCache.Remove(newvalue.TagId);
                        PendingWriteReadCount.Remove(newvalue.TagId);
                    }
                }
                if (writeok) {
                    // Simulated totals overwrite the value before it is stored, so Tags and its
                    // listeners see the simulated number.
                    CheckAndSetSimulatedTotals(newvalue);
                    Tags.SetTagValue(newvalue);
                }
                mPendingTagUpdates--;
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Tag list received from ISS
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sender"></param>
        protected void MMSClient_TagListReceived(object sender, object data) {
            try {
                // Handles two shapes: a TagList delivered as data, or any other payload, in which
                // case the tags are taken from the sending client.
                if (data is TagList) {
                    // The meter name and tag map are carried over from the old list before it is
                    // replaced.
                    Tags = new WPFIssTagList(data as TagList, Tags.MeterName, Tags.TagMap, SimulationMode,mLanguage,true);
                    var p = new Preferences(true, Tags.MeterName, false);
                    Tags.Preferences = p;
                } else {
                    // The sender must be the MmsClient; each tag's address is set to its name
                    // before the wrapper list is built from the tags.
                    foreach (var tag in ((MmsClient)sender).Tags) {
                        tag.Definition.TagAddress = tag.Name;
                    }
                    Tags = new WPFIssTagList(((MmsClient)sender).Tags, Tags.MeterName, Tags.TagMap, SimulationMode,mLanguage);
                    // Each wrapper tag is added to the client's collection if missing, so
                    // name-based reads such as RequestTagUpdate(string) find the wrapper objects.
                    foreach (WPFIssTag tag in Tags) {
                        if (!Client.Tags.Contains(tag)) {
                            Client.Tags.Add(tag);
                        }
                    }
                    var p = new Preferences(true, Tags.MeterName, false);
                    Tags.Preferences = p;
                }
                // A rebuilt list has no back-reference, so it is restored here before listeners
                // are told about the new list.
                Tags.MmsClient = this;
                RaiseTagListRead();
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, "");
                // Besides the log entry, the exception is raised as Error, because a failed list
                // rebuild would otherwise leave listeners waiting.
                RaiseError(ex);
            }
        }
        #endregion Event Handler

        #region Events

        public event          DirectoryReadCallback DirectoryRead;

        public event          ISSLib.Delegates.DataEventHandler Error;


        public event          ISSLib.Delegates.DataEventHandler LoggedIn;

        public event          ISSLib.Delegates.DataEventHandler LoggedOut;

        public event          FileReadCallback FileRead;

        /// <summary>
        /// Raised for each incoming tag whose definition type is eStatus, unless GetOneTag has
        /// already returned.
        /// </summary>
        public event          ParamCallback HealthStatus;

        public event          EventHandler ISSEngineConnect;

        public event          EventHandler ISSEngineDisconnect;

        /// <summary>
        /// Carries only the report types recognised in MMSClientInformationReport.
        /// </summary>
        public event          InformationReportReceivedCallback InformationReportReceived;

        public event          EventHandler MeterConnect;
        public event          EventHandler MeterDisconnect;

        public event ParamCallback ParamFail;


        public event ParamCallback ParamSuccess;


        public event          TagListEventCallback TagListRead;
        public event          TagListEventCallback TagListSubscribed;

        /// <summary>
        /// Raised for System tags and for every value while GetOneTag is true.
        /// </summary>
        public event          ParamCallback TagStatus;

        #endregion Events

        #region Event Invocation Wrappers

        protected void RaiseDirectoryRead(VmdNode data) {
            // The delegate is copied to a local before the null check, so a handler removed on
            // another thread between the check and the call cannot cause a null invocation; each
            // wrapper below uses the same pattern.
            var evnt = DirectoryRead;
            if (evnt != null) {
                evnt(this, data);
            }
        }

        /// <summary>
        /// Error carries either an Exception or an ECommError, depending on the overload, so
        /// subscribers must test the type of the data.
        /// </summary>
        protected void RaiseError(Exception ex) 
        {
            var evnt = Error;
            if (evnt != null)
            {
                evnt(this, ex);
            }
        }

        protected void RaiseError(ECommError err) 
        {
            var evnt = Error;
            if (evnt != null)
            {
                evnt(this, err);
            }
        }

        protected void RaiseLoggedInEvent() {
            var evnt = LoggedIn;
            if (evnt != null) {
                evnt(this, null);
            }
        }
        protected void RaiseLoggedOutEvent() {
            var evnt = LoggedOut;
            if (evnt != null) {
                evnt(this, null);
            }
        }

        protected void RaiseFileRead(object data) {
            var evnt = FileRead;
            if (evnt != null) {
                evnt(this, data);
            }
        }

        protected void RaiseHealthStatus(object data) {
            var evnt = HealthStatus;
            if (evnt != null) {
                evnt(this, data);
            }
        }

        protected void RaiseISSEngineConnect() {
            var evnt = ISSEngineConnect;
            if (evnt != null) {
                evnt(this, null);
            }
        }

        protected void RaiseISSEngineDisconnect() {
            var evnt = ISSEngineDisconnect;
            if (evnt != null) {
                evnt(this, null);
            }
        }

        protected void RaiseMeterConnect() {
            var evnt = MeterConnect;
            if (evnt != null) {
                evnt(this, null);
            }
        }

        protected void RaiseMeterDisconnect() {
            var evnt = MeterDisconnect;
            if (evnt != null) {
                evnt(this, null);
            }
        }

        protected void RaiseParamFail(object data) {
            var evnt = ParamFail;
            if (evnt != null) {
                evnt(this, data);
            }
        }

        protected void RaiseParamSucess(object data) {
            var evnt = ParamSuccess;
            if (evnt != null) {
                evnt(this, data);
            }
        }

        protected void RaiseTagListRead() {
            var evnt = TagListRead;
            if (evnt != null) {
                // Passes the current list, which is the one just rebuilt when called from
                // MMSClient_TagListReceived.
                evnt(this, mTags);
            }
        }

        protected void RaiseTagListSubscribed() {
            var evnt = TagListSubscribed;
            if (evnt != null) {
                evnt(this, mTags);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        protected void RaiseTagStatus(object data) {
            var evnt = TagStatus;
            if (evnt != null) {
                evnt(this, data);
            }
        }

        #endregion Event Invocation Wrappers


        /// <summary>
        /// Matches on name substrings. Example: the first forward-volume update gets 0 and the
        /// counter moves to 9; the second gets 9 and the counter moves to 18. Reverse volume is
        /// always forced to 0, and other tags keep their read value.
        /// </summary>
        private void CheckAndSetSimulatedTotals(IssTag tag) {
            // in the simulation mode the totals are set here to simulate the increase over time
            if (SimulationMode) {
                if (tag.Name.Contains("Results$Totalizers$FwdVolume$Val")) {
                    tag.TagValue = SimulateForwardVolumeValue;
                    SimulateForwardVolumeValue += 9;
                } else if (tag.Name.Contains("Results$Totalizers$RevVolume$Val")) {
                    tag.TagValue = 0;
                }
            }
        }




    }
}
