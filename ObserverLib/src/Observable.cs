using System.Collections.Generic;

namespace ObserverLib
{
    /// <summary>
    /// Keeps a list of observers and sends messages to them in the order they were added. An
    /// observer is held once, however often it is added. Safe to use from several threads.
    /// </summary>
    public class Observable
    {
        private readonly List<IObserver> observers = new List<IObserver>();
        private readonly object observerLock = new object();

        /// <summary>
        /// Null and observers already held are ignored.
        /// </summary>
        public virtual void addObserver(IObserver observer)
        {
            lock (observerLock)
            {
                if (observer != null && !observers.Contains(observer))
                {
                    observers.Add(observer);
                }
            }
        }

        public void removeObserver(IObserver observer)
        {
            lock (observerLock)
            {
                observers.Remove(observer);
            }
        }

        public void clearObservers()
        {
            lock (observerLock)
            {
                observers.Clear();
            }
        }

        /// <summary>
        /// Sends the message to the observers held when the call starts; observers added or
        /// removed meanwhile do not change this round.
        /// </summary>
        public void notifyAll(ObserverMessage message)
        {
            IObserver[] current;
            lock (observerLock)
            {
                current = observers.ToArray();
            }
            foreach (IObserver observer in current)
            {
                observer.notify(message);
            }
        }

        protected bool hasObserver(IObserver observer)
        {
            lock (observerLock)
            {
                return observers.Contains(observer);
            }
        }
    }
}
