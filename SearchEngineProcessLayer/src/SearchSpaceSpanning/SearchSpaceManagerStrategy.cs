/*
 * Keeps a process-wide static registry of search space managers keyed by id. For a registered id,
 * Remove deletes every bucket's peptide file before dropping the manager; unknown ids are ignored.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System.Collections.Generic;

namespace SearchEngineProcessLayer.SearchSpaceSpanning
{
    public class SearchSpaceManagerStrategy
    {
        public static Dictionary<string, ISearchSpaceManager> searchSpaceManager = new Dictionary<string, ISearchSpaceManager>();

        public static ISearchSpaceManager getSearchSpaceManager(string id)
        {
            // Throws KeyNotFoundException for an unknown id, unlike Remove.
            return searchSpaceManager[id];
        }

        public static void Remove(string id)
        {
            if (searchSpaceManager.ContainsKey(id) == true)
            {
                ISearchSpaceManager ssm = getSearchSpaceManager(id);
                for (int i = 0; i < ssm.numberOfBuckets; ++i)
                {
                    ssm.RemovePeptideFile(i);
                }
                searchSpaceManager.Remove(id);
            }
        }

    }
}
