/*
 * A menu variant with its own default style. It gives each item container the list/context
 * navigation behaviour, and when the menu closes it also closes the drop-down of a
 * C1DropDownButton that directly holds it.
 */
using System.Windows;

namespace C1.WPF
{
    public class C1MenuList : C1Menu
    {
        public C1MenuList()
        {
            DefaultStyleKey = typeof(C1MenuList);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var menuItem = element as C1MenuItem;
            if (menuItem != null)
            {
                menuItem.MenuBehavior = new C1ContextMenuItemBehavior(menuItem);
            }
        }

        internal override void CloseMenu()
        {
            base.CloseMenu();
            var ddBtn = this.Parent as C1DropDownButton;
            if (ddBtn != null)
            {
                ddBtn.IsDropDownOpen = false;
            }
        }
    }
}
