/*
 * Forms a tree of named buckets that count PSMs. A node is either a leaf holding a fixed count or
 * an inner node holding child buckets keyed by identifier. getSize returns the leaf count or
 * recursively sums the children.
 */
using System.Collections.Generic;
using System.Linq;

namespace SearchEngine_TransferObjects
{
    public class PSMBucket
    {
        private int numberOfPSMs = -1;
        private string identifier;

        private Dictionary<string,PSMBucket> bucketsInThisBucket;
        
        public PSMBucket(string identifier)
        {
            this.identifier = identifier;
            bucketsInThisBucket = new Dictionary<string, PSMBucket>();
        }

        /// <summary>
        /// This makes a leaf node: with no child dictionary, addBucket and getBucket fail on it.
        /// </summary>
        public PSMBucket(string identifier, int nrOfPSMs)
        {
            this.identifier = identifier;
            this.numberOfPSMs = nrOfPSMs;
            this.bucketsInThisBucket = null;
        }

        public void addBucket(string identifier)
        {
            // Dictionary.Add throws if the identifier already exists under this node.
            bucketsInThisBucket.Add(identifier,new PSMBucket(identifier));
        }

        public void addBuckets(List<PSMBucket> buckets)
        {
            //Buckets key for the identifier is sorted lexical, when loop the bucket-levels are not always on the same lexical order.
            buckets = buckets.OrderBy(x => x.identifier).ToList();
            foreach (var bucket in buckets)
                bucketsInThisBucket.Add(bucket.identifier, bucket);
        }

        public void addBuckets(int identifier, List<PSMBucket> buckets) 
        {
            // The child is keyed "Bucket " plus the number, for example "Bucket 3", which matches
            // the key that removeBucket builds.
            addBucket("Bucket " + identifier);
            bucketsInThisBucket["Bucket " + identifier].addBuckets(buckets);
        }

        public void removeBucket(int identifier)
        {
            bucketsInThisBucket.Remove("Bucket " + identifier);
        }

        public void setSize(int psms)
        {
            numberOfPSMs = psms;
            // Turns the node into a leaf, discarding any children.
            bucketsInThisBucket = null;
        }

        public int getSize()
        {
            if (numberOfPSMs > -1)
                return numberOfPSMs;
            // Example: children with sizes 3 and 5 plus one empty inner child give 8; a node with
            // no children gives 0.
            if(bucketsInThisBucket != null && bucketsInThisBucket.Count > 0)
            {
                int tot = 0;
                int val;
                foreach (KeyValuePair<string,PSMBucket> pair in bucketsInThisBucket)
                {
                    val = pair.Value.getSize();
                    tot += val == -1 ? 0 : val;
                }
                return tot;
            }
            return 0;
        }

        public PSMBucket getBucket(string identifier)
        {
            // Throws KeyNotFoundException when no child has that identifier.
            return bucketsInThisBucket[identifier];
        }

        public List<PSMBucket> getBuckets()
        {
            // Leaf nodes return null rather than an empty list.
            return bucketsInThisBucket != null ? bucketsInThisBucket.Values.ToList() : null;
        }

        public override string ToString()
        {
            int size = getSize();
            return size >= 0 ? identifier + " (" + getSize() + ")" : identifier;
        }
    }
}
