/*
 * Checks the static PnlSeriesAnalyser figures on short series worked by hand: equity and return
 * lists, Sharpe and volatility with compounding or fixed capital, the Hurst exponent, the Calmar
 * ratio, and the Sharpe and Calmar read from an AggregatedPnlSeries.csv file. Floating results are
 * compared to 12 decimal places.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AllocationLab.Misc;
using Xunit;

namespace AllocationLab.Misc.Tests
{
    public class PnlSeriesAnalyserTests : WorkingFolderTest
    {
        [Fact]
        public void EquityAndReturnSeries()
        {
            var pnl = new List<double> { 5, -3 };
            // With true the starting equity leads the list; with false only the equity after each
            // day is kept.
            Assert.Equal(new List<double> { 100, 105, 102 }, PnlSeriesAnalyser.GetEquityList(100, pnl, true));
            Assert.Equal(new List<double> { 105, 102 }, PnlSeriesAnalyser.GetEquityList(100, pnl, false));

            // Compounding: 105/100-1 and 102/105-1 = -1/35, the same from pnl or from equity.
            var compounding = PnlSeriesAnalyser.GetReturnList(100, pnl);
            Assert.Equal(new[] { 0.05, Math.Round(-1.0 / 35, 12) }, compounding.Select(r => Math.Round(r, 12)));
            Assert.Equal(compounding, PnlSeriesAnalyser.GetReturnList(new List<double> { 100, 105, 102 }));
            // With fixed capital each pnl is divided by the starting 100: 5 / 100 and -3 / 100.
            Assert.Equal(new[] { 0.05, -0.03 }, PnlSeriesAnalyser.GetReturnList_FixedInitEquity(100, pnl).Select(r => Math.Round(r, 12)));
        }

        [Fact]
        public void SharpeAndVolatility()
        {
            double sharpe, volatility;
            // Returns 0.05 and -1/35: mean 3/280, stdev 11/140/sqrt(2), Sharpe 3*sqrt(2)/22.
            PnlSeriesAnalyser.CalculateSharpeVolatility(100, new List<double> { 5, -3 }, out sharpe, out volatility);
            Assert.Equal(3 * Math.Sqrt(2) / 22, sharpe, 12);
            // Neither figure is annualised: volatility is the plain stdev of the returns and
            // Sharpe the mean over it.
            Assert.Equal(11.0 / 140 / Math.Sqrt(2), volatility, 12);
            PnlSeriesAnalyser.CalculateSharpeVolatility(new List<double> { 100, 105, 102 }, out sharpe, out volatility);
            Assert.Equal(3 * Math.Sqrt(2) / 22, sharpe, 12);

            // Fixed capital: the leading zero is dropped, leaving 5, -3, 0 (mean 2/3, stdev 7/sqrt(3)).
            var pnl = new List<double> { 0, 5, -3, 0 };
            PnlSeriesAnalyser.CalculateSharpeVolatility_FixedInitEquity(100, pnl, out sharpe, out volatility);
            Assert.Equal(2 * Math.Sqrt(3) / 21, sharpe, 12);
            // Volatility is the pnl stdev over the starting equity 100, and Sharpe is (2/3) /
            // (7/sqrt(3)) = 2*sqrt(3)/21.
            Assert.Equal(7 / Math.Sqrt(3) / 100, volatility, 12);
            // Without zero days: 5, -3 (mean 1, stdev 4*sqrt(2)).
            PnlSeriesAnalyser.CalculateSharpeVolatility_FixedInitEquity(100, pnl, out sharpe, out volatility, true);
            Assert.Equal(Math.Sqrt(2) / 8, sharpe, 12);
            Assert.Equal(4 * Math.Sqrt(2) / 100, volatility, 12);

            // An all-zero series must give 0 for both figures.
            PnlSeriesAnalyser.CalculateSharpeVolatility_FixedInitEquity(100, new List<double> { 0, 0, 0 }, out sharpe, out volatility);
            Assert.Equal(0, sharpe);
            Assert.Equal(0, volatility);
        }

        [Fact]
        public void Hurst()
        {
            double hurst;
            // Fifteen values are one short of two chunks of 8; this flat series must give 0.5.
            PnlSeriesAnalyser.CalculateHurst(100, Enumerable.Repeat(1.0, 15).ToList(), out hurst, false);
            Assert.Equal(0.5, hurst);

            // Chunks of 8: R/S 1 (alternating) and 4 (four up, four down), mean 2.5; the whole
            // series: R/S 4. The slope over log 8 and log 16 is log2(4 / 2.5).
            var pnl = new List<double> { 1, -1, 1, -1, 1, -1, 1, -1, 1, 1, 1, 1, -1, -1, -1, -1 };
            PnlSeriesAnalyser.CalculateHurst(100, pnl, out hurst, false);
            Assert.Equal(Math.Log(1.6, 2), hurst, 12);
        }

        [Fact]
        public void CalmarRatio()
        {
            // Three idle days, then +30, -20 (drawdown 20) and 48 days of 1.875: a total of 100
            // over 50 active days gives (100 / 50 * 252) / 20 = 25.2.
            var pnl = new List<double> { 0, 0, 0, 30, -20 };
            pnl.AddRange(Enumerable.Repeat(1.875, 48));
            Assert.Equal(25.2, PnlSeriesAnalyser.CalculateCalmarRatio(pnl), 12);

            // Fifty days of steady gain with no drawdown give 10000, while the same run over 49
            // days gives -10000, so the count of days decides the outcome.
            Assert.Equal(10000, PnlSeriesAnalyser.CalculateCalmarRatio(Enumerable.Repeat(1.0, 50).ToList()));
            Assert.Equal(-10000, PnlSeriesAnalyser.CalculateCalmarRatio(Enumerable.Repeat(1.0, 49).ToList()));
        }

        [Fact]
        public void SharpeAndCalmarFromAggregatedPnlFile()
        {
            // 50 days alternating 3 and -1: mean 1, stdev sqrt(200/49), drawdown 1, Calmar 252.
            Write("AggregatedPnlSeries.csv", string.Concat(Enumerable.Range(0, 50).Select(i => (20240101 + i) + "," + (i % 2 == 0 ? 3 : -1) + "\n")));
            var file = new FileInfo(PathOf("AggregatedPnlSeries.csv"));
            // Sample stdev: 50 squared deviations of 4 sum to 200, over 49, so Sharpe is 1 /
            // sqrt(200/49) = 7/sqrt(200), not annualised.
            Assert.Equal(7 / Math.Sqrt(200), PnlSeriesAnalyser.GetSharpeFromAggregatedPnlFile(file), 12);
            // The total of 50 over 50 days is 1 a day, and 1 * 252 / drawdown 1 = 252.
            Assert.Equal(252, PnlSeriesAnalyser.GetCalmarFromAggregatedPnlFile(file), 12);

            Write("AggregatedPnlSeries.csv", string.Concat(Enumerable.Range(0, 49).Select(i => (20240101 + i) + ",1\n")) + "20240301,0\n");
            // With forty-nine days of 1 and one day of 0, both readers return -1000.
            Assert.Equal(-1000, PnlSeriesAnalyser.GetSharpeFromAggregatedPnlFile(file));
            Assert.Equal(-1000, PnlSeriesAnalyser.GetCalmarFromAggregatedPnlFile(file));
        }
    }
}
