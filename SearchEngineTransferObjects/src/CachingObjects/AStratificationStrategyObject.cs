/*
 * Base for bucket objects that can be ordered and report a bucket ID. Subclasses register
 * instances in one static dictionary keyed by bucket ID and shared by every subclass, and
 * getAllStrategyObjects returns a snapshot of its values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SearchEngine_TransferObjects.CachingObjects
{
    public abstract class AStratificationStrategyObject : IComparable
    {
        protected AStratificationStrategyObject()
        {
        }

        protected static Dictionary<string, AStratificationStrategyObject> allStrategyObjects = new Dictionary<string, AStratificationStrategyObject>();
        public abstract int CompareTo(Object obj);
        public abstract string GetBucketID();

        public static List<AStratificationStrategyObject> getAllStrategyObjects()
        {
            return allStrategyObjects.Values.ToList();
        }
    }
}
