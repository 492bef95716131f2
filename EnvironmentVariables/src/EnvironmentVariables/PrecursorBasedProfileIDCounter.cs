/*
 * Counts parent IDs across a series of runs and tracks, for each parent, the precursor IDs
 * reported under it. Callers feed one run through Add or AddRange and then call finishedRun, which
 * folds that run's per-run maps into the accumulated sparse and full profiles and then empties the
 * per-run maps. A parent becomes sparse once any of its precursors is identified in some run. It
 * stays full only while some precursor identified in the first run has never been seen
 * unidentified in a later run.
 */
using System.Collections.Generic;

namespace EnvironmentVariables
{
    public class PrecursorBasedProfileIDCounter : IProfileCountStrategy
    {
        Dictionary<string, HashSet<string>> identifiedPerRun = new Dictionary<string,HashSet<string>>();
        Dictionary<string, HashSet<string>> allPerRun = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Accumulated across runs. Sparse is the union of identified precursors. Full starts from
        /// the first run's identified precursors and after that only shrinks. globalAll holds every
        /// precursor ever added, and finishedRun never resets it.
        /// </summary>
        Dictionary<string, HashSet<string>> sparseProfiles = new Dictionary<string, HashSet<string>>();
        Dictionary<string, HashSet<string>> fullProfiles = new Dictionary<string, HashSet<string>>();
        Dictionary<string, HashSet<string>> globalAll = new Dictionary<string, HashSet<string>>();

        public void AddRange(IEnumerable<string> parentIds, string precursorId, bool identified)
        {
            foreach (string parent in parentIds)
            {
                Add(parent, precursorId, identified);
            }
        }

        public void Add(string parentId, string precursorId, bool identified)
        {
            if (identified)
            {
                addToSet(identifiedPerRun, parentId, precursorId);
            }

            addToSet(allPerRun, parentId, precursorId);
            addToSet(globalAll, parentId, precursorId);
        }

        private static void addToSet(Dictionary<string, HashSet<string>> set, string key, string id)
        {
            HashSet<string> idSet = null;
            if (!set.TryGetValue(key, out idSet))
            {
                idSet = new HashSet<string>();
                set[key] = idSet;
            }
            idSet.Add(id);
        }

        public void finishedRun(bool first)
        {
            // UnionWith creates fresh sets for new keys and copies the elements in, so clearing
            // the per-run map below leaves the accumulated profiles intact.
            sparseProfiles = UnionWith(sparseProfiles, identifiedPerRun);

            if ( first )
            {
                fullProfiles = UnionWith(fullProfiles, identifiedPerRun);
            }
            else
            {
                // This holds the precursors seen but not identified in this run. Example: parent P
                // is full with {a,b}; a run sees a and b but identifies only a, so this map is
                // P:{b} and P keeps {a}. If a later run also leaves a unidentified, P's set
                // empties and P drops out of FullCount.
                Dictionary<string, HashSet<string>> colorizedIDs = Copy(allPerRun);
                colorizedIDs = ExceptWidth(colorizedIDs, identifiedPerRun);
                fullProfiles = ExceptWidth(fullProfiles, colorizedIDs);
            }

            identifiedPerRun.Clear();
            allPerRun.Clear();
        }

        private static Dictionary<string, HashSet<string>> Copy(Dictionary<string, HashSet<string>> original)
        {
            Dictionary<string, HashSet<string>> copy = new Dictionary<string, HashSet<string>>();
            foreach (KeyValuePair<string, HashSet<string>> entry in original)
            {
                copy[entry.Key] = new HashSet<string>(entry.Value);
            }
            return copy;
        }

        private static Dictionary<string, HashSet<string>> UnionWith(Dictionary<string, HashSet<string>> dicA, Dictionary<string, HashSet<string>> dicB)
        {
            foreach (KeyValuePair<string, HashSet<string>> entryB in dicB)
            {
                HashSet<string> setA = null;
                if ( ! dicA.TryGetValue(entryB.Key, out setA))
                {
                    setA = new HashSet<string>();
                    dicA[entryB.Key] = setA;
                }

                setA.UnionWith(entryB.Value);
            }

            return dicA;
        }

        public static void Clear(Dictionary<string, HashSet<string>> dic){            
            foreach (KeyValuePair<string, HashSet<string>> entry in dic)
            {
                entry.Value.Clear();
            }

            dic.Clear();
        }

        /// <summary>
        /// Removes dicB's IDs from dicA in place, key by key, and returns dicA. Keys left empty are
        /// removed, including keys created only for this lookup. As a result, a parent counts only
        /// while it still has IDs.
        /// </summary>
        private static Dictionary<string, HashSet<string>> ExceptWidth(Dictionary<string, HashSet<string>> dicA, Dictionary<string, HashSet<string>> dicB)
        {
            HashSet<string> removeKeys = new HashSet<string>();

            foreach (KeyValuePair<string, HashSet<string>> entryB in dicB)
            {
                HashSet<string> setA = null;
                if (!dicA.TryGetValue(entryB.Key, out setA))
                {
                    setA = new HashSet<string>();
                    dicA[entryB.Key] = setA;
                }

                setA.ExceptWith(entryB.Value);

                if (setA.Count == 0)
                {
                    removeKeys.Add(entryB.Key);
                }
            }

            foreach (string key in removeKeys)
            {
                dicA.Remove(key);
            }

            return dicA;
        }

        /// <summary>
        /// Returns a new set of the parent keys, so a caller can change it without affecting the
        /// counter.
        /// </summary>
        public HashSet<string> getAllFullIds()
        {
            return new HashSet<string>(fullProfiles.Keys);
        }

        public int SparseCount
        {
            get { return sparseProfiles.Count; }
        }

        public int FullCount
        {
            get { return fullProfiles.Count; }
        }

        public int AllCount
        {
            get { return globalAll.Count; }
        }

        /// <summary>
        /// Resets all five maps, whereas finishedRun clears only the two per-run maps.
        /// </summary>
        public void Clear()
        {
            Clear(identifiedPerRun);
            Clear(sparseProfiles);
            Clear(fullProfiles);
            Clear(allPerRun);
            Clear(globalAll);
        }
    }
}
