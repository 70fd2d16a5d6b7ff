using System;
using System.IO;
using AllocationLab.Misc;
using Xunit;

// Commands read and write relative to the process-wide working folder, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AllocationLab.Misc.Tests
{
    /// <summary>
    /// Runs commands through the program's own entry point in a fresh working folder Root/w, so
    /// that ../Test is Root/Test. Console.In is empty: Main's catch and the date checks wait for
    /// Enter.
    /// </summary>
    public abstract class WorkingFolderTest : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "AllocationLab.Misc.Tests", Guid.NewGuid().ToString("N"));
        protected readonly string Work;
        readonly string _previousDirectory = Environment.CurrentDirectory;

        protected WorkingFolderTest()
        {
            Work = Path.Combine(Root, "w");
            Directory.CreateDirectory(Work);
        }

        /// <summary>
        /// Runs the program with args and returns what it printed.
        /// </summary>
        protected string Run(params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            Console.SetIn(new StringReader(""));
            Environment.CurrentDirectory = Work;
            try
            {
                typeof(Helper).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Environment.CurrentDirectory = Work;
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Full path of path, which is relative to the working folder.
        /// </summary>
        protected string PathOf(string path)
        {
            return Path.GetFullPath(Path.Combine(Work, path));
        }

        protected void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(path)));
            File.WriteAllText(PathOf(path), text);
        }

        protected string Read(string path)
        {
            return File.ReadAllText(PathOf(path));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousDirectory;
            Directory.Delete(Root, true);
        }
    }
}
