/*
 * Holds the naming, type and unit details of one archive column; its text form is the column name,
 * so lists bound to it show that name.
 */
namespace PrireRia.ArchiveInfo
{
    public class ArchiveColumnInfo
    {
        public string DomPath { get; set; }
        public string DomName { get; set; }
        public string DotType { get; set; }
        public string AgtId { get; set; }
        public string ColumnName { get; set; }

        public string DomPathImport { get; set; }
        public string UnitName { get; set; }

        public override string ToString()
        {
            return ColumnName;
        }
    }
}
