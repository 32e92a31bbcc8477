// Stand-in for C1.WPF.Docking's C1DockGroup: a group of dock tab controls docked to one side.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockGroup : ItemsControl
    {
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.Register("Dock", typeof(Dock), typeof(C1DockGroup), new PropertyMetadata(Dock.Left, OnDockChanged));

        public static readonly DependencyProperty DockModeProperty =
            DependencyProperty.Register("DockMode", typeof(DockMode), typeof(C1DockGroup), new PropertyMetadata(DockMode.Normal));

        public Dock Dock
        {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        /// <summary>
        /// This stub only stores DockMode, so a Floating or Sliding group stays docked, unlike in
        /// C1.WPF.Docking, where the mode changes how the group is shown.
        /// </summary>
        public DockMode DockMode
        {
            get { return (DockMode)GetValue(DockModeProperty); }
            set { SetValue(DockModeProperty, value); }
        }

        private static void OnDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DockPanel.SetDock((UIElement)d, (System.Windows.Controls.Dock)(int)(Dock)e.NewValue);
        }
    }
}
