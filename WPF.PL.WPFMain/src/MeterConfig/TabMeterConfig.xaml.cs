/*
 * Declares the state of a partial WPF UserControl class: two public parameter collections, a
 * language manager, a path count with its path configurations, several boolean flags, a readonly
 * prompt string, a list of AFBFile entries and many private string fields. Apart from the
 * explicitly initialized flags, count and username, every field starts at its type's default
 * value.
 */
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Gain;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.MeterBody;
using System.Collections.Generic;
using System.Windows.Controls;
using PrireRia;
using PrireRia.Meters;
using PrireRia.UserControls;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class TabMeterConfig : UserControl
    {
        /// <summary>
        /// Public fields, not properties, so WPF bindings cannot target them and any code holding
        /// the control can replace them.
        /// </summary>
        public ColGainParams mGainParams;
        public ColMeterBodyParams mMeterBodyPathParams;
        private LanguageManagerEx mLanguage;

        /// <summary>
        /// The explicit false and 0 initializers match the C# defaults, so they change nothing at
        /// runtime.
        /// </summary>
        private bool mInitialized = false;
        private int mNumPaths = 0;

        private PathConfigurations mPathConfigurations;

        /// <summary>
        /// Typed as object, so it can hold a value of any type; it starts null.
        /// </summary>
        private object oldValue;

        private bool resetbuttonclicked = false;

        /// <summary>
        /// readonly allows assignment only here or in a constructor, and there is no initializer,
        /// so it stays null unless a constructor sets it.
        /// </summary>
        private readonly string mPromptForRestartOnChange;
        /// <summary>
        /// With no access modifier, this field is private by C# default and starts false.
        /// </summary>
        bool DontSave=false;
        /// <summary>
        /// These string fields have no initializer, so they start null, unlike username.
        /// </summary>
        private string _iometerfactorbox1value;
        private string _iometerfactorbox2value;
        private string _a1av1;
        private string _a1av2;
        private string _a1d1holding;
        private string _a1d2pulsevalue;
        private string _a1ov1;
        private string _a1ov2;
        private string _a1physicalerror;
        private string _a1setpoint04;
        private string _f2linkedphase;
        private string _a1setpoint20;
        private string _a2av1;
        private string _a2av2;
        private string _a2d1holding;
        private string _a2d2pulsevalue;
        private string _a2ov1;
        private string _a2ov2;
        private string _a2physicalerror;
        private string _a2setpoint04;
        private string _a2setpoint20;
        private string _adjustedval11;
        private string _adjustedval12;
        private string _adjustedval21;
        private string _adjustedval22;
        private string _analog1test;
        private string _analog2test;
        private string _bpav1;
        private string _bpav2;
        private string _bpllmv;
        private string _bpmv1;
        private string _bpmv2;
        private string _bpsmaxv;
        private string _bpsminv;
        private string _bpspvmaxv;
        private string _bpspvminv;
        private string _bpulmv;
        private string _btav1;
        private string _btav2;
        private string _btmv1;
        private string _btmv2;
        private string _flowmax1;
        private string _flowmax2;
        private string _flowmin1;
        private string _flowmin2;
        private string _itav1;
        private string _itav2;
        private string _itmv1;
        private string _itmv2;
        private string _measuredval11;
        private string _measuredval12;
        private string _measuredval21;
        private string _measuredval22;
        private string _rangemax1;
        private string _rangemax2;
        private string _rangemin1;
        private string _rangemin2;
        private string _freq1outerror;
        private string _freq1outftest;
        private string _freq2outerror;
        private string _freq2outftest;
        private string _a1triggerholdti;
        private string _a2triggerholdti;
        private string _tstokentimeout;
        private string _tsmeaspercycle;
        private string _tstcpport;
        private string _tstcpaddress;
        /// <summary>
        /// Initialized to an empty string, so reads before any assignment see "" rather than null.
        /// </summary>
        public string username = "";
        /// <summary>
        /// No initializer, so this list is null until assigned and must be created before entries
        /// are added.
        /// </summary>
        private List<AFBFile> softwareversions;
        private bool parmeditorload;
    }
}
