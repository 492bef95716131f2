/*
 * Orders scan events by their first precursor selection's mass, then by RT on ties; each event
 * needs at least one precursor selection.
 */
using TELVOTRORawAPI;
using System.Collections.Generic;


namespace SearchEngineProcessLayer
{
    public class MassSort : IComparer<ScanEvent>
    {
        public int Compare(ScanEvent a, ScanEvent b)
        {
            int compare = a.PrecusorSelection[0].PrecursorMass.CompareTo(b.PrecusorSelection[0].PrecursorMass);
            if (compare == 0)
            {
                compare = a.RT.CompareTo(b.RT);
            }

            return compare;
        }
    }
}
