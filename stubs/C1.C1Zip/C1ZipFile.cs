// Stand-in for C1.C1Zip.C1ZipFile: a zip file opened or created on disk, handed on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        private ZipArchive mArchive;

        public C1ZipFile()
        {
            Entries = new C1ZipEntryCollection(this);
        }

        public C1ZipEntryCollection Entries { get; private set; }

        internal ZipArchive Archive
        {
            get { return mArchive; }
        }

        /// <summary>Creates a new, empty zip file (an existing one is overwritten) and keeps it open.</summary>
        public void Create(string fileName)
        {
            Close();
            File.Delete(fileName);
            mArchive = ZipFile.Open(fileName, ZipArchiveMode.Update);
        }

        /// <summary>Opens an existing zip file.</summary>
        public void Open(string fileName)
        {
            Close();
            mArchive = ZipFile.Open(fileName, ZipArchiveMode.Update);
        }

        /// <summary>Writes and closes the zip file; nothing happens when none is open.</summary>
        public void Close()
        {
            if (mArchive != null)
            {
                mArchive.Dispose();
                mArchive = null;
            }
        }
    }
}
