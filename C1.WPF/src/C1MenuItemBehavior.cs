/*
 * Keyboard, mouse and popup behaviour for menu items, split into an abstract base and three
 * variants: nested items, top-level items, and items in list or context menus. The base keeps the
 * owning C1MenuItem, maps arrow, Home and End keys onto the subclasses' navigation methods, and
 * offers enabled-item searches that wrap around a list. Nested items open their submenu on hover
 * only after a DispatcherTimer delay, while top-level items open at once. List and context items
 * also supply computed popup positions to the placement helper. Navigation methods return the item
 * that focus should move to, and return the current item when there is nowhere to go.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System;

namespace C1.WPF
{
    /// <summary>
    /// Each behaviour instance is bound to one menu item for its lifetime, and every navigation and
    /// mouse method acts on that item.
    /// </summary>
    internal abstract class C1MenuItemBehavior
    {
        public abstract void OnMouseEnter(object sender, MouseEventArgs e);

        public abstract void OnMouseLeave(object sender, MouseEventArgs e);

        public abstract void OnMouseClick(object sender, MouseEventArgs e);

        public abstract C1MenuItem GetNextItem(Orientation orientation);

        public abstract C1MenuItem GetPrevItem(Orientation orientation);

        public abstract C1MenuItem GetFirstItem();

        public abstract C1MenuItem GetLastItem();

        /// <summary>
        /// Set only inside the deferred action in ShowSubItems. Once true, later calls open the
        /// popup directly.
        /// </summary>
        private bool _popupLoaded;

        public C1MenuItem MenuItem
        {
            get;
            set;
        }

        /// <summary>
        /// Throws ArgumentNullException on a null item, so every subclass can use MenuItem without
        /// null checks.
        /// </summary>
        public C1MenuItemBehavior(C1MenuItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            MenuItem = item;
        }

        /// <summary>
        /// Returns the item that the key moves to. Down and Up are vertical moves, Right and Left
        /// are horizontal moves, and any other key returns the current item unchanged.
        /// </summary>
        public virtual C1MenuItem HandleKey(Key key)
        {
            C1MenuItem currentEnabledItem = MenuItem;
            switch (key)
            {
                case Key.Down:
                    currentEnabledItem = GetNextItem(Orientation.Vertical);
                    break;
                case Key.Up:
                    currentEnabledItem = GetPrevItem(Orientation.Vertical);
                    break;
                case Key.Right:
                    currentEnabledItem = GetNextItem(Orientation.Horizontal);
                    break;
                case Key.Left:
                    currentEnabledItem = GetPrevItem(Orientation.Horizontal);
                    break;
                case Key.Home:
                    currentEnabledItem = GetFirstItem();
                    break;
                case Key.End:
                    currentEnabledItem = GetLastItem();
                    break;
            }
            return currentEnabledItem;
        }

        /// <summary>
        /// Walks the list that holds menuItem. Every sibling other than this behaviour's item loses
        /// its open-submenu highlight, and if its submenu is open the same reset runs over its
        /// children, so the whole open branch is cleared. This behaviour's own item keeps the
        /// highlight only while its submenu is open.
        /// </summary>
        public void ResetIsSubmenuOpenVisuals(C1MenuItem menuItem)
        {
            foreach(var parent in menuItem.GetParentContainers<C1MenuItem>())
            {
                if (parent != MenuItem)
                {
                    parent.IsSubmenuOpenVisual = false;
                    if(parent.IsSubmenuOpen)
                    {
                        foreach(var child in parent.MenuItems)
                        {
                           // The recursion compares against this behaviour's MenuItem, so
                           // descendants of other siblings are always cleared.
                           ResetIsSubmenuOpenVisuals(child); 
                        } 
                    }
                }
                else
                {
                    if(MenuItem.IsSubmenuOpen)
                    {
                        menuItem.IsSubmenuOpenVisual = true; 
                    }
                }
            }
        }

        /// <summary>
        /// Searches forward from start to the end, then wraps from index 0 up to start - 1, and
        /// returns null for an empty list or when no item is enabled. Example: items A (disabled),
        /// B, C (disabled) with start 2: C is skipped, the wrap skips A, and B is returned.
        /// </summary>
        public C1MenuItem GetNextEnabledItem(IList<C1MenuItem> items, int start)
        {
            // A negative start is clamped to 0 for the forward pass, and the wrap pass then does
            // nothing.
            for (var i = Math.Max(start, 0); i < items.Count; i++)
            {
                if (items[i].IsEnabled)
                {
                    return items[i];
                }
            }
            for (var i = 0; i < start; i++)
            {
                if (items[i].IsEnabled)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of GetNextEnabledItem: searches backward from start (capped at the last index) to
        /// 0, then wraps from the last index down to start + 1. Example: items A, B (disabled), C
        /// with start 1: B is skipped, A is returned.
        /// </summary>
        public C1MenuItem GetPrevEnabledItem(IList<C1MenuItem> items, int start)
        {
            for (var i = Math.Min(start, items.Count - 1); i >= 0; i--)
            {
                if (items[i].IsEnabled)
                {
                    return items[i];
                }
            }
            for (var i = items.Count - 1; i > start; i--)
            {
                if (items[i].IsEnabled)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Hands the popup to the MakeRelative extension together with this item and the
        /// anchor-list callback. Subclasses can override this to pass more callbacks.
        /// </summary>
        public virtual void MakeRelative(Popup popup)
        {
            popup.MakeRelative(MenuItem, GetPreferedLocations);
        }

        /// <summary>
        /// Each entry pairs an anchor on the item (fixed) with an anchor on the popup (moveable).
        /// The popup's top-left goes to the item's top-right so the submenu opens to the right,
        /// then the mirror image opens to the left, then two bottom-aligned pairs follow. The first
        /// pair appears again at the end.
        /// </summary>
        public virtual List<AnchorMatching> GetPreferedLocations()
        {
            return new List<AnchorMatching>()
            {
                new AnchorMatching()
                {
                     FixedElementAnchor = Anchor.TopRight,
                     MoveableElementAnchor = Anchor.TopLeft
                },
                new AnchorMatching()
                {
                     FixedElementAnchor = Anchor.TopLeft,
                     MoveableElementAnchor = Anchor.TopRight
                },
                new AnchorMatching()
                {
                     FixedElementAnchor = Anchor.BottomRight,
                     MoveableElementAnchor = Anchor.BottomLeft
                },
                new AnchorMatching()
                {
                     FixedElementAnchor = Anchor.BottomLeft,
                     MoveableElementAnchor = Anchor.BottomRight
                },
                new AnchorMatching()
                {
                     FixedElementAnchor = Anchor.TopRight,
                     MoveableElementAnchor = Anchor.TopLeft
                },
            };
        }

        /// <summary>
        /// The first opening is queued through C1BeginInvoke rather than done at once. Calls made
        /// before the queued action runs each queue another opening, because the flag is set only
        /// inside that action.
        /// </summary>
        public virtual void ShowSubItems()
        {
            if (_popupLoaded)
            {
                MenuItem._elementSubItemsPopup.IsOpen = true;
            }
            else
            {
                MenuItem._elementSubItemsPopup.C1BeginInvoke(() =>
                {
                    _popupLoaded = true;
                    MenuItem._elementSubItemsPopup.IsOpen = true;
                });
            }
        }
    }

    /// <summary>
    /// Behaviour for items below the top level. Hover opens the submenu after the menu's
    /// MenuOpenDelay, and navigation can cross into neighbouring top-level menus.
    /// </summary>
    internal class C1MenuItemNonFirstLevel : C1MenuItemBehavior
    {
        /// <summary>
        /// A single timer is shared by enter and leave. Each of them restarts it, so only the last
        /// mouse action before a tick decides what happens.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer DelayTimer
        {
            get;
            set;
        }

        /// <summary>
        /// Records whether the timer was last started by entering (true) or leaving (false). The
        /// tick handler acts only when it is true.
        /// </summary>
        private bool IsMouseEnterAction
        {
            get;
            set;
        }

        public C1MenuItemNonFirstLevel(C1MenuItem item)
            : base(item)
        {
            // MenuItem.Menu must already be set when the behaviour is built, because the delay is
            // read from it here. The value is taken as milliseconds.
            DelayTimer = new System.Windows.Threading.DispatcherTimer();
            DelayTimer.Interval = new TimeSpan(0, 0, 0, 0, MenuItem.Menu.MenuOpenDelay);
            DelayTimer.Tick += new EventHandler(MouseActionComplete);
        }

        /// <summary>
        /// Timer tick: stops the timer so it fires once per start. After a pending enter it
        /// collapses sibling submenus, then opens this item's submenu if it has children. After a
        /// leave it does nothing, which cancels an open that was still waiting.
        /// </summary>
        private void MouseActionComplete(object sender, EventArgs e)
        {
            DelayTimer.Stop();
            if (IsMouseEnterAction)
            {
                MenuItem.CollapseSibling();
                if (MenuItem.HasItems)
                {
                    MenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
                }
            }
        }
        
        public override void OnMouseEnter(object sender, MouseEventArgs e)
        {
            ResetIsSubmenuOpenVisuals(MenuItem);
            // Stopping before starting restarts the full delay, so moving quickly across several
            // items opens only the last one.
            DelayTimer.Stop();
            IsMouseEnterAction = true;
            DelayTimer.Start();
        }

        public override void OnMouseLeave(object sender, MouseEventArgs e)
        {
            DelayTimer.Stop();
            IsMouseEnterAction = false;
            DelayTimer.Start();
        }

        /// <summary>
        /// A click skips the delay. An item with children opens its submenu, and a leaf item closes
        /// the whole menu.
        /// </summary>
        public override void OnMouseClick(object sender, MouseEventArgs e)
        {
            DelayTimer.Stop();
            if (MenuItem.HasItems)
            {
                MenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = MenuItem, Cancel = false} );
            }
            else
            {
                MenuItem.Menu.CloseMenu();
            }
        }

        /// <summary>
        /// Horizontal (Right): an item with children moves to its first enabled child. If it has
        /// children but none is enabled and the submenu is closed, the submenu opens and focus
        /// stays. Every other case asks the top-level item's behaviour for the next top-level
        /// target. Vertical (Down): an open submenu moves to its first enabled child; otherwise
        /// focus goes to the next enabled sibling, wrapping around.
        /// </summary>
        public override C1MenuItem GetNextItem(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    if (MenuItem.HasItems)
                    {
                        C1MenuItem childenMenuItem = GetNextEnabledItem(MenuItem.MenuItems, 0);
                        if (childenMenuItem != null)
                        {
                            return childenMenuItem;
                        }
                        else
                        {
                            if (!MenuItem.IsSubmenuOpen)
                            {
                                MenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = MenuItem, Cancel = false} );
                                return MenuItem;
                            }
                        }
                    } 
                    {
                        // Also reached when the item has no children, or when its children are all
                        // disabled and the submenu is already open.
                        C1MenuItem siblingMenuItem = MenuItem.FirstLevelMenu.MenuBehavior.GetNextItem(Orientation.Horizontal);
                        
                        // If the top-level step lands back in the same top-level menu (for
                        // example, only one top-level item is enabled), focus stays on this item.
                        if(siblingMenuItem.FirstLevelMenu != MenuItem.FirstLevelMenu)
                        {
                           return siblingMenuItem;
                        }
                        return MenuItem;
                    }
                    
                case Orientation.Vertical:
                default:
                    if (MenuItem.IsSubmenuOpen && MenuItem.HasItems)
                    {
                        C1MenuItem childenMenuItem = GetNextEnabledItem(MenuItem.MenuItems, 0);
                        if (childenMenuItem != null)
                        {
                            return childenMenuItem;
                        }
                        else
                        {
                            return MenuItem;
                        }
                    }
                    else
                    {
                        IList<C1MenuItem> siblingItems = MenuItem.GetParentContainers<C1MenuItem>();
                        // The start wraps with modulo. Example: 3 siblings and Index 2 give start
                        // (2 + 1) % 3 = 0, so the search begins at the first sibling.
                        C1MenuItem siblingMenuItem = this.GetNextEnabledItem(siblingItems, (MenuItem.Index + 1) % siblingItems.Count);
                        if (siblingMenuItem != null)
                        {
                            return siblingMenuItem;
                        }
                        else
                        {
                            return MenuItem;
                        }
                    }
                 
            }
        }

        /// <summary>
        /// Horizontal (Left): an open submenu is closed and focus stays. Directly under a top-level
        /// item, focus moves to the previous top-level target. Deeper down, focus returns to the
        /// parent item. Vertical (Up): an open submenu moves to its last enabled child; otherwise
        /// focus goes to the previous enabled sibling, wrapping from index 0 to the last one.
        /// </summary>
        public override C1MenuItem GetPrevItem(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    if (MenuItem.IsSubmenuOpen)
                    {
                        MenuItem.OnSubmenuClosing(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
                        return MenuItem;
                    }
                    else if (MenuItem.Parent.IsFirstLevel)
                    {
                        C1MenuItem siblingMenuItem = MenuItem.FirstLevelMenu.MenuBehavior.GetPrevItem(Orientation.Horizontal);
                        if (siblingMenuItem.FirstLevelMenu != MenuItem.FirstLevelMenu)
                        {
                            return siblingMenuItem;
                        }
                        return MenuItem;
                    }
                    else
                    {
                        return MenuItem.Parent;
                    }
                case Orientation.Vertical:
                default:
                    if (MenuItem.IsSubmenuOpen && MenuItem.HasItems)
                    {
                        C1MenuItem childenMenuItem = GetPrevEnabledItem(MenuItem.MenuItems, MenuItem.MenuItems.Count - 1);
                        if (childenMenuItem != null)
                        {
                            return childenMenuItem;
                        }
                        else
                        {
                            return MenuItem;
                        }
                    }
                    else
                    {
                        IList<C1MenuItem> siblingItems = MenuItem.GetParentContainers<C1MenuItem>();
                        // Index 0 wraps to Count - 1. Example: 4 siblings and Index 0 give start
                        // 3, so the search begins at the last sibling.
                        C1MenuItem siblingMenuItem = this.GetPrevEnabledItem(siblingItems, MenuItem.Index == 0 ? siblingItems.Count - 1 : MenuItem.Index - 1);
                        if (siblingMenuItem != null)
                        {
                            return siblingMenuItem;
                        }
                        else
                        {
                            return MenuItem;
                        }
                    }
            }
        }

        /// <summary>
        /// Home and End search the list that holds this item, not its children. Both return null
        /// when no sibling is enabled.
        /// </summary>
        public override C1MenuItem GetLastItem()
        {
            return this.GetPrevEnabledItem(MenuItem.GetParentContainers<C1MenuItem>(), MenuItem.GetParentContainers<C1MenuItem>().Count - 1);
        }

        public override C1MenuItem GetFirstItem()
        {
            return this.GetNextEnabledItem(MenuItem.GetParentContainers<C1MenuItem>(), 0);
        }

        /// <summary>
        /// Without boundary detection, the popup is forced to open to the right of the item before
        /// the base opening runs.
        /// </summary>
        public override void ShowSubItems()
        {
            if (!MenuItem.Menu.DetectBoundaries && MenuItem._elementSubItemsPopup.Placement != PlacementMode.Right)
            {
                MenuItem._elementSubItemsPopup.Placement = PlacementMode.Right;
            }
            base.ShowSubItems();
        }
    }

    /// <summary>
    /// Behaviour for items in the menu's own bar. Clicking toggles the submenu, hovering opens it
    /// only while another submenu is open, and Left and Right move between top-level items.
    /// </summary>
    internal class C1MenuItemFirstLevel : C1MenuItemBehavior
    {
        public C1MenuItemFirstLevel(C1MenuItem item)
            : base(item)
        {
        }

        /// <summary>
        /// Hovering switches the open submenu to this item only when the menu already shows one.
        /// Otherwise hover does nothing, so the menu is not opened by hover alone.
        /// </summary>
        public override void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (MenuItem.Menu.IsSubmenuOpen)
            {
                ResetIsSubmenuOpenVisuals(MenuItem);
                MenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
            }
        }

        public override void OnMouseLeave(object sender, MouseEventArgs e)
        {
            
        }

        public override void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (MenuItem.IsSubmenuOpen)
            {
                MenuItem.OnSubmenuClosing(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
            }
            else
            {
                MenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
            }
        }

        /// <summary>
        /// Horizontal: finds the next enabled top-level sibling, wrapping around. If that sibling
        /// has an enabled child, the child is returned. Otherwise the sibling's submenu is opened
        /// and the sibling itself is returned. If no sibling is enabled, focus stays. Vertical:
        /// moves to the first enabled child, or stays when there is none.
        /// </summary>
        public override C1MenuItem GetNextItem(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    IList<C1MenuItem> siblingItems = MenuItem.GetParentContainers<C1MenuItem>();
                    {
                        // The wrap can land on this same item when it is the only enabled one at
                        // this level.
                        C1MenuItem siblingMenuItem = GetNextEnabledItem(siblingItems, (MenuItem.Index + 1) % siblingItems.Count);
                        if (siblingMenuItem != null)
                        {
                            C1MenuItem childMenuItem = GetNextEnabledItem(siblingMenuItem.MenuItems, 0);
                            if (childMenuItem == null)
                            {
                                siblingMenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = siblingMenuItem, Cancel = false });
                                return siblingMenuItem;
                            }
                            return childMenuItem;
                        }
                        return MenuItem;
                    }
                    
                case Orientation.Vertical:
                default:
                    C1MenuItem menuItem = this.GetNextEnabledItem(MenuItem.MenuItems, 0);
                    if (menuItem != null)
                    {
                        return menuItem;
                    }
                    return MenuItem;
            }
        }

        /// <summary>
        /// Same as GetNextItem but searches backward among the siblings. It still enters the found
        /// sibling at its first enabled child, not its last.
        /// </summary>
        public override C1MenuItem GetPrevItem(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    IList<C1MenuItem> siblingItems = MenuItem.GetParentContainers<C1MenuItem>();
                    {
                        C1MenuItem siblingMenuItem = GetPrevEnabledItem(siblingItems, MenuItem.Index == 0 ? siblingItems.Count - 1 : MenuItem.Index - 1);
                        if (siblingMenuItem != null)
                        {

                            C1MenuItem childMenuItem = GetNextEnabledItem(siblingMenuItem.MenuItems, 0);
                            if (childMenuItem == null)
                            {
                                siblingMenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = siblingMenuItem, Cancel = false });                               
                                return siblingMenuItem;
                            }
                            return childMenuItem;
                        }
                        return MenuItem;
                    }
                case Orientation.Vertical:
                default:
                      C1MenuItem menuItem = this.GetPrevEnabledItem(MenuItem.MenuItems, MenuItem.MenuItems.Count - 1);
                      if (menuItem != null)
                      {
                          return menuItem;
                      }
                      return MenuItem;
            }
        }

        /// <summary>
        /// Home and End pick among this item's children, because a top-level item's Up and Down
        /// move within its submenu.
        /// </summary>
        public override C1MenuItem GetLastItem()
        {
            return GetPrevEnabledItem(MenuItem.MenuItems, MenuItem.MenuItems.Count - 1);
        }

        public override C1MenuItem GetFirstItem()
        {
            return GetNextEnabledItem(MenuItem.MenuItems, 0);
        }

        /// <summary>
        /// In a horizontal menu the submenu prefers to hang below the item, left-aligned and then
        /// right-aligned, and only then above it. A vertical menu uses the base side-by-side list.
        /// </summary>
        public override List<AnchorMatching> GetPreferedLocations()
        {
            if (MenuItem.Menu.Orientation == Orientation.Horizontal)
            {
                return new List<AnchorMatching>()
                {
                    new AnchorMatching()
                    {
                         FixedElementAnchor = Anchor.BottomLeft,
                         MoveableElementAnchor = Anchor.TopLeft
                    },
                    new AnchorMatching()
                    {
                         FixedElementAnchor = Anchor.BottomRight,
                         MoveableElementAnchor = Anchor.TopRight
                    },
                    new AnchorMatching()
                    {
                         FixedElementAnchor = Anchor.TopLeft,
                         MoveableElementAnchor = Anchor.BottomLeft
                    },
                    new AnchorMatching()
                    {
                         FixedElementAnchor = Anchor.TopRight,
                         MoveableElementAnchor = Anchor.BottomRight
                    },
                     new AnchorMatching()
                    {
                         FixedElementAnchor = Anchor.BottomLeft,
                         MoveableElementAnchor = Anchor.TopLeft
                    }
                };
            }
            return base.GetPreferedLocations();
        }

        /// <summary>
        /// Opens the popup at once, without the base deferral. In a vertical menu without boundary
        /// detection, the popup is shifted right by the item's width and up by its height.
        /// </summary>
        public override void ShowSubItems()
        {
            Popup popup = MenuItem._elementSubItemsPopup;
            if (!MenuItem.Menu.DetectBoundaries && MenuItem.Menu.Orientation == Orientation.Vertical)
            {
                popup.RenderTransform = new System.Windows.Media.TranslateTransform()
                {
                    X = MenuItem.ActualWidth,
                    Y = -MenuItem.ActualHeight
                };
            }
            popup.IsOpen = true;
        }
    }

    /// <summary>
    /// Behaviour for items in list or context menus. Right only enters child menus and never
    /// crosses to a top-level neighbour, and popup positions are computed from item sizes.
    /// </summary>
    internal class C1ContextMenuItemBehavior : C1MenuItemNonFirstLevel
    {
        public C1ContextMenuItemBehavior(C1MenuItem item)
            : base(item)
        {
        }

        /// <summary>
        /// Horizontal: moves to the first enabled child. If there is none and the submenu is
        /// closed, it opens the submenu. Vertical: moves into an open submenu or to the next
        /// enabled sibling, wrapping around. Any null result falls back to the current item.
        /// </summary>
        public override C1MenuItem GetNextItem(Orientation orientation)
        {
            C1MenuItem nextItem = null;
            switch (orientation)
            {
                case Orientation.Horizontal:
                    {
                        if (MenuItem.HasItems)
                        {
                            nextItem = GetNextEnabledItem(MenuItem.MenuItems, 0);
                            if (nextItem == null && !MenuItem.IsSubmenuOpen)
                            {
                                MenuItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
                            }
                        }
                    }
                    break;
                case Orientation.Vertical:
                default:
                    if (MenuItem.IsSubmenuOpen && MenuItem.HasItems)
                    {
                        nextItem = GetNextEnabledItem(MenuItem.MenuItems, 0);
                    }
                    else
                    {
                        IList<C1MenuItem> itemList = MenuItem.GetParentContainers<C1MenuItem>();
                        nextItem = GetNextEnabledItem(itemList, (MenuItem.Index + 1) % itemList.Count);
                    }
                    break;
            }
            return nextItem ?? MenuItem;
        }

        /// <summary>
        /// Horizontal: an open submenu is closed. Otherwise focus moves to the parent, unless this
        /// item is at the first level, where it stays. Vertical works like the nested-item
        /// behaviour, falling back to the current item when nothing is enabled.
        /// </summary>
        public override C1MenuItem GetPrevItem(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    C1MenuItem prevItem = MenuItem;
                    if (MenuItem.IsSubmenuOpen)
                    {
                        MenuItem.OnSubmenuClosing(new CancelSourceEventArgs { Source = MenuItem, Cancel = false });
                    }
                    else if (!MenuItem.IsFirstLevel)
                    {
                         prevItem = MenuItem.Parent;
                    }
                    return prevItem;
                case Orientation.Vertical:
                default:
                    if (MenuItem.IsSubmenuOpen && MenuItem.HasItems)
                    {
                        C1MenuItem lastEnabled = GetPrevEnabledItem(MenuItem.MenuItems, MenuItem.MenuItems.Count - 1);
                        return lastEnabled ?? MenuItem;
                    }
                    else
                    {
                        IList<C1MenuItem> itemList = MenuItem.GetParentContainers<C1MenuItem>();
                        C1MenuItem lastEnabled = GetPrevEnabledItem(itemList, MenuItem.Index == 0 ? itemList.Count - 1 : MenuItem.Index - 1);
                        return lastEnabled ?? MenuItem;
                    }
            }
        }

        public override C1MenuItem GetLastItem()
        {
            return GetPrevEnabledItem(MenuItem.GetParentContainers<C1MenuItem>(), MenuItem.GetParentContainers<C1MenuItem>().Count - 1);
        }

        public override C1MenuItem GetFirstItem()
        {
            return GetNextEnabledItem(MenuItem.GetParentContainers<C1MenuItem>(), 0);
        }

        /// <summary>
        /// Supplies the absolute item and popup positions computed below, in addition to the anchor
        /// list.
        /// </summary>
        public override void MakeRelative(Popup popup)
        {
            popup.MakeRelative(MenuItem, GetPreferedLocations, GetPopupPosition, GetPosition);
        }

        /// <summary>
        /// Places the popup to the right of the item: the item's position plus its width and the
        /// popup's left and right margins. Example: position (10, 40), width 120, margins 4 and 4
        /// give (138, 40). Any exception gives (0, 0).
        /// </summary>
        private System.Windows.Point GetPopupPosition()
        {
            Point position;
            double offset;
            try
            {
                position = GetPosition();
                offset = MenuItem.ActualWidth + MenuItem._elementSubItemsPopup.Margin.Left + MenuItem._elementSubItemsPopup.Margin.Right;
                return new Point(position.X + offset, position.Y);
            }
            catch { }
            return new Point();
        }

        /// <summary>
        /// For an item directly in a C1Menu, returns its origin in root-visual coordinates. For an
        /// item inside another item, it recurses into the parent's position. It then adds the
        /// parent's width and popup margins to X, and the heights of the items above this one to Y.
        /// Any other parent gives (0, 0).
        /// </summary>
        private System.Windows.Point GetPosition()
        {
            try
            {
                if (MenuItem.ParentPresenter != null)
                {
                    if (MenuItem.ParentPresenter is C1Menu)
                    {
                        return MenuItem.C1TransformToVisual(MenuItem.C1GetRootVisual()).Transform(new Point());
                    }
                    else if (MenuItem.ParentPresenter is C1MenuItem)
                    {
                        var parentMenuItem = (C1MenuItem)MenuItem.ParentPresenter;
                        // The parent's behaviour is cast to this type. A parent with a different
                        // behaviour throws, and the catch below turns that into (0, 0).
                        var parentLocation = ((C1ContextMenuItemBehavior)parentMenuItem.MenuBehavior).GetPosition();
                        var offsetX = parentMenuItem.ActualWidth + parentMenuItem._elementSubItemsPopup.Margin.Left + parentMenuItem._elementSubItemsPopup.Margin.Right;
                        var offsetY = 0.0;
                        // Example: parent at (0, 0), width 100, margins 2 and 2, and two earlier
                        // items 24 high each give (104, 48).
                        foreach (var menuItem in parentMenuItem.MenuItems)
                        {
                            if (menuItem == MenuItem)
                            {
                                break;
                            }
                            offsetY += menuItem.ActualHeight;
                        }
                        return new Point(parentLocation.X + offsetX, parentLocation.Y + offsetY);
                    }
                }
            }
            catch { }
            return new Point();
        }
    }
}
