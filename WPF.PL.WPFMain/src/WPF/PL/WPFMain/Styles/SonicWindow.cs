/*
 * Provides a window with custom chrome from the SonicWindowStyle template, whose named parts
 * supply the title label, icon bar, title row and close, maximize and minimize buttons.
 * OnApplyTemplate finds those parts, wires the buttons and title-area dragging, then applies the
 * stored title, icon visibility, window type and title height. Setters that touch the template
 * have no effect until it exists, so OnApplyTemplate reapplies their values. Maximize is emulated
 * by sizing the window to the working area of the screen under the cursor, and restore uses the
 * bounds saved in DefaulteSize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Interop;
using WPF.PL.WPFMain.Windows.Main;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Styles
{
    public class SonicWindow : Window
    {
        #region Members
        private Button mBtnClose; 
        private Button mBtnMaximize; 
        private Button mBtnMinimize;
        private bool maximized;
        #endregion

        public SonicWindow()
        {
            this.Style = (Style)Application.Current.Resources["SonicWindowStyle"];
            // Height is capped at the primary screen's maximized height.
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }

        /// <summary>
        /// Bounds saved just before the emulated maximize and put back on restore.
        /// </summary>
        public System.Windows.Rect DefaulteSize { get; set; }

        string _mWindowTitle = string.Empty;
        /// <summary>
        /// Read by SetWindowType: CloseOnly and WorkingDialog hide buttons, and any other value
        /// leaves them all visible.
        /// </summary>
        string _mWindowType = "Regular";
        bool _showicon = true;

        double _sonictitleheight = 30;
        public double SonicTitleHeight
        {
            get
            {
                return _sonictitleheight;
            }
            set
            {
                _sonictitleheight = value;
                // Before the template is applied GetTemplateChild finds nothing, so this only
                // stores the value for OnApplyTemplate.
                SetTitleHeight();
            }
        }
        public string WindowTitle
        {
            get
            {
                return _mWindowTitle;
            }
            set
            {
                // Only stored; the shown label changes through SetWindowTitle or when the template
                // is applied.
                _mWindowTitle = value;
            }
        }

        public string WindowType
        {
            get
            {
                return _mWindowType;
            }
            set
            {
                // Takes effect only when the template is applied, since this setter does not call
                // SetWindowType.
                _mWindowType = value;
            }
        }

        public SonicMeter Meter { get; set; }

        public bool IsIconVisible
        {
            get
            {
                return _showicon;
            }
            set
            {
                _showicon = value;
                ShowIcon();
            }
        }

        public override void OnApplyTemplate()
        {									
            base.OnApplyTemplate();
            mBtnClose = GetTemplateChild("PART_btnClose") as Button;
			mBtnMaximize = GetTemplateChild("PART_btnMaximize") as Button;
			mBtnMinimize = GetTemplateChild("PART_btnMinimize") as Button;

			Grid titlearea = GetTemplateChild("PART_TitleArea") as Grid;
			if (titlearea != null)
				titlearea.MouseLeftButtonDown += (a, b) => { if (!maximized) DragMove(); };

            if (mBtnClose != null)
            {
                mBtnClose.Click += new RoutedEventHandler(BtnClose_Click);
            }
            if (mBtnMinimize != null)
            {
                mBtnMinimize.Click += new RoutedEventHandler(BtnMinimize_Click);
            }
            if (mBtnMaximize != null)
            {
                mBtnMaximize.Click += new RoutedEventHandler(BtnMaximize_Click);
            }
            // These steps rely on the template parts, so they run after base.OnApplyTemplate and
            // the part lookups above.
            SetWindowTitle(_mWindowTitle);
            ShowIcon();
            SetWindowType();
            SetTitleHeight();
        }

        /// <summary>
        /// Changes the displayed title without updating WindowTitle, so a later template
        /// application shows the stored value again.
        /// </summary>
        public void SetWindowTitle(string titlename)
        {
            Label title = GetTemplateChild("PART_lblTitle") as Label;
            if (title != null)
            {
                title.Content = titlename;
            }
        }

        private void SetTitleHeight()
        {
            Grid rootgrid = GetTemplateChild("WindowGrid") as Grid;
            if (rootgrid != null)
            {
                // Row 0 of WindowGrid is the title row, sized in device-independent units.
                rootgrid.RowDefinitions[0].Height = new GridLength(_sonictitleheight);
            }
        }

        private void SetWindowType()
        {
            if (WindowType == "CloseOnly")
            {
                // Hidden keeps the buttons' space in the layout, unlike Collapsed.
                mBtnMinimize.Visibility = Visibility.Hidden;
                mBtnMaximize.Visibility = Visibility.Hidden;
            }

            if (WindowType == "WorkingDialog")
            {
                mBtnClose.Visibility = Visibility.Hidden;
                mBtnMinimize.Visibility = Visibility.Hidden;
                mBtnMaximize.Visibility = Visibility.Hidden;
                StackPanel titleBar = GetTemplateChild("PART_btnStackPanel") as StackPanel;
                titleBar.Visibility = Visibility.Hidden;
                StackPanel iconTitlebar = GetTemplateChild("PART_TitleBar") as StackPanel;
                // With the button panel hidden, the icon and title bar is stretched across three
                // columns.
                Grid.SetColumnSpan(iconTitlebar, 3);
            }

            
        }

        private void ShowIcon()
        {
            StackPanel iconTitlebar = GetTemplateChild("PART_TitleBar") as StackPanel;
            if (iconTitlebar != null)
            {
                if (_showicon)
                {
                    iconTitlebar.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed, so the hidden bar takes no layout space.
                    iconTitlebar.Visibility = Visibility.Collapsed;
                }
            }
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // maximized tracks the emulated state; WindowState is never set to Maximized here.
                if (maximized == false)
                {
                    maximized = true;
                    
                    DefaulteSize = new System.Windows.Rect() { Width = this.Width, Height = this.Height, X = this.Left, Y = this.Top };

                    var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                    // Screen reports device pixels, and TransformFromDevice converts them to WPF
                    // units, so at 150% scaling a 2880 by 1620 working area becomes 1920 by 1080.
                    var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                    var areaTopLeft = fromDevice.Transform(new Point(screen.WorkingArea.X, screen.WorkingArea.Y));
                    var areaSize = fromDevice.Transform(new Vector(screen.WorkingArea.Width, screen.WorkingArea.Height));
                    this.Height = areaSize.Y;  
                    this.Width = areaSize.X; 
                    this.Left = areaTopLeft.X;          
                    this.Top = areaTopLeft.Y;          

                    // Resizing and the system border are switched off while the window covers the
                    // working area.
                    ResizeMode = ResizeMode.NoResize;
                    this.WindowStyle = WindowStyle.None;
                }
                else
                {
                    // Restore sets the grip resize mode and returns the window to the saved
                    // bounds.
                    this.WindowState = WindowState.Normal;
                    this.ResizeMode = ResizeMode.CanResizeWithGrip;
                    this.Height = DefaulteSize.Height;
                    this.Width = DefaulteSize.Width;
                    Left = DefaulteSize.Left;
                    Top = DefaulteSize.Top;
                    maximized = false;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failing click does not throw out of the
                // handler.
                Utils.WriteException(ex, "");
            }
        }

        void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
    }
}
