/*
 * Holds a decoy entry keyed by the constructor id, which the inference id and text form report.
 */
using System;


namespace SearchEngine_TransferObjects.CachingObjects
{
    public class SpeclibDecoy : AProtein 
    {
        private string id;
        public SpeclibDecoy(string id)
        {
            this.id = id;
        }

        public override string InferenceId
        {
            get { return id; }
            // Setting throws; the id is fixed at construction.
            set { throw new NotImplementedException(); }
        }

        public override string ToString()
        {
            return "Decoy: " + id;
        }
    }
}
