using CachingFramework;
using EnvironmentVariables;
using ProteomicsTools.Parser.MaxQuantModificationFile;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Telerik.WinControls.UI;

namespace ModificationDesigner
{

    /// <summary>
    /// Abstracts all interfaces to the local modification database.  
    /// Singleton, with singly initialized instance, from which modification services are provided.
    /// </summary>
    public class ModificationManager
    {
        /// <summary>
        /// Only buildInstance sets this field and only ClearInstance resets it, so the first
        /// successful build wins until it is cleared.
        /// </summary>
        static private ModificationManager instance = null;

        /// <summary>
        /// FIred when underlying file database is updated
        /// </summary>
        public event EventHandler<string[]> DBChanged;

        /// <summary>
        /// Raised only by the path-based buildInstance, and it is cleared after the first raise, so
        /// handlers added later are never called.
        /// </summary>
        static public event EventHandler<ModificationManager> InstanceCreated;

        /// <summary>
        /// Fills synonymMap with every requested synonym, each mapped to the repository
        /// modifications whose expanded synonyms contain it. The method returns true only if every
        /// synonym maps to exactly one modification. A synonym already present in synonymMap makes
        /// Add throw.
        /// </summary>
        public bool unambiguouslyMapSynonyms(HashSet<string> synonyms, ModificationObject[] allModifications, ref Dictionary<string, List<ModificationObject>> synonymMap)
        {
            Dictionary<string, List<ModificationObject>> mapBehindCommittedMods = new Dictionary<string, List<ModificationObject>>();
            string synonym;
            bool noAmbiguity = true;
            
            for (int j = 0; j < allModifications.Length; j++)
            {
                // Expanded synonyms are rebuilt before they are read, so the index reflects the
                // current synonyms and not a stale expansion.
                allModifications[j].RefreshExpandedSynonyms();
                List<string> expandedSynonyms = allModifications[j].ExpandedSynonyms.ToList();
                for (int k = 0; k < expandedSynonyms.Count; k++)
                {
                    synonym = expandedSynonyms[k];
                    if (mapBehindCommittedMods.ContainsKey(synonym))
                    {
                        // A modification that lists the same expanded synonym twice is added twice
                        // here, which makes that synonym count as ambiguous.
                        mapBehindCommittedMods[synonym].Add(allModifications[j]);
                    }
                    else
                        mapBehindCommittedMods.Add(synonym, new List<ModificationObject>() { allModifications[j] });
                }
            }

            List<ModificationObject> inRepository;
            List<string> sList = synonyms.ToList();
            for (int i = 0; i < sList.Count; i++)
            {
                synonym = sList[i];
                inRepository = null;
                if (!mapBehindCommittedMods.TryGetValue(synonym, out inRepository))
                {
                    // An unknown synonym still gets an entry, with an empty list, and it counts as
                    // ambiguous because its count is 0.
                    inRepository = new List<ModificationObject>();
                }
                synonymMap.Add(synonym, inRepository);

                // The loop keeps going after a miss, so the map is complete even when the result
                // is false.
                if (inRepository.Count != 1) noAmbiguity = false;
            }

            return noAmbiguity;
        }

        private ModificationManager(string modRepositoryPath, StreamReader reader)
        {
            pathToDB = modRepositoryPath;
            init(pathToDB, reader);
        }

        /// <summary>
        /// pathToDB is never set on this path, so a later flush works on a null path, which
        /// throws and is swallowed by flush.
        /// </summary>
        private ModificationManager(StreamReader reader)
        {
            init(reader);
        }

        public static bool HasInstanceBeenCreatedYet
        {
            get
            {
                return instance != null;

            }
        }

        /// <summary>
        /// A second call after an instance exists is silently ignored, and the new path and reader
        /// are not used.
        /// </summary>
        static public void buildInstance(string modRepositoryPath, StreamReader reader)
        {
            if (instance == null)
            {
                instance = new ModificationManager(modRepositoryPath, reader);
                if (InstanceCreated != null)
                {
                    InstanceCreated(instance, instance);
                    InstanceCreated = null;
                }
            }
        }

        public static void ClearInstance()
        {
            instance = null;
        }

        static public void buildInstance( StreamReader modReader)
        {
            if (instance == null)
            {
                // This overload never raises InstanceCreated.
                instance = new ModificationManager( modReader);
            }
        }

        /// <summary>
        /// Dictionary of modifications by modification title
        /// </summary>
        private Dictionary<string, ModificationObject> modificationsByTitle = new Dictionary<string, ModificationObject>(StringComparer.OrdinalIgnoreCase);

        public ModificationObject getModification(String name)
        {
            if (modificationsByTitle.ContainsKey(name))
                return modificationsByTitle[name];
            else return null;
        }

        public List<ModificationObject> getDateTimeSortedModifications()
        {
            List<ModificationObject> modList = getAllModifications().ToList();

            List<ModificationObject> sortedModList = new List<ModificationObject>();
            foreach (ModificationObject mod in modList)
            {
                // Modifications with a LastUsed of default(DateTime), meaning never used, are left
                // out of the sorted list.
                if (mod.LastUsed > new DateTime())
                {
                    sortedModList.Add(mod);
                }
            }
            sortedModList.Sort(ModificationObject.DateTimeComparer);
            return sortedModList;
        }

        public bool TryGetModification(string name , out ModificationObject modification)
        {
            return modificationsByTitle.TryGetValue(name,out modification);
        }

        public ModificationObject[] getAllModifications()
        {
            return modificationsByTitle.Values.ToArray();
        }

        /// <summary>
        /// n receives the total number of modifications before filtering. An empty filter list
        /// returns everything. Otherwise a modification is kept if any one of its categories is in
        /// the filter, and it is added at most once because of the break.
        /// </summary>
        public ModificationObject[] getCategoryFilteredModifications(List<string> categoryFilterList, ref int n)
        {
            ModificationObject[] allMods = getAllModifications();
            n = allMods.Length;

            List<ModificationObject> modsToAdd = new List<ModificationObject>();
            for (int i = 0; i < allMods.Length; i++)
            {
                if (categoryFilterList.Count == 0)
                {
                    modsToAdd.Add(allMods[i]);
                    continue;
                }
                foreach(string category in categoryFilterList)
                {
                    if (allMods[i].Categories.Contains(category))
                    {
                        modsToAdd.Add(allMods[i]);
                        break;
                    }
                }
                
            }

            return modsToAdd.ToArray();
        }

        /// <summary>
        /// Stores only each modification's title, and FromSerializationDictionary resolves it back
        /// by title. Renaming a modification between the two calls breaks the round trip.
        /// </summary>
        public Dictionary<string, string> ToSerializationDictionary(Dictionary<string, ModificationObject> dic)
        {
            Dictionary<string, string> outDic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, ModificationObject> entry in dic)
            {
                outDic[entry.Key] = entry.Value.Title;
            }
            return outDic;
        }

        /// <summary>
        /// Entries whose title is no longer in the repository are dropped from outDic, and the
        /// result becomes false. A null input yields an empty map and true.
        /// </summary>
        public bool FromSerializationDictionary(Dictionary<string, string> dic, out Dictionary<string, ModificationObject> outDic)
        {
            outDic = new Dictionary<string, ModificationObject>();
            bool allResolable = true;

            if (dic != null)
            {
                ModificationObject modObj;

                foreach (KeyValuePair<string, string> entry in dic)
                {
                    modObj = null;
                    // The title lookup ignores case only while modificationsByTitle is the
                    // case-insensitive dictionary it starts as. A dictionary loaded in init
                    // replaces it with whatever comparer it was saved with.
                    if (TryGetModification(entry.Value, out modObj))
                    {
                        outDic[entry.Key] = modObj;
                    }
                    else
                    {
                        allResolable = false;
                    }
                }
            }
            return allResolable;
        }

        /// <summary>
        /// Creates dictionary mapping CanonicalIDs to lists of modifications from all repository modifications
        /// </summary>
        /// <returns>Dictionary mapping CanonicalIDs to lists of modifications from all repository modifications</returns>
        public Dictionary<string, List<ModificationObject>> getCanonicalIdToModificationMap()
        {
            Dictionary<string, List<ModificationObject>> output = new Dictionary<string, List<ModificationObject>>();

            foreach (ModificationObject mo in getAllModifications())
            {
                List<ModificationObject> mos;
                if (!output.TryGetValue(mo.CanonicalKey, out mos))
                {
                    output[mo.CanonicalKey] = new List<ModificationObject>();
                }

                output[mo.CanonicalKey].Add(mo);
            }
            return output;
        }

        public Dictionary<string, ModificationObject> getSourceIdToModificationMap(ModificationSource source)
        {
            Dictionary<string, ModificationObject> output = new Dictionary<string, ModificationObject>();
            foreach (ModificationObject mo in getAllModifications())
            {
                // The key comes from the given source, and modifications without info for it are
                // skipped. If two modifications share that key, the later one overwrites the earlier.
                ModificationSourceInfo info = mo.getSourceInfo(source);
                if (info != null)
                    output[info.Key] = mo;
            }

            return output;
        }

        public List<RadListDataItem> getAllUserNames()
        {
            Dictionary<string, RadListDataItem> outData = new Dictionary<string, RadListDataItem>();
            foreach (ModificationObject mo in modificationsByTitle.Values.ToArray())
            {
                List<string> userNames = mo.getUserNames().ToList();
                foreach (string userName in userNames)
                {
                    RadListDataItem item = new RadListDataItem(userName, userName);
                    // Keying by name removes duplicates across modifications, and the last item
                    // seen for a name is the one kept.
                    outData[userName] = item;
                }
            }

            return outData.Values.ToList();
        }

        public List<RadListDataItem> getAllSynonyms()
        {
            Dictionary<string, RadListDataItem> outData = new Dictionary<string, RadListDataItem>();
            foreach (ModificationObject mo in modificationsByTitle.Values.ToArray())
            {
                List<string> synonyms = mo.Synonyms.ToList();
                foreach (string synonym in synonyms)
                {
                    RadListDataItem item = new RadListDataItem(synonym, synonym);
                    outData[synonym] = item;
                }
            }

            return outData.Values.ToList();
        }

        public List<RadListDataItem> getAllCategories(bool useDisplayName = true)
        {
            Array categoryArray = Enum.GetValues(typeof(ModificationType));
            Dictionary<string, RadListDataItem> data = new Dictionary<string, RadListDataItem>();
            RadListDataItem newItem;
            foreach (object category in categoryArray)
            {
                newItem = new RadListDataItem();
                if (useDisplayName)
                {
                    newItem.Text = EnumPropertyDisplayName.GetDisplayName((Enum)category);
                }
                else
                {
                    newItem.Text = category.ToString();
                }
                newItem.Value = category;
                // Enum members are keyed by ToString, so a stored category string equal to an enum
                // name does not add a second item.
                data[category.ToString()] = newItem;
            }

            foreach (ModificationObject mo in modificationsByTitle.Values.ToArray())
            {
                List<string> categories = mo.Categories.ToList();
                foreach (string cat in categories)
                {
                    if (!data.ContainsKey(cat))
                    {
                        data[cat] = new RadListDataItem(cat, cat);
                    }
                }
            }
            
            return data.Values.ToList();
        }

        public string[] getAllModificationNames()
        {
            return modificationsByTitle.Keys.ToArray();
        }

        static public ModificationManager getInstance()
        {
            if (instance == null)
            {
                // Calling this before any buildInstance throws. Callers can check
                // HasInstanceBeenCreatedYet first.
                throw new NullReferenceException("Instance must be initialized first");
            }

            return instance;
        }

        /// <summary>
        /// The finalizer writes the database too, while this object is still the current instance,
        /// so that state set since the last flush is persisted when the object is collected.
        /// </summary>
        ~ModificationManager()
        {
            // A finalizer must not throw, so a failed last write is dropped here.
            if (instance == this)
            {
                try
                {
                    flush();
                }
                catch
                {
                }
            }
        }

        public void flush()
        {
            Stream s = null;
            try
            {
                // The data is serialized and written to a temporary file first, which then
                // replaces the database file, so a failure leaves the previous file intact.
                // A failure is passed on to the caller, except for a manager without a database
                // path, which has nothing to write to.
                byte[] data = BinaryConverter.objectToByte(modificationsByTitle);
                string tempPath = Path.GetFullPath(this.pathToDB) + ".tmp";
                s = new FileStream(tempPath, FileMode.Create);
                BinaryConverter.write(s, data);
                s.Close();
                s = null;
                if (File.Exists(this.pathToDB))
                    File.Replace(tempPath, this.pathToDB, null);
                else
                    File.Move(tempPath, this.pathToDB);

            }
            catch
            {
                if (this.pathToDB != null)
                    throw;
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }
         
        }
        private void init( StreamReader modReader)
        {
            //first fill everything from maxquant
            MaxQuantModificationsFileHandler mqReader = new MaxQuantModificationsFileHandler(modReader);
            List<ModificationObject> maxQuantModifications = mqReader.readModificationsXML();

            for (int i = 0; i < maxQuantModifications.Count; i++)
            {
                saveModification( maxQuantModifications[i], false);
            }
            // The database path is null on this path, so this flush throws inside and writes
            // nothing.
            flush();
           
            
        }

        private string pathToDB;

        private void init(string modRepository, StreamReader maxQuantReader)
        {
            //we need to see if file exists
            bool fileExists = false;
            if (File.Exists(modRepository))
            {
                // This opens pathToDB and not the modRepository argument. The two are equal only
                // because the constructor assigns pathToDB first.
                FileStream fileStream = new FileStream(this.pathToDB, FileMode.Open);

                MemoryStream ms = new MemoryStream();
                fileStream.CopyTo(ms);
                fileStream.Close();

                ms.Position = 0;
                byte[] data =null;
                int size = (int)ms.Length;
                BinaryConverter.read(ms, ref data, size);

                    object retrievedObject = BinaryConverter.readObject(data, typeof(Dictionary<string,ModificationObject>));
                ms.Close();

                if (retrievedObject != null && retrievedObject is Dictionary<string,ModificationObject>)
                {
                    this.modificationsByTitle = (Dictionary<string, ModificationObject>)retrievedObject;
                    fileExists = true;
                }
                else
                {
                    // An unreadable file is moved aside to "<path>_corrupt", replacing any earlier
                    // corrupt copy, so that the reseed below can create a fresh file.
                    string corruptDBPath = modRepository + "_corrupt";

                    if (File.Exists(corruptDBPath)) File.Delete(corruptDBPath);
                    File.Move(modRepository, corruptDBPath);
                }
            }

            // With a null reader and no usable file, the store stays empty and no file is created.
            if (!fileExists && maxQuantReader != null)
            {

                // CreateNew throws if the file still exists. This holds here because a missing
                // file or one moved aside is the only way to reach this point.
                FileStream newFile = new FileStream(this.pathToDB,FileMode.CreateNew);
                newFile.Close();
                //first fill everything from maxquant
                MaxQuantModificationsFileHandler mqReader = new MaxQuantModificationsFileHandler(maxQuantReader);
                List<ModificationObject> maxQuantModifications = mqReader.readModificationsXML();

                for (int i = 0; i < maxQuantModifications.Count; i++)
                {
                    saveModification(maxQuantModifications[i], false);
                }

                flush();
            }
        }

        internal void addSynonyms(ModificationObject assignedModification, string key)
        {
            // The lookup is by the modification's current title. If the object was renamed without
            // saving it again, this throws KeyNotFoundException.
            this.modificationsByTitle[assignedModification.Title].Synonyms.Add(key);
            flush();
            
        }

        internal void removeSynonym(ModificationObject mo , string key)
        {
            modificationsByTitle[mo.Title].Synonyms.Remove(key);
            flush();
        }

        /// <summary>
        /// Imports all modifications in list without prompting user with a confirmation dialog
        /// </summary>
        public bool importBatchModifications(List<ModificationObject> newModificationList, ModificationSource source, Icon icon, ref int newModCtr, ref int mergedModCtr)
        {
            // The classification uses each new modification's CanonicalKey against the repository.
            // An exact source key match merges, a second new modification with a key already seen
            // becomes a conflict, and anything else is held as pairable. Only pairable entries
            // that were never matched get saved or merged after the loop.
            Dictionary<string, ModificationConflict> conflicts = new Dictionary<string, ModificationConflict>(); //to be populated with any conflicts between new modifications and modifications in repository described at bottom of this function's code
            Dictionary<string, List<ModificationObject>> canonicalIdToRepositoryModificationMap = getCanonicalIdToModificationMap(); // searchable map of modifications in repository
            HashSet<string> titlesOfNewModifications = new HashSet<string>(); // empty HashSet of modification titles

            /*   losely associated names are places in Titles, Synonyms, UserNames, or CanonicalIds of the 
             *   form canonicalId:id where id has no colons.  after all new modifications are identified, 
             *   denoted search and replace structures are consulted to map, when applicable, new modifications 
             *   that appear new, but are losley associated, into preexisting entries in repository 
            */
            Dictionary<string, ModificationObject> pairableNewModifications = new Dictionary<string, ModificationObject>(); // searchable map of new modifications that contain losely associated CanonicalIds

            // new modifications that could potentially pair 
            // key = canonicalKey of losely associated potentially pairable modification
            // value = tuple of first newModification with this canonicalKey and subequently encountered similar new modifications
            Dictionary<string, Tuple<ModificationObject, ModificationObject>> pairableConflicts = new Dictionary<string, Tuple<ModificationObject, ModificationObject>> ();

            foreach (ModificationObject newModification in newModificationList)
            {
                if (canonicalIdToRepositoryModificationMap.ContainsKey(newModification.CanonicalKey))
                {
                    List<ModificationObject> temp = canonicalIdToRepositoryModificationMap[newModification.CanonicalKey];
                    // With one repository match that has no info for this source, the first new
                    // modification is held as a tentative pair. A second new modification with the
                    // same key turns the pair into a conflict.
                    if (temp.Count == 1)
                    {
                        ModificationObject oldMod = temp[0];
                        ModificationSourceInfo oldinfo = oldMod.getSourceInfo(source);
                       
                        // This check must come before the conflicts check, because a key is in at
                        // most one of pairableConflicts and conflicts and is moved from the first
                        // to the second.
                        if (pairableConflicts.ContainsKey(newModification.CanonicalKey)) //second encounter of a teleslely associated canonicalID
                        {
                            /*
                             * 
                             * create new conflict, add original modification and new modification to repository
                             *  canonicalId:id could also be in title, synonym, or username
                             * of modification and new modification
                             */
                            ModificationConflict tempMC = new ModificationConflict();
                            // The branch order above ensures the key is not yet in conflicts, so
                            // Add does not throw.
                            conflicts.Add(newModification.CanonicalKey, tempMC);
                            tempMC.CandidateNewModifications.Add(pairableConflicts[newModification.CanonicalKey].Item2);
                            tempMC.CandidateNewModifications.Add(newModification);
                            tempMC.RepositoryModifications.Add(pairableConflicts[newModification.CanonicalKey].Item1);

                            // remove from pollable conflicts because conflicts now contains the canonicalId
                            pairableConflicts.Remove(newModification.CanonicalKey);
                        }
                        else if (conflicts.ContainsKey(newModification.CanonicalKey)) 
                        {
                            // add new modification to CandidateNewModifications of Modification Conflict already in conflicts 
                            conflicts[newModification.CanonicalKey].CandidateNewModifications.Add(newModification);
                        }
                        else if (oldinfo == null)
                        {

                            /* first encounter of a losely associated canonicalId where a modification exists in our repository with
                             * the same canonicalId but no new modifications have been identified that could be mapped to this modification in 
                             * our repository yet.  modification is not claimed as true new modification until proven otherwise.  

                             * assigned created tuple with repository modification with correctly mapable CanonicalID as first item 
                             *   and new modification with similarish CanonicalId as second item, then added pair to pairableConflicts
                            */
                            pairableConflicts[newModification.CanonicalKey] = new Tuple<ModificationObject, ModificationObject>(oldMod, newModification);
                        }
                        else
                        {
                            ModificationSourceInfo newInfo = newModification.getSourceInfo(source);
                            // newInfo is dereferenced without a null check, so a new modification
                            // without info for the source throws here.
                            if (oldinfo.Key.Equals(newInfo.Key)) //denotes a full match, simplemerge
                            {
                                oldMod.addSourceInfo(source, newInfo);
                                oldMod.addSynonyms(newModification.Synonyms.ToList());
                                mergedModCtr++;
                            }
                            else
                            {
                                ModificationConflict mc;
                                if (!conflicts.TryGetValue(newModification.CanonicalKey, out mc))
                                {
                                    mc = new ModificationConflict();
                                    mc.RepositoryModifications.Add(oldMod);
                                    conflicts.Add(newModification.CanonicalKey, mc);
                                }
                                mc.CandidateNewModifications.Add(newModification);
                            }
                        }
                    }
                    else
                    {
                        // With several repository matches, the new modification merges into the
                        // first one whose source key is equal. Otherwise it joins a conflict that
                        // lists every matching repository modification.
                        bool isUnique = true;
                        foreach (ModificationObject tempOldModification in temp)
	                    {
                            var tempModificationSourceInfo = tempOldModification.getSourceInfo(source);
                            var newModificationSourceInfo = newModification.getSourceInfo(source);
                            if (tempModificationSourceInfo != null && tempModificationSourceInfo.Key.Equals(newModificationSourceInfo.Key))
                            { 
                                tempOldModification.addSourceInfo(source, newModificationSourceInfo);
                                tempOldModification.addSynonyms(newModification.Synonyms.ToList());
                                mergedModCtr++;
                                isUnique = false;
                                break;
                            }
		                }

                        if (isUnique)
                        {
                            ModificationConflict mc;
                            if (!conflicts.TryGetValue(newModification.CanonicalKey, out mc))
                            {
                                mc = new ModificationConflict();
                                mc.RepositoryModifications.AddRange(temp);   
                                conflicts.Add(newModification.CanonicalKey, mc);
                            }

                            mc.CandidateNewModifications.Add(newModification);
                        }
                    }
                }
                else if (pairableNewModifications.ContainsKey(newModification.CanonicalKey))
                {
                    //new modification shares a loosely associated canonicalId with a previously encountered new modification
                    //and would otherwise be validated as a true new modification, but since neither of the new modifications
                    //have a one to one mapping with a corresponding repository modification, the new modifictions
                    // should be resolved in conjunction

                    //create Modification Conflict Data Structure
                    ModificationConflict temp = new ModificationConflict();
                    // add it to conflicts
                    conflicts.Add(newModification.CanonicalKey, temp);
                   
                    // add teh preexisting modification to its CandidateNewModifications 
                    temp.CandidateNewModifications.Add(pairableNewModifications[newModification.CanonicalKey]);
                    // add this encounter of similarishCannonicalId to its Candidate New Modifications
                    temp.CandidateNewModifications.Add(newModification);
                    
                    // After the move into conflicts, later modifications with this key go to the
                    // conflicts branch below.
                    pairableNewModifications.Remove(newModification.CanonicalKey);
                }
                else if (conflicts.ContainsKey(newModification.CanonicalKey))
                {
                    ModificationConflict temp = conflicts[newModification.CanonicalKey];
                    temp.CandidateNewModifications.Add(newModification);
                }
                else //char id still available in conflicts, so we're golden     assuming our pairings are all one to one for now
                {
                    // The title is made unique against both the repository and this batch before
                    // it is used as a save key, so no existing entry is overwritten.
                    validateNewModificationTitle(newModification, titlesOfNewModifications);
                    pairableNewModifications[newModification.CanonicalKey] = newModification;
                    // newModCtr also counts modifications that later turn into a conflict, so it
                    // can be higher than the number actually saved.
                    titlesOfNewModifications.Add(newModification.Title);

                    //if new, we're not going to bother saving now
                    //wait for completion, so we don't give the
                    //user the impression that we are
                    newModCtr++;
                }
            }
            //since no pairings occured at the end of this operation we don't have to resolve anything,
            //just save all the modifications in pairableNewModifications
            foreach (ModificationObject mo in pairableNewModifications.Values)
            {
                // Saving is deferred until the whole batch is classified, so a modification that
                // later pairs into a conflict is never stored.
                saveModification( mo, false);
            }

            //remaining unfilled pairable conflicts are new modifications that denote losely associated canonicalId
            //characteristic of a modification of a new modification with an existing modification in our repository
            // expressed as a tuple of repository modification (tuple.Item1) and new modification (tuple.Item2)
            foreach(KeyValuePair<string,Tuple<ModificationObject,ModificationObject>> pairableConflict in pairableConflicts)
            {
                ModificationObject mod = pairableConflict.Value.Item1;
                ModificationObject newModification = pairableConflict.Value.Item2;

                // push modification's source info and synonyms (which may contain loosely associated identifiers) to new modification with loosely associated canonical ids
                mod.addSourceInfo(source, newModification.getSourceInfo(source));
                mod.addSynonyms(newModification.Synonyms.ToList());
            }


            //see if we even need to present this to the user
            if (conflicts.Count > 0)
            {
                // Resolution is left to the dialog, and this method never flushes on the conflict
                // path. It returns true on both paths.
                ResolveModConflictForm resolveMCForm = new ResolveModConflictForm(conflicts, source, icon);
                resolveMCForm.ShowDialog();
                resolveMCForm.Dispose();
                return true;
            }
            else
            {
                flush();
                return true;
            }
            
        }

        /// <summary>
        /// Appends suffixes cumulatively. For example, "Ox" with "Ox" and "Ox_1" both taken becomes
        /// "Ox_1" and then "Ox_1_2". The title is mutated in place.
        /// </summary>
        public void validateNewModificationTitle(ModificationObject newMod, HashSet<string> newModificationTitles)
        {
            int i = 1;
            Dictionary<string, ModificationObject> repository = loadModifications();
            while (repository.ContainsKey(newMod.Title) || newModificationTitles.Contains(newMod.Title))
            {
                newMod.Title = newMod.Title + "_" + i;
                i++;
            }
        }

        public void saveModification(ModificationObject modification, bool doFlush = true)
        {
            // Saving under an existing title replaces that entry. Renaming a modification and
            // saving it again leaves the old-title entry in place.
            modificationsByTitle[modification.Title] = modification;
            if (doFlush)
                flush();
        }

        public void deleteModification(string name)
        {
            modificationsByTitle.Remove(name);
            flush();
        }

        /// <summary>
        /// This returns the live dictionary and not a copy, so callers' changes alter the store
        /// directly.
        /// </summary>
        public Dictionary<string, ModificationObject> loadModifications()
        {
            return modificationsByTitle;
        }
    }

    public class ModificationConflict
    {
        public ModificationConflict()
        {
            CandidateNewModifications = new List<ModificationObject>();
            RepositoryModifications = new List<ModificationObject>();
        }

        public List<ModificationObject> RepositoryModifications
        {
            get;
            set;
        }

        public List<ModificationObject> CandidateNewModifications
        {
            get;
            set;
        }
    }

   
}
