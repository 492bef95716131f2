/*
 * Links to a target GO term with a relation type string, both fixed at construction and read
 * through getter methods.
 */
namespace ProteomicsTools.TransferObjects.GOManager
{
    public class Relation
    {
        GOTerm outTerm;
        string relType;
        public Relation(GOTerm term, string relType)
        {
            this.outTerm = term;
            this.relType = relType;
        }

        public GOTerm getTerm() { return outTerm; }
        public string getRelationType() { return relType; }
    }
}
