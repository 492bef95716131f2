/*
 * Copies the application name, the release name and the major, minor and build version tokens from
 * GenesisEnvironmentUtil.Util onto the experiment, without reading any other experiment data.
 */
using Digestion;
using EnvironmentVariables;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using MessageLoggerNS;
using ProcessLayer.AnalysisProperties;
using ProteomicsTransferObjects;
using System;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class GenerateSoftwareInfo : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            e.SoftwareName = GenesisEnvironmentUtil.Util.APPLICATIONNAME;
            e.SoftwareReleaseName = GenesisEnvironmentUtil.Util.RELEASENAME;
            // Its return value is unused; the call comes before the version tokens are read.
            GenesisEnvironmentUtil.Util.getFullExecuteableVersion(true);
            String majorVersion = null;
            String minorVersion = null;
            String build = null;
            GenesisEnvironmentUtil.Util.getVersionTokens(ref majorVersion, ref minorVersion, ref build);

            e.SoftareMajorReleaseVersion = majorVersion;
            e.SoftareMinorRelaseVersion = minorVersion;
            e.SoftwareBuild = build;
        }

        public override void abort()
        {
            // Nothing to stop, since execute only assigns properties.
            return;
        }

        public override String getName()
        {
            return "Generating software information";
        }

        public override bool allowBroadcast()
        {
            // True only when SOFTWAREVERSION, cast to Int64, is at least 6.
            return ((Int64)GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= 6);
        }
    }
}
