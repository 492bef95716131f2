/*
 * Pairs a target protein with at most one same-id decoy, and pick compares their scores to decide
 * which wins. Call addDecoy before pick for the decoy to count.
 */
using System;


namespace SearchEngine_TransferObjects.CachingObjects
{
    public class SpeclibProtein : ATargetProtein
    {
        private string id;
        private SpeclibDecoy decoy;
        private bool pickedTarget;

        public SpeclibProtein(string id)
        {
            this.id = id;
        }

        public override string InferenceId
        {
            get { return id; }
            set { throw new NotImplementedException(); }
        }

        public override bool IsDecoy
        {
            // Reads true until pick sets pickedTarget, so call pick first.
            get { return !pickedTarget; }
        }


        public SpeclibDecoy addDecoy()
        {
            // Creates the decoy once, so repeated calls return the same object.
            if (decoy == null)
            {
                decoy = new SpeclibDecoy(id);
            }
            return decoy;
        }

        public override string ToString()
        {
            return id;
        }

        public override void pick()
        {
            if (decoy != null)
            {
                // Ties go to the target: score 5 against decoy 5 keeps the target.
                if (this.score >= decoy.Score)
                {
                    pickedTarget = true;
                }
                else
                {
                    pickedTarget = false;
                    // The protein takes on the winning decoy's score.
                    this.score = decoy.Score;
                }
            }
            else
            {
                pickedTarget = true;
            }
        }
    }
}
