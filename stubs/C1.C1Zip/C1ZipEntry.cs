// Stand-in for C1.C1Zip.C1ZipEntry: one entry of a zip file.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public class C1ZipEntry
    {
        private readonly ZipArchiveEntry mEntry;

        internal C1ZipEntry(ZipArchiveEntry entry)
        {
            mEntry = entry;
        }

        /// <summary>Name of the entry inside the zip, with its folders.</summary>
        public string FileName
        {
            get { return mEntry.FullName; }
        }

        /// <summary>Writes the entry's content to a file (overwriting it).</summary>
        public void Extract(string destFileName)
        {
            mEntry.ExtractToFile(destFileName, true);
        }
    }
}
