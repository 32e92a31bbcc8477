// Stand-in for C1.C1Zip.C1ZipEntryCollection: the entries of a zip file; adds files and folders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace C1.C1Zip
{
    public class C1ZipEntryCollection : IEnumerable<C1ZipEntry>
    {
        private readonly C1ZipFile mOwner;

        internal C1ZipEntryCollection(C1ZipFile owner)
        {
            mOwner = owner;
        }

        /// <summary>True when the zip holds an entry of that name.</summary>
        public bool Contains(string name)
        {
            return mOwner.Archive.GetEntry(Normalize(name)) != null;
        }

        /// <summary>Adds a file under its own name (no folders).</summary>
        public void Add(string fileName)
        {
            Add(fileName, Path.GetFileName(fileName));
        }

        /// <summary>Adds a file under the given entry name, replacing an entry of that name.</summary>
        public void Add(string fileName, string entryName)
        {
            entryName = Normalize(entryName);
            ZipArchiveEntry old = mOwner.Archive.GetEntry(entryName);
            if (old != null)
                old.Delete();
            mOwner.Archive.CreateEntryFromFile(fileName, entryName);
        }

        /// <summary>Adds a folder with all its files and subfolders, under the folder's name.</summary>
        public void AddFolder(string folderName)
        {
            var dir = new DirectoryInfo(folderName);
            string root = dir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            foreach (FileInfo file in dir.GetFiles("*", SearchOption.AllDirectories))
            {
                string relative = file.FullName.Substring(root.Length + 1);
                Add(file.FullName, dir.Name + "/" + relative);
            }
        }

        public IEnumerator<C1ZipEntry> GetEnumerator()
        {
            return mOwner.Archive.Entries.ToList().Select(e => new C1ZipEntry(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static string Normalize(string name)
        {
            return name.Replace('\\', '/');
        }
    }
}
