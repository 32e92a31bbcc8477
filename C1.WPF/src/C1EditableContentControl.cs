using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	public abstract class C1EditableContentControl : ContentControl
	{
		#region fields
		internal bool IsDropDownOpen = false;
		private object _actualContent = null;
		internal bool SeparateActualContent = false;
		#endregion


		internal abstract void OnActualContentChanged(object old, object new_);

		internal object ActualContent
		{
			get
			{
				return _actualContent;
			}
			set
			{
				if (value != _actualContent)
				{
					var old = _actualContent;
					_actualContent = value;
					OnActualContentChanged(old, _actualContent);
					if (!SeparateActualContent)
						Content = _actualContent;
				}
			}
		}

		protected sealed override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			if (!ReferenceEquals(ActualContent, newContent))
			{
				ActualContent = newContent;
			}
		}

		#region *** Bindings edit-value properties to old-style editors ***

		#region Actual misc methods

		/// <summary>
		/// Occurs when <see cref="IsEditable"/> value changes.
		/// </summary>
		protected virtual void OnIsEditableChanged(bool oldValue)
		{
			if (IsInEditMode)
			{
				IsInEditMode = false;
			}
			else
			{
				UpdateVisualState();
			}


		}

		/// <summary>
		/// Occurs when <see cref="IsInEditMode"/> value changes.
		/// </summary>
		protected virtual void OnIsInEditModeChanged(bool oldValue)
		{
			if (!IsInEditMode)
			{
				if (IsDirty)
				{
					OnEditCompleted();
				}
				else
				{
					OnEditCanceled();
				}
			}
			else
			{
				OnEditStarted();
			}
			IsDirty = false;
			UpdateVisualState();
		}

		private void OnContentControlChanged(ContentPresenter oldValue)
		{
			if (ContentControl != null && ContentTemplate != null)
			{
				ContentControl.ContentTemplate = this.ContentTemplate;

				this.SetBinding(ContentTemplateProperty, ContentControl, "ContentTemplate", null);
			}
		}


		#endregion

		private void SetCustomDefaultValues()
		{
			this.IsEnabled = true;
			IsTabStop = true;
			UpdateVisualState();

			GotFocus += OnGotFocus;
			MouseLeftButtonDown += OnMouseLeftButtonDown;
			KeyDown += OnKeyDown;
			this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(C1EditableContentControl_IsEnabledChanged);
		}

		#region IsDirty

		/// <summary>
		///  Occurs when editing has been completed with a changed value.
		/// </summary>
		public event EventHandler EditCompleted;

		/// <summary>
		/// Raises the <see cref="EditCompleted"/> event.
		/// </summary>
		protected virtual void OnEditCompleted()
		{
			if (EditCompleted != null)
			{
				EditCompleted(this, new EventArgs());
			}
		}

		/// <summary>
		/// Occurs when editing has been canceled.
		/// </summary>
		public event EventHandler EditCanceled;

		/// <summary>
		/// Raises the <see cref="EditCanceled"/> event.
		/// </summary>
		protected virtual void OnEditCanceled()
		{
			if (EditCanceled != null)
			{
				EditCanceled(this, new EventArgs());
			}

		}

		/// <summary>
		/// Occurs when edit has been started.
		/// </summary>
		public event EventHandler EditStarted;

		/// <summary>
		/// Raises the <see cref="EditStarted"/> event.
		/// </summary>
		protected virtual void OnEditStarted()
		{
			if (EditStarted != null)

			{
				EditStarted(this, new EventArgs());
			}
		}

		#endregion
		
		#endregion

		#region Overrides

		public virtual bool IsDirty
		{
			get { return false; }
			set { }
		}

		#endregion

		#region Bindings

		void C1EditableContentControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateVisualState();
		}

		void OnGotFocus(object sender, RoutedEventArgs e)
		{

			if (sender == this && IsEditable)
			{
				IsInEditMode = true;
				var focused = this.C1GetLogicalFocusedElement();
				if (focused == null || focused.GetAllParents().Contains(this) || focused == this)
				{
					this.EditControl.LostFocus -= EditControl_LostFocus;
					this.EditControl.LostFocus += EditControl_LostFocus;
					this.EditControl.Focus();
					IsTabStop = false;
				}
			}
		}

		void EditControl_LostFocus(object sender, RoutedEventArgs e)
		{
			IsInEditMode = false;
			IsTabStop = true;
		}

		void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!IsInEditMode && IsEditable)
			{
				IsInEditMode = true;
				EditControl.Focus();
				e.Handled = true;
			}
		}

		void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (!IsInEditMode && IsEditable && ShouldEnterEditModeOnKeyDown(e.Key))
			{
				IsInEditMode = true;
			}
		}

		/// <summary>
		/// Determines if clicking the specified key should cause the control to enter edit mode.
		/// </summary>
		/// <remarks>
		/// Derived classes can override this to prevent certain keys from forcing the control into edit mode.</remarks>
		/// <param name="key">Key being evaluated.</param>
		/// <returns>True if the control should enter edit mode, false otherwise.</returns>
		protected virtual bool ShouldEnterEditModeOnKeyDown(Key key)
		{
			return true;
		}

		protected internal void UpdateVisualState()
		{
			if (EditControl == null || ContentControl == null)
			{
				return;
			}
			if (IsInEditMode || IsDropDownOpen)
			{
				EditControl.Opacity = 1;
				EditControl.IsTabStop = true;
				EditControl.IsHitTestVisible = true;
				ContentControl.Visibility = Visibility.Collapsed;
				ContentControl.Content = null;
			}
			else
			{
				EditControl.Opacity = 0;
				EditControl.IsTabStop = false;
				EditControl.IsHitTestVisible = false;
				ContentControl.Visibility = Visibility.Visible;
				ContentControl.Content = ActualContent; 
			
			}
			this.Cursor = IsEditable ? Cursors.IBeam : Cursors.Arrow;
		}



		#endregion

		#region Visual States

		/// <summary>
		/// Change the visual state of the control to reflect mouse states.
		/// </summary>
		/// <param name="useTransitions">True to use transitions when updating the 
		/// visual state, false to snap directly to the new visual state.</param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (!this.IsEnabled)
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);

			if (this.IsEnabled && (this.IsMouseOver || ForceMouseOver))
				VisualStateHelper.GoToState(this, "MouseOver", useTransitions);

			if (this.IsEnabled && !this.IsMouseOver && !ForceMouseOver)
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
		}
		#endregion

		#region Dependency properties

		/// <summary>
		/// Gets or sets whether the control can enter edit mode.
		/// </summary>
		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="IsEditable"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsEditableProperty =
			DependencyProperty.Register(
				"IsEditable",
				typeof(bool),
				typeof(C1EditableContentControl),
				new PropertyMetadata(true, OnIsEditablePropertyChanged));

		/// <summary>
		/// Handles changes to the <see cref="IsEditable"/> DependencyProperty.
		/// </summary>
		/// <param name="d">
		/// <see cref="C1EditableContentControl"/> that changed <see cref="IsEditable"/>.
		/// </param>
		/// <param name="e">
		/// Event data for the event.
		/// </param>
		private static void OnIsEditablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = d as C1EditableContentControl;
			var oldValue = (bool)e.OldValue;

			s.OnIsEditableChanged(oldValue);
		}

		/// <summary>
		/// Is control in edit mode now.
		/// </summary>
		public bool IsInEditMode
		{
			get { return (bool)GetValue(IsInEditModeProperty); }
			set { SetValue(IsInEditModeProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="IsInEditMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsInEditModeProperty =
			DependencyProperty.Register(
				"IsInEditMode",
				typeof(bool),
				typeof(C1EditableContentControl),
				new PropertyMetadata(false, OnIsInEditModePropertyChanged));

		/// <summary>
		/// Handles changes to the <see cref="IsInEditMode"/> DependencyProperty.
		/// </summary>
		/// <param name="d">
		/// <see cref="C1EditableContentControl"/> that changed <see cref="IsInEditMode"/>.
		/// </param>
		/// <param name="e">
		/// Event data for the event.
		/// </param>
		private static void OnIsInEditModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = d as C1EditableContentControl;
			var oldValue = (bool)e.OldValue;

			s.OnIsInEditModeChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the EditControl instance that hosts the value in edit mode.
		/// </summary>
		protected Control EditControl
		{
			get { return (Control)GetValue(EditControlProperty); }
			set { SetValue(EditControlProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="EditControl"/> dependency property.
		/// </summary>
		protected static readonly DependencyProperty EditControlProperty =
			DependencyProperty.Register(
				"EditControl",
				typeof(Control),
				typeof(C1EditableContentControl),
				null);

		/// <summary>
		/// Gets or sets the control that is used to display the content in display mode.
		/// </summary>
		public ContentPresenter ContentControl
		{
			get { return (ContentPresenter)GetValue(ContentControlProperty); }
			set { SetValue(ContentControlProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ContentControl"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ContentControlProperty =
			DependencyProperty.Register(
				"ContentControl",
				typeof(ContentPresenter),
				typeof(C1EditableContentControl),
				new PropertyMetadata(OnContentControlPropertyChanged));

		/// <summary>
		/// Handles changes to the <see cref="ContentControl"/> DependencyProperty.
		/// </summary>
		/// <param name="d">
		/// <see cref="C1EditableContentControl"/> that changed <see cref="ContentControl"/>.
		/// </param>
		/// <param name="e">
		/// Event data for the event.
		/// </param>
		private static void OnContentControlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = d as C1EditableContentControl;
			var oldValue = (ContentPresenter)e.OldValue;

			s.OnContentControlChanged(oldValue);
		}


		/// <summary>
		/// Gets or sets the TypeConverter that converts <see cref="ActualContent"/> to and from strings.
		/// </summary>
		public TypeConverter ContentConverter
		{
			get { return (TypeConverter)GetValue(ContentConverterProperty); }
			set { SetValue(ContentConverterProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ContentConverter"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ContentConverterProperty =
			DependencyProperty.Register(
				"ContentConverter",
				typeof(TypeConverter),
				typeof(C1EditableContentControl),
				null);



		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
		private bool _throwIsMouseOverChanged=true;

		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as C1EditableContentControl;
			if (c.IsMouseOverChanged != null && c._throwIsMouseOverChanged)
				c.IsMouseOverChanged(c, new PropertyChangedEventArgs<bool>{OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue});
			c.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Gets or sets whether the control is in mouse over state no matter actually the mouse is over or not.
		/// </summary>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}

		internal static readonly DependencyProperty ForceMouseOverProperty =
			DependencyProperty.Register(
				"ForceMouseOver",
				typeof(bool),
				typeof(C1EditableContentControl),
				new PropertyMetadata(OnForceMouseOverPropertyChanged));

		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as C1EditableContentControl;
			c.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Gets or sets the style for visual validation decorator.
		/// </summary>
		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty =
			DependencyProperty.Register(
				"ValidationDecoratorStyle",
				typeof(Style),
				typeof(C1EditableContentControl),
				null);
	
		#endregion

		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1EditableContentControl"/> class.
		/// </summary>
		public C1EditableContentControl()
		{
			this.DefaultStyleKey = typeof(C1EditableContentControl);
			this.Loaded += (a, b) =>
				{
					ChangeVisualStateCommon(false);
				};
			this.IsEnabledChanged += (s, a) => ChangeVisualStateCommon(true);

			SetCustomDefaultValues();
		}

		#endregion

		#region Overrides


		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string status = string.Empty;

			base.OnApplyTemplate();

			if (!string.IsNullOrEmpty(status))
			{
				if (!DesignerProperties.GetIsInDesignMode(this))
					throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1EditableContentControl.\nDetails: {0}", status)); 
			}
			else
			{
				ChangeVisualStateCommon(false);
			}
		}


		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
            if (e.Property == UIElement.IsMouseOverProperty)
			{
				OnIsMouseOverPropertyChanged(this,e);
			}
		}
		#endregion


	}
}
