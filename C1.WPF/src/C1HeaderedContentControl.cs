using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Util.Licensing;

namespace C1.WPF
{
    /// <summary>
    /// Represents a headered content control that contains header and content.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [LicenseProvider]
    public class C1HeaderedContentControl : ContentControl
    {
        #region Ctors

        public C1HeaderedContentControl()
            : base()
        {
            this.DefaultStyleKey = typeof(C1HeaderedContentControl);

            this.Loaded += (a, b) =>
            {
                this.ChangeVisualStateCommon(false);
            };

            this.IsEnabledChanged += (s, a) =>
            {
                this.ChangeVisualStateCommon(true);
            };

            SetCustomDefaultValues();
        }

        private void SetCustomDefaultValues()
        {
            LicenseHelper.License(typeof(C1HeaderedContentControl), this);
            this.IsTabStop = false;
            this.IsEnabled = true;
        }

        #endregion Ctors

        #region Fields

#pragma warning disable 612, 618

        // Summary:
        //     Identifies the HeaderVerticalContentAlignment dependency property.
        /// <summary>
        /// Gets or sets the vertical position of the content within the control's header.
        /// </summary>
        [Obsolete("Use VerticalHeaderAlignment instead.")]
        public static readonly DependencyProperty HeaderVerticalContentAlignmentProperty =
            DependencyProperty.Register("HeaderVerticalContentAlignment", typeof(HorizontalAlignment), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HeaderHorizontalContentAlignment dependency property.
        /// <summary>
        /// Gets or sets the horizontal position of the content within the control's header.
        /// </summary>
        [Obsolete("Use HorizontalHeaderAlignment instead.")]
        public static readonly DependencyProperty HeaderHorizontalContentAlignmentProperty =
            DependencyProperty.Register("HeaderHorizontalContentAlignment", typeof(VerticalAlignment), typeof(C1HeaderedContentControl), null);
#pragma warning restore 612, 618

        // Summary:
        //     Identifies the Header dependency property.
        /// <summary>
        /// Gets or sets the header content.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(C1HeaderedContentControl),
            new PropertyMetadata(OnHeaderPropertyChanged));

        // Summary:
        //     Identifies the HeaderTemplate dependency property.
        /// <summary>
        /// Gets or sets a data template that is used to display the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HeaderFontFamily dependency property.
        /// <summary>
        /// Gets or sets the font family.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderFontFamilyProperty =
            DependencyProperty.Register("HeaderFontFamily", typeof(FontFamily), typeof(C1HeaderedContentControl),
            new PropertyMetadata(new FontFamily("http://schemas.microsoft.com/winfx/2006/xaml/presentation#"
                                                                        + SystemFonts.MessageFontFamily
                                                                        )));

        // Summary:
        //     Identifies the HeaderFontSize dependency property.
        /// <summary>
        /// Gets or sets the size of the header's text content.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty =
            DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(C1HeaderedContentControl),
            new PropertyMetadata(11d));

        // Summary:
        //     Identifies the HeaderFontStretch dependency property.
        /// <summary>
        /// Gets or sets the degree to which a font is condensed or expanded
        /// on the screen. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStretchProperty =
            DependencyProperty.Register("HeaderFontStretch", typeof(FontStretch), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HeaderFontStyle dependency property.
        /// <summary>
        /// Gets or sets the style in which the text is rendered.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStyleProperty =
            DependencyProperty.Register("HeaderFontStyle", typeof(FontStyle), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HeaderFontWeight dependency property.
        /// <summary>
        /// Gets or sets the weight or thickness of the specified font.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderFontWeightProperty =
            DependencyProperty.Register("HeaderFontWeight", typeof(FontWeight), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HeaderPadding dependency property.
        /// <summary>
        /// Gets or sets the padding.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty =
            DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HorizontalHeaderAlignment dependency property.
        /// <summary>
        /// Gets or sets the horizontal alignment of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HorizontalHeaderAlignmentProperty =
            DependencyProperty.Register("HorizontalHeaderAlignment", typeof(HorizontalAlignment), typeof(C1HeaderedContentControl),
            new PropertyMetadata(HorizontalAlignment.Stretch));

        // Summary:
        //     Identifies the VerticalHeaderAlignment dependency property.
        /// <summary>
        /// Gets or sets the vertical alignment of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty =
            DependencyProperty.Register("VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(C1HeaderedContentControl),
            new PropertyMetadata(VerticalAlignment.Stretch));

        // Summary:
        //     Identifies the HeaderBackground dependency property.
        /// <summary>
        /// Gets or sets a brush that describes the background of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(C1HeaderedContentControl), null);

        // Summary:
        //     Identifies the HeaderForeground dependency property.
        /// <summary>
        /// Gets or sets a brush that describes the foreground of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(C1HeaderedContentControl), null);

        #endregion Fields

        #region Properties

#pragma warning disable 612, 618
        /// <summary>
        /// Gets or sets the vertical position of the content within the control's header.
        /// </summary>
        [Obsolete("Use VerticalHeaderAlignment instead.")]
        public HorizontalAlignment HeaderVerticalContentAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(HeaderVerticalContentAlignmentProperty);
            }
            set
            {
                SetValue(HeaderVerticalContentAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal position of the content within the control's header.
        /// </summary>
        [Obsolete("Use HorizontalHeaderAlignment instead.")]
        public VerticalAlignment HeaderHorizontalContentAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(HeaderHorizontalContentAlignmentProperty);
            }
            set
            {
                SetValue(HeaderHorizontalContentAlignmentProperty, value);
            }
        }
#pragma warning restore 612, 618

        /// <summary>
        /// Gets or sets the header content.
        /// This is a DependencyProperty.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as C1HeaderedContentControl;
            var oldValue = e.OldValue;
            owner.OnHeaderChanged(oldValue);
        }

        void OnHeaderChanged(object oldValue)
        {
            RemoveLogicalChild(oldValue);
            AddLogicalChild(Header);
        }

        /// <summary>
        /// Gets or sets a data template that is used to display the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font family.
        /// This is a DependencyProperty.
        /// </summary>
        public FontFamily HeaderFontFamily
        {
            get { return (FontFamily)GetValue(HeaderFontFamilyProperty); }
            set { SetValue(HeaderFontFamilyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the header's text content.
        /// This is a DependencyProperty.
        /// </summary>
        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the degree to which a font is condensed or expanded
        /// on the screen. This is a DependencyProperty.
        /// </summary>
        public FontStretch HeaderFontStretch
        {
            get { return (FontStretch)GetValue(HeaderFontStretchProperty); }
            set { SetValue(HeaderFontStretchProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style in which the text is rendered.
        /// This is a DependencyProperty.
        /// </summary>
        public FontStyle HeaderFontStyle
        {
            get { return (FontStyle)GetValue(HeaderFontStyleProperty); }
            set { SetValue(HeaderFontStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the weight or thickness of the specified font.
        /// This is a DependencyProperty.
        /// </summary>
        public FontWeight HeaderFontWeight
        {
            get { return (FontWeight)GetValue(HeaderFontWeightProperty); }
            set { SetValue(HeaderFontWeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the padding.
        /// This is a DependencyProperty.
        /// </summary>
        public Thickness HeaderPadding
        {
            get { return (Thickness)GetValue(HeaderPaddingProperty); }
            set { SetValue(HeaderPaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public HorizontalAlignment HorizontalHeaderAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty); }
            set { SetValue(HorizontalHeaderAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public VerticalAlignment VerticalHeaderAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty); }
            set { SetValue(VerticalHeaderAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that describes the background of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that describes the foreground of the control's header.
        /// This is a DependencyProperty.
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        #endregion Properties

        #region IsMouseOverChanged event

        private EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChangedHandler;
        bool _throwIsMouseOverChanged = true;

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
        {
            add
            {
                this.IsMouseOverChangedHandler += value;
            }
            remove
            {
                this.IsMouseOverChangedHandler -= value;
            }
        }

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as C1HeaderedContentControl;
            if (owner.IsMouseOverChangedHandler != null && owner._throwIsMouseOverChanged)
            {
                owner.IsMouseOverChangedHandler(owner,
                    new PropertyChangedEventArgs<bool>()
                    {
                        OldValue = (bool)e.OldValue,
                        NewValue = (bool)e.NewValue
                    });
            }

            owner.ChangeVisualStateCommon(true);
        }

        #endregion IsMouseOverChanged event

        #region ForceMouseOver
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1HeaderedContentControl),
            new PropertyMetadata(OnForceMouseOverPropertyChanged));
        /// <summary>
        /// Gets or sets whether the visual state should be Mouse Over instead of Normal.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as C1HeaderedContentControl;
            owner.ChangeVisualStateCommon(true);
        }
        #endregion ForceMouseOver

        #region Protected methods

        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (IsEnabled && (IsMouseOver || ForceMouseOver))
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }

            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        public override void OnApplyTemplate()
        {
            var reason = string.Empty;
            base.OnApplyTemplate();
            if (!string.IsNullOrEmpty(reason))
            {
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1HeaderedContentControl.\nDetails: {0}", reason));
                }
            }
            else
            {
                this.ChangeVisualStateCommon(false);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == UIElement.IsMouseOverProperty)
            {
                OnIsMouseOverPropertyChanged(this, e);
            }
        }

        #endregion Protected methods
    }
}
