/*
 * Callback signature carrying the sender and a PipelineProcessedEventArgs.
 */
namespace SearchEngineProcessLayer.Pipeline {
    public delegate void PipelineProcessedEventHandler(object sender, PipelineProcessedEventArgs e);
}
