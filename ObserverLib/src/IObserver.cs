namespace ObserverLib
{
    /// <summary>
    /// Receives the messages of every Observable it was added to.
    /// </summary>
    public interface IObserver
    {
        /// <summary>
        /// Called once for each message; may be called from a worker thread.
        /// </summary>
        void notify(ObserverMessage message);
    }
}
