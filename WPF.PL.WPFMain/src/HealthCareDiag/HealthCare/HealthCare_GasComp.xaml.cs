/*
 * Shows and edits a gas composition for a sonic meter: a list of components, each with a mole
 * percentage and a normalisation flag. Init must be called first; it sets Meter and Preferences
 * and builds the collection, either from the meter's parameter tree or from a composition the
 * caller passes in. Changes from text boxes, check boxes, file import, clearing, normalising,
 * collection changes and parameter updates all recalculate the mole sum and raise
 * GasCompositionUpdated. The Loaded and Unloaded handlers attach and detach the collection and
 * parameter-item handlers, using the list of items that InitGasComp subscribed.
 */
using Midafen.Languages;
using EvdeNia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using PrireRia;
using System.Windows.Interop;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    /// <summary>
    /// Interaction logic for HealthCare_GasComp.xaml
    /// </summary>
    public partial class HealthCare_GasComp : UserControl
    {
        /// <summary>
        /// Supplies localized texts for dialogs, file filters and labels.
        /// </summary>
        LanguageManager mLanguage;
        public ColGasComposition mGasComposition;
        public delegate void GasCompositionUpdatedHandler();
        public event GasCompositionUpdatedHandler GasCompositionUpdated;
        /// <summary>
        /// Only the two Remove helpers below change this list.
        /// </summary>
        public List<TagNameValue> tagNamesToSave = new List<TagNameValue>();
        /// <summary>
        /// Parameter items that InitGasComp subscribed to, kept so that Loaded and Unloaded can
        /// attach and detach GasCompValueUpdated on the same items.
        /// </summary>
        private List<ParmItem> subscribedGasCompItems = new List<ParmItem>();

        public HealthCare_GasComp()
        {
            InitializeComponent();

            // The "as" cast leaves mLanguage null if the resource is not a LanguageManagerEx;
            // every later GetText call then throws.
            mLanguage = this.FindResource("LangNew") as PrireRia.LanguageManagerEx;

        }


        /// <summary>
        /// Skipped in the designer. Handlers are removed before they are added, so a second Loaded
        /// does not attach GasCompValueUpdated twice to any item.
        /// </summary>
        public void HealthCare_GasComp_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                try
                {
                    if (mGasComposition != null)
                        mGasComposition.CollectionChanged += mGasComposition_CollectionChanged;
                    foreach (var item in subscribedGasCompItems)
                    {
                        item.ValueUpdate -= new ParmItem.ValueUpdated(GasCompValueUpdated);
                        item.ValueUpdate += new ParmItem.ValueUpdated(GasCompValueUpdated);
                    }
                }
                catch (Exception ex) { Utils.WriteException(ex, ""); }
            }

        }

        /// <summary>
        /// Reverses Loaded so that the collection and parameter items stop calling into this
        /// control while it is out of the visual tree.
        /// </summary>
        public void HealthCare_GasComp_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mGasComposition != null)
                    mGasComposition.CollectionChanged -= mGasComposition_CollectionChanged;
                foreach (var item in subscribedGasCompItems)
                    item.ValueUpdate -= new ParmItem.ValueUpdated(GasCompValueUpdated);
            }
            catch (Exception ex) { Utils.WriteException(ex, ""); }
        }


        /// <summary>
        /// Builds 21 tuples, each holding a component name, its mole-percent item (format "0.0000")
        /// and its normalisation item. Preferences is set here, and the import and save buttons
        /// depend on it.
        /// </summary>
        public void Init(SonicMeter meter, ColGasComposition gasComp = null)
        {
            Meter = meter;
            Preferences = meter.Preferences;

            List<Tuple<string, ParmItem, ParmItem>> gascomp = new List<Tuple<string, ParmItem, ParmItem>>();
            gascomp.Add(AddGasComp("CH4", Meter));
            gascomp.Add(AddGasComp("N2", Meter));
            gascomp.Add(AddGasComp("CO2", Meter));
            gascomp.Add(AddGasComp("C2", Meter));
            gascomp.Add(AddGasComp("C3", Meter));
            gascomp.Add(AddGasComp("H2O", Meter));
            gascomp.Add(AddGasComp("H2S", Meter));
            gascomp.Add(AddGasComp("H2", Meter));
            gascomp.Add(AddGasComp("CO", Meter));
            gascomp.Add(AddGasComp("O2", Meter));
            gascomp.Add(AddGasComp("iC4", Meter));
            gascomp.Add(AddGasComp("nC4", Meter));
            gascomp.Add(AddGasComp("iC5", Meter));
            gascomp.Add(AddGasComp("nC5", Meter));
            gascomp.Add(AddGasComp("nC6", Meter));
            gascomp.Add(AddGasComp("nC7", Meter));
            gascomp.Add(AddGasComp("nC8", Meter));
            gascomp.Add(AddGasComp("nC9", Meter));
            gascomp.Add(AddGasComp("nC10", Meter));
            gascomp.Add(AddGasComp("He", Meter));
            gascomp.Add(AddGasComp("Arg", Meter));


            // A caller's composition goes to the other overload, which still falls back to the
            // factory if that composition is empty.
            if (gasComp == null)
            {
                InitGasComp(gascomp);
            }
            else
            {
                InitGasComp(gasComp);
            }

        }

        /// <summary>
        /// The nested initializer sets NotifyUpdate on the mole-percent item, so that parameter
        /// path must exist in the tree; a null Item2 throws here.
        /// </summary>
        private Tuple<string, ParmItem, ParmItem> AddGasComp(string gasname, Meter Meter)
        {
            return new Tuple<string, ParmItem, ParmItem>(gasname,
                                           UpdateParmItemWithViewData("DensVisc$I01$Parameter$Components$" + gasname + "$Imp", Meter, Meter.ParmTreeManager, "0.0000")
                                           , UpdateParmItemWithViewData("DensVisc$I01$Parameter$Components$" + gasname + "$normalisation", Meter, Meter.ParmTreeManager, ""))
                                            { Item2 = { NotifyUpdate = true } };

        }

        /// <summary>
        /// Returns null when the path is missing or the entry is not a ParmItem. Otherwise it
        /// applies the display format, units and preferences, and enables the item.
        /// </summary>
        private ParmItem UpdateParmItemWithViewData(string parameterpath, Meter meter, ParmTreeManager ptm, string format = "")
        {
            ParmItem parmitem = null;

            if (ptm.Listofparmitems.ContainsKey(parameterpath))
            {
                parmitem = ptm.Listofparmitems[parameterpath] as ParmItem;

                if (parmitem != null)
                {
                    parmitem.StringFormat = format;
                    parmitem.Preferences = meter.Preferences;
                    parmitem.DefaultUnits = ptm.unitdefvalues;
                    parmitem.Version28 = meter.Version28;
                    parmitem.SonicUnits = meter.Units;
                    parmitem.Enabled = true;
                }
            }

            return parmitem;
        }


        /// <summary>
        /// Loads the default component list from GasComponents.xml in the meter configuration
        /// folder, then copies the meter's values into each component whose acronym matches. The
        /// aliases "Ar"/"Arg" and "C1"/"CH4" also count as matches.
        /// </summary>
        public void InitGasComp(List<Tuple<string, ParmItem, ParmItem>> gascomp)
        {
            string xmlpath = Utils.GetDevicesMeterConfigurationFolder("") + "\\GasComponents.xml";
            mGasComposition = ColGasComposition.GetDefaultGasComposition(xmlpath);
            foreach (var gascomponent in mGasComposition as Collection<ClsGasComponent>)
            {
                foreach (var gcomp in gascomp)
                {
                    if (gascomponent.ComponentAcronym == gcomp.Item1 ||
                        gascomponent.ComponentAcronym == "Ar" && gcomp.Item1 == "Arg" ||
                        gascomponent.ComponentAcronym == "C1" && gcomp.Item1 == "CH4")
                    {
                        double value;
                        // A mole value that does not parse leaves the component's default value
                        // and its parameter item unlinked, and the item is not subscribed.
                        if (Double.TryParse(gcomp.Item2.Val, out value))
                        {
                            gascomponent.MolPercentParmItem = gcomp.Item2;
                            // NotifyUpdate is off while MolPercent is assigned, then set back to
                            // true, so the flag ends up true whichever way the value was set.
                            gascomponent.MolPercentParmItem.NotifyUpdate = false;
                            gascomponent.MolPercent = value;
                            // Removing before adding keeps one GasCompValueUpdated handler per
                            // item, even when InitGasComp runs more than once.
                            gcomp.Item2.ValueUpdate -= new ParmItem.ValueUpdated(GasCompValueUpdated);
                            gcomp.Item2.ValueUpdate += new ParmItem.ValueUpdated(GasCompValueUpdated);
                            if (!subscribedGasCompItems.Contains(gcomp.Item2))
                                subscribedGasCompItems.Add(gcomp.Item2);
                            gascomponent.MolPercentParmItem.NotifyUpdate = true;
                        }
                        
                        // "true" in any letter case, or "1", gives Normalization 1; any other
                        // value, such as "0", gives 0. Both branches break, so each component
                        // takes only the first tuple it matches.
                        if (gcomp.Item3.Val.ToUpper() == "TRUE" || gcomp.Item3.Val == "1")
                        {
                            gascomponent.NormalizationParmItem = gcomp.Item3;
                            gascomponent.NormalizationParmItem.NotifyUpdate = false;
                            gascomponent.Normalization = 1;
                            gascomponent.NormalizationParmItem.NotifyUpdate = true;
                            break;
                        }
                        else
                        {
                            gascomponent.NormalizationParmItem = gcomp.Item3;
                            gascomponent.NormalizationParmItem.NotifyUpdate = false;
                            gascomponent.Normalization = 0;
                            gascomponent.NormalizationParmItem.NotifyUpdate = true;
                            break;
                        }
                    }
                }
            }

            // Rebinds the list to the new collection; CollectionChanged is not attached here but
            // in Loaded.
            DataContext = mGasComposition;
            listgasComp.DataContext = mGasComposition;
            listgasComp.ItemsSource = mGasComposition;

        }



        /// <summary>
        /// Called when a subscribed mole-percent item changes. Unlike GasCompUpdated, it leaves
        /// LastUpdateTime untouched.
        /// </summary>
        public void GasCompValueUpdated(object sender)
        {
            mGasComposition.UpdatedMolSum();
            RaiseGasCompositionUpdated();

        }


        /// <summary>
        /// The file label is emptied and its colour reset, which removes the red unsaved marker.
        /// </summary>
        private void BtnClearValues_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mGasComposition.ZeroValues();

                gasfilelbl.Content = string.Empty;
                LastUpdateTime = DateTime.MinValue;
                listgasComp.Items.Refresh();
                gasfilelbl.Foreground = gaslbl.Foreground;
                // GasCompUpdated overwrites LastUpdateTime again, setting the current time only if
                // the zeroed sum is exactly 100.
                GasCompUpdated();
            }
            catch (Exception ee) { Utils.WriteException(ee, ""); }
        }



        /// <summary>
        /// A failed LoadGasFile call changes nothing on screen; an exception is logged and shown as
        /// an error dialog.
        /// </summary>
        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog op = new System.Windows.Forms.OpenFileDialog();
                op.InitialDirectory = Preferences.GasCompFolder;
                op.Filter = mLanguage.GetText("csvfilesallfiles");

                if (op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                    if (File.Exists(op.FileName))
                    {
                        if (mGasComposition.LoadGasFile(op.FileName))
                        {

                            gaslbl.Content = mLanguage.GetText("GasFile");
                            gasfilelbl.Content = System.IO.Path.GetFileName(op.FileName);
                            gasfilelbl.Foreground = gaslbl.Foreground;
                            listgasComp.Items.Refresh();
                            LastUpdateTime = System.DateTime.Now;
                            // Although LastUpdateTime was just set to now, this call resets it to
                            // MinValue unless the imported sum is exactly 100, for example a file
                            // summing to 99.5.
                            GasCompUpdated();

                        }
                    }
                }
            }
            catch (Exception ee)
            {
                Utils.WriteException(ee, "");
                WPF.PL.WPFMain.CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("ErrorOpeningFile"), mLanguage.GetText("ErrorOpeningFile"), MessageBoxButton.OK);
            }

        }


        /// <summary>
        /// If Normalize returns false, nothing is refreshed and a bounds message is shown instead.
        /// </summary>
        private void BtnNormalize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mGasComposition.Normalize())
                {
                    GasCompUpdated();
                    listgasComp.Items.Refresh();
                }
                else { WPF.PL.WPFMain.CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("GasCompNormBounds"), mLanguage.GetText("GasCompNormBoundsTitle"), MessageBoxButton.OK); }
            }
            catch (Exception ee) { Utils.WriteException(ee, ""); }
        }

        /// <summary>
        /// Both this and GasComposition wrap the same field. Setting either one only replaces the
        /// field; bindings and the CollectionChanged handler stay on the previous collection.
        /// </summary>
        public ColGasComposition ColGasComp
        {
            get { return mGasComposition; }
            set { mGasComposition = value; }
        }

        public ColGasComposition GasComposition
        {
            get { return mGasComposition; }
            set { mGasComposition = value; }
        }


        DateTime lastUpdateTime;
        /// <summary>
        /// MinValue marks a composition that was cleared or whose sum is not 100; otherwise the
        /// value is the time of the last complete update.
        /// </summary>
        public DateTime LastUpdateTime
        {
            get { return lastUpdateTime; }
            set { lastUpdateTime = value; }
        }

   


        private SonicMeter Meter { get; set; }
        public Preferences Preferences { get; set; }
        private WPFIssTagList Tags { get; set; }

        /// <summary>
        /// The folder is created before the dialog opens, so the initial directory exists. A
        /// successful save shows the plain file name in the normal colour, without the "*".
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog op = new System.Windows.Forms.SaveFileDialog();
                op.InitialDirectory = Preferences.GasCompFolder;


                if (!Directory.Exists(Preferences.GasCompFolder))
                {
                    Directory.CreateDirectory(Preferences.GasCompFolder);
                }
                op.Filter = mLanguage.GetText("csvfilesallfiles");

                if (op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (mGasComposition.SaveGasFile(op.FileName))
                    {
                        gasfilelbl.Foreground = gaslbl.Foreground;
                        gasfilelbl.Content = System.IO.Path.GetFileName(op.FileName);
                    }
                }
            }
            catch (Exception ee)
            {
                Utils.WriteException(ee, "");
                WPF.PL.WPFMain.CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("Errorsavingfile"), "Error saving file", MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// Uses a non-empty composition passed in as it is. A null or empty one is replaced by a
        /// factory-built collection with every component set to Normalization 1.
        /// </summary>
        void InitGasComp(ColGasComposition gasComp = null, bool config = false, ParmTreeManager ptm = null)
        {
            if (gasComp != null && gasComp.Count > 0)
            {
                mGasComposition = gasComp;
            }
            else
            {
                var filepath = Utils.GetDevicesMeterConfigurationFolder("") + "\\GasComponents.xml";
                mGasComposition = ColGasComposition.ColGasCompFactory(Tags, filepath, config, ptm);

                foreach (var gc in mGasComposition as Collection<ClsGasComponent>)
                {
                    gc.Normalization = 1;
                }

            }
            DataContext = mGasComposition;
            listgasComp.DataContext = mGasComposition;
            listgasComp.ItemsSource = mGasComposition;

        }



        /// <summary>
        /// Removes only the first entry whose TagName equals the tag's name. Returning at once also
        /// avoids changing tagNamesToSave while enumerating it when the same list is passed in.
        /// </summary>
        void RemoveTagNameValueFromList(WPFIssTag s, IEnumerable<TagNameValue> tagnamevaluelist)
        {
            foreach (TagNameValue tnt in tagnamevaluelist)
            {
                if (tnt.TagName == s.Name)
                {
                    tagNamesToSave.Remove(tnt);
                    return;
                }
            }
        }

        /// <summary>
        /// Same as the method above, but matches a plain name string.
        /// </summary>
        void RemoveTagNameValueNameFromList(string s, IEnumerable<TagNameValue> tagnamevaluelist)
        {
            foreach (TagNameValue tnt in tagnamevaluelist)
            {
                if (tnt.TagName == s)
                {
                    tagNamesToSave.Remove(tnt);
                    return;
                }
            }
        }


        /// <summary>
        /// Invalid text turns red and does not recalculate. Valid text resets the colour, and only
        /// text boxes bound to a gas component trigger an update.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
                {
                    ((TextBox)sender).Foreground = Utils.defaultBrush;
                    string tt = ((TextBox)sender).Text;
                    // A null Tag converts to 0; a non-numeric Tag throws, and the exception is
                    // caught and logged.
                    int id = Convert.ToInt32(((TextBox)sender).Tag);
                    if (((TextBox)sender).DataContext as ClsGasComponent != null)
                    {
                        // Tag 2 marks the text boxes that are shown in the changed colour.
                        if (id == 2)
                        {
                            ((TextBox)sender).Foreground = Utils.changedBrush;
                        }
                        GasCompUpdated();

                    }
                }
                else
                {
                    ((TextBox)sender).Foreground = Brushes.Red;
                }
            }
            catch (Exception ee) { Utils.WriteException(ee, ""); }

        }


        /// <summary>
        /// Only check boxes bound to a gas component trigger a recalculation.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                int id = Convert.ToInt32(((CheckBox)sender).Tag);
                if (((CheckBox)sender).DataContext as ClsGasComponent != null)
                {
                    GasCompUpdated();

                }
            }
            catch (Exception ee) { Utils.WriteException(ee, ""); }
        }


        private void GasCompUpdated()
        {
            mGasComposition.UpdatedMolSum();
            // The comparison is exact, so a sum of 99.9999 gives MinValue.
            LastUpdateTime = mGasComposition.MolSum == 100 ? System.DateTime.Now : System.DateTime.MinValue;
            RaiseGasCompositionUpdated();
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void RaiseGasCompositionUpdated()
        {
            if (GasCompositionUpdated != null)
                GasCompositionUpdated();
        }



        /// <summary>
        /// Adds "*" once to a shown file name and turns it red, so "gas1.csv" becomes "gas1.csv*"
        /// and later changes add no second star. An empty label is left as it is.
        /// </summary>
        public void mGasComposition_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            try
            {
                if (gasfilelbl.Content != null && gasfilelbl.Content.ToString() != string.Empty && !gasfilelbl.Content.ToString().Contains("*"))
                {
                    gasfilelbl.Content = (string)gasfilelbl.Content + "*";
                    gasfilelbl.Foreground = Brushes.Red;
                }
                GasCompUpdated();
            }
            catch (Exception ee) { Utils.WriteException(ee, ""); }

        }



    }



}
