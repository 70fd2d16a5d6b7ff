using System.Collections.Generic;
using System.IO;

namespace ALib.Data.IO
{
    /// <summary>
    /// A text file of key=value lines, such as Allocation.txt. The file must exist; Save writes
    /// it back with the keys in their order.
    /// </summary>
    public class Configuration
    {
        readonly string _path;
        readonly OrderedDictionary<string, string> _attributes = new OrderedDictionary<string, string>();

        public Configuration(string path)
        {
            _path = path;
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Trim().Length > 0)
                {
                    var index = line.IndexOf('=');
                    _attributes[line.Substring(0, index)] = line.Substring(index + 1);
                }
            }
        }

        public double GetDouble(string key)
        {
            return double.Parse(_attributes[key]);
        }

        /// <summary>
        /// Adds key; a key already there takes the new value.
        /// </summary>
        public void AddAttribute(string key, string value)
        {
            _attributes[key] = value;
        }

        public void ResetAttribute(string key, string value)
        {
            _attributes[key] = value;
        }

        public void Save()
        {
            var lines = new List<string>();
            foreach (var attribute in _attributes)
            {
                lines.Add(attribute.Key + "=" + attribute.Value);
            }
            File.WriteAllLines(_path, lines);
        }
    }
}
