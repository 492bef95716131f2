using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GuiTemplates.FileSystemTree {
    /// <summary>
    /// Watches a folder like a FileSystemWatcher, but collects the changes and passes them on in
    /// batches: once no change has arrived for QUIET_TIME_MS, StartingProcessQueue is raised, then
    /// every queued change in the order it happened, then ProcessQueueFinished. A burst of changes
    /// (a copied folder, an unpacked archive) thus reaches the handlers as one batch. All events
    /// are raised on a worker thread.
    /// </summary>
    public class BufferedFileSystemWatch : IDisposable {
        private const int QUIET_TIME_MS = 200;

        private readonly FileSystemWatcher watcher;
        private readonly Queue<FileSystemEventArgs> queue = new Queue<FileSystemEventArgs>();
        private readonly object queueLock = new object();
        private readonly object processLock = new object();
        private readonly Timer timer;
        private bool disposed;

        public event FileSystemEventHandler Changed;
        public event FileSystemEventHandler Created;
        public event FileSystemEventHandler Deleted;
        public event RenamedEventHandler Renamed;
        public event EventHandler StartingProcessQueue;
        public event EventHandler ProcessQueueFinished;

        public BufferedFileSystemWatch(string path) {
            watcher = new FileSystemWatcher(path);
            watcher.Changed += enqueue;
            watcher.Created += enqueue;
            watcher.Deleted += enqueue;
            watcher.Renamed += (s, e) => enqueue(s, e);
            timer = new Timer(processQueue, null, Timeout.Infinite, Timeout.Infinite);
        }

        public bool EnableRaisingEvents {
            get { return watcher.EnableRaisingEvents; }
            set { watcher.EnableRaisingEvents = value; }
        }

        public bool IncludeSubdirectories {
            get { return watcher.IncludeSubdirectories; }
            set { watcher.IncludeSubdirectories = value; }
        }

        public string Filter {
            get { return watcher.Filter; }
            set { watcher.Filter = value; }
        }

        public int InternalBufferSize {
            get { return watcher.InternalBufferSize; }
            set { watcher.InternalBufferSize = value; }
        }

        private void enqueue(object sender, FileSystemEventArgs e) {
            lock (queueLock) {
                if (disposed) {
                    return;
                }
                queue.Enqueue(e);
                // Every change restarts the wait, so the batch is passed on once the folder is
                // quiet.
                timer.Change(QUIET_TIME_MS, Timeout.Infinite);
            }
        }

        private void processQueue(object state) {
            // One batch at a time; changes that arrive meanwhile wait for the next batch.
            lock (processLock) {
                List<FileSystemEventArgs> batch;
                lock (queueLock) {
                    if (disposed || queue.Count == 0) {
                        return;
                    }
                    batch = new List<FileSystemEventArgs>(queue);
                    queue.Clear();
                }
                StartingProcessQueue?.Invoke(this, EventArgs.Empty);
                try {
                    foreach (FileSystemEventArgs e in batch) {
                        raise(e);
                    }
                } finally {
                    ProcessQueueFinished?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void raise(FileSystemEventArgs e) {
            switch (e.ChangeType) {
                case WatcherChangeTypes.Created:
                    Created?.Invoke(this, e);
                    break;
                case WatcherChangeTypes.Deleted:
                    Deleted?.Invoke(this, e);
                    break;
                case WatcherChangeTypes.Renamed:
                    Renamed?.Invoke(this, (RenamedEventArgs) e);
                    break;
                default:
                    Changed?.Invoke(this, e);
                    break;
            }
        }

        public void Dispose() {
            lock (queueLock) {
                disposed = true;
                queue.Clear();
            }
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
            timer.Dispose();
        }
    }
}
