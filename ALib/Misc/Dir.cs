using System.Collections.Generic;
using System.IO;

namespace ALib.Misc
{
    public class Dir
    {
        /// <summary>
        /// The folders matching pattern at every level below root.
        /// </summary>
        public static List<DirectoryInfo> GetAllDirectories(DirectoryInfo root, string pattern)
        {
            return new List<DirectoryInfo>(root.GetDirectories(pattern, SearchOption.AllDirectories));
        }

        /// <summary>
        /// The files matching pattern at every level below root.
        /// </summary>
        public static List<FileInfo> GetAllFiles(DirectoryInfo root, string pattern)
        {
            return new List<FileInfo>(root.GetFiles(pattern, SearchOption.AllDirectories));
        }

        /// <summary>
        /// Copies every file and folder of source into target, creating target.
        /// </summary>
        public static void CopyFolder(DirectoryInfo source, DirectoryInfo target, bool overwrite)
        {
            target.Create();
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), overwrite);
            }
            foreach (var directory in source.GetDirectories())
            {
                CopyFolder(directory, new DirectoryInfo(Path.Combine(target.FullName, directory.Name)), overwrite);
            }
        }

        /// <summary>
        /// As above; with clearTarget, what target held before is deleted first.
        /// </summary>
        public static void CopyFolder(DirectoryInfo source, DirectoryInfo target, bool overwrite, bool clearTarget)
        {
            if (clearTarget)
            {
                DeleteDirectory(target.FullName, true);
            }
            CopyFolder(source, target, overwrite);
        }

        /// <summary>
        /// Does nothing where the folder is missing.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// Creates dir where it is missing; with deleteExisting, what it held before is deleted first.
        /// </summary>
        public static void CreateFolder(DirectoryInfo dir, bool deleteExisting)
        {
            if (deleteExisting)
            {
                DeleteDirectory(dir.FullName, true);
            }
            dir.Create();
        }
    }
}
