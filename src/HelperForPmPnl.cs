/*
 * Prepares a three-stage folder pipeline under the working directory by clearing old output
 * folders and then running three batch files in turn. Stage one runs _PmDataToFoldersX.bat. Stage
 * two gathers every folder holding an AggregatedPnlSeries.csv from stage one's Output_Pnl, copies
 * those files into the mapping input, runs _MappingCopyPmPnl.bat, and checks how recent and
 * consistent the resulting dates are. Stage three copies the mapping output into the GroupByLegs
 * trader configuration and runs GroupByLegs.bat. The stages share _currentPath and _listPathSource
 * and must run in this order, because each one consumes the folders the previous batch wrote.
 */
using ALib;
using ALib.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace AllocationLab.Misc
{
    public class HelperForPmPnl
    {
        /// <summary>
        /// Holds the directories found by GetDirectories for the current step. Each step clears it
        /// before searching, so paths from the previous step are not copied again.
        /// </summary>
        static List<string> _listPathSource = new List<string>();
        /// <summary>
        /// Root under which every stage folder path is built. It is set from the process working
        /// directory before any step runs.
        /// </summary>
        static string _currentPath;
        static public void Preprocess(string[] args)
        {
            _currentPath = Environment.CurrentDirectory;
            // Clears stage two and three inputs and outputs before stage one, so stale files from
            // an earlier run are gone even if a later step stops before its own clean-up.
            DeleteFolders();
            // Order matters: each batch is awaited until it exits before the next step reads the
            // folders it produced.
            RunStep1();
            RunStep2();
            RunStep3();
        }

        //delete folders
        static void DeleteFolders()
        {
            // deleteDirectory skips folders that do not exist, so a first run with none of these
            // folders present still passes.
            string filePath = _currentPath + "/2.MappingCopyPmPnl/MappingCopyPnlInput/SourcePmPnl";
            deleteDirectory(filePath);

            filePath = _currentPath + "/3.GroupByLegs/Configuration/Traders/";
            deleteDirectory(filePath);

            filePath = _currentPath + "/3.GroupByLegs/Output_GroupedByBothLegs/";
            deleteDirectory(filePath);
            filePath = _currentPath + "/3.GroupByLegs/Output_GroupedByLeg1/";
            deleteDirectory(filePath);
            filePath = _currentPath + "/3.GroupByLegs/Output_GroupedByLeg2/";
            deleteDirectory(filePath);
        }

        //_PmDataToFoldersX.bat
        static void RunStep1()
        {
            string batPath = "/1.PmPnlCsvToStrategy/";

            // Reads the working directory again; it matches the value Preprocess set, since
            // nothing in between changes it.
            _currentPath = Environment.CurrentDirectory;
            string batFolderPath = _currentPath + batPath;

            string batFileFullPath = batFolderPath + "_PmDataToFoldersX.bat";

            // Debug.Assert only fires in debug builds. In release, a missing batch file reaches
            // ExecuteBat, which prints the start failure and rethrows it, stopping the run.
            Debug.Assert(File.Exists(batFileFullPath), "_PmDataToFoldersX.bat File does not exist");
            ExecuteBat(batFileFullPath, batFolderPath);
        }

        //retrieve AggregatedPnlSeries.csv
        static void RunStep2()
        {
            string folderPnlOut = _currentPath + "/1.PmPnlCsvToStrategy/Output_Pnl/";
            string filepath = _currentPath + "/2.MappingCopyPmPnl/MappingCopyPnlInput/SourcePmPnl";

            Debug.Assert(Directory.Exists(folderPnlOut), "Folder does not exist");

            // The destination is recreated empty so that only files from this run are mapped.
            deleteDirectory(filepath);
            Directory.CreateDirectory(filepath);

            _listPathSource.Clear();
            // Collects the leaf folders under Output_Pnl that contain AggregatedPnlSeries.csv.
            // Each one is copied into a subfolder of SourcePmPnl named after that folder.
            GetDirectories(folderPnlOut);

            for (int i = 0; i < _listPathSource.Count; i++)
            {
                CopyFiles(_listPathSource[i], filepath);
            }

            //execute _MappingCopyPmPnl.bat
            string batFolderPath = _currentPath + "/2.MappingCopyPmPnl/";
            string batFileFullPath = batFolderPath + "_MappingCopyPmPnl.bat";

            Debug.Assert(File.Exists(batFileFullPath), "_MappingCopyPmPnl.bat File does not exist");
            ExecuteBat(batFileFullPath, batFolderPath);

            //Check Files
            //check latest date
            var folder = new DirectoryInfo("2.MappingCopyPmPnl/MappingCopyPnlOutput");
            // This relative path resolves against the working directory, which is the same root as
            // _currentPath.
            var files = Dir.GetAllFiles(folder, "AggregatedPnlSeries.csv");
            // Newest last-row date across all files. The first pass finds it, and the second pass
            // flags files that lag behind it.
            int lastDate = 0;
            foreach (var file in files)
            {
                var lines = ALib.Data.CSVOperation.CSVEditor.Open(file.FullName);
                if (lines.Count > 0)
                {
                    // The last row is taken as the latest, and its first column is parsed as an
                    // integer date. A non-numeric cell throws, and the exception propagates out of
                    // Preprocess.
                    var d = int.Parse(lines[lines.Count - 1][0]);
                    GoodValue.Assert(d > 0);
                    if (lastDate < d)
                    {
                        lastDate = d;
                    }

                }
                else
                {
                    // An empty file is reported and the run pauses; the file takes no part in the
                    // latest-date search.
                    Console.WriteLine("NoDataError:" + file.FullName);
                    Console.WriteLine("PressEnterToContinue...");
                    Console.ReadLine();
                }
            }
            var lastDatetime = DateTimeConverter.ToDate(lastDate);
            // The allowed lag depends on today's weekday: Monday accepts a date up to three days
            // back, Sunday two days, and any other day one. For example, on a Monday a latest date
            // four days old prints LastDate and pauses, while a date exactly three days old passes
            // because the test is strictly less than.
            if (DateTime.Now.DayOfWeek == DayOfWeek.Monday)
            {
                if (lastDatetime < DateTime.Now.Date.AddDays(-3))
                {
                    Console.WriteLine("LastDate:" + lastDate);
                    Console.WriteLine("PressEnterToContinue...");
                    Console.ReadLine();
                }
            }
            else if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
            {
                if (lastDatetime < DateTime.Now.Date.AddDays(-2))
                {
                    Console.WriteLine("LastDate:" + lastDate);
                    Console.WriteLine("PressEnterToContinue...");
                    Console.ReadLine();
                }
            }
            else
            {
                if (lastDatetime < DateTime.Now.Date.AddDays(-1))
                {
                    Console.WriteLine("LastDate:" + lastDate);
                    Console.WriteLine("PressEnterToContinue...");
                    Console.ReadLine();
                }
            }

            //check all date should >= lastDate
            foreach (var file in files)
            {
                var lines = ALib.Data.CSVOperation.CSVEditor.Open(file.FullName);
                if (lines.Count > 0)
                {
                    var d = int.Parse(lines[lines.Count - 1][0]);
                    GoodValue.Assert(d > 0);
                    // Only files whose last date is strictly earlier than the newest are reported.
                    // Empty files were already reported in the first pass and are skipped here.
                    if (d < lastDate)
                    {
                        Console.WriteLine("DateError:" + file.FullName);
                        Console.WriteLine(d + "<" + lastDate);
                        Console.WriteLine("PressEnterToContinue...");
                        Console.ReadLine();
                    }

                }
            }
        }

        //GroupByLegs.bat
        static void RunStep3()
        {
            string filePathOutput = _currentPath + "/2.MappingCopyPmPnl/MappingCopyPnlOutput/";
            string filePath = _currentPath + "/3.GroupByLegs/Configuration/Traders/";

            Debug.Assert(Directory.Exists(filePathOutput), "Folder does not exist");

            // Traders is recreated empty and the three grouped outputs are removed, so
            // GroupByLegs.bat works only from this run's mapping output.
            deleteDirectory(filePath);
            Directory.CreateDirectory(filePath);

            string groupOutputPath = _currentPath + "/3.GroupByLegs/Output_GroupedByBothLegs/";
            deleteDirectory(groupOutputPath);
            groupOutputPath = _currentPath + "/3.GroupByLegs/Output_GroupedByLeg1/";
            deleteDirectory(groupOutputPath);
            groupOutputPath = _currentPath + "/3.GroupByLegs/Output_GroupedByLeg2/";
            deleteDirectory(groupOutputPath);

            _listPathSource.Clear();
            // Runs the same leaf-folder search over the mapping output.
            GetDirectories(filePathOutput);

            for (int i = 0; i < _listPathSource.Count; i++)
            {
                CopyFiles(_listPathSource[i], filePath);
            }

            string batFolderPath = _currentPath + "/3.GroupByLegs/";
            string batFileFullPath = batFolderPath + "GroupByLegs.bat";

            Debug.Assert(File.Exists(batFileFullPath), "GroupByLegs.bat File does not exist");
            ExecuteBat(batFileFullPath, batFolderPath);
        }

        static void ExecuteBat(string batFile, string batPath)
        {
            try
            {
                using Process pro = new Process();
                pro.StartInfo.FileName = batFile;
                pro.StartInfo.WorkingDirectory = batPath;
                // WaitForExit blocks until the batch finishes, which lets the calling step read
                // the batch's output right afterwards.
                pro.Start();
                pro.WaitForExit();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception Occurred :{0},{1}", e.Message, e.StackTrace);
                // Rethrows after printing, so a batch that cannot start stops Preprocess and the
                // failure reaches Main.
                throw;
            }
        }

        static void CopyFiles(string sourcePath, string savePath)
        {
            try
            {
                String[] files = Directory.GetFiles(sourcePath);
                if (files.Length > 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        // Only AggregatedPnlSeries.csv is copied, to savePath/<name of the folder
                        // holding it>, overwriting any existing copy. A folder holds at most one
                        // file with that name, so savePath is extended at most once per call.
                        if (Path.GetFileName(files[i]) == "AggregatedPnlSeries.csv")
                        {
                            // For example, a sourcePath ending in /A/B gives the destination
                            // <savePath>/B/AggregatedPnlSeries.csv.
                            var parentPath = Directory.GetParent(files[i]).Name;
                            savePath = savePath + "/" + parentPath;
                            if (!Directory.Exists(savePath)) Directory.CreateDirectory(savePath);
                            File.Copy(sourcePath + "/" + Path.GetFileName(files[i]), savePath + "/" + Path.GetFileName(files[i]),true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        static void GetDirectories(string path)
        {
            String[] files = Directory.GetFiles(path);
            String[] directories = Directory.GetDirectories(path);

            // Only folders with no subfolders are searched for the file. A folder that has both
            // the file and subfolders is not recorded, though its subfolders are still visited.
            if (directories.Length == 0)
            {
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    if (fileName == "AggregatedPnlSeries.csv")
                    {
                        String name = Path.GetDirectoryName(file);
                        // Records the containing folder rather than the file, because CopyFiles
                        // takes a folder.
                        _listPathSource.Add(name);
                    }
                }
            }

            foreach (string directory in directories)
            {
                GetDirectories(directory);
            }
        }

        static void deleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                // The recursive flag removes the folder together with all of its contents.
                Directory.Delete(path, true);
            }
        }
    }
}
