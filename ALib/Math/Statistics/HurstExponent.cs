using System.Collections.Generic;

namespace ALib.Math.Statistics
{
    /// <summary>
    /// Rescaled-range (R/S) estimate of the Hurst exponent: the slope of log mean R/S over log
    /// chunk size, for chunk sizes 8, 16, 32, ... up to the number of values.
    /// </summary>
    public class HurstExponent
    {
        const int _minChunkSize = 8;
        readonly List<double> _values = new List<double>();

        public void AddValue(double value)
        {
            _values.Add(value);
        }

        /// <summary>
        /// A slope needs two chunk sizes, so at least 16 values.
        /// </summary>
        public bool ReadyToCalculate
        {
            get { return _values.Count >= 2 * _minChunkSize; }
        }

        public double Calculate()
        {
            var logSizes = new List<double>();
            var logRescaledRanges = new List<double>();
            for (int size = _minChunkSize; size <= _values.Count; size *= 2)
            {
                double totalRescaledRange = 0.0;
                int chunks = 0;
                for (int start = 0; start + size <= _values.Count; start += size)
                {
                    var chunk = _values.GetRange(start, size);
                    var stat = new Statistic(chunk);
                    double cumulative = 0.0, max = 0.0, min = 0.0;
                    foreach (var value in chunk)
                    {
                        cumulative += value - stat.Mean;
                        max = System.Math.Max(max, cumulative);
                        min = System.Math.Min(min, cumulative);
                    }
                    // R/S uses the population deviation; a flat chunk has no range to rescale.
                    double deviation = stat.Stdev * System.Math.Sqrt((size - 1.0) / size);
                    if (deviation > 0)
                    {
                        totalRescaledRange += (max - min) / deviation;
                        chunks++;
                    }
                }
                if (chunks > 0)
                {
                    logSizes.Add(System.Math.Log(size));
                    logRescaledRanges.Add(System.Math.Log(totalRescaledRange / chunks));
                }
            }

            // Least-squares slope of log R/S over log size.
            var x = new Statistic(logSizes);
            var y = new Statistic(logRescaledRanges);
            double covariance = 0.0, variance = 0.0;
            for (int i = 0; i < logSizes.Count; i++)
            {
                covariance += (logSizes[i] - x.Mean) * (logRescaledRanges[i] - y.Mean);
                variance += (logSizes[i] - x.Mean) * (logSizes[i] - x.Mean);
            }
            return covariance / variance;
        }
    }
}
