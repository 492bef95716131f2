/*
 * Puts cached PSMs into buckets by peptide length and by whether they carry variable
 * modifications. It builds bucket IDs and shared bucket objects through
 * LengthModificationLevelObject. It then splits every registered object into an unmodified group
 * and a modified group, each sorted by length, with labels in the same order.
 */
using System.Collections.Generic;
using System.Linq;

namespace SearchEngine_TransferObjects.CachingObjects
{
    using ProteomicsTools.TransferObjects.BasicObjects;

    public class LengthModificationLevelStrategy : AStratificationStrategy
    {
        public override string getPSMStratificationBucketID(CachedPSMObject psm)
        {
            return LengthModificationLevelObject.getBucketID(this.getPeptideLength(psm),this.getModificationLevel(psm));
        }
        int getPeptideLength(CachedPSMObject psm)
        {
            return psm.PeptideLength;
        }
        ModificationLevel getModificationLevel(CachedPSMObject psm)
        {
            // Any positive count of variable modifications maps to "any"; zero maps to "none". No
            // other level is produced here.
            if (psm.NrOfVariableModifications > 0)
            {
                return ModificationLevel.any;
            }
            return ModificationLevel.none;
        }

        public override AStratificationStrategyObject CreateStratificationObject(CachedPSMObject psm)
        {
            return LengthModificationLevelObject.GetLengthModificationLevelObject(this.getPeptideLength(psm),this.getModificationLevel(psm), this);
        }

        /// <summary>
        /// Reads the static registry shared by all subclasses. Cast throws InvalidCastException if
        /// any registered object is not a LengthModificationLevelObject. The result order (none
        /// first, then any) must match GetLabelsOfFirstLevelBucketing.
        /// </summary>
        public override List<List<AStratificationStrategyObject>> GetFirstLevelBucketingAndSortOnLowerLevels()
        {
            List<AStratificationStrategyObject> allSObjects = AStratificationStrategyObject.getAllStrategyObjects();
            List<LengthModificationLevelObject> noMod = allSObjects.Cast<LengthModificationLevelObject>().Where(x => x.ModLevel == ModificationLevel.none).OrderBy(x=>x.PeptLength).ToList();
            List<LengthModificationLevelObject> anyMod = allSObjects.Cast<LengthModificationLevelObject>().Where(x => x.ModLevel == ModificationLevel.any).OrderBy(x => x.PeptLength).ToList();
            return new List<List<AStratificationStrategyObject>>() { noMod.Cast<AStratificationStrategyObject>().ToList(), anyMod.Cast<AStratificationStrategyObject>().ToList() };
        }

        public override List<string> GetLabelsOfFirstLevelBucketing()
        {
            return new List<string>() { "No modifications", "Any modifications" };
        }
    }
}
