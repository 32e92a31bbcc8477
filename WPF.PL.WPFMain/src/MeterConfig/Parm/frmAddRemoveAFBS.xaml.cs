/*
 * Lets the user move AFB entries between a list of every available AFB and a list of the meter's
 * AFBs, and records the net additions and removals for the caller. The caller fills AllAFBS,
 * MeterAFBS and the Pre lists, then calls Init to bind them. The add and remove handlers each
 * change MeterAFBS and update AFBSToAdd and AFBSToRemove. An action that undoes a pending change
 * cancels that change instead of being recorded twice. The confirm button passes these lists to
 * Utils before closing.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using WPF.PL.WPFMain.Styles;
using System.Collections.ObjectModel;
using System;
using System.Windows;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm
{
    /// <summary>
    /// Interaction logic for frmAddRemoveAFBS.xaml
    /// </summary>
    public partial class frmAddRemoveAFBS : SonicWindow
    {
        /// <summary>
        /// Bound as the ItemsSource of the two list boxes in Init, so changes to MeterAFBS show up
        /// in the meter list at once.
        /// </summary>
        public ObservableCollection<AFBFile> AllAFBS { get; set; }
        public ObservableCollection<AFBFile> MeterAFBS { get; set; }

        /// <summary>
        /// Pending changes from this session. The constructor creates them, while the two Pre lists
        /// are left for the caller to assign.
        /// </summary>
        public List<AFBFile> AFBSToAdd { get; set; }
        public List<AFBFile> AFBSToRemove { get; set; }

        public List<AFBFile> PreAFBsToAdd { get; set; }
        public List<AFBFile> PreAFBsToRemove { get; set; }

        public LanguageManagerEx mLanguage { get; set; }

        public frmAddRemoveAFBS()
        {
            InitializeComponent();
            AFBSToAdd = new List<AFBFile>();
            AFBSToRemove = new List<AFBFile>();
            // The window title and every other text come from the "LangNew" resource.
            mLanguage = FindResource("LangNew") as LanguageManagerEx;
            SetWindowTitle(mLanguage.GetText("ManageAFBS"));
            WindowTitle = mLanguage.GetText("ManageAFBS");
            Title = mLanguage.GetText("ManageAFBS");
        }

        /// <summary>
        /// Call this only after AllAFBS and MeterAFBS are assigned, because it binds whatever
        /// instances they hold at that moment.
        /// </summary>
        public void Init()
        {
           
            allAFBListBox.ItemsSource = AllAFBS;
            meterAFBListBox.ItemsSource = MeterAFBS;
        }

        private void AddAFBListBox_Click(object sender, RoutedEventArgs e)
        {
            var afbsToAdd = new List<AFBFile>();
            foreach (AFBFile afbFile in allAFBListBox.SelectedItems)
            {
                var newFile = new AFBFile
                {
                    AFBSFBPath = afbFile.AFBSFBPath,
                    Name = afbFile.Name,
                    ProperName = afbFile.ProperName,
                    Version = afbFile.Version
                };
                // A name already on the meter blocks the add. Modbus is blocked only once three
                // matches are found, and FlowConv is never blocked.
                var exists = false;
                int modbusAfbCounter = 0;
                foreach (AFBFile afb in meterAFBListBox.Items)
                {
                    if (afb.Name == newFile.Name)
                    {
                        if (afb.Name == "Modbus")
                        {
                            modbusAfbCounter++;
                            if (modbusAfbCounter > 2)
                            {
                                exists = true;
                            }
                        }
                        else if (afb.Name == "FlowConv")
                        {
                            modbusAfbCounter++;
                            exists = false;
                        }
                        else
                        {
                            exists = true;
                        }
                        
                    }
                }
                if (exists == false)
                {
                    // The new entry gets the lowest positive module number not used by an entry of
                    // the same name, so existing modules {1,2,4} give 3.
                    var modules = new List<int>();
                    foreach (AFBFile afb in meterAFBListBox.Items)
                    {
                        if (afb.Name == newFile.Name)
                        {
                            int res;
                            if (Int32.TryParse(afb.Module, out res))
                            {
                                modules.Add(res);
                            }
                        }
                    }

                    bool foundModule = true;
                    var module = 1;
                    while (foundModule)
                    {
                        if (modules.Contains(module))
                        {
                            module++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    newFile.Module = module.ToString();
                    // Bold marks entries added in this session.
                    newFile.FontWeight = FontWeights.Bold;
                    afbsToAdd.Add(newFile);
                }
            }
            foreach (AFBFile addedAFB in afbsToAdd)
            {
                // Re-adding a name and module that is pending removal cancels that removal instead
                // of recording an add.
                AFBFile am=null;
                foreach (AFBFile afbFile in AFBSToRemove)
                {
                    if (afbFile.Name == addedAFB.Name && afbFile.Module ==addedAFB.Module)
                    {
                        am = afbFile;
                        break;
                    }
                }
                if (am != null)
                {
                    AFBSToRemove.Remove(am);
                }
                else
                {
                    AFBSToAdd.Add(addedAFB); 
                }
                MeterAFBS.Add(addedAFB);
            }
        }
        
        private void RemoveAFBListBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            if (meterAFBListBox.SelectedItems.Count > 0)
            {
                // Walks the selection from the end because removing items from the bound
                // collection can shrink SelectedItems while the loop runs.
                for (int i = meterAFBListBox.SelectedItems.Count - 1; i >= 0; i--)
                {
                    var item = (AFBFile) meterAFBListBox.SelectedItems[i];
                    // Module 1 of MeasAppl is never removed.
                    if (item.Name == "MeasAppl" && item.Module == "1")
                    {
                        continue;
                    }
                    // The entry taken off is the same-name copy with the highest module, not
                    // always the one selected, so module numbers stay packed from 1.
                    var afbFile = GetHighestAFBCount(item);
                    // Removing an entry that was added in this session only undoes that add.
                    if (AFBSToAdd.Contains(afbFile))
                    {
                        AFBSToAdd.Remove(afbFile);
                    }
                    else
                    {
                        AFBSToRemove.Add(afbFile); 
                    }
                    MeterAFBS.Remove(afbFile);
                }
            }
            }
            catch (Exception exception)
            {
                // A non-numeric Module makes Convert.ToInt32 throw. Changes already made in the
                // loop stay in place.
                Utils.WriteException(exception, "");
            }
        }

        private AFBFile GetHighestAFBCount(AFBFile afbtoremove)
        {
            AFBFile afb = afbtoremove;
            foreach (AFBFile afbFile in meterAFBListBox.Items)
            {
                if (afbFile.Name == afbtoremove.Name)
                {
                    // A null Module converts to 0.
                    if (Convert.ToInt32(afbFile.Module) >
                        Convert.ToInt32(afb.Module))
                    {
                        afb = afbFile;
                    }
                }
            }
            return afb;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog as confirmed, then passes the earlier pending lists to Utils
            // together with the opposite lists from this session.
            DialogResult = true;

            Utils.CompareBeforeAndAfter(PreAFBsToRemove, AFBSToAdd);
            Utils.CompareBeforeAndAfter(PreAFBsToAdd, AFBSToRemove);
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            Close();
        }

    }
}
