/*
 * Reads daily PnL series from each subfolder of a root directory, lines them up on one shared date
 * axis, and writes an allocation config and a combined portfolio CSV.
 * AllocationWithTargetVolatility runs the steps in order. GetPnlSeriesOfSubFolder loads and labels
 * each subfolder's series through GetPnlList, GetTimeSeries and GetPnlCurverName.
 * SavePortfolioAllocationFile_SharpeFiltering writes Allocation.txt with a weight of "1" for each
 * curve. GetPortfolioPnlSeries sums the curves and annualizes the result. The "#Scaler" entry is
 * then rewritten from that portfolio volatility, so Allocation.txt has to exist before that last
 * step.
 */
using ALib;
using ALib.Data;
using ALib.Data.CSVOperation;
using ALib.Data.IO;
using ALib.Math.Statistics;
using System;
using System.Collections.Generic;
using System.IO;

namespace AllocationLab.Misc
{
    public class HelperGenPortfolio
    {


        /// <summary>
        /// Only dates in the inclusive range [portfolioStartDate, portfolioEndDate] are kept, and
        /// the PnL values are read as amounts against initEquity. The scaler written at the end is
        /// 0.12 divided by the annualized portfolio volatility, so a volatility of 0.24 gives 0.5.
        /// </summary>
        public static void AllocationWithTargetVolatility(string inputPath, double initEquity, int portfolioStartDate, int portfolioEndDate)
        {
            // The start date must be strictly before the end date.
            GoodValue.Assert(portfolioStartDate < portfolioEndDate);
            DirectoryInfo rootDI = new DirectoryInfo(inputPath);

            string startDate, endDate;
            List<double> xSeries;
            List<int> xSeriesDate;
            Dictionary<string, List<double>> ySeriesList;
            GetPnlSeriesOfSubFolder(rootDI, initEquity, portfolioStartDate, portfolioEndDate, out startDate, out endDate, out xSeries, out xSeriesDate, out ySeriesList);

            // Writes "1" as the starting weight for each curve and for "#Scaler". The scaler value
            // is replaced further below.
            SavePortfolioAllocationFile_SharpeFiltering(rootDI, xSeries, ySeriesList, 100.0);

            double portfolioVolatility;

            Dictionary<string, List<double>> portfolioTS = GetPortfolioPnlSeries(xSeries, ySeriesList, initEquity, out portfolioVolatility);
            foreach (KeyValuePair<string, List<double>> kv in portfolioTS)
            {
                // Only the summed series is keyed with a leading "*" by GetPortfolioPnlSeries, so
                // this picks it out from the per-trader curves.
                if (kv.Key.StartsWith("*"))
                {
                    List<string[]> rows = new List<string[]>();
                    // xSeries and xSeriesDate have the same length, so each row pairs a date with
                    // the portfolio PnL at the same index.
                    for (int j = 0; j < xSeries.Count; j++)
                        rows.Add(new string[] { xSeriesDate[j].ToString(), kv.Value[j].ToString() });

                    CSVEditor.Save(rows, rootDI.FullName + "/#Portfolio.csv");
                }
            }

            Configuration cfg = new Configuration(Path.Combine(inputPath, "Allocation.txt"));
            // Example: a portfolio volatility of 0.08 gives a scaler of 1.5.
            cfg.ResetAttribute("#Scaler", (0.12 / portfolioVolatility).ToString());
            cfg.Save();
        }

        /// <summary>
        /// Merges every subfolder's filtered series into a map from date to curve name to PnL, then
        /// flattens it. The result is one x index and one date per distinct date, plus one
        /// equal-length y list per curve.
        /// </summary>
        private static void GetPnlSeriesOfSubFolder(DirectoryInfo di, double initEquity, int filterStartDate, int filterEndDate,
            out string startDate, out string endDate, out List<double> xSeries, out List<int> xSeriesDate, out Dictionary<string, List<double>> ySeriesList)
        {
            DirectoryInfo[] subDis = di.GetDirectories();
            // Date keys are kept sorted, so the merged dates come out in ascending order.
            SortedList<int, SortedList<string, double>> totalTimeSeries = new SortedList<int, SortedList<string, double>>();
            List<string> totalPnlCurveNames = new List<string>();

            foreach (DirectoryInfo subDi in subDis)
            {
                SortedList<int, double> subPnlList = GetPnlList(subDi.FullName + "/AggregatedPnlSeries.csv", filterStartDate, filterEndDate);

                string pnlCurveName = GetPnlCurverName(initEquity, subDi.Name, subPnlList);
                // Curve names are kept in the order they are first seen. Two subfolders that
                // produce the same label share one curve.
                if (!totalPnlCurveNames.Contains(pnlCurveName))
                    totalPnlCurveNames.Add(pnlCurveName);

                for (int i = 0; i < subPnlList.Count; i++)
                {
                    int pnlDate = subPnlList.Keys[i];
                    double pnl = subPnlList.Values[i];
                    if (!totalTimeSeries.ContainsKey(pnlDate))
                        totalTimeSeries.Add(pnlDate, new SortedList<string, double>());
                    if (!totalTimeSeries[pnlDate].ContainsKey(pnlCurveName))
                        totalTimeSeries[pnlDate].Add(pnlCurveName, 0.0);

                    // If two subfolders share a label and a date, the later subfolder's value
                    // replaces the earlier one.
                    totalTimeSeries[pnlDate][pnlCurveName] = pnl;
                }

            }

            // These are the default values returned when no subfolder has any data in the range.
            startDate = "00010101";
            endDate = "00010102";
            xSeries = new List<double>();
            xSeriesDate = new List<int>();
            ySeriesList = new Dictionary<string, List<double>>();
            if (totalTimeSeries.Count == 0)
                return;

            startDate = totalTimeSeries.Keys[0].ToString();
            endDate = totalTimeSeries.Keys[totalTimeSeries.Count - 1].ToString();
            for (int i = 0; i < totalTimeSeries.Count; i++)
            {
                int pnlDate = totalTimeSeries.Keys[i];

                // The x value is the position on the merged axis, not the date itself.
                xSeries.Add(i);
                xSeriesDate.Add(pnlDate);
                foreach (string pnlCurveName in totalPnlCurveNames)
                {
                    if (!ySeriesList.ContainsKey(pnlCurveName))
                        ySeriesList.Add(pnlCurveName, new List<double>());

                    // A curve with no entry on a date gets 0. Example: curve A has dates d1 and
                    // d2, curve B has d2 and d3; then A becomes [a1, a2, 0] and B becomes [0, b2,
                    // b3].
                    double pnl = 0.0;
                    if (totalTimeSeries[pnlDate].ContainsKey(pnlCurveName))
                        pnl = totalTimeSeries[pnlDate][pnlCurveName];

                    ySeriesList[pnlCurveName].Add(pnl);
                }
            }
        }

        private static void SavePortfolioAllocationFile_SharpeFiltering(DirectoryInfo outputDir, List<double> xSeries, Dictionary<string, List<double>> ySeriesList, double initEquity)
        {
            // Allocation.txt is first written from an empty list of lines, then opened as a
            // configuration.
            FilesIO.ToOneFile(new List<string>(), new FileInfo(outputDir.FullName + "/Allocation.txt"));
            Configuration cfg = new Configuration(outputDir.FullName + "/Allocation.txt");

            foreach (KeyValuePair<string, List<double>> kv in ySeriesList)
            {
                double sharpe, vol;
                PnlSeriesAnalyser.CalculateSharpeVolatility_FixedInitEquity(initEquity, kv.Value, out sharpe, out vol);

                int nonZeroPnlNumber = 0;
                foreach (double p in kv.Value)
                {
                    if (p != 0.0)
                        nonZeroPnlNumber++;
                }
                // The key is the part of the label before '$' with the escaping undone. Example:
                // "a\_b$Sharpe=…" becomes "a_b", the subfolder name.
                cfg.AddAttribute(ToOriginalString(kv.Key.Split('$')[0]), "1");
            }
            cfg.AddAttribute("#Scaler", "1");

            cfg.Save();
        }

        private static string ToMatlabString(string originalString)
        {
            // Puts a backslash in front of underscores and carets. Example: "x_y^2" becomes
            // "x\_y\^2".
            string matlabString = originalString.Replace("_", "\\_").Replace("^", "\\^");
            return matlabString;
        }

        private static string ToOriginalString(string matlabString)
        {
            // Undoes the escaping done by ToMatlabString.
            string originalString = matlabString.Replace("\\_", "_").Replace("\\^", "^");
            return originalString;
        }

        /// <summary>
        /// Reads column 1 of the file and keeps only dates inside the inclusive range.
        /// </summary>
        private static SortedList<int, double> GetPnlList(string pnlFileName, int filterStartDate, int filterEndDate)
        {
            SortedList<int, double> pnlList = GetTimeSeries(pnlFileName, 1);
            // Leading zeros are removed over the whole file before the date filter runs. Zeros
            // that come after the first nonzero value stay.
            while (pnlList.Count > 0 && pnlList.Values[0] == 0.0)
                pnlList.RemoveAt(0);  //the top zero records are removed. Sometimes, there are much zero at the beginning

            // Going backwards means RemoveAt never shifts an index that has not been visited yet.
            for (int index = pnlList.Count - 1; index >= 0; index--)
            {
                int pnlDate = pnlList.Keys[index];
                if (filterStartDate > pnlDate || pnlDate > filterEndDate)
                    pnlList.RemoveAt(index);
            }

            return pnlList;
        }

        /// <summary>
        /// Copies each curve and adds it index by index into a running total. Each curve must be no
        /// longer than xSeries. The total's annualized volatility comes back through the out
        /// parameter.
        /// </summary>
        private static Dictionary<string, List<double>> GetPortfolioPnlSeries(List<double> xSeries, Dictionary<string, List<double>> ySeriesList, double initEquity, out double portfolioVolatility)
        {
            Dictionary<string, List<double>> portfolioYSeries = new Dictionary<string, List<double>>();
            List<double> totalPortfolio = new List<double>();
            for (int i = 0; i < xSeries.Count; i++)
                totalPortfolio.Add(0.0);

            foreach (KeyValuePair<string, List<double>> kv in ySeriesList)
            {
                string pnlCurveName = kv.Key;
                portfolioYSeries.Add(pnlCurveName, new List<double>());
                List<double> portfolioYSeries_perPnl = portfolioYSeries[pnlCurveName];
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    portfolioYSeries_perPnl.Add(kv.Value[i]);
                    totalPortfolio[i] += kv.Value[i];
                }
            }
            double sharpe = 0.0;
            double vol = 0.0;
            PnlSeriesAnalyser.CalculateSharpeVolatility_FixedInitEquity(initEquity, totalPortfolio, out sharpe, out vol);
            // Multiplying by √252 (about 15.87) turns daily figures into yearly ones, so a daily
            // volatility of 0.01 becomes about 0.159.
            sharpe *= Math.Sqrt(252);
            vol *= Math.Sqrt(252);
            // The leading "*" in this key is what the caller looks for.
            portfolioYSeries.Add(string.Format("* Portfolio,Sharpe={0:0.000}, Volatility={1:0.000}, 0.15/V={2:0.000}, 0.12/V={3:0.000}", sharpe, vol, 0.15 / vol, 0.12 / vol), totalPortfolio);
            portfolioVolatility = vol;
            return portfolioYSeries;
        }

        private static SortedList<int, double> GetTimeSeries(string timeSeriesFileName, int columnIndex)
        {
            List<string[]> rows = CSVEditor.Open(timeSeriesFileName);
            SortedList<int, double> days = new SortedList<int, double>();
            for (int i = 0; i < rows.Count; i++)
            {
                try
                {
                    // The date is the part of the first field before any space. The catch skips
                    // rows that fail to parse, such as headers, short rows, and dates already
                    // added, so the first row for a date wins.
                    days.Add(int.Parse(rows[i][0].Split(' ')[0]), double.Parse(rows[i][columnIndex]));
                }
                catch (Exception)
                { }
            }
            return days;
        }

        /// <summary>
        /// Builds the curve label: the escaped trader name, then '$', then Sharpe, volatility and
        /// the 0.15/V and 0.12/V ratios, all annualized and worked out from the date-filtered
        /// series.
        /// </summary>
        private static string GetPnlCurverName(double initEquity, string traderName, SortedList<int, double> pnlList)
        {
            List<double> totalPnlOfLast = new List<double>();
            foreach (KeyValuePair<int, double> kv in pnlList)
                totalPnlOfLast.Add(kv.Value);
            double sharpe = 0.0;
            double vol = 0.0;
            PnlSeriesAnalyser.CalculateSharpeVolatility_FixedInitEquity(initEquity, totalPnlOfLast, out sharpe, out vol);
            sharpe *= Math.Sqrt(252);
            vol *= Math.Sqrt(252);
            string pnlCurveName = string.Format("{0}$Sharpe={1:0.000},Volatility={2:0.000},0.15/V={3:0.000},0.12/V={4:0.000}", ToMatlabString(traderName), sharpe, vol, 0.15 / vol, 0.12 / vol);
            return pnlCurveName;
        }

    }
}
