/*
 * Labels ticks by magnitude, so −5 and 5 both read "5.0". Magnitudes of 10000 and above use two
 * significant digits, so 12345 reads "1.2E+04".
 */
using System;

namespace ChartLib.CustomAxis
{
    public class MirroredAbsoluteAxesScale : ICustomAxisScale
    {

        public string getScaleValue(double originalValue)
        {
            double value = Math.Abs(originalValue);
            if (value < 10000)
            {
                return value.ToString("F1");
            }
            else
            {
                return value.ToString("G2");
            }
        }
    }
}
