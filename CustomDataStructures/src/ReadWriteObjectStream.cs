using System.Collections.Concurrent;

namespace CustomDataStructures
{
    /// <summary>
    /// Hands objects from a writer to a reader on another thread, e.g. export rows to a database
    /// export.
    /// </summary>
    public class ReadWriteObjectStream<T>
    {
        private readonly BlockingCollection<T> items = new BlockingCollection<T>();

        /// <summary>
        /// How many objects the writer will write, e.g. for the reader's progress.
        /// </summary>
        public int expectedTotalItemCount;

        public void Write(T item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// Marks the end: nothing can be written after it.
        /// </summary>
        public void Close()
        {
            this.items.CompleteAdding();
        }
    }
}
