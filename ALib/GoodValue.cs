using System;

namespace ALib
{
    /// <summary>
    /// Checks that stop a job at the first bad value instead of letting it run on.
    /// </summary>
    public class GoodValue
    {
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new Exception("GoodValue.Assert failed");
            }
        }

        /// <summary>
        /// Throws on NaN or an infinity.
        /// </summary>
        public static void AssertDouble(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new Exception("GoodValue.AssertDouble failed: " + value);
            }
        }
    }
}
