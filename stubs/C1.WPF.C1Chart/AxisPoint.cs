// Stand-in for AxisPoint (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
namespace C1.WPF.C1Chart
{
    /// <summary>
    /// A point of an axis as the axis' annotation template sees it: its value and the data item it
    /// stands for (e.g. an AxisAnnotation of the health-care charts).
    /// </summary>
    public class AxisPoint
    {
        public AxisPoint(double value, object dataObject)
        {
            Value = value;
            DataObject = dataObject;
        }

        public double Value { get; private set; }

        public object DataObject { get; private set; }
    }
}
