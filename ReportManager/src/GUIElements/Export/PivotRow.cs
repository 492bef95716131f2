/*
 * Collects, under one id, the leaf of each pivot item in a fixed-size slot array, and reports the
 * row as valid when any single leaf passed every filter level.
 */
namespace ReportManager.GUIElements.Export
{
    public class PivotRow
    {
        public PivotLeaf[] leaves;
        public PivotRow(string id, int numPivotLeaves)
        {
            Id = id;
            leaves = new PivotLeaf[numPivotLeaves];
        }
        /// <summary>
        /// A slot that is already filled keeps its first leaf and ORs in the new flags, so
        /// [true,false] then [false,true] gives [true,true]. LeadNonNullLeaf is the first leaf ever
        /// added.
        /// </summary>
        public void addLeafObject(PivotLeaf leaf, int n)
        {
            if(leaves[n] != null)
            {

                bool[] leafValid = leaf.validityProfile;
                for(int i = 0; i < leafValid.Length; i++)
                {
                    leaves[n].validityProfile[i] = leaves[n].validityProfile[i] || leafValid[i];
                }
            }
            else
            {
                leaves[n] = leaf;
            }
            if (LeadNonNullLeaf == null)
            {
                LeadNonNullLeaf = leaf;
            }
        }

        public bool isValid()
        {
            for(int i=0; i<leaves.Length; i++)
            {
                PivotLeaf leaf = leaves[i];
                if (leaf != null && leaf.isValid())
                {
                    return true;
                }
            }
            return false;
        }

        public string Id { get; set; }

        public PivotLeaf LeadNonNullLeaf { get; set; }
  
    }
}
