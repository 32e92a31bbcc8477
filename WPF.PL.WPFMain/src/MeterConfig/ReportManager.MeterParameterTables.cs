/*
 * Builds the per-instance parameter tables of a meter configuration PDF report. Each method reads
 * parameter items from the shared ParmTreeManager by '$'-separated keys and appends iTextSharp
 * cells to a PdfPTable that the caller creates. The keys are built from the 1-based meter instance
 * index i and, where needed, a 1-based path or coefficient number. Cells are appended row by row,
 * so each method must add exactly as many cells per row as the caller's table has columns, or
 * later cells shift into the wrong columns. ComModeStatus is separate from the tables: it names
 * what occupies a serial port, checking U_DATA settings, then TwinSonic, then each Modbus
 * instance.
 */
using System;
using System.IO;
using System.Windows;
using PrireRia;
using Midafen.Languages;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Windows.Threading;
using System.IO.Packaging;
using iTextSharp.text.pdf.draw;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig {
	public partial class ReportManager {


		/// <summary>
		/// Returns the localized "Unassigned" text unless some function of meter instance i is
		/// bound to COM port number comport. A binding is found by comparing an item's Dr to the
		/// port path, for example comport=2 gives "NGQIO.I01.COM2.COM.ComPort". The assigned flag
		/// makes the earliest match win: the TwinSonic and Modbus checks run only while nothing has
		/// matched. Three key layouts are tried in turn, depending on which parameter keys exist
		/// for this instance.
		/// </summary>
		private static string ComModeStatus(int i, int comport) {
			var modestatusstring = mLanguage.GetText("Unassigned");
			bool assigned = false;
			int afbcount;
			// With i=1 this key is "MeasAppl$I01$Parameter$U_DATA$ComPort". If it exists, a single
			// U_DATA ComPort item decides the binding.
			if (ParmTreeManager.Listofparmitems.ContainsKey(String.Format("MeasAppl$I0{0}$Parameter$U_DATA$ComPort", i))) {
				var comportpath = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$U_DATA$ComPort", i)];
				var uDataMode = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$U_DATA$U_DATAMode", i)];
				if (comportpath.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
					// The mode's enum list is loaded before GetEnumValue, which is passed the same
					// item, turns the raw Val into display text.
					ParmTreeManager.LoadParameterEnums(uDataMode, "MeasAppl.U_DATA_MODE_T");
					// An off mode leaves the port unassigned, so the TwinSonic and Modbus checks
					// below can still claim it.
					if (uDataMode.Val != "U_DATA_MODE_T_U_DATA_OFF_LR") {
						modestatusstring = Utils.GetEnumValue(ParmTreeManager, uDataMode);
						assigned = true;
					}
				}
			} else if (ParmTreeManager.Listofparmitems.ContainsKey(String.Format("MeasAppl$I0{0}$Communication$ComPort1", i))) {
				var uDataMode = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$U_DATA$U_DATAMode", i)];
				var communication1 = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Communication$ComPort1", i)];
				var communication2 = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Communication$ComPort2", i)];
				if (communication1.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
					ParmTreeManager.LoadParameterEnums(uDataMode, "MeasAppl.U_DATA_MODE_T");
					if (uDataMode.Val != "U_DATA_MODE_T_U_DATA_OFF_LR") {
						modestatusstring = Utils.GetEnumValue(ParmTreeManager, uDataMode);
						assigned = true;
					}
				} else if (communication2.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
					ParmTreeManager.LoadParameterEnums(uDataMode, "MeasAppl.U_DATA_MODE_T");
					if (uDataMode.Val != "U_DATA_MODE_T_U_DATA_OFF_LR") {
						modestatusstring = Utils.GetEnumValue(ParmTreeManager, uDataMode);
						assigned = true;
					}
				}
			} else {
				// Fallback layout: its keys are read without a ContainsKey check.
				var uDataMode = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$U_DATA$U_DATAMode", i)];
				var communication1 = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$Communication$ComPort1", i)];
				var communication2 = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$Communication$ComPort2", i)];
				// Either port may match. Here the mode's UserVal is taken as is, with no
				// comparison against the off value, so a match always counts as assigned.
				if (communication1.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport) || communication2.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
					modestatusstring = uDataMode.UserVal;
					assigned = true;
				}
			}

			// Presence is tested in Listofparmtreeitems (the TwinSonic node), while the ComPort
			// and Mode items themselves are then read from Listofparmitems.
			if (!assigned && ParmTreeManager.Listofparmtreeitems.ContainsKey(String.Format("MeasAppl$I0{0}$Parameter$TwinSonic", i))) {
				var twinsonicport = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$ComPort", i)];
				var twinsonicmode = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$Mode", i)];
				if (twinsonicport.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
					ParmTreeManager.LoadParameterEnums(twinsonicmode, "MeasAppl.TWINSONIC_MODE_T");
					// An off TwinSonic mode does not claim the port, even when its ComPort points
					// at it.
					if (twinsonicmode.Val != "TWINSONIC_MODE_T_TWINSONIC_OFF_LR") {
						modestatusstring = mLanguage.GetText("TwinSonic");
						assigned = true;
					}
				}
			}

			// Modbus instances are numbered 1..afbcount. With a count of zero the loop does not
			// run and the earlier result stands.
			afbcount = ParmTreeManager.AFBCountByName("Modbus");
			for (int j = 1; j <= afbcount; j++) {
				// After a match the remaining iterations do nothing, so the lowest-numbered
				// matching Modbus instance is reported, for example "Modbus 2".
				if (!assigned) {
					// Both serial-port key variants are checked for each instance. If both point
					// at this port, the second check writes the same "Modbus j" text again.
					if (ParmTreeManager.Listofparmitems.ContainsKey(String.Format("Modbus$I0{0}$cmode$PSV$mode$SERS$port", j))) {
						var modbussersport = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("Modbus$I0{0}$cmode$PSV$mode$SERS$port", j)];
						if (modbussersport.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
							modestatusstring = String.Format("Modbus {0}", j);
							assigned = true;
						}
					}
					if (ParmTreeManager.Listofparmitems.ContainsKey(String.Format("Modbus$I0{0}$cmode$ACT$mode$SERM$port", j))) {
						var modbusclisersport = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("Modbus$I0{0}$cmode$ACT$mode$SERM$port", j)];
						if (modbusclisersport.Dr == String.Format("NGQIO.I01.COM{0}.COM.ComPort", comport)) {
							modestatusstring = String.Format("Modbus {0}", j);
							assigned = true;
						}
					}
				}
			}
			// Returns localized text, an enum display value, a raw UserVal, or a "Modbus j"
			// string, depending on which check matched.
			return modestatusstring;
		}

		#region Twin sonic table

		/// <summary>
		/// Always writes the Mode row. When the mode is not off, the rows that follow depend on the
		/// transport. RS232 adds only ComPort; every other non-off mode adds TCPPort and
		/// TwinMeterTCPAddress. TokenTimeout and MeasPerCycle come last. This gives 4 rows for
		/// RS232, 5 for the other modes and 1 when off.
		/// </summary>
		private static void CreateTwinSonicTable(int i, PdfPTable twinsonictable) {
			var twinsonicmode = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$Mode", i)];
			if (twinsonicmode.Val != "TWINSONIC_MODE_T_TWINSONIC_OFF_LR") {
				CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$Mode", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
				// Only the exact RS232 value selects the serial row; any other non-off value falls
				// to the TCP rows.
				if (twinsonicmode.Val == "TWINSONIC_MODE_T_TWINSONIC_RS232_LR") {
					CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$ComPort", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
				} else {
					CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$TCPPort", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
					CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$TwinMeterTCPAddress", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
				}
				CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$TokenTimeout", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
				CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$MeasPerCycle", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			} else {
				// The off branch repeats the first Mode row so the section is never empty.
				CreateLabelValue(twinsonictable, String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$Mode", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			}
		}

		#endregion

		#region Adjustment table

		/// <summary>
		/// Writes adjustment and low-cut parameters for instance i. Every CreateLabelValue call is
		/// followed by exactly one more cell, either the unit or the emptyheader placeholder. This
		/// keeps the unit column aligned for AdjustFactor and Voffsetcorr, which get no unit cell.
		/// </summary>
		private static void CreateAdjustmentTable(int i, Paragraph emptyheader, PdfPTable adjusttable) {
			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$AdjustFactor", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			// Placeholder in the unit column; without it, the next label would fall into this row.
			adjusttable.AddCell(emptyheader);
			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$k_adjust_fwd", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$k_adjust_fwd", i), string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$k_adjust_rev", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$k_adjust_rev", i), string.Empty, standardheightdiff, 0, 10);

			// The low-cut thresholds follow the same label, value and unit pattern.
			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowFlowThres", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowFlowThres", i), string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowPressThres", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$LowCutConfig$LowPressThres", i), string.Empty, standardheightdiff, 0, 10);

			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$Voffsetcorr", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			adjusttable.AddCell(emptyheader);
			CreateLabelValue(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$V_offset", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(adjusttable, String.Format("MeasAppl$I0{0}$Parameter$Correction$V_offset", i), string.Empty, standardheightdiff, 0, 10);
		}

		#endregion


		#region Detection Settings
		/// <summary>
		/// Six-column table: a header row, then one row per path of sub-meter i. SubMeters is
		/// indexed from 0 and i from 1, so i=1 reads SubMeters[0]. The path loop index p is 0-based
		/// while the keys use p+1, so i=1, p=0 reads "...ZeroCross$ZeroCross_1". The row count
		/// follows the meter's configured paths, not a fixed number.
		/// </summary>
		private static void CreateDetectionSettingsTable(Meter meter, int i, PdfPTable detectionsettingstable) {
			//table header
			Paragraph labelheader1 = new Paragraph(mLanguage.GetText("Path")) { Font = { Size = 8 }, Alignment =  2 };
			// Bold is set on the paragraph's font after construction, on top of the size 8 from
			// the initializer.
			labelheader1.Font.SetStyle(Font.BOLD);
			// Only the first column uses an explicit borderless PdfPCell. The other header cells
			// are added from bare Paragraphs and take the table's default cell settings.
			detectionsettingstable.AddCell(new PdfPCell(labelheader1) { HorizontalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER });

			Paragraph labelheader2 = new Paragraph(mLanguage.GetText("ZeroCross")) { Font = { Size = 8 }, Alignment = Element.ALIGN_RIGHT };
			labelheader2.Font.SetStyle(Font.BOLD);
			detectionsettingstable.AddCell(labelheader2);

			Paragraph labelheader3 = new Paragraph(mLanguage.GetText("Inverted")) { Font = { Size = 8 }, Alignment = Element.ALIGN_RIGHT };
			labelheader3.Font.SetStyle(Font.BOLD);
			detectionsettingstable.AddCell(labelheader3);

			Paragraph labelheader4 = new Paragraph(mLanguage.GetText("DetecThresholdPer")) { Font = { Size = 8 }, Alignment = Element.ALIGN_RIGHT };
			labelheader4.Font.SetStyle(Font.BOLD);
			detectionsettingstable.AddCell(labelheader4);

			Paragraph labelheader5 = new Paragraph(mLanguage.GetText("DetecMethod")) { Font = { Size = 8 }, Alignment = Element.ALIGN_RIGHT };
			labelheader5.Font.SetStyle(Font.BOLD);
			detectionsettingstable.AddCell(labelheader5);

			Paragraph labelheader6 = new Paragraph(mLanguage.GetText("DetecCriteriaPer")) { Font = { Size = 8 }, Alignment = Element.ALIGN_RIGHT };
			labelheader6.Font.SetStyle(Font.BOLD);
			detectionsettingstable.AddCell(labelheader6);

			//loop through paths
			for (int p = 0; p < meter.SubMeters[i - 1].PathConfigurations.Paths.Count; p++) {
				//Create Label column cell
				Paragraph labelcol1 = new Paragraph(meter.SubMeters[i - 1].PathConfigurations.Paths[p].PathLabel) {Font = {Size = 8}};
				// The path label comes from the meter's path configuration, not from the parameter
				// tree.
				detectionsettingstable.AddCell(new PdfPCell(labelcol1) {HorizontalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER});
				//Create zerocross
				Paragraph zerocross = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$ZeroCross$ZeroCross_{1}", i, p + 1))) { Font = { Size = 8 } };
				detectionsettingstable.AddCell(zerocross);
				
				//Create inverted
				Paragraph inverted = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$InvertedSig$InvertedSig_{1}", i, p + 1))) { Font = { Size = 8 }, Alignment =  2 };
				detectionsettingstable.AddCell(inverted);
				
				//Create detection threshold
				Paragraph detectionthresh = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$DetectThresh$DetectThresh_{1}", i, p + 1))) { Font = { Size = 8 }, Alignment =  2 };
				detectionsettingstable.AddCell(detectionthresh);
				
				//Create detectionmethod
				Paragraph detectionmethod = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$DetectMethod$DetectMethod_{1}", i, p + 1))) { Font = { Size = 8 }, Alignment =  2 };
				detectionsettingstable.AddCell(detectionmethod);
				
				//Create detectcriteria
				Paragraph detectcriteria = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$DetectCrit$DetectCrit_{1}", i, p + 1))) { Font = { Size = 8 }, Alignment =  2 };
				detectionsettingstable.AddCell(detectcriteria);
			}

		}
		#endregion

		#region Profile correction coeefficients

		/// <summary>
		/// Four-column table of profile correction coefficients. After the header row come exactly
		/// six rows, P1 to P6, for every instance, whatever the meter's path count. Row c reads
		/// Axial_c, Swirl_c and Custom_c, so c=3 reads "...AxialProf$Axial_3".
		/// </summary>
		private static void CreateProfileCorrTable(int i, PdfPTable profilecortable) {
			Paragraph labelheader1 = new Paragraph(mLanguage.GetText("Coefficient")) {Font = {Size = 10}};
			profilecortable.AddCell(new PdfPCell(labelheader1) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
			Paragraph labelheader2 = new Paragraph(mLanguage.GetText("Axial")) {Font = {Size = 10}};
			profilecortable.AddCell(new PdfPCell(labelheader2) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
			Paragraph labelheader3 = new Paragraph(mLanguage.GetText("Swirl")) { Font = { Size = 10 } };
			profilecortable.AddCell(new PdfPCell(labelheader3) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
			Paragraph labelheader4 = new Paragraph(mLanguage.GetText("Custom")) { Font = { Size = 10 } };
			profilecortable.AddCell(new PdfPCell(labelheader4) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
			// The loop runs from 1 to 6 inclusive, and c goes straight into both the "P{c}" label
			// and the key suffixes.
			for (int c = 1; c <= 6; c++) {
				//Create P column cell
				Paragraph labelcol1 = new Paragraph(String.Format("P{0}", c)) {Font = {Size = 10}};
				profilecortable.AddCell(new PdfPCell(labelcol1) { HorizontalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER });
				//Create Axial column cell
				Paragraph axial = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$ProfParameter$AxialProf$Axial_{1}", i, c))) {Font = {Size = 10}};
				profilecortable.AddCell(new PdfPCell(axial) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });
				//Create swirl column cell
				Paragraph swirl = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$ProfParameter$SwirlProf$Swirl_{1}", i, c))) { Font = { Size = 10 } };
				profilecortable.AddCell(new PdfPCell(swirl) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });
				//Create Custom column cell
				Paragraph custom = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$ProfParameter$CustomProf$Custom_{1}", i, c))) { Font = { Size = 10 } };
				profilecortable.AddCell(new PdfPCell(custom) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });
			}
		}
		#endregion

		#region Density Viscosity
		/// <summary>
		/// Writes density and viscosity settings from the fixed instance I01. Unlike the other
		/// tables, the meter instance index has no effect here. Each of the six parameters takes a
		/// label, value and unit group of cells.
		/// </summary>
		private static void CreateDensViscTable(PdfPTable densvsictable) {

			CreateLabelValue(densvsictable, "DensVisc$I01$Parameter$DensVisc_Mode", string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(densvsictable, "DensVisc$I01$Parameter$DensVisc_Mode", string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(densvsictable, "DensVisc$I01$Parameter$Density_static", string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(densvsictable, "DensVisc$I01$Parameter$Density_static", string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(densvsictable, "DensVisc$I01$Parameter$Viscos_static", string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(densvsictable, "DensVisc$I01$Parameter$Viscos_static", string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(densvsictable, "DensVisc$I01$Parameter$pT_Mode", string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(densvsictable, "DensVisc$I01$Parameter$pT_Mode", string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(densvsictable, "DensVisc$I01$Parameter$T_static", string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(densvsictable, "DensVisc$I01$Parameter$T_static", string.Empty, standardheightdiff, 0, 10);
			CreateLabelValue(densvsictable, "DensVisc$I01$Parameter$p_static", string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(densvsictable, "DensVisc$I01$Parameter$p_static", string.Empty, standardheightdiff, 0, 10);
		}
		#endregion

		#region Gain Table

		/// <summary>
		/// Four cells per row for exactly eight paths: a generated "Path p" label, the gain mode,
		/// then gain values A and B. The eight rows are written regardless of how many paths the
		/// meter has.
		/// </summary>
		private static void CreateGainTable(int i, Paragraph emptyheader, PdfPTable gaintable) {
			for (int p = 1; p <= 8; p++) {
				// The row label is built from the loop number rather than taken from the meter's
				// path labels.
				gaintable.AddCell(new Paragraph(String.Format("Path {0}", p)) {Font = {Size = 10}});

				string gainmode = GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$GainMode$GainMode_{1}", i, p));
				// Only the exact string "1" shows as MANUAL. Any other value, including an empty
				// one, shows as AUTOMATIC.
				if (gainmode == "1") {
					gainmode = mLanguage.GetText("MANUAL");
				} else {
					gainmode = mLanguage.GetText("AUTOMATIC");
				}
				Paragraph gainmodevalue = new Paragraph(gainmode) { Font = { Size = 10 } };
				gaintable.AddCell(new PdfPCell(gainmodevalue) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });

				// Gain keys nest a Path_p level, for example i=1, p=2 gives
				// "...GainValue$Path_2$GainValue_A".
				string gainvalue1 = GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$GainValue$Path_{1}$GainValue_A", i, p));
				Paragraph gainvalue1field = new Paragraph(gainvalue1) { Font = { Size = 10 } };
				gaintable.AddCell(new PdfPCell(gainvalue1field) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });

				string gainvalue2 = GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$GainValue$Path_{1}$GainValue_B", i, p));
				Paragraph gainvalue2field = new Paragraph(gainvalue2) { Font = { Size = 10 } };
				gaintable.AddCell(new PdfPCell(gainvalue2field) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });
			}
		}

		#endregion
		#region Spoolpiece diameter
		/// <summary>
		/// Writes one row: the spool piece diameter of instance i with its unit.
		/// </summary>
		private static void CreateSpoolpieceDiameter(int i, PdfPTable spoolpiecediametertable) {
			CreateLabelValue(spoolpiecediametertable, String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$Diameter", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
			CreateUnit(spoolpiecediametertable, String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$Diameter", i), string.Empty, standardheightdiff, 0, 10);
		}
		#endregion
		#region Spoolpiece table

		/// <summary>
		/// Four columns: path label, path length, angle and receive delay, with one row per
		/// configured path of sub-meter i (SubMeters[i - 1]).
		/// </summary>
		private static void CreateSpoolPieceTable(Meter meter, int i, PdfPTable pathtable) {
			//get path length unit
			String unit = GetParmItemUnit(String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$Diameter", i));

			Paragraph labelheader1 = new Paragraph(mLanguage.GetText("Path")) { Font = { Size = 10 } };
			labelheader1.Font.SetStyle(Font.BOLD);
			pathtable.AddCell(new PdfPCell(labelheader1) { HorizontalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER });

			// The unit is passed as an argument to GetText so the localized header can include it.
			Paragraph labelheader2 = new Paragraph(mLanguage.GetText("PathLengthHeader", unit)) { Font = { Size = 10 } };
			labelheader2.Font.SetStyle(Font.BOLD);
			pathtable.AddCell(new PdfPCell(labelheader2) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });

			Paragraph labelheader3 = new Paragraph(mLanguage.GetText("AngleHeader")) { Font = { Size = 10 } };
			labelheader3.Font.SetStyle(Font.BOLD);
			pathtable.AddCell(new PdfPCell(labelheader3) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });

			Paragraph labelheader4 = new Paragraph(mLanguage.GetText("ReceiveDelay")) { Font = { Size = 10 } };
			labelheader4.Font.SetStyle(Font.BOLD);
			pathtable.AddCell(new PdfPCell(labelheader4) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });

			//loop through paths
			for (int p = 0; p < meter.SubMeters[i - 1].PathConfigurations.Paths.Count; p++) {
				//create path label
				Paragraph labelcol1 = new Paragraph(meter.SubMeters[i - 1].PathConfigurations.Paths[p].PathLabel) {Font = {Size = 10}};
				pathtable.AddCell(new PdfPCell(labelcol1) { HorizontalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER });

				//create path length
				Paragraph pathlength = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathLength$Path_{1}", i, p + 1))) { Font = { Size = 10 } };
				pathtable.AddCell(new PdfPCell(pathlength) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });


				//create path angle
				Paragraph pathangle = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathAngle$Path_{1}", i, p + 1))) { Font = { Size = 10 } };
				pathtable.AddCell(new PdfPCell(pathangle) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });


				//create path receive delay
				Paragraph receivedelay = new Paragraph(GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$DSP$ReceiveDelay$ReceiveDelay_{1}", i, p + 1))) { Font = { Size = 10 } };
				pathtable.AddCell(new PdfPCell(receivedelay) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER });
			}
		}
		#endregion

		#region DSP2 table

		/// <summary>
		/// Both DSP2 parts append to the same table, so the cells of DSP2Table1 come first in the
		/// PDF, followed by those of DSP2Table2.
		/// </summary>
		private static void CreateDSP2Table(int i, PdfPTable dsp2table) {
			DSP2Table1(i, dsp2table);
			DSP2Table2(i, dsp2table);
		}

		#endregion
	}
}
