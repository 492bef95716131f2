// TEMPORARY until issue 14 (015_QualityControl) lands; removed at the merge.
namespace QualityControl.Utils { }
namespace QualityControl.Enums { }
namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public class SaveQCData : AExperimentPostProcess
    {
        public SaveQCData(object s) { }
        public override void abort() { }
        public override string getName() { return "TEMP"; }
        internal override void execute(ref SearchEngine_TransferObjects.Experiment exp) { }
    }
}
