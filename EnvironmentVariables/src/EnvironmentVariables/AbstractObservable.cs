/*
 * Keeps subscribers in one list guarded by a lock on that list; Subscribe adds an observer once
 * and returns a handle whose Dispose removes it under the same lock. Notifications loop over a
 * copy taken under the lock and call observers outside it, so a callback may subscribe or
 * unsubscribe without disturbing the loop.
 */
using System;
using System.Collections.Generic;

namespace EnvironmentVariables
{
    /// <summary>
    /// An IObservable that keeps its subscribers and tells them of progress, completion and errors.
    /// </summary>
    public abstract class AbstractObservable<T> : IObservable<T>, IDisposable
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (observers)
            {
                if (!observers.Contains(observer))
                {
                    observers.Add(observer);
                }
            }
            // Runs outside the lock, and also when the observer was already in the list.
            onSubscribe();
            return new Unsubscriber(observers, observer);
        }

        protected void NotifyObservers(T value)
        {
            foreach (IObserver<T> observer in getObservers())
            {
                observer.OnNext(value);
            }
        }

        protected void NotifyObserversComplete()
        {
            foreach (IObserver<T> observer in getObservers())
            {
                observer.OnCompleted();
            }
        }

        protected void NotifyObserversError(Exception e)
        {
            foreach (IObserver<T> observer in getObservers())
            {
                observer.OnError(e);
            }
        }

        /// <summary>
        /// Called after each new subscription.
        /// </summary>
        protected abstract void onSubscribe();

        public abstract void Dispose();

        private IObserver<T>[] getObservers()
        {
            lock (observers)
            {
                // A copy, so the notify loops never see the list change while they run.
                return observers.ToArray();
            }
        }

        private class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<T>> observers;
            private readonly IObserver<T> observer;

            public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
            {
                this.observers = observers;
                this.observer = observer;
            }

            public void Dispose()
            {
                lock (observers)
                {
                    // Disposing twice does nothing more, since List.Remove just returns false for
                    // an absent item.
                    observers.Remove(observer);
                }
            }
        }
    }
}
