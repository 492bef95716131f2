using System;
using System.Collections.Generic;
using System.Linq;

namespace PelbeRex.Stats.Interpolation
{
    /// <summary>
    /// Tauscht den 2dimensionalen Array in eine sortierte Liste um.
    /// </summary>
    public class CubicSplineInterpolation : IInterpolationStrategy
    {
        /// <summary>
        /// Keyed by x, so duplicate x values keep only the last y.
        /// </summary>
        private SortedList<float, float> points = new SortedList<float, float>();
        private float[] y2;

        /// <summary>
        /// The bounds are rounded outward to whole numbers; startX can fall below the first data
        /// point.
        /// </summary>
        public float[,] interpolate(float[,] data, float gridSize, System.Random rand)
        {
            float endX = (float)Math.Ceiling(data[0, data.GetLength(1) - 1]);
            float startX = (float)Math.Floor(data[0, 0]);
            return interpolate(data, gridSize, startX, endX, rand);
        }

        /// <summary>
        /// Erstellt die sortierte Liste.
        /// </summary>
        /// <param name="data"></param>
        private void initialize(float[,] data)
        {
            points.Clear();
            for (int i = 0; i < data.GetLength(1); i++)
            {
                // Points from earlier calls were cleared above, so each call uses only its own
                // data set.
                points[data[0, i]] = data[1, i];
            }
        }

        /// <summary>
        /// Interpoliert den Graphen und berechnet die y-Werte für gegeben x-Werte im Intervall.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="gridSize"></param>
        /// <param name="startX"></param>
        /// <param name="endX"></param>
        /// <returns>den berechneten Graphen.</returns>
        public float[,] interpolate(float[,] data, float gridSize, float startX, float endX, System.Random rand)
        {
            //Initialisation
            y2 = null;
            initialize(data);
            int colcount = data.GetLength(1);
            List<KeyValuePair<float, float>> list = new List<KeyValuePair<float, float>>();
            if (float.IsNaN(endX))
            {
                endX = data[0, colcount - 1];
            }
            //Berechnen der Punkte
            for (float x = startX; x <= data[0, colcount - 1] && x <= endX; x += gridSize)
            {
                float y = interpolatePoint(x);
                // Values are clamped to at least 1.
                y = Math.Max(1, y);
                list.Add(new KeyValuePair<float, float>(x, y));
            }
            //Umwandlung in 2dimensionales Feld
            float[,] graph = new float[2, list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                graph[0, i] = list[i].Key;
                graph[1, i] = list[i].Value;
            }
            //Rückgabe des Feldes.
            return graph;
        }

        /// <summary>
        /// Konvertiert das 2.1 Matlab Programm.
        /// Only works if x is in argument x!
        /// </summary>
        /// <param name="x">der berechnete x-Wert!</param>
        /// <returns>der berechnete y-Wert!</returns>
        private float interpolatePoint(float x)
        {
            // y2 is reset at the start of each interpolate call, so the second derivatives are
            // built once per call.
            if (y2 == null)
            {
                PreCompute();
            }
            IList<float> keys = this.points.Keys;
            IList<float> values = this.points.Values;
            int n = values.Count;
            int lo = 0;
            int hi = n - 1;
            // Bisection finds the bracketing interval. x outside the data range extrapolates from
            // the end interval.
            while ((hi - lo) > 1)
            {
                int k = (hi + lo) >> 1;
                if (keys[k] > x)
                {
                    hi = k;
                }
                else
                {
                    lo = k;
                }
            }
            // Two equal keys would make h zero, but SortedList keys are unique.
            float h = keys[hi] - keys[lo];
            float a = (keys[hi] - x) / h;
            float b = (x - keys[lo]) / h;
            return (a * values[lo] + b * values[hi] + ((a * a * a - a) * y2[lo] + (b * b * b - b) * y2[hi]) * (h * h) / 6);
        }

        /// <summary>
        /// Berechent die y2 Werte vor.
        /// </summary>
        private void PreCompute()
        {
            // Natural spline: the second derivative is zero at both ends. Needs at least two
            // points.
            int n = points.Count;
            float[] u = new float[n];
            IList<float> keys = this.points.Keys;
            IList<float> values = this.points.Values;
            y2 = new float[n];
            u[0] = 0;
            y2[0] = 0;
            for (int i = 1; i < (n - 1); i++)
            {
                float h = keys[i + 1] - keys[i - 1];
                float aa = (keys[i] - keys[i - 1]) / h;
                float p = aa * y2[i - 1] + 2.0f;
                y2[i] = (aa - 1.0f) / p;
                float ee = (values[i + 1] - values[i]) / (keys[i + 1] - keys[i]) - (values[i] - values[i - 1]) / (keys[i] - keys[i - 1]);
                u[i] = (((6.0f * ee / h)) - aa * u[i - 1]) / p;
            }
            y2[n - 1] = 0;

            for (int k = (n - 2); k >= 0; k--)
            {
                y2[k] = y2[k] * y2[k + 1] + u[k];
            }
        }
    }
}
