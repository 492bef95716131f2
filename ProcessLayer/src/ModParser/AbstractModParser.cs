/*
 * Parses a modified peptide string into a map from residue position to the modification tokens
 * found at that position, with subclasses choosing the bracket characters. parse clears and
 * refills one shared dictionary, and getParsedModifications returns that same instance, so its
 * contents change on the next parse call.
 */
using System;
using System.Collections.Generic;
using Genesis.TransferObjects;

namespace ProcessLayer.ModParser
{
    public abstract class AbstractModParser : IModParser
    {
        protected char modOpening;
        protected char modClosing;

        public void parse(string m)
        {
            reset();
            bool inMod = false;
            int residueNr = 0;
            string currMod = string.Empty;
            if ((m != null) && (m != string.Empty))
            {
                for (int iMods = 0; iMods < m.Length; iMods++)
                {
                    char currMod2Char = m[iMods];
                    if (currMod2Char.Equals(modOpening))
                        inMod = true;

                    // While inside brackets, the first character is stored together with the
                    // residue before it, so a token reads like "M(ox)". residueNr only counts
                    // characters outside brackets.
                    if (inMod)
                        currMod = currMod.Equals(string.Empty) ? (m[iMods - 1].ToString() + m[iMods].ToString()) : currMod + currMod2Char;
                    else
                        residueNr++;

                    if (currMod2Char.Equals(modClosing))
                    {
                        inMod = false;
                        List<string> aModList;
                        // The key is the zero-based position of the residue carrying the mod: in
                        // "PEM(ox)K", P, E and M raise residueNr to 3, so "M(ox)" is stored under
                        // 2. Several mods at one position share one list.
                        if (activeModDictionary.TryGetValue(residueNr - 1, out aModList))
                            aModList.Add(currMod);
                        else
                            activeModDictionary.Add(residueNr - 1, new List<string>() { currMod });
                        currMod = string.Empty;
                    }//if..else currMod2Char
                }//for..iMods
            }//if..!=null
        } //parse func

        private void reset()
        {
            activeModDictionary.Clear();
        }

        public Dictionary<int, List<string>> getParsedModifications()
        {
            return this.activeModDictionary;
        }

        protected Dictionary<int, List<string>> activeModDictionary = new Dictionary<int, List<string>>();
    }
}
