/*
 * Runs a window that lives on a WPF Canvas rather than as a top-level window. Every window on the
 * same canvas shares one Context, which holds the active window, a short activation history, the
 * stacking order and the list of modal windows. A static default canvas is created once and, when
 * possible, hosted in an adorner layer over the application's main window content. OnApplyTemplate
 * looks up the template parts and wires drag, resize, maximize, minimize and close handlers to
 * them, and those handlers change Left, Top, Width, Height and WindowState. Property-change
 * callbacks copy position into Canvas attached properties and update visual states, and
 * fixWindowOrder restacks the canvas children on the dispatcher after any activation, hide, close
 * or canvas resize.
 */
namespace C1.WPF {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class C1Window {
        /// <summary>
        /// Shared by every window that does not get another canvas; InitializeDefaultCanvas creates
        /// it on first use.
        /// </summary>
        internal static Canvas _defaultCanvas = null;
        private static bool _rootLoaded = false;
        internal Canvas _canvas;
        /// <summary>
        /// The Context shared with all windows on _canvas; the Canvas setter picks it from
        /// _contexts, or creates it there.
        /// </summary>
        internal Context _context;

        /// <summary>
        /// Last pointer position during a resize, in resize-border coordinates, corrected when the
        /// left or top edge moves.
        /// </summary>
        private Point previousPos;
        /// <summary>
        /// Each component is -1, 0 or 1 for the edge being dragged; (0,0) means no resize is in
        /// progress.
        /// </summary>
        private Point resizeDir = new Point();
        /// <summary>
        /// Unclamped size built up from pointer movement, so a clamped edge resumes tracking only
        /// once the pointer passes the limit again.
        /// </summary>
        private double virtualWidth, virtualHeight;
        /// <summary>
        /// Bounds saved on entering Maximized and restored on leaving it.
        /// </summary>
        private Rect restore;
        /// <summary>
        /// WindowState before the most recent change; ToggleMinimized returns to it.
        /// </summary>
        private C1WindowState _previousState;
        /// <summary>
        /// Smallest chrome size seen (window minus content), only ever grows; used as a lower bound
        /// when resizing.
        /// </summary>
        private Size minSize = new Size();
        /// <summary>
        /// Set at the end of OnCloseCompleted; afterwards Show throws and activation, dragging and
        /// resize presses are ignored.
        /// </summary>
        private bool _hasClosed = false;
        private Storyboard _closeStoryboard = null;

        /// <summary>
        /// Main window still awaited for adorner insertion; non-null means insertion of the default
        /// canvas is still pending.
        /// </summary>
        static Window _loadingMainWindow = null;

        /// <summary>
        /// One Context per canvas, keyed by the canvas instance.
        /// </summary>
        internal static Dictionary<Canvas, Context> _contexts = new Dictionary<Canvas, Context>();

        private void SetCustomDefaultValues() {
            InitializeDefaultCanvas();
            IsEnabled = true;
            // Registered with handledEventsToo, so a press that a child already handled still
            // raises the window and pulls focus into it, unless focus is already inside.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) => {
                e.Handled = true;
                BringToFront();
                FrameworkElement focus = PlatformIndependent.C1GetLogicalFocusedElement(this);
                if (focus != null && focus != this) {
                    // Walks up visual parents, falling back to the logical parent, to see whether
                    // the focused element sits inside this window.
                    while (focus != null) {
                        if (focus == this)
                            return;
                        focus = (VisualTreeHelper.GetParent(focus) ?? focus.Parent) as FrameworkElement;
                    }
                    this.Focus();
                }
            }), true);
            // Losing focus deactivates; OnIsActiveChanged then clears or records the context's
            // active window.
            LostFocus += (s, e) => {
                IsActive = false;
            };
            // The Canvas setter joins the default canvas's context and window order, and clamps
            // position to it.
            Canvas = _defaultCanvas;
            // Hold the last reported position; PositionChanged carries the old position, e.g.
            // moving from (10,20) to (30,20) raises it with (10,20) before the locals become
            // (30,20).
            double left = 0;
            double top = 0;
            LayoutUpdated += (a, b) => {
                if (Left != left || Top != top) {
                    if (PositionChanged != null)
                        PositionChanged(this, new PositionChangedEventArgs(new Point(left, top)));
                    left = Left;
                    top = Top;
                }
            };
            Loaded += (a, b) => {
                VisualStateManager.GoToState(this, "Open", true);
            };
            // Starts in Closed without a transition, so the Loaded handler can animate into Open.
            VisualStateManager.GoToState(this, "Closed", false);
        }

        /// <summary>
        /// Any keyboard focus entering the window brings it to front and sets IsActive.
        /// </summary>
        protected  override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            BringToFront();
        }

        #region Other static methods
        /// <summary>
        /// Adds the adorner and then clears the pending flag, so the verification that follows can
        /// report a canvas that never got a parent.
        /// </summary>
        private static void MainWindowLoaded() {
            AddAdorner();
            _loadingMainWindow = null;
            VerifyDefaultCanvasInserted();

        }
            
        /// <summary>
        /// Draws the default canvas above the main window content; returns without adding anything
        /// if the content is not a UIElement or has no adorner layer.
        /// </summary>
        private static void AddAdorner() {
            UIElement mainContent = _loadingMainWindow.Content as UIElement;
            if (mainContent == null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(mainContent);
            if (layer == null)
                return;
            layer.Add(new ContentAdorner(mainContent, _defaultCanvas));
        }

        /// <summary>
        /// Throws only when nothing is still pending, the canvas holds children and it has no
        /// visual parent.
        /// </summary>
        private static void VerifyDefaultCanvasInserted() {
            if (_loadingMainWindow == null && _defaultCanvas.Children.Count > 0 && VisualTreeHelper.GetParent(_defaultCanvas) == null)
                throw new InvalidOperationException("Couldn't insert default C1Window canvas into the visual tree. Try setting the canvas manually.");
        }

        /// <summary>
        /// Runs once; later calls see _defaultCanvas already set.
        /// </summary>
        private static void InitializeDefaultCanvas() {
            if (_defaultCanvas == null) {
                _defaultCanvas = new Canvas();
                Context context = new Context();
                _contexts[_defaultCanvas] = context;
                _defaultCanvas.SetValue(Canvas.ZIndexProperty, ZIndex);
                var app = Application.Current;
                // With no Application or main window nothing is inserted, and Show later throws
                // through VerifyDefaultCanvasInserted.
                if (app == null)
                    return;
                _loadingMainWindow = app.MainWindow;
                if (_loadingMainWindow == null)
                    return;
                if (_loadingMainWindow.IsLoaded)
                    MainWindowLoaded();
                else
                    _loadingMainWindow.Loaded += (a, b) => { MainWindowLoaded(); };
            }
        }
        #endregion

        private void BringPopupToFront()
        {
        }

        #region Overridable
        /// <summary>
        /// Invoked when <see cref="C1Window.ApplyTemplate"/> is called.
        /// </summary>
        public override void OnApplyTemplate() {
            // Each lookup appends its problem to this string; Root and Content are required, the
            // rest optional.
            string errors = String.Empty;
            base.OnApplyTemplate();

            _elementDrag = GetTemplateChild<FrameworkElement>(DragElementName, false, ref errors);
            if (_elementDrag != null) InitializeDragPart();
            _elementRoot = GetTemplateChild<FrameworkElement>(RootElementName, true, ref errors);
            _elementClose = GetTemplateChild<Button>(CloseElementName, false, ref errors);
            if (_elementClose != null) InitializeClosePart();
            _elementResize = GetTemplateChild<Border>(ResizeElementName, false, ref errors);
            if (_elementResize != null) InitializeResizePart();
            _elementContent = GetTemplateChild<FrameworkElement>(ContentElementName, true, ref errors);
            _elementMaximize = GetTemplateChild<Button>(MaximizeElementName, false, ref errors);
            if (_elementMaximize != null) InitializeMaximizePart();
            _elementMinimize = GetTemplateChild<Button>(MinimizeElementName, false, ref errors);
            if (_elementMinimize != null) InitializeMinimizePart();
            // In design mode template errors are swallowed, but visual states and
            // OnAfterApplyTemplate are then skipped.
            if (!string.IsNullOrEmpty(errors)) {
                if (!DesignerProperties.GetIsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1Window.\nDetails: {0}", errors));
            } else {
                ChangeVisualStateActive(false);
                ChangeVisualStateWindowState(false);
                ChangeVisualStateDrag(false);
                
                OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Looks for a storyboard on the Closed state of the OpenStates group; when one exists,
        /// Close waits for its Completed event before OnCloseCompleted runs.
        /// </summary>
        private void OnAfterApplyTemplate() {
            IEnumerable<VisualStateGroup> vsgs = VisualStateManager.GetVisualStateGroups(_elementRoot).Cast<VisualStateGroup>();
            if (vsgs != null) {
                VisualStateGroup openStates = vsgs.FirstOrDefault(vsg => vsg.Name == "OpenStates");
                if (openStates != null) {
                    VisualState vs = openStates.States.Cast<VisualState>().FirstOrDefault(s => s.Name == "Closed");
                    if (vs != null && vs.Storyboard != null) {
                        _closeStoryboard = vs.Storyboard;
                        _closeStoryboard.Completed += (s, e) => { OnCloseCompleted(); };
                    }
                }
            }
            restore = new Rect(Left, Top, Width, Height);
            // Passing Floating as the old value applies the current state's layout: a Maximized
            // window fills the canvas, other states keep their bounds. The calls that follow sync
            // parts with current property values.
            OnWindowStateChanged(C1WindowState.Floating);
            OnIsResizableChanged(false);
            OnShowMaximizeButtonChanged(false);
            OnShowMinimizeButtonChanged(false);
            OnShowCloseButtonChanged(false);
            // When the content's parent is a Border, the content is re-parented under an
            // AdornerDecorator so it gets its own adorner layer.
            Border b = _elementContent.Parent as Border;
            if (b != null) {
                var ad = new AdornerDecorator();
                b.Child = ad;
                ad.Child = _elementContent;
            }
        }
        #endregion

        private void InitializeDragPart() {
            dragHelper = new C1MouseHelper(_elementDrag);
            // Double-click toggles maximize only for resizable windows.
            dragHelper.MouseDoubleClick += (s, e) => {
                if (IsResizable) ToggleMaximized();
            };
            // Captured by both the start and move handlers; holds the last pointer position on the
            // canvas.
            Point previousPoint = new Point();
            dragHelper.MouseDragStart += (s, e) => {
                IsDragging = true;
                previousPoint = e.GetPosition(_canvas);
            };
            dragHelper.MouseDragEnd += (s, e) => {
                IsDragging = false;
            };
            dragHelper.MouseDragMove += (s, e) => {
                if (WindowState != C1WindowState.Maximized && IsDraggable && !_hasClosed) {
                    Size canvas = new Size(CanvasWidth, CanvasHeight);
                    Point pos = e.GetPosition(_canvas);
                    // Both positions are clamped to the canvas before subtracting, so pointer
                    // travel outside the canvas does not move the window; e.g. width 800, previous
                    // X 790, pointer at 850 moves Left by 10, not 60.
                    Left += Math.Min(canvas.Width, Math.Max(pos.X, 0)) - Math.Min(canvas.Width, Math.Max(previousPoint.X, 0));
                    Top += Math.Min(canvas.Height, Math.Max(pos.Y, 0)) - Math.Min(canvas.Height, Math.Max(previousPoint.Y, 0));
                    previousPoint = pos;
                    this.InvalidateMeasure();
                }
            };
        }

        private void InitializeClosePart() {
            // Setting a non-None DialogResult makes OnDialogResultChanged call Close.
            _elementClose.Click += (s, e) => { DialogResult = MessageBoxResult.Cancel; };
        }

        private void InitializeResizePart() {
            // Positions are taken relative to the resize border so ResizeDir can test them against
            // its thickness.
            _elementResize.MouseLeftButtonDown += (s, e) => { if (!_hasClosed) ResizeMouseDown(e.GetPosition(_elementResize)); };
            _elementResize.MouseMove += (s, e) => { if (!_hasClosed) ResizeMouseMove(e.GetPosition(_elementResize)); };
            // Entering and moving both update the hover cursor when no resize is in progress.
            _elementResize.MouseEnter += (s, e) => { if (!_hasClosed) ResizeMouseMove(e.GetPosition(_elementResize)); };
            _elementResize.MouseLeftButtonUp += (s, e) => { ResizeMouseUp(); };
        }

        private void InitializeMaximizePart() {
            _elementMaximize.Click += (s, e) => { ToggleMaximized(); };
        }

        private void InitializeMinimizePart() {
            _elementMinimize.Click += (s, e) => { ToggleMinimized(); };
        }

        #region Toggle state methods
        private void ToggleMaximized() {
            WindowState = (WindowState == C1WindowState.Maximized) ? C1WindowState.Floating : C1WindowState.Maximized;
        }

        /// <summary>
        /// Restores the state held before minimizing, since each WindowState change overwrites
        /// _previousState.
        /// </summary>
        private void ToggleMinimized() {
            WindowState = (WindowState == C1WindowState.Minimized) ? _previousState : C1WindowState.Minimized;
        }
        #endregion

        #region On property changed methods
        /// <summary>
        /// Canvas placement uses the rounded value while Left keeps the exact one.
        /// </summary>
        private void OnLeftChanged(double oldValue) {
            SetValue(Canvas.LeftProperty, Math.Round(Left));
        }

        private void OnTopChanged(double oldValue) {
            SetValue(Canvas.TopProperty, Math.Round(Top));
        }

        private void OnIsActiveChanged(bool oldValue) {
            if (_hasClosed) return;
            // Records the outgoing active window when this window is losing activation, or when
            // another window is active and not already the newest history entry, which avoids
            // consecutive duplicates; history keeps the newest maxWindowHistory entries.
            if ((!IsActive && _context.ActiveWindow == this) ||
                (_context.ActiveWindow != this && _context.ActiveWindow != null && _context.PreviousActiveWindows.LastOrDefault() != _context.ActiveWindow)) {
                _context.PreviousActiveWindows.Add(_context.ActiveWindow);
                while (_context.PreviousActiveWindows.Count > maxWindowHistory)
                    _context.PreviousActiveWindows.RemoveAt(0);
            }
            if (IsActive) {
                // Setting the old window's IsActive to false re-enters this method for that
                // window.
                if (_context.ActiveWindow != this && _context.ActiveWindow != null)
                    _context.ActiveWindow.IsActive = false;
                _context.ActiveWindow = this;
            } else if (_context.ActiveWindow == this)
                _context.ActiveWindow = null;
        }

        private void OnWindowStateChanged(C1WindowState oldValue) {
            _previousState = oldValue;
            // Bounds are saved only on entering Maximized and restored only on leaving it;
            // Floating and Minimized switches leave bounds unchanged.
            if (WindowState == C1WindowState.Maximized) {
                restore = new Rect(Left, Top, Width, Height);
                Left = 0; 
                Top = 0;
                Width = CanvasWidth;
                Height = CanvasHeight;
            } else if (oldValue == C1WindowState.Maximized) {
                Left = restore.Left;
                Top = restore.Top;
                Width = restore.Width;
                Height = restore.Height;
            }
            UpdateResize();
        }

        private void UpdateResize() {
            if (_elementResize != null)
                _elementResize.IsHitTestVisible = IsResizable && WindowState == C1WindowState.Floating;
        }

        private void OnIsResizableChanged(bool oldValue) {
            if (_elementResize != null) {
                UpdateResize();
                // Turning resizing off cancels any resize in progress.
                if (!IsResizable) ResizeMouseUp();
            }
            // Maximize visibility depends on IsResizable as well, so it is recomputed here.
            OnShowMaximizeButtonChanged(ShowMaximizeButton);
        }

        private void OnShowMaximizeButtonChanged(bool oldValue) {
            if (_elementMaximize != null)
                _elementMaximize.Visibility = (IsResizable && ShowMaximizeButton) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnShowCloseButtonChanged(bool oldValue) {
            if (_elementClose != null)
                _elementClose.Visibility = (ShowCloseButton) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnShowMinimizeButtonChanged(bool oldValue) {
            if (_elementMinimize != null)
                _elementMinimize.Visibility = (ShowMinimizeButton) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnDialogResultChanged(MessageBoxResult oldValue) {
            // Any result other than None closes; Close sets it back to None if Closing cancels.
            if (DialogResult != MessageBoxResult.None)
                Close();
        }
        #endregion

        #region Mathematics for resizing
        /// <summary>
        /// Capturing keeps move events arriving when the pointer leaves the border; Width and
        /// Height take the rendered size, replacing any automatic size, as the start point.
        /// </summary>
        internal void ResizeMouseDown(Point pos) {
            _elementResize.TryCaptureMouse();
            previousPos = pos;
            resizeDir = ResizeDir(pos);
            Width = virtualWidth = ActualWidth;
            Height = virtualHeight = ActualHeight;
        }

        internal void ResizeMouseMove(Point pos) {
            if (resizeDir != new Point()) {
                // Direction flips the sign for left and top edges: dragging the left edge 10 left
                // gives shift.X = -1 * -10 = 10, widening by 10.
                Point shift = new Point(resizeDir.X * (pos.X - previousPos.X), resizeDir.Y * (pos.Y - previousPos.Y));
                virtualWidth += shift.X;
                virtualHeight += shift.Y;
                // The size change actually applied after clamping, which may be less than the
                // pointer movement.
                Point move = new Point(BoundWidth(virtualWidth) - Width, BoundHeight(virtualHeight) - Height);
                Width += move.X;
                Height += move.Y;
                // Left and top edges also move the window by the applied change, keeping the
                // opposite edge fixed.
                if (resizeDir.X < 0)
                    Left -= move.X;
                if (resizeDir.Y < 0)
                    Top -= move.Y;
                // When the left or top edge moves, the border moves too, so the stored pointer is
                // shifted into the new coordinates; e.g. X from 2 to -8 with move 10 stores 2.
                previousPos = new Point(pos.X + ((resizeDir.X < 0) ? move.X : 0), pos.Y + ((resizeDir.Y < 0) ? move.Y : 0));
            } else {
                // Not resizing: picks the hover cursor for the edge or corner under the pointer.
                Point dir = ResizeDir(pos);
                if ((dir.X == -1 && dir.Y == -1) || dir.X == 1 && dir.Y == 1) 
                    _elementResize.Cursor = Cursors.SizeNWSE;
                else if ((dir.X == -1 && dir.Y == 1) || (dir.X == 1 && dir.Y == -1))
                    _elementResize.Cursor = Cursors.SizeNESW;
                else if (dir.X != 0)
                    _elementResize.Cursor = Cursors.SizeWE;
                else if (dir.Y != 0)
                    _elementResize.Cursor = Cursors.SizeNS;
                else
                    _elementResize.Cursor = Cursors.Arrow;
            }
        }

        internal void ResizeMouseUp() {
            _elementResize.ReleaseMouseCapture();
            resizeDir = new Point();
        }

        /// <summary>
        /// Within the border thickness of an edge gives -1 (left/top) or 1 (right/bottom); with
        /// thickness 4 and width 300, X=2 gives -1, X=297 gives 1, X=150 gives 0.
        /// </summary>
        private Point ResizeDir(Point pos) {
            Point dir = new Point();
            if (pos.X < _elementResize.BorderThickness.Left)
                dir.X = -1;
            else if (pos.X >= _elementResize.ActualWidth - _elementResize.BorderThickness.Right)
                dir.X = 1;
            if (pos.Y < _elementResize.BorderThickness.Top)
                dir.Y = -1;
            else if (pos.Y >= _elementResize.ActualHeight - _elementResize.BorderThickness.Bottom)
                dir.Y = 1;
            return dir;
        }

        /// <summary>
        /// Lower bound is the largest of MinWidth, the root's MinWidth and the chrome width; e.g.
        /// window 300 with content 280 keeps width at least 20. Upper bound is the smaller of both
        /// MaxWidth values.
        /// </summary>
        private double BoundWidth(double width) {
            minSize.Width = Math.Max(minSize.Width, ActualWidth - _elementContent.ActualWidth);
            double minWidth = Math.Max(MinWidth, Math.Max(_elementRoot.MinWidth, minSize.Width));
            double maxWidth = Math.Min(MaxWidth, _elementRoot.MaxWidth);
            return Math.Min(Math.Max(width, minWidth), maxWidth);
        }

        private double BoundHeight(double height) {
            minSize.Height = Math.Max(minSize.Height, ActualHeight - _elementContent.ActualHeight);
            double minHeight = Math.Max(MinHeight, Math.Max(_elementRoot.MinHeight, minSize.Height));
            double maxHeight = Math.Min(MaxHeight, _elementRoot.MaxHeight);
            return Math.Min(Math.Max(height, minHeight), maxHeight);
        }
        #endregion

        private double CanvasWidth {
            get {
                // Before the canvas is laid out, its ActualWidth is 0, so an explicit Width is
                // used if set.
                return (Canvas.ActualWidth == 0 && !double.IsNaN(Canvas.Width)) ? Canvas.Width : Canvas.ActualWidth;
            }
        }

        private double CanvasHeight {
            get {
                return (Canvas.ActualHeight == 0 && !double.IsNaN(Canvas.Height)) ? Canvas.Height : Canvas.ActualHeight;
            }
        }

        private void VerifyCanShow() {
            if (_hasClosed)
                throw new InvalidOperationException("Cannot call Show or ShowModal after window has closed.");
        }

        #region Adjust Z-Index of windows and Modal state
        /// <summary>
        /// Returns before a template is applied; otherwise restacks later on the dispatcher.
        /// </summary>
        private void fixWindowOrder() {
            if (_elementRoot == null)
                return;

            Dispatcher.BeginInvoke((Action)delegate {
                // Windows get ascending ZIndex in WindowOrder order, the last one on top. Visible
                // modal windows are then renumbered above them, the modal layer goes just below
                // the last modal, and that modal moves above it: three ordinary windows get 0..2,
                // two modals get 3 and 4, then the layer gets 5 and the last modal 6.
                int zIndex = 0;
                foreach (C1Window window in _context.WindowOrder)
                    window.SetValue(Canvas.ZIndexProperty, zIndex++);

                // The layer is removed each time and re-added only while a visible modal window
                // exists.
                _canvas.Children.Remove(_context.ModalLayer);
                var modalWindows = _context.ModalWindow.Where(w => w.Visibility == Visibility.Visible).ToList();
                if (modalWindows.Count > 0) {
                    foreach (var window in modalWindows)
                        window.SetValue(Canvas.ZIndexProperty, zIndex++);

                    C1Window lastModal = modalWindows[modalWindows.Count - 1];
                    lastModal.SetValue(Canvas.ZIndexProperty, zIndex + 1);
                    _context.ModalLayer.Fill = lastModal.ModalBackground;
                    _context.ModalLayer.SetValue(Canvas.ZIndexProperty, zIndex);
                    _canvas.Children.Add(_context.ModalLayer);
                }
            });
        }

        /// <summary>
        /// Runs the action once on the next layout pass after invalidating measure, so ActualWidth
        /// and ActualHeight are current; the handler is first assigned so the lambda can
        /// unsubscribe itself.
        /// </summary>
        private void OnLayout(Action a) {
            EventHandler handler = (s, e) => { };
            handler = (s, e) => {
                a.Invoke();
                LayoutUpdated -= handler;
            };
            LayoutUpdated += handler;
            InvalidateMeasure();
        }
        #endregion

        /// <summary>
        /// Also called directly by the Canvas setter with null arguments. A maximized window
        /// follows the canvas size; otherwise position is clamped into the canvas.
        /// </summary>
        internal void CanvasSizeChanged(object sender, SizeChangedEventArgs e) {
            if (WindowState == C1WindowState.Maximized) {
                Width = Canvas.ActualWidth;
                Height = Canvas.ActualHeight;
            } else {
                // Right and bottom are clamped before left and top, so a window larger than the
                // canvas ends at 0; e.g. canvas 500, window 600 at Left 50 becomes -100 and then
                // 0.
                if (Left + ActualWidth > Canvas.ActualWidth)
                    Left = Canvas.ActualWidth - ActualWidth;
                if (Top + ActualHeight > Canvas.ActualHeight)
                    Top = Canvas.ActualHeight - ActualHeight;
                if (Left < 0)
                    Left = 0;
                if (Top < 0)
                    Top = 0;   
            }
            // The modal layer covers the whole canvas.
            _context.ModalLayer.Width = Canvas.ActualWidth;
            _context.ModalLayer.Height = Canvas.ActualHeight;
            
            // Clips the canvas so windows dragged or sized past its edges are not drawn outside
            // it.
            _canvas.Clip = new RectangleGeometry {
                Rect = new Rect(0, 0, _canvas.ActualWidth, _canvas.ActualHeight)
            };
            fixWindowOrder();
        }

#region Visual State Manager
        /// <summary>
        /// Each of these methods selects exactly one state per group from the current property
        /// value.
        /// </summary>
        protected void ChangeVisualStateActive(bool useTransitions) {
            if (!IsActive)
                VisualStateHelper.GoToState(this, "Inactive", useTransitions);

            if (IsActive)
                VisualStateHelper.GoToState(this, "Active", useTransitions);
        }

        protected void ChangeVisualStateWindowState(bool useTransitions) {
            if (WindowState == C1WindowState.Minimized)
                VisualStateHelper.GoToState(this, "Minimized", useTransitions);

            if (WindowState == C1WindowState.Maximized)
                VisualStateHelper.GoToState(this, "Maximized", useTransitions);

            if (WindowState == C1WindowState.Floating)
                VisualStateHelper.GoToState(this, "Floating", useTransitions);
        }

        protected void ChangeVisualStateDrag(bool useTransitions) {
            if (!IsDragging)
                VisualStateHelper.GoToState(this, "Still", useTransitions);

            if (IsDragging)
                VisualStateHelper.GoToState(this, "Dragged", useTransitions);
        }
#endregion
    }
}
