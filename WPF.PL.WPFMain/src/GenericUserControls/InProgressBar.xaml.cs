/*
 * Animates an indeterminate progress bar by sliding the template part "PART_Thumb" back and forth.
 * A 35 ms System.Timers.Timer fires off the UI thread, and each tick is marshalled to the
 * Dispatcher to move the thumb 3 pixels. At each end the thumb reverses direction and swaps two
 * gradient stop offsets, so its fade flips too. The Loaded handler prepares the thumb's colours
 * and ties the timer to the control's visibility, so animation runs only while the bar is shown.
 * Value and TargetMargin are plain dependency properties; the Value change callback does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;

namespace WPF.PL.WPFMain.Windows.Main.GenericUserControls
{
    /// <summary>
    /// Interaction logic for InProgressBar.xaml
    /// </summary>
    public partial class InProgressBar : UserControl
    {
        /// <summary>
        /// Created disabled. It is only enabled from Loaded and the visibility handler, so no ticks
        /// arrive before the template exists.
        /// </summary>
        protected System.Timers.Timer mUpdateTimer = new System.Timers.Timer(35.0);
        protected enum Direction
        {
            UP,
            DOWN
        }
        /// <summary>
        /// Defaults to UP, the first enum member, and is set again explicitly in Loaded.
        /// </summary>
        protected Direction mDirection;

        public InProgressBar()
        {
            InitializeComponent();
            // The style is applied and its template built here, so GetTemplateChild can find
            // "PART_Thumb" in later calls. FindResource throws if the key cannot be resolved.
            this.Style = (Style)this.FindResource("ContinuousProgressBarStyle");
            this.ApplyTemplate();
            mUpdateTimer.Elapsed += new ElapsedEventHandler(mUpdateTimer_Elapsed);
        }

        /// <summary>
        /// Copies the control's background colour into gradient stop 2 of the thumb, so the thumb
        /// blends into the track. For a gradient background it takes the last stop's colour. The
        /// thumb's Background must be a LinearGradientBrush with at least three stops, or this
        /// throws.
        /// </summary>
        private void InitColors()
        {
            // initialize the colors used for the bar
            LinearGradientBrush containerBrush;

            Brush containerBackground = this.Background;
            Color color1;
            if (containerBackground is SolidColorBrush)
            {
                color1 = (containerBackground as SolidColorBrush).Color;
            }
            else if (containerBackground is LinearGradientBrush)
            {
                containerBrush = containerBackground as LinearGradientBrush;
                color1 = containerBrush.GradientStops[containerBrush.GradientStops.Count - 1].Color;
            }
            else
            {
                color1 = Colors.LightGray; //or whatever you want to use here if the brush is something else
            }

            Border thumb = GetTemplateChild("PART_Thumb") as Border;
            containerBrush = thumb.Background as LinearGradientBrush;
            containerBrush.GradientStops[2].Color = color1;
        }

        /// <summary>
        /// Moves the thumb 3 pixels per tick, comparing against ActualWidth. Example: ActualWidth
        /// 200, thumb width 50, left margin 147: 147+50+3 = 200 is not less than 200, so the
        /// direction flips and the thumb does not move on that tick. Going down, it stops at left
        /// 3, because 3-3 = 0 is not greater than 0.
        /// </summary>
        private void UpdateThumb()
        {
            int MoveBarIncrement = 3;

            Border thumb = GetTemplateChild("PART_Thumb") as Border;

            // Find if we are sliding back and forth
            if (mDirection == Direction.UP)
            {
                if (thumb.Margin.Left + thumb.Width + MoveBarIncrement < this.ActualWidth)
                {
                    thumb.Margin = new Thickness(thumb.Margin.Left + MoveBarIncrement, thumb.Margin.Top, thumb.Margin.Right, thumb.Margin.Bottom);
                }
                else
                {
                    // Swapping the offsets of stops 0 and 2 mirrors the gradient, so the faded
                    // edge trails the direction of travel.
                    mDirection = Direction.DOWN;
                    // reverse the color transition
                    LinearGradientBrush containerBrush = thumb.Background as LinearGradientBrush;
                    containerBrush.GradientStops[0].Offset = 0.2;
                    containerBrush.GradientStops[2].Offset = 1.0;
                }
            }
            else
            {
                if (thumb.Margin.Left - MoveBarIncrement > 0)
                {
                    thumb.Margin = new Thickness(thumb.Margin.Left - MoveBarIncrement, thumb.Margin.Top, thumb.Margin.Right, thumb.Margin.Bottom);
                }
                else
                {
                    mDirection = Direction.UP;
                    //reverse the color transition
                    LinearGradientBrush containerBrush = thumb.Background as LinearGradientBrush;
                    containerBrush.GradientStops[0].Offset = 1.0;
                    containerBrush.GradientStops[2].Offset = 0.2;
                }
            }
        }

        private void mUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, and touching the Border from there would
            // throw. BeginInvoke queues the update without blocking the timer thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    UpdateThumb();
                }
                catch(Exception ex)
                {
                    // Exceptions are logged and swallowed so that one failed tick does not stop
                    // later ticks.
                    PrireRia.Utils.Utils.WriteException(ex, string.Empty);
                }
            }));
        }

        // Value
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(InProgressBar), new FrameworkPropertyMetadata(ValueChanged));

        public static readonly DependencyProperty TargetMarginProperty = DependencyProperty.Register("TargetMargin", typeof(Thickness), typeof(InProgressBar), new FrameworkPropertyMetadata());

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }

        }

        public Thickness TargetMargin
        {
            get { return (Thickness)GetValue(TargetMarginProperty); }
            set
            {
                SetValue(TargetMarginProperty, value);
            }

        }

        /// <summary>
        /// Intentionally empty; changing Value has no visual effect on this control.
        /// </summary>
        static void ValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing at design time or when the control is not hosted in a Window, so the
        /// designer never starts the timer.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Window parentWindow = Window.GetWindow(this);
                if (parentWindow != null && !System.ComponentModel.DesignerProperties.GetIsInDesignMode(parentWindow))
                {
                    Border thumb = GetTemplateChild("PART_Thumb") as Border;
                    // Uses the declared Width, whereas UpdateThumb uses ActualWidth. TargetMargin
                    // is not read elsewhere in this class.
                    TargetMargin = new Thickness(this.Width - thumb.Width, 0, 0, 0);
                    mDirection = Direction.UP;
                    InitColors();
                    IsVisibleChanged += new DependencyPropertyChangedEventHandler(InProgressBar_IsVisibleChanged);
                    // Starts animating at once if the control is already visible; later visibility
                    // changes are handled by the subscription above.
                    mUpdateTimer.Enabled = IsVisible;
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Enables the timer exactly while the control is visible, so a hidden bar does no
        /// dispatcher work.
        /// </summary>
        void InProgressBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue)
                {
                    mUpdateTimer.Enabled = true;
                }
                else
                {
                    mUpdateTimer.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }
    }
}
