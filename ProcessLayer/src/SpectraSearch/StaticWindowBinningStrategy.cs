/*
 * Merges a two-row spectrum, with m/z in row 0 and intensity in row 1, into fixed-width bins. Each
 * bin is opened by the first positive-intensity point outside the current bin and sums the
 * intensities that follow until the next bin opens.
 */
using System;

namespace ProcessLayer.SpectraSearch
{
    public class StaticWindowBinningStrategy : ABinningStrategy
    {
        private double binSize;
        public StaticWindowBinningStrategy(double binSize)
        {
            this.binSize = binSize;
        }
        public override double[,] createBins(double[,] spectra)
        {
            double[,] bins = new double[2,Math.Max(1, spectra.GetLength(1))];
            double prevMz = Double.MaxValue;
            double currMz = Double.MinValue;
            // prevMz and currMz start inverted so the first point always falls outside and opens a
            // bin; skipFirst stops that opening from flushing an empty bin.
            bool skipFirst = true;
            double currIntensity = 0;
            int j = 0;

            for (int i = 0; i < spectra.GetLength(1); i++)
            {
                //group all intensities within the concurrent range
                if ((spectra[0,i] > currMz) || (spectra[0,i] < prevMz))
                {
                    if (spectra[1, i] > 0)  //ignore intensities of zero
                    {
                        if (skipFirst) //this avoids a lot of if statements
                            skipFirst = false;
                        else
                        {
                            bins[1, j] = currIntensity;
                            currIntensity = 0;
                            j++;
                        }
                        prevMz = spectra[0, i];
                        currMz = prevMz + binSize;
                        // Example: binSize 1 with points at 100 (5), 100.4 (3) and 101.2 (2) gives
                        // bins centered at 100.5 with 8 and at 101.7 with 2.
                        bins[0, j] = (prevMz + currMz) / 2;  
                    }
                }
                // Points before the first positive one, and zero-intensity points outside the
                // range, still add to the current bin.
                currIntensity += spectra[1, i];
            }
            bins[1, j] = currIntensity;
            // An empty spectrum still returns one bin (0, 0), since bins always has at least one
            // column.
            double[,] truncatedBins = new double[2,j+1];
            Buffer.BlockCopy(bins, 0, truncatedBins, 0, sizeof(double) * (j + 1));
            Buffer.BlockCopy(bins,bins.GetLength(1)*sizeof(double),truncatedBins, truncatedBins.GetLength(1)*sizeof(double), (j + 1)*sizeof(double));
            return truncatedBins;
        }
    }
}
