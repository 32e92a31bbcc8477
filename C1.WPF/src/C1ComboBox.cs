using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Threading;
using C1.Util.Licensing;
using System.Security;

namespace C1.WPF
{
	/// <summary>
	/// Represents a selection control, with a drop-down list, that can be editable or read-only.
	/// </summary>
	/// <remarks>
	///		<para><see cref="C1ComboBox"/> is a dual-purpose control.
	///		By default, <see cref="C1ComboBox"/> operates in a read-only mode,
	///		where it functions like a selection control.
	///		In this mode, the user can select an item from a list of options.
	///		If <see cref="IsEditable"/> is set to <c>false</c> and <see cref="AutoComplete"/> is <c>false</c>,
	///		then the <see cref="Text"/> is updated to reflect
	///		the current selection. The <see cref="IsEditable"/> is <c>false</c> by default and
	///		<see cref="AutoComplete"/> is <c>true</c> by default.
	///		If the user types in the text of an item in the list, the selection is changed
	///		to the item corresponding to the typed text.</para>
	///		
	///		<para>For example; if AutoComplete == true and IsEditable == false, and then user enters text
	///		"first item" and after that user click text box part and select the content.
	///		Then if user enters text "sec", then selected text will be replaced with "sec".
	///		Text "first item" will restore only after user press <see cref="System.Windows.Input.Key.Back"/> key.
	///		If you don't want this behavior then use <see cref="BeginEdit(string)"/> method to programmatically set text.
	///		The same logic apply to automatic selected text.</para>
	///		
	///		<para>When AutoComplete = true, if for current string there is more than 1 matching item from the list, then
	///		if there is not exact matching, the first matching item will be automatically selected. In other case -
	///		if there is exact matching item, it should be selected automatically.</para>
	///		
	///		<para>When IsEditable = true, behavior is changed. The Text can be changed manually (by entering a number
	///		in the text box). In this mode, the Text property and <see cref="SelectedItem"/> 
	///		(the item or the object the item is bound to)
	///		may not always be the same.</para>
	///		
	///		<para>For example; if IsEditable == false and empty string is entered in text box then selected item will be changed
	///		to null. If IsEditable == true and empty string is entered in text box then selection will be unchanged.</para>
	///		
	///		<para>If AutoComplete == true and IsEditable == true, then the item list is populated automatically based on the text entered.
	///		In this mode the list control catch up of the typed field.</para>
	///		
	///		<para>For example; if <see cref="C1ComboBox"/> contains items "a","ab" and "abc" then if user enters text "a"
	///		list will be filtered and with items "a","ab" and "abc", if user enters "ab" list will be filtered and will contain
	///		only items "ab" and "abc". After "a" if user will enter "x" list will be empty. After empty list user may delete symbols
	///		from text box and restore filtered record, for example if after "x" user will enter "back" then "ab" and "abc" items
	///		will be retrieved back in list again.</para>
	///		
	///		<para>There are 4 main properties:</para>
	///		<list type="number">
	///			<item><term><see cref="SelectedItem"/></term> <description>is the currently selected object (or item). If the AutoComplete mode is on and the text matches an item, then this property is set. Set this property as well when selecting an item in read-only mode.</description>
	/// </item> 
	///		<item><term><see cref="SelectedIndex"/></term> <description>is the numeric index of the currently selected item. If both <see cref="IsEditable"/> and <see cref="AutoComplete"/> are false, the index will be -1 when there is no selection (this can't happen in fully editable mode). Set this property as well when selecting an item in read-only mode.</description>
	/// </item> 
	///		<item><term><see cref="SelectedValue"/></term> <description>is the value corresponding to the currently selected item. If <see cref="SelectedValuePath"/> is empty string (default) then <see cref="SelectedItem"/> and <see cref="SelectedValue"/> will be the same, else the value will be retrieved from <see cref="SelectedItem"/>.</description>
	/// </item> 
	///		<item><term><see cref="Text"/></term> <description>is the text displayed in the <see cref="C1ComboBox"/>. This may or may not match the <see cref="SelectedItem"/> depending on the settings of <see cref="AutoComplete"/> and <see cref="IsEditable"/>.</description>
	/// </item> 
	///		</list>
	///	
	///		<para>Two other properties, <see cref="AutoComplete"/> and <see cref="IsEditable"/>, effect the visual behavior of this control as described above. </para>
	/// </remarks>
	[TemplatePart(Name = C1ComboBox.ComboHeaderElementName, Type = typeof(C1TextEditableContentControl))]
	[TemplatePart(Name = C1ComboBox.ScrollViewerElementName, Type = typeof(ScrollViewer))]
	[TemplatePart(Name = C1ComboBox.DropDownElementName, Type = typeof(C1DropDown))]
	[TemplatePart(Name = C1ComboBox.HeaderClickInterceptorElementName, Type = typeof(FrameworkElement))]
	[TemplateVisualState(Name = "Open", GroupName = "DropDownOpenStates")]
	[TemplateVisualState(Name = "Closed", GroupName = "DropDownOpenStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
 	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1ComboBoxItem))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	[LicenseProvider]
	public class C1ComboBox : ItemsControl
	{
		private const string DefaultDataTrmplateDisplayMemberPath = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""> <ContentPresenter Content=""{0}"" /> </DataTemplate>";

        internal const int NOTHING_SELECTED_INDEX = -1;

		internal const string ComboHeaderElementName = "ComboHeader";
		internal const string ScrollViewerElementName = "ScrollViewer";
		internal const string DropDownElementName = "DropDown";
		internal const string HeaderClickInterceptorElementName = "HeaderClickInterceptor";

		private C1ComboBoxItem SwappedOutItem;

        private bool _setting = false;
		internal bool _isSettingText = false;

		private int _desiredIndex = NOTHING_SELECTED_INDEX;
		private int lastDelete = 2;

		private C1ComboBoxItemConverterBridge _myConverterBridge;
		internal bool _isLoaded;
		internal C1TextEditableContentControl _elementComboHeader;
		internal ScrollViewer _elementScrollViewer;
		internal C1DropDown _elementDropDown;
		internal FrameworkElement _elementHeaderClickInterceptor;

		private bool _throwSelectedItemChanged = true;
		private bool _throwSelectedIndexChanged = true;
		private bool _throwSelectedValueChanged = true;
		private bool _throwIsDropDownOpenChanged = true;
		private bool _throwIsMouseOverChanged = true;

		#region public event EditCompleted, ValidateInput, KeyDownInPopup

		private EventHandler _editCompleted;
	
		private EventHandler<ValidateInputEventArgs> _validateInput;

		private Func<Key, int, int> _keyDownInPopup;
		#region public event EditCompleted

		/// <summary>
		/// Occurs when editing is completed.
		/// </summary>
		/// <remarks>
		///		Note that depending of IsEditable and AutoComplete values,
		///		EditCompleted could be raised when user selects an item in dropdown list,
		///		but not yet commits the selection.
		///		For example; when user omits to press Enter key but directly click on
		///		some button, EditCompleted event will be raised in both cases:
		///		when user press enter key or when he directly click on some button.
		///		Use <see cref="BeginEdit"/> method to programmatically initiate editing
		///		and the event will be raised after <see cref="BeginEdit"/> is called.
		///		<seealso cref="BeginEdit"/>.
		///		</remarks>
		public event EventHandler EditCompleted
		{
			add { _editCompleted += value; }
			remove { _editCompleted -= value; }
		}

		/// <summary>
		/// Raises the <see cref="EditCompleted"/> event.
		/// </summary>
		protected virtual void OnEditCompleted()
		{
			if (_editCompleted != null)
				_editCompleted(this, new EventArgs());
		}
		#endregion

		#region public event ValidateInput
		/// <summary>
		/// Occurs to the editing is completed and check the text before confirming the text to be valid
		/// </summary>
		public event EventHandler<ValidateInputEventArgs> ValidateInput
		{
			add { _validateInput += value; }
			remove { _validateInput -= value; }
		}
		#endregion

		#region public event KeyDownInPopup
		/// <summary>
		/// Occurs when drop-on box is open and user has pressed key.
		/// </summary>
		public event Func<Key, int, int> KeyDownInPopup
		{
			add { _keyDownInPopup += value; }
			remove { _keyDownInPopup -= value; }
		}
		#endregion
		#endregion

		#region protected virtual bool IsOpenKey, bool MoveListBox, ListBox MyListBox

		/// <summary>
		/// Determines if the supplied <see cref="System.Windows.Input.Key"/> should open the C1ComboBox.
		/// </summary>
		/// <param name="key">The <see cref="System.Windows.Input.Key"/> to inspect.</param>
		/// <returns>True if the key should open the drop down list, otherwise false.</returns>
		protected virtual bool IsOpenKey(Key key)
		{
			return key == Key.Down && KeyboardUtil.Ctrl;
		}

		internal bool IsOnCurrentPage(int index)
		{
			// Get the container for the selected item
			C1ComboBoxItem selectedItemContainer = ItemContainerGenerator.ContainerFromIndex(index) as C1ComboBoxItem;
			if (selectedItemContainer == null)
				return false;

			// Find the parent container
			Panel itemContainerParent = VisualTreeHelper.GetParent(selectedItemContainer) as Panel;
			if (itemContainerParent == null)
				return false;

			// Make sure we have reasonable sizes
			Rect bounds = new Rect(0, 0, itemContainerParent.ActualWidth, itemContainerParent.ActualHeight);

			// Get the position of the selected item within the parent content
			GeneralTransform transform;
			try
			{
				transform = selectedItemContainer.TransformToVisual(itemContainerParent);
			}
			catch (Exception)
			{
				return false;
			}

			Rect selectedItemBounds = new Rect(transform.Transform(new Point()), transform.Transform(new Point(selectedItemContainer.ActualWidth, selectedItemContainer.ActualHeight)));

			// Check if it is not fully displayed by the ScrollViewer
			return bounds.Top <= selectedItemBounds.Top && selectedItemBounds.Bottom <= bounds.Bottom;
		}

		/// <summary>
		/// Changes the selection inside internal ListBox according to provided keyboard input.
		/// </summary>
		/// <param name="key">The key received from keyboard.</param>
		/// <param name="newIndex">The new index in the list after changing the index.</param>
		/// <returns>True if event has been handled.</returns>
		protected virtual bool MoveListBox(Key key, out int newIndex)
		{
			int currentIndex = SelectedIndex;
			newIndex = SelectedIndex;
            
			if (_keyDownInPopup != null)
			{
				int selectionResult = _keyDownInPopup.Invoke(key, currentIndex);
				if (selectionResult < Items.Count && selectionResult >= 0)
				{
					newIndex = selectionResult;
					return true;
				}
			}
			else
			{
				int PageSize = (int)_elementScrollViewer.ViewportHeight;

				switch (key)
				{
				#region Down
				case Key.Down:
					if (Items.Count > currentIndex + 1)
					{
						newIndex = currentIndex + 1;
					}

					return true;
				#endregion
				#region Up
				case Key.Up:
					if (0 < currentIndex)
					{
						newIndex = currentIndex - 1;
					}
					return true;
				#endregion
				#region PageDown
				case Key.PageDown:

					if (IsDropDownOpen)
					{
						if (currentIndex + PageSize >= Items.Count)
						{
							newIndex = Items.Count - 1;
						}
						else
						{
							newIndex = currentIndex + PageSize;
						}

						return true;
					}
					break;
				#endregion
				#region PageUp
				case Key.PageUp:

					if (IsDropDownOpen)
					{
						if (currentIndex - PageSize < 0)
						{
							newIndex = 0;
						}
						else
						{
							newIndex = currentIndex - PageSize;
						}

						return true;
					}
					break;
				#endregion
				#region Home
				case Key.Home:

					if (IsDropDownOpen)
					{
						newIndex = 0;
						return true;
					}
					break;
				#endregion
				#region End
				case Key.End:

					if (IsDropDownOpen)
					{
						newIndex = Items.Count - 1;
						return true;
					}
					break;
				#endregion
				}
			}

			return false;
		}
		#endregion
		#region UI initialization and update
	    #region Style defaulting

        private void SetCustomDefaultValues()
        {
            // Licensing
            C1.Util.Licensing.LicenseHelper.License(typeof(C1ComboBox), this);

            // Shadow bindings to template
            SetBinding(DisplayMemberPathShadowProperty, new System.Windows.Data.Binding("DisplayMemberPath")
            {
                Source = this
            });
            SetBinding(ItemTemplateShadowProperty, new System.Windows.Data.Binding("ItemTemplate")
            {
                Source = this
            });

            // Default converter between item <-> string.
            _myConverterBridge = new C1ComboBoxItemConverterBridge(this);
            ItemConverter = new C1ComboBoxItemConverterBridge(this); // this won't overwrite user's converter because no default style is set

            // GotFoucs, LostFocus events to control monitoring.
            GotFocus += new RoutedEventHandler(OnGotFocus);
            LostFocus += new RoutedEventHandler(OnLostFocus);

            IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);

            SizeChanged += (a, b) => UpdateMinDropDownWidth();
        }

        private void UpdateMinDropDownWidth()
        {
            if (_elementDropDown != null)
                _elementDropDown.SetValue(C1DropDownButton.MinDropDownWidthProperty, ActualWidth);
        }

	    private void OnGotFocus(object sender, RoutedEventArgs e)
		{
			if (!_isLoaded)
				return;

			if (e.OriginalSource != this)
				return;

			_elementComboHeader.LostFocus -= new RoutedEventHandler(_elementComboHeader_LostFocus);
			_elementComboHeader.LostFocus += new RoutedEventHandler(_elementComboHeader_LostFocus);
			_elementComboHeader.IsTabStop = true;
			_elementComboHeader.Focus();

			IsTabStop = false;
		}

		private static DependencyObject GetVisualOrLogicalParent(DependencyObject obj)
		{
			DependencyObject result = VisualTreeHelper.GetParent(obj);
			if (result != null)
				return result;

			FrameworkElement element = obj as FrameworkElement;
			if (element == null)
				return null;

			return element.Parent;
		}

        private static bool IsDescendantOf(DependencyObject parent, DependencyObject descendant)
		{
			for (;;)
			{
				if (descendant == null)
					return false;

				if (descendant == parent)
					return true;

				descendant = GetVisualOrLogicalParent(descendant);
			}
		}

		private void OnLostFocus(object sender, RoutedEventArgs e)
		{
			if (!_isLoaded)
				return;

			var focusedElement = PlatformIndependent.C1GetLogicalFocusedElement(_elementComboHeader);
			var isInDescendantHierarchy = IsDescendantOf(this, focusedElement);

			if (!isInDescendantHierarchy)
				IsDropDownOpen = false;
		}

		private void _elementComboHeader_LostFocus(object sender, RoutedEventArgs e)
		{
            if (_isLoaded && !IsDescendantOf(this, PlatformIndependent.C1GetLogicalFocusedElement(_elementComboHeader)))
			{
				PlatformIndependent.C1BeginInvoke(this, () =>
					{
						_elementComboHeader.IsTabStop = false;

						IsTabStop = true;
					});
			}
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal
		/// processes (such as a rebuilding layout pass) call <see cref="P:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element displays
		/// in an application.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;

			base.OnApplyTemplate();

			_isLoaded = true;

			_elementComboHeader = GetTemplateChild<C1TextEditableContentControl>(ComboHeaderElementName, true, ref errors);
			if (_elementComboHeader != null)
				InitializeComboHeaderPart();

			_elementScrollViewer = GetTemplateChild<ScrollViewer>(ScrollViewerElementName, true, ref errors);
			if (_elementScrollViewer != null)
				InitializeScrollViewerPart();

			_elementDropDown = GetTemplateChild<C1DropDown>(DropDownElementName, true, ref errors);
			if (_elementDropDown != null)
				InitializeDropDownPart();

			_elementHeaderClickInterceptor = GetTemplateChild<FrameworkElement>(HeaderClickInterceptorElementName, false, ref errors);
			if (_elementHeaderClickInterceptor != null)
				InitializeHeaderClickInterceptorPart();

			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;
				if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1ComboBox.\nDetails: {0}", errors));
			}
			else
			{
				ChangeVisualStateDropDownOpen(false);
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

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			object resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);

			return resource as T;
		}

		private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
		}

		private void OnAfterApplyTemplate()
		{
			_elementComboHeader.ContentConverter = _myConverterBridge;

			UpdateSwappedOut();
			UpdateHeaderTemplate();

			if (ItemTemplate == null)
			{
				_elementComboHeader.ContentTemplate = GetDefaultDataTemplate();
			}
		}

		private void InitializeDropDownPart()
		{
			_elementDropDown.AutoClose = true;
			_elementDropDown.IsDropDownOpen = IsDropDownOpen;

			_elementDropDown.IsDropDownOpenChanged += new EventHandler<PropertyChangedEventArgs<bool>>(dropdown_IsDropDownOpenChanged);

			UpdateMinDropDownWidth();
	    }

	    private void InitializeComboHeaderPart()
		{
			_elementComboHeader.IsTabStop = false;

			_elementComboHeader.SeparateActualContent = true;

			_elementComboHeader.TextBoxKeyDown += new EventHandler<KeyEventArgs>(header_TextBoxKeyDown);
			_elementComboHeader.TextBoxKeyUp += new EventHandler<KeyEventArgs>(header_TextBoxKeyUp);
			_elementComboHeader.TextEdited += new EventHandler<TextEditedEventArgs>(header_AutoComplete);
			_elementComboHeader.EditCompleted += new EventHandler(header_EditCompleted);
			_elementComboHeader.EditCanceled += new EventHandler(header_EditCanceled);
			_elementComboHeader.ValidateInput += new EventHandler<ValidateInputEventArgs>(header_IsValidInput);

			_elementComboHeader.SetBinding(C1TextEditableContentControl.WatermarkProperty, new System.Windows.Data.Binding("Watermark") { Source = this });

			UpdateIsReadOnly();
	    }

        private void InitializeHeaderClickInterceptorPart()
	    {
			UpdateHeaderClickInterceptor();

			_elementHeaderClickInterceptor.MouseLeftButtonDown += (a, b) =>
				{
					IsDropDownOpen = !IsDropDownOpen;
				};
	    }

		private void UpdateHeaderClickInterceptor()
		{
			if (_elementHeaderClickInterceptor == null)
				return;

			_elementHeaderClickInterceptor.IsHitTestVisible = !(AutoComplete || IsEditable);
		}

		private void InitializeScrollViewerPart()
		{
			_elementScrollViewer.CanContentScroll = true;
			_elementScrollViewer.IsTabStop = false;

			new C1MouseHelper(_elementScrollViewer).MouseWheel += C1ComboBox_MouseWheel;

			SetBinding(ScrollViewerViewportHeightShadowProperty, new System.Windows.Data.Binding("ViewportHeight") { Source = _elementScrollViewer });
		}

		private void C1ComboBox_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			double mouseWheelChange = e.Delta;
			mouseWheelChange *= 20;
			double newOffset = _elementScrollViewer.VerticalOffset - mouseWheelChange;
			if (newOffset > _elementScrollViewer.ScrollableHeight)
			{
				newOffset = _elementScrollViewer.ScrollableHeight;
			}
			else if (newOffset < 0)
			{
				newOffset = 0;
			}
			_elementScrollViewer.ScrollToVerticalOffset(newOffset);
			e.Handled = true;
		}
        #endregion

		#region Event handlers
		private void header_IsValidInput(object sender, ValidateInputEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Input) && _setting)
			{
				e.IsValidInput = true;
				return;
			}
			if (!IsEditable)
			{
				string foundText;
                bool foundIt = FindString(e.Input, true, false, out foundText);
                e.IsValidInput = e.Input == foundText && foundIt;
			}
			else
			{
				if (_validateInput != null)
					_validateInput(this, e);
			}
		}

		private void header_EditCanceled(object sender, EventArgs e)
		{
			_setting = true;
			Text = _elementComboHeader.EditTextBox.Text;
			_setting = false;
		}

		private void header_EditCompleted(object sender, EventArgs e)
		{
			SetTextInput(Text, _elementComboHeader.EditTextBox.Text, false);
			OnEditCompleted();
		}

		private void dropdown_IsDropDownOpenChanged(object sender, PropertyChangedEventArgs<bool> e)
		{
			if (e.NewValue)
			{
				Focus();

				_elementComboHeader.IsInEditMode = true;
			}

			IsDropDownOpen = _elementDropDown.IsDropDownOpen;
		}

		private void handle_ItemClick(object sender, MouseButtonEventArgs e)
		{
			C1ComboBoxItem item = (C1ComboBoxItem)sender;

			object value = item.Item != null ? item.Item : item;

            SelectedItem = value;
			IsDropDownOpen = false;

			OnEditCompleted();
		}
		#region header_AutoComplete
		private void header_AutoComplete(object sender, TextEditedEventArgs e)
		{
			if (!IsEnabled)
			{
				return;
			}

			if (AutoComplete)
			{
                lastDelete = e.LastKey == Key.Delete || e.LastKey == Key.Back ? 0 : lastDelete + 1;
				if (lastDelete <= 1)
				{
					//no auto-complete for key delete.
					return;
				}

                string foundText;

                if (FindString(e.CurrentText, true, true, out foundText))
				{
					e.NewText = foundText;
					e.NewSelectionStart = e.CurrentText.Length;
					return;
				}
			}
			
			if (IsEditable)
			{
				e.NewText = e.CurrentText;
				e.NewSelectionStart = e.CurrentSelectionStart;
				return;
			}
			
			e.Cancel = true;
		}
		#endregion
		private void header_TextBoxKeyUp(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					// In WPF, the ENTER key should select the current item
					if (IsDropDownOpen)
						IsDropDownOpen = false;

					_elementComboHeader.IsInEditMode = false;
					_elementComboHeader.IsInEditMode = true;
					e.Handled = true;
					break;
				case Key.Escape:
					// Cancel the dropdown if we're open and in edit mode
					if (IsDropDownOpen)
					{
						IsDropDownOpen = false;
						_elementComboHeader.IsInEditMode = true;
						e.Handled = true;
					}
					break;
			}
		}
		private void header_TextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (!IsDropDownOpen && IsOpenKey(e.Key))
			{
				// Open the dropdown on alt+down, but leave the edit control open
				IsDropDownOpen = true;
				_elementComboHeader.IsInEditMode = true;
				e.Handled = true;
				return;
			}

			// Check if we handle it
			int newIndex;
			if (MoveListBox(e.Key, out newIndex))
			{
				// Update index (if needed)
				if (newIndex != SelectedIndex)
					SelectedIndex = newIndex;

				// Keep editing (since en edit control always has focus and we're in edit mode)
				_elementComboHeader.IsInEditMode = true;
				e.Handled = true;

			}

			// Don't propagate the return if the box is open
			if (e.Key == Key.Return && IsDropDownOpen)
				e.Handled = true;
		}

		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			if (_isLoaded)
				_elementComboHeader.IsTabStop = IsEnabled;
		}
		#endregion

		private void UpdateSwappedOut()
        {
            if (_elementComboHeader == null)
			{
                return;
			}

			// Sync with open state
			_elementComboHeader.IsDropDownOpen = IsDropDownOpen;

			// Always clear the actual content, to make sure the template can't use the content temporarily
			_elementComboHeader.ActualContent = null;

			// Remove the override from last time
			if (SwappedOutItem != null)
			{
				SwappedOutItem.SwappedOut = false;
				SwappedOutItem = null;
			}

			if (SelectedItem == null)
				return;

			// Find the real content
			C1ComboBoxItem selectedContainer = null;
			if (SelectedIndex != NOTHING_SELECTED_INDEX)
			{
				selectedContainer = (C1ComboBoxItem)ItemContainerGenerator.ContainerFromIndex(SelectedIndex);
				if (selectedContainer != null && !IsDropDownOpen)
				{
					SwappedOutItem = selectedContainer;
					selectedContainer.SwappedOut = true;
				}
			}

			if (selectedContainer == null)
				selectedContainer = SelectedItem as C1ComboBoxItem;

			if (selectedContainer == null)
			{
				_elementComboHeader.ActualContent = SelectedItem;
			}
			else
			{
				_elementComboHeader.ActualContent = selectedContainer.Content;
			}

			_elementComboHeader.IsDirty = false;
		}

		/// <summary>
		/// Updates header template depends of currently selected item.
		/// </summary>
		private void UpdateHeaderTemplate()
		{
			if (_elementComboHeader == null)
				return;

			var currentSelection = SelectedItem as C1ComboBoxItem;
			DataTemplate templateToUse;

			if (currentSelection != null)
			{
				if (currentSelection.ContentTemplate != null)
					templateToUse = currentSelection.ContentTemplate;
				else
					templateToUse = null;
			}
			else
			{
				if (!String.IsNullOrEmpty(DisplayMemberPath))
				{
					templateToUse = GetDefaultDataTemplate();
				}
				else
				{
					templateToUse = ItemTemplate;
				}
			}

			_elementComboHeader.ContentTemplate = templateToUse;
		}


		#region OnPropertyChanged
		private void OnSelectedItemChanged(object oldValue)
		{
			if (_setting)
				return;

			_setting = true;

			// Unselect the old item
			SetIsSelected(oldValue, false);

			// Sync up the SelectedIndex
			SelectedIndex = MyIndexOf(SelectedItem);
			_desiredIndex = NOTHING_SELECTED_INDEX;

			// Sync up Text
			Text = _myConverterBridge.ConvertToString(SelectedItem);

			// Update the swap out
			UpdateSwappedOut();

			// Update template part
			UpdateHeaderTemplate();

			// Sync up the SelectedValue
			if (string.IsNullOrEmpty(SelectedValuePath))
				SelectedValue = SelectedItem;
			else
				SelectedValue = Extensions.GetPropertyValue<object>(SelectedItem, SelectedValuePath);

			// Select the new item
			SetIsSelected(SelectedItem, true);

			_setting = false;
		}

		private void OnTextChanged(string oldValue)
		{
			if (_setting)
				return;

			// Set this flag so when SelectedItem is set, we don't
			// set Text back to something different.
			_isSettingText = true;

			SelectedItem = _myConverterBridge.ConvertFromString(Text);

			_isSettingText = false;
		}

		/// <summary>
		/// Begins editing the value of text box.
		/// <para>If <paramref name="text"/> doesn't match any item in the C1ComboBox then <see cref="SelectedItem"/> will be set to null</para>
		/// </summary>
		/// <param name="text"></param>
		public void BeginEdit(string text)
		{
			SetTextInput(Text, text, true);
		}

		internal void SetTextInput(string oldValue, string newValue, bool executeStartWith)
		{
			if (string.IsNullOrEmpty(newValue))
			{
				// Set selectiontTextBox to nothing 
				if (!IsEditable)
					SelectedItem = null;
				return;
			}

			bool doIt = true;
			if (!IsEditable) //Editable mode do not constrain input. If input is not equal any item than selected item will set to null.
			{
				string matchingItem;
                bool foundIt = FindString(newValue, true, executeStartWith, out matchingItem);

				if (foundIt)
				{
					newValue = matchingItem;
				}
				else
				{
					doIt = false;
				}
			}

			if (doIt)
			{
				Text = newValue;
			}
			else
			{
				Text = oldValue;
			}
		}

		/// <summary>
		/// Called when the <see cref="P:System.Windows.Controls.ItemsControl.Items"/> property changes,
		/// which occurs when the data context to which the <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/>
		/// binds and generates a new set of items.
		/// </summary>
		/// <param name="e">
		/// Information about the <see cref="E:System.Windows.Controls.ItemsControl.OnItemsChanged"/> event.
		/// </param>
		protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			// Update selected index after we've added some stuff
			if (0 <= _desiredIndex && _desiredIndex < Items.Count)
			{
				SelectedIndex = _desiredIndex;
			}
			else if (SelectedItem != null)
			{
				_setting = true;
				SelectedIndex = MyIndexOf(SelectedItem);
				_setting = false;
			}
			else if (SelectedValue != null)
			{
				UpdateFromSelectedValue();
			}

			foreach(object o in Items)
			{
				var item = o as C1ComboBoxItem;
				if (item != null && item.IsSelected)
					SelectedItem = item;
			}
		}

		private void OnSelectedIndexChanged(int oldValue)
		{
			// Don't update if we're setting it ourselves
			if (!_setting)
			{

				if (SelectedIndex == NOTHING_SELECTED_INDEX)
				{
					SelectedItem = null;
					_desiredIndex = NOTHING_SELECTED_INDEX;
				}
				else if (SelectedIndex < NOTHING_SELECTED_INDEX)
				{
					SelectedIndex = NOTHING_SELECTED_INDEX;
				}
				else if (SelectedIndex >= Items.Count)
				{
					// We save the desired index here and will set to it
					// when the items get generated
					int delayedIndex = SelectedIndex;
					SelectedIndex = NOTHING_SELECTED_INDEX;
					_desiredIndex = delayedIndex;
				}
				else
				{
					// Update the SelectedItem
					SelectedItem = Items[SelectedIndex];
					_desiredIndex = NOTHING_SELECTED_INDEX;
				}
			}

			// Bring the selection into view
			ScrollSelectedIntoView();
		}

		private void OnSelectedValueChanged(object oldValue)
		{
			// Don't update if we're setting it ourselves
			if (_setting)
				return;

			UpdateFromSelectedValue();
		}

		/// <summary>
		/// Sync SelectedItem to match what selectedValue is set to
		/// on the values of the items in the drop down.
		/// </summary>
		private void UpdateFromSelectedValue()
		{
			// Cycle through the items to find one with matching value
			foreach (object item in Items)
			{
				if ((string.IsNullOrEmpty(SelectedValuePath) && Equals(SelectedValue, item)) 
					|| (!string.IsNullOrEmpty(SelectedValuePath) && Equals(SelectedValue, Extensions.GetPropertyValue<object>(item, SelectedValuePath))))
				{
					SelectedItem = item;
					return;
				}
			}

			// Nothing found
			_setting = true;

			SelectedItem = null;
			SelectedIndex = NOTHING_SELECTED_INDEX;

			_setting = false;
		}

		/// <summary>
		/// Attempts to find the ComboBoxItem for the given dataitem
		/// and sets it's selected state.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="selected"></param>
		private void SetIsSelected(object item, bool selected)
		{
			C1ComboBoxItem ctItem = item as C1ComboBoxItem;

			if (ctItem == null)
			{
				ctItem = ItemContainerGenerator.ContainerFromItem(item) as C1ComboBoxItem;
			}

			if (ctItem != null)
				ctItem.IsSelected = selected;
		}

		private void OnIsEditableChanged(bool oldValue)
		{
			UpdateIsReadOnly();
			UpdateHeaderClickInterceptor();
		}

		private void OnAutoCompleteChanged(bool old)
		{
			UpdateIsReadOnly();
			UpdateHeaderClickInterceptor();
		}

		private void UpdateIsReadOnly()
		{
			if (_elementComboHeader == null)
				return;

			bool isReadOnly;
			if (AutoComplete)
			{
				isReadOnly = false;
			}
			else
			{
				if (IsEditable)
				{
					isReadOnly = false; //edit mode 1
				}
				else
				{
					isReadOnly = true; //select mode
				}
			}

			_elementComboHeader.IsReadOnly = isReadOnly;
			_elementComboHeader.UpdateIsReadOnly();
		}

		private void OnIsDropDownOpenChanged(bool oldValue)
		{
			if (!IsEnabled)
				IsDropDownOpen = false;

			if (_isLoaded)
			{
				_elementComboHeader.IsInEditMode = false;
				UpdateSwappedOut();

				_elementDropDown.IsDropDownOpen = IsDropDownOpen;
				ScrollSelectedIntoView();
			}
		}

		/// <summary>
		/// Called when the item converter property changed.
		/// Handle possible auto completion for this property.
		/// </summary>
		/// <param name="oldValue"></param>
		private void OnItemConverterChanged(TypeConverter oldValue)
		{
			// Update our bridge to point at the new converter
			_myConverterBridge.Converter = ItemConverter;

			// Update combo header element to use the new converter (or C1ComboBoxItemConverterBridge)
			if (_elementComboHeader != null)
				_elementComboHeader.ContentConverter = _myConverterBridge;
		}

        #endregion
		#endregion

		#region GetContainer...()
		/// <summary>
		/// Called when the <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/>
		/// property is invoked.
		/// </summary>
		/// <returns>
		/// Returns <see cref="C1ComboBoxItem"/>, 
		/// which is used to display each item.
		/// </returns>
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new C1ComboBoxItem();
		}

		/// <summary>
		/// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Controls.ContentPresenter"/> objects
		/// that are used internally by a <see cref="T:System.Windows.Controls.ComboBox"/>.
		/// </summary>
		/// <param name="item">The item to evaluate for type.</param>
		/// <returns>If the item is of type <see cref="C1ComboBoxItem"/>, the item is returned.  </returns>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is C1ComboBoxItem;
		}

		/// <summary>
		/// Prepare the specified element for presentation by applying a template, if specified.
		/// </summary>        
		/// <param name="item">Element used to display the specified item.</param>
		/// <param name="element">Specified item.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			// This is needed to work around an issue with HyperLinkButton
			base.PrepareContainerForItemOverride(element, item);

			// At this point, if there is no ContentPresenter, it won't have a Content set... manually set it via OnContentPresenterSet(old,new).
			C1ComboBoxItem ctItem = (C1ComboBoxItem)element;

            // If the item isn't the same as the container, then we're
			// not relying on the ItemContainerFactory and we need to set the Item property.
			// This helps with HyperLinkButton behavior, for example.
			if (!ReferenceEquals(element, item))
			{
				ctItem.Item = item;
			}

			// Sync up the selected status
			int index = ItemContainerGenerator.IndexFromContainer(element);
			if (index != NOTHING_SELECTED_INDEX)
			{
				if (index == SelectedIndex)
				{
					ctItem.IsSelected = true;
				}
				else
				{
					ctItem.IsSelected = false;
				}
			}

			// Set the Style if an ItemContainerStyle is provided
			if (ItemContainerStyle != null && ctItem.Style == null)
			{
				ctItem.Style = ItemContainerStyle;
			}

			// databinding for item
            ctItem.SetBinding<C1ComboBox>(Control.FontFamilyProperty, this, cmb => cmb.FontFamily);
            ctItem.SetBinding<C1ComboBox>(Control.FontSizeProperty, this, cmb => cmb.FontSize);
            ctItem.SetBinding<C1ComboBox>(Control.FontStretchProperty, this, cmb => cmb.FontStretch);
            ctItem.SetBinding<C1ComboBox>(Control.FontStyleProperty, this, cmb => cmb.FontStyle);
            ctItem.SetBinding<C1ComboBox>(Control.FontWeightProperty, this, cmb => cmb.FontWeight);
            ctItem.SetBinding<C1ComboBox>(Control.ForegroundProperty, this, cmb => cmb.Foreground);
            ctItem.SetBinding<C1ComboBox>(Control.BackgroundProperty, this, cmb => cmb.Background);
            ctItem.SetBinding<C1ComboBox>(Control.BorderBrushProperty, this, cmb => cmb.BorderBrush);

            ctItem.SetBinding<C1ComboBox>(C1ComboBoxItem.SelectedBackgroundProperty, this, cmb => cmb.SelectedBackground);
            ctItem.SetBinding<C1ComboBox>(C1ComboBoxItem.MouseOverBrushProperty, this, cmb => cmb.MouseOverBrush);
		
			ctItem.MouseLeftButtonUp -= handle_ItemClick;
			ctItem.MouseLeftButtonUp += handle_ItemClick;
		}

		private DataTemplate GetDefaultDataTemplate()
		{
			if (DisplayMemberPath == null)
				return null;

			if (DisplayMemberPath == ".")
				return null;

			if (DisplayMemberPath == String.Empty)
				return null;

			string template = String.Format(DefaultDataTrmplateDisplayMemberPath, "{Binding " + DisplayMemberPath + "}");

			DataTemplate result = PlatformIndependent.C1LoadXaml<DataTemplate>(template);
		
			return result;
		}
		#endregion

		#region Index...() and Find...()

		private int MyIndexOf(object value)
		{
			if (value == null)
				return NOTHING_SELECTED_INDEX;

			if (value.GetType() == typeof(string))
				return FindString((string)value, true, false);

			for (int i = 0; i < Items.Count; i++)
			{
				object item = Items[i];
				if (item.Equals(value))
					return i;

			}

			return NOTHING_SELECTED_INDEX;
		}

		/// <summary>
		/// Searches for an item in the combobox starting with the specified text.
		/// </summary>
		/// <param name="inputText">Text to be looked for.</param>
		/// <param name="executeExactMatching">Indicates whether an exact match should be executed.</param>
		/// <param name="executeStartsWith">Indicates whether a startwiths match should be performed if the exact match was not found.</param>
		/// <param name="outputText">The found item.</param>
		/// <returns>True or false depending on whether the item is found or not.</returns>
        private bool FindString(string inputText, bool executeExactMatching, bool executeStartsWith, out string outputText)
		{
			outputText = String.Empty;
			int index = FindString(inputText, executeExactMatching, executeStartsWith);

			if (index != NOTHING_SELECTED_INDEX)
			{
				outputText = _myConverterBridge.ConvertToString(Items[index]);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Searches for an item in the combobox starting with the specified text.
		/// </summary>
		/// <param name="inputText">Text to be looked for.</param>
		/// <param name="executeExactMatching">Indicates whether an exact match should be executed.</param>
		/// <param name="executeStartsWith">Indicates whether a startwiths match should be performed if the exact match was not found.</param>
		/// <returns>True or false depending on whether the item is found or not.</returns>
		private int FindString(string inputText, bool executeExactMatching, bool executeStartsWith)
		{
			if (String.IsNullOrEmpty(inputText))
			{
				return NOTHING_SELECTED_INDEX;
			}

			if (executeExactMatching)
			{
				int foundIndex = NOTHING_SELECTED_INDEX;
				foundIndex = DoCircularSearch(item => 0 == String.Compare(item, inputText, StringComparison.OrdinalIgnoreCase));
				if (foundIndex != NOTHING_SELECTED_INDEX)
				{
					return foundIndex;
				}
			}

			if (executeStartsWith)
			{
				return DoCircularSearch(item => item.StartsWith(inputText, StringComparison.OrdinalIgnoreCase));
			}

			return NOTHING_SELECTED_INDEX;
		}

		internal int DoCircularSearch(Func<string, bool> doComparission)
		{
			int start = SelectedIndex == NOTHING_SELECTED_INDEX ? 0 : SelectedIndex;
            for (int c = 0; c < Items.Count; c++)
            {
                int index = Math.Max(0, start + c) % Items.Count;
                object item = Items[index];

                if (ItemConverter != null)
                {
                    // Convert the item to a string
                    string convertedItem = _myConverterBridge.ConvertToString(item);

                    // Do compare
                    if (doComparission(convertedItem))
                    {
                        return index;
                    }
                }
            }

			return NOTHING_SELECTED_INDEX;
		}

		#endregion

		#region internal void ScrollSelectedIntoView()

		/// <summary>
		/// Scroll selected item into the view.
		/// </summary>
		private void ScrollSelectedIntoView()
		{
			if (_elementScrollViewer == null)
				return;

			// only do this when open so we don't force a scroll to the selected item.
			if (SelectedIndex < 0)
				return;

			if (!IsDropDownOpen)
				return;

			if (IsOnCurrentPage(SelectedIndex))
				return;

			if (_elementScrollViewer.VerticalOffset - SelectedIndex > 0)
				_elementScrollViewer.ScrollToVerticalOffset(SelectedIndex);
			else
				_elementScrollViewer.ScrollToVerticalOffset(SelectedIndex - _elementScrollViewer.ViewportHeight + 1);
		}

		#endregion

		#region Update VisualState

		#region protected void ChangeVisualStateDropDownOpen(bool useTransitions)

		/// <summary>
		/// Update the current visual state of the control.
		/// <remarks>
		/// This method is used to update the visual state of the <b>C1ComboBox</b>
		/// control when its <see cref="C1ComboBox.IsDropDownOpen"/> property has changed.
		/// </remarks>
		/// </summary>
		/// <param name="useTransitions">
		/// <see langword="true" /> to use transitions when updating the visual state, <see langword="false" /> to
		/// snap directly to the new visual state.
		/// </param>
		protected void ChangeVisualStateDropDownOpen(bool useTransitions)
		{
			// Change to the correct visual state for the DropDown button
			if (!IsDropDownOpen)
				VisualStateHelper.GoToState(this, "Closed", useTransitions);
			
			if (IsDropDownOpen)
				VisualStateHelper.GoToState(this, "Open", useTransitions);
		}

		#endregion

		#region protected void ChangeVisualStateCommon(bool useTransitions)

		/// <summary>
		/// Update the current visual state of the control.
		/// <remarks>
		/// This method is used to update the visual state of the <b>C1ComboBox</b>
		/// control when the <see cref="C1ComboBox.IsEnabled"/> or <see cref="C1ComboBox.IsMouseOver"/> properties has changed.
		/// </remarks>
		/// </summary>
		/// <param name="useTransitions">
		/// <see langword="true" /> to use transitions when updating the visual state, <see langword="false" /> to
		/// snap directly to the new visual state.
		/// </param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (!IsEnabled)
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);

			if (IsEnabled && (IsMouseOver || ForceMouseOver))
				VisualStateHelper.GoToState(this, "MouseOver", useTransitions);

			if (IsEnabled && !IsMouseOver && !ForceMouseOver)
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
		}

		#endregion

		#region protected void ChangeVisualStateFocus(bool useTransitions)

		/// <summary>
		/// Update the current visual state of the control.
		/// <remarks>
		/// This method is used to update the visual state of the <b>C1ComboBox</b>
		/// control when the <see cref="C1ComboBox.IsFocused"/> property has changed.
		/// </remarks>
		/// </summary>
		/// <param name="useTransitions">
		/// <see langword="true" /> to use transitions when updating the visual state, <see langword="false" />
		/// to snap directly to the new visual state.
		/// </param>
		protected void ChangeVisualStateFocus(bool useTransitions)
		{
            if (!IsFocused)
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);

            if (IsFocused)
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
        }

		#endregion

		#endregion

		#region Methods (override or handle events)

		/// <summary>
		/// Called before the MouseLeftButtonDown event occurs.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			Focus();
		}

		/// <summary>
		/// Called before the PropertyChanged event occurs.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// If the property is IsMouseOver, call our visual state handler method
			if (e.Property == UIElement.IsMouseOverProperty)
			{
				OnIsMouseOverPropertyChanged(this, e);
			}
			else if (e.Property == UIElement.IsFocusedProperty)
			{
				OnIsFocusedPropertyChanged(this, e);
			}
		}

		#endregion

        #region Shadow properties

        // We need this shadow properties because binding is much more efficient then member access for
        // WPF dependency properties, especially if they has metadata on them such as this one.
        private static readonly DependencyProperty DisplayMemberPathShadowProperty = DependencyProperty.Register("DisplayMemberPathShadow", typeof(object), typeof(C1ComboBox), new PropertyMetadata((s, e) =>
        {
            var c = (C1ComboBox)s;
            c.UpdateHeaderTemplate();
        }));

        private static readonly DependencyProperty ItemTemplateShadowProperty = DependencyProperty.Register("ItemTemplateShadow", typeof(object), typeof(C1ComboBox), new PropertyMetadata((s, e) =>
        {
            var c = (C1ComboBox)s;
            c.UpdateHeaderTemplate();
        }));

        private static readonly DependencyProperty ScrollViewerViewportHeightShadowProperty = DependencyProperty.Register("ScrollViewerViewportHeightShadow", typeof(object), typeof(C1ComboBox), new PropertyMetadata((s, e) =>
        {
            var c = (C1ComboBox)s;
            c.Dispatcher.BeginInvoke((System.Action)(() => c.ScrollSelectedIntoView()));
        }));
        #endregion

        #region Dependency Properties

        static readonly PropertyChangedCallback OnSelectedItemPropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			object oldValue = e.OldValue;

			// Reset property internally
			comboBox.OnSelectedItemChanged(oldValue);

			// Raise configured event
			if (comboBox.SelectedItemChanged != null && comboBox._throwSelectedItemChanged)
			{
				comboBox.SelectedItemChanged(comboBox, new PropertyChangedEventArgs<object>
				{
					OldValue = e.OldValue,
					NewValue = e.NewValue
				});
			}
		};

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { this.SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="SelectedItem"/> property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<object>> SelectedItemChanged;

		/// <summary>
		/// Identifies the SelectedItem dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register(
				"SelectedItem",
				typeof(object),
				typeof(C1ComboBox),
				new PropertyMetadata(OnSelectedItemPropertyChanged)
			);



		static readonly PropertyChangedCallback OnSelectedIndexPropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			int oldValue = (int)e.OldValue;

			// Reset property internally
			comboBox.OnSelectedIndexChanged(oldValue);

			// Raise configured event
			if (comboBox.SelectedIndexChanged != null && comboBox._throwSelectedIndexChanged)
			{
				comboBox.SelectedIndexChanged(comboBox, new PropertyChangedEventArgs<int>
				{
					OldValue = (int)e.OldValue,
					NewValue = (int)e.NewValue
				});
			}
		};

		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="SelectedIndex"/> property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<int>> SelectedIndexChanged;

		/// <summary>
		/// Identifies the SelectedIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
				"SelectedIndex",
				typeof(int),
				typeof(C1ComboBox),
				new PropertyMetadata(
					NOTHING_SELECTED_INDEX,
					OnSelectedIndexPropertyChanged
				)
			);



		public string SelectedValuePath
		{
			get { return (string)GetValue(SelectedValuePathProperty); }
			set { SetValue(SelectedValuePathProperty, value); }
		}
		/// <summary>
		/// Identifies the SelectedValuePath dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register(
				"SelectedValuePath",
				typeof(string),
				typeof(C1ComboBox),
				new PropertyMetadata(null)
			);



		static readonly PropertyChangedCallback OnSelectedValuePropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			object oldValue = e.OldValue;

			// Reset property internally
			comboBox.OnSelectedValueChanged(oldValue);

			// Raise configured event
			if (comboBox.SelectedValueChanged != null && comboBox._throwSelectedValueChanged)
			{
				comboBox.SelectedValueChanged(comboBox, new PropertyChangedEventArgs<object>
				{
					OldValue = e.OldValue,
					NewValue = e.NewValue
				});
			}
		};

		public object SelectedValue
		{
			get { return GetValue(SelectedValueProperty); }
			set { SetValue(SelectedValueProperty, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="SelectedValue"/> property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<object>> SelectedValueChanged;

		/// <summary>
		/// Identifies the SelectedValue dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedValueProperty =
			DependencyProperty.Register(
				"SelectedValue",
				typeof(object),
				typeof(C1ComboBox),
				new PropertyMetadata(OnSelectedValuePropertyChanged)
			);



		static readonly PropertyChangedCallback OnTextPropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			string oldValue = (string)e.OldValue;

			// Reset property internally
			comboBox.OnTextChanged(oldValue);
		};

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		/// <summary>
		/// Identifies the Text dependency property.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
				"Text",
				typeof(string),
				typeof(C1ComboBox),
				new PropertyMetadata(OnTextPropertyChanged)
			);



		static readonly PropertyChangedCallback OnItemConverterPropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			TypeConverter oldValue = (TypeConverter)e.OldValue;

			// Reset property internally
			comboBox.OnItemConverterChanged(oldValue);
		};

		public TypeConverter ItemConverter
		{
			get { return (TypeConverter)GetValue(ItemConverterProperty); }
			set { SetValue(ItemConverterProperty, value); }
		}
		/// <summary>
		/// Identifies the ItemConverter dependency property.
		/// </summary>
		public static readonly DependencyProperty ItemConverterProperty =
			DependencyProperty.Register(
				"ItemConverter",
				typeof(TypeConverter),
				typeof(C1ComboBox),
				new PropertyMetadata(OnItemConverterPropertyChanged)
			);



		static readonly PropertyChangedCallback OnAutoCompletePropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			bool oldValue = (bool)e.OldValue;

			// Reset property internally
			comboBox.OnAutoCompleteChanged(oldValue);
		};

		public bool AutoComplete
		{
			get { return (bool)GetValue(AutoCompleteProperty); }
			set { SetValue(AutoCompleteProperty, value); }
		}
		/// <summary>
		/// Identifies the AutoComplete dependency property.
		/// </summary>
		public static readonly DependencyProperty AutoCompleteProperty = DependencyProperty.Register(
				"AutoComplete",
				typeof(bool),
				typeof(C1ComboBox),
				new PropertyMetadata(
					true, // Default value
					OnAutoCompletePropertyChanged
				)
			);


		[Obsolete("Use MaxDropDownHeight")]
		public int MaxDropDownItems
		{
			get { return (int)GetValue(MaxDropDownItemsProperty); }
			set { SetValue(MaxDropDownItemsProperty, value); }
		}
		/// <summary>
		/// Identifies the MaxDropDownItems dependency property.
		/// </summary>
		[Obsolete("Use MaxDropDownHeight")]
		public static readonly DependencyProperty MaxDropDownItemsProperty =
			DependencyProperty.Register(
				"MaxDropDownItems",
				typeof(int),
				typeof(C1ComboBox),
				new PropertyMetadata(-99) 
			);



		[Obsolete("Use ItemContainerStyle")]
		public double DefaultItemHeight
		{
			get { return (double)GetValue(DefaultItemHeightProperty); }
			set { SetValue(DefaultItemHeightProperty, value); }
		}
		/// <summary>
		/// Identifies the DefaultItemHeight dependency property.
		/// </summary>
		[Obsolete("Use ItemContainerStyle")]
		public static readonly DependencyProperty DefaultItemHeightProperty = DependencyProperty.Register(
				"DefaultItemHeight",
				typeof(double),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		static readonly PropertyChangedCallback OnIsEditablePropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			bool oldValue = (bool)e.OldValue;

			// Reset property internally
			comboBox.OnIsEditableChanged(oldValue);
		};

		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}
		/// <summary>
		/// Identifies the IsEditable dependency property.
		/// </summary>
		public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
				"IsEditable",
				typeof(bool),
				typeof(C1ComboBox),
				new PropertyMetadata(
					false, // Default value
					OnIsEditablePropertyChanged
				)
			);



		public object Watermark
		{
			get { return GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}
		/// <summary>
		/// Identifies the Watermark dependency property.
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
				"Watermark",
				typeof(object),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Style ItemContainerStyle
		{
			get { return (Style)GetValue(ItemContainerStyleProperty); }
			set { SetValue(ItemContainerStyleProperty, value); }
		}
		/// <summary>
		/// Identifies the ItemContainerStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register(
				"ItemContainerStyle",
				typeof(Style),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}
		/// <summary>
		/// Identifies the TextAlignment dependency property.
		/// </summary>
		public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
				"TextAlignment",
				typeof(TextAlignment),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		static readonly PropertyChangedCallback OnIsDropDownOpenPropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;
			bool oldValue = (bool)e.OldValue;

			// Reset property internally
			comboBox.OnIsDropDownOpenChanged(oldValue);
			if (comboBox.IsDropDownOpen != (bool)e.NewValue)
				return;

			// Raise configured event
			if (comboBox.IsDropDownOpenChanged != null && comboBox._throwIsDropDownOpenChanged)
			{
				comboBox.IsDropDownOpenChanged(comboBox, new PropertyChangedEventArgs<bool>
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}

			// Update visual state
			comboBox.ChangeVisualStateDropDownOpen(true);
		};

		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="IsDropDownOpen"/> property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

		/// <summary>
		/// Identifies the IsDropDownOpen dependency property.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty =
			DependencyProperty.Register(
				"IsDropDownOpen",
				typeof(bool),
				typeof(C1ComboBox),
				new PropertyMetadata(
					false, // Default value
					OnIsDropDownOpenPropertyChanged
				)
			);



		public double DropDownHeight
		{
			get { return (double)GetValue(DropDownHeightProperty); }
			set { SetValue(DropDownHeightProperty, value); }
		}
		/// <summary>
		/// Identifies the DropDownHeight dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownHeightProperty =
			DependencyProperty.Register(
				"DropDownHeight",
				typeof(double),
				typeof(C1ComboBox),
				new PropertyMetadata(double.NaN) 
			);



		public double DropDownWidth
		{
			get { return (double)GetValue(DropDownWidthProperty); }
			set { SetValue(DropDownWidthProperty, value); }
		}
		/// <summary>
		/// Identifies the DropDownWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownWidthProperty =
			DependencyProperty.Register(
				"DropDownWidth",
				typeof(double),
				typeof(C1ComboBox),
				new PropertyMetadata(double.NaN )
			);



		public double MaxDropDownHeight
		{
			get { return (double)GetValue(MaxDropDownHeightProperty); }
			set { SetValue(MaxDropDownHeightProperty, value); }
		}
		/// <summary>
		/// Identifies the MaxDropDownHeight dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxDropDownHeightProperty =
			DependencyProperty.Register(
				"MaxDropDownHeight",
				typeof(double),
				typeof(C1ComboBox),
				new PropertyMetadata(200.0+26.0 )
			);



		public double MaxDropDownWidth
		{
			get { return (double)GetValue(MaxDropDownWidthProperty); }
			set { SetValue(MaxDropDownWidthProperty, value); }
		}
		/// <summary>
		/// Identifies the MaxDropDownWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxDropDownWidthProperty =
			DependencyProperty.Register(
				"MaxDropDownWidth",
				typeof(double),
				typeof(C1ComboBox),
				new PropertyMetadata(
					double.PositiveInfinity // Default value
				)
			);



		public DropDownDirection DropDownDirection
		{
			get { return (DropDownDirection)GetValue(DropDownDirectionProperty); }
			set { SetValue(DropDownDirectionProperty, value); }
		}
		/// <summary>
		/// Identifies the DropDownDirection dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownDirectionProperty =
			DependencyProperty.Register(
				"DropDownDirection",
				typeof(DropDownDirection),
				typeof(C1ComboBox),
				new PropertyMetadata(DropDownDirection.BelowOrAbove) 
			);



		public Style ScrollBarStyle
		{
			get { return (Style)GetValue(ScrollBarStyleProperty); }
			set { SetValue(ScrollBarStyleProperty, value); }
		}
		/// <summary>
		/// Identifies the ScrollBarStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ScrollBarStyleProperty = DependencyProperty.Register(
				"ScrollBarStyle",
				typeof(Style),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}
		/// <summary>
		/// Identifies the FocusCuesVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty =
			DependencyProperty.Register(
				"FocusCuesVisibility",
				typeof(Visibility),
				typeof(C1ComboBox),
				new PropertyMetadata(Visibility.Visible) 
			);



		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}
		/// <summary>
		/// Identifies the DisabledCuesVisibility dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
			DependencyProperty.Register(
				"DisabledCuesVisibility",
				typeof(Visibility),
				typeof(C1ComboBox),
				new PropertyMetadata(Visibility.Visible) 
			);


		/// <summary>
		/// Occurs when the <see cref="UIElement.IsMouseOver"/> property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		static readonly PropertyChangedCallback OnIsMouseOverPropertyChanged = (d, e) =>
		{
			C1ComboBox comboBox = d as C1ComboBox;

			// Raise configured event
			if (comboBox.IsMouseOverChanged != null && comboBox._throwIsMouseOverChanged)
			{
				comboBox.IsMouseOverChanged(comboBox, new PropertyChangedEventArgs<bool>
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}

			// Update visual state
			comboBox.ChangeVisualStateCommon(true);
		};

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }
        /// <summary>
		/// Identifies the ForceMouseOver dependency property.
		/// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register(
				"ForceMouseOver",
				typeof(bool),
				typeof(C1ComboBox),
				new PropertyMetadata(OnForceMouseOverPropertyChanged
				));

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = d as C1ComboBox;

            // Update visual state
            comboBox.ChangeVisualStateCommon(true);
        }

        private static readonly PropertyChangedCallback OnIsFocusedPropertyChanged = (d, e) =>
        {
            var comboBox = d as C1ComboBox;

            // Update visual state
            comboBox.ChangeVisualStateFocus(true);
        };

        public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}
		/// <summary>
		/// Identifies the ValidationDecoratorStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty = DependencyProperty.Register(
				"ValidationDecoratorStyle",
				typeof(Style),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);

		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}
		/// <summary>
		/// Identifies the MouseOverBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
				"MouseOverBrush",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush SelectionBackground
		{
			get { return (Brush)GetValue(SelectionBackgroundProperty); }
			set { SetValue(SelectionBackgroundProperty, value); }
		}
		/// <summary>
		/// Identifies the SelectionBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register(
				"SelectionBackground",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush SelectionForeground
		{
			get { return (Brush)GetValue(SelectionForegroundProperty); }
			set { SetValue(SelectionForegroundProperty, value); }
		}
		/// <summary>
		/// Identifies the SelectionForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register(
				"SelectionForeground",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush CaretBrush
		{
			get { return (Brush)GetValue(CaretBrushProperty); }
			set { SetValue(CaretBrushProperty, value); }
		}
		/// <summary>
		/// Identifies the CaretBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register(
				"CaretBrush",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush SelectedBackground
		{
			get { return (Brush)GetValue(SelectedBackgroundProperty); }
			set { SetValue(SelectedBackgroundProperty, value); }
		}
		/// <summary>
		/// Identifies the SelectedBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register(
				"SelectedBackground",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}
		/// <summary>
		/// Identifies the PressedBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
				"PressedBrush",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}
		/// <summary>
		/// Identifies the FocusBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register(
				"FocusBrush",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush ButtonBackground
		{
			get { return (Brush)GetValue(ButtonBackgroundProperty); }
			set { SetValue(ButtonBackgroundProperty, value); }
		}
		/// <summary>
		/// Identifies the ButtonBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty ButtonBackgroundProperty =
			DependencyProperty.Register(
				"ButtonBackground",
				typeof(Brush),
				typeof(C1ComboBox),
				new PropertyMetadata(
				// Default value
				)
			);



		public Brush ButtonForeground
		{
			get { return (Brush)GetValue(ButtonForegroundProperty); }
			set { SetValue(ButtonForegroundProperty, value); }
		}
		/// <summary>
		/// Identifies the ButtonForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty ButtonForegroundProperty =
			DependencyProperty.Register(
				"ButtonForeground",
				typeof(Brush),
				typeof(C1ComboBox), 
				new PropertyMetadata(
				// Default value
				)
			);

		#endregion

        public C1ComboBox()
		{
			DefaultStyleKey = typeof(C1ComboBox);
			Loaded += (a, b) =>
				{
					ChangeVisualStateDropDownOpen(false);
					ChangeVisualStateCommon(false);
					ChangeVisualStateFocus(false);
				};

			IsEnabledChanged += (s, a) => ChangeVisualStateCommon(true);

			SetCustomDefaultValues();
        }
	}
}
