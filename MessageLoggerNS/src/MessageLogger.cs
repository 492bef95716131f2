using System;
using System.Collections.Generic;
using System.Threading;
using ObserverLib;

namespace MessageLoggerNS
{
    /// <summary>
    /// The program's one logger. Every logged line is kept and sent as a LogMessage to the
    /// observers (console, error file, the experiment log views ...), which pick the lines they
    /// show by level and channel. An observer added later first receives the lines kept so far.
    /// </summary>
    public class MessageLogger : Observable
    {
        private static readonly MessageLogger instance = new MessageLogger();
        private static int lastChannel = 0;

        private readonly object logLock = new object();
        private readonly List<LogMessage> history = new List<LogMessage>();

        private MessageLogger()
        {
        }

        public static MessageLogger getInstance()
        {
            return instance;
        }

        /// <summary>
        /// A channel number no one has had yet (1, 2, 3 ...), e.g. one per experiment.
        /// </summary>
        public static int getNewChannel()
        {
            return Interlocked.Increment(ref lastChannel);
        }

        /// <summary>
        /// Keeps the line and sends it to the observers. A channel of -1 means no channel.
        /// </summary>
        public void logLine(string msg, ErrorLevel level, MessageType type = MessageType.GENERAL, Exception e = null, int channel = -1)
        {
            LogMessage message = new LogMessage(msg, level, type, e, channel, this);
            // Under one lock, so that an observer being added gets each line exactly once, either
            // from the history or from here, and all observers see the same order.
            lock (logLock)
            {
                history.Add(message);
                notifyAll(message);
            }
        }

        /// <summary>
        /// The lines logged on the channel so far, oldest first.
        /// </summary>
        public List<LogMessage> getLogHistory(int channel)
        {
            lock (logLock)
            {
                return history.FindAll(m => m.Channel == channel);
            }
        }

        /// <summary>
        /// Adds the observer and sends it every line kept so far, oldest first.
        /// </summary>
        public override void addObserver(IObserver observer)
        {
            lock (logLock)
            {
                if (observer == null || hasObserver(observer))
                {
                    return;
                }
                base.addObserver(observer);
                foreach (LogMessage message in history.ToArray())
                {
                    observer.notify(message);
                }
            }
        }
    }
}
