/*
 * Labels an axis whose negative and positive halves are scaled separately. Each tick value is read
 * as a fraction (or a percentage), multiplied by that side's maximum, then formatted with one
 * decimal below 10000 and two significant digits from 10000 up.
 */
using System;

namespace ChartLib.CustomAxis
{
    public class MirroredRelativeAxisScale : ICustomAxisScale
    {
        private float maxPositive;
        private float maxNegative;
        private bool inPercent;

        /// <summary>
        /// maxPositive scales ticks above zero and maxNegative scales ticks below zero. With
        /// inPercent the tick values are divided by 100 first.
        /// </summary>
        public MirroredRelativeAxisScale(float maxPositive, float maxNegative, bool inPercent)
        {

            this.maxNegative = maxNegative;
            this.maxPositive = maxPositive;
            this.inPercent = inPercent;
        }
        public string getScaleValue(double originalValue)
        {
            double value = calculateScaledValue(originalValue);
            if (value < 10000)
            {
                return value.ToString("F1");
            }
            else
            {
                return value.ToString("G2");
            }
        }
        /*
         * Calculates the scaled value
         */
        public double calculateScaledValue(double originalValue){

            double ret = originalValue;
            if (originalValue < 0)
            {
                // For example, inPercent true, maxNegative 200 and a tick of −50 give 50 / 100 ×
                // 200 = 100. A tick of exactly 0 skips both branches and is returned as 0.
                ret = (Math.Abs(originalValue) / (inPercent ? 100 : 1)) *maxNegative;
            }
            else if (originalValue > 0)
            {
                ret = (Math.Abs(originalValue) / (inPercent ? 100 : 1)) * this.maxPositive;
            }
            return ret;
        }

        public float MaxPositive
        {
            get
            {
                return this.maxPositive;
            }
        }

        public float MaxNegative
        {
            get
            {
                return this.maxNegative;
            }
        }
    }
}
