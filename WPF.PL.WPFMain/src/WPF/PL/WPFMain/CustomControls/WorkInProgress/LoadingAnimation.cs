/*
 * The "busy" circle shown while the program waits (working windows, a meter that is
 * connecting): eight dots on a ring that turns while the animation runs. StartAnimation and
 * StopAnimation may be called any number of times.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace WPF.PL.WPFMain.CustomControls.WorkInProgress
{
    public class LoadingAnimation : UserControl
    {
        private const double Size = 40;
        private readonly RotateTransform rotation = new RotateTransform(0, Size / 2, Size / 2);

        public LoadingAnimation()
        {
            Canvas canvas = new Canvas { Width = Size, Height = Size, RenderTransform = rotation };
            for (int i = 0; i < 8; i++)
            {
                double angle = i * Math.PI / 4;
                Ellipse dot = new Ellipse
                {
                    Width = 6,
                    Height = 6,
                    Fill = Brushes.SteelBlue,
                    Opacity = 0.3 + 0.7 * i / 7
                };
                Canvas.SetLeft(dot, Size / 2 + Math.Cos(angle) * (Size / 2 - 4) - 3);
                Canvas.SetTop(dot, Size / 2 + Math.Sin(angle) * (Size / 2 - 4) - 3);
                canvas.Children.Add(dot);
            }
            Content = canvas;
        }

        public void StartAnimation()
        {
            DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }

        public void StopAnimation()
        {
            rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
