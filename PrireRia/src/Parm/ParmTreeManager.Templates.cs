/*
 * Array members from the templates of the .def file, and taking a tree item's members out of the
 * item lists, as the configuration screens call them (add a parameter or an array entry, paste,
 * import an archive, complete the software-info table). A new member is built by the loaders of
 * the .def templates (LoadTemplateArrayParent for a tree item, LoadTemplateParmItem for the
 * template parameters of an item), numbered as asked or with the next free number.
 */
namespace PrireRia.Parm
{
    public partial class ParmTreeManager
    {
        #region Templates

        /// <summary>
        /// Adds one member to the array parent from the template its .def node holds. With parameter set, or
        /// when the template is a parameter (Usage Param), the member is a new template parameter of parent.
        /// Otherwise it is a new child tree item numbered templatenumber (-1: the next free number; named and
        /// numbered as templateitem when one is given); with loadparameters its own template parameters are
        /// added too, and with loadlivevalues its live values from the .def file.
        /// </summary>
        public void LoadTemplateParmItem(ParmTreeItem parent, ParmTreeItem templateitem, bool parameter,
                                         bool loadparameters = true, bool loadlivevalues = false, int templatenumber = -1)
        {
            if (parameter)
            {
                LoadTemplateParmItem(parent, templatenumber);
                return;
            }
            ParmTreeItem child = LoadTemplateArrayParent(parent, templateitem, templatenumber);
            if (!parent.Children.Contains(child))
            {
                // The template is a parameter: LoadTemplateArrayParent left it out of the tree.
                LoadTemplateParmItem(parent, templatenumber);
                return;
            }
            if (loadparameters)
                LoadTemplateParmItem(child, templatenumber);
            if (loadlivevalues)
                LoadLiveValuesFromDefFile(child);
        }

        /// <summary>
        /// Takes the parameters and child tree items of o out of Listofparmitems and Listofparmtreeitems;
        /// with recursive also those of every level below. o itself stays listed, so new members can be added to it.
        /// </summary>
        public void RemoveAllParmItemChildren(ParmTreeItem o, bool recursive)
        {
            foreach (ParmItem pi in o.ParmItems)
            {
                RemoveFromParmItems(pi);
            }
            foreach (ParmTreeItem pti in o.Children)
            {
                RemoveFromParmTreeItems(pti);
                if (recursive)
                    RemoveAllParmItemChildren(pti, true);
            }
        }

        #endregion
    }
}
