using System;

namespace Core.Extensions
{
    public static class IntExtension
    {
        /// <summary>
        /// Converts the numeric value to its equivalent string representation.
        /// </summary>
        /// <param name="nr">This int.</param>
        /// <param name="paddingZeroes">Specifies the minimum number of digits desired in the result string.</param>
        /// <returns>the current instance with paddingZeroes number of zeroes.</returns>
        public static string ToString(this int nr, int paddingZeroes)
        {
            return nr.ToString("D" + paddingZeroes);
        }
    }

    public static class TimeSpanExtension
    {
        /// <summary>
        /// For example 1 h 2 min 5 s gives "01:02:05", and 2 min 5 s gives "02:05"; days are
        /// dropped.
        /// </summary>
        public static string ToStringCustom(this TimeSpan ts)
        {
            var str = string.Format("{0}:{1}", IntExtension.ToString(ts.Minutes, 2), IntExtension.ToString(ts.Seconds, 2));

            if (ts.Hours == 0)
                return str;
            return IntExtension.ToString(ts.Hours, 2) + ":" + str;
        }
    }
}
