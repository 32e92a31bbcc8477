#if WPF
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
	/// <summary>
	/// Provides functionality to create Header-type menus.
	/// </summary>
	[TemplateVisualState(GroupName = FocusStates, Name = Focused)]
	[TemplateVisualState(GroupName = FocusStates, Name = Unfocused)]
	[StyleTypedProperty(Property = "FirstLevelStyle", StyleTargetType = typeof(C1MenuItem))]
	[StyleTypedProperty(Property = "NonFirstLevelStyle", StyleTargetType = typeof(C1MenuItem))]
	[StyleTypedProperty(Property = "SeparatorStyle", StyleTargetType = typeof(C1Separator))]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class C1Menu : C1HierarchicalPresenter
	{
		#region constants

		#region visual states
		#region FocusStates
		private const string FocusStates = "FocusStates";

		private const string Focused = "Focused";

		private const string Unfocused = "Unfocused";
		#endregion FocusStates
		#endregion visual states

		#endregion

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Menu"/> class.
		/// </summary>
		public C1Menu()
		{
			DefaultStyleKey = typeof(C1Menu);
			Loaded += (a, b) => ChangeVisualStateFocus(false);
			SetCustomDefaultValues();
		}

		#endregion

		#region fields
		private C1MenuItem _highlightedItem;
		// after reset we must focus on the last item that received focus
		private C1MenuItem _lastFocus;
		Panel _itemsPanel;

		private Canvas _leftArea;
		private Canvas _rightArea;
		private Canvas _topArea;
		private Canvas _bottomArea;
		private Canvas _mainArea;
		private Popup _autoClosePopup;

		private double _prevRootWidth;
		private double _prevRootHeight;
		private double _prevMenuWidth;
		private double _prevMenuHeight;
		#endregion

		#region internal props
		internal C1MenuItem HighlightedItem
		{
			get { return _highlightedItem; }
			set
			
			{
				// and we have already another highlighted one
				if (_highlightedItem != null && _highlightedItem != value)
				{
					// undo its highlighting
					_highlightedItem.IsHighlighted = false;
				}
				this._highlightedItem = value; 
			}
		}
		internal bool IsSubmenuOpen
		{
			get
			{
				foreach (C1MenuItem mi in MenuItems) {
					if (mi.IsSubmenuOpen)
                    {
						return true;
                    }
                }
				return false;
			}
		}

		internal IList MenuItems
		{
			get
			{
				var result = new List<object>();
				foreach (var item in Items)
				{
					if (GetContainer(item) is C1MenuItem contaier)
					{
						result.Add(contaier);
					}
				}
				return result;
			}
		}
		#endregion

		#region private methods implementing common properties changing logic
		private void SetCustomDefaultValues()
		{
			C1.Util.Licensing.LicenseHelper.License(typeof(C1Menu), this);

			IsTabStop = true;
			KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Once);

			KeyDown += (s, e) => OnKeyDown(new C1KeyEventArgs(e));
			LostFocus += OnLostFocus;
			GotFocus += OnGotFocus;
			InitializePresenter(this, null);
		}

		private void SetMenuOpenDelayValue(int value)
		{
			SetValue(MenuOpenDelayProperty, Math.Max(0, value));
		}
		#endregion

		#region nonbindable & non dependency property members

		void OnBeforeApplyTemplate()
		{
			_itemsPanel = null;
		}

		#endregion

		#region events

		/// <summary>
		/// Occurs when the header or subheader item is clicked.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemClick;

		/// <summary>
		/// Occurs after ItemClick event if the item has Items collection and it's not empty.
		/// </summary>
		public event EventHandler<CancelSourceEventArgs> ItemOpening;

		/// <summary>
		/// Occurs after ItemOpening event if the menu was not prevented from opening.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemOpened;

		/// <summary>
		/// Occurs when an item drop-down menu is closing.
		/// </summary>
		public event EventHandler<CancelSourceEventArgs> ItemClosing;

		/// <summary>
		/// Occurs when an item drop-down menu has been closed.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemClosed;

		/// <summary>
		/// Occurs when a 'checked' state is set to menu item (CheckType property = 'CheckBox') and CheckBox in its template is checked.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemChecked;

		/// <summary>
		/// Occurs when a 'checked' state is unset to menu item (CheckType property = 'CheckBox') and CheckBox in its template is unchecked.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemUnchecked;

		/// <summary>
		/// Occurs before C1Menu is closed.
		/// </summary>
		public event EventHandler<System.ComponentModel.CancelEventArgs> AutoClosing;

		/// <summary>
		/// Occurs after <see cref="AutoClosing"/> event and when menu has been closed.
		/// </summary>
		public event EventHandler<EventArgs> AutoClosed;
		#endregion events

		#region event raisers
		/// <summary>
		/// Raises the <see cref="ItemClick"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnItemClick(SourcedEventArgs e)
		{
			if (ItemClick != null)
			{
				ItemClick(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="ItemOpening"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CancelSourceEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnItemOpening(CancelSourceEventArgs e)
		{
			if (ItemOpening != null)
			{
				ItemOpening(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="ItemOpened"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SourcedEventArgs"/> instance containing event data.</param>
		protected internal virtual void OnItemOpened(SourcedEventArgs e)
		{
			if (ItemOpened != null)
			{
				ItemOpened(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="ItemClosing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CancelSourceEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnItemClosing(CancelSourceEventArgs e)
		{
			if (ItemClosing != null)
			{
				ItemClosing(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="ItemClosed"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnItemClosed(SourcedEventArgs e)
		{
			if (ItemClosed != null)
			{
				ItemClosed(this, e);
			}
		}
		/// <summary>
		/// Raises the <see cref="ItemChecked"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnItemChecked(SourcedEventArgs e)
		{
			if (ItemChecked != null)
			{
				ItemChecked(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="ItemUnchecked"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
		protected internal virtual void OnItemUnchecked(SourcedEventArgs e)
		{
			if (ItemUnchecked != null)
			{
				ItemUnchecked(this, e);
			}
		}

		internal virtual void OnKeyDown(C1KeyEventArgs e)
		{
			// If this key pressed, close menu.
			if (e.Key == Key.Escape)
			{
				CloseMenu();
				return;
			}

			// if we have highlighted menu item
			if (HighlightedItem != null)
			{
				// if enter pressed, click on the element
				if (e.Key == Key.Return)
				{
					HighlightedItem.OnMouseClick(null, null);
					return;
				}

				C1MenuItem newValue = HighlightedItem.HandleKey(e.Key);

				if (HighlightedItem.Parent == newValue)
				{
					newValue.OnSubmenuClosing(new CancelSourceEventArgs { Source = newValue, Cancel = false });
				}

				EnsureVisible(newValue);
				newValue.IsHighlighted = true;
			}
		}
		private void EnsureVisible(C1MenuItem menuItem)
		{
			OpenHierarchy(menuItem);
		}

		// after the call, all parents of menuItem open
		private void OpenHierarchy(C1MenuItem menuItem)
		{
			if (!menuItem.IsFirstLevel && !menuItem.Parent.IsSubmenuOpen)
			{
				OpenHierarchy(menuItem.Parent);
				menuItem.Parent.OnSubmenuOpening(new CancelSourceEventArgs { Source = menuItem.Parent, Cancel = false});
			}
		}

		/// <summary>
		/// Occurs on getting focus.
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">A <see cref="RoutedEventArgs"/> that contains the event data.</param>
		internal virtual void OnGotFocus(object sender, RoutedEventArgs e)
		{
			// if there is no highlighted element
			if (MenuItems.Count > 0 && HighlightedItem == null)
				// restore highlight to last focused or focus to first element
				if (_lastFocus == null)
					((C1MenuItem)(MenuItems[0])).IsHighlighted = true;
				else
					_lastFocus.IsHighlighted = true;
		}

		/// <summary>
		/// Occurs when lost focus. Closes all submenus.
		/// </summary>
		internal virtual void OnLostFocus(object sender, RoutedEventArgs e)
		{
			FrameworkElement felem = Keyboard.FocusedElement as FrameworkElement;

			// if element is not present in some submenu trees, close all submenus
			if (felem == null || !BelongsToMenu(felem))
			{
				CloseMenu();
				_lastFocus = null;
			}
			// otherwise, save last focus for further use
			else
				_lastFocus = HighlightedItem;
		}
		internal bool BelongsToMenu(FrameworkElement target)
		{
			bool result = false;
			if (target != null)
			{
				if (target == this)
					result = true;
				else
				{
					var parents = GetAllParents(target);
					if (parents.Contains(this))
						result = true;
					else
					{
						// if we have MenuItem instance among parents and its Menu points to this menu - OK
						var menuItemParent = parents.FirstOrDefault(fe => typeof(C1MenuItem).IsAssignableFrom(fe.GetType())) as C1MenuItem;

						if (menuItemParent != null && menuItemParent.Menu == this)
							result = true;
					}
				}
			}
			return result;
		}

		private IList<FrameworkElement> GetAllParents(FrameworkElement elem)
		{
			var result = new List<FrameworkElement>();

			if (elem == null)
				return result;

			FrameworkElement current = elem;
			bool found = false;

			while (!found)
			{
				FrameworkElement parent = VisualTreeHelper.GetParent(current) as FrameworkElement;

				if (parent == null)
					parent = current.Parent as Popup;

				if (parent != null)
				{
					current = parent;
					result.Add(current);
				}

				found = parent == null;
			}

			return result;
		}

		internal virtual void CloseMenu()
		{
			foreach (C1MenuItem menuItem in MenuItems)
			{
				menuItem.OnSubmenuClosing(new CancelSourceEventArgs { Source = menuItem, Cancel = false});
			}

			if (HighlightedItem != null)
			{
				HighlightedItem.IsHighlighted = false;
				HighlightedItem = null;
			}
		}

		private void OnOrientationChanged(Orientation oldValue)
		{
			SetPanel();
		}

		protected virtual void OnAutoCloseChanged(bool oldValue)
		{
		}

		#endregion

		#region internal generaur methods
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is C1MenuItem || item is C1Separator;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			SetPanel();
			var element2 = element as C1MenuItem;
			if (element2 != null)

			{
				base.PrepareContainerForItemOverride(element, item);
				element2.IsFirstLevel = true;

				if (element2.Style == null && FirstLevelStyle != null)
					element2.Style = FirstLevelStyle;
				element2.MenuBehavior = new C1MenuItemFirstLevel(element2);

				element2.SetBinding(C1MenuItem.FontFamilyProperty, this, (m) => m.FontFamily);
				element2.SetBinding(C1MenuItem.FontSizeProperty, this, (m) => m.FontSize);
				element2.SetBinding(C1MenuItem.FontStretchProperty, this, (m) => m.FontStretch);
				element2.SetBinding(C1MenuItem.FontStyleProperty, this, (m) => m.FontStyle);
				element2.SetBinding(C1MenuItem.FontWeightProperty, this, (m) => m.FontWeight);

				element2.SetBinding(C1MenuItem.BackgroundProperty, this, (m) => m.Background);
				element2.SetBinding(C1MenuItem.ForegroundProperty, this, (m) => m.Foreground);
				element2.SetBinding(C1MenuItem.HeaderBackgroundProperty, this, (m) => m.Background);
				element2.SetBinding(C1MenuItem.HeaderForegroundProperty, this, (m) => m.Foreground);
				element2.SetBinding(C1MenuItem.BorderBrushProperty, this, (m) => m.BorderBrush);
				element2.SetBinding(C1MenuItem.OpacityProperty, this, (m) => m.Opacity);

				element2.SetBinding(C1MenuItem.HighlightedBackgroundProperty, this, (m) => m.HighlightedBackground);
				element2.SetBinding(C1MenuItem.OpenedBackgroundProperty, this, (m) => m.OpenedBackground);
				element2.SetBinding(C1MenuItem.IsEnabledProperty, this, (m) => m.IsEnabled);

				// also if we have "check type" properties and groupping used, initialize group check definitions
				element2.UpdateGroupChecks(string.Empty, element2.GroupName);
			}

			var element3 = item as C1Separator;
			if (element3 != null)
			{
				element3.SetBinding(C1Separator.OrientationProperty,
					new Binding("Orientation")
					{
						Source = this,
						Converter =
							CustomConverter.Create((value, type, parameter, culture) =>
																 ((Orientation)value == Orientation.Horizontal)
																 ? Orientation.Vertical
																 : Orientation.Horizontal)
					}
				);
				element3.Style = this.SeparatorStyle;
				element3.SetBinding(C1Separator.BackgroundProperty, this, (m) => m.Background);
			}
		}

		private void SetPanel()
		{
			if (_itemsPanel == null)
			{
				var container = this.ItemContainerGenerator.ContainerFromIndex(0);
				if (container != null)
				{
					_itemsPanel = VisualTreeHelper.GetParent(this.ItemContainerGenerator.ContainerFromIndex(0)) as Panel;
				}
			}
			if (_itemsPanel != null)
			{
				if (_itemsPanel is StackPanel)
				{
					_itemsPanel.SetValue(StackPanel.OrientationProperty, this.Orientation);
				}
			}
		}


		protected override DependencyObject GetContainerForItemOverride()
		{
			return new C1MenuItem();
		}

		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			base.ClearContainerForItemOverride(element, item);

			var menuItem = element as C1MenuItem;
			if (menuItem != null && !DesignerProperties.GetIsInDesignMode(this))
				menuItem.UpdateGroupChecks(menuItem.GroupName, string.Empty);
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			var e2 = (e.Action == NotifyCollectionChangedAction.Reset) ? base.Items : e.NewItems;
			if (e2 != null)
			{
				foreach (var item in e2)
				{
					var itemAsHierPresenter = item as C1HierarchicalPresenter;
					if(itemAsHierPresenter != null)
					{
						itemAsHierPresenter.InitializePresenter(this, this);
					}

					var mi = item as C1MenuItem;
					if (mi != null)
					{
						MoveToGroupName(mi.GroupName, mi.GroupName, mi);
						UpdateGroupChecks(mi);
						foreach (var mi2 in mi.ToList<C1MenuItem>())
						{
							MoveToGroupName(mi2.GroupName, mi2.GroupName, mi2);
							UpdateGroupChecks(mi2);
						}
					}
				}
			}
		}
		#endregion

		#region autoclose logic support

		internal void ShowAutoCloseAreas()
		{
			if (AutoClose)
			{
				if (_autoClosePopup == null)
					CreateAutoCloseAreas();
				UpdateAutoCloseAreas();
				AttachAutoCloseAreas();
				_autoClosePopup.IsOpen = true;
			}
		}

		internal void HideAutoCloseAreas()
		{
			if (_autoClosePopup != null && !IsSubmenuOpen)
			{
				DetachAutoCloseAreas();
				_autoClosePopup.IsOpen = false;
			}
		}

		private void CreateAutoCloseAreas()
		{
			_mainArea = new Canvas();
			_leftArea = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };
			_rightArea = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };
			_topArea = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };
			_bottomArea = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };

			this._mainArea.Children.Add(_leftArea);
			this._mainArea.Children.Add(_rightArea);
			this._mainArea.Children.Add(_topArea);
			this._mainArea.Children.Add(_bottomArea);

			_autoClosePopup = new Popup();
			_autoClosePopup.IsOpen = true;
			_autoClosePopup.Child = _mainArea;
		}

		internal virtual void UpdateAutoCloseAreas()
		{
			if(PlatformIndependent.IsInVisualTree(this))
			{
				var rootVisual = PlatformIndependent.C1GetRootVisual(this) as FrameworkElement;
				var menuLeftTop = this.TransformToVisual(PlatformIndependent.C1GetRootVisual(this)).Transform(new Point(0, 0));
				var menuRightBottom = new Point(menuLeftTop.X + ActualWidth, menuLeftTop.Y + ActualHeight);

				_mainArea.Height = rootVisual.ActualHeight;
				_mainArea.Width = rootVisual.ActualWidth;

				menuLeftTop.X = (menuLeftTop.X < 0) ? 0 : menuLeftTop.X;
				menuLeftTop.X = (menuLeftTop.X > rootVisual.ActualWidth) ? rootVisual.ActualWidth : menuLeftTop.X;

				menuLeftTop.Y = (menuLeftTop.Y < 0) ? 0 : menuLeftTop.Y;
				menuLeftTop.Y = (menuLeftTop.Y > rootVisual.ActualHeight) ? rootVisual.ActualHeight : menuLeftTop.Y;

				menuRightBottom.X = (menuRightBottom.X < 0) ? 0 : menuRightBottom.X;
				menuRightBottom.X = (menuRightBottom.X > rootVisual.ActualWidth) ? rootVisual.ActualWidth : menuRightBottom.X;

				menuRightBottom.Y = (menuRightBottom.Y < 0) ? 0 : menuRightBottom.Y;
				menuRightBottom.Y = (menuRightBottom.Y > rootVisual.ActualHeight) ? rootVisual.ActualHeight : menuRightBottom.Y;

				_leftArea.Height = rootVisual.ActualHeight;
				_leftArea.Width = menuLeftTop.X;

				_rightArea.Height = rootVisual.ActualHeight;
				_rightArea.Width = rootVisual.ActualWidth - menuRightBottom.X;
				_rightArea.SetValue(Canvas.LeftProperty, menuRightBottom.X);

				_topArea.Height = menuLeftTop.Y;
				_topArea.Width = menuRightBottom.X - menuLeftTop.X;
				_topArea.SetValue(Canvas.LeftProperty, menuLeftTop.X);

				_bottomArea.Height = rootVisual.ActualHeight - menuRightBottom.Y;
				_bottomArea.Width = menuRightBottom.X - menuLeftTop.X;
				_bottomArea.SetValue(Canvas.LeftProperty, menuLeftTop.X);
				_bottomArea.SetValue(Canvas.TopProperty, menuRightBottom.Y);
			}
		}

		private void AttachAutoCloseAreas()
		{
			_leftArea.MouseLeftButtonDown += AutoCloseArea_MouseLeftButtonDown;
			_rightArea.MouseLeftButtonDown += AutoCloseArea_MouseLeftButtonDown;
			_topArea.MouseLeftButtonDown += AutoCloseArea_MouseLeftButtonDown;
			_bottomArea.MouseLeftButtonDown += AutoCloseArea_MouseLeftButtonDown;

			this.LayoutUpdated += new EventHandler(C1Menu_LayoutUpdated);
		}

		private void DetachAutoCloseAreas()
		{
			_leftArea.MouseLeftButtonDown -= AutoCloseArea_MouseLeftButtonDown;
			_rightArea.MouseLeftButtonDown -= AutoCloseArea_MouseLeftButtonDown;
			_topArea.MouseLeftButtonDown -= AutoCloseArea_MouseLeftButtonDown;
			_bottomArea.MouseLeftButtonDown -= AutoCloseArea_MouseLeftButtonDown;

			this.LayoutUpdated -= new EventHandler(C1Menu_LayoutUpdated);
		}

		private void AutoCloseArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var cancelArgs = new CancelEventArgs { Cancel = false };
			OnAutoClosing(cancelArgs);

			if (!cancelArgs.Cancel)
			{
				DetachAutoCloseAreas();
				CloseMenu();
				OnAutoClosed(new EventArgs());
			}
		}

		/// <summary>
		/// Raises the <see cref="AutoClosing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
		protected virtual void OnAutoClosing(CancelEventArgs e)
		{
			if (AutoClosing != null)
			{
				AutoClosing(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="AutoClosed"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnAutoClosed(EventArgs e)
		{
			if (AutoClosed != null)
			{
				AutoClosed(this, e);
			}
		}

		void C1Menu_LayoutUpdated(object sender, EventArgs e)
		{
			var rootVisual = PlatformIndependent.C1GetRootVisual(this) as FrameworkElement;
			if (_prevRootHeight != rootVisual.ActualHeight
					|| _prevRootWidth != rootVisual.ActualWidth
					|| _prevMenuWidth != this.ActualWidth
					|| _prevMenuHeight != this.ActualHeight
					)
			{
				_prevRootHeight = rootVisual.ActualHeight;
				_prevRootWidth = rootVisual.ActualWidth;
				_prevMenuWidth = this.ActualWidth;
				_prevMenuHeight = this.ActualHeight;
				UpdateAutoCloseAreas();
			}
		}
		#endregion

		#region groups check support
		// message on groups logic support
		internal void UpdateGroupChecks(C1MenuItem checkedItem)
		{
			if (!String.IsNullOrEmpty(checkedItem.GroupName) && checkedItem.IsChecked)
			{
				List<C1MenuItem> groupedItems = null;
				if(_checkGRoups.TryGetValue(checkedItem.GroupName, out groupedItems ))
				{
					foreach (var mi in groupedItems)
					{
						if (mi.IsChecked && mi != checkedItem)
							mi.IsChecked = false;
					}
				}
			}
		}

		Dictionary<string, List<C1MenuItem>> _checkGRoups = new Dictionary<string, List<C1MenuItem>>();

		internal void MoveToGroupName(string oldGroup, string newGroup, C1MenuItem item)
		{
			List<C1MenuItem> groupedItems;
			// remove item from old group (if present)

			if (!String.IsNullOrEmpty(oldGroup) && _checkGRoups.TryGetValue(oldGroup, out groupedItems ))
			{
				groupedItems.Remove(item);
				if (groupedItems.Count == 0)
				{
					_checkGRoups.Remove(oldGroup);
				}
			}

			// register item in new group
			if (!String.IsNullOrEmpty(newGroup))
			{
				if (!_checkGRoups.ContainsKey(newGroup))
				{
					_checkGRoups.Add(newGroup, new List<C1MenuItem>());
				}
				_checkGRoups[newGroup].Add(item);
			}
		}

		#endregion

		#region visual states

		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			if (!this.IsFocused)
				VisualStateHelper.GoToState(this, C1Menu.Unfocused, useTransitions);

			if (this.IsFocused)
				VisualStateHelper.GoToState(this, C1Menu.Focused, useTransitions);
		}

		#endregion

		#region property definition:

		#region public properties realization

		#region FirstLevelTemplate

		[Obsolete("Use C1Menu.FirstLevelStyle instead.", true)]
		public static readonly DependencyProperty FirstLevelTemplateProperty =
			DependencyProperty.Register("FirstLevelTemplate", typeof(ControlTemplate), typeof(C1Menu),
				null);

		[Obsolete("Use C1Menu.FirstLevelStyle instead.", true)]
		public ControlTemplate FirstLevelTemplate
		{
			get { return (ControlTemplate)GetValue(FirstLevelTemplateProperty); }
			set { SetValue(FirstLevelTemplateProperty, value); }
		}
		#endregion

		#region NonFirstLevelTemplate

		[Obsolete("Use C1Menu.NonFirstLevelStyle instead.", true)]
		public static readonly DependencyProperty NonFirstLevelTemplateProperty =
			DependencyProperty.Register("NonFirstLevelTemplate", typeof(ControlTemplate), typeof(C1Menu),
				null);

		[Obsolete("Use C1Menu.NonFirstLevelStyle instead.", true)]
		public ControlTemplate NonFirstLevelTemplate
		{
			get { return (ControlTemplate)GetValue(NonFirstLevelTemplateProperty); }
			set { SetValue(NonFirstLevelTemplateProperty, value); }
		}
		#endregion

		#region MenuOpenDelay

		/// <summary>
		/// Identifies the <see cref="MenuOpenDelay"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MenuOpenDelayProperty =
			DependencyProperty.Register("MenuOpenDelay", typeof(int), typeof(C1Menu),
				new PropertyMetadata(600));

		/// <summary>
		/// Gets or sets period of time in milliseconds between mouseover on menu item with nested items and binding of these items to the nodes of this menu item.
		/// </summary>
		public int MenuOpenDelay
		{
			get
			{
				return (int)GetValue(MenuOpenDelayProperty);
			}
			set
			{
				SetMenuOpenDelayValue(value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="AutoClose"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AutoCloseProperty =
			DependencyProperty.Register("AutoClose", typeof(bool), typeof(C1Menu),
				new PropertyMetadata(false, OnAutoClosePropertyChanged));

		/// <summary>
		/// Gets or sets whether to close menu when no menu items are highlighted.
		/// </summary>
		public bool AutoClose
		{
			get
			{
				return (bool)GetValue(AutoCloseProperty);
			}
			set
			{
				SetValue(AutoCloseProperty, value);
			}
		}

		private static void OnAutoClosePropertyChanged(DependencyObject d,
																		DependencyPropertyChangedEventArgs e)
		{
			var source = (d as C1Menu);
			bool oldValue = (bool)e.OldValue;
			source.OnAutoCloseChanged( oldValue);
		}
		#endregion

		#region DetectBoundaries

		/// <summary>
		/// Identifies the <see cref="DetectBoundaries"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DetectBoundariesProperty =
			DependencyProperty.Register("DetectBoundaries", typeof(bool), typeof(C1Menu),
				new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets whether @this@ must position drop-down menu to prevent it from showing partly outside visible screen area.
		/// </summary>
		public bool DetectBoundaries
		{
			get
			{
				return (bool)GetValue(DetectBoundariesProperty);
			}
			set
			{
				SetValue(DetectBoundariesProperty, value);
			}
		}

		#endregion

		#region Orientation

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1Menu),
				new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

		/// <summary>
		/// Gets or sets layout of the header items.
		/// <see cref="Orientation"/>
		/// </summary>
		public Orientation Orientation
		{
			get
			{
				return (Orientation)GetValue(OrientationProperty);
			}
			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		private static void OnOrientationPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			var source = (d as C1Menu);

			Orientation oldValue = (Orientation)e.OldValue;
			source.OnOrientationChanged(oldValue);
		}
		#endregion

		#region SubMenuMaxHeight
		public static readonly DependencyProperty SubMenuMaxHeightProperty =
			DependencyProperty.Register(
				"SubMenuMaxHeight",
				typeof(double),
				typeof(C1Menu),
				new PropertyMetadata(double.PositiveInfinity)
				);

		/// <summary>
		/// Gets or sets possible maximum height (in device-independent units, 1/96ths of an inch) for submenu. If this height 
		/// is less than height of menu items in each submenu then scollbars are shown to access all items.
		/// </summary>
		public double SubMenuMaxHeight
		{
			get
			{
				return (double)GetValue(SubMenuMaxHeightProperty);
			}
			set
			{
				SetValue(SubMenuMaxHeightProperty, value);
			}
		}

		#endregion

		#region SeparatorStyle

		/// <summary>
		/// Identifies the <see cref="SeparatorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SeparatorStyleProperty =
			DependencyProperty.Register("SeparatorStyle", typeof(Style), typeof(C1Menu),
				null);

		/// <summary>
		/// Gets or sets style that commonly applied to separators shown in this menu.
		/// </summary>
		public Style SeparatorStyle
		{
			get { return (Style)GetValue(SeparatorStyleProperty); }
			set { SetValue(SeparatorStyleProperty, value); }
		}
		#endregion

		#region FirstLevelStyle

		/// <summary>
		/// Identifies the <see cref="FirstLevelStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FirstLevelStyleProperty =
			DependencyProperty.Register("FirstLevelStyle", typeof(Style), typeof(C1Menu),
				null);

		/// <summary>
		/// Gets or sets style that is commonly applied to first level items inside this menu.
		/// </summary>
		public Style FirstLevelStyle
		{
			get { return (Style)GetValue(FirstLevelStyleProperty); }
			set { SetValue(FirstLevelStyleProperty, value); }
		}
		#endregion

		#region NonFirstLevelStyle

		/// <summary>
		/// Identifies the <see cref="NonFirstLevelStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NonFirstLevelStyleProperty =
			DependencyProperty.Register("NonFirstLevelStyle", typeof(Style), typeof(C1Menu),
				null);

		/// <summary>
		/// Gets or sets style that is commonly applied to non-first level items inside this menu.
		/// </summary>
		public Style NonFirstLevelStyle
		{
			get { return (Style)GetValue(NonFirstLevelStyleProperty); }
			set { SetValue(NonFirstLevelStyleProperty, value); }
		}
		#endregion

		#region background

		#region HighlightedBackground

		/// <summary>
		/// Identifies the <see cref="HighlightedBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HighlightedBackgroundProperty =
			DependencyProperty.Register("HighlightedBackground", typeof(Brush), typeof(C1Menu),
				null);

		/// <summary>
		/// Gets or sets background of highlighted menu items inside this menu.
		/// </summary>
		public Brush HighlightedBackground
		{
			get { return (Brush)GetValue(HighlightedBackgroundProperty); }
			set { SetValue(HighlightedBackgroundProperty, value); }
		}
		#endregion

		#region OpenedBackground

		/// <summary>
		/// Identifies the <see cref="OpenedBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OpenedBackgroundProperty =
			DependencyProperty.Register("OpenedBackground", typeof(Brush), typeof(C1Menu),
				null);

		/// <summary>
		/// Gets or sets background color of opened menu items inside this menu.
		/// </summary>
		public Brush OpenedBackground
		{
			get { return (Brush)GetValue(OpenedBackgroundProperty); }
			set { SetValue(OpenedBackgroundProperty, value); }
		}
		#endregion

		#endregion background
		#region cues visibility
		#region FocusCuesVisibility

		/// <summary>
		/// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty =
			DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1Menu),
				new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Gets or sets whole C1Menu visibility depending on whether an element has focus.
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get
			{
				return (Visibility)GetValue(FocusCuesVisibilityProperty);
			}
			set
			{
				SetValue(FocusCuesVisibilityProperty, value);
			}
		}
		#endregion

		#region DisabledCuesVisibility

		/// <summary>
		/// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
			DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1Menu),
				new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Gets or sets whether disabled elements have cue appearance.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get
			{
				return (Visibility)GetValue(DisabledCuesVisibilityProperty);
			}
			set
			{
				SetValue(DisabledCuesVisibilityProperty, value);
			}
		}
		#endregion
		#endregion cues visibility

		#endregion

		#region private and protected members realization

		private static void OnIsFocusedPropertyChanged(DependencyObject d,
														DependencyPropertyChangedEventArgs e)
		{
			var source = (d as C1Menu);

			source.ChangeVisualStateFocus(true);
		}
		#endregion

		#region property changed handlers

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == UIElement.IsFocusedProperty)
				OnIsFocusedPropertyChanged(this, e);
		}
		#endregion

		#endregion

		#region template

		public override void OnApplyTemplate()
		{
			OnBeforeApplyTemplate();

			string tbTemplateIssues = string.Empty;

			base.OnApplyTemplate();

			if (!string.IsNullOrEmpty(tbTemplateIssues))
			{
				if (!DesignerProperties.GetIsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1Menu.\nDetails: {0}", tbTemplateIssues));
			}
			else
				ChangeVisualStateFocus(false);
		}

		#endregion
	}
}
#endif
