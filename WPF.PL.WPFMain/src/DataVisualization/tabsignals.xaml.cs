/*
 * Shows one dock tab per measurement path, each holding a PathSignalCharts bound to that path's
 * view, and rebuilds the tab set when a chart asks for another data file. AddMPCFileView must run
 * first: it keeps the file view that the switch handler later walks, and it builds the first tabs
 * through AddPath. Tabs are found again only by their header, which is the path view's Name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Shapes;
using WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing;
using C1.WPF.Docking;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Interaction logic for tabSignals.xaml
    /// </summary>
    public partial class tabSignals : UserControl
    {
        /// <summary>
        /// Kept from AddMPCFileView; Psc_ChangeMPCFile reads its PathViews, so it is null until
        /// that call.
        /// </summary>
        MPCFileView mpcfpv;
        public tabSignals()
        {
            InitializeComponent();
        }

        //Used to build the tabs out and populate them with a given set of paths
        public void AddMPCFileView(MPCFileView fileView, int filenumber)
        {
            mpcfpv = fileView;
            foreach (MPCFilePathView pathView in fileView.PathViews)
            {
                // Paths of other files in the same view get no tab.
                if (pathView.MPCFileNumber == filenumber)
                {
                    AddPath(pathView);
                }
            }
        }

        //Add a tab to represent a single path
        public void AddPath(MPCFilePathView pathView)
        {
            string pathName = string.Format("Path{0}sigs", pathView.PathNumber);
            string tabName = pathView.Name;
            PathSignalCharts psc = new PathSignalCharts() { Name = pathName, DataContext = pathView };
            // RemovePath detaches this handler before the tab is dropped.
            psc.ChangeMPCFile += new PathSignalCharts.MPCChangedEventCallback(Psc_ChangeMPCFile);
            C1DockTabItem tab = new C1DockTabItem()
            { 
                Header = tabName,
                Template = (ControlTemplate)Application.Current.Resources["c1DockTabItemStyle"],
                Content = psc
            };
            dtcPaths.Items.Add(tab);
        }

        public void RemovePath(MPCFilePathView pathView)
        {
            foreach (object item in dtcPaths.Items)
            {
                // A new delegate for the same method and target compares equal, so the -= below
                // detaches the handler that AddPath attached.
                if(item.GetType() == typeof(C1DockTabItem) && (string)((C1DockTabItem)item).Header == pathView.Name)
                {
                    ((PathSignalCharts)((C1DockTabItem)item).Content).ChangeMPCFile -= new PathSignalCharts.MPCChangedEventCallback(Psc_ChangeMPCFile);
                    dtcPaths.Items.Remove(item);
                    // Returning at once keeps the loop from enumerating the Items collection it
                    // just changed, and only the first tab with a matching header is removed.
                    return;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Because wpf only knows it's in design mode when ran by MS Visual studio
                //We need to check if it's in a design mode. However, some behavior
                //is different between the two so make sure that we've tested correctly
                //AFTER changing/loading a new UI
                System.ComponentModel.DesignerProperties.GetIsInDesignMode(this);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        //When a PathSignalCharts object calls ChangeMPCFile
        private void Psc_ChangeMPCFile(object sender, int i)
        {
            // The selected position is kept, not the tab itself: if the third tab was open, the
            // third tab of the new file's set is selected after the rebuild.
            int index = dtcPaths.SelectedIndex;
            //Get rid of the paths that don't belong to the file
            foreach(MPCFilePathView pathView in mpcfpv.PathViews)
            {
                if (pathView.MPCFileNumber != i)
                {
                    RemovePath(pathView);
                }
            }

            //Add the SOR's paths
            foreach (MPCFilePathView pathView in mpcfpv.PathViews)
            {
                if (pathView.MPCFileNumber == i)
                {
                    RemovePath(pathView);
                    AddPath(pathView);
                }
            }

            dtcPaths.SelectedIndex = index;
        }
    }
}
