// Stand-in for C1.WPF.FlexGrid.SortOrder (ComponentOne WPF FlexGrid): a column's sort direction.
namespace C1.WPF.FlexGrid
{
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}
