/*
 * Observable list of WPF 3D Light objects.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    public class LightCollection : ObservableCollection<Light>
    {
        public LightCollection()
        {
        }
    }
}
