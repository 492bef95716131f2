/*
 * Declares the handler signature that receives a sender object and ExperimentChangedEventArgs.
 */
namespace SearchEngine_TransferObjects
{
    public delegate void ExperimentChangedEventHandler(object sender, ExperimentChangedEventArgs e);
}
