using System.Collections.Generic;
using System.IO;

namespace ALib.Data.CSVOperation
{
    public class CSVEditor
    {
        /// <summary>
        /// Each non-blank line split on ','.
        /// </summary>
        public static List<string[]> Open(string path)
        {
            var rows = new List<string[]>();
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Trim().Length > 0)
                {
                    rows.Add(line.Split(','));
                }
            }
            return rows;
        }

        /// <summary>
        /// Writes each row joined by ',', creating the folder where it is missing.
        /// </summary>
        public static void Save(List<string[]> rows, string path)
        {
            var lines = new List<string>();
            foreach (var row in rows)
            {
                lines.Add(string.Join(",", row));
            }
            IO.FilesIO.ToOneFile(lines, new FileInfo(path));
        }
    }
}
