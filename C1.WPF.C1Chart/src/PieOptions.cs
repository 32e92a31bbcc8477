/*
 * Stores a pie chart's starting angle and sweep direction as attached properties on the chart
 * itself, read and written through static accessors. Both register C1Chart.OnPropertyChanged as
 * their change callback, so setting either one goes through the chart's own change handling.
 * ClearLocals removes both local values together.
 */
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Defines a class that contains properties that can be applied to a Pie chart.
    /// </summary>
    public class PieOptions : DependencyObject
    {
        #region Direction and StartingAngle properties.
        /// <summary>
        /// Retrieves the value of the property StartingAngle.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(C1Chart))]
        public static double GetStartingAngle(C1Chart chart)
        {
            // Unboxing needs the stored value to be exactly a double; SetStartingAngle stores one.
            return (double)chart.GetValue(StartingAngleProperty);
        }

        /// <summary>
        /// Indicates the StartingAngle property.
        /// </summary>
        public static DependencyProperty StartingAngleProperty = Utils.CreateAttachedProperty("StartingAngle", typeof(double), typeof(PieOptions),
            new PropertyChangedCallback(C1Chart.OnPropertyChanged), 0.0);

        /// <summary>
        /// Sets the value of the StartingAngle property.
        /// </summary>
        public static void SetStartingAngle(C1Chart chart, double value)
        {
            chart.SetValue(StartingAngleProperty, value);
        }

        /// <summary>
        /// Retrieves the value of the property Direction.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(C1Chart))]
        public static SweepDirection GetDirection(C1Chart chart)
        {
            // As with the angle, the stored value must be a SweepDirection for the cast to
            // succeed.
            return (SweepDirection)chart.GetValue(DirectionProperty);
        }

        /// <summary>
        /// Indicates the Direction property.
        /// </summary>
        public static DependencyProperty DirectionProperty = Utils.CreateAttachedProperty("Direction", typeof(SweepDirection), typeof(PieOptions),
            new PropertyChangedCallback(C1Chart.OnPropertyChanged), SweepDirection.Clockwise);

        /// <summary>
        /// Sets the value of the Direction property.
        /// </summary>
        public static void SetDirection(C1Chart chart, SweepDirection value)
        {
            chart.SetValue(DirectionProperty, value);
        }
        #endregion

        /// <summary>
        /// The method is static and takes the chart, so one call resets both options on that chart
        /// alone.
        /// </summary>
        internal static void ClearLocals(C1Chart chart)
        {
            // ClearValue drops only local values, so afterwards each property reads whatever value
            // a style or its default provides.
            chart.ClearValue(StartingAngleProperty);
            chart.ClearValue(DirectionProperty);
        }
    }
}
