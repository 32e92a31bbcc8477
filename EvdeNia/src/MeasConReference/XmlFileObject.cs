/*
 * Generic helpers that load a T from an XML file and save a T to one with XmlSerializer. Read and
 * Write go through text readers and writers wrapped in XmlReader and XmlWriter, and Write indents
 * by one space. The NoEncoding pair hands raw FileStreams to the serializer, which leaves encoding
 * detection and choice to it.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace EvdeNia.MeasConReference
{
    public static class XmlFileObject
    {
        public static T Read<T>(string path)
        {
            var serializer = new XmlSerializer(typeof(T));
            // StreamReader uses a byte order mark if one is present and otherwise decodes as
            // UTF-8.
            using (var resultStream = new StreamReader(path))
            {
                using (var resultReader = XmlReader.Create(resultStream))
                {
                    return (T)serializer.Deserialize(resultReader);
                }
            }
        }

        public static void Write<T>(string path, T o)
        {
            var serializer = new XmlSerializer(typeof(T));
            var XmlSettings = new XmlWriterSettings() { Indent = true, IndentChars = " " };
            // StreamWriter defaults to UTF-8 without a byte order mark. The inner XmlWriter is
            // disposed first, which flushes its output before the stream closes.
            using (var fileStream = new StreamWriter(path))
            {
                using (var writer = XmlWriter.Create(fileStream, XmlSettings))
                {
                    serializer.Serialize(writer, o);
                }
            }
        }
        
        public static T ReadNoEncoding<T>(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var serializer = new XmlSerializer(typeof(T));
                var o = serializer.Deserialize(fs);
                fs.Close();
                return (T)o;
            }
        }

        public static void WriteNoEncoding<T>(string path, T o)
        {
            // FileMode.Create truncates an existing file.
            var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(fs, o);
            fs.Close();
        }
    }
}
