using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CachingFramework
{
    /// <summary>
    /// Keeps the data of an owner's items in one temporary file, so they can be dropped from
    /// memory and loaded again. Each item's bytes are one block in the file, found by the item's
    /// ID; storing an item again adds a new block and leaves the old one unused until
    /// DefragmentStoreFile. Subclasses write an item in doStore and read it in doGet.
    /// </summary>
    /// <typeparam name="TOwner">The owner; its ID names the file.</typeparam>
    /// <typeparam name="TItem">The stored items.</typeparam>
    public abstract class AbstractStore<TOwner, TItem>
        where TOwner : IStoreOwner
        where TItem : IStorageItem
    {
        private const int COPYBUFFERSIZE = 1 << 16;

        protected TOwner owner;

        /// <summary>
        /// The message channel of the owner, for messages about this store.
        /// </summary>
        protected int channel;

        private readonly string name;
        private readonly object fileLock = new object();
        private Dictionary<long, MemoryBlock> blocks = new Dictionary<long, MemoryBlock>();
        private FileStream file;
        private string filePath;

        /// <summary>
        /// The end of the last block; new blocks are written from here.
        /// </summary>
        private long usedLength;

        /// <param name="owner">The owner of the stored items.</param>
        /// <param name="name">Starts the file name, so stores of one owner need different names.</param>
        /// <param name="channel">The message channel.</param>
        protected AbstractStore(TOwner owner, string name, int channel = -1)
        {
            this.owner = owner;
            this.name = name;
            this.channel = channel;
        }

        /// <summary>
        /// The folder of the store's file; it is created on first use.
        /// </summary>
        protected abstract string getStoragePath();

        /// <summary>
        /// Writes the item's data with write. Returning false drops what was written, and the
        /// item keeps any block it had.
        /// </summary>
        protected abstract bool doStore(TItem item);

        /// <summary>
        /// Reads the item's data, block.size bytes, with read and gives it to the item.
        /// </summary>
        protected abstract void doGet(TItem item, MemoryBlock block);

        /// <summary>
        /// Stores the items one after the other.
        /// </summary>
        /// <param name="force">Also store items that already have a block; otherwise they are
        /// skipped.</param>
        public void store(IEnumerable<TItem> items, bool force)
        {
            lock (this.fileLock)
            {
                foreach (TItem item in items)
                {
                    if (!force && this.blocks.ContainsKey(item.getID()))
                    {
                        continue;
                    }
                    openFile();
                    long start = this.usedLength;
                    this.file.Position = start;
                    if (doStore(item))
                    {
                        this.blocks[item.getID()] = new MemoryBlock(start, (int)(this.file.Position - start));
                        this.usedLength = this.file.Position;
                    }
                }
                if (this.file != null)
                {
                    this.file.Flush();
                }
            }
        }

        /// <summary>
        /// Loads the data of each item that has a block; the others are left as they are.
        /// </summary>
        public void get(IEnumerable<TItem> items)
        {
            lock (this.fileLock)
            {
                foreach (TItem item in items)
                {
                    load(item);
                }
            }
        }

        public void get(TItem item)
        {
            lock (this.fileLock)
            {
                load(item);
            }
        }

        /// <summary>
        /// Moves the blocks together to the front of the file, in their order, so no unused bytes
        /// lie between them. The file keeps its length until TrimExcess.
        /// </summary>
        public void DefragmentStoreFile()
        {
            lock (this.fileLock)
            {
                if (this.file == null)
                {
                    return;
                }
                byte[] buffer = new byte[COPYBUFFERSIZE];
                long target = 0;
                Dictionary<long, MemoryBlock> moved = new Dictionary<long, MemoryBlock>(this.blocks.Count);
                foreach (KeyValuePair<long, MemoryBlock> entry in this.blocks.OrderBy(e => e.Value.offset))
                {
                    MemoryBlock block = entry.Value;
                    if (block.offset != target)
                    {
                        // The target lies before the block, so copying front to back never
                        // overwrites bytes still to be copied.
                        long copied = 0;
                        while (copied < block.size)
                        {
                            int count = (int)Math.Min(buffer.Length, block.size - copied);
                            this.file.Position = block.offset + copied;
                            BinaryConverter.read(this.file, ref buffer, count);
                            this.file.Position = target + copied;
                            this.file.Write(buffer, 0, count);
                            copied += count;
                        }
                    }
                    moved[entry.Key] = new MemoryBlock(target, block.size);
                    target += block.size;
                }
                this.file.Flush();
                this.blocks = moved;
                this.usedLength = target;
            }
        }

        /// <summary>
        /// Cuts the file to the end of its last block, e.g. after DefragmentStoreFile.
        /// </summary>
        public void TrimExcess()
        {
            lock (this.fileLock)
            {
                if (this.file != null)
                {
                    this.file.SetLength(this.usedLength);
                }
            }
        }

        /// <summary>
        /// Forgets all blocks and closes the file; the items then count as never stored.
        /// </summary>
        public void clear()
        {
            lock (this.fileLock)
            {
                this.blocks.Clear();
                this.usedLength = 0;
                closeFile();
            }
        }

        /// <summary>
        /// Deletes the file this store wrote; its blocks are forgotten with it.
        /// </summary>
        public void clearTemporaryDataOnHDD()
        {
            lock (this.fileLock)
            {
                this.blocks.Clear();
                this.usedLength = 0;
                closeFile();
                if (this.filePath != null && File.Exists(this.filePath))
                {
                    File.Delete(this.filePath);
                }
            }
        }

        /// <summary>
        /// Appends data to the block doStore is writing.
        /// </summary>
        protected void write(byte[] data)
        {
            this.file.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads the next size bytes of the block doGet is reading into data, see
        /// BinaryConverter.read.
        /// </summary>
        protected byte[] read(ref byte[] data, int size)
        {
            return BinaryConverter.read(this.file, ref data, size);
        }

        private void load(TItem item)
        {
            MemoryBlock block;
            if (this.file != null && this.blocks.TryGetValue(item.getID(), out block))
            {
                this.file.Position = block.offset;
                doGet(item, block);
            }
        }

        private string getFilePath()
        {
            return Path.Combine(getStoragePath(), this.name + "_" + this.owner.getID() + ".store");
        }

        private void openFile()
        {
            if (this.file == null)
            {
                this.filePath = getFilePath();
                string folder = Path.GetDirectoryName(this.filePath);
                if (folder.Length > 0)
                {
                    Directory.CreateDirectory(folder);
                }
                this.file = new FileStream(this.filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                this.usedLength = 0;
            }
        }

        private void closeFile()
        {
            if (this.file != null)
            {
                this.file.Close();
                this.file = null;
            }
        }
    }
}
