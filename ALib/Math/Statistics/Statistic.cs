using System.Collections.Generic;

namespace ALib.Math.Statistics
{
    /// <summary>
    /// Sum, mean and sample standard deviation (n-1) of a list of values. Sum is 0 for an empty
    /// list; Stdev needs at least two values.
    /// </summary>
    public class Statistic
    {
        public double Sum { get; private set; }
        public double Mean { get; private set; }
        public double Stdev { get; private set; }

        public Statistic(IList<double> values)
        {
            foreach (var value in values)
            {
                Sum += value;
            }
            Mean = Sum / values.Count;

            double squares = 0.0;
            foreach (var value in values)
            {
                squares += (value - Mean) * (value - Mean);
            }
            Stdev = System.Math.Sqrt(squares / (values.Count - 1));
        }
    }
}
