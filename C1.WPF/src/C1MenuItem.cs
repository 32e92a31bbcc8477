using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace C1.WPF
{
    /// <summary>
    /// A menu item that can contain other menu items.
    /// </summary>
    [TemplateVisualState(GroupName = "OpenedStates", Name = "Closed")]
    [TemplatePart(Name = SubItemsPresenterElementName, Type = typeof(ItemsPresenter))]
    [TemplateVisualState(GroupName = "HighlightedStates", Name = "NonHighlighted")]
    [TemplatePart(Name = HeaderPanelElementName, Type = typeof(Grid))]
    [TemplatePart(Name = HeaderElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = ExpandIconElementName, Type = typeof(Path))]
    [TemplatePart(Name = MenuIconElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = CheckIconElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = SubItemsPopupElementName, Type = typeof(Popup))]
    [TemplateVisualState(GroupName = "OpenedStates", Name = "Opened")]
    [TemplateVisualState(GroupName = "HighlightedStates", Name = "Highlighted")]
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Matches standard library for easy porting")]
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Matches standard library for easy porting")]
    public class C1MenuItem : C1HierarchicalPresenter
    {
        /// <summary>
        /// Defines the HeaderPanel template part name.
        /// </summary>
        internal const string HeaderPanelElementName = "HeaderPanel";

        /// <summary>
        /// Defines the Header template part name.
        /// </summary>
        internal const string HeaderElementName = "Header";

        /// <summary>
        /// Defines the ExpandIcon template part name.
        /// </summary>
        internal const string ExpandIconElementName = "ExpandIcon";

        /// <summary>
        /// Defines the MenuIcon template part name.
        /// </summary>
        internal const string MenuIconElementName = "MenuIcon";

        /// <summary>
        /// Defines the CheckIcon template part name.
        /// </summary>
        internal const string CheckIconElementName = "CheckIcon";

        /// <summary>
        /// Defines the SubItemsPopup template part name.
        /// </summary>
        internal const string SubItemsPopupElementName = "SubItemsPopup";
        /// <summary>
        /// Defines the SubItemsPresenter template part name.
        /// </summary>
        internal const string SubItemsPresenterElementName = "SubItemsPresenter";

        #region event definitions
        private EventHandler<SourcedEventArgs> _click;
        private EventHandler<SourcedEventArgs> _submenuOpened;
        private EventHandler<SourcedEventArgs> _submenuClosed;
        private EventHandler<CancelSourceEventArgs> _submenuOpening;
        private EventHandler<CancelSourceEventArgs> _submenuClosing;
        private EventHandler<SourcedEventArgs> _itemChecked;
        private EventHandler<SourcedEventArgs> _itemUnchecked;

        /// <summary>
        /// The event is fired when an item is clicked.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Click
        {
            add { _click = (EventHandler<SourcedEventArgs>)Delegate.Combine(_click, value); }
            remove { _click = (EventHandler<SourcedEventArgs>)Delegate.Remove(_click, value); }
        }

        /// <summary>
        /// The event is fired when a subitem is opened.
        /// </summary>
        public event EventHandler<SourcedEventArgs> SubmenuOpened
        {
            add { _submenuOpened = (EventHandler<SourcedEventArgs>)Delegate.Combine(_submenuOpened, value); }
            remove { _submenuOpened = (EventHandler<SourcedEventArgs>)Delegate.Remove(_submenuOpened, value); }
        }

        /// <summary>
        /// The event is fired when a subitem is closed.
        /// </summary>
        public event EventHandler<SourcedEventArgs> SubmenuClosed
        {
            add { _submenuClosed = (EventHandler<SourcedEventArgs>)Delegate.Combine(_submenuClosed, value); }
            remove { _submenuClosed = (EventHandler<SourcedEventArgs>)Delegate.Remove(_submenuClosed, value); }
        }

        /// <summary>
        /// The event is fired when the submenu is about to be opened.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> SubmenuOpening
        {
            add { _submenuOpening = (EventHandler<CancelSourceEventArgs>)Delegate.Combine(_submenuOpening, value); }
            remove { _submenuOpening = (EventHandler<CancelSourceEventArgs>)Delegate.Remove(_submenuOpening, value); }
        }

        /// <summary>
        /// The event is fired when a submenu is about to be closed.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> SubmenuClosing
        {
            add { _submenuClosing = (EventHandler<CancelSourceEventArgs>)Delegate.Combine(_submenuClosing, value); }
            remove { _submenuClosing = (EventHandler<CancelSourceEventArgs>)Delegate.Remove(_submenuClosing, value); }
        }

        /// <summary>
        /// The event is fired when a menu item is checked.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Checked
        {
            add { _itemChecked = (EventHandler<SourcedEventArgs>)Delegate.Combine(_itemChecked, value); }
            remove { _itemChecked = (EventHandler<SourcedEventArgs>)Delegate.Remove(_itemChecked, value); }
        }

        /// <summary>
        /// The event is fired when a menu item is unchecked.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Unchecked
        {
            add { _itemUnchecked = (EventHandler<SourcedEventArgs>)Delegate.Combine(_itemUnchecked, value); }
            remove { _itemUnchecked = (EventHandler<SourcedEventArgs>)Delegate.Remove(_itemUnchecked, value); }
        }

        /// <summary>
        /// Raises the SubMenuOpened event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnSubmenuOpened(SourcedEventArgs e)
        {
            if (_submenuOpened != null)
                _submenuOpened(this, e);

            Menu.OnItemOpened(e);
        }

        /// <summary>
		/// Raises the SubMenuClosed event.
		/// </summary>
		/// <param name="e">The event data.</param>
        protected virtual void OnSubmenuClosed(SourcedEventArgs e)
        {
            if (_submenuClosed != null)
                _submenuClosed(this, e);

            Menu.OnItemClosed(e);
        }

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnClick(SourcedEventArgs e)
        {
            if (_click != null)
                _click(this, e);

            Menu.OnItemClick(e);

            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }

        /// <summary>
        /// Raises the SubMenuClosing event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnSubmenuClosing(CancelSourceEventArgs e)
        {
            if (IsSubmenuOpen)
            {
                // Check if its subitems would allow me to close
                bool allowed = false;
                foreach (var item in MenuItems)
                {
                    var arg = new CancelSourceEventArgs { Source = item, Cancel = false };

                    item.OnSubmenuClosing(arg);
                    allowed = allowed || arg.Cancel;
                }
                e.Cancel = allowed;

                if (_submenuClosing != null)
                    _submenuClosing(this, e);

                Menu.OnItemClosing(e);

                if (!e.Cancel)
                    IsSubmenuOpen = false;
            }
        }

        /// <summary>
        /// Raises the SubMenuOpening event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected internal virtual void OnSubmenuOpening(CancelSourceEventArgs e)
        {
            if (!IsSubmenuOpen)
            {
                if (_submenuOpening != null)
                    _submenuOpening(this, e);

                Menu.OnItemOpening(e);

                if (!e.Cancel)
                    IsSubmenuOpen = true;
            }
        }

        /// <summary>
        /// Raises the Checked event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnChecked(SourcedEventArgs e)
        {
            if (_itemChecked != null)
                _itemChecked(this, e);

            Menu.OnItemChecked(e);
        }

        /// <summary>
        /// Raises the Unchecked event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnUnchecked(SourcedEventArgs e)
        {
            if (_itemUnchecked != null)
                _itemUnchecked(this, e);
            Menu.OnItemUnchecked(e);
        }

        #endregion

        #region fields

        internal bool _isLoaded;
        internal bool _templateLoadedProperly;
        internal Grid _elementHeaderPanel;
        internal ContentControl _elementHeader;
        internal Path _elementExpandIcon;
        internal ContentControl _elementMenuIcon;
        internal FrameworkElement _elementCheckIcon;
        internal Popup _elementSubItemsPopup;
        internal ItemsPresenter _elementSubItemsPresenter;
        #endregion

        /// <summary>
        /// Gets or sets the behavior of this control.
        /// </summary>
        internal C1MenuItemBehavior MenuBehavior
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the C1MenuItem is on the first level.
        /// </summary>
        internal bool IsFirstLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the parent of this C1MenuItem.
        /// </summary>
        public C1MenuItem Parent
        {
            get
            {
                if (ParentPresenter != null)
                    return ParentPresenter as C1MenuItem;
                throw new InvalidOperationException("C1MenuItem must be initialized in order to perform this action");
            }
        }

        /// <summary>
        /// Gets the root C1Menu of this C1MenuItem.
        /// </summary>
        public C1Menu Menu
        {
            get
            {
                if (RootPresenter != null)
                {
                    if (RootPresenter is C1Menu)
                        return (C1Menu)RootPresenter;
                    throw new InvalidOperationException("C1MenuItem must be child of a C1Menu control");
                }
                throw new InvalidOperationException("C1MenuItem must be initialized in order to perform this action");
            }
        }

        /// <summary>
        /// Get all menuItems of this C1MenuItem
        /// </summary>
        internal IList<C1MenuItem> MenuItems
        {
            get
            {
                IList<C1MenuItem> itemList = new List<C1MenuItem>();
                foreach (var item in this.Items)
                {
                    var menuItem = GetContainer(item) as C1MenuItem;
                    if (menuItem != null)
                    {
                        itemList.Add(menuItem);
                    }
                }
                return itemList;
            }
        }

        /// <summary>
        /// Called after <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"/> is called.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            if (_templateLoadedProperly)
            {
                if (_elementExpandIcon != null)
                    _elementExpandIcon.Visibility = HasItems ? Visibility.Visible : Visibility.Collapsed;
                if (_elementCheckIcon != null)
                    _elementCheckIcon.Visibility = IsCheckable && IsChecked ? Visibility.Visible : Visibility.Collapsed;

                if (IsSubmenuOpen)
                    OnIsSubmenuOpenChanged(false);

                if (IsHighlighted)
                    OnIsHighlightedChanged(false);
            }
        }

        /// <summary>
        /// Occurs when the mouse enters the control.
        /// </summary>
        /// <param name="sender">Parameter is not in use.</param>
        /// <param name="e">Parameter is not in use.</param>
        protected internal virtual void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (MenuBehavior == null)
                return;

            MenuBehavior.OnMouseEnter(sender, e);
            IsHighlighted = IsMouseOver;
        }

        /// <summary>
        /// Occurs when the mouse leaves the control.
        /// </summary>
        /// <param name="sender">Parameter is not in use.</param>
        /// <param name="e">Parameter is not in use.</param>
        protected internal virtual void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (MenuBehavior == null)
                return;

            MenuBehavior.OnMouseLeave(sender, e);
            IsHighlighted = IsMouseOver;
        }

        /// <summary>
        /// Occurs when mouse clicked on control.
        /// </summary>
        /// <param name="sender">Parameter is not in use.</param>
        /// <param name="e">Parameter is not in use.</param>
        protected internal virtual void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (IsCheckable)
                IsChecked = !IsChecked;

            MenuBehavior.OnMouseClick(sender, e);

			Menu.Focus();

            var ea = new SourcedEventArgs() { Source = this };

            OnClick(ea);
        }

        /// <summary>
        /// Occurs when any part of the <see cref="IsHighlighted"/> property has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        private void OnIsHighlightedChanged(bool oldValue)
        {
            if (_isLoaded && !oldValue && IsHighlighted)
            {
                Menu.HighlightedItem = this;
            }
        }

        /// <summary>
        /// Occurs when any part of the <see cref="IsSubmenuOpen"/> property has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        private void OnIsSubmenuOpenChanged(bool oldValue)
        {
            if (_isLoaded)
            {
                IsSubmenuOpenVisual = ForceMouseOver = IsSubmenuOpen && HasItems;

                if (IsSubmenuOpen)
                {
                    Open();
                    var ea = new SourcedEventArgs() { Source = this };

                    OnSubmenuOpened(ea);
                }
                else
                {
                    Close();

                    var ea = new SourcedEventArgs() { Source = this };

                    OnSubmenuClosed(ea);
                }
            }
        }

        /// <summary>
        /// Occurs when any part of the <see cref="IsChecked"/> property has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        private void OnIsCheckedChanged(bool oldValue)
        {
            if (IsCheckable)
            {
                if (_elementCheckIcon != null)
                    _elementCheckIcon.Visibility = IsChecked ? Visibility.Visible : Visibility.Collapsed;
                if (RootPresenter is C1Menu)
                {
                    if (IsChecked)
                        OnChecked(new SourcedEventArgs() { Source = this });
                    else
                        OnUnchecked(new SourcedEventArgs() { Source = this });
                }
            }
            if (RootPresenter is C1Menu)
                ((C1Menu)RootPresenter).UpdateGroupChecks(this);
        }

        /// <summary>
        /// Occurs when any part of the <see cref="GroupName"/> property has changed.
        /// </summary>
        /// <param name="oldGroup">Old group name.</param>
        private void OnGroupNameChanged(String oldGroup)
        {
            if (_isLoaded)
            {
                UpdateGroupChecks(oldGroup, GroupName);
            }
        }

        /// <summary>
        /// Move the item and all children to the appropriate dictionary.
        /// </summary>
        /// <param name="oldGroup">The group name this was originally a part of.</param>
        /// <param name="newGroup">The new group name.</param>
        internal void UpdateGroupChecks(String oldGroup, String newGroup)
        {
            Menu.MoveToGroupName(oldGroup, newGroup, this);
            Menu.UpdateGroupChecks(this);

        }

        /// <summary>
        /// Updates <see cref="IsEnabled"/> state when <see cref="Command"/> property is changed.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="Command"/> property.</param>
        private void OnCommandChanged(ICommand oldValue)
        {
            if (oldValue != null)
                oldValue.CanExecuteChanged -= RefreshCommandCanExecute;
            if (Command != null)
                Command.CanExecuteChanged += RefreshCommandCanExecute;

            RefreshCommandCanExecute(this, EventArgs.Empty);
        }

        /// <summary>
        /// Updates <see cref="IsEnabled"/> state when <see cref="CommandParameter"/> property is changed.
        /// </summary>
        /// <param name="oldValue">Old value of <see cref="CommandParameter"/> property.</param>
        private void OnCommandParameterChanged(object oldValue)
        {
            RefreshCommandCanExecute(this, EventArgs.Empty);
        }

        /// <summary>
        /// Refreshes a value that indicates whether the command can execute.
        /// </summary>
        /// <param name="sender">Parameter is not in use.</param>
        /// <param name="e">Parameter is not in use.</param>
        private void RefreshCommandCanExecute(object sender, EventArgs e)
        {
            IsEnabled = Command == null || Command.CanExecute(CommandParameter);
        }

        internal C1MenuItem HandleKey(Key e)
        {
            return MenuBehavior.HandleKey(e);
        }

        /// <summary>
        /// Set control default values.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            MouseEnter += new MouseEventHandler(OnMouseEnter);
            IsTabStop = false;
        }

        /// <summary>
        /// Initialize the Header Panel.
        /// </summary>
        private void InitializeHeaderPanelPart()
        {
            _elementHeaderPanel.MouseEnter += new MouseEventHandler(OnMouseEnter);
            _elementHeaderPanel.MouseLeave += new MouseEventHandler(OnMouseLeave);

            var mouseHelper = new C1MouseHelper(_elementHeaderPanel);
            mouseHelper.MouseClick += new MouseEventHandler(OnMouseClick);
        }

        /// <summary>
        /// Initialize the SubItemsPopup.
        /// </summary>
        private void InitializeSubItemsPopupPart()
        {
            try
            {
                if (Menu.DetectBoundaries)
                    MenuBehavior.MakeRelative(_elementSubItemsPopup);
                _elementSubItemsPopup.LayoutUpdated += (s, e) =>
                        {
                            if (IsSubmenuOpen && HasItems)
                                MenuBehavior.ShowSubItems();
                        };
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the header bouding rectangle.
        /// </summary>
        internal Rect Bounds
        {
            get
            {
                FrameworkElement menu = Menu;
                Point transformedPoint = _elementHeaderPanel.C1TransformToVisual(menu).Transform(new Point(0, 0));
                Rect boundingRectangle =
                    new Rect(transformedPoint.X, transformedPoint.Y, _elementHeaderPanel.ActualWidth, _elementHeaderPanel.ActualHeight);
                return boundingRectangle;
            }
        }

        /// <summary>
        /// Open the item and all of its parent items.
        /// </summary>
        private void Open()
        {
            CollapseSibling();

            if (HasItems)
            {
                if (Parent != null)
                {
                    var eventArg = new CancelSourceEventArgs()
                    {
                        Source = Parent,
                        Cancel = false
                    };
                    Parent.OnSubmenuOpening(eventArg);
                }
                Menu.Focus();
                Menu.ShowAutoCloseAreas();

                if (_isLoaded == true && _elementSubItemsPopup.IsOpen == false)
                    MenuBehavior.ShowSubItems();
            }
        }

        /// <summary>
        /// Close the item.
        /// </summary>
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Matches standard library for easy porting")]
        private void Close()
        {
            foreach (var item in MenuItems)
                item.IsHighlighted = false;

            if (HasItems && _isLoaded == true)
                _elementSubItemsPopup.IsOpen = false;
            Menu.HideAutoCloseAreas();
        }

        /// <summary>
        /// This method close all C1MenuItem that are opened except from the current instance (this).
        /// </summary>
        internal void CollapseSibling()
        {
            foreach (var item in GetParentContainers<C1MenuItem>())
                if (item != this)
                {
                    var eventArg = new CancelSourceEventArgs() { Source = item, Cancel = false };

                    item.OnSubmenuClosing(eventArg);
                }

        }


        #region C1ItemsControl methods

        /// <summary>
        /// Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>True if the item is (or is eligible to be) its own container; otherwise, false. </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1MenuItem || item is C1Separator;
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var itemElement = element as C1MenuItem;
            if (itemElement != null && !DesignerProperties.GetIsInDesignMode(this))
            {
                base.PrepareContainerForItemOverride(element, item);

                itemElement.IsFirstLevel = false;

                if (itemElement.Style == null && Menu.NonFirstLevelStyle != null)
                    itemElement.Style = Menu.NonFirstLevelStyle;

                if (MenuBehavior is C1ContextMenuItemBehavior)
                    itemElement.MenuBehavior = new C1ContextMenuItemBehavior(itemElement);
                else
                    itemElement.MenuBehavior = new C1MenuItemNonFirstLevel(itemElement);

                #region item itemElement default values

                itemElement.SetBinding<C1MenuItem>(FontFamilyProperty, this, m => m.FontFamily);
                itemElement.SetBinding<C1MenuItem>(FontSizeProperty, this, m => m.FontSize);
                itemElement.SetBinding<C1MenuItem>(FontStretchProperty, this, m => m.FontStretch);
                itemElement.SetBinding<C1MenuItem>(FontStyleProperty, this, m => m.FontStyle);
                itemElement.SetBinding<C1MenuItem>(FontWeightProperty, this, m => m.FontWeight);
                itemElement.SetBinding<C1MenuItem>(BackgroundProperty, this, m => m.Background);
                itemElement.SetBinding<C1MenuItem>(ForegroundProperty, this, m => m.Foreground);
                itemElement.SetBinding<C1MenuItem>(HeaderBackgroundProperty, this, m => m.Background);
                itemElement.SetBinding<C1MenuItem>(HeaderForegroundProperty, this, m => m.Foreground);
                itemElement.SetBinding<C1MenuItem>(BorderBrushProperty, this, m => m.BorderBrush);
                itemElement.SetBinding<C1MenuItem>(OpacityProperty, this, m => m.Opacity);
                itemElement.SetBinding<C1MenuItem>(HighlightedBackgroundProperty, this, m => m.HighlightedBackground);
                itemElement.SetBinding<C1MenuItem>(OpenedBackgroundProperty, this, m => m.OpenedBackground);
                itemElement.SetBinding<C1MenuItem>(IsEnabledProperty, this, m => m.IsEnabled);

                #endregion
                itemElement.UpdateGroupChecks(String.Empty, itemElement.GroupName);
            }

            var elementSeparator = item as C1Separator;
            if (elementSeparator != null)
            {
                elementSeparator.Orientation = Orientation.Horizontal;
                elementSeparator.Style = Menu.SeparatorStyle;
                elementSeparator.SetBinding<C1MenuItem>(BackgroundProperty, this, m => m.Background);
            }
        }

        /// <summary>
        /// Create or identify the element used to display the specified item.
        /// </summary>
        /// <returns>New menu item.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        /// <summary>
        /// Undoes the effects of the <see cref="M:System.Windows.Controls.ItemsControl.PrepareContainerForItemOverride(System.Windows.DependencyObject,System.Object)"/> method.
        /// </summary>
        /// <param name="element">The container element.</param>
        /// <param name="item">The item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var itemElement = element as C1MenuItem;
            if (itemElement != null && !DesignerProperties.GetIsInDesignMode(this))
            {
                itemElement.UpdateGroupChecks(itemElement.GroupName, String.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Called when the value of the <see cref="P:System.Windows.Controls.ItemsControl.Items"/> property changes. 
        /// </summary>
        /// <param name="e">Information about what changed, and new and old items.</param>
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Matches standard library for easy porting")]
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            IList newItems = (e.Action == NotifyCollectionChangedAction.Reset) ? this.Items : e.NewItems;

            if (newItems != null)
            {
                var menu = RootPresenter as C1Menu;
                foreach (object item in newItems)
                {
                    var presenter = item as C1HierarchicalPresenter;
                    if (presenter != null)
                        presenter.InitializePresenter(null, this);
                    var menuItem = item as C1MenuItem;
                    if (menuItem != null && menu != null)
                    {
                        menu.MoveToGroupName(menuItem.GroupName, menuItem.GroupName, menuItem);
                        menu.UpdateGroupChecks(menuItem);
                        foreach (C1MenuItem child in menuItem.ToList<C1MenuItem>())
                        {
                            menu.MoveToGroupName(child.GroupName, child.GroupName, child);
                            menu.UpdateGroupChecks(child);
                        }
                    }
                }
            }
        }

        #region public properties

        /// <summary>
        /// Gets the item's index.
        /// </summary>
        public int Index
        {
            get { return GetParentContainers<C1MenuItem>().IndexOf(this); }
        }

        /// <summary>
        /// Gets the first level parent at which this item is within heirarchy.
        /// </summary>
        /// <returns>First level parent.</returns>
        internal C1MenuItem FirstLevelMenu
        {
            get { return GetFirstLevelMenu(this); }
        }

        private C1MenuItem GetFirstLevelMenu(C1MenuItem currentItem)
        {
            if (currentItem.IsFirstLevel)
                return currentItem;

            return GetFirstLevelMenu(currentItem.Parent);
        }
        #endregion

        #region VisualStates

        /// <summary>
        /// Go to visual state Opened or Closed.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when going to the new state; otherwise, false.
        /// </param>
        protected void ChangeVisualStateOpened(bool useTransitions)
        {
            if (!IsSubmenuOpenVisual)
                VisualStateHelper.GoToState(this, "Closed", useTransitions);
            if (IsSubmenuOpenVisual)
                VisualStateHelper.GoToState(this, "Opened", useTransitions);
        }

        /// <summary>
        /// Go to visual state NonHighlighted or Highlighted.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when going to the new state; otherwise, false.
        /// </param>
        protected void ChangeVisualStateHighlighted(bool useTransitions)
        {
            if (!IsHighlighted)
                VisualStateHelper.GoToState(this, "NonHighlighted", useTransitions);
            if (IsHighlighted)
                VisualStateHelper.GoToState(this, "Highlighted", useTransitions);
        }
        #endregion

        #region dependency properties
        /// <summary>
        /// Identifies the <see cref="TextAlignment"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                "TextAlignment",
                typeof(TextAlignment),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="TextDecorations"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register(
                "TextDecorations",
                typeof(TextDecorationCollection),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="TextWrapping"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="Icon"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                "Icon",
                typeof(Object),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="IsSubmenuOpen"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsSubmenuOpenProperty =
            DependencyProperty.Register(
                "IsSubmenuOpen",
                typeof(bool),
                typeof(C1MenuItem),
                new PropertyMetadata(OnIsSubmenuOpenPropertyChanged));

        /// <summary>
        /// Identifies the IsSubmenuOpenVisual dependency property. 
        /// </summary>
        internal static readonly DependencyProperty IsSubmenuOpenVisualProperty =
            DependencyProperty.Register(
                "IsSubmenuOpenVisual",
                typeof(bool),
                typeof(C1MenuItem),
                new PropertyMetadata(OnIsSubmenuOpenVisualPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsCheckable"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register(
                "IsCheckable",
                typeof(bool),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="IsChecked"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked",
                typeof(bool),
                typeof(C1MenuItem),
                new PropertyMetadata(OnIsCheckedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsHighlighted"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register(
                "IsHighlighted",
                typeof(bool),
                typeof(C1MenuItem),
                new PropertyMetadata(OnIsHighlightedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GroupName"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(
                "GroupName",
                typeof(String),
                typeof(C1MenuItem),
                new PropertyMetadata(OnGroupNamePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SubMenuMaxHeight"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty SubMenuMaxHeightProperty =
            DependencyProperty.Register(
                "SubMenuMaxHeight",
                typeof(double),
                typeof(C1MenuItem),
                new PropertyMetadata(Double.PositiveInfinity));

        /// <summary>
        /// Identifies the <see cref="Command"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(C1MenuItem),
                new PropertyMetadata(OnCommandPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CommandParameter"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                "CommandParameter",
                typeof(object),
                typeof(C1MenuItem),
                new PropertyMetadata(OnCommandParameterPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FocusCuesVisibility"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register(
                "FocusCuesVisibility",
                typeof(Visibility),
                typeof(C1MenuItem),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="DisabledCuesVisibility"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register(
                "DisabledCuesVisibility",
                typeof(Visibility),
                typeof(C1MenuItem),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="HighlightedBackground"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty HighlightedBackgroundProperty =
            DependencyProperty.Register(
                "HighlightedBackground",
                typeof(Brush),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="OpenedBackground"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty OpenedBackgroundProperty =
            DependencyProperty.Register(
                "OpenedBackground",
                typeof(Brush),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="HeaderBackground"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register(
                "HeaderBackground",
                typeof(Brush),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <see cref="HeaderForeground"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register(
                "HeaderForeground",
                typeof(Brush),
                typeof(C1MenuItem),
                null);

        #endregion

        #region IsSubmenuOpen
        private static void OnIsSubmenuOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            var oldValue = (bool)e.OldValue;
            control.OnIsSubmenuOpenChanged(oldValue);
        }
        #endregion

        #region IsSubmenuOpenVisualState
        private static void OnIsSubmenuOpenVisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            control.ChangeVisualStateOpened(true);
        }
        #endregion

        #region IsChecked
        private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            var oldValue = (bool)e.OldValue;
            control.OnIsCheckedChanged(oldValue);
        }
        #endregion

        #region IsHighlighted
        private static void OnIsHighlightedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            var oldValue = (bool)e.OldValue;
            control.OnIsHighlightedChanged(oldValue);
            control.ChangeVisualStateHighlighted(true);
        }
        #endregion

        #region GroupName
        private static void OnGroupNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            var oldValue = (string)e.OldValue;
            control.OnGroupNameChanged(oldValue);
        }
        #endregion

        #region Command
        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            var oldValue = (ICommand)e.OldValue;
            control.OnCommandChanged(oldValue);
        }
        #endregion

        #region CommandParameter
        private static void OnCommandParameterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1MenuItem;
            var oldValue = e.OldValue;
            control.OnCommandParameterChanged(oldValue);
        }
        #endregion

        #region public instance properties

        /// <summary>
        /// Gets or sets the horizontal alignment of the text when the text is wrapped.
        /// </summary>
        /// <returns>
        /// One of the  values. The default is Left.
        /// </returns>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the decorations applied to the text.
        /// </summary>
        /// <returns>
        /// The decorations applied to the text, or null if no
        ///     text decoration is applied. The default is null.
        /// </returns>
        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets how text wrapping is handled. 
        /// </summary>
        /// <returns>
        /// One of the TextWrapping enumeration values. The default is NoWrap.
        /// </returns>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the item's image.
        /// </summary>
        public Object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the parent submenu is open.
        /// </summary>
        public bool IsSubmenuOpen
        {
            get { return (bool)GetValue(IsSubmenuOpenProperty); }
            set { SetValue(IsSubmenuOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the bool value indicating whether the C1MenuItem should have visual state opened.
        /// </summary>
        internal bool IsSubmenuOpenVisual
        {
            get { return (bool)GetValue(IsSubmenuOpenVisualProperty); }
            set { SetValue(IsSubmenuOpenVisualProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the menu item can be checked.
        /// </summary>
        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the menu item is checked.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a mouse has entered this item.
        /// </summary>
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the radio button group name.
        /// </summary>
        public String GroupName
        {
            get { return (String)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SubMenu layout constraints height.
        /// </summary>
        public double SubMenuMaxHeight
        {
            get { return (double)GetValue(SubMenuMaxHeightProperty); }
            set { SetValue(SubMenuMaxHeightProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="T:System.Windows.Input.ICommand"/> that is invoked when a menu item is clicked.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets the command parameter.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the focus cues visibility.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets ar sets the disabled cues visibility
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the highlighted background.
        /// </summary>
        public Brush HighlightedBackground
        {
            get { return (Brush)GetValue(HighlightedBackgroundProperty); }
            set { SetValue(HighlightedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the opened background.
        /// </summary>
        public Brush OpenedBackground
        {
            get { return (Brush)GetValue(OpenedBackgroundProperty); }
            set { SetValue(OpenedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header background.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header foreground.
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the C1MenuItem class.
        /// </summary>
        public C1MenuItem()
        {
            DefaultStyleKey = typeof(C1MenuItem);

            this.Loaded += (a, b) =>
            {
                ChangeVisualStateOpened(false);
                ChangeVisualStateHighlighted(false);
                if (Command != null)
                {
                    Command.CanExecuteChanged -= RefreshCommandCanExecute;
                    Command.CanExecuteChanged += RefreshCommandCanExecute;
                    RefreshCommandCanExecute(this, EventArgs.Empty);
                }
            };

            this.Unloaded += (a, b) =>
            {
                if (Command != null)
                    Command.CanExecuteChanged -= RefreshCommandCanExecute;
            };
            
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Initializes all template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var errors = String.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;

            _elementHeaderPanel = GetTemplateChild<Grid>(HeaderPanelElementName, true, ref errors);
            if (_elementHeaderPanel != null)
                InitializeHeaderPanelPart();
            _elementHeader = GetTemplateChild<ContentControl>(HeaderElementName, true, ref errors);
            _elementExpandIcon = GetTemplateChild<Path>(ExpandIconElementName, false, ref errors);
            _elementMenuIcon = GetTemplateChild<ContentControl>(MenuIconElementName, false, ref errors);
            _elementCheckIcon = GetTemplateChild<FrameworkElement>(CheckIconElementName, false, ref errors);
            _elementSubItemsPopup = GetTemplateChild<Popup>(SubItemsPopupElementName, true, ref errors);
            if (_elementSubItemsPopup != null)
                InitializeSubItemsPopupPart();
            _elementSubItemsPresenter = GetTemplateChild<ItemsPresenter>(SubItemsPresenterElementName, true, ref errors);

            if (!String.IsNullOrEmpty(errors))
            {
                _templateLoadedProperly = false;
                _isLoaded = false;
                if (!DesignerProperties.GetIsInDesignMode(this))
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1MenuItem.\nDetails: {0}", errors));
            }
            else
            {
                _templateLoadedProperly = true;
                ChangeVisualStateOpened(false);
                ChangeVisualStateHighlighted(false);
                OnAfterApplyTemplate();
            }
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var child = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
