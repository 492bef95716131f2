namespace SearchEngine_TransferObjects
{
    /// <summary>
    ///  Handler for ExperimentLockedChangedEvent
    /// </summary>
    public delegate void ExperimentLockChangedHandler(object sender, ExperimentLockChangedEventArgs e);
}
