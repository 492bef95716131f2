using System;
using System.Collections.Generic;
using System.Globalization;

namespace EnvironmentVariables
{
    /// <summary>
    /// Helpers shared by all parts of the program.
    /// </summary>
    public static class Util
    {
        private static readonly Random shuffleRandom = new Random();

        /// <summary>
        /// Parses a number whatever the machine's culture: both '.' and ',' are taken as the
        /// decimal separator. Throws a FormatException when the text is no number.
        /// </summary>
        public static double SafeParse(string s)
        {
            return double.Parse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Like SafeParse, but returns false instead of throwing. "NaN" only counts as a number
        /// when allowNaN is set.
        /// </summary>
        public static bool TrySafeParse(string s, bool allowNaN, out double value)
        {
            value = double.NaN;
            if (s == null)
            {
                return false;
            }
            double parsed;
            if (!double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                return false;
            }
            if (double.IsNaN(parsed) && !allowNaN)
            {
                return false;
            }
            value = parsed;
            return true;
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, Random rng = null)
        {
            Random r = rng ?? shuffleRandom;
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = r.Next(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
