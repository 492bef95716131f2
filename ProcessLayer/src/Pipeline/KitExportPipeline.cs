/*
 * Pipeline with a single post-step that writes the experiment to a kit file as a spectra library,
 * stamped with the full executable version.
 */
namespace ProcessLayer.Pipeline
{
    using KitFilePackageManagement;
    using Genesis.TransferObjects;
    using ProcessLayer.Pipeline.ExperimentProcesses;
    using System.IO;
    using GenesisEnvironmentUtil;

    public class KitExportPipeline : AbstractPipeline
    {
        public KitExportPipeline(Experiment exp, string kitPath) : base(exp)
        {
            // Only the folder and the base name of kitPath, without its extension, reach
            // FinalizeKitFile.
            base.addPostProcess(new FinalizeKitFile(Util.getFullExecuteableVersion(true), LibraryGenerationType.SpectraLibrary, null, Path.GetDirectoryName(kitPath), Path.GetFileNameWithoutExtension(kitPath)));
        }

        public override bool allowBroadcast()
        {
            return false;
        }

        public override string getName()
        {
            return "Finalizing Kit File";
        }
    }
}
