/*
 * Runs the commands that start other programs or batch files. Each test copies what a command
 * launches from the stubs folder, found by climbing from the test binaries, into the folder the
 * command reads or into ../bin, which the constructor puts first on PATH so a bare program name
 * resolves there. Inputs are then written, the command run through Run and the files it leaves
 * checked.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AllocationLab.Misc.Tests
{
    /// <summary>
    /// The commands that start outside programs, with the stand-ins of stubs/ copied where the
    /// code looks for them, or into the folder ../bin that each test puts on PATH.
    /// </summary>
    public class OutsideProgramTests : WorkingFolderTest
    {
        /// <summary>
        /// Read once per class, so each test's constructor prepends ../bin to the original PATH and
        /// not to the value an earlier test left.
        /// </summary>
        static readonly string Path0 = Environment.GetEnvironmentVariable("PATH");
        static readonly string Stubs = FindStubs();

        static string FindStubs()
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(directory.FullName, "stubs")))
            {
                directory = directory.Parent;
            }
            return Path.Combine(directory.FullName, "stubs");
        }

        public OutsideProgramTests()
        {
            // With ../bin first, a program copied there wins over any of the same name later on
            // PATH; PathSeparator is ';' on Windows and ':' elsewhere.
            Environment.SetEnvironmentVariable("PATH", PathOf("../bin") + Path.PathSeparator + Path0);
        }

        void CopyStub(string name, string folder)
        {
            // File.Copy does not create the target folder, and without overwrite it throws when
            // the file is already there.
            Directory.CreateDirectory(PathOf(folder));
            File.Copy(Path.Combine(Stubs, name), Path.Combine(PathOf(folder), name));
        }

        [Fact]
        public void RunAllAllocationStartAllBat()
        {
            CopyStub("WinRemoteClient_AlphaCmd.exe", "../bin");
            // Scenarios at two depths under ../Test each get their own batch file and an input
            // strategy named after the scenario folder plus s, such as S1s.
            foreach (var scenario in new[] { "../Test/S1", "../Test/G/S2" })
            {
                CopyStub("_StartAll.bat", scenario);
                Write(scenario + "/WorkSpace/0.Input_SourceData/Pnl/" + Path.GetFileName(scenario) + "s/AggregatedPnlSeries.csv", "20240101,5\n");
            }
            Run("runallallocationstartallbat");
            // Each scenario's input must appear unchanged in its own 3.Output_NewPnlSeries, so
            // both batch files ran.
            Assert.Equal("20240101,5\n", Read("../Test/S1/WorkSpace/3.Output_NewPnlSeries/S1s/AggregatedPnlSeries.csv"));
            Assert.Equal("20240101,5\n", Read("../Test/G/S2/WorkSpace/3.Output_NewPnlSeries/S2s/AggregatedPnlSeries.csv"));
        }

        [Fact]
        public void CopyRunCopy()
        {
            Write("../src1/x/AggregatedPnlSeries.csv", "20240101,1\n20240102,2\n");
            Write("../src1/y/AggregatedPnlSeries.csv", "20240102,3\n");
            Write("../src2/z/AggregatedPnlSeries.csv", "20240101,4\n");
            Write("../work2/0.Input_SourceData/Pnl/stale/AggregatedPnlSeries.csv", "20240101,9\n");
            CopyStub("WinRemoteClient_AlphaCmd.exe", "../work1/_AllocationLabClient");
            CopyStub("WinRemoteClient_AlphaCmd.exe", "../work2/_AllocationLabClient");
            // Builds one IoList row of full paths: source folder, work folder, the Allocation.txt
            // to write, and the name of the output folder.
            Func<string, string, string> row = (number, name) => string.Join(",",
                PathOf("../src" + number), PathOf("../work" + number), PathOf("../allocation/" + name + "/Allocation.txt"), name);
            Write("CopyRunCopyInput/IoList.csv", row("1", "one") + "\n" + row("2", "two") + "\n");
            Run("copyruncopy");

            Assert.Equal("x=1\ny=1\n", Read("../allocation/one/Allocation.txt"));
            Assert.Equal("z=1\n", Read("../allocation/two/Allocation.txt"));
            // x and y are summed per date, so 20240102 is 2 + 3 = 5; y's own series is also copied
            // under one/y.
            Assert.Equal("20240101,1\n20240102,5\n", Read("CopyRunCopyOutput/AllocatedPnl/one/AggregatedPnlSeries.csv"));
            Assert.Equal("20240101,4\n", Read("CopyRunCopyOutput/AllocatedPnl/two/AggregatedPnlSeries.csv"));
            Assert.Equal("20240102,3\n", Read("CopyRunCopyOutput/AllocatedPnl/one/y/AggregatedPnlSeries.csv"));
        }

        [Fact]
        public void CopyRun()
        {
            Write("../src1/x/AggregatedPnlSeries.csv", "20240101,1\n");
            CopyStub("WinRemoteClient_AlphaCmd.exe", "../work1/_AllocationLabClient");
            Write("CopyRunCopyInput/IoList.csv", PathOf("../src1") + "," + PathOf("../work1") + ",unused\n");
            // copyrun works from a three-column row: the output must carry no exception text, and
            // the source strategy must land in work1/Traders.
            Assert.DoesNotContain("Exception", Run("copyrun"));
            Assert.Equal("20240101,1\n", Read("../work1/Traders/x/AggregatedPnlSeries.csv"));
        }

        [Theory]
        [InlineData("copyruncopy", "a,b,c")]
        [InlineData("copyrun", "a,b,c,d")]
        public void CopyRunRowsNeedTheirColumns(string command, string row)
        {
            Write("CopyRunCopyInput/IoList.csv", row + "\n");
            // copyruncopy rejects a three-column row and copyrun a four-column one, each printing
            // the GoodValue message.
            Assert.Contains("GoodValue.Assert failed", Run(command));
        }

        [Fact]
        public void PreprocessForPmPnl()
        {
            CopyStub("_PmDataToFoldersX.bat", "1.PmPnlCsvToStrategy");
            CopyStub("_MappingCopyPmPnl.bat", "2.MappingCopyPmPnl");
            CopyStub("GroupByLegs.bat", "3.GroupByLegs");
            Write("1.PmPnlCsvToStrategy/Input_PmPnl/BTC_USD.csv", "20240101,1\n20240102,2\n");
            Write("1.PmPnlCsvToStrategy/Input_PmPnl/BTC_EUR.csv", "20240101,10\n20240102,5\n");
            Write("1.PmPnlCsvToStrategy/Input_PmPnl/ETH_USD.csv", "20240102,0.5\n");
            Write("3.GroupByLegs/Configuration/Traders/Stale_Trader/AggregatedPnlSeries.csv", "20240101,100\n");

            // The dates are old: the staleness check prints them and reads Enter from the empty input.
            Assert.Contains("LastDate:20240102", Run("preprocessforpmpnl"));
            Assert.Equal("20240101,10\n20240102,5\n", Read("2.MappingCopyPmPnl/MappingCopyPnlInput/SourcePmPnl/BTC_EUR/AggregatedPnlSeries.csv"));
            Assert.Equal("20240102,0.5\n", Read("3.GroupByLegs/Configuration/Traders/ETH_USD/AggregatedPnlSeries.csv"));
            Assert.False(Directory.Exists(PathOf("3.GroupByLegs/Configuration/Traders/Stale_Trader")));
            // By first leg BTC sums BTC_USD and BTC_EUR (1 + 10 = 11, 2 + 5 = 7); by second leg
            // USD sums BTC_USD and ETH_USD (2 + 0.5 = 2.5); by both legs each pair keeps its own
            // series.
            Assert.Equal("20240101,11\n20240102,7\n", Read("3.GroupByLegs/Output_GroupedByLeg1/BTC/AggregatedPnlSeries.csv"));
            Assert.Equal("20240101,1\n20240102,2.5\n", Read("3.GroupByLegs/Output_GroupedByLeg2/USD/AggregatedPnlSeries.csv"));
            Assert.Equal("20240101,10\n20240102,5\n", Read("3.GroupByLegs/Output_GroupedByBothLegs/BTC_EUR/AggregatedPnlSeries.csv"));
        }

        [Fact]
        public void CheckTickDataListsFilesOffByMoreThanOnePercent()
        {
            CopyStub("TradingPlatform.WarningBoard.exe", "../bin");
            // Volume 500 + 515 = 1015 over a span of 1000 is off by 1.5%, so off.csv is listed;
            // ok.csv at 0.5% is not.
            Write("ticks/off.csv", "x,1,500,0\nx,1,515,1000\n");
            Write("ticks/ok.csv", "x,1,500,0\nx,1,505,1000\n");
            var output = Run("checktickdata", "ticks");
            Assert.DoesNotContain("Exception", output);
            var errors = File.ReadAllLines(PathOf("CheckingOutput/TickDataVolumeError.csv"));
            // "off.csv,1015,1000" is 17 characters, so only the start of the single line is
            // compared and whatever follows is left free.
            Assert.Equal("off.csv,1015,1000", Assert.Single(errors).Substring(0, 17));
        }
    }
}
