// Stand-in for the meter device that Midafen.CommManager talks to: a plain simulated meter served from a
// folder on this machine. The folder is named by the appSetting "SimulatedMeterFolder" or, failing that, the
// environment variable SIMULATED_METER_FOLDER (a relative folder is taken from the program folder). It holds the meter's file store (e.g. SDCard/Current/AFB/...),
// the tag table tags.csv (lines "name;datatype;value"), users.csv (lines "user;password hash", the crypt(3)
// hash), netinfo.txt (the network settings, lines "name=value", addresses as eight hex digits), archives as
// Archives/<name>.csv (first line the column names) and the signal captures under SignalData/. A subfolder
// named after the device, if present, is used for that device; a device whose settings name
// "SimDevice=<folder>" (a meter added as a simulator) is served from that folder instead.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.VMD
{
    public class SimulatedMeter
    {
        public const string FolderSetting = "SimulatedMeterFolder";
        public const string FolderVariable = "SIMULATED_METER_FOLDER";
        public const string SimDevicePrefix = "SimDevice=";
        private const string TagTableName = "tags.csv";
        private const string NetInfoName = "netinfo.txt";
        public const string AfbFolder = "/SDCard/Current/AFB";

        private readonly object mLock = new object();

        public SimulatedMeter(string root)
        {
            Root = root;
        }

        public string Root { get; private set; }

        /// <summary>The simulated meter for a device, or null when no folder is set or it does not exist. Settings
        /// such as "TCPIP:SimDevice=C:\...\Simulator\NGQ:102" name the device's own folder.</summary>
        public static SimulatedMeter ForDevice(string deviceName, string settings = null)
        {
            int sim = settings == null ? -1 : settings.IndexOf(SimDevicePrefix, StringComparison.OrdinalIgnoreCase);
            if (sim >= 0)
            {
                string simfolder = Regex.Replace(settings.Substring(sim + SimDevicePrefix.Length), @":\d+$", string.Empty);
                return Directory.Exists(simfolder) ? new SimulatedMeter(simfolder) : null;
            }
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

        /// <summary>True when users.csv holds the user with the crypt(3) hash of that password (the hash's first two
        /// characters are its salt).</summary>
        public bool CheckUser(string user, string password)
        {
            string path = Path.Combine(Root, "users.csv");
            if (!File.Exists(path))
                return false;
            return File.ReadAllLines(path).Select(l => l.Split(';')).Any(p => p.Length >= 2 && p[0] == user && p[1].Length > 2 && WPF.PL.WPFMain.Windows.Main.Security.UnixCrypt.Crypt(p[1].Substring(0, 2), password) == p[1]);
        }

        /// <summary>Stores a user's new password hash in users.csv; false when the meter has no such user.</summary>
        public bool ChangePassword(string user, string hash)
        {
            string path = Path.Combine(Root, "users.csv");
            if (!File.Exists(path))
                return false;
            string[] lines = File.ReadAllLines(path);
            int i = Array.FindIndex(lines, l => l.Split(';')[0] == user);
            if (i < 0)
                return false;
            lines[i] = user + ";" + hash;
            File.WriteAllLines(path, lines);
            return true;
        }

        /// <summary>The network settings of netinfo.txt ("name=value" lines) as the GetNetInfo() answer: the pairs
        /// joined by ';'; null when the meter has no netinfo.txt.</summary>
        public string NetInfo()
        {
            string path = Path.Combine(Root, NetInfoName);
            return File.Exists(path) ? string.Join(";", File.ReadAllLines(path).Where(l => l.Contains("="))) : null;
        }

        /// <summary>Sets one network setting (a "name=" line) in netinfo.txt, e.g. IP.</summary>
        public void SetNetInfo(string name, string value)
        {
            string path = Path.Combine(Root, NetInfoName);
            string[] lines = File.ReadAllLines(path);
            lines[Array.FindIndex(lines, l => l.StartsWith(name + "="))] = name + "=" + value;
            File.WriteAllLines(path, lines);
        }

        /// <summary>Sets a parameter tag such as MeasAppl$I01$Parameter$VParameter$VoSLowLimit$Val in its instance's
        /// .par (AFB/MeasAppl/I01/MeasAppl.par, element MeasAppl/Parameter/VParameter/VoSLowLimit/Val), creating
        /// missing elements; false when the tag is no parameter tag or the instance has no .par.</summary>
        public bool WriteParameter(string name, object value)
        {
            string[] parts = name.Split('$');
            if (parts.Length < 5 || !Regex.IsMatch(parts[1], @"^I\d\d$") || parts[2] != "Parameter")
                return false;
            string path = LocalPath(AfbFolder + "/" + parts[0] + "/" + parts[1] + "/" + parts[0] + ".par");
            if (!File.Exists(path))
                return false;
            lock (mLock)
            {
                var doc = new XmlDocument();
                doc.Load(path);
                XmlNode node = doc.DocumentElement;
                for (int i = 2; i < parts.Length; i++)
                    node = node.SelectSingleNode(parts[i]) ?? node.AppendChild(doc.CreateElement(parts[i]));
                node.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                doc.Save(path);
            }
            return true;
        }

        /// <summary>Captures one signal set into SignalData/sampledata_p1..8.bin: per path, for each of the two
        /// transducers, a block of 16-bit samples [block length, 20 baseline samples, the receive window (a 200 kHz
        /// burst at 1 MHz sampling, arriving later on the higher paths, with noise), the window's offset in samples
        /// from the send]; the second block follows the first.</summary>
        public void WriteSampleData()
        {
            var random = new Random();
            Directory.CreateDirectory(Path.Combine(Root, "SignalData"));
            for (int path = 1; path <= 8; path++)
            {
                var samples = new List<short>();
                for (int transducer = 0; transducer < 2; transducer++)
                {
                    const int window = 400;
                    int dc = 20 + random.Next(10);
                    int arrival = 140 + 4 * path + random.Next(5);
                    samples.Add((short)(1 + 20 + window + 1));
                    for (int i = 0; i < 20; i++)
                        samples.Add((short)(dc + random.Next(-20, 21)));
                    for (int i = 0; i < window; i++)
                    {
                        double t = (i - arrival) / 15.0;
                        double burst = t < 0 ? 0 : 6000 * t * t * Math.Exp(2 - t) / 4 * Math.Sin(2 * Math.PI * 0.2 * (i - arrival));
                        samples.Add((short)(dc + burst + random.Next(-20, 21)));
                    }
                    samples.Add((short)(600 + 10 * path));
                }
                using (var writer = new BinaryWriter(File.Create(Path.Combine(Path.Combine(Root, "SignalData"), "sampledata_p" + path + ".bin"))))
                    foreach (short sample in samples)
                        writer.Write(sample);
            }
        }

        /// <summary>Detects the arrivals in the captured samples into SignalData/detectiondata.bin: per path and
        /// transducer the detection point (index in the block of the first window sample more than 1000 off the DC
        /// offset, -1 when none), then the DC offset (mean of the baseline samples), each a 16-bit value: the order
        /// in which MPCFileBuilder writes them to the MPC row's detection point and DC offset columns.</summary>
        public void WriteDetectionData()
        {
            string folder = Path.Combine(Root, "SignalData");
            using (var writer = new BinaryWriter(File.Create(Path.Combine(folder, "detectiondata.bin"))))
            {
                for (int path = 1; path <= 8; path++)
                {
                    byte[] bytes = File.ReadAllBytes(Path.Combine(folder, "sampledata_p" + path + ".bin"));
                    var samples = new short[bytes.Length / 2];
                    Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 2);
                    for (int start = 0, transducer = 0; transducer < 2; start += samples[start], transducer++)
                    {
                        int dc = (int)Math.Round(samples.Skip(start + 1).Take(20).Average(x => (double)x));
                        int detection = Enumerable.Range(21, samples[start] - 22).FirstOrDefault(i => Math.Abs(samples[start + i] - dc) > 1000);
                        writer.Write((short)(detection == 0 ? -1 : detection));
                        writer.Write((short)dc);
                    }
                }
            }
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
