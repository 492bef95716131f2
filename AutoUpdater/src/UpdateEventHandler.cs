namespace AutoUpdater
{
    /// <summary>
    /// Receives the answer of UpdateChecker.ping, on the checker's worker thread.
    /// </summary>
    public delegate void UpdateEventHandler(object sender, UpdateEventArgs args);
}
