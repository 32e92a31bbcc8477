/*
 * Finds named elements inside the row containers of a meter ListView. A meter is matched to its
 * row index by reference, that row's ListViewItem is taken from the ItemContainerGenerator, and
 * its visual descendants are filtered by Name. Get3DChartSubMeter goes one level deeper, into the
 * row's nested sub-meter list.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PrireRia.Utils;
using System.Windows.Media.Animation;
using PrireRia.Meters;

namespace WPF.PL.WPFMain.Windows.Main
{
   public class XAMLPartSearching
    {
        public static FrameworkElement GetListViewCellPart(SonicMeter meter, string partName, ListView searchview, string parentName = "")
        {
            int meterrow = XAMLPartSearching.ListViewRowFromMeter(meter, searchview);
            FrameworkElement partFound = null;

            //Get visual childrens for ListView, get requered item, by using part name find requered element
            var element = Utils.FindVisualChildren<FrameworkElement>((ListViewItem)searchview.ItemContainerGenerator.ContainerFromIndex(meterrow), false);
            if (element != null)
            {
                var searchedElements = from item in element.Cast<FrameworkElement>() where item.Name == partName select item;
                // An empty parentName skips the ancestor check; otherwise the first match that has
                // an ancestor of that name wins, which tells apart same-named parts.
                if(parentName.Length>0)
                {
                    foreach(var element1 in searchedElements)
                    {
                       if(Utils.FindFrameworkElementParentByName(element1, parentName)!=null)
                       {
                           partFound = element1;
                           break;
                       }
                    }
                }
                else
                {
                    // Without a parent filter the first match in visual-tree order is taken, or
                    // null when nothing is named partName.
                    partFound = (searchedElements.Count() > 0 ? searchedElements.First() : null);
                }
            }
            return partFound;
        }

        public static int ListViewRowFromMeter(SonicMeter meter, ListView searchview)
        {
            int meterrow = 0;
            for (; meterrow < searchview.Items.Count; meterrow++)
            {
                // Compared by reference, so only the same SonicMeter instance matches; every item
                // must be a MeterView or the cast throws.
                if ((object)((MeterView)searchview.Items[meterrow]).Meter == (object)meter)
                    break;
            }
            // With no match the loop runs out and Items.Count is returned, one past the last row.
            return meterrow;
        }

        public static FrameworkElement Get3DChartSubMeter(int meterrow, SubMeter submeter, ListView meterlist)
        {
            FrameworkElement partFound = null;
            ListViewItem cvi = (ListViewItem)meterlist.ItemContainerGenerator.ContainerFromIndex(meterrow);
            var childrens = Utils.FindVisualChildren<FrameworkElement>(cvi, false);
            if (childrens != null)
            {
                ListView slist = Utils.FindVisualChildByName(cvi, "SubMeterListView") as ListView;
                // ionumber is one-based, so a sub-meter with ionumber 3 sits at index 2.
                var subitem = slist.ItemContainerGenerator.ContainerFromIndex(submeter.ionumber - 1) as ListViewItem;
                partFound = Utils.FindVisualChildByName(subitem, "PART_ProflieChart3D");
            }
            return partFound;
        }
    }
}
