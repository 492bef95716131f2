/*
 * Pairs one object in a pivot row with per-level filter validity flags, which can be read for one
 * ancestor height or as a whole.
 */
using System;

namespace ReportManager.GUIElements.Export
{
    public class PivotLeaf
    {
        public bool[] validityProfile;
        /// <summary>
        /// Copies vp element by element, so later writes to the caller's array do not change this
        /// profile.
        /// </summary>
        public PivotLeaf(object obj, bool[] vp)
        {
            Leaf = obj;
            validityProfile = new bool[vp.Length];
            for (int i = 0; i < vp.Length; i++)
            {
                validityProfile[i] = vp[i];
            }
               
        }

        /// <summary>
        /// Height counts back from the end: with a profile of length 3, height 1 reads index 1.
        /// </summary>
        public bool isValid(int height)
        {
            try
            {
                return validityProfile[validityProfile.Length - (height + 1)];
            }
            catch(Exception e)
            {
                Console.WriteLine(e.StackTrace);
                throw e;
            }
        }

        /// <summary>
        /// An empty profile counts as valid.
        /// </summary>
        public bool isValid()
        {
            bool isValid = true;
            for(int i=0; i<validityProfile.Length; i++)
            {
                isValid = isValid && validityProfile[i];
            }
            return isValid;
        }
        public object Leaf { get; set; }
    }
}
