/*
 * Writes a kit file into a caller-supplied seekable stream in one pass. The constructor writes a
 * placeholder header, the two version dictionaries and the active version name, and lines passed
 * to WriteLine are then gzipped into an in-memory buffer. Close encrypts that buffer into the
 * stream as the table and appends the meta dictionary, the two command histories, an optional PNG
 * icon and the optional fasta, gene annotation and extensive meta blocks. It then seeks back and
 * rewrites the header with each block's offset and length, measured from the stream position at
 * construction. The Set methods only replace cached values, so they have an effect only if called
 * before Close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using System.IO.Compression;
using System.Security.Cryptography;

using CryptoStream_NS;

using Digestion;
using ProteomicsTools.TransferObjects;

using TableVersioningFramework.TableCommands;

namespace KitFilePackageManagement.FileFormatVersions
{
    /// <summary>
    /// Not managed, must initiate with an empty stream a MemoryStream is recommended
    /// </summary>
    public class VersionableKitFileWriter
    {
        //PROPERTIES
        #region Properties

        VersionableKitFile.FileHeader header = new VersionableKitFile.FileHeader();
        private Stream targetStream;
        /// <summary>
        /// Stream position at construction; every MemoryBlock offset is measured from here, so a
        /// kit written into the middle of a larger stream still gets offsets that count from its
        /// own header.
        /// </summary>
        private long initialPosition;

        //HIERARCHICAL CACHING MEMBERS
        Dictionary<string, int> versionInfoData = new Dictionary<string, int>();
        Dictionary<string, int> versionInfoMeta = new Dictionary<string, int>();
        List<ATableCommand> tableHistoryCommands = new List<ATableCommand>();
        List<ATableCommand> metaHistoryCommands = new List<ATableCommand>();
        Dictionary<string, string> meta = new Dictionary<string, string>();

        Image iconImage;
        byte[] compressedFasta;
        byte[] geneAnnotations;
        byte[] extensiveMeta;
        /// <summary>
        /// Both seeds are passed to every dictionary and command serialisation here and to the key
        /// and vector derivation for the table block.
        /// </summary>
        int SEED1;
        int SEED2;
        string activeVersion;
        string destFile;


        /// <summary>
        /// Offset, relative to initialPosition, where the encrypted table begins; fixed in init and
        /// used in Close to work out the table length.
        /// </summary>
        private long dataPartOffset;
        /// <summary>
        /// When true, Close also closes the target stream and, if destFile is set, replaces
        /// destFile with the file named destFile followed by tmp.
        /// </summary>
        internal bool CloseChildStream = false;

        //WRITING MEMBERS
        private StreamWriter dataWriter;
        //STREAM TO WRITE TABLE DATA INTO BEFORE ZIPPING
        private MemoryStream dataStreamBuffer;
        #endregion Properties

        /// <summary>
        /// The stream must already be positioned where the kit should start and must support
        /// Position and Seek. The lists, dictionaries and image are kept by reference, so caller
        /// changes made before Close reach the output.
        /// </summary>
        internal VersionableKitFileWriter(Stream targetStream, string destFile, List<ATableCommand> tableHistoryCommands, List<ATableCommand> metaHistoryCommands, Dictionary<string, int> versionInfoData, Dictionary<string, int> versionInfoMeta, byte[] compressedFasta, byte[] geneAnnotations, Image iconImage, string activeVersion, int Seed1, int Seed2)
        {
            this.targetStream = targetStream;
            this.initialPosition = targetStream.Position;
            this.versionInfoData = versionInfoData;
            this.versionInfoMeta = versionInfoMeta;
            this.tableHistoryCommands = tableHistoryCommands;
            this.metaHistoryCommands = metaHistoryCommands;
            this.iconImage = iconImage;
            this.compressedFasta = compressedFasta;
            this.geneAnnotations = geneAnnotations;
            this.SEED1 = Seed1;
            this.SEED2 = Seed2;
            this.activeVersion = activeVersion;

            init();
            this.destFile = destFile;
        }

        private void init()
        {
            //SET HEADER DATA
            header.Version = VersionableKitFile.FileHeader.getLatestFileVersion();

            //SAVE INITIAL DATA
            byte[] newHeaderData = header.toByte();
            // Placeholder header whose block fields are still empty; Close seeks back and writes
            // the header again over these bytes, so toByte must produce the same length both
            // times.
            targetStream.Write(newHeaderData, 0, newHeaderData.Length);

            // Example: if the stream stood at 100 when the writer was created and is at 164 after
            // the header, the versioning table gets offset 64.
            long currentOffset = targetStream.Position - initialPosition;
            byte[] versionerData = VersionableKitFile.writeDictionary(versionInfoData, SEED1, SEED2);
            long versionerDataLength = versionerData.Length;
            targetStream.Write(versionerData, 0, versionerData.Length);
            header.VersioningInfoTable = new MemoryBlock(currentOffset, versionerDataLength);

            currentOffset = targetStream.Position - initialPosition;
            byte[] meatVersionerData = VersionableKitFile.writeDictionary(versionInfoMeta, SEED1, SEED2);
            versionerDataLength = meatVersionerData.Length;
            targetStream.Write(meatVersionerData, 0, meatVersionerData.Length);
            header.VersioningInfoMeta = new MemoryBlock(currentOffset, versionerDataLength);

            currentOffset = targetStream.Position - initialPosition;
            byte[] activeVersionData = CachingFramework.BinaryConverter.toByte(activeVersion);
            versionerDataLength = activeVersionData.Length;
            targetStream.Write(activeVersionData, 0, activeVersionData.Length);
            header.ActiveVersion = new MemoryBlock(currentOffset, versionerDataLength);

            // Everything from here up to the basic meta is the encrypted table written in Close.
            dataPartOffset = targetStream.Position - initialPosition;

            //PREPARE FOR DATA INSERTION
            dataStreamBuffer = new MemoryStream();
            // leaveOpen is true so that closing the writer finalises the gzip data without
            // disposing dataStreamBuffer, which Close still needs to read.
            dataWriter = new StreamWriter(new GZipStream(dataStreamBuffer, CompressionLevel.Optimal, true));

        }


        #region WriteFunctions
        public void WriteLine(string line)
        {
            // Lines are compressed into memory only; nothing reaches the target stream until
            // Close, and writing after Close throws because the writer is closed.
            dataWriter.WriteLine(line);
        }
        public void Flush()
        {
            if (dataWriter != null)
            {
                dataWriter.Flush();
            }
        }
        public void SetMeta(Dictionary<String, string> meta)
        {
            // meta starts empty and is only replaced here, so the ID column entry carries over
            // only from an earlier SetMeta call; it is written into the caller's dictionary, which
            // is then kept by reference.
            if (this.meta.ContainsKey(VersionableKitFile.IDCOLUMNMETAKEY))
            {
                meta[VersionableKitFile.IDCOLUMNMETAKEY] = this.meta[VersionableKitFile.IDCOLUMNMETAKEY];
            }
            this.meta = meta;
        }
        #endregion WriteFunctions
        #region byte[] converter
        /// <summary>
        /// Set the binary storage for compressed fasta files, but without reference to DigestOptions. Replaces ANY current setting
        /// </summary>
        /// <param name="data"></param>
        public void SetFastaBock(byte[] data)
        {
            this.compressedFasta = data;
        }
        /// <summary>
        /// Set the binary storage for extensive meta data. Replaces ANY current setting
        /// </summary>
        /// <param name="data"></param>
        public void SetExtensiveMetaBlock(byte[] data)
        {
            this.extensiveMeta = data;
        }
        /// <summary>
        /// Set the binary storage for gene annotations. Replaces ANY current setting
        /// </summary>
        /// <param name="data"></param>
        public void SetGeneAnnotationBlock(byte[] data)
        {
            this.geneAnnotations = data;
        }
        /// <summary>
        /// Takes a fasta dataset in form of a tuple with Digest Options as item1 and compressed fasta as item2 and sets both simulteniously. Replaces ANY current setting
        /// </summary>
        /// <param name="fastaData"></param>
        public void SetFastaFiles(Tuple<DigestOptions[], ManagedFASTAFile[]> fastaData)
        {
            // If the tuple or either array is null, nothing changes and the existing fasta block
            // is kept.
            if (fastaData != null && fastaData.Item1 != null && fastaData.Item2 != null)
            {
                SetFastaFiles(fastaData.Item2, fastaData.Item1);
            }
        }

        /// <summary>
        /// Performes FileManaging ManagedFasta conversion and replaces ANY exisitng setting for fastaFiles
        /// </summary>
        /// <param name="managedFasta"></param>
        /// <param name="digestOptions"></param>
        public void SetFastaFiles(ManagedFASTAFile[] managedFasta, DigestOptions[] digestOptions)
        {
            // Only the converted bytes are kept; the arrays themselves are not stored in the
            // writer.
            compressedFasta = VersionableKitFile.ManagedFastaToByte(managedFasta, digestOptions);
        }
        #endregion byte[] converter
        #region FinishWriting
        /// <summary>
        /// Writes table to binary file and closes all streams involved.
        /// Target stream will be closed only if CloseChildStream is true
        /// </summary>
        public void Close()
        {
            if (dataWriter != null)
            {
                // Closing flushes the StreamWriter and the gzip trailer into dataStreamBuffer;
                // copying before this would leave the compressed data incomplete.
                this.dataWriter.Close();



                //WRITE BUFFER TO STREAM
                this.dataStreamBuffer.Position = 0;
                // With an empty buffer nothing is encrypted and the table block ends up with
                // length zero.
                if (dataStreamBuffer.Length > 0)
                {
                    MemoryStream encrpytionStream = new MemoryStream();
                    CryptoStream encryptingStream = (CryptoStream)CryptoWriter.getCreatingCryptoStream(VersionableKitFile.getKey(SEED1), VersionableKitFile.getVector(SEED2), encrpytionStream);

                    dataStreamBuffer.CopyTo(encryptingStream);
                    // Writes the final padded block into encrpytionStream; without it the last
                    // partial block would be missing from the copy below.
                    encryptingStream.FlushFinalBlock();
                    encrpytionStream.Position = 0;
                    encrpytionStream.CopyTo(targetStream);
                    encryptingStream.Close();
                }
                dataStreamBuffer.Close();
                dataStreamBuffer = null;

                // dataPartOffset is already relative, so both it and initialPosition are
                // subtracted; e.g. initial 100, data offset 80 and position now 1180 give a table
                // of 1000 bytes.
                long size = targetStream.Position - initialPosition - dataPartOffset;
                this.header.Table = new MemoryBlock(dataPartOffset, size);


                //SAVE BASIC META
                long currentOffset = targetStream.Position - initialPosition;
                // Basic meta is placed directly after the table, using the same seeds as the
                // version dictionaries.
                byte[] basicMeta = VersionableKitFile.writeDictionary(meta, SEED1, SEED2);
                long basicMetaLength = basicMeta.Length;
                targetStream.Write(basicMeta, 0, basicMeta.Length);
                header.BasicMeta = new MemoryBlock(currentOffset, basicMetaLength);


                //SAVE TABLE HISTORY
                currentOffset = targetStream.Position - initialPosition;
                byte[] tableHistory = VersionableKitFile.writeCommands(this.tableHistoryCommands, SEED1, SEED2);
                basicMetaLength = tableHistory.Length;
                targetStream.Write(tableHistory, 0, tableHistory.Length);
                header.TableHistory = new MemoryBlock(currentOffset, basicMetaLength);

                //SAVE META HISTORY
                currentOffset = targetStream.Position - initialPosition;
                byte[] metaHistory = VersionableKitFile.writeCommands(this.metaHistoryCommands, SEED1, SEED2);
                basicMetaLength = metaHistory.Length;
                targetStream.Write(metaHistory, 0, metaHistory.Length);
                header.MetaHistory = new MemoryBlock(currentOffset, basicMetaLength);

                //SAVE ICON IMAGE
                if ((int)this.header.Version >= 2)
                {
                    currentOffset = targetStream.Position - initialPosition;
                    basicMetaLength = 0;
                    // A null icon still records a zero-length block at the current offset.
                    if (iconImage != null)
                    {
                        MemoryStream iconMemStream = new MemoryStream();
                        iconImage.Save(iconMemStream, ImageFormat.Png);
                        byte[] iconBin = iconMemStream.ToArray();
                        basicMetaLength = iconBin.Length;
                        targetStream.Write(iconBin, 0, iconBin.Length);
                    }
                    header.IconFile = new MemoryBlock(currentOffset, basicMetaLength);
                }

                //SAVE COMPRESSED FASTA
                currentOffset = targetStream.Position - initialPosition;
                basicMetaLength = 0;
                // A null block still gets a MemoryBlock of length zero at the current offset, so
                // each of these blocks has a recorded position in the header.
                if (compressedFasta != null)
                {
                    basicMetaLength = compressedFasta.Length;
                    targetStream.Write(compressedFasta, 0, compressedFasta.Length);
                }
                header.FASTAFile = new MemoryBlock(currentOffset, basicMetaLength);

                //SAVE Gene Annotations
                currentOffset = targetStream.Position - initialPosition;
                basicMetaLength = 0;
                if (geneAnnotations != null)
                {
                    basicMetaLength = geneAnnotations.Length;
                    targetStream.Write(geneAnnotations, 0, geneAnnotations.Length);
                }
                header.GeneAnnotation = new MemoryBlock(currentOffset, basicMetaLength);

                //SAVE EXTENSIVE META
                currentOffset = targetStream.Position - initialPosition;
                basicMetaLength = 0;
                if (extensiveMeta != null)
                {
                    basicMetaLength = extensiveMeta.Length;
                    targetStream.Write(extensiveMeta, 0, extensiveMeta.Length);
                }
                header.ExtensiveMeta = new MemoryBlock(currentOffset, basicMetaLength);

                //MOVE TO START TO WRITE HEADER
                targetStream.Seek(initialPosition, SeekOrigin.Begin);
                byte[] headerData = header.toByte();
                targetStream.Write(headerData, 0, headerData.Length);
                // Otherwise the stream is left open and positioned just after the header, not at
                // the end of the data.
                if (CloseChildStream)
                {
                    targetStream.Close();
                    if (destFile != null)
                    {
                        if (File.Exists(destFile))
                        {
                            File.Delete(destFile);
                        }
                        // Any existing destFile is deleted first because File.Move throws when the
                        // destination exists; then the file named destFile followed by tmp is
                        // renamed to destFile.
                        File.Move(destFile + "tmp", destFile);
                    }
                }


            }
        }
        #endregion FinishWriting
    }
}
