/*
 * Wraps one SonicMeter as a WPF binding source in which every settable property raises
 * PropertyChanged, and the meter's events decide which panels are shown. The constructor
 * subscribes to the meter's submeter, status, comm-status, disconnect and twin-status events, then
 * applies the unselected mini layout. Each comm-status change sets a fixed group of Visibility
 * flags for that state. On MSTConnected the view also picks single or twin head images from a
 * parameter item and subscribes to the data-sequence tag. Each change of that tag is passed to
 * every SubMeterView and is used to add or remove four event tags in the meter's EventStatus list,
 * while updates to bound images and to the submeter collection are marshalled onto the meter's
 * dispatcher.
 */
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using Midafen.CommManager.Protocols.Mms;
using Midafen.Languages;
using ISSLib.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WPF.PL.WPFMain.CustomControls.WorkInProgress;
using System.Windows.Threading;
using System.Windows.Media;

namespace WPF.PL.WPFMain.Windows.Main
{
    public class MeterView : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled in the constructor from the application resource dictionary; both description
        /// getters call GetText on it, so they need it to be non-null.
        /// </summary>
        private LanguageManager mLanguage;
        /// <summary>
        /// Set by callers. When non-null, it is started on EstablishingCommunicationWithISSEngine
        /// and stopped on MSTConnected, both times through MeterManagerDispatcher below, so that
        /// dispatcher must be set as well.
        /// </summary>
        public LoadingAnimation WorkingAnimation
        {
            get;
            set;
        }

        /// <summary>
        /// Used only for the working animation calls; the image and collection updates go through
        /// the meter's own MeterManagerDispatcher instead.
        /// </summary>
        public Dispatcher MeterManagerDispatcher
        {
            get;
            set;
        }

        private SonicMeter meter = null;
        /// <summary>
        /// Assigning raises change notices for Meter, MeterName and ResourceTicketSN, but not for
        /// IPAddress, CommStatus, TwinStatus or IsConnected, so bindings to those keep their old
        /// values until another notice refreshes them. The setter does not move event
        /// subscriptions; the constructor attaches them to the meter passed in.
        /// </summary>
        public SonicMeter Meter
        {
            get
            {
                return meter;
            }
            set
            {
                meter = value;
                NotifyPropertyChanged("Meter");
                NotifyPropertyChanged("MeterName");
                NotifyPropertyChanged("ResourceTicketSN");
            }
        }

        private Visibility submetervisible;
        /// <summary>
        /// Collapsed at construction and in every pre-session comm state; it becomes Visible only
        /// when the comm status reaches MSTConnected.
        /// </summary>
        public Visibility SubMeterVisible
        {
            get
            {
                return submetervisible;
            }
            set
            {
                submetervisible = value;
                NotifyPropertyChanged("SubMeterVisible");
            }
        }

        private ObservableCollection<SubMeterView> submeterview;
        /// <summary>
        /// Created empty in the constructor before Meter is set, so the handlers that iterate it
        /// never see null; Meter_SubMetersAdded fills it on the meter's dispatcher.
        /// </summary>
        public ObservableCollection<SubMeterView> SubMeterViews
        {
            get
            {
                return submeterview;
            }
            set
            {
                submeterview = value;
                NotifyPropertyChanged("SubMeterViews");
            }
        }

        /// <summary>
        /// The pass-through getters from here down to IsConnected read the current meter on every
        /// call and throw a NullReferenceException if Meter is null.
        /// </summary>
        public string MeterName
        {
            get
            {
                return Meter.Name;
            }
        }

        public string ResourceTicketSN
        {
            get
            {
                return Meter.ResourceTicketSN;
            }
        }

        public string IPAddress
        {
            get
            {
                return Meter.IPAddress;
            }
        }

        public Meter.CommunicationStatus CommStatus
        {
            get
            {
                return Meter.CommStatus;
            }
        }

        public Meter.TwinSonicStatus TwinStatus
        {
            get
            {
                return meter.TwinStatus;
            }
        }

        /// <summary>
        /// ServiceButtonWidth, MiniMeterLabel and the loading animation properties further down are
        /// never assigned inside this class; they only pass values set by callers on to the
        /// bindings.
        /// </summary>
        private int servicebuttonwidth;
        public int ServiceButtonWidth
        {
            get
            {
                return servicebuttonwidth;
            }
            set
            {
                servicebuttonwidth = value;
                NotifyPropertyChanged("ServiceButtonWidth");
            }
        }

        private System.Windows.Media.ImageSource minimeterlabel;
        public System.Windows.Media.ImageSource MiniMeterLabel
        {
            get
            {
                return minimeterlabel;
            }
            set
            {
                minimeterlabel = value;
                NotifyPropertyChanged("MiniMeterLabel");
            }
        }

        /// <summary>
        /// Bottom margin of the twin head light in device-independent pixels; the constructor and
        /// the twin branch of CheckTwinSonicState both use 67, the latter through a local copy.
        /// </summary>
        private readonly int meterlightheight = 67;
        /// <summary>
        /// Bottom margin of the header is 55 for the single head and 60 for the twin head.
        /// </summary>
        private System.Windows.Thickness meterheadermargins;
        public System.Windows.Thickness MeterHeaderMargins
        {
            get
            {
                return meterheadermargins;
            }
            set
            {
                meterheadermargins = value;
                NotifyPropertyChanged("MeterHeaderMargins");
            }
        }

        private System.Windows.Media.ImageSource meterheader;
        public System.Windows.Media.ImageSource MeterHeader
        {
            get
            {
                return meterheader;
            }
            set
            {
                meterheader = value;
                NotifyPropertyChanged("MeterHeader");
            }
        }

        /// <summary>
        /// When the twin head is shown, the left offset is +26 for the Sonic_VDN and Sonic_WNR
        /// meter types and -26 for any other type; the constructor starts with +26.
        /// </summary>
        private System.Windows.Thickness metertwinlightmargins;
        public System.Windows.Thickness MeterTwinLightMargins
        {
            get
            {
                return metertwinlightmargins;
            }
            set
            {
                metertwinlightmargins = value;
                NotifyPropertyChanged("MeterTwinLightMargins");
            }
        }

        private System.Windows.Media.ImageSource metertwinlight;
        public System.Windows.Media.ImageSource MeterTwinLight
        {
            get
            {
                return metertwinlight;
            }
            set
            {
                metertwinlight = value;
                NotifyPropertyChanged("MeterTwinLight");
            }
        }

        /// <summary>
        /// The panel flags below use WPF Visibility. Hidden keeps the element's layout space while
        /// it is invisible and Collapsed releases that space, so switching between the two changes
        /// how neighbouring elements are arranged, not only what is shown.
        /// </summary>
        private Visibility multimetervisible;
        public Visibility MultiMeterVisible
        {
            get
            {
                return multimetervisible;
            }
            set
            {
                multimetervisible = value;
                NotifyPropertyChanged("MultiMeterVisible");
            }
        }

        private Visibility defaultmetervisible;
        public Visibility DefaultMeterVisible
        {
            get
            {
                return defaultmetervisible;
            }
            set
            {
                defaultmetervisible = value;
                NotifyPropertyChanged("DefaultMeterVisible");
            }
        }

        private Visibility vosvisible;
        public Visibility VosVisible
        {
            get
            {
                return vosvisible;
            }
            set
            {
                vosvisible = value;
                NotifyPropertyChanged("VosVisible");
            }
        }

        private Visibility totalizervisible;
        public Visibility TotalizerVisible
        {
            get
            {
                return totalizervisible;
            }
            set
            {
                totalizervisible = value;
                NotifyPropertyChanged("TotalizerVisible");
            }
        }

        private Visibility configvisible;
        public Visibility ConfigVisible
        {
            get
            {
                return configvisible;
            }
            set
            {
                configvisible = value;
                NotifyPropertyChanged("ConfigVisible");
            }
        }

        /// <summary>
        /// The two calibration lock flags are not set inside this class either; callers decide
        /// their values.
        /// </summary>
        private Visibility calvisibility;
        public Visibility CalLockVisibility
        {
            get
            {
                return calvisibility;
            }
            set
            {
                calvisibility = value;
                NotifyPropertyChanged("CalLockVisibility");
            }
        }

        private Visibility calunvisibility;
        public Visibility CalUnLockVisibility
        {
            get
            {
                return calunvisibility;
            }
            set
            {
                calunvisibility = value;
                NotifyPropertyChanged("CalUnLockVisibility");
            }
        }

        private Visibility threedeevisible;
        public Visibility ThreeDeeVisible
        {
            get
            {
                return threedeevisible;
            }
            set
            {
                threedeevisible = value;
                NotifyPropertyChanged("ThreeDeeVisible");
            }
        }

        private Visibility noconnectvisible;
        public Visibility NoConnectVisible
        {
            get
            {
                return noconnectvisible;
            }
            set
            {
                noconnectvisible = value;
                NotifyPropertyChanged("NoConnectVisible");
            }
        }

        private Visibility meterconnectvisible;
        public Visibility MeterConnectVisible
        {
            get
            {
                return meterconnectvisible;
            }
            set
            {
                meterconnectvisible = value;
                NotifyPropertyChanged("MeterConnectVisible");
            }
        }

        private Visibility connectingpanelvisible;
        public Visibility ConnectingPanelVisible
        {
            get
            {
                return connectingpanelvisible;
            }
            set
            {
                connectingpanelvisible = value;
                NotifyPropertyChanged("ConnectingPanelVisible");
            }
        }

        private Visibility initializingpanelvisible;
        public Visibility InitializingPanelVisible
        {
            get
            {
                return initializingpanelvisible;
            }
            set
            {
                initializingpanelvisible = value;
                NotifyPropertyChanged("InitializingPanelVisible");
            }
        }

        private Visibility metertwinlightvisibility;
        public Visibility MeterTwinLightVisibility
        {
            get
            {
                return metertwinlightvisibility;
            }
            set
            {
                metertwinlightvisibility = value;
                NotifyPropertyChanged("MeterTwinLightVisibility");
            }
        }

        private Visibility minivisible;
        public Visibility MiniVisible
        {
            get
            {
                return minivisible;
            }
            set
            {
                minivisible = value;
                NotifyPropertyChanged("MiniVisible");
            }
        }

        private Visibility connectedmetervisibility;
        public Visibility ConnectedMeterVisibility
        {
            get
            {
                return connectedmetervisibility;
            }
            set
            {
                connectedmetervisibility = value;
                NotifyPropertyChanged("ConnectedMeterVisibility");
            }
        }

        private string loadinganimationtext;
        public string LoadingAnimationText
        {
            get
            {
                return loadinganimationtext;
            }
            set
            {
                loadinganimationtext = value;
                NotifyPropertyChanged("LoadingAnimationText");
            }
        }

        private string loadinganimationstatus;
        public string LoadingAnimationStatus
        {
            get
            {
                return loadinganimationstatus;
            }
            set
            {
                loadinganimationstatus = value;
                NotifyPropertyChanged("LoadingAnimationStatus");
            }
        }

        private LoadingAnimation connectionloadinganimation;
        public LoadingAnimation ConnectingLoadingAnimation
        {
            get
            {
                return connectionloadinganimation;
            }
            set
            {
                connectionloadinganimation = value;
                NotifyPropertyChanged("ConnectingLoadingAnimation");
            }
        }

        /// <summary>
        /// Maps Meter.Status to a localized text key. EstablishingCommunicationWithMeter and
        /// SubmeterIPCommunicationStarted both give the Connecting text, CommunicatingWithMeter
        /// gives the ButtonOK text, and any status not listed falls to the ErrorUnknownStatus text.
        /// Meter_StatusChanged tells bindings to re-read it.
        /// </summary>
        public string StatusDescription
        {
            get
            {
                string meterstatus = string.Empty;
                switch (meter.Status)
                {
                    case PrireRia.Meters.Meter.MeterStatus.NoConnectionToISSEngine:
                        meterstatus = mLanguage.GetText("NoconnectiontoISSEngine");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.DisconnectedFromMeter:
                        meterstatus = mLanguage.GetText("Disconnected");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.EstablishingCommunicationWithMeter:
                        meterstatus = mLanguage.GetText("Connecting");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.CommunicatingWithMeter:
                        meterstatus = mLanguage.GetText("ButtonOK");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.ReducedAccuracyError:
                        meterstatus = mLanguage.GetText("ReducedAccuracy");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.Non_FiscalError:
                        meterstatus = mLanguage.GetText("Errornonfiscal");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.NoMeasurementError:
                        meterstatus = mLanguage.GetText("Errornomeasurement");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.Non_FiscalErrorHighSwirl:
                        meterstatus = mLanguage.GetText("Errornonfiscalhighswirl");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.UnknownStatusError:
                        meterstatus = mLanguage.GetText("ErrorUnknownStatus");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.DSP_Stopped:
                        meterstatus = mLanguage.GetText("DSPStop");
                        break;
                    case PrireRia.Meters.Meter.MeterStatus.SubmeterIPCommunicationStarted:
                        meterstatus = mLanguage.GetText("Connecting");
                        break;
                    default:
                        meterstatus = mLanguage.GetText("ErrorUnknownStatus");
                        break;
                }

                return meterstatus;
            }
        }

        /// <summary>
        /// Maps CommStatus to localized text for six states, with InitiaizingMeter and
        /// SubMeterInitializing sharing the Initializing text. Any other status, for example
        /// MeterInitialized or MSTConnected, has no case here and yields string.Empty.
        /// </summary>
        public string CommStatusDescription
        {
            get
            {
                string meterstatus = string.Empty;

                switch (this.CommStatus)
                {
                    case PrireRia.Meters.Meter.CommunicationStatus.NoConnectionToISSEngine:
                        meterstatus = mLanguage.GetText("NoconnectiontoISSEngine");
                        break;
                    case PrireRia.Meters.Meter.CommunicationStatus.ConnectedToISSEngine:
                        meterstatus = mLanguage.GetText("ConnectedtoISSEngine");
                        break;
                    case PrireRia.Meters.Meter.CommunicationStatus.EstablishingCommunicationWithISSEngine:
                        meterstatus = mLanguage.GetText("Connecting");
                        break;
                    case PrireRia.Meters.Meter.CommunicationStatus.InitiaizingMeter:
                        meterstatus = mLanguage.GetText("Initializing");
                        break;
                    case PrireRia.Meters.Meter.CommunicationStatus.ReadingMeterParameters:
                        meterstatus = mLanguage.GetText("ReadingParameters");
                        break;
                    case PrireRia.Meters.Meter.CommunicationStatus.SubMeterInitializing:
                        meterstatus = mLanguage.GetText("Initializing");
                        break;

                }

                return meterstatus;
            }

        }

        /// <summary>
        /// Reads the meter's flag live; this class raises no change notice for it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.Meter.IsConnectedToMeter;
            }
        }

        /// <summary>
        /// The order of steps matters. SubMeterViews is created before Meter is assigned, and Meter
        /// is assigned before MeterUnSelected runs, because that method's switch reads CommStatus
        /// from the meter. The handlers attached here are never detached, so the meter keeps this
        /// view reachable for as long as the meter itself lives.
        /// </summary>
        public MeterView(SonicMeter meter)
        {
            // The as cast yields null when the LangNew resource is missing or is not a
            // LanguageManagerEx, and in that case the description getters throw on first use.
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            this.SubMeterViews = new ObservableCollection<SubMeterView>();
            this.Meter = meter;
            this.SubMeterVisible = Visibility.Collapsed;
            this.Meter.SubMetersAdded += new ISSLib.Delegates.DataEventHandler(Meter_SubMetersAdded);
            this.Meter.StatusChanged += new ISSLib.Delegates.DataEventHandler(Meter_StatusChanged);
            this.Meter.CommStatusChanged += new ISSLib.Delegates.DataEventHandler(Meter_CommStatusChanged);
            this.Meter.Disconnected += new ISSLib.Delegates.DataEventHandler(Meter_Disconnected);
            this.meter.TwinStatusChanged += new ISSLib.Delegates.DataEventHandler(Meter_TwinStatusChanged);

            // Applies the mini layout only if the meter is NoConnectionToISSEngine or
            // ConnectedToISSEngine. In any other comm status the flags keep their default enum
            // value, Visible, except SubMeterVisible, until a comm-status event arrives.
            MeterUnSelected();
            // Starts with the single-head images and with the twin light collapsed;
            // CheckTwinSonicState replaces these once the meter reaches MSTConnected.
            this.MeterHeaderMargins = new Thickness(0, 0, 0, 55);
            this.MeterTwinLightVisibility = Visibility.Collapsed;
            this.MeterHeader = SonicImages.MeterHeadDefault;
            this.MeterTwinLight = SonicImages.MeterLightHeadDefault;
            this.MeterTwinLightMargins = new Thickness(26, 0, 0, meterlightheight);
        }

        /// <summary>
        /// Forwards a twin status change to every submeter view, on whichever thread raised the
        /// meter event.
        /// </summary>
        private void Meter_TwinStatusChanged(object sender, object data)
        {
            foreach (SubMeterView view in this.SubMeterViews)
            {
                view.SetTwinStatus();
            }

        }

        /// <summary>
        /// Detaches from the data-sequence tag to balance the subscription made on MSTConnected, so
        /// that later tag updates stop reaching the submeter views.
        /// </summary>
        private void Meter_Disconnected(object sender, object data)
        {
            // Skips the detach when there is no meter or no tag list.
            if (this.Meter != null && this.Meter.Tags != null)
            {
                ((IssTag)this.Meter.Tags["MeasAppl$I01$Results$DataSequence$Val"]).TagValueChanged -= new ISSLib.Delegates.DataEventHandler(MeterView_TagValueChanged);
            }
        }

        /// <summary>
        /// data carries the new CommunicationStatus, boxed by the meter. Statuses without a case
        /// here, such as NoConnectionToISSEngine or SubMeterInitializing, leave every panel flag as
        /// it was.
        /// </summary>
        private void Meter_CommStatusChanged(object sender, object data)
        {
            
            switch ((Meter.CommunicationStatus)data)
            {

                // Engine reached but no meter session: the default meter image with the
                // no-connection panel is shown, and everything else is hidden.
                case PrireRia.Meters.Meter.CommunicationStatus.ConnectedToISSEngine:
                    this.MiniVisible = Visibility.Hidden;
                    this.DefaultMeterVisible = Visibility.Visible;
                    this.NoConnectVisible = Visibility.Visible;
                    this.MeterConnectVisible = Visibility.Hidden;
                    this.ConnectingPanelVisible = Visibility.Hidden;
                    this.InitializingPanelVisible = Visibility.Hidden;
                    this.ConnectedMeterVisibility = Visibility.Hidden;
                    this.MultiMeterVisible = Visibility.Hidden;
                    this.ThreeDeeVisible = Visibility.Hidden;
                    this.VosVisible = Visibility.Hidden;
                    this.TotalizerVisible = Visibility.Hidden;
                    this.ConfigVisible = Visibility.Hidden;
                    this.SubMeterVisible = Visibility.Collapsed;
                    break;
                // Connecting: the connect area shows the connecting panel and collapses the
                // initializing panel, and the shared working animation is started asynchronously
                // on MeterManagerDispatcher.
                case PrireRia.Meters.Meter.CommunicationStatus.EstablishingCommunicationWithISSEngine:
                    this.MiniVisible = Visibility.Hidden;
                    this.DefaultMeterVisible = Visibility.Visible;
                    this.NoConnectVisible = Visibility.Hidden;
                    this.MeterConnectVisible = Visibility.Visible;
                    this.ConnectingPanelVisible = Visibility.Visible;
                    this.InitializingPanelVisible = Visibility.Collapsed;
                    this.ConnectedMeterVisibility = Visibility.Hidden;
                    this.MultiMeterVisible = Visibility.Hidden;
                    this.ThreeDeeVisible = Visibility.Hidden;
                    this.VosVisible = Visibility.Hidden;
                    this.TotalizerVisible = Visibility.Hidden;
                    this.ConfigVisible = Visibility.Hidden;
                    this.SubMeterVisible = Visibility.Collapsed;

                    if (WorkingAnimation != null)
                    {
                        MeterManagerDispatcher.BeginInvoke(new Action(() =>
                        {
                            WorkingAnimation.StartAnimation();
                        }));
                    }
                    break;
                // MeterInitialized, InitiaizingMeter and ReadingMeterParameters set identical
                // flags, with the connect area showing the initializing panel instead of the
                // connecting panel; keep the three cases in step when editing any one of them.
                case PrireRia.Meters.Meter.CommunicationStatus.MeterInitialized:
                    this.MiniVisible = Visibility.Hidden;
                    this.DefaultMeterVisible = Visibility.Visible;
                    this.NoConnectVisible = Visibility.Hidden;
                    this.MeterConnectVisible = Visibility.Visible;
                    this.ConnectingPanelVisible = Visibility.Collapsed;
                    this.InitializingPanelVisible = Visibility.Visible;
                    this.ConnectedMeterVisibility = Visibility.Hidden;
                    this.MultiMeterVisible = Visibility.Hidden;
                    this.ThreeDeeVisible = Visibility.Hidden;
                    this.VosVisible = Visibility.Hidden;
                    this.TotalizerVisible = Visibility.Hidden;
                    this.ConfigVisible = Visibility.Hidden;
                    this.SubMeterVisible = Visibility.Collapsed;
                    break;
                case PrireRia.Meters.Meter.CommunicationStatus.InitiaizingMeter:
                    this.MiniVisible = Visibility.Hidden;
                    this.DefaultMeterVisible = Visibility.Visible;
                    this.NoConnectVisible = Visibility.Hidden;
                    this.MeterConnectVisible = Visibility.Visible;
                    this.ConnectingPanelVisible = Visibility.Collapsed;
                    this.InitializingPanelVisible = Visibility.Visible;
                    this.ConnectedMeterVisibility = Visibility.Hidden;
                    this.MultiMeterVisible = Visibility.Hidden;
                    this.ThreeDeeVisible = Visibility.Hidden;
                    this.VosVisible = Visibility.Hidden;
                    this.TotalizerVisible = Visibility.Hidden;
                    this.ConfigVisible = Visibility.Hidden;
                    this.SubMeterVisible = Visibility.Collapsed;
                    break;
                case PrireRia.Meters.Meter.CommunicationStatus.ReadingMeterParameters:
                    this.MiniVisible = Visibility.Hidden;
                    this.DefaultMeterVisible = Visibility.Visible;
                    this.NoConnectVisible = Visibility.Hidden;
                    this.MeterConnectVisible = Visibility.Visible;
                    this.ConnectingPanelVisible = Visibility.Collapsed;
                    this.InitializingPanelVisible = Visibility.Visible;
                    this.ConnectedMeterVisibility = Visibility.Hidden;
                    this.MultiMeterVisible = Visibility.Hidden;
                    this.ThreeDeeVisible = Visibility.Hidden;
                    this.VosVisible = Visibility.Hidden;
                    this.TotalizerVisible = Visibility.Hidden;
                    this.ConfigVisible = Visibility.Hidden;
                    this.SubMeterVisible = Visibility.Collapsed;
                    break;
                // Fully connected: CheckTwinSonicState runs first and synchronously picks the head
                // images, then the pre-session panels collapse and the measurement panels appear.
                // The data-sequence handler is removed before it is added. Removing a delegate
                // that is not attached does nothing, so repeated MSTConnected notices leave
                // exactly one subscription instead of stacking duplicates.
                case PrireRia.Meters.Meter.CommunicationStatus.MSTConnected:
                    this.SubMeterVisible = Visibility.Visible;
                    CheckTwinSonicState();
                    this.MiniVisible = Visibility.Collapsed;
                    this.DefaultMeterVisible = Visibility.Collapsed;
                    this.NoConnectVisible = Visibility.Collapsed;
                    this.MeterConnectVisible = Visibility.Collapsed;
                    this.ConnectingPanelVisible = Visibility.Collapsed;
                    this.InitializingPanelVisible = Visibility.Collapsed;
                    this.ConnectedMeterVisibility = Visibility.Visible;
                    this.ThreeDeeVisible = Visibility.Visible;
                    this.MultiMeterVisible = Visibility.Visible;
                    this.VosVisible = Visibility.Visible;
                    this.TotalizerVisible = Visibility.Visible;
                    this.ConfigVisible = Visibility.Visible;
                    
                    // Stops the working animation started in the connecting state; the call is
                    // queued with BeginInvoke, so this handler does not wait for the dispatcher
                    // thread.
                    if (WorkingAnimation != null)
                    {
                        MeterManagerDispatcher.BeginInvoke(new Action(() =>
                        {
                            WorkingAnimation.StopAnimation();
                        }));
                    }
                    ((IssTag)this.Meter.Tags["MeasAppl$I01$Results$DataSequence$Val"]).TagValueChanged -= new ISSLib.Delegates.DataEventHandler(MeterView_TagValueChanged);
                    ((IssTag)this.Meter.Tags["MeasAppl$I01$Results$DataSequence$Val"]).TagValueChanged += new ISSLib.Delegates.DataEventHandler(MeterView_TagValueChanged);
                    break;
            }
        }


        /// <summary>
        /// Runs on every change of the data-sequence tag: first each submeter view refreshes, then
        /// the four event tags are checked again. An exception in the first step skips the second
        /// step for that change. Either way the exception is logged and not rethrown, so it never
        /// reaches the tag's event source.
        /// </summary>
        void MeterView_TagValueChanged(object sender, object data)
        {
            try
            {
                DoDataSequenceChanged();
                DoEventsChanges();


            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// These are the event tags checked on every data-sequence change; to track another event,
        /// add its tag name here.
        /// </summary>
        private void DoEventsChanges()
        {
            DoEventCheck("BatteryLowEvent");
            DoEventCheck("FreqOutCh1_MaxFrequency");
            DoEventCheck("FreqOutCh2_MaxFrequency");
            DoEventCheck("LowFlowThresEvent");
        }

        /// <summary>
        /// Keeps Meter.EventStatus in step with one event tag: an odd integer value marks the event
        /// active and adds the tag once, and an even value removes it. For example, 3 adds the tag,
        /// 2 removes it, and -3 counts as odd because -3 % 2 is -1. Text that does not parse as an
        /// int, or a null tag, changes nothing. The Contains checks keep the list free of
        /// duplicates. A null tag Value throws on ToString, and the caller logs that exception.
        /// </summary>
        private void DoEventCheck(string tagname)
        {
            if (this.Meter.Tags != null)
            {
                WPFIssTag tag = this.meter.Tags[tagname];
                int tagvalue;
                if (tag != null)
                {
                    if (int.TryParse(tag.Value.ToString(), out tagvalue))
                    {
                        if (tagvalue % 2 != 0)
                        {
                            if (!this.meter.EventStatus.Contains(tag))
                            {
                                this.meter.EventStatus.Add(tag);
                            }
                        }
                        else
                        {
                            if (this.meter.EventStatus.Contains(tag))
                            {
                                this.meter.EventStatus.Remove(tag);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses single or twin head images from the TwinSonic mode parameter. The twin layout is
        /// used only when the item exists and its Val is neither of the two named mode strings nor
        /// 0 nor 4. A missing item, or one of those four values, gives the single head and resets
        /// Meter.TwinStatus to Uninitialized. Dispatcher.Invoke blocks until the meter's dispatcher
        /// thread has applied the images, so the flags set afterwards in Meter_CommStatusChanged
        /// come after them. An exception during the lookup is logged and leaves the current images
        /// unchanged.
        /// </summary>
        private void CheckTwinSonicState()
        {
            try
            {
                ParmItem parmitem = this.Meter.ParmTreeManager.Listofparmitems["MeasAppl$I01$Parameter$TwinSonic$Mode"] as ParmItem;

                if (parmitem != null && (parmitem.Val != "TWINSONIC_MODE_T_TWINSONIC_OFF_LR" && parmitem.Val != "TWINSONIC_MODE_T_TWINSONIC_ENABLED_LR" && (parmitem.Val != "0" && parmitem.Val != "4")))
                {
                    Action action = new Action(() =>
                    {
                   int _meterlightheight = 67;

                    // The twin light is placed by meter type: a +26 left margin for VDN and WNR
                    // and -26 for any other type, both with the 67 bottom margin.
                    if (Meter.MeterType == eMeterType.Sonic_VDN || this.Meter.MeterType == eMeterType.Sonic_WNR)
                    {
                        MeterTwinLightMargins = new Thickness(26, 0, 0, _meterlightheight);
                    }
                    else
                    {
                        MeterTwinLightMargins = new Thickness(-26, 0, 0, _meterlightheight);
                    }
                 
                        MeterHeaderMargins = new Thickness(0, 0, 0, 60);
                        // The images load from application pack URIs, so the files must exist in
                        // the application package at these paths. The twin header also raises its
                        // bottom margin from 55 to 60.
                        MeterHeader = new BitmapImage(new Uri("Pack://application:,,,/Pictures/MeterImages/TwinMeterHead.png"));
                        MeterTwinLight = new BitmapImage(new Uri("Pack://application:,,,/Pictures/MeterImages/DefaultHeadLight.png"));
                        MeterTwinLightVisibility = Visibility.Visible;
                    });
                    this.Meter.MeterManagerDispatcher.Invoke(action);
                }
                else
                {
                    Action action = new Action(() =>
                   {
                       // Restores the single-head layout: a bottom margin of 55, the default head
                       // image and the twin light collapsed.
                       MeterHeaderMargins = new Thickness(0, 0, 0, 55);
                       MeterHeader = new BitmapImage(new Uri("Pack://application:,,,/Pictures/MeterImages/DefaultMeterHead.png"));
                       MeterTwinLight = new BitmapImage(new Uri("Pack://application:,,,/Pictures/MeterImages/DefaultHeadLight.png"));
                       MeterTwinLightVisibility = Visibility.Collapsed;
                   });
                    this.Meter.MeterManagerDispatcher.Invoke(action);
                    // Runs after Invoke has returned, so the images have already switched by the
                    // time the twin status changes.
                    this.Meter.TwinStatus = PrireRia.Meters.Meter.TwinSonicStatus.Uninitialized;
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }



        }

        /// <summary>
        /// Reads the TwinSonicStatus tag as a bit field, where the lowest checked bit takes
        /// priority. Bit 0 (1) gives InitRequired, otherwise bit 1 (2) gives Initializing,
        /// otherwise bit 6 (64) gives SendCalTimeOut, otherwise bit 7 (128) gives WaitCalTimeOut,
        /// and otherwise the status is None. For example, 66 has bits 1 and 6 set, so it maps to
        /// Initializing and the timeout bit is ignored. Text that is negative, too large or not a
        /// number makes Convert throw; the exception is logged and TwinStatus stays unchanged.
        /// </summary>
        private void TwinSonicStatus_TagValueChanged(object sender, object data)
        {
            try
            {
                uint tagvalue = Convert.ToUInt32((this.Meter.Client.Tags["TwinSonicStatus"].Value).ToString());
                uint statusmask = Convert.ToUInt32("1");
                uint statusmask1 = Convert.ToUInt32("2");
                uint statusmask6 = Convert.ToUInt32("64");
                uint statusmask7 = Convert.ToUInt32("128");

                if ((tagvalue & statusmask) != 0)
                {
                    this.Meter.TwinStatus = PrireRia.Meters.Meter.TwinSonicStatus.InitRequired;
                }
                else if ((tagvalue & statusmask1) != 0)
                {
                    this.Meter.TwinStatus = PrireRia.Meters.Meter.TwinSonicStatus.Initializing;
                }
                else if ((tagvalue & statusmask6) != 0)
                {
                    this.Meter.TwinStatus = PrireRia.Meters.Meter.TwinSonicStatus.SendCalTimeOut;

                }
                else if ((tagvalue & statusmask7) != 0)
                {
                    this.Meter.TwinStatus = PrireRia.Meters.Meter.TwinSonicStatus.WaitCalTimeOut;

                }
                else
                {
                    this.Meter.TwinStatus = PrireRia.Meters.Meter.TwinSonicStatus.None;

                }

            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Acts only before a meter session exists. With no engine connection it asks the client to
        /// connect, if the engine is loaded, and shows the selected layout in either case; when
        /// already connected to the engine it only shows the layout. In any later comm status, the
        /// panels set by Meter_CommStatusChanged are left alone.
        /// </summary>
        public void MeterSelected()
        {
            switch (this.CommStatus)
            {
                case PrireRia.Meters.Meter.CommunicationStatus.NoConnectionToISSEngine:
                    if (Meter.ISSEngineLoaded)
                    {

                        // The panels for the connecting states are set later by
                        // Meter_CommStatusChanged, when the meter reports those states.
                        Meter.Client.ConnectISS(Meter.issengineipaddress);
                    }

                    MeterSelectedVisibility();
                    break;
                case PrireRia.Meters.Meter.CommunicationStatus.ConnectedToISSEngine:
                    MeterSelectedVisibility();
                    break;
            }
        }

        /// <summary>
        /// Returns to the mini layout only in the same two pre-session states; a meter that is
        /// connecting or connected keeps its full panels when deselected.
        /// </summary>
        public void MeterUnSelected()
        {
            switch (this.CommStatus)
            {
                case PrireRia.Meters.Meter.CommunicationStatus.NoConnectionToISSEngine:
                case PrireRia.Meters.Meter.CommunicationStatus.ConnectedToISSEngine:
                    MeterUnSelectedVisibility();
                    break;
            }



        }

        /// <summary>
        /// Shows the mini tile only. ConnectedMeterVisibility is Hidden rather than Collapsed, so
        /// its layout space stays reserved.
        /// </summary>
        private void MeterUnSelectedVisibility()
        {
            this.MiniVisible = Visibility.Visible;
            this.DefaultMeterVisible = Visibility.Collapsed;
            this.MultiMeterVisible = Visibility.Collapsed;
            this.NoConnectVisible = Visibility.Collapsed;
            this.MeterConnectVisible = Visibility.Collapsed;
            this.ThreeDeeVisible = Visibility.Collapsed;
            this.VosVisible = Visibility.Collapsed;
            this.TotalizerVisible = Visibility.Collapsed;
            this.ConfigVisible = Visibility.Collapsed;
            this.ConnectingPanelVisible = Visibility.Collapsed;
            this.InitializingPanelVisible = Visibility.Collapsed;
            this.ConnectedMeterVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the full-size default meter with the no-connection panel. This matches the
        /// ConnectedToISSEngine layout in Meter_CommStatusChanged, except that several panels are
        /// Collapsed here rather than Hidden and SubMeterVisible is not touched.
        /// </summary>
        private void MeterSelectedVisibility()
        {
            this.MiniVisible = Visibility.Hidden;
            this.DefaultMeterVisible = Visibility.Visible;
            this.MultiMeterVisible = Visibility.Collapsed;
            this.NoConnectVisible = Visibility.Visible;
            this.MeterConnectVisible = Visibility.Collapsed;
            this.ThreeDeeVisible = Visibility.Collapsed;
            this.VosVisible = Visibility.Collapsed;
            this.TotalizerVisible = Visibility.Collapsed;
            this.ConfigVisible = Visibility.Collapsed;
            this.ConnectingPanelVisible = Visibility.Collapsed;
            this.InitializingPanelVisible = Visibility.Collapsed;
            this.ConnectedMeterVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Any meter status change refreshes both description texts; CommStatusDescription is
        /// refreshed here, not in Meter_CommStatusChanged.
        /// </summary>
        private void Meter_StatusChanged(object sender, object data)
        {
            NotifyPropertyChanged("StatusDescription");
            NotifyPropertyChanged("CommStatusDescription");
        }

        /// <summary>
        /// Builds one SubMeterView for each entry in Meter.SubMeters and gives each one this view
        /// as its parent. SubMeterViews is a binding source, so it is changed inside Invoke on the
        /// meter's dispatcher. Each raise (a reconnect, a parameter refresh) replaces the views with
        /// ones for the whole current list. Failures are logged.
        /// </summary>
        private void Meter_SubMetersAdded(object sender, object data)
        {
            try
            {
                Action action = new Action(() =>
                {
                    this.SubMeterViews.Clear();
                    foreach (SubMeter meter in this.Meter.SubMeters)
                    {
                        SubMeterView view = new SubMeterView(meter,this);
                        this.SubMeterViews.Add(view);

                    }
                });
                this.Meter.MeterManagerDispatcher.Invoke(action);
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Iterates SubMeterViews on the calling thread, not through a dispatcher.
        /// </summary>
        public void DoDataSequenceChanged()
        {
            foreach (SubMeterView view in this.SubMeterViews)
            {
                view.DoDataSequenceChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with a literal name. .NET 4.0 has no CallerMemberName, so each
        /// string must match its property name exactly, or the binding keeps its old value without
        /// any error. The null check skips the raise when nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));

        }

    }
}
