/*
 * Keeps one root PSMBucket per search, keyed by the search's zero-based byte index and labelled
 * from "Search 1" upward, and adds or looks up named sub-buckets under those roots.
 */
using System.Collections.Generic;
using System.Linq;

namespace SearchEngine_TransferObjects
{
    public class PSMBucketTree
    {
        private Dictionary<byte, PSMBucket> psmTree;
        public PSMBucketTree(int maxNrOfSearches) 
        {
            psmTree = new Dictionary<byte,PSMBucket>();
            for (int i = 0; i < maxNrOfSearches; i++)
                psmTree.Add((byte)i,new PSMBucket("Search " + (i + 1)));
        }

        public void addSubBucketsToEachBucket(List<string> identifiers)
        {
            foreach (KeyValuePair<byte,PSMBucket> pair in psmTree)
                addSubBucketsToOneBucket(pair.Key, identifiers);
        }

        public void addSubBucketsToOneBucket(byte search, List<string> identifiers)
        {
            foreach (string identifier in identifiers)
                psmTree[search].addBucket(identifier);
        }

        public PSMBucket getBucket(byte search, string identifier)
        {
            return psmTree[search].getBucket(identifier);
        }

        public List<PSMBucket> getAllBuckets()
        {
            return psmTree.Values.ToList();
        }
    }
}
