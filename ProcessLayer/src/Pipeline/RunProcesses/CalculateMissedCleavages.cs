/*
 * For every precursor in a run, stores the missed-cleavage count as the number of TrypsinP
 * cleavage sites in its stripped sequence minus one.
 */
namespace ProcessLayer.Pipeline.RunProcesses
{
	using Genesis.TransferObjects;
	using FragLib.Digest;
    using GenesisEnvironmentUtil;

	public class CalculateMissedCleavages : AbstractRunProcess
	{
		internal override bool execute(ref LcRun run, int runNr)
		{
			AbstractEnzyme enzyme = new TrypsinP();
            foreach (Precursor prec in run)
			{
				// Abort is checked per precursor, so precursors already handled keep their new
				// values.
				if (abortProcess == true)
					break;
					
                // Example: if the enzyme reports 3 cleavage sites for a sequence, MissedCleavages
                // becomes 2.
                prec.PrecursorMeta.MissedCleavages = (byte) (enzyme.getNumberOfCleavageSites(prec.StrippedSequence, true) - 1);
			}

			return !abortProcess;
		}

		public override void abort()
		{
			abortProcess = true;
		}

		public override string getName()
		{
			return "Calculating Missed Cleavages...";
		}

		public override bool allowBroadcast()
		{
            return (int)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= -1;
		}
	}
}
