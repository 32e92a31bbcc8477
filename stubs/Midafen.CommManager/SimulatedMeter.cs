// Stand-in for the meter device that Midafen.CommManager talks to: a plain simulated meter served from a
// folder on this machine. The folder is named by the appSetting "SimulatedMeterFolder" or, failing that, the
// environment variable SIMULATED_METER_FOLDER (a relative folder is taken from the program folder). It holds the meter's file store (e.g. SDCard/Current/AFB/...),
// the tag table tags.csv (lines "name;datatype;value"), users.csv (lines "user;password") and archives as
// Archives/<name>.csv (first line the column names). A subfolder named after the device, if present, is used
// for that device.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.VMD
{
    public class SimulatedMeter
    {
        public const string FolderSetting = "SimulatedMeterFolder";
        public const string FolderVariable = "SIMULATED_METER_FOLDER";
        private const string TagTableName = "tags.csv";

        private readonly object mLock = new object();

        public SimulatedMeter(string root)
        {
            Root = root;
        }

        public string Root { get; private set; }

        /// <summary>The simulated meter for a device, or null when no folder is set or it does not exist.</summary>
        public static SimulatedMeter ForDevice(string deviceName)
        {
            string folder = ConfigurationManager.AppSettings[FolderSetting];
            if (string.IsNullOrEmpty(folder))
                folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (!string.IsNullOrEmpty(folder))
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            if (!string.IsNullOrEmpty(deviceName) && Directory.Exists(Path.Combine(folder, deviceName)))
                folder = Path.Combine(folder, deviceName);
            return new SimulatedMeter(folder);
        }

        /// <summary>Local path of a meter path such as /SDCard/Current/AFB/MeasAppl.</summary>
        public string LocalPath(string meterPath)
        {
            string relative = (meterPath ?? string.Empty).Replace('\\', '/').Trim('/');
            return Path.GetFullPath(Path.Combine(Root, relative.Replace('/', Path.DirectorySeparatorChar)));
        }

        public VmdFileNode ReadFile(string meterPath)
        {
            string local = LocalPath(meterPath);
            return new VmdFileNode
            {
                Name = Path.GetFileName(local),
                Path = meterPath,
                Data = File.ReadAllBytes(local)
            };
        }

        public VmdNode ReadDirectory(string meterPath)
        {
            var dir = new DirectoryInfo(LocalPath(meterPath));
            var node = new VmdNode { Name = dir.Name, Path = meterPath, IsDirectory = true };
            foreach (DirectoryInfo sub in dir.GetDirectories().OrderBy(d => d.Name))
                node.Childs.Add(new VmdNode { Name = sub.Name, Path = meterPath.TrimEnd('/') + "/" + sub.Name, IsDirectory = true });
            foreach (FileInfo file in dir.GetFiles().OrderBy(f => f.Name))
                node.Childs.Add(new VmdNode { Name = file.Name, Path = meterPath.TrimEnd('/') + "/" + file.Name });
            return node;
        }

        public void WriteFile(string meterPath, byte[] data)
        {
            string local = LocalPath(meterPath);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, data);
        }

        public void DeleteDirectory(string meterPath)
        {
            string local = LocalPath(meterPath);
            if (Directory.Exists(local))
                Directory.Delete(local, true);
        }

        /// <summary>The tag table: name -> (data type, value as text), in file order.</summary>
        public List<string[]> ReadTagTable()
        {
            var rows = new List<string[]>();
            string path = Path.Combine(Root, TagTableName);
            if (!File.Exists(path))
                return rows;
            lock (mLock)
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#"))
                        continue;
                    string[] parts = line.Split(new[] { ';' }, 3);
                    rows.Add(new[] { parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : string.Empty, parts.Length > 2 ? parts[2] : string.Empty });
                }
            }
            return rows;
        }

        /// <summary>The value of a tag as text, or null when the meter has no such tag.</summary>
        public string ReadTag(string name)
        {
            string[] row = ReadTagTable().FirstOrDefault(r => r[0] == name);
            return row == null ? null : row[2];
        }

        /// <summary>Sets a tag's value in the tag table (other lines stay as they are); false when the meter has no such tag.</summary>
        public bool WriteTag(string name, object value)
        {
            lock (mLock)
            {
                string path = Path.Combine(Root, TagTableName);
                if (!File.Exists(path))
                    return false;
                string[] lines = File.ReadAllLines(path, Encoding.UTF8);
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] parts = lines[i].Split(new[] { ';' }, 3);
                    if (lines[i].StartsWith("#") || parts[0].Trim() != name)
                        continue;
                    lines[i] = parts[0] + ";" + (parts.Length > 1 ? parts[1] : string.Empty) + ";" + Convert.ToString(value, CultureInfo.InvariantCulture);
                    File.WriteAllLines(path, lines, new UTF8Encoding(false));
                    return true;
                }
                return false;
            }
        }

        public bool CheckUser(string user, string password)
        {
            string path = Path.Combine(Root, "users.csv");
            if (!File.Exists(path))
                return false;
            return File.ReadAllLines(path).Select(l => l.Split(';')).Any(p => p.Length >= 2 && p[0] == user && p[1] == password);
        }

        public IEnumerable<string> ArchiveNames()
        {
            string dir = Path.Combine(Root, "Archives");
            if (!Directory.Exists(dir))
                return new string[0];
            return Directory.GetFiles(dir, "*.csv").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n);
        }

        /// <summary>Rows of an archive; the first row holds the column names.</summary>
        public List<string[]> ReadArchive(string name)
        {
            return File.ReadAllLines(Path.Combine(Path.Combine(Root, "Archives"), name + ".csv"))
                       .Where(l => l.Length > 0).Select(l => l.Split(';')).ToList();
        }
    }
}
