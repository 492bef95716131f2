/*
 * Run process that appends ".raw" to a run's raw-file name when it has no dot, e.g. "sample01"
 * becomes "sample01.raw" while "sample01.mzML" is kept.
 */
namespace ProcessLayer.Pipeline.RunProcesses
{
	using Genesis.TransferObjects;
	using ProteomicsTransferObjects;
	using System;
	using System.Linq;

	public class AddRunFileExtension : AbstractRunProcess
	{
		internal override bool execute(ref LcRun run, int runNr)
		{
			if (run != null && !run.RawFileName.Contains('.'))
				run.RawFileName = run.RawFileName + ".raw";
			// Fails only if the step was aborted.
			return (!abortProcess);
		}

		public override void abort()
		{
			abortProcess = true;
		}

		public override string getName()
		{
			// An empty name with no broadcast keeps this step silent in progress output.
			return "";
		}

		public override bool allowBroadcast()
		{
			return false;
		}
	}
}
