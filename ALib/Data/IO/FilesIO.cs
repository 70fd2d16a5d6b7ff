using System.Collections.Generic;
using System.IO;

namespace ALib.Data.IO
{
    public class FilesIO
    {
        /// <summary>
        /// Writes the lines into file, creating its folder where it is missing.
        /// </summary>
        public static void ToOneFile(List<string> lines, FileInfo file)
        {
            file.Directory.Create();
            File.WriteAllLines(file.FullName, lines);
        }
    }
}
