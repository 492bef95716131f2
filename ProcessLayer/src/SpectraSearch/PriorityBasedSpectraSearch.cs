/*
 * Assigns theoretical fragment ions to peaks of a binned MS2 spectrum and records the matches on
 * the spectrum. search looks up the nearest peak for each fragment within the ppm tolerance and
 * keeps only peaks above the noise threshold. When two fragments land on the same apex,
 * checkPriority decides which one keeps it. The surviving fragments are converted to the
 * transfer-object ion type and added to the spectrum, and also to its parent together with their
 * theoretical m/z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.Molecule;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.TransferObjects.BasicObjects;
using GenesisEnvironmentUtil;
using FragLib.TransferObjects;

namespace ProcessLayer.SpectraSearch
{
    public class PriorityBasedSpectraSearch
    {

        /// <summary>
        /// Lower values win in checkPriority: y ions beat b ions, and b ions beat untyped ones;
        /// types missing from the map score 0.
        /// </summary>
        private Dictionary<IonTypes, int> ionTypePriorityValue = new Dictionary<IonTypes, int>{ { IonTypes.Y, 1 },{ IonTypes.B, 2 }, { IonTypes.NONE, 3 }};
        private Dictionary<CommonLossTypes, int> lossTypePriorityValue = new Dictionary<CommonLossTypes, int>{{ CommonLossTypes.NONE, 1 }, { CommonLossTypes.AMMONIA, 2 }, { CommonLossTypes.WATER, 3 }, { CommonLossTypes.UNKNOWN, 4 }};

        public PriorityBasedSpectraSearch()
        { 
        }

        public void search(Genesis.TransferObjects.MS2Spectra ms2, double noiseThreshold, ref List<FragmentIon> sortedTheoreticalFragmentList, ref List<MSPeak> binnedSpectra)
        {
            double basePeakIntensity = getBaseIntensity(ref binnedSpectra);
            // hint persists across fragments and is passed by reference, so the finder's updates
            // carry over to the next lookup; start is reset for each fragment.
            int hint = -1;
            // Keyed by peak apex index, so each peak is credited to at most one fragment.
            Dictionary<int, FragmentIon> sortedIonsMap = new Dictionary<int, FragmentIon>();
            FragmentFinder fragFinder = new FragmentFinder(Util.FRAGMENT_DELTA_MZ_PPM_TOLERANCE);
            foreach (FragmentIon frag in sortedTheoreticalFragmentList)
            {
                int start = -1;
                MSPeak bestPeak = fragFinder.getPeakIndex(new NearestPeakStrategy(true), binnedSpectra, frag.Mz, ref hint, ref start);
                if (bestPeak != null && bestPeak.Intensity > noiseThreshold)
                {
                    // Measured values are written onto the input fragment before the priority
                    // check, so a fragment that loses its peak still keeps them.
                    frag.MeasuredMz = (float)bestPeak.ApexMZ;
                    frag.MeasuredIntensity = (float)(bestPeak.Intensity);
                    FragmentIon currIon;
                    
                    if(sortedIonsMap.TryGetValue(bestPeak.ApexIndex, out currIon))
                    {
                        sortedIonsMap[bestPeak.ApexIndex] = checkPriority(currIon, frag);
                    }else
                    {
                        sortedIonsMap[bestPeak.ApexIndex] = frag;
                    }
                }
            }
            // Each winning fragment becomes a transfer-object ion with its measured m/z and
            // intensity, and the parent receives the theoretical m/z under that ion's meta key.
            foreach (FragmentIon frag in sortedIonsMap.Values.ToList())
            {
                Genesis.TransferObjects.FragmentIon f = new Genesis.TransferObjects.FragmentIon(frag.LossType,frag.Type,frag.Position,(byte)frag.Charge);
                f.MeasuredMZ = frag.MeasuredMz;
                f.Intensity = frag.MeasuredIntensity;
                ms2.addFragment(f);
                ms2.getParent().addFragmentMetric(f.MetaKey,frag.Mz, true);
            }
          
        }

        /// <summary>
        /// Returns the highest non-NaN intensity, or 0 for a null or empty list or when no
        /// intensity is positive.
        /// </summary>
        private double getBaseIntensity(ref List<MSPeak> binnedSpectra)
        {
            double max = 0;
            if (binnedSpectra != null)
            {
                for (int i = 0; i < binnedSpectra.Count; i++)
                {
                    if(!double.IsNaN(binnedSpectra[i].Intensity)){
                        max = Math.Max(binnedSpectra[i].Intensity, max);
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Takes the same maximum over row 1 of a two-row array. It starts at 0, so a null array,
        /// NaN values or all non-positive intensities give 0.
        /// </summary>
        private double getBaseIntensity(ref double[,] binnedSpectra)
        {
            double max = 0;
            if (binnedSpectra != null)
            {
                for (int i = 0; i < binnedSpectra.GetLength(1); i++)
                {
                    if (binnedSpectra[1, i] > max)
                    {
                        max = binnedSpectra[1, i];
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Scores each ion as its type value plus 2 for any neutral loss and returns the lower
        /// score, with ties going to newIon. Example: a y ion with water loss scores 3 and a plain
        /// b ion scores 2, so the b ion wins; two plain y ions tie, and the newer one replaces the
        /// current one.
        /// </summary>
        public FragmentIon checkPriority(FragmentIon currIon, FragmentIon newIon)
        {
            int currValue = 0;
            int newValue = 0;
            ionTypePriorityValue.TryGetValue(currIon.Type, out currValue);
            ionTypePriorityValue.TryGetValue(newIon.Type, out newValue);
            if (currIon.LossType.CommonLossType != CommonLossTypes.NONE)
            {
                currValue += 2;
            }

            if (newIon.LossType.CommonLossType != CommonLossTypes.NONE)
            {
                newValue += 2;
            }

            //lower value is considered higher priority   
            if (currValue < newValue)
            {
                return currIon;
            }
            else
            {
                return newIon;
            }
        }

    }
}
