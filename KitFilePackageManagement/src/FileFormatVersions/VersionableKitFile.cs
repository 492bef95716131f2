using CachingFramework;
using CryptoStream_NS;
using Digestion;
using EnvironmentVariables;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.TransferObjects;
using ReaderInterface;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TableVersioningFramework;
using TableVersioningFramework.TableCommands;

namespace KitFilePackageManagement.FileFormatVersions
{
    /// <summary>
    /// A versionable kit file has the capabilities to encorpotae elemnts like versioning, encrypeting, and file package manegment methods 
    /// (for proper primary key managment and unique identification of data). 
    /// It works just link a normal tsv dataTable file but adding the functionalities stated above. Encrypting is based crypt and versioning is done with TableVersioningFramework,
    /// in which several features like: primary key managment and expert to persun transitions are also include.
    ///
    /// </summary>
    public class VersionableKitFile
    {
        #region Fields
        internal static readonly int _seed1 = -709099972;
        internal static readonly int _seed2 = 1908397704;

        /// <summary>
        /// The header defines what is included into this kit and the offset each package element has.
        /// </summary>
        private FileHeader header;
        private Dictionary<string, int> versionInfoMeta;
        private Dictionary<string, int> versionInfoData;
        private TableUpdater _tableData;
        private Image iconImage;
        private byte[] compressedFasta;
        private byte[] geneAnnotationData;
        private byte[] extensiveMeta;
        private string srcFilePath;
        private List<ATableCommand> _metaHistoryCommands = new List<ATableCommand>();
        private List<ATableCommand> _tableHistoryCommands = new List<ATableCommand>();
        private string[] idColumns = { EnumMTFKeys.primaryKey.ToString(), EnumMTFKeys.alternateTransitionName.ToString() };
        private string activeVersion = "";
        private Dictionary<string, string> _metaData = new Dictionary<string, string>();
        internal static string IDCOLUMNMETAKEY = "ID_COLUMNS";

        protected virtual int SEED1 { get { return _seed1; } }

        protected virtual int SEED2 { get { return _seed2; } }

        /// <summary>
        /// Data table of the kit, read from the file the first time it is accessed.
        /// </summary>
        private TableUpdater tableData
        {
            get
            {
                if (_tableData == null)
                    _tableData = readTableData();
                return _tableData;
            }
        }

        /// <summary>
        /// Meta data of the kit, read from the file the first time it is accessed.
        /// </summary>
        private Dictionary<string, string> metaData
        {
            get
            {
                if (_metaData == null)
                    _metaData = readMetaData();
                return _metaData;
            }
        }

        private List<ATableCommand> tableHistoryCommands
        {
            get
            {
                if (_tableHistoryCommands == null)
                    _tableHistoryCommands = readTableHistory();
                return _tableHistoryCommands;
            }
        }

        private List<ATableCommand> metaHistoryCommands
        {
            get
            {
                if (_metaHistoryCommands == null)
                    _metaHistoryCommands = readMetaHistory();
                return _metaHistoryCommands;
            }
        }

        #endregion Fields


        #region Constructors


        /// <summary>
        /// Checks a file and says if it is readable as a kit.
        /// </summary>
        /// <param name="src">File to read and analyze.</param>
        /// <returns></returns>
        public static bool isKit(string src)
        {
            Stream fileStream = File.Open(src, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                FileHeader header = new FileHeader(fileStream);
                return true;
            }
            catch (VersionNotSupportedException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                return false;
            }
            finally
            {
                fileStream.Close();
            }
        }


        /// <summary>
        /// Contructor that takes a file and udpacks it like a package to mirror it into DataTable elments to be read by the corresponding adapters.
        /// Takes all elements attached to the file like hitory of changes, Meta data information and the actual data in the DataTable, splitting them in order
        /// to be read independently.
        /// </summary>
        /// <param name="src">File to be read</param>
        public VersionableKitFile(string src)
        {
            this.srcFilePath = src;
            Stream fileStream = File.Open(src, FileMode.Open, FileAccess.Read, FileShare.Read);
            header = new FileHeader(fileStream);
            versionInfoData = readVersionInfo(getBlock(fileStream, header.VersioningInfoTable.Offset, header.VersioningInfoTable.Length));
            versionInfoMeta = readVersionInfo(getBlock(fileStream, header.VersioningInfoMeta.Offset, header.VersioningInfoMeta.Length));

            if (header.Version >= Versions.VKV2)
            {
                byte[] b = new byte[1024];
                activeVersion = BinaryConverter.readString(BinaryConverter.read(getBlock(fileStream, header.ActiveVersion.Offset, header.ActiveVersion.Length), ref b, (int)header.ActiveVersion.Length), (int)header.ActiveVersion.Length);
            }
            _metaData = readMetaData(getBlock(fileStream, header.BasicMeta.Offset, header.BasicMeta.Length));
            _tableHistoryCommands = null;
            _metaHistoryCommands = null;


            if (this.header.Version == Versions.VKV1)
            {
                string[] allVersions = getAllVersionNames();
                activeVersion = allVersions[allVersions.Length - 1];
            }

            if (this.header.Version >= Versions.VKV3 && header.IconFile.Length > 0)
                iconImage = readImage(getBlock(fileStream, header.IconFile.Offset, header.IconFile.Length));
            fileStream.Close();
        }

        private Image readImage(MemoryStream memStream)
        {
            try
            {
                Image img = Image.FromStream(memStream);
                return img;
            }
            catch { }
            return null;
        }

        public Versions FileTypeVersion { get { return header.Version; } }

        private Dictionary<string, string> readMetaData()
        {
            if (System.IO.File.Exists(this.srcFilePath))
            {
                Stream fileStream = File.Open(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Dictionary<string, string> meta = readMetaData(getBlock(fileStream, header.BasicMeta.Offset, header.BasicMeta.Length));
                fileStream.Close();
                return meta;
            }
            return null;
        }

        private TableUpdater readTableData()
        {
            if (File.Exists(this.srcFilePath))
            {
                Stream fileStream = File.Open(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                TableVersioningFramework.TableUpdater dataTable = readDataTable(getBlock(fileStream, header.Table.Offset, header.Table.Length));
                fileStream.Close();
                return dataTable;
            }
            return null;
        }

        private List<ATableCommand> readTableHistory()
        {
            if (File.Exists(this.srcFilePath))
            {
                Stream fileStream = File.Open(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                List<ATableCommand> commands = readCommands(getBlock(fileStream, header.TableHistory.Offset, header.TableHistory.Length));
                fileStream.Close();
                return commands;
            }
            return null;
        }

        private List<ATableCommand> readMetaHistory()
        {
            if (File.Exists(this.srcFilePath))
            {
                Stream fileStream = File.Open(this.srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                List<ATableCommand> commands = readCommands(getBlock(fileStream, header.MetaHistory.Offset, header.MetaHistory.Length));
                fileStream.Close();
                return commands;
            }
            return null;
        }

        private VersionableKitFile() { }

        /// <summary>
        /// Constructor thahat takes a List of string and a Dictionary of pais of string with the information for Meta data to save as kit file.
        /// Metadata is defined by a string-string dictionary, where keys are the Meta Identifier and the value is the Meta Information. This
        /// identifier makes easy the comparison in order to know which key relates to a specific variable in the software you are using.
        /// </summary>
        /// <param name="tableData"></param>
        /// <param name="metaData"></param>
        public VersionableKitFile(List<String> tableData, Dictionary<String, String> metaData, string[] idColumns = null)
        {
            this.idColumns = idColumns != null ? idColumns : this.idColumns;
            init(tableData, metaData);
        }

        public VersionableKitFile(DataTable data, Dictionary<String, String> metaData)
        {
            string line = "";
            string separator = "\t";

            List<String> stringTable = new List<string>();
            for (int i = 0; i < data.Columns.Count; i++)
            {
                line += i > 0 ? separator : "";
                line += data.Columns[i].ColumnName.ToCSVCell(separator);
            }
            stringTable.Add(line);

            for (int i = 0; i < data.Rows.Count; i++)
            {
                line = "";

                for (int j = 0; j < data.Rows[i].ItemArray.Length; j++)
                {
                    line += j > 0 ? separator : "";
                    line += data.Rows[i].ItemArray[j].ToCSVCell(separator);
                }
                stringTable.Add(line);
            }
            init(stringTable, metaData);
        }

        private void init(List<String> tableData, Dictionary<String, String> metaData)
        {
            if (tableData != null)
                _tableData = new TableUpdater(tableData, this.idColumns);
            _metaData = metaData;
            versionInfoData = new Dictionary<string, int>();
            versionInfoMeta = new Dictionary<string, int>();
            _tableHistoryCommands = new List<ATableCommand>();
            _metaHistoryCommands = new List<ATableCommand>();

            String version = getNewVersionName();
            this.activeVersion = version;
            versionInfoMeta[version] = metaHistoryCommands.Count;
            versionInfoData[version] = tableHistoryCommands.Count;
        }
        #endregion Constructors

        private string getIDColumnMeta()
        {
            StringBuilder idmeta = new StringBuilder();
            string glue = "";
            for (int i = 0; i < this.idColumns.Length; i++)
            {
                idmeta.Append(glue);
                idmeta.Append(this.idColumns[i]);
                glue = "|";
            }
            return idmeta.ToString();
        }

        /// <summary>
        /// Function to update the data stored into the kit. Identifies the lastest version and based on that, it introduces the new update information
        /// with the corresponding metadata as columns control the nature of the table. 
        /// </summary>
        /// <param name="newData">Updated data as a list of strings</param>
        /// <param name="newMeta">New metadata as a dictionary of string, string with the information for each meta variable.</param>
        /// <param name="versionName">The version report columns are calculated if null.</param>
        /// <param name="updateWithoutRemove">The version report columns are calculated if null.</param>
        /// <param name="newIdColums">String containing the information on how the new columns are defined</param>
        internal void update(List<String> newData, Dictionary<String, String> newMeta, String versionName, bool updateWithoutRemove, string[] newIdColums = null)
        {
            if (newIdColums != null)
                this.idColumns = newIdColums;
            if (newMeta != null)
                newMeta[IDCOLUMNMETAKEY] = getIDColumnMeta();

            // We allways need to update to the latest version
            setThisToLatestVersion();

            // Updating two tables: One for the data, another for the metadata
            TableUpdater metaTableUpdater = new TableUpdater(metaData);
            List<ATableCommand> metaChanges = newMeta != null ? metaTableUpdater.update(newMeta) : new List<ATableCommand>();
            List<ATableCommand> dataChanges = newData != null ? tableData.update(newData, '\t', updateWithoutRemove, newIdColums) : new List<ATableCommand>();

            // As we have new commands, the total history of commands. For the data table, these are the commands included when "tab" is used as a separation character. 
            if (newMeta != null)
                _metaData = newMeta;
            tableHistoryCommands.AddRange(dataChanges);
            metaHistoryCommands.AddRange(metaChanges);

            // Finally, we add the new version
            this.versionInfoMeta[versionName] = metaHistoryCommands.Count;
            this.versionInfoData[versionName] = tableHistoryCommands.Count;

            // Making the current version not only the latest but also the active version

            this.activeVersion = versionName;
        }


        /// <summary>
        /// Function to update the data stored into the kit. Identifies the lastest version and based on that, it introduces the new update information
        /// with the corresponding metadata as columns control the nature of the table. 
        /// </summary>
        /// <param name="newData">Updated data as a list of strings</param>
        /// <param name="newMeta">New metadata as a dictionary of string, string with the information for each meta variable.</param>
        /// <param name="updateWithoutRemove">The version report columns are calculated if null.</param>
        /// <param name="newIdColums">String containing the information on how the new columns are defined</param>
        /// <param name="versionName">The version report columns are calculated if null.</param>
        public void update(List<String> newData, Dictionary<String, String> newMeta, bool updateWithoutRemove, string[] newIdColums = null, string versionName = null)
        {
            versionName = versionName == null ? getNewVersionName() : versionName;
            idColumns = newIdColums == null ? idColumns : newIdColums;
            update(newData, newMeta, versionName, updateWithoutRemove, idColumns);
        }


        /// <summary>
        /// Sets this to a specific version. We can revert the changes in order to come to the version we want.
        /// </summary>
        /// <param name="version"></param>
        private void setThisToVersion(string version)
        {
            if (!this.activeVersion.Equals(version))
            {
                VersionableKitFile vKit = this.getVersion(version);
                this.activeVersion = vKit.activeVersion;
                header = vKit.header ?? header;
                _metaData = vKit.metaData;
                _metaHistoryCommands = vKit.metaHistoryCommands;
                srcFilePath = vKit.srcFilePath ?? srcFilePath;
                _tableData = vKit.tableData;
                _tableHistoryCommands = vKit.tableHistoryCommands;
                versionInfoData = vKit.versionInfoData;
                versionInfoMeta = vKit.versionInfoMeta;
            }

        }

        /// <summary>
        /// Sysyem automatically assumes the latest version as the version to show or to update. 
        /// </summary>
        private void setThisToLatestVersion()
        {
            string[] versions = getAllVersionNames();
            setThisToVersion(versions[versions.Length - 1]);
        }

        /// <summary>
        /// Deletes an specific version and fixes the offset in order to read the information as only in this version.
        /// </summary>
        /// <param name="version">Version to be deleting.</param>
        /// <returns></returns>
        public bool deleteVersion(string version)
        {
            // First we get all the versions in order to identify the position of the version we want to delete.
            string[] vs = getAllVersionNames();

            // Unless it is the only version left
            if (vs.Length > 1)
            {
                int versionIndex;
                // Firstly, we check if the version is the active version. If it is, we set the active version to another version, this is previous to the in-going version, unless it is the first one. 
                // In this situation, we set it to the following one. 
                if (version.Equals(this.activeVersion))
                {
                    versionIndex = getVersionIndex(version);
                    int index = versionIndex == Count - 1 ? versionIndex - 1 : versionIndex + 1;
                    setThisToVersion(vs[index]);
                }

                // Once we have set it, we proceed to operate over the history in order to delete the part worth that version.
                // Depending on which version are we deleting, the changes we need to delete belongs to the history of changes:
                if (vs[0].Equals(version))
                {
                    // In the case it is the first version, we remove the elements in the interval of changes until the second version included, this is, all the elements made in the first version. 
                    int tablePosition = versionInfoData[vs[1]];
                    int metaPosition = versionInfoMeta[vs[1]];

                    foreach (string s in vs)
                    {
                        versionInfoMeta[s] -= metaPosition;
                        versionInfoData[s] -= tablePosition;
                    }
                    tableHistoryCommands.RemoveRange(0, tablePosition);
                    metaHistoryCommands.RemoveRange(0, metaPosition);
                }
                else if (vs[vs.Length - 1].Equals(version))
                {
                    // In the case it is the last version, we remove the elements in the interval of changes until the second-to-last version is included, I.E.: all the elements made in the last version
                    int tablePosition = versionInfoData[vs[vs.Length - 2]];
                    int metaPosition = versionInfoMeta[vs[vs.Length - 2]];
                    _tableHistoryCommands = tableHistoryCommands.GetRange(0, tablePosition);
                    _metaHistoryCommands = metaHistoryCommands.GetRange(0, metaPosition);
                }
                // Any other situation would involve removing elements in the middle. The following version (the latexr one) is affected by that removal. 
                // They are removed from the Dictionary containing the number of commands for each version.
                this.versionInfoData.Remove(version);
                this.versionInfoMeta.Remove(version);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool containsVersion(string version)
        {
            return this.versionInfoData.ContainsKey(version);
        }

        /// <summary>
        /// Tells us in which index position is a version in the whole file, versions can be updated.
        /// </summary>
        /// <param name="version">String containing the name of the version we are looking at.</param>
        /// <returns></returns>
        private int getVersionIndex(string version)
        {
            string[] versions = getAllVersionNames();
            int i = 0;
            for (i = 0; i < versions.Length && !versions[i].Equals(version); i++) { }
            if (i < 0 || i >= versions.Length)
            {
                return -1;
            }
            else
            {
                return i;
            }
        }


        /// <summary>
        /// Count the number of versions we have in our version attached file.
        /// </summary>
        public int Count { get { return getAllVersionNames().Length; } }


        /// <summary>
        /// Gets the active version. The active verion is the one we have set our file to. 
        /// </summary>
        /// <returns>String with the vesion name.</returns>
        public string getVersion()
        {
            return activeVersion;
        }

        /// <summary>
        /// Returns a local copy of the version we are looking for. 
        /// This allows us to handle different versions at the same time, as we are handling a local variable holding the data of that verion only.
        /// </summary>
        /// <param name="version">The version name we are interseted in.</param>
        /// <returns>A versionable kit file holding only the version we are interested in. </returns>
        public VersionableKitFile getVersion(string version)
        {
            if (this.versionInfoData.ContainsKey(version) && versionInfoData[version] <= this.tableHistoryCommands.Count && versionInfoMeta[version] <= metaHistoryCommands.Count)
            {
                VersionableKitFile vKitFile = this;

                // Takes the id columns stored in the meta data
                vKitFile.idColumns = !metaData.ContainsKey(IDCOLUMNMETAKEY) ? this.idColumns : this.metaData[IDCOLUMNMETAKEY].Split('|');
                var _tableData_ = tableData;
                TableUpdater newTableUpdater = _tableData_.getDeepCopy();
                TableUpdater metaTableUpdater = new TableUpdater(metaData);

                // We obtain the interval needed to be undone or redone in order to deliver the expected version desired
                int pos = versionInfoData[version];
                int currentPosition = versionInfoData[activeVersion];

                List<ATableCommand> commands = tableHistoryCommands.GetRange(Math.Min(currentPosition, pos), Math.Abs(currentPosition - pos));

                pos = versionInfoMeta[version];
                currentPosition = versionInfoMeta[activeVersion];

                List<ATableCommand> metaCommands = metaHistoryCommands.GetRange(Math.Min(currentPosition, pos), Math.Abs(currentPosition - pos));
                int order = versionInfoData[activeVersion].CompareTo(versionInfoData[version]);
                if (order == 0)
                    order = currentPosition.CompareTo(pos);
                if (order > 0) // active version later in time than the requested one
                {
                    newTableUpdater.undo(commands);
                    metaTableUpdater.undo(metaCommands);
                }
                else if (order < 0)
                {
                    newTableUpdater.execute(commands);
                    metaTableUpdater.execute(metaCommands);
                }

                // No other changes will be introduced, we force the history to be the active one.
                VersionableKitFile vKitFileCopy = new VersionableKitFile();
                vKitFileCopy.versionInfoData = this.versionInfoData;
                vKitFileCopy.versionInfoMeta = this.versionInfoMeta;
                matchVersionInfoData(ref vKitFileCopy.versionInfoData, ref vKitFileCopy.versionInfoMeta);
                vKitFileCopy._tableHistoryCommands = this.tableHistoryCommands;
                vKitFileCopy._metaHistoryCommands = this.metaHistoryCommands;

                // We need to set the version information, as we will have:
                vKitFileCopy.activeVersion = version;
                // The new updated data table with all the commands executed
                vKitFileCopy._tableData = newTableUpdater;
                // The icon image
                vKitFileCopy.iconImage = iconImage;
                // The fasta proteins
                vKitFileCopy.compressedFasta = getAttachedFASTABytes();
                vKitFileCopy.geneAnnotationData = getAttachedGOBytes();
                vKitFileCopy.extensiveMeta = this.getExtensiveMetaBytes();

                // And the Meta data.
                vKitFileCopy._metaData = metaTableUpdater.getDataDictionary();
                vKitFileCopy.idColumns = !vKitFileCopy.metaData.ContainsKey(IDCOLUMNMETAKEY) ? this.idColumns : vKitFileCopy.metaData[IDCOLUMNMETAKEY].Split('|');

                return vKitFileCopy;
            }
            return null;
        }

        /// <summary>
        /// Function to match the version names with their corresponding metadata versions. 
        /// </summary>
        /// <param name="dataInfo"></param>
        /// <param name="metaInfo"></param>
        private void matchVersionInfoData(ref Dictionary<string, int> dataInfo, ref Dictionary<string, int> metaInfo)
        {
            Dictionary<string, int> newDataInfo = new Dictionary<string, int>();
            Dictionary<string, int> newMetaInfo = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> kvp in dataInfo)
            {
                if (metaInfo.ContainsKey(kvp.Key))
                    newDataInfo[kvp.Key] = kvp.Value;
            }

            foreach (KeyValuePair<string, int> kvp in metaInfo)
            {
                if (newDataInfo.ContainsKey(kvp.Key))
                    newMetaInfo[kvp.Key] = kvp.Value;
            }
            dataInfo = newDataInfo;
            metaInfo = newMetaInfo;
        }

        /// <summary>
        /// Based on the dictionary relating a version name with the number of commands it contains, we revert everything to the version we have specified.
        /// </summary>
        /// <param name="version"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        protected static Dictionary<string, int> revertVersionInfo(string version, Dictionary<string, int> dic)
        {
            int pos = dic[version];
            Dictionary<string, int> result = new Dictionary<string, int>();
            foreach (KeyValuePair<string, int> couple in dic)
            {
                if (couple.Value <= pos)
                    result[couple.Key] = couple.Value;
            }
            return result;
        }



        /// <summary>
        /// Auxiliar fuction to create a new version in order to insert it and link it with the changes that will be made.
        /// </summary>
        /// <returns>String nameing the version</returns>
        public string getNewVersionName()
        {
            string result = Util.getTimeStampString();
            for (int seconds = 1; versionInfoMeta != null && versionInfoMeta.ContainsKey(result); seconds++)
            {
                result = Util.getTimeStampString(DateTime.Now.AddSeconds(seconds));
            }
            return result;
        }

        private Dictionary<string, int> readVersionInfo(MemoryStream stream)
        {
            CryptoReader crUTF8Read = new CryptoReader(getKey(SEED1), getVector(SEED2), stream);
            Dictionary<string, int> result = new Dictionary<string, int>();
            string line = "";
            while ((line = crUTF8Read.ReadLine()) != null)
            {
                string[] keyValue = line.Split('=');
                result.Add(keyValue[0], int.Parse(keyValue[1]));
            }
            crUTF8Read.Close();
            return result;
        }

        private Dictionary<string, string> readMetaData(MemoryStream stream)
        {
            CryptoReader crUTF8Read = new CryptoReader(getKey(SEED1), getVector(SEED2), stream);
            Dictionary<string, string> result = new Dictionary<string, string>();
            string line = "";
            while ((line = crUTF8Read.ReadLine()) != null)
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                {
                    string key = line.Substring(0, pos);
                    string value = line.Substring(pos + 1, line.Length - (pos + 1));
                    value = value.parseCSVCell();
                    result[key] = value;

                }
            }
            if (result != null && result.ContainsKey(VersionableKitFile.IDCOLUMNMETAKEY))
            {
                this.idColumns = result[VersionableKitFile.IDCOLUMNMETAKEY].Split('|');
            }
            crUTF8Read.Close();
            return result;
        }

        private List<ATableCommand> readCommands(MemoryStream stream)
        {
            CryptoReader crUTF8Read = new CryptoReader(getKey(SEED1), getVector(SEED2), stream);
            List<ATableCommand> result = new List<ATableCommand>();
            string line = "";
            while ((line = crUTF8Read.ReadLine()) != null)
            {
                result.Add(ATableCommand.Parse(line));
            }
            crUTF8Read.Close();
            return result;
        }


        /// <summary>
        /// Function that resets the information in the data table and the metadata table in the kit in order to read it again. 
        /// </summary>
        public void Flush()
        {
            _tableData = null;
            _metaData = null;
        }

        /// <summary>
        /// Function that loads the Meta data table in the kit.
        /// </summary>
        /// <returns></returns>
        public Dictionary<String, String> getMetaData()
        {
            return metaData;
        }

        /// <summary>
        /// Function to update the information of the icon image in order to show the proper one in the Database Explorer.
        /// </summary>
        /// <param name="img"></param>
        public void setIconImage(Image img)
        {
            this.iconImage = img;
        }

        /// <summary>
        /// Function to attach to the file the information about the fasta protein group files connected to the data.
        /// Why do we need the fastas? Because we don't want to keep misreadings. We need to know exactly what is our structure in proteins in order to identify the 
        /// proper protein from the proper organisme (some proteins have the same sequence, we need to know which one is the one reporting the info).
        /// </summary>
        /// <param name="managedFasta">Fasta file to attach.</param>
        /// <param name="digestOptions"></param>
        public void setFastaData(ManagedFASTAFile[] managedFasta, DigestOptions[] digestOptions)
        {
            this.compressedFasta = ManagedFastaToByte(managedFasta, digestOptions);
        }

        public static byte[] ManagedFastaToByte(ManagedFASTAFile[] managedFasta, DigestOptions[] digestOptions)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryConverter.write(memoryStream, BinaryConverter.toByte(digestOptions.Length));

            for (int i = 0; i < digestOptions.Length; i++)
            {
                BinaryConverter.write(memoryStream, digestOptions[i].ToByte());
            }

            BinaryConverter.write(memoryStream, BinaryConverter.toByte(managedFasta.Length));
            for (int i = 0; i < managedFasta.Length; i++)
            {
                MemoryStream ms = new MemoryStream();
                managedFasta[i].saveAs(ms);
                long length = ms.Length;
                BinaryConverter.write(memoryStream, BinaryConverter.toByte(length));
                ms.Position = 0;
                ms.CopyTo(memoryStream);
                ms.Close();
            }
            byte[] result = memoryStream.ToArray();
            memoryStream.Close();
            return result;
        }

        /// <summary>
        /// Function to attach to the file the gene ontology information connected to the dataset.
        /// </summary>
        /// <param name="annotations">Proteins or annotations needed to attach to the xkit package.</param>
        public void setGeneAnnotationData(ManagedGeneAnnotationFile[] annotations)
        {
            if (annotations != null && annotations.Length > 0)
                this.geneAnnotationData = ManagedGeneAnnotationsToByte(annotations);
        }

        public void setExtensiveMetaData(Dictionary<string, string> extensiveMetaDic)
        {
            if (extensiveMetaDic != null)
            {
                MemoryStream memoryStream = new MemoryStream();
                GZipStream gs = new GZipStream(memoryStream, CompressionMode.Compress, true);
                BinaryConverter.write(gs, BinaryConverter.objectToByte(extensiveMetaDic));
                gs.Close();
                this.extensiveMeta = memoryStream.ToArray();
                memoryStream.Close();
            }
        }

        public static byte[] ManagedGeneAnnotationsToByte(ManagedGeneAnnotationFile[] annotations)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryConverter.write(memoryStream, BinaryConverter.toByte(annotations.Length));
            byte[][] streams = new byte[annotations.Length][];

            for (int i = 0; i < annotations.Length; i++)
            {
                MemoryStream mem = new MemoryStream();
                annotations[i].saveToStream(mem);
                streams[i] = mem.ToArray();
                mem.Close();
                BinaryConverter.write(memoryStream, BinaryConverter.toByte(streams[i].Length));
            }

            for (int i = 0; i < streams.Length; i++)
            {
                memoryStream.Write(streams[i], 0, streams[i].Length);
            }
            byte[] result = memoryStream.ToArray();
            memoryStream.Close();
            return result;
        }

        public Image getIconImage()
        {
            return iconImage;
        }

        public IReader getDataReader(bool buffered = true)
        {
            if (buffered)
            {
                if (_tableData == null)
                {
                    Stream fileStream = File.Open(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    MemoryStream block = getBlock(fileStream, header.Table.Offset, header.Table.Length);
                    fileStream.Close();
                    _tableData = readDataTable(block);
                }
                return _tableData.getTableReader();
            }
            else
            {
                // Reading the table directly from the file without buffering it in the table updater.
                Stream fileStream = File.Open(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                fileStream.Seek(header.Table.Offset, SeekOrigin.Begin);
                IReader dataReader = null;
                if (header.Version >= Versions.VKV4_Zipped_FASTA)
                {
                    // Putting the reader in the position where it is supposed to start after decoding
                    MemoryStream block = getBlock(fileStream, header.Table.Offset, header.Table.Length);
                    fileStream.Close();
                    // Buffering the data after encoding
                    MemoryStream stream = new MemoryStream((int)block.Length);
                    Stream stream1 = CryptoReader.getReadingCryptoStream(getKey(SEED1), getVector(SEED2), block);
                    stream1.CopyTo(stream);
                    stream1.Close();
                    // Bufferting the data after decoding and using that as a source stream
                    stream.Position = 0;
                    dataReader = new ZipReader(stream);
                }
                else
                {
                    dataReader = new CryptoReader(getKey(SEED1), getVector(SEED2), fileStream);
                    ((CryptoReader)dataReader).CloseSourceStreamOnClosing = true;
                }

                return dataReader;
            }
        }

        private TableUpdater readDataTable(MemoryStream block)
        {
            List<string> dataTable = new List<string>();
            IReader dataReader = null;
            if (header.Version >= Versions.VKV4_Zipped_FASTA)
            {
                // Buffering the data after encoding
                MemoryStream stream = new MemoryStream((int)block.Length);
                Stream stream1 = CryptoReader.getReadingCryptoStream(getKey(SEED1), getVector(SEED2), block);
                stream1.CopyTo(stream);
                stream1.Close();
                // Bufferting the data after decoding and using that as a source stream
                stream.Position = 0;
                dataReader = new ZipReader(stream);
            }
            else
            {
                dataReader = new CryptoReader(getKey(SEED1), getVector(SEED2), block);
                ((CryptoReader)dataReader).CloseSourceStreamOnClosing = true;
            }

            string line = "";
            while ((line = dataReader.ReadLine()) != null)
            {
                dataTable.Add(line);
            }
            TableUpdater data = new TableUpdater(dataTable, idColumns);
            dataReader.Close();
            return data;
        }


        public bool hasProteinInferenceInformation()
        {
            return this.header != null && header.FASTAFile != null && header.FASTAFile.Length > 0;
        }

        /// <summary>
        /// Tells us if this file has gene annotation tables.
        /// </summary>
        /// <returns></returns>
        public bool hasGeneAnnotation()
        {
            return (header != null && header.GeneAnnotation != null && header.GeneAnnotation.Length > 0);
        }

        public bool hasExtensiveMeta()
        {
            return (header != null && header.ExtensiveMeta != null && header.ExtensiveMeta.Length > 0);
        }

        public Dictionary<string, string> getExtensiveMeta()
        {
            Dictionary<string, string> extensiveMetaDic = null; 
            if (hasExtensiveMeta())
            {
                byte[] bytes = getExtensiveMetaBytes();
                if (bytes != null)
                {
                    MemoryStream memoryStream = new MemoryStream(bytes);
                    GZipStream gs = new GZipStream(memoryStream, CompressionMode.Decompress);
                    extensiveMetaDic = (Dictionary<string, string>)BinaryConverter.readObject(gs, typeof(Dictionary<string, string>));
                    gs.Close();
                }
            }
            return extensiveMetaDic;
        }


        /// <summary>
        /// Obtains the gene annotation files as a stream block present in the xkit file.
        /// </summary>
        /// <param name="loadOnlyHeader">TRUE if we want to load only the heders, to reduce the memory imprint in the system.</param>
        /// <returns>A ManagedGeneAnnotationFile array holding all the information in the GeneAnnotationFiles stored in the Kit File.</returns>
        public ManagedGeneAnnotationFile[] getAttachedGeneAnnotations(bool loadOnlyHeader = false)
        {
            if (hasGeneAnnotation())
            {
                Stream fileStream = new System.IO.FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                fileStream.Position = header.GeneAnnotation.Offset;

                int fileCount = BinaryConverter.readInt(fileStream);

                int[] pos = new int[fileCount];
                for (int i = 0; i < fileCount; i++)
                {
                    pos[i] = BinaryConverter.readInt(fileStream) + (i > 0 ? pos[i - 1] : 0);
                }

                long initPosition = fileStream.Position;

                ManagedGeneAnnotationFile[] result = new ManagedGeneAnnotationFile[fileCount];
                for (int i = 0; i < fileCount; i++)
                {
                    if (i > 0)
                        fileStream.Position = initPosition + pos[i - 1];
                    result[i] = ManagedGeneAnnotationFile.loadFromStream(fileStream, loadOnlyHeader);
                }


                fileStream.Close();
                return result;
            }
            return null;
        }

        private byte[] getAttachedFASTABytes()
        {
            if (compressedFasta != null)
            {
                return compressedFasta;
            }
            else if (header != null && header.FASTAFile.Length > 0)
            {
                Stream fileStream = new System.IO.FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                MemoryStream block = getBlock(fileStream, header.FASTAFile.Offset, header.FASTAFile.Length);
                fileStream.Close();
                byte[] result = block.ToArray();
                block.Close();
                return result;
            }
            return null;
        }

        private byte[] getAttachedGOBytes()
        {
            if (geneAnnotationData != null)
            {
                return geneAnnotationData;
            }
            else if (header != null && header.GeneAnnotation.Length > 0)
            {
                Stream fileStream = new System.IO.FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                MemoryStream block = getBlock(fileStream, header.GeneAnnotation.Offset, header.GeneAnnotation.Length);
                fileStream.Close();
                byte[] result = block.ToArray();
                block.Close();
                return result;
            }
            return null;
        }

        private byte[] getExtensiveMetaBytes()
        {
            if (extensiveMeta != null)
            {
                return extensiveMeta;
            }
            else if (header != null && header.ExtensiveMeta != null && header.ExtensiveMeta.Length > 0)
            {
                Stream fileStream = new System.IO.FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                MemoryStream block = getBlock(fileStream, header.ExtensiveMeta.Offset, header.ExtensiveMeta.Length);
                fileStream.Close();
                byte[] result = block.ToArray();
                block.Close();
                return result;
            }
            return null;
        }

        /// <summary>
        /// Obtains the FASTA protein group files as a stream block present in the xkit file.
        /// </summary>
        /// <param name="loadOnlyHeader">TRUE if we want to load only the heders, to reduce the memory imprint in the system.</param>
        /// <returns>A managed FASTA file array holding all the information of the Fasta protein group files saved into the Xkit file.</returns>
        public Tuple<DigestOptions[],ManagedFASTAFile[]> getAttachedFASTAFiles(bool loadOnlyHeader = false)
        {
            if (hasProteinInferenceInformation())
            {
                Stream fileStream = new System.IO.FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                DigestOptions[] digestOptions = null;
                MemoryStream block = getBlock(fileStream, header.FASTAFile.Offset, header.FASTAFile.Length);
                fileStream.Close();
                int fileCount = BinaryConverter.readInt(block);
                if (fileCount > 0)
                {
                    if (this.header.Version >= Versions.VKV6_DigestOptions)
                    {
                        digestOptions = new DigestOptions[fileCount];
                        for (int i = 0; i < digestOptions.Length; i++)
                            digestOptions[i] = DigestOptions.Parse(block);
                    }
                    fileCount = BinaryConverter.readInt(block);

                    ManagedFASTAFile[] result = new ManagedFASTAFile[fileCount];
                    for (int i = 0; i < fileCount; i++)
                    {
                        long length = BinaryConverter.readLong(block);

                        byte[] bytes = new byte[length];
                        block.Read(bytes, 0, bytes.Length);

                        MemoryStream ms = new MemoryStream(bytes);
                        ms.Position = 0;

                        result[i] = ManagedFASTAFile.loadFromStream(ms, loadOnlyHeader);
                    }
                    if (result.Length == 1 && digestOptions != null && digestOptions.Length > 1)
                    {
                        ManagedFASTAFile[] result2 = new ManagedFASTAFile[digestOptions.Length];
                        for (int i = 0; i < result2.Length; i++)
                        {
                            result2[i] = result[0];
                        }
                        result = result2;
                    }
                    
                    return new Tuple<DigestOptions[], ManagedFASTAFile[]>(digestOptions, result);
                }
            }
            return null;
        }
        #region privateMethods

        internal List<ATableCommand> getFullMetaHistory()
        {
            return this.metaHistoryCommands;
        }

        internal List<ATableCommand> getFullDataHistory()
        {
            return this.tableHistoryCommands;
        }

        internal Dictionary<string, int> getMetaVersionSteps()
        {
            return this.versionInfoMeta;
        }

        internal Dictionary<string, int> getTableVersionSteps()
        {
            return this.versionInfoData;
        }

        internal string[] getAllVersionNames()
        {
            List<string> names = new List<string>();
            foreach (string s in this.versionInfoData.Keys)
            {
                names.Add(s);
            }
            return names.OrderBy(s => versionInfoData[s]).ThenBy(s => versionInfoMeta[s]).ToArray();
        }

        #endregion privateMethods

        #region Save/Load/Update

        /// <summary>
        /// Saves the changes made to the currently opened file in the same path found in the Kit file internal parameter.
        /// </summary>
        public void save()
        {
            if (this.srcFilePath != null)
            {
                this.saveAs(this.srcFilePath);
            }
        }


        public VersionableKitFileWriter getKitFileWriter(string dest, string[] idColumns)
        {
            Stream fileStream = File.Open(dest + "tmp", FileMode.Create, FileAccess.Write, FileShare.None);
            if (idColumns != null)
                this.idColumns = idColumns;
            metaData[IDCOLUMNMETAKEY] = getIDColumnMeta();
            VersionableKitFileWriter writer = new VersionableKitFileWriter(fileStream, dest, tableHistoryCommands, metaHistoryCommands, versionInfoData, versionInfoMeta, getAttachedFASTABytes(), getAttachedGOBytes(), iconImage, this.activeVersion, SEED1, SEED2);
            writer.SetMeta(metaData);
            writer.SetExtensiveMetaBlock(getExtensiveMetaBytes());
            writer.CloseChildStream = true;
            return writer;
        }


        /// <summary>
        /// commmit meta changes of a specific file, other possibility is to load a file and commit the changes to it. 
        /// This should fail if the file does not exist.
        /// </summary>
        /// <returns></returns>
        public bool commitMetaChanges()
        {
            try
            {
                byte[] fasta = getAttachedFASTABytes();
                byte[] go = getAttachedGOBytes();
                byte[] extensiveMeta = getExtensiveMetaBytes();
                Stream fileStream = new System.IO.FileStream(srcFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                byte[] tableBytes = getBlock(fileStream, header.Table.Offset, header.Table.Length).ToArray();
                fileStream.Close();
                metaData[IDCOLUMNMETAKEY] = getIDColumnMeta();
                fileStream = File.Open(srcFilePath + "tmp", FileMode.Create, FileAccess.Write, FileShare.None);
                VersionableKitFileWriter writer = new VersionableKitFileWriter(fileStream, srcFilePath, tableHistoryCommands, metaHistoryCommands, versionInfoData, versionInfoMeta, fasta, go, iconImage, this.activeVersion, SEED1, SEED2);
                writer.SetMeta(metaData);
                writer.SetGeneAnnotationBlock(go);
                writer.SetFastaBock(fasta);
                writer.SetExtensiveMetaBlock(extensiveMeta);
                writer.CloseChildStream = true;
                fileStream.Write(tableBytes, 0, tableBytes.Length);
                writer.Close();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Saves the currently opened kit to a new location.
        /// </summary>
        /// <param name="destination">Location where the new kit is going to be stored.</param>
        public void saveAs(string destination)
        {
            bool flushTabAfterSaving = this._tableData == null; // if the table had not been loaded before, flush it, in order not to have too much RAM consumed in the useful session.
            metaData[IDCOLUMNMETAKEY] = getIDColumnMeta();
            byte[] extensiveMeta = getExtensiveMetaBytes(); // this prevents the extensive meta data from beign incorrectly saved.
            byte[] fasta = getAttachedFASTABytes(); // this prevents fasta contents from beign incorrectly saved.
            byte[] go = getAttachedGOBytes(); // this prevents go annotation contents from beign incorrectly saved.
            Stream fileStream = File.Open(destination + "tmp", FileMode.Create, FileAccess.Write, FileShare.None);
            VersionableKitFileWriter writer = new VersionableKitFileWriter(fileStream, destination, tableHistoryCommands, metaHistoryCommands, versionInfoData, versionInfoMeta, fasta, go, iconImage, this.activeVersion, SEED1, SEED2);
            writer.SetMeta(metaData);
            writer.SetExtensiveMetaBlock(extensiveMeta);
            writer.CloseChildStream = true;
            string line = "";
            IReader inputReader = this.getDataReader(this._tableData != null || this.header == null || this.header.Version < Versions.VKV4_Zipped_FASTA); // If it is not already loaded and it is a new version, read it directily.
            while ((line = inputReader.ReadLine()) != null)
            {
                writer.WriteLine(line);
                writer.Flush();
            }
            inputReader.Close();
            writer.Close();
            if (this.header != null)
                this.header.Version = FileHeader.getLatestFileVersion();
            if (flushTabAfterSaving)
            {
                this._tableData = null;
            }
        }

        #endregion Save/Load/Update

        #region save_auxiliary functions

        internal static byte[] writeDictionary<K, V>(Dictionary<K, V> info, int SEED1, int SEED2)
        {

            MemoryStream memoryStream = new MemoryStream();
            CryptoWriter crUTF8Write = new CryptoWriter(getKey(SEED1), getVector(SEED2), memoryStream);
            foreach (KeyValuePair<K, V> kvp in info)
            {
                if (kvp.Value != null)
                {
                    crUTF8Write.WriteLine(kvp.Key + "=" + kvp.Value.ToCSVCell('='));
                    crUTF8Write.Flush();
                }
            }

            crUTF8Write.FlushFinal();
            crUTF8Write.Close();

            byte[] bytes = memoryStream.ToArray();
            return bytes;
        }

        internal static byte[] writeCommands(List<ATableCommand> commands, int SEED1, int SEED2)
        {
            MemoryStream memoryStream = new MemoryStream();
            CryptoWriter crUTF8Write = new CryptoWriter(getKey(SEED1), getVector(SEED2), memoryStream);
            foreach (ATableCommand command in commands)
            {
                crUTF8Write.WriteLine(command.Serialize());
                crUTF8Write.Flush();
            }

            crUTF8Write.FlushFinal();
            crUTF8Write.Close();

            byte[] bytes = memoryStream.ToArray();
            return bytes;
        }

        #endregion save_auxiliary functions

        #region utilities

        public static MemoryStream getBlock(Stream stream, long offset, long length)
        {
            MemoryStream result = new MemoryStream();
            byte[] buffer = new byte[1024];
            stream.Seek(offset, SeekOrigin.Begin);

            long totalRead = 0;

            while (totalRead < length)
            {
                long length1 = buffer.Length < (length - totalRead) ? buffer.Length : (length - totalRead);
                stream.Read(buffer, 0, (int)length1);
                result.Write(buffer, 0, (int)length1);
                totalRead += length1;
            }
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        private static void StreamToFile(MemoryStream stream, Stream fileStream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            byte[] block = stream.ToArray();
            fileStream.Write(block, 0, block.Length);
        }

        internal static byte[] getKey(int seed)
        {
            byte[] key = new byte[32];
            Random r = new Random(seed);
            for (byte x = 1; x <= key.Length; x++)
            {
                key[x - 1] = (byte)(r.Next(255));
            }
            return key;
        }

        internal static byte[] getVector(int seed)
        {
            byte[] vector = new byte[16];
            Random r = new Random(seed);
            for (byte x = 1; x <= vector.Length; x++)
            {
                vector[x - 1] = (byte)(r.Next(255));
            }
            return vector;
        }

        #endregion utilities

        /// <summary>
        /// FileHeader class
        /// </summary>
        internal class FileHeader
        {
            #region Fields


            public Versions Version = Versions.VKV4_Zipped_FASTA; // If sommething goes wrong we is the overrall support.
            public MemoryBlock VersioningInfoTable = new MemoryBlock(0, 0);
            public MemoryBlock VersioningInfoMeta = new MemoryBlock(0, 0);
            public MemoryBlock ActiveVersion = new MemoryBlock(0, 0);
            public MemoryBlock Table = new MemoryBlock(0, 0);
            public MemoryBlock BasicMeta = new MemoryBlock(0, 0);
            public MemoryBlock TableHistory = new MemoryBlock(0, 0);
            public MemoryBlock MetaHistory = new MemoryBlock(0, 0);
            public MemoryBlock IconFile = new MemoryBlock(0, 0);
            public MemoryBlock FASTAFile = new MemoryBlock(0, 0);
            public MemoryBlock GeneAnnotation = new MemoryBlock(0, 0);
            public MemoryBlock ExtensiveMeta = new MemoryBlock(0, 0);

            #endregion Fields

            #region constructors

            public FileHeader()
            {
                Version = getLatestFileVersion();
            }

            public FileHeader(Stream fileStream)
                : this()
            {
                parse(fileStream);
            }

            #endregion constructors

            public static Versions getLatestFileVersion()
            {
                Versions[] vs = (Versions[])Enum.GetValues(typeof(Versions));
                return vs[vs.Length - 1];
            }

            #region methods

            private void parse(Stream fileStream)
            {
                byte[] buffer = new byte[1024];
                int strLength = BinaryConverter.readInt(BinaryConverter.read(fileStream, ref buffer, 4)); // Don't change this, as this positions are related to version 0. In order to take apart the file head for this version.
                string versionString = BinaryConverter.readString(BinaryConverter.read(fileStream, ref buffer, strLength * 2), strLength * 2);
                this.Version = Versions.VKV2;
                if (!Enum.TryParse<Versions>(versionString, out this.Version))
                {
                    throw new VersionNotSupportedException("Selected kit file is an unrecognized version!");
                }
                if (this.Version >= Versions.VKV1)
                {
                    long offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    long length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    this.VersioningInfoTable = new MemoryBlock(offset, length); // Byte positions of the versioning information of the table.

                    offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    this.VersioningInfoMeta = new MemoryBlock(offset, length); // Byte positions of the versioning information of the meta data.

                    if (this.Version >= Versions.VKV2)
                    {
                        offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        this.ActiveVersion = new MemoryBlock(offset, length); // Byte positions of the active version.
                    }

                    offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    this.Table = new MemoryBlock(offset, length); // Byte positions and size of the experimental data.

                    offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    this.BasicMeta = new MemoryBlock(offset, length);  // Byte positions and size of the Meta data.

                    offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    this.TableHistory = new MemoryBlock(offset, length); // Byte positions and size of the History of Versions.

                    offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                    this.MetaHistory = new MemoryBlock(offset, length); // Byte positions and size of the Meta data history.

                    if (this.Version >= Versions.VKV3)
                    {
                        offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        if ((offset >0) && (length>0))
                            this.IconFile = new MemoryBlock(offset, length); // Byte positions and size of the Icon file when storing a image in the kit.
                    }

                    if (this.Version >= Versions.VKV4_Zipped_FASTA)
                    {
                        offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        this.FASTAFile = new MemoryBlock(offset, length); // Byte positions and size of the Fasta file stored with the data.
                    }

                    if (this.Version >= Versions.VKV7_GeneAnnotation)
                    {
                        offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        this.GeneAnnotation = new MemoryBlock(offset, length); // Byte positions and size of the gene ontology stored with the data.
                    }

                    if (this.Version >= Versions.VKV8_ExtensiveMeta)
                    {
                        offset = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        length = BinaryConverter.readLong(BinaryConverter.read(fileStream, ref buffer, 8));
                        this.ExtensiveMeta = new MemoryBlock(offset, length); // Byte positions and size of the extensive Meta dictionary as a gzib compressed dictionary of strings.
                    }

                    return;
                }
                throw new FormatException();
            }

            public byte[] toByte()
            {
                MemoryStream stream = new MemoryStream();
                byte[] result = BinaryConverter.toByte(Version.ToString().Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(Version.ToString());
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(VersioningInfoTable.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(VersioningInfoTable.Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(VersioningInfoMeta.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(VersioningInfoMeta.Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(ActiveVersion.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(ActiveVersion.Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(Table.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(Table.Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(BasicMeta.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(BasicMeta.Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(TableHistory.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(TableHistory.Length);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(MetaHistory.Offset);
                stream.Write(result, 0, result.Length);
                result = BinaryConverter.toByte(MetaHistory.Length);
                stream.Write(result, 0, result.Length);
                if (IconFile != null)
                {
                    result = BinaryConverter.toByte(IconFile.Offset);
                    stream.Write(result, 0, result.Length);
                    result = BinaryConverter.toByte(IconFile.Length);
                    stream.Write(result, 0, result.Length);
                }
                else
                {
                    result = BinaryConverter.toByte(0);
                    result = BinaryConverter.toByte(0);
                }
                if (FASTAFile != null)
                {
                    result = BinaryConverter.toByte(FASTAFile.Offset);
                    stream.Write(result, 0, result.Length);
                    result = BinaryConverter.toByte(FASTAFile.Length);
                    stream.Write(result, 0, result.Length);
                }
                else
                {
                    result = BinaryConverter.toByte(0);
                    result = BinaryConverter.toByte(0);
                }

                if (GeneAnnotation != null)
                {
                    result = BinaryConverter.toByte(GeneAnnotation.Offset);
                    stream.Write(result, 0, result.Length);
                    result = BinaryConverter.toByte(GeneAnnotation.Length);
                    stream.Write(result, 0, result.Length);
                }
                else
                {
                    result = BinaryConverter.toByte(0);
                    result = BinaryConverter.toByte(0);
                }
                
                if (ExtensiveMeta != null)
                {
                    result = BinaryConverter.toByte(ExtensiveMeta.Offset);
                    stream.Write(result, 0, result.Length);
                    result = BinaryConverter.toByte(ExtensiveMeta.Length);
                    stream.Write(result, 0, result.Length);
                }
                else
                {
                    result = BinaryConverter.toByte(0);
                    result = BinaryConverter.toByte(0);
                }
                stream.Close();
                return stream.ToArray();
            }

            #endregion methods
        }
    }
}
