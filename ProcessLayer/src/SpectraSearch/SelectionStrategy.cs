namespace ProcessLayer.SpectraSearch
{
    using PelbeRex.Stats;
    using System;


    public abstract class SelectionStrategy
    {
        /// <summary>
        /// A positive value replaces the caller's mass window; the default -1 leaves it dynamic.
        /// </summary>
        protected double fixedWindow = -1;
        public bool AllowDatapointRecovery = true;


        public SelectionStrategy()
        { }

        public void setFixedWindow(double fixedWindow)
        {
            this.fixedWindow = fixedWindow;
        }

        /// <summary>
        /// Moves to the lower bound of the valid mass window on which to conduct searchers
        /// </summary>
        /// <param name="values"></param>
        /// <param name="index"></param>
        /// <param name="q3"></param>
        /// <param name="massWindow"></param>
        /// <returns></returns>
        public int toWindowStart(double[,] values, int index, double q3, double massWindow)
        {
            if (index >= 0 && index < values.GetLength(1))
            {
                // Target is the lower edge of the window, q3 - massWindow, narrowed to float.
                double diff = (float)(q3 - massWindow);
                double runDiff = Math.Abs(values[0, index] - diff);
                // Walks up then down to the point nearest that edge; this assumes m/z grows along
                // the row so distances fall to one minimum.
                while (index < values.GetLength(1) - 1 && Math.Abs(values[0, index + 1] - diff) < runDiff)
                {
                    index++;
                    runDiff = Math.Abs(values[0, index] - diff);
                }
                while (index > 0 && Math.Abs(values[0, index - 1] - diff) < runDiff)
                {
                    index--;
                    runDiff = Math.Abs(values[0, index] - diff);
                }
                return index;
            }
            // An out-of-range start index gives -1.
            return -1;
        }

        /// <summary>
        /// Wraps doMzIndex, controls, whether a fixed or dynamic window size is to be used
        /// </summary>
        /// <param name="values"></param>
        /// <param name="index"></param>
        /// <param name="q3"></param>
        /// <param name="massWindow"></param>
        /// <returns></returns>
        public int getMZIndex(double[,] values, int index, double q3, double massWindow)
        {
            // An out-of-range index gives -1 without calling the strategy.
            if (index >= 0 && index < values.GetLength(1))
            {
                if (fixedWindow > 0)
                {
                    massWindow = fixedWindow;
                }

                return doGetMZIndex(values, index, q3, massWindow);
            }
            return -1;
        }

        /// <summary>
        /// Tries to optimize the location of q3, returns null if none applicable
        /// </summary>
        /// <param name="values"></param>
        /// <param name="index"></param>
        /// <param name="q3"></param>
        /// <param name="massWindow"></param>
        /// <returns></returns>
        public virtual MSDataPoint getDataPoint(double[,] values, int index, double q3, double massWindow)
        {
            int actualIndex = getMZIndex(values, index, q3, massWindow);
            if (actualIndex >= 0)
            {
                return new MSDataPoint(0, values[0, actualIndex], values[1, actualIndex]) { index = actualIndex};
            }
            // When no point lies in the window but the two neighbours straddle it, an intensity is
            // interpolated at q3 instead of giving up.
            if (AllowDatapointRecovery)
            {
                try
                {
                    // Requires the left point below the window and the right one above, i.e. an
                    // empty window between them.
                    if (values[0, index] < q3 - massWindow && index < values.GetLength(1) - 2 && values[0, index + 1] > q3 + massWindow)
                    {
                        double probableIntensity = Stats.newtonInterpolation(q3,  values[0, index], values[1, index], values[0, index + 1], values[1, index + 1]);
                        // Interpolated intensities of 10 or less are treated as no signal.
                        if (probableIntensity > 10)
                        {
                            // The returned point keeps the left neighbour's m/z, not q3.
                            return new MSDataPoint(0, values[0, index], probableIntensity) { index = index };
                        }
                    }
                } catch { }
            }
            return null;
        }

        protected abstract int doGetMZIndex(double[,] values, int index, double q3, double massWindow);
    }
}
