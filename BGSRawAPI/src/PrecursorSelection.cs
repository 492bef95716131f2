using ProteomicsTools.MSAlgorithms;

namespace BGSRawAPI
{
    /// <summary>
    /// The isolation window of a scan and the precursor chosen in it (neutral mass and charge;
    /// charge 0 while none is chosen).
    /// </summary>
    public class PrecursorSelection
    {
        public PrecursorSelection(double startMZ, double endMZ)
        {
            StartMZ = (float)startMZ;
            EndMZ = (float)endMZ;
        }

        public float StartMZ { get; private set; }

        public float EndMZ { get; private set; }

        public float PrecursorMass { get; set; }

        public ushort PrecursorCharge { get; set; }

        /// <summary>
        /// The m/z of the precursor; the window centre while no charge is chosen.
        /// </summary>
        public double PrecursorMZ
        {
            get { return PrecursorCharge == 0 ? KeyMZ : MSUtil.applyCharge(PrecursorMass, PrecursorCharge); }
        }

        /// <summary>
        /// The centre of the isolation window.
        /// </summary>
        public double KeyMZ
        {
            get { return ((double)StartMZ + EndMZ) / 2; }
        }
    }
}
