/*
 * Computes performance figures from daily pnl series: equity curves, per-period returns, Sharpe
 * ratio and volatility, a Hurst exponent and a Calmar ratio. Returns come either compounded from a
 * running equity, where each pnl is divided by the previous equity, or against a fixed capital,
 * where each pnl is divided by the same amount. The fixed-capital Sharpe and Hurst routines first
 * drop the leading run of zero pnl, so days before a series starts trading do not count. The file
 * helpers read the second column of an AggregatedPnlSeries.csv as pnl and return sentinel scores
 * when fewer than 50 values are nonzero.
 */
using ALib;
using ALib.Data.CSVOperation;
using ALib.Math.Statistics;
using System;
using System.Collections.Generic;
using System.IO;

namespace AllocationLab.Misc
{
    public class PnlSeriesAnalyser
    {
        #region 方法
        /// <summary>
        /// Builds a running equity by adding each pnl to the previous equity. For example,
        /// initEquity 100 and pnl [5, -3] give [100, 105, 102], or [105, 102] when
        /// includeInitEquity is false.
        /// </summary>
        public static List<double> GetEquityList(double initEquity, IList<double> pnlList, bool includeInitEquity)
        {
            GoodValue.AssertDouble(initEquity);
            GoodValue.Assert(initEquity > 0);
            GoodValue.Assert(pnlList != null && pnlList.Count > 0);
            List<double> ret = new List<double>();
            ret.Add(initEquity);
            for (int i = 0; i < pnlList.Count; i++)
            {
                ret.Add(ret[i] + pnlList[i]);
            }
            if (!includeInitEquity)
            {
                ret.RemoveAt(0);
            }
            return ret;
        }

        //Just calculates the return series by the pnl.

        public static List<double> GetReturnList(double initEquity, IList<double> pnlList)
        {
            // Compounded returns: each equity value is divided by the one before it, minus one.
            // With 100 and [5, -3] the equity is [100, 105, 102] and the returns are [0.05, about
            // -0.0286], one per pnl.
            GoodValue.AssertDouble(initEquity);
            GoodValue.Assert(initEquity > 0);
            List<double> equityList = GetEquityList(initEquity, pnlList, true);
            List<double> retList = new List<double>();
            for (int i = 1; i < equityList.Count; i++)
            {
                double ret = equityList[i] / equityList[i - 1] - 1;
                GoodValue.AssertDouble(ret);
                retList.Add(ret);
            }
            GoodValue.Assert(pnlList.Count == retList.Count);
            return retList;
        }

        /// <summary>
        /// Computes the same returns from a ready equity curve. It needs at least two values, each
        /// above zero, and yields one fewer return than inputs.
        /// </summary>
        public static List<double> GetReturnList(IList<double> equityList)
        {
            GoodValue.Assert(equityList != null && equityList.Count >= 2);
            List<double> retList = new List<double>();
            GoodValue.AssertDouble(equityList[0]);
            GoodValue.Assert(equityList[0] > 0);
            for (int i = 1; i < equityList.Count; i++)
            {
                GoodValue.AssertDouble(equityList[i]);
                GoodValue.Assert(equityList[i] > 0);
                double ret = equityList[i] / equityList[i - 1] - 1;
                GoodValue.AssertDouble(ret);
                retList.Add(ret);
            }
            GoodValue.Assert(equityList.Count == retList.Count + 1);
            return retList;
        }

        /// <summary>
        /// Simple returns against a fixed capital with no compounding: fixed 100 and pnl [5, -3]
        /// give [0.05, -0.03]. An empty pnl list gives an empty result.
        /// </summary>
        public static List<double> GetReturnList_FixedInitEquity(double fixedInitEquity, IList<double> pnlList)
        {
            GoodValue.AssertDouble(fixedInitEquity);
            GoodValue.Assert(fixedInitEquity > 0);
            List<double> retList = new List<double>();
            for (int i = 0; i < pnlList.Count; i++)
            {
                double ret = pnlList[i] / fixedInitEquity;
                GoodValue.AssertDouble(ret);
                retList.Add(ret);
            }
            return retList;
        }

        /// <summary>
        /// Calculates the Sharpe-ratio and Volatility independently.
        /// </summary>
        /// <param name="initEquity"></param>
        /// <param name="pnlList">要有多个pnl值，但是不能全都是0</param>
        /// <param name="sharpeRatio"></param>
        /// <param name="volatility"></param>
        public static void CalculateSharpeVolatility(double initEquity, IList<double> pnlList, out double sharpeRatio, out double volatility)
        {
            sharpeRatio = 0.0;
            volatility = 0.0;

            GoodValue.AssertDouble(initEquity);
            GoodValue.Assert(initEquity > 0);
            // With fewer than two pnl values both outputs stay 0. The Sharpe here is mean return
            // over its standard deviation per period, with no annualising and no risk-free rate. A
            // zero deviation yields Sharpe 0 instead of dividing by zero.
            if (pnlList.Count > 1)
            {
                List<double> retList = GetReturnList(initEquity, pnlList);
                Statistic stat = new Statistic(retList);
                volatility = stat.Stdev;
                if (volatility == 0)
                {
                    sharpeRatio = 0.0;
                }
                else
                {
                    sharpeRatio = stat.Mean / volatility;
                }
            }
            else
            {
                sharpeRatio = 0.0;
                volatility = 0.0;
            }
        }

        /// <summary>
        /// The equity-curve form has no short-series guard, so fewer than two equity values trip
        /// the assertion in GetReturnList.
        /// </summary>
        public static void CalculateSharpeVolatility(IList<double> equityList, out double sharpeRatio, out double volatility)
        {
            sharpeRatio = 0.0;
            volatility = 0.0;
            List<double> retList = GetReturnList(equityList);
            Statistic stat = new Statistic(retList);
            volatility = stat.Stdev;
            if (volatility == 0)
            {
                sharpeRatio = 0.0;
            }
            else
            {
                sharpeRatio = stat.Mean / volatility;
            }
        }

        public static void CalculateSharpeVolatility_FixedInitEquity(double fixedInitEquity, List<double> pnlList, out double sharpeRatio, out double volatility,bool removeZeroInPnl)
        {
            GoodValue.AssertDouble(fixedInitEquity);
            GoodValue.Assert(fixedInitEquity > 0);
            
            //skip the first 0
            var pnlList2 = new List<double>();
            // Leading zeros are always dropped; later zeros are dropped only when removeZeroInPnl
            // is true. For [0, 0, 2, 0, 4] this keeps [2, 0, 4], or [2, 4] with removal.
            bool fistNonZeroPnlMet = false;
            for (int i = 0; i < pnlList.Count; i++)
            {
                double pnl = pnlList[i];
                if (!fistNonZeroPnlMet)
                {
                    if (pnl != 0)
                        fistNonZeroPnlMet = true;
                }
                if (fistNonZeroPnlMet)
                {
                    if (removeZeroInPnl && pnl== 0)
                    {
                        
                    }
                    else
                    {
                        pnlList2.Add(pnl);
                    }
                }
            }
            
            // Pads with zeros up to two values so Statistic always gets at least two samples. An
            // empty or all-zero input becomes [0, 0].
            while (pnlList2.Count < 2)
            {
                //represents 0 input pnl
                pnlList2.Add(0);
            }

            Statistic stat = new Statistic(pnlList2);

            double dailypnlVol = stat.Stdev;
            if (dailypnlVol == 0)
            {
                sharpeRatio = 0.0;
            }
            else
            {
                // Mean over deviation of the raw pnl. Dividing both by fixedInitEquity would
                // cancel out, so the capital affects only the volatility.
                sharpeRatio = stat.Mean / dailypnlVol;
            }

            // Volatility is the pnl deviation as a fraction of the fixed capital; for example, a
            // deviation of 2 on capital 100 gives 0.02.
            volatility = dailypnlVol / fixedInitEquity;
        }

        /// <summary>
        /// Applies the same zero trimming and padding as the fixed-capital Sharpe before feeding
        /// the values to HurstExponent.
        /// </summary>
        public static void CalculateHurst(double fixedInitEquity, List<double> pnlList, out double hurst, bool removeZeroInPnl)
        {
            GoodValue.AssertDouble(fixedInitEquity);
            GoodValue.Assert(fixedInitEquity > 0);

            //skip the first 0
            var pnlList2 = new List<double>();
            bool fistNonZeroPnlMet = false;
            for (int i = 0; i < pnlList.Count; i++)
            {
                double pnl = pnlList[i];
                if (!fistNonZeroPnlMet)
                {
                    if (pnl != 0)
                        fistNonZeroPnlMet = true;
                }
                if (fistNonZeroPnlMet)
                {
                    if (removeZeroInPnl && pnl == 0)
                    {

                    }
                    else
                    {
                        pnlList2.Add(pnl);
                    }
                }
            }

            while (pnlList2.Count < 2)
            {
                //represents 0 input pnl
                pnlList2.Add(0);
            }


            var hurstHandle = new HurstExponent();
            foreach (var pnl in pnlList2)
            {
                hurstHandle.AddValue(pnl);
            }
            // When HurstExponent is not ready to calculate, 0.5 is returned as the result.
            if (hurstHandle.ReadyToCalculate)
            {
                hurst = hurstHandle.Calculate();
            }
            else
            {
                hurst = 0.5;
            }
        }

        /// <summary>
        /// Calmar ratio: annualised average pnl divided by the largest drop of cumulative pnl from
        /// its running peak.
        /// </summary>
        public static double CalculateCalmarRatio(List<double> pnlList)
        {
            Statistic stat = new Statistic(pnlList);
            double totalPnl = stat.Sum;

            double curPnl = 0;
            // The peak starts at 0, so a series that loses from the start counts its whole loss as
            // drawdown: [-3] gives a drawdown of 3.
            double maximumPnl = 0;
            double maximumDrawDown = 0;
            bool firstNonZeroSampleMet = false;
            int nNonZeroSamples = 0;
            int totalSamples = 0;
            for (int i = 0; i < pnlList.Count; i++)
            {
                double pnl = pnlList[i];
                curPnl += pnl;
                maximumPnl = Math.Max(maximumPnl, curPnl);
                double drawDown = maximumPnl - curPnl;
                maximumDrawDown = Math.Max(maximumDrawDown, drawDown);

                if (pnl != 0)
                {
                    nNonZeroSamples++;
                    firstNonZeroSampleMet = true;
                }
                if (firstNonZeroSampleMet)
                {
                    // totalSamples counts from the first nonzero pnl onward, including later
                    // zeros, so the average ignores idle days before trading begins.
                    totalSamples++;
                }
            }

            // -10000 marks too few nonzero samples (fewer than _minNonZeroSamples), and 10000
            // marks a series that never fell below its peak.
            double ret = -10000;
            if (nNonZeroSamples >= _minNonZeroSamples)
            {
                if (maximumDrawDown == 0)
                {
                    //no drawdown for in-sample!
                    ret = 10000;
                }
                else
                {
                    // Assumes 252 samples per year. For example, total pnl 100 over 200 samples
                    // gives 0.5 * 252 = 126, and a maximum drawdown of 42 then gives 3.
                    double annualAverage = (totalPnl / totalSamples) * 252.0;
                    ret = annualAverage / maximumDrawDown;
                }
            }
            GoodValue.AssertDouble(ret);
            return ret;
        }

        #region old version

        public static void CalculateSharpeVolatility_FixedInitEquity(double fixedInitEquity, List<double> pnlList, out double sharpeRatio, out double volatility)
        {
            // Keeps every zero that follows the first nonzero pnl.
            CalculateSharpeVolatility_FixedInitEquity(fixedInitEquity, pnlList, out sharpeRatio, out volatility,false);
        }

        #endregion

        #region help-function

        public static double GetSharpeFromAggregatedPnlFile(FileInfo aggregatedPnlFile)
        {
            // Reads each row's second column as pnl with no header skipped, so a non-numeric cell
            // throws. Returns -1000 when the series is not referable. The capital of 100 does not
            // change the Sharpe value.
            var rows = CSVEditor.Open(aggregatedPnlFile.FullName);
            var totalPnlList = new List<double>();
            for (var i = 0; i < rows.Count; i++)
            {
                totalPnlList.Add(double.Parse(rows[i][1]));
            }
            double sharpeRatio = -1000;
            double volatility;
            if (IsReferable(totalPnlList))
            {
                CalculateSharpeVolatility_FixedInitEquity(100.0, totalPnlList, out sharpeRatio, out volatility);
            }
            return sharpeRatio;
        }

        public static double GetCalmarFromAggregatedPnlFile(FileInfo aggregatedPnlFile)
        {
            var rows = CSVEditor.Open(aggregatedPnlFile.FullName);
            var totalPnlList = new List<double>();
            for (var i = 0; i < rows.Count; i++)
            {
                totalPnlList.Add(double.Parse(rows[i][1]));
            }
            double calmarRatio = -1000;
            // IsReferable uses the same nonzero count and threshold as CalculateCalmarRatio, so
            // that method's -10000 is not reached from here; -1000 is returned instead.
            if (IsReferable(totalPnlList))
            {
                calmarRatio = CalculateCalmarRatio(totalPnlList);
            }
            return calmarRatio;
        }

        public static bool IsReferable(List<double> pnlSeries)
        {
            // A series is referable with at least 50 nonzero pnl values, wherever they fall in the
            // series.
            return GetNumberOfNoneZeroPnl(pnlSeries) >= _minNonZeroSamples;
        }

        public static int GetNumberOfNoneZeroPnl(IList<double> pnlList)
        {
            int ret = 0;
            foreach (var pnl in pnlList)
            {
                if (pnl != 0)
                {
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Threshold shared by IsReferable and CalculateCalmarRatio.
        /// </summary>
        const int _minNonZeroSamples = 50; 

        #endregion
        #endregion
    }
}
