/*
 * Console entry point that picks one task from the first argument, compared after ToLower, and
 * passes the remaining arguments by position. The checks are separate if statements, but the
 * command strings all differ, so at most one task runs per call. Any exception, including a
 * missing argument, is printed, and the program waits for Enter before closing.
 */
using ALib;
using System;

namespace AllocationLab.Misc
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // args[0] is read without a length check. With no arguments, the
                // IndexOutOfRangeException is caught below and printed.
                if (args[0].ToLower() == "genemptydata")
                {
                    // Expects a start date string and an end date string as the second and third
                    // arguments, passed through unchanged.
                    var startDateString = args[1];
                    var endDateString = args[2];
                    Helper.GenerateEmptyDailyBarData(startDateString, endDateString);
                }

                if (args[0].ToLower() == "preprocessforpmpnl")
                {
                    // Preprocess works from the current working directory rather than from paths
                    // given in the arguments.
                    HelperForPmPnl.Preprocess(args);
                }

                if (args[0].ToLower() == "replaceinputdata")
                {
                    Helper.ReplaceAllocationLabInputData();
                }

                if (args[0].ToLower() == "runallallocationstartallbat")
                {
                    Helper.RunAllAllocationLabStartAll();
                }

                if (args[0].ToLower() == "collectallocationlabresult")
                {
                    Helper.CollectAllocationLabResult();
                }

                if (args[0].ToLower() == "copyruncopy")
                {
                    Helper.CopyRunCopy();
                }

                if (args[0].ToLower() == "copyrun")
                {
                    Helper.CopyRun();
                }
                if (args[0].ToLower() == "clearbyallocationtxt")
                {
                    var workingPath = args[1];
                    Helper.ClearByAllocationTxt(workingPath);
                }

                if (args[0].ToLower() == "copypnlout")
                {
                    var inputPath = args[1];
                    var outputPath = args[2];
                    Helper.CopyPnlOut(inputPath, outputPath);
                }

                if (args[0].ToLower() == "allocatewithtargetvolatility")
                {
                    var subFolderJobName = args[1];
                    // Only the job subfolder name comes from the command line; the other three
                    // values are fixed here.
                    HelperGenPortfolio.AllocationWithTargetVolatility(subFolderJobName, 1000000000.0, 0, 99999999);
                }

                if (args[0].ToLower() == "baseallocationtobasecurrencyinitx")
                {
                    Helper.BaseAllocationToInitX();
                }

                if (args[0].ToLower() == "amendzeroallocation")
                {
                    var inputJobPath = args[1];
                    var outputJobPath = args[2];
                    Helper.AmmendZeroAllocation(inputJobPath, outputJobPath);
                }

                if (args[0].ToLower() == "addupborrowedcurrency")
                {
                    // At least one input file is required. Every argument after the command is
                    // passed as the file list.
                    GoodValue.Assert(args.Length > 1);
                    var inputFilePaths = ArrayEditor<string>.GetRange(args, 1, args.Length - 1);
                    Helper.AddUpBorrowedCoin(inputFilePaths);
                }

                if (args[0].ToLower() == "extractzip")
                {
                    // Requires exactly a zip path and a destination root; extra or missing
                    // arguments fail the assertion.
                    GoodValue.Assert(args.Length == 3);
                    var strZipFullName = args[1];  var destinationFolderRoot = args[2];
                    Helper.ExtractZip(strZipFullName, destinationFolderRoot);
                }

                if (args[0].ToLower() == "checktickdata")
                {
                    // Requires exactly one argument after the command, the tick data path.
                    GoodValue.Assert(args.Length == 2);
                    var tickDataPath = args[1];
                    Helper.CheckTickData(tickDataPath);
                }
            }

            catch (Exception ex)
            {
                // Prints the full exception text, including the stack trace. ReadLine keeps the
                // console open until Enter is pressed.
                Console.WriteLine(ex.ToString());
                Console.ReadLine();
            }
        }
    }
}
