/*
 * Reads a properties file of key=value lines into a Hashtable for lookups by key, such as the
 * display text DodlxLator attaches to enum values.
 */
namespace PrireRia.Utils
{
    using System;
    using System.Collections;
    using System.IO;

    public static class DodlProperties
    {
        public static Hashtable Load(string file)
        {
            Hashtable props = new Hashtable();
            FileStream fs = null;
            try
            {
                fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                StreamReader sr = new StreamReader(fs);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!line.StartsWith("#"))
                    {
                        // A line without exactly one '=' keeps its first segment as the key with
                        // an empty value, so "a=b=c" stores "a" with no text; a repeated key makes
                        // Hashtable.Add throw.
                        string[] data = line.Split('=');
                        if (data.Length == 2)
                        {
                            props.Add(data[0], data[1]);
                        }
                        else
                        {
                            props.Add(data[0], string.Empty);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and rethrown, so the caller still receives the original
                // exception.
                Utils.WriteException(e, "");
                throw;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }

            return props;
        }
    }
}
