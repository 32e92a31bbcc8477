// Stand-in for the control library's C1MouseHelper (C1.WPF), which no file of the project holds.
using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// Turns an element's raw mouse events into click, double-click, drag and wheel events.
    /// </summary>
    internal class C1MouseHelper
    {
        private readonly UIElement _element;
        private bool _pressed;
        private bool _dragging;
        private Point _pressPoint;

        public C1MouseHelper(UIElement element)
        {
            _element = element;
            _element.MouseLeftButtonDown += OnMouseLeftButtonDown;
            _element.MouseMove += OnMouseMove;
            _element.MouseLeftButtonUp += OnMouseLeftButtonUp;
            _element.MouseWheel += OnMouseWheel;
        }

        public event MouseEventHandler MouseClick;

        public event MouseButtonEventHandler MouseDoubleClick;

        public event MouseEventHandler MouseDragStart;

        public event MouseEventHandler MouseDragMove;

        public event MouseEventHandler MouseDragEnd;

        public event EventHandler<MouseWheelEventArgs> MouseWheel;

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (MouseDoubleClick != null) MouseDoubleClick(_element, e);
                return;
            }
            _pressed = true;
            _pressPoint = e.GetPosition(_element);
            _element.CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_pressed) return;
            if (!_dragging)
            {
                Vector moved = e.GetPosition(_element) - _pressPoint;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;
                _dragging = true;
                if (MouseDragStart != null) MouseDragStart(_element, e);
            }
            if (MouseDragMove != null) MouseDragMove(_element, e);
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_pressed) return;
            _pressed = false;
            _element.ReleaseMouseCapture();
            if (_dragging)
            {
                _dragging = false;
                if (MouseDragEnd != null) MouseDragEnd(_element, e);
            }
            else if (MouseClick != null)
            {
                MouseClick(_element, e);
            }
        }

        private void OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (MouseWheel == null) return;
            var args = new MouseWheelEventArgs(e.Delta / 120.0, e.GetPosition(_element));
            MouseWheel(_element, args);
            e.Handled = args.Handled;
        }
    }
}
