/*
 * Resamples a curve stored as a 2 x n array, with ascending x in row 0 and y in row 1, onto a
 * regular grid from startX up to but not including endX. Inside the data range each value comes
 * from Stats.newtonInterpolation on the bracketing pair of points, and outside it a random value
 * is used. The data needs at least two columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace PelbeRex.Stats.Interpolation
{
    public class LinearInterpolationStrategy : IInterpolationStrategy
    {
        /// <summary>
        /// this linear interpolator is BASED on evenly distributed values over the interval (Evenly Spaced Interpolation Strategy)
        /// </summary>
        public float[,] interpolate(float[,] data, float gridSize, System.Random rand)
        {
            float endX = data[0, (data.GetLength(1)) - 1];
            float startX = data[0, 0];
            return interpolate(data, gridSize, startX, endX, rand);
        }

        public float[,] interpolate(float[,] data, float gridSize, float startX, float endX, System.Random rand)
        {
            //diverse considerations
            gridSize = (float)Math.Max(gridSize, 0.00001);
            int colcount = data.GetLength(1);
            List<KeyValuePair<float, float>> output = new List<KeyValuePair<float, float>>();
            if (float.IsNaN(endX))
            {
                endX = data[0, colcount - 1];
            }


            // Both cur and the segment indices only move forward, and gridSize was floored at
            // 0.00001 above, so the loop always advances; x = {0, 2, 4}, grid 1, start 0, end 4
            // yields x = 0, 1, 2, 3.
            float cur = startX;
            int i1 = 0;
            int i2 = 1;
            while (cur < endX)
            {
                if (cur >= data[0, i1] && cur <= data[0, i2])
                {
                    float finalvalue = Stats.newtonInterpolation(cur, data[0, i1], data[1, i1], data[0, i2], data[1, i2]);
                    output.Add(new KeyValuePair<float, float>(cur, finalvalue));
                    cur += gridSize;
                }
                else if (cur < data[0, 0] || cur > data[0, data.GetLength(1) - 1])
                {
                    // Outside the data's x range the value is drawn from [1, 10); this happens
                    // only when startX or endX lies beyond the data.
                    double val = (rand.NextDouble() * 9.0) + 1;

                    output.Add(new KeyValuePair<float, float>(cur, (float)val));
                    cur += gridSize;
                }
                else
                {
                    // cur is in range but past x[i2], so the segment moves right without emitting
                    // a point; the range check above keeps i2 from passing the last column.
                    i1++;
                    i2++;
                }
            }



            //go back to simple array
            float[,] graph = new float[2, output.Count];
            for (int i = 0; i < output.Count; i++)
            {
                graph[0, i] = output[i].Key;
                graph[1, i] = output[i].Value;
            }
            return graph;
        }
    }
}
