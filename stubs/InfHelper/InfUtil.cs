// Stand-in for the InfHelper package, which is not served here: a small reader of Windows INF files
// with what BootstrapperUX calls, new InfUtil().ParseFile(path).FindKeyById(id), each value's text
// in PrimitiveValue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InfHelper
{
    public class InfValue
    {
        /// <summary>
        /// The text after '=', trimmed, with a ';' comment outside quotes cut off
        /// </summary>
        public string PrimitiveValue { get; set; }
    }

    public class InfData
    {
        private readonly List<KeyValuePair<string, InfValue>> m_keys = new List<KeyValuePair<string, InfValue>>();

        internal void Add(string key, InfValue value)
        {
            m_keys.Add(new KeyValuePair<string, InfValue>(key, value));
        }

        /// <summary>
        /// The values of every key of that name, in any section; INF keys ignore case
        /// </summary>
        public IEnumerable<InfValue> FindKeyById(string id)
        {
            return m_keys.Where(k => string.Equals(k.Key, id, StringComparison.OrdinalIgnoreCase)).Select(k => k.Value).ToList();
        }
    }

    public class InfUtil
    {
        public InfData ParseFile(string path)
        {
            InfData data = new InfData();
            // ReadAllLines follows the byte order mark of UTF-16 INF files
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = CutComment(rawLine).Trim();
                int equals = line.IndexOf('=');
                // Section headers, directives without '=' and blank lines hold no key
                if (line.StartsWith("[") || equals <= 0)
                {
                    continue;
                }
                data.Add(line.Substring(0, equals).Trim(), new InfValue { PrimitiveValue = line.Substring(equals + 1).Trim() });
            }
            return data;
        }

        private static string CutComment(string line)
        {
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                {
                    quoted = !quoted;
                }
                else if (line[i] == ';' && !quoted)
                {
                    return line.Substring(0, i);
                }
            }
            return line;
        }
    }
}
