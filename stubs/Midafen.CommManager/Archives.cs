// Stand-in for Midafen.CommManager: archives kept by the meter (columns and entries) and download progress.
using System.Collections.Generic;
using System.Linq;
using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;
using Midafen.CommManager.Protocols.Mms.MMSBase.Types;
using Midafen.CommManager.Protocols.Mms.MMSBase.Variables;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.Archives
{
    public class MmsArchive
    {
        public MmsArchive()
        {
            Columns = new List<MmsArchiveColumn>();
            Entries = new List<MmsArchiveEntry>();
        }

        public string Name { get; set; }
        public string DeviceName { get; set; }
        public List<MmsArchiveColumn> Columns { get; set; }
        public List<MmsArchiveEntry> Entries { get; set; }
    }

    /// <summary>One row of an archive; its values by column name.</summary>
    public class MmsArchiveEntry
    {
        public MmsArchiveEntry()
        {
            Values = new List<MmsVariable>();
        }

        public List<MmsVariable> Values { get; set; }

        public MmsVariable this[string columnName]
        {
            get { return Values.FirstOrDefault(v => v.Name == columnName); }
        }
    }

    /// <summary>Progress of an archive download.</summary>
    public class MmsArchiveUpdate : MmsInformationReport
    {
        public uint TotalToDownload { get; set; }
        public uint TotalDownloaded { get; set; }
    }
}

namespace Midafen.CommManager.Protocols.Mms.MMSBase.Types
{
    public class MmsArchiveColumn
    {
        /// <summary>Name of the column in the archive table.</summary>
        public string ColumnName { get; set; }
        public string Name { get; set; }
        public string LabelRef { get; set; }
        /// <summary>Data type letter of the column's definition ("C" values are in millionths).</summary>
        public string DefDataType { get; set; }
    }
}

namespace Midafen.CommManager.Protocols.Mms.MMSBase.Variables
{
    public class MmsVariable
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
