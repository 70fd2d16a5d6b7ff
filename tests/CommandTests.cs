/*
 * Runs each command that works on files alone through Run, building inputs with Write and checking
 * outputs with Read, PathOf and folder listings. Paths starting with ../ reach folders beside the
 * working folder, where several commands find scenario trees under ../Test at any depth.
 * ErrorsArePrinted checks that bad arguments put a message into Run's output and leave the working
 * folder empty.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace AllocationLab.Misc.Tests
{
    /// <summary>
    /// The commands that work on files alone, each run as a user would from a working folder.
    /// </summary>
    public class CommandTests : WorkingFolderTest
    {
        /// <summary>
        /// The lines of a file in ordinal order, since folders are listed in no set order.
        /// </summary>
        string[] Lines(string path)
        {
            // Ordinal order compares character codes, free of culture: '#' (0x23) comes before 's'
            // (0x73), so "#Scaler=1" sorts ahead of "s2=1".
            return File.ReadAllLines(PathOf(path)).OrderBy(l => l, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void GenEmptyData()
        {
            // The end date is included and days run across the month: 2024 is a leap year, so the
            // five files from 20240227 to 20240302 take in 20240229.
            Run("GenEmptyData", "20240227", "20240302");
            // GetFiles gives no set order, so the names are sorted before the compare.
            var files = Directory.GetFiles(PathOf("Output_EmptyDailyBar")).Select(Path.GetFileName).OrderBy(f => f);
            Assert.Equal(new[] { "20240227.csv", "20240228.csv", "20240229.csv", "20240301.csv", "20240302.csv" }, files);
            Assert.Equal("", Read("Output_EmptyDailyBar/20240229.csv"));
        }

        [Fact]
        public void ReplaceInputData()
        {
            Write("ReplaceInputData/0.Input_SourceData/Pnl/s1/AggregatedPnlSeries.csv", "20240101,1\n");
            Write("../Test/A/WorkSpace/0.Input_SourceData/stale.csv", "old");
            Write("../Test/B/C/WorkSpace/0.Input_SourceData/stale.csv", "old");
            // The tree under ReplaceInputData must replace each scenario's
            // WorkSpace/0.Input_SourceData, at depth one (A) and two (B/C), and the stale file
            // written beforehand must be gone.
            Run("replaceinputdata");
            foreach (var scenario in new[] { "A", "B/C" })
            {
                var input = "../Test/" + scenario + "/WorkSpace/0.Input_SourceData/";
                Assert.False(File.Exists(PathOf(input + "stale.csv")));
                Assert.Equal("20240101,1\n", Read(input + "Pnl/s1/AggregatedPnlSeries.csv"));
            }
        }

        [Fact]
        public void CollectAllocationLabResult()
        {
            Write("../Test/A/B/WorkSpace/3.Output_NewPnlSeries/s1/AggregatedPnlSeries.csv", "20240101,10\n20240102,-5\n");
            Write("../Test/A/B/WorkSpace/3.Output_NewPnlSeries/s2/AggregatedPnlSeries.csv", "20240102,2.5\n20240103,1\n");
            Write("AllocationLabResult_Output/Old/AggregatedPnlSeries.csv", "");
            // The two strategies are summed per date: 20240102 gives -5 + 2.5 = -2.5, while
            // 20240101 and 20240103 each come from one strategy alone.
            Run("collectallocationlabresult");
            Assert.Equal("20240101,10\n20240102,-2.5\n20240103,1\n", Read("../Test/A/B/WorkSpace/3.Output_NewPnlSeries/AggregatedPnlSeries.csv"));
            // The result folder is named by the scenario path below ../Test with '#' between its
            // parts (A/B becomes A#B), and the Old folder written first must be cleared away.
            Assert.Equal(new[] { "A#B" }, Directory.GetDirectories(PathOf("AllocationLabResult_Output")).Select(Path.GetFileName));
            Assert.Equal("20240101,10\n20240102,-2.5\n20240103,1\n", Read("AllocationLabResult_Output/A#B/AggregatedPnlSeries.csv"));
            Assert.Equal("20240102,2.5\n20240103,1\n", Read("AllocationLabResult_Output/A#B/s2/AggregatedPnlSeries.csv"));
        }

        [Fact]
        public void ClearByAllocationTxtThenAmendZeroAllocation()
        {
            Write("Job/Result/Allocation.txt", "s1=1\ns2=0\ns3=0\n#Scaler=1.5\n");
            Write("Job/Result/s1/AggregatedPnlSeries.csv", "20240101,1\n");
            Write("Job/Result/s2/AggregatedPnlSeries.csv", "20240101,2\n20240102,3\n");
            Write("Job/Result/s3/AggregatedPnlSeries.csv", "20240102,4\n");
            // An older dated folder, named as a zero fraction is written, which amend must pass over.
            Write("Job/X/20000101 000000/old/AggregatedPnlSeries.csv", "20000101,9\n");
            // Allocation.txt gives s1 weight 1 and s2, s3 weight 0; the clear keeps only s1 in
            // Job/Result and moves the zero-weight folders into a new dated folder under Job/X.
            Run("clearbyallocationtxt", "Job/Result");

            Assert.Equal(new[] { "s1" }, Directory.GetDirectories(PathOf("Job/Result")).Select(Path.GetFileName));
            // The folder the clear made is the one whose name does not start with 2000, the year
            // of the folder written above.
            var moved = Directory.GetDirectories(PathOf("Job/X")).Select(Path.GetFileName).Single(name => !name.StartsWith("2000"));
            Assert.Equal("20240101,2\n20240102,3\n", Read("Job/X/" + moved + "/s2/AggregatedPnlSeries.csv"));

            Run("amendzeroallocation", "Job/X", "Job/Result");
            // Amend gathers the zero-weight strategies into ZeroAllocation, each with weight 1 and
            // a #Scaler of 1.
            Assert.Equal(new[] { "#Scaler=1", "s2=1", "s3=1" }, Lines("Job/Result/ZeroAllocation/Allocation.txt"));
            // s2 and s3 are summed per date: 20240101 is 2 from s2 alone and 20240102 is 3 + 4 =
            // 7.
            Assert.Equal("20240101,2\n20240102,7\n", Read("Job/Result/ZeroAllocation/AggregatedPnlSeries.csv"));
            Assert.False(Directory.Exists(PathOf("Job/Result/ZeroAllocation/old")));
            // The parent Allocation.txt keeps its lines in order, #Scaler=1.5 included, and gains
            // ZeroAllocation=0 at the end.
            Assert.Equal("s1=1\ns2=0\ns3=0\n#Scaler=1.5\nZeroAllocation=0\n", Read("Job/Result/Allocation.txt"));
        }

        [Fact]
        public void CopyPnlOut()
        {
            Write("In/a/b/AggregatedPnlSeries.csv", "1,1\n");
            Write("In/a/AggregatedPnlSeries.csv", "1,3\n");
            Write("In/c/AggregatedPnlSeries.csv", "1,2\n");
            Write("Out/stale/AggregatedPnlSeries.csv", "");
            // Folders holding AggregatedPnlSeries.csv are copied flat into Out under their own
            // name, so In/a/b lands as Out/b.
            Run("copypnlout", "In", "Out");
            // Only b and c are expected: In/a, which holds folder b, is not copied, and the stale
            // folder already in Out is gone.
            Assert.Equal(new[] { "b", "c" }, Directory.GetDirectories(PathOf("Out")).Select(Path.GetFileName).OrderBy(d => d));
            Assert.Equal("1,2\n", Read("Out/c/AggregatedPnlSeries.csv"));
        }

        [Fact]
        public void AllocateWithTargetVolatility()
        {
            // Portfolio 3e6, -1e6, 1e6 (the missing day of s2 counts 0): daily stdev 2e6, annual
            // volatility on 1e9 of 2e6 / 1e9 * sqrt(252), so the scaler is 60 / sqrt(252).
            // A row with one column is skipped.
            Write("Alloc/s_1/AggregatedPnlSeries.csv", "20240101,1000000\n20240102,-1000000\n20240103,0\nend\n");
            Write("Alloc/s2/AggregatedPnlSeries.csv", "20240101,2000000\n20240103,1000000\n");
            Run("allocatewithtargetvolatility", "Alloc");
            var allocation = Lines("Alloc/Allocation.txt");
            // Skip(1) drops the #Scaler line that ordinal order puts first; s2 precedes s_1 since
            // '2' (0x32) sorts before '_' (0x5F).
            Assert.Equal(new[] { "s2=1", "s_1=1" }, allocation.Skip(1));
            Assert.Equal(60 / Math.Sqrt(252), double.Parse(allocation[0].Substring("#Scaler=".Length)), 12);
            Assert.Equal("20240101,3000000\n20240102,-1000000\n20240103,1000000\n", Read("Alloc/#Portfolio.csv"));
        }

        [Fact]
        public void BaseAllocationToBaseCurrencyInitX()
        {
            Write("BaseAllocationToInitX_Input/ExchangeRatesCache.csv", "{\n\"ETH\": 2.5,\n\"USD\": 1\n}\n");
            Write("BaseAllocationToInitX_Input/BaseCurrencyMapping.csv", "ETHUSD,ETH\nBTCUSD,USD\n");
            Write("BaseAllocationToInitX_Input/LeverageAndBtcSize.txt", "Leverage=4\nBtcSize=0.5\n");
            Write("BaseAllocationToInitX_Input/Allocation.csv", "Root\\ETHUSD_Leg\\Trader@Ex,5000\nRoot\\BTCUSD_Leg\\Trader@Ex,300\n");
            // The ETHUSD row maps to ETH at rate 2.5, so 5000 becomes 2000; the BTCUSD row maps to
            // USD at rate 1 and stays 300.
            Run("baseallocationtobasecurrencyinitx");
            var output = "BaseAllocationToInitX_Output/";
            Assert.Equal("Root\\ETHUSD_Leg\\Trader@Ex,2000\nRoot\\BTCUSD_Leg\\Trader@Ex,300\n", Read(output + "Allocation_BaseCurrency/Allocation_BaseCurrency.csv"));
            // 2000 / 4 * 0.5 * 1000000 and 300 / 4 * 0.5 * 1000000.
            Assert.Equal("ETH,250000000\nUSD,37500000\n", Read(output + "BorrowingTarget_BaseCurrency/BorrowingTarget_BaseCurrency.csv"));

            // A second run with less ETH lowers the current target; Max keeps the earlier one.
            Write("BaseAllocationToInitX_Input/Allocation.csv", "Root\\ETHUSD_Leg\\Trader@Ex,2500\nRoot\\BTCUSD_Leg\\Trader@Ex,600\n");
            Run("baseallocationtobasecurrencyinitx");
            // 2500 / 2.5 = 1000 gives 1000 / 4 * 0.5 * 1000000 = 125000000 for ETH, and 600 gives
            // 75000000 for USD.
            Assert.Equal("ETH,125000000\nUSD,75000000\n", Read(output + "BorrowingTarget_BaseCurrency/BorrowingTarget_BaseCurrency.csv"));
            // Max keeps the larger value per currency over runs: ETH keeps 250000000 from the
            // first run, USD takes 75000000 from the second.
            Assert.Equal("ETH,250000000\nUSD,75000000\n", Read(output + "BorrowingTarget_BaseCurrencyMax/BorrowingTarget_BaseCurrencyMax.csv"));

            // A third run, above the second but below the first, still keeps the first in Max.
            Write("BaseAllocationToInitX_Input/Allocation.csv", "Root\\ETHUSD_Leg\\Trader@Ex,3000\nRoot\\BTCUSD_Leg\\Trader@Ex,600\n");
            Run("baseallocationtobasecurrencyinitx");
            // 3000 / 2.5 = 1200 gives 150000000 for ETH, still under the 250000000 held in Max.
            Assert.Equal("ETH,250000000\nUSD,75000000\n", Read(output + "BorrowingTarget_BaseCurrencyMax/BorrowingTarget_BaseCurrencyMax.csv"));
        }

        [Fact]
        public void AddUpBorrowedCurrency()
        {
            Write("a.csv", "BTC,1.5\nETH,2\n");
            Write("b.csv", "BTC,0.5\n");
            Run("addupborrowedcurrency", "a.csv", "b.csv");
            // Amounts are summed per currency across the files: BTC 1.5 + 0.5 = 2, and ETH, found
            // only in a.csv, stays 2.
            Assert.Equal("BTC,2\nETH,2\n", Read("AggregatedCurrencySizeOutput/AggregatedCurrencySize.csv"));
        }

        [Fact]
        public void ExtractZip()
        {
            Write("zip/dir/f.txt", "hello");
            // The archive is made from the zip folder's content, so its entry is dir/f.txt and
            // extracting into out gives out/dir/f.txt.
            ZipFile.CreateFromDirectory(PathOf("zip"), PathOf("t.zip"));
            Run("extractzip", "t.zip", "out");
            Assert.Equal("hello", Read("out/dir/f.txt"));
        }

        [Fact]
        public void CheckTickDataWithinTolerance()
        {
            // Volume 1005 over a span of 1000 is off by 0.5%; a span under 100 is not checked.
            Write("ticks/ok.csv", "x,1,500,0\nx,1,505,1000\n");
            Write("ticks/short.csv", "x,1,500,0\nx,1,900,50\n");
            Run("checktickdata", "ticks");
            // The error file is still written but empty: ok.csv is within tolerance, and
            // short.csv, though far off in volume, is not checked.
            Assert.Equal("", Read("CheckingOutput/TickDataVolumeError.csv"));
        }

        [Theory]
        [InlineData("IndexOutOfRangeException")]
        [InlineData("GoodValue.Assert failed", "genemptydata", "20240303", "20240302")]
        [InlineData("GoodValue.Assert failed", "addupborrowedcurrency")]
        [InlineData("GoodValue.Assert failed", "extractzip", "t.zip")]
        public void ErrorsArePrinted(string expected, params string[] args)
        {
            // The cases pass no arguments at all, a start date after the end date, no files to add
            // up, and a zip with no target folder; the given text must appear in the output.
            Assert.Contains(expected, Run(args));
            // A failing command must leave the folder Work names empty, with no half-made outputs.
            Assert.Empty(Directory.GetFileSystemEntries(Work));
        }
    }
}
