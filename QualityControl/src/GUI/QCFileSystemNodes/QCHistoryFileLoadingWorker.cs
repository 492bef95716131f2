/*
 * A single background consumer that works through a first-in first-out queue of HistoryEntryNodes.
 * Add enqueues under LISTLOCK from any thread. Once start is called, run loops forever, pops from
 * the front and calls refreshPanelIdentification on each node not yet Analysed. When the queue is
 * empty it raises AllProcessed with the analysed node whose AnalysisDate was latest, then polls
 * again every second. A later Add re-arms the event, and handlers run on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace QualityControl.GUI.QCFileSystemNodes
{
    public class QCHistoryFileLoadingWorker
    {

        public event EventHandler<HistoryEntryNode> AllProcessed;

        /// <summary>
        /// Lets start launch the loop only on its first call for an instance.
        /// </summary>
        private bool running;

        private readonly object LISTLOCK = new object();

        private List<HistoryEntryNode> historyNodesToAnalyse = new List<HistoryEntryNode>();
        /// <summary>
        /// Set by Add and cleared after AllProcessed fires, so the event fires once per batch of
        /// added nodes.
        /// </summary>
        private bool allowThrowingEvents = true;

        public QCHistoryFileLoadingWorker()
        {
        }

        public void start()
        {
            if (!running)
            {
                running = true;
                Task.Factory.StartNew(run, TaskCreationOptions.AttachedToParent | TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Add's a new node to be analysed
        /// </summary>
        /// <param name="node"></param>
        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "LISTLOCK defined.")]
        public void Add(HistoryEntryNode node)
        {
            lock (LISTLOCK)
            {
                allowThrowingEvents = true;
                historyNodesToAnalyse.Add(node);
            }
        }


        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "LISTLOCK defined.")]
        private void run()
        {
            // Kept across batches and never reset, so AllProcessed can carry a node from an
            // earlier batch, or null if no node has been analysed yet.
            HistoryEntryNode allProcessedEventObject = null;
            HistoryEntryNode node;
            while (true)
            {
                node = popFront();
                if (node != null)
                {
                    if (!node.Analysed)
                    {
                        node.refreshPanelIdentification();
                        // A node becomes the event node only if its AnalysisDate is later, e.g. a
                        // node dated t=5 followed by one dated t=3 keeps the first.
                        if (allProcessedEventObject != null && !(node.AnalysisDate > allProcessedEventObject.AnalysisDate))
                            continue; //Do no always chose the last node as the Event node. Make sure it is the Node that was shown last as analysised.
                        allProcessedEventObject = node;
                    }
                }
                else
                {
                    if (AllProcessed != null && allowThrowingEvents)
                    {
                        AllProcessed(this, allProcessedEventObject);
                        allowThrowingEvents = false;
                    }
                    lock (LISTLOCK)
                    {
                        // Re-arms the event if nodes were added while AllProcessed was being
                        // raised.
                        allowThrowingEvents = historyNodesToAnalyse.Count > 0;
                    }
                    Thread.Sleep(1000);
                }

            }
        }


        [SuppressMessage("Microsoft.Concurrency", "CA8001", Justification = "LISTLOCK defined.")]
        private HistoryEntryNode popFront()
        {
            HistoryEntryNode node = null;
            lock (LISTLOCK)
            {
                if (historyNodesToAnalyse.Count > 0)
                {

                    node = historyNodesToAnalyse[0];
                    historyNodesToAnalyse.RemoveAt(0);
                }
            }
            return node;
        }
    }
}
