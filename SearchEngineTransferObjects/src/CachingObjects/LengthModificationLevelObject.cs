/*
 * Bucket object for one (peptide length, modification level) pair. The static factory stores every
 * pair it creates in the shared dictionary of the base class, so equal pairs resolve to one
 * instance. The object reports its bucket ID and orders itself by modification level, then by
 * length.
 */
using System;

namespace SearchEngine_TransferObjects.CachingObjects
{
    using ProteomicsTools.TransferObjects.BasicObjects;

    public class LengthModificationLevelObject : AStratificationStrategyObject
    {
        private ModificationLevel modlevel;
        private int peptideLength = int.MinValue;
        private LengthModificationLevelObject(int peptideLength, ModificationLevel modlevel, AStratificationStrategy stratStrategy) : base()
        {
            this.peptideLength = peptideLength;
            this.modlevel = modlevel;
        }

        /// <summary>
        /// Finds or creates the instance for this pair in the shared dictionary. stratStrategy is
        /// passed to the constructor but not stored.
        /// </summary>
        public static LengthModificationLevelObject GetLengthModificationLevelObject(int peptideLength, ModificationLevel modlevel, AStratificationStrategy stratStrategy)
        {
            string internalObjectID = getBucketID(peptideLength, modlevel);
            if (!allStrategyObjects.ContainsKey(internalObjectID))
            {
                AStratificationStrategyObject.allStrategyObjects.Add(internalObjectID, new LengthModificationLevelObject(peptideLength, modlevel, stratStrategy));
                
            }
            return (LengthModificationLevelObject)allStrategyObjects[internalObjectID];
        }

        public override string GetBucketID()
        {
            return getBucketID(this.peptideLength, this.modlevel);
        }

        /// <summary>
        /// Lengths below 10 get a leading zero, so IDs sort as text in numeric order for lengths up
        /// to 99: length 7 gives "07_" followed by the level, and length 12 gives "12_" followed by
        /// the level.
        /// </summary>
        public static string getBucketID(int peptideLength, ModificationLevel modlevel)
        {
            if(peptideLength<10)
            return "0"+ peptideLength + "_" + modlevel;
            return peptideLength + "_" + modlevel;
        }

        /// <summary>
        /// Any other type of object compares as equal (0) and is not ordered against this one.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is LengthModificationLevelObject)
            {
                int tmpVal = modlevel.CompareTo(((LengthModificationLevelObject)obj).modlevel);
                if (tmpVal == 0)
                {
                    tmpVal = peptideLength.CompareTo(((LengthModificationLevelObject)obj).peptideLength);
                }
                return tmpVal;
            }
            return 0;
        }

        public override string ToString()
        {
            return GetBucketID();
        }

        public ModificationLevel ModLevel { get => modlevel; }
        public int PeptLength { get => peptideLength; }
    }
}
