// Stand-in for C1.WPF.Docking's C1DockControl: the container of dock groups and dock tab controls.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockControl : ItemsControl
    {
        static C1DockControl()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(C1DockControl),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DockPanel)))));
        }

        /// <summary>
        /// Slides closed every sliding tab control in this dock control (nested groups included).
        /// </summary>
        public void SlideClose(bool animate)
        {
            SlideClose(Items);
        }

        private static void SlideClose(ItemCollection items)
        {
            foreach (object item in items)
            {
                C1DockTabControl tabcontrol = item as C1DockTabControl;
                if (tabcontrol != null && tabcontrol.DockMode == DockMode.Sliding)
                {
                    tabcontrol.SlideClose();
                }
                C1DockGroup group = item as C1DockGroup;
                if (group != null)
                {
                    SlideClose(group.Items);
                }
            }
        }
    }
}
