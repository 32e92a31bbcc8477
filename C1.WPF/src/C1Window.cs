namespace C1.WPF {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using System.Windows.Documents;

    /// <summary>
    /// Creates a window that stays within the bounds of the canvas that contains it.
    /// </summary>
    [LicenseProvider(typeof(C1LicenseProvider<C1Window>))]
    [TemplatePart(Name = DragElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = RootElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = CloseElementName, Type = typeof(Button))]
    [TemplatePart(Name = ResizeElementName, Type = typeof(Border))]
    [TemplatePart(Name = ContentElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = MaximizeElementName, Type = typeof(Button))]
    [TemplatePart(Name = MinimizeElementName, Type = typeof(Button))]
    [TemplateVisualState(Name = "Floating", GroupName = "WindowStateStates")]
    [TemplateVisualState(Name = "Active", GroupName = "ActiveStates")]
    [TemplateVisualState(Name = "Inactive", GroupName = "ActiveStates")]
    [TemplateVisualState(Name = "Maximized", GroupName = "WindowStateStates")]
    [TemplateVisualState(Name = "Minimized", GroupName = "WindowStateStates")]
    [TemplateVisualState(Name = "Dragged", GroupName = "DragStates")]
    [TemplateVisualState(Name = "Still", GroupName = "DragStates")]
    [TemplateVisualState(Name = "Open", GroupName = "OpenStates")]
    [TemplateVisualState(Name = "Closed", GroupName = "OpenStates")]
    public partial class C1Window : C1HeaderedContentControl {
        #region Class
        internal class Context {
            public C1Window ActiveWindow;
            public List<C1Window> PreviousActiveWindows = new List<C1Window>();
            public List<C1Window> WindowOrder = new List<C1Window>();
            public List<C1Window> ModalWindow = new List<C1Window>();
            public Popup Popup;
            public Rectangle ModalLayer = new Rectangle();
        }

        /// <summary>
        /// Hosts an element in the adorner layer above the adorned element.
        /// </summary>
        public class ContentAdorner : Adorner {
            private UIElement Adorning;

            public ContentAdorner(UIElement adorned, UIElement adorning)
                : base(adorned) {
                this.Adorning = adorning;
                this.AddVisualChild(adorning);
            }

            protected override int VisualChildrenCount {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index) {
                if (index == 0 && this.Adorning != null)
                    return this.Adorning;
                return base.GetVisualChild(index);
            }

            protected override Size ArrangeOverride(Size finalSize) {
                this.Adorning.Arrange(new Rect(new Point(), finalSize));
                return finalSize;
            }
        }
        #endregion

        private const int ZIndex = -10000;
        private const int maxWindowHistory = 5;

        #region Internal elements
        internal const string DragElementName = "Drag",
            RootElementName = "Root",
            CloseElementName = "Close",
            ResizeElementName = "Resize",
            ContentElementName = "Content",
            MaximizeElementName = "Maximize",
            MinimizeElementName = "Minimize";
        #endregion

        #region Dependency Properties
        #region Backing dependency properties
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(C1Window), new PropertyMetadata(OnLeftPropertyChanged));

        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(C1Window), new PropertyMetadata(OnTopPropertyChanged));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(C1Window), new PropertyMetadata(OnIsActivePropertyChanged));

        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register("IsResizable", typeof(bool), typeof(C1Window), new PropertyMetadata(true, OnIsResizablePropertyChanged));

        public static readonly DependencyProperty ModalBackgroundProperty = DependencyProperty.Register("ModalBackground", typeof(Brush), typeof(C1Window), null);

        public static readonly DependencyProperty ShowMaximizeButtonProperty = DependencyProperty.Register("ShowMaximizeButton", typeof(bool), typeof(C1Window), new PropertyMetadata(true, OnShowMaximizeButtonPropertyChanged));

        public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(C1Window), new PropertyMetadata(true, OnShowCloseButtonPropertyChanged));

        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(MessageBoxResult), typeof(C1Window), new PropertyMetadata(MessageBoxResult.None, OnDialogResultPropertyChanged));

        public static readonly DependencyProperty ShowMinimizeButtonProperty = DependencyProperty.Register("ShowMinimizeButton", typeof(bool), typeof(C1Window), new PropertyMetadata(true, OnShowMinimizeButtonPropertyChanged));

        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register("WindowState", typeof(C1WindowState), typeof(C1Window), new PropertyMetadata(C1WindowState.Floating, OnWindowStatePropertyChanged));

        public static readonly DependencyProperty IsDraggableProperty = DependencyProperty.Register("IsDraggable", typeof(bool), typeof(C1Window), new PropertyMetadata(true));

        internal static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register("IsDragging", typeof(bool), typeof(C1Window), new PropertyMetadata(OnIsDraggingPropertyChanged));

        public Brush MouseOverBrush {
            get {
                return (Brush)GetValue(MouseOverBrushProperty);
            }
            set {
                SetValue(MouseOverBrushProperty, value);
            }
        }

        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1Window), null);

        public Brush PressedBrush {
            get {
                return (Brush)GetValue(PressedBrushProperty);
            }
            set {
                SetValue(PressedBrushProperty, value);
            }
        }

        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1Window), null);

        public Brush ButtonBackground {
            get {
                return (Brush)GetValue(ButtonBackgroundProperty);
            }
            set {
                SetValue(ButtonBackgroundProperty, value);
            }
        }

        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1Window), null);

        public Brush ButtonForeground {
            get {
                return (Brush)GetValue(ButtonForegroundProperty);
            }
            set {
                SetValue(ButtonForegroundProperty, value);
            }

        }

        public static readonly DependencyProperty ButtonForegroundProperty =
            DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1Window), null);

        #endregion

        /// <summary>
        /// Gets or sets the distance from this window to the left border of its container.
        /// </summary>
        /// <value>The left.</value>
        public double Left {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.Left"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnLeftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            double oldValue = (double)e.OldValue;
            window.OnLeftChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the distance from this window to the top border of its container.
        /// </summary>
        /// <value>The top.</value>
        public double Top {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.Top"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTopPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            double oldValue = (double)e.OldValue;
            window.OnTopChanged(oldValue);
        }

        /// <summary>
        /// Gets a value indicating whether this window is the active window.
        /// </summary>
        /// <value>If True, then this window is active.</value>
        public bool IsActive {
            get { return (bool)this.GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.IsActive"/> is changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged;

        /// <summary>
        /// Invoked when <see cref="C1Window.IsActive"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            bool oldValue = (bool)e.OldValue;
            window.OnIsActiveChanged(oldValue);
            if (window.IsActiveChanged != null && window._throwIsActiveChanged)
                window.IsActiveChanged(window, new PropertyChangedEventArgs<bool> {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            window.ChangeVisualStateActive(true);
        }

        /// <summary>
        /// Determines whether resizing and maximizing is allowed.
        /// </summary>
        /// <value>If true, resizing and maximizing the window is allowed.</value>
        public bool IsResizable {
            get {
                return (bool)GetValue(IsResizableProperty);
            }
            set {
                SetValue(IsResizableProperty, value);
            }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.IsResizable"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIsResizablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            bool oldValue = (bool)e.OldValue;
            window.OnIsResizableChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the color of semi-transparent area over other windows.
        /// </summary>
        public Brush ModalBackground {
            get {
                return (Brush)GetValue(ModalBackgroundProperty);
            }
            set {
                SetValue(ModalBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the flag whether the maximize button should be visible.
        /// </summary>
        /// <value>If <value>true</value>, the maximize button is shown.</value>
        public bool ShowMaximizeButton {
            get {
                return (bool)GetValue(ShowMaximizeButtonProperty);
            }
            set {
                SetValue(ShowMaximizeButtonProperty, value);
            }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.ShowMaximizeButton"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnShowMaximizeButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            bool oldValue = (bool)e.OldValue;
            window.OnShowMaximizeButtonChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the flag whether the close button should be visible.
        /// </summary>
        /// <value>If <value>true</value>, the close button is shown.</value>
        public bool ShowCloseButton {
            get {
                return (bool)GetValue(ShowCloseButtonProperty);
            }
            set {
                SetValue(ShowCloseButtonProperty, value);
            }
        }
            
        /// <summary>
        /// Invoked when <see cref="C1Window.ShowCloseButton"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnShowCloseButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            bool oldValue = (bool)e.OldValue;
            window.OnShowCloseButtonChanged(oldValue);
        }
            
        /// <summary>
        /// Gets or sets the value that will be return by ShowModal.
        /// </summary>
        /// <value>It is automatically set to None again after Show or ShowModal.</value>
        public MessageBoxResult DialogResult {
            get {
                return (MessageBoxResult)GetValue(DialogResultProperty);
            }
            set {
                SetValue(DialogResultProperty, value);
            }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.DialogResult"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnDialogResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            MessageBoxResult oldValue = (MessageBoxResult)e.OldValue;
            window.OnDialogResultChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the flag whether the minimize button should be visible.
        /// </summary>
        /// <value>If <value>true</value> the minimize button is shown.</value>
        public bool ShowMinimizeButton {
            get {
                return (bool)GetValue(ShowMinimizeButtonProperty);
            }
            set {
                SetValue(ShowMinimizeButtonProperty, value);
            }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.ShowMinimizeButton"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnShowMinimizeButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            bool oldValue = (bool)e.OldValue;
            window.OnShowMinimizeButtonChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the window state.
        /// </summary>
        /// <value>If <see cref="C1WindowState.Maximized"/>, the window will fill the canvas.</value>
        public C1WindowState WindowState {
            get {
                return (C1WindowState)GetValue(WindowStateProperty);
            }
            set {
                SetValue(WindowStateProperty, value);
            }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.WindowState"/> is changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<C1WindowState>> WindowStateChanged;

        /// <summary>
        /// Invoked when <see cref="C1Window.WindowState"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnWindowStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            C1WindowState oldValue = (C1WindowState)e.OldValue;
            window.OnWindowStateChanged(oldValue);
            if (window.WindowStateChanged != null && window._throwWindowStateChanged)
                window.WindowStateChanged(window, new PropertyChangedEventArgs<C1WindowState> {
                    OldValue = (C1WindowState)e.OldValue,
                    NewValue = (C1WindowState)e.NewValue
                });
            window.ChangeVisualStateWindowState(true);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this window is draggable.
        /// </summary>
        /// <value>If <value>false</value>, then this window's position cannot be changed by dragging.</value>
        public bool IsDraggable {
            get {
                return (bool)GetValue(IsDraggableProperty);
            }
            set {
                SetValue(IsDraggableProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this widnow is being dragged.
        /// </summary>
        internal bool IsDragging {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        /// <summary>
        /// Invoked when <see cref="C1Window.IsDragging"/> is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIsDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            C1Window window = d as C1Window;
            window.ChangeVisualStateDrag(true);
        }
        #endregion

        #region Events
        /// <summary>
        /// Invoked when the window is closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Invoked before the <see cref="Closed"/> event when the window is closed.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Invoked when the position of this window changes.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Moves the window to the front of the current context or container.
        /// </summary>
        public void BringToFront() {
            if (_hasClosed) return;
            _context.WindowOrder.Remove(this);
            _context.WindowOrder.Add(this);
            fixWindowOrder();
            IsActive = true;
        }

        /// <summary>
        /// Changes the position (<see cref="Left"/> and <see cref="Top"/>) such that the window is centered on the containing canvas.
        /// </summary>
        public void CenterOnScreen() {
            OnLayout(() => {
                if (CanvasWidth < ActualWidth)
                    Left = 0;
                else
                    Left = (CanvasWidth - ActualWidth) / 2;
                if (CanvasHeight < ActualHeight)
                    Top = 0;
                else
                    Top = (CanvasHeight - ActualHeight) / 2;
            });
        }

        /// <summary>
        /// Adds a window to the <see cref="Canvas"/> and makes it visible.
        /// </summary>
        public void Show() {
            VerifyCanShow();
            if (!_canvas.Children.Contains(this)) {
                _canvas.Children.Add(this);
            }
            VerifyDefaultCanvasInserted();
            Visibility = Visibility.Visible;
            BringToFront();
            BringPopupToFront();
        }

        public void ShowModal() {
            VerifyCanShow();
            if (_canvas.Children.Contains(this) && Visibility == Visibility.Visible) {
                throw new InvalidOperationException("ShowModal can be called only on hidden windows.");
            }
            if (!_canvas.Children.Contains(this)) {
                _canvas.Children.Add(this);
            }
            VerifyDefaultCanvasInserted();
            _context.ModalWindow.Remove(this);
            _context.ModalWindow.Add(this);
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            this.SetValue(Canvas.ZIndexProperty, 100000);
            this.IsActive = true;
            Visibility = Visibility.Visible;
            if (!this.Focus()) {
                Loaded += (s, e) => { this.Focus(); };
            }
            BringPopupToFront();
        }

        /// <summary>
        /// Hides the window but keeps it in the Canvas.
        /// </summary>
        public void Hide() {
            Visibility = Visibility.Collapsed;
            fixWindowOrder();
        }

        /// <summary>
        /// Hides the window and removes it from the Canvas.
        /// </summary>
        public void Close() {
            if (_hasClosed) return;
            if (Closing != null) {
                CancelEventArgs e = new CancelEventArgs();
                Closing(this, e);
                if (e.Cancel) {
                    DialogResult = MessageBoxResult.None;
                    return;
                }
            }
            VisualStateManager.GoToState(this, "Closed", true);
            if (_closeStoryboard == null)
                OnCloseCompleted();
        }

        private void OnCloseCompleted() {
            _context.ModalWindow.Remove(this);
            if (_context.ActiveWindow == this)
                _context.ActiveWindow = null;
            while (_context.PreviousActiveWindows.Remove(this)) { }
            if (_context.PreviousActiveWindows.Count > 0)
                _context.PreviousActiveWindows.Last().IsActive = true;
            _context.WindowOrder.Remove(this);
            fixWindowOrder();
            this.Visibility = Visibility.Collapsed;
            _canvas.SizeChanged -= CanvasSizeChanged;
            _canvas.Children.Remove(this);
            _hasClosed = true;
            if (_context.ActiveWindow != null)
                _context.ActiveWindow.Focus();
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }
        #endregion

        #region Convencience properties that wrap internal properties.
        /// <summary>
        /// Gets or sets the <see cref="Canvas"/> that the window is added to when calling Show.
        /// </summary>
        public Canvas Canvas {
            get { return _canvas; }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (_hasClosed || _canvas != null && _canvas.Children.Contains(this))
                    throw new InvalidOperationException("Cannot change Canvas when window has opened");
                if (_canvas != null) {
                    _canvas.SizeChanged -= CanvasSizeChanged;
                    _context.WindowOrder.Remove(this);
                    fixWindowOrder();
                }
                _canvas = value;
                _canvas.SizeChanged += CanvasSizeChanged;
                if (!_contexts.TryGetValue(_canvas, out _context))
                    _contexts[_canvas] = _context = new Context();
                _context.WindowOrder.Add(this);
                CanvasSizeChanged(_canvas, null);
            }
        }
        #endregion
    }
}
