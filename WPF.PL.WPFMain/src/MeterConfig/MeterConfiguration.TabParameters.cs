/*
 * Builds one tab view model per measurement-application instance of the meter and publishes them
 * together as ParameterViewCollection. It takes a parameter tree manager, or falls back to the
 * meter's own, and reads the instance count from it. For each instance it creates a
 * TabViewParameters and fills it from parameter items looked up by "$"-separated path keys that
 * embed the instance number. Items go in one at a time, through the add helpers, or as rows of
 * tuple tables built from UpdateParmItemWithViewData. If one instance throws, the error is logged
 * and that instance is left out while the others are still built. The collection is assigned only
 * after the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using C1.WPF;

using PrireRia.Parm;
using PrireRia.Meters;
using PrireRia.Utils;

using HealthCareDataModel;

using SonicExplorerUtils;


namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    using System.Windows.Threading;

    using Midafen.Languages;

    using EvdeNia;

    using Microsoft.Win32;

    using WPF.PL.WPFMain.Styles;


    /// <summary>
    /// Interaction logic for MeterConfiguration.xaml
    /// </summary>
    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// This method is used to setup bindings for each tab.
        /// </summary>
        private void SetupTabParameters(ParmTreeManager ptm)
        {
            // Outer guard. Any exception outside the per-instance block, such as a null Meter when
            // ptm is null, is logged and ParameterViewCollection keeps its previous value.
            try
            {
                // A null argument means the meter's own tree manager is used for every lookup
                // below.
                if (ptm == null)
                {
                    ptm = Meter.ParmTreeManager;
                }

                // Stored on the window before any instance is built, so the property is set even
                // if building later fails.
                ParmTreeManager = ptm;

                // Display labels for the weighting factors, indexed by the same ft (0 to 5) that
                // forms the key Wf_1 to Wf_6.
                string[] labels = new string[] { "A Ax", "B Sw", "C HS", "D Cu", "Top", "Bottom" };
                // Filled locally and assigned only at the end, so ParameterViewCollection changes
                // once with the finished set instead of growing item by item.
                ObservableCollection<TabViewParameters> pViewCollection = new ObservableCollection<TabViewParameters>();

                // MeasAppl - Number of AFB Boards - Instance
                for (int instance = ptm.AFBCountByName("MeasAppl"), i = 1; i <= instance; i++)
                {
                    // Per-instance guard. If anything for instance i throws, the instance is
                    // logged and skipped, tvp is never added, and the loop goes on to i+1.
                    try
                    {
                        // The key is built with the 1-based instance number, for example i = 2
                        // gives "MeasAppl$I02$Parameter$General$InstrumentType". The item is kept
                        // because its current value later picks the path layout.
                        ParmItem MeterType = (ParmItem)ptm.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i)];
                        // Converts the item's stored value into its enum name with the tree
                        // manager's enum data. The result becomes the tab's meter type name.
                        string meterTypeName = Utils.GetEnumValue(ptm, MeterType);
                        TabViewParameters tvp = new TabViewParameters { Instance = i, MeterTypeName = meterTypeName };

                        // Each instance loads the same unit conversion XML, found in the
                        // AFB\UnitService folder under the meter's configuration folder.
                        tvp.UnitDocument.Load(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB\UnitService\PhyUnitConv.xml");
                        // The unit tables, preferences and units are taken from the tree manager
                        // and meter as they are, not built per instance.
                        tvp.UnitNames = ptm.unitNames;
                        tvp.UnitDefaultValues = ptm.unitdefvalues;
                        tvp.Preferences = this.Meter.Preferences;
                        tvp.MeterUnits = this.Meter.Units;

                        tvp.Version28 = this.Meter.Version28;
                        // Sub-meters are zero-based, so instance i reads SubMeters[i - 1]. If the
                        // meter has fewer sub-meters than i, PathConfigurations is left unset.
                        if (Meter != null && Meter.SubMeters != null && Meter.SubMeters.Count >= i)
                        {
                            tvp.PathConfigurations = Meter.SubMeters[i - 1].PathConfigurations;
                        }

                        // The InstrumentType item is registered twice, here as "MeterType" and
                        // again below as "InstrumentType", so both keys point at the same
                        // parameter.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i), "MeterType", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$General$SerialNumber", i), "MeterSerialNumber", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$General$CustomerID", i), "CustomerID", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i), "InstrumentType", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$Diameter", i), "MeterBodyDiameter", Meter, tvp, ptm, true);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$MeterBodySerialNumber", i), "MeterBodySerialNumber", Meter, tvp, ptm, true);

                        // Starts as a fresh ParameterEnum. If no enum entry matches the current
                        // value, the path layout below is chosen from this default's EnumNumber.
                        ParameterEnum paramE = new ParameterEnum();
                        foreach (ParameterEnum PE in MeterType.ParameterEnum)
                        {
                            // The entry is matched on EnumVal against the item's Val, and the
                            // first match ends the search.
                            if (PE.EnumVal == MeterType.Val)
                            {
                                paramE = PE;
                                break;
                            }
                        }

                        // The matched EnumNumber is cast to eMeterType to choose a fixed path
                        // layout. Its path count sets how many rows the path and signal tables
                        // get.
                        PathConfigurations pathConfigs = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations((eMeterType)paramE.EnumNumber);
                        tvp.NumPaths = pathConfigs.Paths.Count;

                        // Each row holds the 1-based path number, the layout's path label, and the
                        // length, angle and receive-delay items. For example, i = 1 and t = 0 read
                        // "…$PathLength$Path_1", "…$PathAngle$Path_1" and
                        // "…$ReceiveDelay$ReceiveDelay_1".
                        tvp.PathParameters = new List<Tuple<int, string, ParmItem, ParmItem, ParmItem>>();
                        for (int t = 0; t < tvp.NumPaths; t++)
                        {
                            Tuple<int, string, ParmItem, ParmItem, ParmItem> tup = new Tuple<int, string, ParmItem, ParmItem, ParmItem>(t + 1, pathConfigs.Paths[t].PathLabel, UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathLength$Path_{1}", i, t + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathAngle$Path_{1}", i, t + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$ReceiveDelay$ReceiveDelay_{1}", i, t + 1), Meter, ptm));

                            // Shared update is set up for path items on every instance, unlike the
                            // gain and signal items below, which only instance 1 sets up.
                            SetupSharedUpdate(tup.Item3);
                            SetupSharedUpdate(tup.Item4);
                            SetupSharedUpdate(tup.Item5);

                            tvp.PathParameters.Add(tup);
                        }

                        // The header unit comes from the first path's length item. A layout with
                        // zero paths makes PathParameters[0] throw, so that instance lands in the
                        // catch and is skipped.
                        string PathUnitName = Utils.GetRealUnitName(tvp.PathParameters[0].Item3, false);
                        // The header text comes from the "PathLengthHeader" language entry with
                        // the unit name inserted as its argument.
                        tvp.PathNameHeader = mLanguage.FormatText("PathLengthHeader", new object[] { PathUnitName });

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$VParameter$VoSLowLimit", i), "VOSLowLimit", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$VParameter$VoSHighLimit", i), "VOSHighLimit", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$VParameter$VoGrawLowLimit", i), "VOGLowLimit", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$VParameter$VoGrawHighLimit", i), "VOGHighLimit", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$SNRLimit", i), "SNRLimit", Meter, tvp, ptm, true);
                        // The measure sample rate key is fixed to I01, so every instance tab shows
                        // instance 1's value.
                        AddParameterToTabView("MeasAppl$I01$Parameter$DSP$MeasureSR", "MeasureSampleRate", Meter, tvp, ptm, true);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$VParameter$MaxTTimeStdDev", i), "TTimeSTDev", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$VParameter$MinPerformance", i), "MinPerformance", Meter, tvp, ptm, false);
                        // Like the sample rate, the measure cycle always reads instance 1's item.
                        AddParameterToTabView("MeasAppl$I01$Parameter$DSP$MeasureCycle", "MeasureCycle", Meter, tvp, ptm, true);

                        // Six profile rows, each with the axial, swirl, HSquare and custom items
                        // at the same 1-based index. For example, a = 5 reads Axial_6, Swirl_6,
                        // HSquare_6 and Custom_6.
                        tvp.ProfileParameters = new List<Tuple<int, ParmItem, ParmItem, ParmItem, ParmItem>>();
                        for (int a = 0; a < 6; a++)
                        {
                            Tuple<int, ParmItem, ParmItem, ParmItem, ParmItem> tup = new Tuple<int, ParmItem, ParmItem, ParmItem, ParmItem>(a + 1, UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$ProfParameter$AxialProf$Axial_{1}", i, a + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$ProfParameter$SwirlProf$Swirl_{1}", i, a + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$ProfParameter$HSquareProf$HSquare_{1}", i, a + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$ProfParameter$CustomProf$Custom_{1}", i, a + 1), Meter, ptm));

                            tvp.ProfileParameters.Add(tup);

                        }

                        // Correction settings. The calls with a tree name ("MeasAppl") use the
                        // overload without the trailing flag, the same way the mode and on/off
                        // items below are added.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$AdjustFactor", i), "AdjustFactor", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$k_adjust_fwd", i), "AdjustFactorFwd", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$k_adjust_rev", i), "AdjustFactorRev", Meter, tvp, ptm, false);

                        // The low-flow threshold and the low-pressure mode and threshold are added
                        // in this order under their own view keys.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowFlowThres", i), "LowFlowCutOff", Meter, tvp, ptm, false);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowPressMode", i), "LowPressMode", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowPressThres", i), "LowPressureCutoff", Meter, tvp, ptm, false);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$Voffsetcorr", i), "VOffsetOnOff", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$V_offset", i), "VOffset", Meter, tvp, ptm, false);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$Linearization", i), "LinearizationOnOff", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinMode", i), "LinearizationMode", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$BiDirectionCalibration", i), "BiDirectionalLinear", "MeasAppl", Meter, tvp, ptm);

                        // Forward and reverse linearization tables with ten points each. Every row
                        // pairs a value item with an error item, for example ft = 9 gives
                        // Fwd_10$FwdVal and Fwd_10$FwdError.
                        tvp.LinearizatonForward = new List<Tuple<int, ParmItem, ParmItem>>();
                        tvp.LinearizationReverse = new List<Tuple<int, ParmItem, ParmItem>>();
                        for (int ft = 0; ft < 10; ft++)
                        {
                            Tuple<int, ParmItem, ParmItem> fwd = new Tuple<int, ParmItem, ParmItem>(ft + 1, UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinFwd$Fwd_{1}$FwdVal", i, ft + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinFwd$Fwd_{1}$FwdError", i, ft + 1), Meter, ptm));
                            Tuple<int, ParmItem, ParmItem> rev = new Tuple<int, ParmItem, ParmItem>(ft + 1, UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinRev$Rev_{1}$RevVal", i, ft + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinRev$Rev_{1}$RevError", i, ft + 1), Meter, ptm));

                            tvp.LinearizatonForward.Add(fwd);
                            tvp.LinearizationReverse.Add(rev);
                        }

                        // Polynomial coefficients b0 to b2 go through AddParameterToTabView, while
                        // the PolyLinMin and PolyLinMax limits go through AddParamTabView, which
                        // takes ptm before tvp.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b0", i), "LinearPolyFwdb0", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b1", i), "LinearPolyFwdb1", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b2", i), "LinearPolyFwdb2", Meter, tvp, ptm, false);
                        AddParamTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$PolyLinMin", i), "LinearPolyFwdMin", ptm, tvp);
                        AddParamTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$PolyLinMax", i), "LinearPolyFwdMax", ptm, tvp);

                        // The reverse polynomial mirrors the forward one, with the same helper
                        // split between coefficients and limits.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b0", i), "LinearPolyRevb0", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b1", i), "LinearPolyRevb1", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b2", i), "LinearPolyRevb2", Meter, tvp, ptm, false);
                        AddParamTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$PolyLinMin", i), "LinearPolyRevMin", ptm, tvp);
                        AddParamTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$PolyLinMax", i), "LinearPolyRevMax", ptm, tvp);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$CalParameter$CombiMethod", i), "CombinationMode", "MeasAppl", Meter, tvp, ptm);

                        // Only weighting factors that exist in the tree get a row. The label
                        // follows ft and not the row position, so if Wf_3 is missing, Wf_4 still
                        // gets "D Cu" as the third row.
                        tvp.WeightingFactors = new List<Tuple<string, ParmItem>>();
                        for (int ft = 0; ft < 6; ft++)
                        {
                            string factor = string.Format("MeasAppl$I0{0}$Parameter$CalParameter$WFactors$Wf_{1}", i, ft + 1);

                            if (ptm.Listofparmitems.ContainsKey(factor))
                            {
                                Tuple<string, ParmItem> tup = new Tuple<string, ParmItem>(labels[ft], UpdateParmItemWithViewData(factor, Meter, ptm));
                                tvp.WeightingFactors.Add(tup);
                            }
                        }

                        // Up to four FT factors, labelled C1 to C4 by their index, again only
                        // where the key exists in the tree.
                        tvp.FTFactors = new List<Tuple<string, ParmItem>>();
                        for (int ft = 0; ft < 4; ft++)
                        {
                            string factor = string.Format("MeasAppl$I0{0}$Parameter$CalParameter$FTFactors$Cf_{1}", i, ft + 1);
                            if (ptm.Listofparmitems.ContainsKey(factor))
                            {
                                Tuple<string, ParmItem> tup = new Tuple<string, ParmItem>(string.Format("C{0}", ft + 1), UpdateParmItemWithViewData(factor, Meter, ptm));
                                tvp.FTFactors.Add(tup);
                            }
                        }

                        // Wet gas filter settings. The standard deviation limit goes through
                        // AddParamTabView, the ratio limits through AddParameterToTabView.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$WGFMode", i), "WetGasFilterMode", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoSRatioLimit", i), "WetGasFilterVOSRatioLimit", Meter, tvp, ptm, false);
                        AddParamTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoSStdDevLimit", i), "WetGasFilterStdRatioLimit", ptm, tvp);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioLimit", i), "WetGasFilterVOGRatioLimit", Meter, tvp, ptm, false);

                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$LPF$LPFMode", i), "LowPassFilterMode", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$LPF$Sensitivity", i), "LowPassThres", Meter, tvp, ptm, false);

                        // One VoG ratio offset per path type, 1 to 4, each under its own numbered
                        // view key.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_1", i), "WetGasFilterVOGRatioPath_1", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_2", i), "WetGasFilterVOGRatioPath_2", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_3", i), "WetGasFilterVOGRatioPath_3", Meter, tvp, ptm, false);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_4", i), "WetGasFilterVOGRatioPath_4", Meter, tvp, ptm, false);

                        // The on/off switch is per instance, but the GeomCorr mode, pressure,
                        // temperature and material constants below always read the I01 entry.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$Correction$GeometryCorr", i), "GeomertyCorrectionOnOff", "MeasAppl", Meter, tvp, ptm);
                        AddParameterToTabView("GeomCorr$I01$Parameter$GeomCorr_Mode", "GeometryCorrectionMode", "GeomCorr", Meter, tvp, ptm);
                        AddParamTabView("GeomCorr$I01$Parameter$Pressure", "GeometryPressure", ptm, tvp);
                        AddParamTabView("GeomCorr$I01$Parameter$Temperature", "GeometryTemperature", ptm, tvp);
                        AddParameterToTabView("GeomCorr$I01$Parameter$WallThickness", "GeometryWallThickness", Meter, tvp, ptm, false);
                        AddParameterToTabView("GeomCorr$I01$Parameter$BodyYoungMod", "GeometryBodyYoungMod", Meter, tvp, ptm, false);
                        AddParameterToTabView("GeomCorr$I01$Parameter$BodyThExpCoef", "GeomBodyBodyThermExpCoeff", Meter, tvp, ptm, false);
                        AddParameterToTabView("GeomCorr$I01$Parameter$PoissonRatio", "GeometryPoissonRatio", Meter, tvp, ptm, false);
                        // The k_geometry inputs A to D, the combined value and the status are read
                        // from the instance's own USM_GeomCorrInput branch through the result
                        // helper.
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_A", i), "KGeomInputA", Meter, tvp, ptm, true);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_B", i), "KGeomInputB", Meter, tvp, ptm, true);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_C", i), "KGeomInputC", Meter, tvp, ptm, true);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_D", i), "KGeomInputD", Meter, tvp, ptm, true);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry", i), "KGeomInput", Meter, tvp, ptm, true);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$Status", i), "KGeomStatus", Meter, tvp, ptm, true);

                        // The density and viscosity mode and static values come from the single
                        // DensVisc I01 entry for every instance.
                        AddParameterToTabView("DensVisc$I01$Parameter$DensVisc_Mode", "DensViscMode", "DensVisc", Meter, tvp, ptm);
                        AddResultParameterToTabView("DensVisc$I01$Parameter$Density_static", "DensityStatic", Meter, tvp, ptm, false);
                        AddResultParameterToTabView("DensVisc$I01$Parameter$Viscos_static", "ViscosityStatic", Meter, tvp, ptm, false);

                        // In either meter status, the same four display keys are mapped to the
                        // Tags entries for the DensVisc viscosity, density, temperature and
                        // pressure outputs.
                        if (Meter.Status != PrireRia.Meters.Meter.MeterStatus.Online)
                        {
                            tvp.LiveValues.Add("LiveViscosity", Tags["DensVisc$I01$Output$Viscosity$Val"]);
                            tvp.LiveValues.Add("LiveDensity", Tags["DensVisc$I01$Output$Density$Val"]);
                            tvp.LiveValues.Add("LiveTemperature", Tags["DensVisc$I01$Output$T$Val"]);
                            tvp.LiveValues.Add("LivePressure", Tags["DensVisc$I01$Output$p$Val"]);
                        }
                        else
                        {
                            tvp.LiveValues.Add("LiveViscosity", Tags["DensVisc$I01$Output$Viscosity$Val"]);
                            tvp.LiveValues.Add("LiveDensity", Tags["DensVisc$I01$Output$Density$Val"]);
                            tvp.LiveValues.Add("LiveTemperature", Tags["DensVisc$I01$Output$T$Val"]);
                            tvp.LiveValues.Add("LivePressure", Tags["DensVisc$I01$Output$p$Val"]);
                        }

                        // The pressure and temperature mode, with static pressure and temperature,
                        // also come from the I01 DensVisc entry.
                        AddParameterToTabView("DensVisc$I01$Parameter$pT_Mode", "PressureTempMode", "DensVisc", Meter, tvp, ptm);
                        AddParameterToTabView("DensVisc$I01$Parameter$p_static", "StaticPressure", Meter, tvp, ptm, false);
                        AddParameterToTabView("DensVisc$I01$Parameter$T_static", "StaticTemp", Meter, tvp, ptm, false);

                        // These density and viscosity inputs are per instance, read from the
                        // instance's USM_DensViscInput branch as result items.
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$p_actual", i), "DensViscPressure", Meter, tvp, ptm, false);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$T_actual", i), "DensViscTemp", Meter, tvp, ptm, false);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$Density", i), "DensViscDensity", Meter, tvp, ptm, false);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$Viscosity", i), "DensViscViscosity", Meter, tvp, ptm, false);
                        AddResultParameterToTabView(string.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$Status", i), "DensViscStatus", Meter, tvp, ptm, false);

                        // Per-instance DSP settings for frequency range, pulse counts and
                        // repetitions.
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BStartFreq", i), "CMBStartFreq", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BStopFreq", i), "CMBStopFreq", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumSBPulses", i), "CMBNumSBPulses", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumFreq", i), "CMBNumFreq", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumTransFreq", i), "CMBNumTransFreq", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumCMBPulses", i), "CMBNumPulses", Meter, tvp, ptm, true);
                        AddParameterToTabView(string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumRepetit", i), "CMBNumRepetion", Meter, tvp, ptm, true);

                        // Eight gain rows are built whatever the path count. Each label comes from
                        // the "PathVar" language entry with the 1-based row number. The gain value
                        // items are passed "0.00" as an extra argument, which the mode item is
                        // not.
                        tvp.GainValues = new List<Tuple<string, ParmItem, ParmItem, ParmItem>>();
                        for (int gv = 0; gv < 8; gv++)
                        {
                            Tuple<string, ParmItem, ParmItem, ParmItem> tup = new Tuple<string, ParmItem, ParmItem, ParmItem>(mLanguage.FormatText("PathVar", new object[] { gv + 1 }), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$GainMode$GainMode_{1}", i, gv + 1), Meter, ptm), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$GainValue$Path_{1}$GainValue_A", i, gv + 1), Meter, ptm, "0.00"), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$GainValue$Path_{1}$GainValue_B", i, gv + 1), Meter, ptm, "0.00"));

                            // Only instance 1 sets up shared update for gain items, as the comment
                            // at the signal loop explains for signal items.
                            if (tvp.Instance == 1)
                            {
                                SetupSharedUpdate(tup.Item2);
                                SetupSharedUpdate(tup.Item3);
                                SetupSharedUpdate(tup.Item4);
                            }

                            tvp.GainValues.Add(tup);
                        }

                        // One signal row per path, labelled from the path layout. The detect
                        // method, inverted-signal and zero-cross items use the overload that takes
                        // "MeasAppl", and every item gets the instance number as its last
                        // argument.
                        tvp.SignalValues = new List<SignalParameters>();
                        for (int sv = 0; sv < tvp.NumPaths; sv++)
                        {
                            SignalParameters sp = new SignalParameters(pathConfigs.Paths[sv].PathLabel, UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$DetectThresh$DetectThresh_{1}", i, sv + 1), Meter, ptm, string.Empty, true, i), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$DetectCrit$DetectCrit_{1}", i, sv + 1), Meter, ptm, string.Empty, true, i), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$DetectMethod$DetectMethod_{1}", i, sv + 1), Meter, "MeasAppl", ptm, string.Empty, true, i), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$InvertedSig$InvertedSig_{1}", i, sv + 1), Meter, "MeasAppl", ptm, string.Empty, true, i), UpdateParmItemWithViewData(string.Format("MeasAppl$I0{0}$Parameter$DSP$ZeroCross$ZeroCross_{1}", i, sv + 1), Meter, "MeasAppl", ptm, string.Empty, true, i));

                            // Only the first instance needs to update the shared parameters. The other instances treat them as Shared
                            if (tvp.Instance == 1)
                            {
                                SetupSharedUpdate(sp.DetectionThresholdPi);
                                SetupSharedUpdate(sp.DetectionCriteriaPi);
                                SetupSharedUpdate(sp.DetectionMethodPi);
                                SetupSharedUpdate(sp.InvertedPi);
                                SetupSharedUpdate(sp.ZeroCrossPi);
                            }

                            tvp.SignalValues.Add(sp);
                        }

                        // Created empty before the gas component calls, which each receive tvp and
                        // ptm in the fixed order of the lines below.
                        tvp.GasComp = new List<Tuple<string, ParmItem, ParmItem>>();
                        AddGasComp("CH4", ptm, tvp);
                        AddGasComp("N2", ptm, tvp);
                        AddGasComp("CO2", ptm, tvp);
                        AddGasComp("C2", ptm, tvp);
                        AddGasComp("C3", ptm, tvp);
                        AddGasComp("H2O", ptm, tvp);
                        AddGasComp("H2S", ptm, tvp);
                        AddGasComp("H2", ptm, tvp);
                        AddGasComp("CO", ptm, tvp);
                        AddGasComp("O2", ptm, tvp);
                        AddGasComp("iC4", ptm, tvp);
                        AddGasComp("nC4", ptm, tvp);
                        AddGasComp("iC5", ptm, tvp);
                        AddGasComp("nC5", ptm, tvp);
                        AddGasComp("nC6", ptm, tvp);
                        AddGasComp("nC7", ptm, tvp);
                        AddGasComp("nC8", ptm, tvp);
                        AddGasComp("nC9", ptm, tvp);
                        AddGasComp("nC10", ptm, tvp);
                        AddGasComp("He", ptm, tvp);
                        AddGasComp("Arg", ptm, tvp);

                        // Frequency output channels 1 and 2 always read the NGQIO I01
                        // configuration. Channel 1 also adds its PhP parameter and MImp result.
                        AddParameterTreeItemToTabView("NGQIO$I01$IOC$FreqOutCh1", "FrequencyCh1", Meter, tvp, ptm);
                        AddParameterToTabView("NGQIO$I01$IOC$FreqOutCh1$FOut$PhP", "Freq1Php", Meter, tvp, ptm, false);
                        AddResultParameterToTabView("NGQIO$I01$IOC$FreqOutCh1$FOut$MImp", "Freq1Imp", Meter, tvp, ptm, false);
                        AddParameterTreeItemToTabView("NGQIO$I01$IOC$FreqOutCh2", "FrequencyCh2", Meter, tvp, ptm);

                        // Reached only if every step for this instance succeeded, so a tab is
                        // never added half built.
                        pViewCollection.Add(tvp);
                    }
                    catch (Exception ex)
                    {
                        // Logged with an empty message, and the loop continues with the next
                        // instance.
                        Utils.WriteException(ex, "");
                    }
                }

                // Assigned even when no instance was built, in which case an empty collection
                // replaces the earlier one.
                ParameterViewCollection = pViewCollection;
            }
            catch (Exception ex)
            {
                // The same logging as the per-instance handler, for failures before or around the
                // loop.
                Utils.WriteException(ex, "");
            }
        }
        #endregion
    }
}
