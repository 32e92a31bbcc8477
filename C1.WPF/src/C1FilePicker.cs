using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace C1.WPF
{
	/// <summary>
	/// File picker that allows to browse and select files to upload.
	/// </summary>
	[TemplatePart(Name = C1FilePicker.TextElementName, Type = typeof(C1TextBoxBase))]
	[TemplatePart(Name = C1FilePicker.BrowseElementName, Type = typeof(Button))]
	[TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
	[TemplateVisualState(GroupName = "ValidationStatesStates", Name = "Valid")]
	[TemplateVisualState(GroupName = "ValidationStatesStates", Name = "InvalidUnfocused")]
	[TemplateVisualState(GroupName = "ValidationStatesStates", Name = "InvalidFocused")]
	[TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
	[TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	public class C1FilePicker : Control
	{
		#region private and internal members

		private OpenFileDialog _fileDialog;
		private IEnumerable<FileInfo> _selectedFiles;
		private bool _hasSelectedFiles;

		internal const string TextElementName = "Text";
		internal C1TextBoxBase _elementText;

		internal const string BrowseElementName = "Browse";
		internal Button _elementBrowse;

		#endregion //private and internal members

		#region method SetCustomDefaultValues

		private void SetCustomDefaultValues()
		{
			_fileDialog = new OpenFileDialog();
		}

		#endregion //method SetCustomDefaultValues

		#region method InitializeTextPart

		private void InitializeTextPart()
		{
			_elementText.KeyDown += ElementText_KeyDown;
		}

		#endregion //method InitializeTextPart

		#region method InitializeBrowsePart

		private void InitializeBrowsePart()
		{
			_elementBrowse.Click += ElementBrowse_Click;
		}

		#endregion //method InitializeBrowsePart

		#region method OnAfterApplyTemplate

		private void OnAfterApplyTemplate()
		{
			_elementText.IsReadOnly = true;
		}

		#endregion //method OnAfterApplyTemplate

		#region property Multiselect

		private void OnMultiselectChanged(bool oldValue)
		{
			_fileDialog.Multiselect = this.Multiselect;
		}

		#endregion //property Multiselect

		#region property Filter

		private void OnFilterChanged(string oldValue)
		{
			_fileDialog.Filter = this.Filter;
		}

		#endregion //property Filter

		#region property FilterIndex

		private void OnFilterIndexChanged(int oldValue)
		{
			_fileDialog.FilterIndex = this.FilterIndex;
		}

		#endregion //property FilterIndex

		#region property Text

		private string GetTextValue()
		{
			return _elementText.Text;
		}

		#endregion //property Text

		#region event SelectedFilesChanged

		/// <summary>
		/// Occurs when value of SelectedFiles property is changed.
		/// </summary>
		public event EventHandler SelectedFilesChanged;

		/// <summary>
		/// Raises the SelectedFilesChanged event.
		/// </summary>
		protected virtual void OnSelectedFilesChanged(EventArgs e)
		{
			if (SelectedFilesChanged != null)
			{
				SelectedFilesChanged(this, e);
			}
		}

		#endregion //event SelectedFilesChanged

		#region method OpenRead

		/// <summary>
		/// Opens stream of the first file selected.
		/// </summary>
		/// <returns>Read-only stream.</returns>
		public Stream OpenRead()
		{
			if (this.SelectedFile != null)
			{
				return this.SelectedFile.OpenRead();
			}
			else
			{
				return _fileDialog.OpenFile();
			}
		}

		#endregion //method OpenRead

		#region property SelectedFileName

		/// <summary>
		/// Gets the file name and extension of the first file selected.
		/// </summary>
		public string SelectedFileName
		{
			get
			{
				if (this.SelectedFile != null)
				{
					return this.SelectedFile.Name;
				}
				return _fileDialog.SafeFileName;
			}
		}

		#endregion //property SelectedFileName

		#region property SelectedFiles

		private IEnumerable<FileInfo> GetSelectedFilesValue()
		{
			return _selectedFiles;
		}

		#endregion //property SelectedFiles

		#region property HasSelectedFiles

		/// <summary>
		/// Gets a value that indicates whether files are selected.
		/// </summary>
		public bool HasSelectedFiles
		{
			get { return _hasSelectedFiles; }		
		}

		#endregion //property HasSelectedFiles

		#region method ClearSelection

		/// <summary>
		/// Clears the selection.
		/// </summary>
		public void ClearSelection()
		{
			_hasSelectedFiles = false;
			this.SelectedFile = null;
			_selectedFiles = null;
			_fileDialog.FileName = string.Empty;
			_elementText.Text = string.Empty;
			OnSelectedFilesChanged(new EventArgs());
		}

		#endregion //method ClearSelection

		#region method Browse

		private void Browse()
		{
			if (_fileDialog.ShowDialog().Value)
			{
				if (_fileDialog.Multiselect)
				{
					List<string> stringList = new List<string>();
					foreach (string item in _fileDialog.SafeFileNames)
					{
						stringList.Add("\"" + item + "\"");
					}
					_elementText.Text = string.Join(" ", stringList.ToArray());
				}
				else
				{
					_elementText.Text = _fileDialog.SafeFileName;
				}
				try
				{
					_selectedFiles = _fileDialog.FileNames.Select(f => new FileInfo(f)).ToList<FileInfo>();
					this.SelectedFile = new FileInfo(_fileDialog.FileName);
				}
				catch (System.Security.SecurityException)
				{

				}
				_hasSelectedFiles = true;
				OnSelectedFilesChanged(new EventArgs());
			}
		}

		#endregion //method Browse

		#region event handlers

		private void ElementBrowse_Click(object sender, RoutedEventArgs e)
		{
			Browse();
		}

		private void ElementText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				ClearSelection();
			}
		}

		#endregion //event handlers

		#region methods change states

		/// <summary>
		/// Changes the visual state of the C1FilePicker-derived class
		/// based on the simulated value of the IsMouseOver.
		/// </summary>
		/// <param name="useTransitions">
		/// True to the use state transitions while transitioning
		/// visual states; otherwise, false.
		/// </param>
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

		/// <summary>
		/// Changes the visual state of the C1FilePicker-derived class
		/// based on the value of the IsFocused.
		/// </summary>
		/// <param name="useTransitions">
		/// True to the use state transitions while transitioning
		/// visual states; otherwise, false.
		/// </param>
		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			if (IsFocused)
			{
				VisualStateHelper.GoToState(this, "Focused", useTransitions);
			}
			else
			{
				VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
			}
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets or sets how the text in a C1FilePicker-derived class aligns when it is in visual tree.
		/// </summary>
		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}
		public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
			"TextAlignment",
			typeof(TextAlignment),
			typeof(C1FilePicker),
			new PropertyMetadata(default(TextAlignment)));

		internal static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			"Text",
			typeof(string),
			typeof(C1FilePicker),
			new PropertyMetadata(null));
		internal string Text
		{
			get
			{
				return GetTextValue();
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}

		private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1FilePicker = d as C1FilePicker;
			c1FilePicker.ChangeVisualStateFocus(true);
		}

		/// <summary>
		/// Gets or sets a watermark, an instance of the object that is
		/// displayed inside a text field when it does not have a value and does not have focus.
		/// </summary>
		public object Watermark
		{
			get { return GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}
		public static readonly DependencyProperty WatermarkProperty =
			DependencyProperty.Register("Watermark", typeof(object), typeof(C1FilePicker), new PropertyMetadata("Select a file"));

		/// <summary>
		/// Gets or sets the content of the browse button.
		/// </summary>
		public object BrowseContent
		{
			get { return GetValue(BrowseContentProperty); }
			set { SetValue(BrowseContentProperty, value); }
		}
		public static readonly DependencyProperty BrowseContentProperty =
			DependencyProperty.Register("BrowseContent", typeof(object), typeof(C1FilePicker), new PropertyMetadata("···"));

		/// <summary>
		/// Gets or sets a value indicating whether the user can select multiple files.
		/// </summary>
		public bool Multiselect
		{
			get { return (bool)GetValue(MultiselectProperty); }
			set { SetValue(MultiselectProperty, value); }
		}

		public static readonly DependencyProperty MultiselectProperty =
			DependencyProperty.Register("Multiselect", typeof(bool), typeof(C1FilePicker), new PropertyMetadata(OnMultiselectPropertyChanged));

		private static void OnMultiselectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1FilePicker = d as C1FilePicker;
			var oldValue = (bool)e.OldValue;
			c1FilePicker.OnMultiselectChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the filter that is used in the filedialog window.
		/// </summary>
		public string Filter
		{
			get { return (string)GetValue(FilterProperty); }
			set { SetValue(FilterProperty, value); }
		}

		public static readonly DependencyProperty FilterProperty =
			DependencyProperty.Register("Filter", typeof(string), typeof(C1FilePicker), new PropertyMetadata(OnFilterPropertyChanged));

		private static void OnFilterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1FilePicker = d as C1FilePicker;
			var oldValue = (string)e.OldValue;
			c1FilePicker.OnFilterChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets an one-based index that represents the currently selected file type.
		/// </summary>
		public int FilterIndex
		{
			get { return (int)GetValue(FilterIndexProperty); }
			set { SetValue(FilterIndexProperty, value); }
		}

		public static readonly DependencyProperty FilterIndexProperty =
			DependencyProperty.Register("FilterIndex", typeof(int), typeof(C1FilePicker), new PropertyMetadata(OnFilterIndexPropertyChanged));

		private static void OnFilterIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1FilePicker = d as C1FilePicker;
			var oldValue = (int)e.OldValue;
			c1FilePicker.OnFilterIndexChanged(oldValue);
		}

		/// <summary>
		/// Gets the first file that is selected from file dialog window.
		/// </summary>
		public FileInfo SelectedFile
		{
			get { return (FileInfo)GetValue(SelectedFileProperty); }
			private set { SetValue(SelectedFileProperty, value); }
		}

		/// <summary>
		/// Gets or sets FileInfo array containing the selected files.
		/// </summary>
		public IEnumerable<FileInfo> SelectedFiles
		{
			get { return GetSelectedFilesValue(); }
			set { _selectedFiles = value; SetValue(SelectedFilesProperty, value); }
		}

		#endregion //public properties

		#region Dependency Properties

		/// <summary>
		/// The DependencyProperty for the SelectedFile property.
		/// </summary>
		public static readonly DependencyProperty SelectedFileProperty =
			DependencyProperty.Register(
				"SelectedFile",
				typeof(FileInfo),
				typeof(C1FilePicker),
				new PropertyMetadata(null));

		/// <summary>
		/// The DependencyProperty for the SelectedFiles property.
		/// </summary>
		public static readonly DependencyProperty SelectedFilesProperty =
			DependencyProperty.Register(
				"SelectedFiles",
				typeof(IEnumerable<FileInfo>),
				typeof(C1FilePicker),
				new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FocusCuesVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty =
			DependencyProperty.Register(
				"FocusCuesVisibility",
				typeof(Visibility),
				typeof(C1FilePicker),
				new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Gets or sets the visibility of focus cues.
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the DisabledCuesVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
			DependencyProperty.Register(
				"DisabledCuesVisibility",
				typeof(Visibility),
				typeof(C1FilePicker),
				new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Gets or sets the visibility of disabled cues.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}

		#region property IsMouseOver

		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1FilePicker c1FilePicker = (C1FilePicker)d;
			if (c1FilePicker.IsMouseOverChanged != null && c1FilePicker._throwIsMouseOverChanged == true)
			{
				c1FilePicker.IsMouseOverChanged(c1FilePicker, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
			}
			c1FilePicker.ChangeVisualStateCommon(true);
		}
		//if this is true then the event IsMouseOverChanged should be raised
		private bool _throwIsMouseOverChanged;
		/// <summary>
		/// Event handler triggered only by property IsMouseOver changed in template.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		#endregion //property IsMouseOver

		#region property ForceMouseOver

		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}
		internal static readonly DependencyProperty ForceMouseOverProperty =
		DependencyProperty.Register(
			"ForceMouseOver",
			typeof(bool),
			typeof(C1FilePicker),
			new PropertyMetadata(OnForceMouseOverPropertyChanged));

		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1FilePicker = d as C1FilePicker;
			c1FilePicker.ChangeVisualStateCommon(true);
		}

		#endregion //property ForceMouseOver

		/// <summary>
		/// Identifies the ValidationDecoratorStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty =
			DependencyProperty.Register(
				"ValidationDecoratorStyle",
				typeof(Style),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the style of the ValidationDecorator within the control.
		/// </summary>
		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the MouseOverBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register(
				"MouseOverBrush",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the brush to use when cell is in MouseOver state.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}
		/// <summary>
		/// Identifies the SelectionBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionBackgroundProperty =
			DependencyProperty.Register(
				"SelectionBackground",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the background of selected items.
		/// </summary>
		public Brush SelectionBackground
		{
			get { return (Brush)GetValue(SelectionBackgroundProperty); }
			set { SetValue(SelectionBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the SelectionForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionForegroundProperty =
			DependencyProperty.Register(
				"SelectionForeground",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the foreground of selected items.
		/// </summary>
		public Brush SelectionForeground
		{
			get { return (Brush)GetValue(SelectionForegroundProperty); }
			set { SetValue(SelectionForegroundProperty, value); }
		}

		/// <summary>
		/// Identifies the PressedBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty =
			DependencyProperty.Register(
				"PressedBrush",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the background of pressed items.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the FocusBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusBrushProperty =
			DependencyProperty.Register(
				"FocusBrush",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the brush used to show focus.
		/// </summary>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the ButtonBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty ButtonBackgroundProperty =
			DependencyProperty.Register(
				"ButtonBackground",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets the brush to use for the button background.
		/// </summary>
		public Brush ButtonBackground
		{
			get { return (Brush)GetValue(ButtonBackgroundProperty); }
			set { SetValue(ButtonBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the ButtonForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty ButtonForegroundProperty =
			DependencyProperty.Register(
				"ButtonForeground",
				typeof(Brush),
				typeof(C1FilePicker),
				null);

		/// <summary>
		/// Gets or sets a brush that describes the foreground color.
		/// </summary>
		public Brush ButtonForeground
		{
			get { return (Brush)GetValue(ButtonForegroundProperty); }
			set { SetValue(ButtonForegroundProperty, value); }
		}

		#endregion //Dependency Properties

		#region constructor

		/// <summary>
		/// Initializes a new instance of the C1FilePicker class.
		/// </summary>
		public C1FilePicker()
		{
			_throwIsMouseOverChanged = true;

			DefaultStyleKey = typeof(C1FilePicker);
			C1.C1Localizer.UpdateCultureTemplate(this);
			this.Loaded += (sender, e) =>
			{
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);
			};

			this.IsEnabledChanged += (s, a) =>
			{
				ChangeVisualStateCommon(true);
			};
			
			SetCustomDefaultValues();
		}

		#endregion //constructor

		#region method OnApplyTemplate

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application
		/// code or internal processes (such as a rebuilding layout pass) call
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// If any part fails to apply, we capture the explanation why and pass it along in an exception.
			// The aim is to make it as easy as possible for users to self-diagnose and fix problems, or at
			// least allow them to report problems effectively.
			string templateApplyErrorMessage = string.Empty;

			base.OnApplyTemplate();

			_elementText = GetTemplateChild<C1TextBoxBase>(TextElementName, true, ref templateApplyErrorMessage);
			if (_elementText != null)
			{
				InitializeTextPart();
			}
			_elementBrowse = GetTemplateChild<Button>(BrowseElementName, true, ref templateApplyErrorMessage);
			if (_elementBrowse != null)
			{
				InitializeBrowsePart();
			}

			//-->>VALIDATION: see if all instances have been found and report errors if not.
			//(There is no out of the box mechanism yet to do this, so we build it ourselves.)
			if (!string.IsNullOrEmpty(templateApplyErrorMessage))
			{
				if (!DesignerProperties.GetIsInDesignMode(this))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1FilePicker.\nDetails: {0}", templateApplyErrorMessage));
				}
			}
			else
			{
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);
				OnAfterApplyTemplate();      
			}
		}

		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors)
			where T : class
		{
			var resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		#endregion //method OnApplyTemplate

		#region Overrides of DependencyObject

		/// <summary>
		/// Called when a <see cref="T:System.Windows.DependencyProperty"/> value is changed.
		/// </summary>
		/// <param name="e">The information about the changed value.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == UIElement.IsFocusedProperty)
				OnIsFocusedPropertyChanged(this, e);
			else if (e.Property == UIElement.IsMouseOverProperty)
				OnIsMouseOverPropertyChanged(this, e);
		}
		#endregion //Overrides of DependencyObject
	}
}
