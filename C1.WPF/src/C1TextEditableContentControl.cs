using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

#if C1WPF_NAMESPACE
namespace C1.WPF
#else
namespace Xceed.Wpf.Toolkit
#endif
{
    [TemplatePart(Name = C1TextEditableContentControl.EditControlElementName, Type = typeof(C1TextBoxBase))]
    [TemplatePart(Name = C1TextEditableContentControl.ContentControlElementName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "Unwatermarked", GroupName = "WatermarkStates")]
    [TemplateVisualState(Name = "Watermarked", GroupName = "WatermarkStates")]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    public class C1TextEditableContentControl : C1EditableContentControl
    {
        internal const string EditControlElementName = "EditControl";
        internal const string ContentControlElementName = "ContentControl";
		internal bool IsReadOnly;

		string _oldText = string.Empty;
		int _oldSelectionStart;
		int _oldSelectionLength;

        internal C1KeyEventArgs _lastKey;

		string _textBeforeEditing;

		#region Event handlers

		public event EventHandler<ValidateInputEventArgs> ValidateInput;
		public event EventHandler<KeyEventArgs> TextBoxKeyDown;
		public event EventHandler<KeyEventArgs> TextBoxKeyUp;
		public event EventHandler<TextEditedEventArgs> TextEdited;

		#endregion // Event handlers

        #region Dependency properties


        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register( "TextAlignment", typeof( TextAlignment ), typeof( C1TextEditableContentControl ), null );

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register( "Watermark", typeof( object ), typeof( C1TextEditableContentControl ), null );

        public static readonly DependencyProperty IsWatermarkedProperty =
          DependencyProperty.Register( "IsWatermarked", typeof( bool ), typeof( C1TextEditableContentControl ), new PropertyMetadata( new PropertyChangedCallback( OnIsWatermarkedPropertyChanged ) ) );

		public static readonly DependencyProperty FocusCuesVisibilityProperty =
			 DependencyProperty.Register( "FocusCuesVisibility", typeof( Visibility ), typeof( C1TextEditableContentControl ),
			 new PropertyMetadata( Visibility.Visible ) );

		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
			 DependencyProperty.Register( "DisabledCuesVisibility", typeof( Visibility ), typeof( C1TextEditableContentControl ), new PropertyMetadata( Visibility.Visible ) );

		/// <summary>
		/// Identifies the ValidationDecoratorStyle property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty =
		   DependencyProperty.Register( "ValidationDecoratorStyle", typeof( Style ), typeof( C1TextEditableContentControl ), null );

		/// <summary>
		/// Identifies the SelectionBackground property.
		/// </summary>
		public static readonly DependencyProperty SelectionBackgroundProperty =
			DependencyProperty.Register( "SelectionBackground", typeof( Brush ), typeof( C1TextEditableContentControl ), null );

		/// <summary>
		/// Identifies the SelectionForeground property.
		/// </summary>
		public static readonly DependencyProperty SelectionForegroundProperty =
			DependencyProperty.Register( "SelectionForeground", typeof( Brush ), typeof( C1TextEditableContentControl ), null );
		/// <summary>
		/// Identifies the CaretBrush property.
		/// </summary>
		public static readonly DependencyProperty CaretBrushProperty =
			DependencyProperty.Register( "CaretBrush", typeof( Brush ), typeof( C1TextEditableContentControl ), null );


		#endregion //Dependency properties

		public C1TextEditableContentControl()
        {
			DefaultStyleKey = typeof( C1TextEditableContentControl );
			Loaded += ( s, e ) => ChangeVisualStateWatermark( false );
			new Action( SetCustomDefaultValues )();
		}

		#region Protected Methods

		protected override void OnIsInEditModeChanged( bool oldValue )
		{
			if( _isLoaded )
			{
				if( !IsInEditMode )
				{
					if( ContentConverter != null )
						ActualContent = ContentConverter.ConvertFromString( _elementEditControl.Text );
				}
				else
				{
					UpdateIsReadOnly();
					UpdateText( ActualContent );
				}

				base.OnIsInEditModeChanged( oldValue );

			}

			UpdateIsWatermarked();
		}

		internal override void OnActualContentChanged( object oldContent, object newContent )
		{
			if( _isLoaded )
			{
				bool isValidInput = OnIsValidInput( ConvertToString( newContent ) );
				if( isValidInput && _elementEditControl != null )
				{
					UpdateText( newContent );
				}
				UpdateVisualState();
			}

			UpdateIsWatermarked();
		}

		#endregion //Non-Public Methods

		#region Internal Properties

		internal bool _isLoaded;
		internal C1TextBoxBase _elementEditControl;
		internal ContentPresenter _elementContentControl;

		#endregion

		#region Public Properties

		public C1TextBoxBase EditTextBox
		{
			get { return _elementEditControl; }
		}

        /// <summary>
		/// Gets or sets the TextAlignment setting applied to this control.
		/// </summary>
		public TextAlignment TextAlignment
		{
			get
			{
				return (TextAlignment)GetValue( TextAlignmentProperty );
			}
			set
			{
				SetValue( TextAlignmentProperty, value );
			}
		}

        /// <summary>
		/// Gets or sets the content displayed as a watermark.
		/// </summary>
		public object Watermark
		{
			get
			{
				return GetValue( WatermarkProperty );
			}
			set
			{
				SetValue( WatermarkProperty, value );
			}
		}

        /// <summary>
		/// Gets a value indicating whether the watermark is shown.
		/// </summary>
		public bool IsWatermarked
		{
			get
			{
				return (bool)GetValue( IsWatermarkedProperty );
			}
			internal set
			{
				SetValue( IsWatermarkedProperty, value );
			}
		}

		private static void OnIsWatermarkedPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			C1TextEditableContentControl control = d as C1TextEditableContentControl;
			control.ChangeVisualStateWatermark(true);
		}

		/// <summary>
		/// Gets or sets the value that determines if the focus cues are visible 
		/// when the control has the focus.
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get
			{
				return (Visibility)GetValue( FocusCuesVisibilityProperty );
			}
			set
			{
				SetValue( FocusCuesVisibilityProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the value that determines if the disabled cue (usually an overlay
		/// with partial transparency) is visible when the control is disabled.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get
			{
				return (Visibility)GetValue( DisabledCuesVisibilityProperty );
			}
			set
			{
				SetValue( DisabledCuesVisibilityProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the custom Style to use for the Validation on this control.
		/// </summary>
		public Style ValidationDecoratorStyle
		{
			get
			{
				return (Style)GetValue( ValidationDecoratorStyleProperty );
			}
			set
			{
				SetValue( ValidationDecoratorStyleProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the brush used to highlight selected text.
		/// </summary>
		public Brush SelectionBackground
		{
			get
			{
				return (Brush)GetValue( SelectionBackgroundProperty );
			}
			set
			{
				SetValue( SelectionBackgroundProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of selected text.
		/// </summary>
		public Brush SelectionForeground
		{
			get
			{
				return (Brush)GetValue( SelectionForegroundProperty );
			}
			set
			{
				SetValue( SelectionForegroundProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets the brush that is used to draw the caret
		/// </summary>
		public Brush CaretBrush
		{
			get
			{
				return (Brush)GetValue( CaretBrushProperty );
			}
			set
			{
				SetValue( CaretBrushProperty, value );
			}
		}


		#endregion //Public Properties

		#region Private Methods


        protected void ChangeVisualStateWatermark(bool useTransitions)
        {
            if (IsWatermarked)
                VisualStateHelper.GoToState(this, "Watermarked", useTransitions);

            if (!IsWatermarked)
                VisualStateHelper.GoToState(this, "Unwatermarked", useTransitions);
        }


		#endregion //Private Methods


        private void SetCustomDefaultValues()
        {
			this.EditStarted += textBox_EditStarted;

			this.ContentConverter = new StringToObjectConverter(true);

			this.UpdateVisualState();
		}

        private void InitializeEditControlPart()
        {
            _elementEditControl.GotFocus += textBox_GotFocus;
			_elementEditControl.PreviewKeyDown += textBox_KeyDown;
            _elementEditControl.TextChanged += textBox_TextChanged;
            _elementEditControl.KeyUp += textBox_KeyUp;

			UpdateIsReadOnly();
		}

		private void OnAfterApplyTemplate()
		{
			EditControl = _elementEditControl;
			ContentControl = _elementContentControl;

			OnActualContentChanged( null, this.ActualContent );

			this.UpdateVisualState();
		}

		#region IsReadOnly property


        internal void UpdateIsReadOnly()
        {
			if( _elementEditControl == null )
				return;

            _elementEditControl.IsReadOnly = !this.IsEnabled || this.IsReadOnly;
        }

		#endregion //IsReadOnly property

		#region Watermark

        private void UpdateIsWatermarked()
        {
            IsWatermarked = !IsInEditMode && ActualContent == null;
        }

		#endregion //Watermark

		#region Event handlers


		private void textBox_KeyUp(object sender, KeyEventArgs e)
		{
			bool escaped = false;
			switch( e.Key )
			{
				case Key.Return:
				case Key.Escape:
					if( !OnIsValidInput( _elementEditControl.Text )
						|| e.Key == Key.Escape )
					{
						OnEditCanceled();
					}

					escaped = true;
					break;
			}

			if( TextBoxKeyUp != null )
				TextBoxKeyUp( this, e );

			if( escaped )
			{
				if( !e.Handled )
					this.IsInEditMode = false;

				e.Handled = true;
			}
		}

		internal void OnTextChanged()
		{
			textBox_TextChanged( null, null );
		}

		private void textBox_TextChanged( object sender, TextChangedEventArgs e )
		{
            if (_lastKey != null && (KeyboardUtil.GetKeyString(_lastKey) != null || _lastKey.Key == Key.Back || _lastKey.Key == Key.Delete))
            {
                if (TextEdited != null)
                {
                    var args = new TextEditedEventArgs()
                    {
                        LastKey = _lastKey.Key,
                        CurrentText = _elementEditControl.Text,
                        CurrentSelectionStart = _elementEditControl.SelectionStart,
                        NewText = _elementEditControl.Text,
                        NewSelectionStart = _elementEditControl.SelectionStart,
                    };

                    TextEdited(this, args);

                    _elementEditControl.TextChanged -= textBox_TextChanged;
                    if (args.Cancel)
                    {
                        _elementEditControl.Text = _oldText;
                        _elementEditControl.Select(_oldSelectionStart, _oldSelectionLength);
                    }
                    else
                    {
                        _elementEditControl.Text = args.NewText;

                        int loc, count;

                        if (_elementEditControl.Text.Length > args.NewSelectionStart)
                        {
                            loc = args.NewSelectionStart;
                            count = _elementEditControl.Text.Length - loc;
                        }
                        else
                        {
                            loc = _elementEditControl.Text.Length;
                            count = 0;
                        }

                        _elementEditControl.Select(loc, count);
                    }
                    _elementEditControl.TextChanged += textBox_TextChanged;
                }
            }
            _oldText = _elementEditControl.Text;
            _oldSelectionStart = _elementEditControl.SelectionStart;
            _oldSelectionLength = _elementEditControl.SelectionLength;
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if( TextBoxKeyDown != null )
				TextBoxKeyDown( this, e );

			_lastKey = new C1KeyEventArgs( e );
		}

		private void textBox_GotFocus( object sender, RoutedEventArgs e )
		{
			_elementEditControl.Select( 0, _elementEditControl.Text.Length );

		}

		private void textBox_EditStarted( object sender, EventArgs e )
		{
			_textBeforeEditing = _elementEditControl.Text;
		}


		#endregion //Event handlers

		#region Methods

		protected override bool ShouldEnterEditModeOnKeyDown( Key key )
		{
            // make sure the given key is supported for edit mode
            return (KeyboardUtil.GetKeyString(new C1KeyEventArgs { Key = key }) != null);
		}


		#region IsDirty

		public override bool IsDirty
		{
			get
			{
				return _elementEditControl != null && _elementEditControl.Text != _textBeforeEditing;
			}
			set
			{
				if( !value && _elementEditControl != null )
				{
					_textBeforeEditing = _elementEditControl.Text;
				}
			}
		}

		#endregion //IsDirty

		protected override void OnEditCanceled()
		{
			_elementEditControl.Text = _textBeforeEditing;
			base.OnEditCanceled();
		}


		private bool OnIsValidInput( string input )
		{
			var args = new ValidateInputEventArgs()
			{
				Input = input,
				IsValidInput = true
			};

			if( ValidateInput != null )
				ValidateInput( this, args );

			return args.IsValidInput;
		}

		private void UpdateText( object content )
		{
			if( _elementEditControl != null )
			{
				string val = ConvertToString( content ) ?? "";
				_oldText = val;
				_lastKey = null;
				_elementEditControl.Text = val;
				try
				{
                    _elementEditControl.Select(0, _elementEditControl.Text.Length);
                }
                catch (NullReferenceException)
                {
                }
			}
		}

        private string ConvertToString(object item)
        {
            if (ContentConverter != null)
                return ContentConverter.ConvertToString(item);

            else if (item != null)
                return item.ToString();

            else
                return string.Empty;

        }

		#endregion


		public override void OnApplyTemplate()
		{
			var errors = string.Empty;
			base.OnApplyTemplate();
			_isLoaded = true;

			_elementEditControl = GetTemplateChild<C1TextBoxBase>( EditControlElementName, true, ref errors );
			if( _elementEditControl != null )
			{
				InitializeEditControlPart();
			}

			_elementContentControl = GetTemplateChild<ContentPresenter>( ContentControlElementName, true, ref errors );


			if( !string.IsNullOrEmpty( errors ) )
			{
				_isLoaded = false;
				if( !DesignerProperties.GetIsInDesignMode( this ) )
				{
					throw new InvalidOperationException( string.Format( CultureInfo.InvariantCulture,
						"Template cannot be applied to C1TextEditableContentControl.\nDetails: {0}", errors ) );
				}
			}
			else
			{
                ChangeVisualStateWatermark(false);

				OnAfterApplyTemplate();
			}

		}


		T GetTemplateChild<T>( string childName, bool required, ref string errors ) where T : class
		{
			var child = GetTemplateChild( childName );
			ApplyTemplateHelper.VerifyTemplateChild( typeof( T ), "template part", childName, child, required, ref errors );
			return child as T;
		}

		static T GetTemplateChildResource<T>( FrameworkElement root, string resourceName, bool required, ref string errors ) where T : class
		{
			object resource = root.Resources[ resourceName ];
			ApplyTemplateHelper.VerifyTemplateChild( typeof( T ), "resource", resourceName, resource, required, ref errors );
			return resource as T;
		}

		static Storyboard GetTemplateChildResource( FrameworkElement root, string resourceName, bool required, ref string errors )
		{
			return GetTemplateChildResource<Storyboard>( root, resourceName, required, ref errors );
		}

	}
}
