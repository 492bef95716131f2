/*
 * Exercises storage pieces one test at a time: a store that writes items into a single file and
 * compacts it, a per-run store handed out while another thread releases it, encrypted line files
 * and memory blocks, table histories that are serialized, parsed back, then replayed or undone,
 * and type names resolved through BindChanger. Each test gets its own folder, and Dispose removes
 * it. Owner, Item and ByteStore are minimal implementations that write each item's raw bytes, so
 * the store test can predict the file size exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using CachingFramework;
using CryptoStream_NS;
using Genesis.TransferObjects;
using Genesis.TransferObjects.Storage;
using ReaderInterface;
using TableVersioningFramework;
using TableVersioningFramework.TableCommands;
using Xunit;

namespace Tests.Storage
{
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// Only a path at first; the encryption test creates the folder itself with
        /// CreateDirectory.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "StorageTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void StoredItemsReadBackAfterDefragmentation()
        {
            var store = new ByteStore(new Owner(), this.folder);
            var a = new Item(1, 100);
            var b = new Item(2, 300);
            var c = new Item(3, 50);
            // All three are new, so the file grows to 100 + 300 + 50 = 450 bytes.
            store.store(new[] { a, b, c }, false);

            // Storing b again leaves its first block unused; storing a without force is skipped.
            b.Data = Enumerable.Range(0, 200).Select(i => (byte)(255 - i)).ToArray();
            // Forced, so b's 200 new bytes are appended and its first 300-byte block becomes
            // unused.
            store.store(new[] { b }, true);
            a.Data = new byte[] { 1, 2, 3 };
            store.store(new[] { a }, false);
            string file = Directory.GetFiles(this.folder).Single();
            // 100 + 300 + 50 + 200 = 650: the stale block is still in the file, and a's skipped
            // store added nothing.
            Assert.Equal(100 + 300 + 50 + 200, new FileInfo(file).Length);

            store.DefragmentStoreFile();
            store.TrimExcess();
            // After compacting and trimming, the 300 stale bytes are gone: 100 + 50 + 200 = 350.
            Assert.Equal(100 + 50 + 200, new FileInfo(file).Length);

            // Kept aside because clearStorageItem sets Data to null.
            byte[] expectedB = b.Data;
            foreach (Item item in new[] { a, b, c })
            {
                // Cleared so get has to fill every item from the file rather than leave the
                // in-memory data.
                item.clearStorageItem();
            }
            store.get(new[] { a, b, c });
            // a comes back with its original 100 bytes, not { 1, 2, 3 }, which confirms the
            // unforced store was skipped.
            Assert.Equal(Item.Payload(100), a.Data);
            Assert.Equal(expectedB, b.Data);
            Assert.Equal(Item.Payload(50), c.Data);

            store.clearTemporaryDataOnHDD();
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void RunStoreIsHandedOutWhileAnotherThreadReleasesIt()
        {
            Experiment experiment = new Experiment("stores");
            LcRun run = new LcRun();
            experiment.addRun(run);
            bool done = false;
            Thread releaser = new Thread(() =>
            {
                // Volatile.Read makes sure the loop sees the main thread's final write to done and
                // stops.
                while (!Volatile.Read(ref done))
                {
                    PrecursorGroupStore.releaseInstance(run);
                }
            });
            releaser.Start();
            try
            {
                // A million calls give the release thread many chances to run between a release
                // and a get; each call must still return a store.
                for (int i = 0; i < 1000000; i++)
                {
                    Assert.NotNull(PrecursorGroupStore.getInstance(run));
                }
            }
            finally
            {
                Volatile.Write(ref done, true);
                releaser.Join();
                // Runs after the release thread has stopped, so no release from that thread
                // follows it.
                PrecursorGroupStore.releaseInstance(run);
            }
        }

        private static byte[] randomBytes(int seed, int length)
        {
            // A fixed seed gives the same bytes on every run, and different seeds give different
            // keys and IVs.
            byte[] bytes = new byte[length];
            new Random(seed).NextBytes(bytes);
            return bytes;
        }

        [Fact]
        public void EncryptedTextReadsBackOnlyWithItsKey()
        {
            // The lines carry non-ASCII text and the separators the profiles use.
            byte[] key = randomBytes(1, 32);
            byte[] iv = randomBytes(2, 16);
            string[] lines = { "{Profile\u0012Type\u0011", "Intensität µ=0.5", "", "last line" };
            string path = Path.Combine(Directory.CreateDirectory(this.folder).FullName, "test.prop");
            var writer = new CryptoWriter(key, iv, path);
            foreach (string line in lines)
            {
                writer.WriteLine(line);
            }
            writer.Close();
            // The last line must not appear in plain text in the file.
            Assert.DoesNotContain("last line", File.ReadAllText(path));

            var reader = new CryptoReader(key, iv, path);
            // The empty line must come back as "", not be dropped.
            Assert.Equal(lines, readLines(reader));
            // Reset rewinds the reader, so the next line read is the first one again.
            reader.Reset();
            Assert.Equal(lines[0], reader.ReadLine());
            reader.Close();

            string withOtherKey;
            try
            {
                IReader other = new CryptoReader(randomBytes(3, 32), randomBytes(4, 16), path);
                withOtherKey = string.Join("\n", readLines(other));
                other.Close();
            }
            catch (CryptographicException)
            {
                // A wrong key may either throw or give other text; null also differs from the
                // expected text, so both outcomes pass.
                withOtherKey = null;
            }
            Assert.NotEqual(string.Join("\n", lines), withOtherKey);

            // A kit block: written into a stream that stays open, read from a copy of its bytes.
            var block = new MemoryStream();
            var blockWriter = new CryptoWriter(key, iv, block);
            blockWriter.WriteLine("VKV8=3");
            blockWriter.FlushFinal();
            blockWriter.Close();
            // MemoryStream.ToArray still works after a stream is closed, so the copy does not
            // depend on how Close treats block.
            var blockReader = new CryptoReader(key, iv, new MemoryStream(block.ToArray()));
            Assert.Equal(new[] { "VKV8=3" }, readLines(blockReader));
        }

        [Fact]
        public void SavedTableHistoryLeadsBetweenVersions()
        {
            var first = new List<string> { "id\tmz\tnote", "P1\t500.1\ta", "P2\t600.2\tb", "P3\t700.3\tc" };
            // Against first: column rt is added, P1's mz changes, P2 is dropped, P4 is new and the
            // rows are reordered.
            var second = new List<string> { "id\tmz\tnote\trt", "P3\t700.3\tc\t12", "P1\t500.9\ta\t10", "P4\t800.4\td\t14" };
            var table = new TableUpdater(first, new[] { "id" });
            // Copied before update, so it still holds the first version when the saved commands
            // are replayed on it.
            TableUpdater old = table.getDeepCopy();
            // The commands go through Serialize and Parse, so replay and undo are tested on
            // commands as they come back from storage.
            List<ATableCommand> saved = table.update(second, '\t', false, null)
                .Select(c => ATableCommand.Parse(c.Serialize())).ToList();

            old.execute(saved);
            Assert.Equal(readLines(table.getTableReader()), readLines(old.getTableReader()));
            // Compared as sets, because the updated table need not keep the row order of second.
            Assert.Equal(new HashSet<string>(second), new HashSet<string>(readLines(table.getTableReader())));
            table.undo(saved);
            // Undo must restore the first version exactly, row order included.
            Assert.Equal(first, readLines(table.getTableReader()));

            // Meta values may hold tabs, line breaks and backslashes.
            var meta = new Dictionary<string, string> { { "NAME", "kit" }, { "DESC", "two\nlines\tand \\t" } };
            // NAME changes, DESC is removed and ICON is added.
            var newMeta = new Dictionary<string, string> { { "NAME", "kit 2" }, { "ICON", "x" } };
            var metaTable = new TableUpdater(meta);
            List<ATableCommand> metaSaved = metaTable.update(newMeta)
                .Select(c => ATableCommand.Parse(c.Serialize())).ToList();
            Assert.Equal(newMeta, metaTable.getDataDictionary());
            metaTable.undo(metaSaved);
            Assert.Equal(meta, metaTable.getDataDictionary());
        }

        [Fact]
        public void SavedTypesResolveUnderTheirFormerAssemblies()
        {
            // Profiles and serialized objects name the assemblies the parts were built into before
            // they became one program.
            Assert.Equal(typeof(MemoryBlock), BindChanger.ResolveType("CachingFramework.MemoryBlock, CachingFramework, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            // The type arguments carry their own assembly names, so each one has to be resolved as
            // well.
            Assert.Equal(typeof(Dictionary<string, MemoryBlock>), BindChanger.ResolveType(
                "System.Collections.Generic.Dictionary`2[[System.String, mscorlib],[CachingFramework.MemoryBlock, CachingFramework]], mscorlib"));
            // An unknown type gives null rather than an exception.
            Assert.Null(BindChanger.ResolveType("CachingFramework.NoSuchType, CachingFramework"));
        }

        private static List<string> readLines(IReader reader)
        {
            var lines = new List<string>();
            string line;
            // Reads until ReadLine returns null; an empty line is "" and does not stop the loop.
            while ((line = reader.ReadLine()) != null)
            {
                lines.Add(line);
            }
            return lines;
        }

        private class Owner : IStoreOwner
        {
            public long getID()
            {
                return 7;
            }
        }

        private class Item : IStorageItem
        {
            private readonly long id;

            public Item(long id, int size)
            {
                this.id = id;
                this.Data = Payload(size);
            }

            public byte[] Data { get; set; }

            public bool Invalid { get; set; }

            public static byte[] Payload(int size)
            {
                // The cast keeps the low 8 bits: for i = 40, 40 * 7 = 280 becomes 24; being
                // deterministic, it lets the test rebuild the expected bytes.
                return Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray();
            }

            public long getID()
            {
                return this.id;
            }

            public void clearStorageItem()
            {
                this.Data = null;
            }
        }

        private class ByteStore : AbstractStore<Owner, Item>
        {
            private readonly string folder;

            public ByteStore(Owner owner, string folder)
                : base(owner, "T")
            {
                this.folder = folder;
            }

            protected override string getStoragePath()
            {
                return this.folder;
            }

            protected override bool doStore(Item item)
            {
                // Writes the raw bytes with nothing added, so the file size is the sum of the
                // stored items' lengths.
                write(item.Data);
                return true;
            }

            protected override void doGet(Item item, MemoryBlock block)
            {
                byte[] data = null;
                // block.size gives how many bytes are read back for the item.
                item.Data = read(ref data, block.size);
            }
        }
    }
}
