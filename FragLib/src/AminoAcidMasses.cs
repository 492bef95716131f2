using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.Molecule;

namespace FragLib
{
    /// <summary>
    /// Holds the monoisotopic residue masses keyed by one-letter code, plus a parallel map from
    /// each code to the string it stands for. Registered modifications get codes from 128 upward,
    /// so they never clash with the ASCII letters of the default set.
    /// </summary>
    public class AminoAcidMasses
    {
        /// <summary>
        /// Next free code for a registered modification. It grows by one per new registration and
        /// is never reused.
        /// </summary>
        private int nextCharCodeExternal = FIRST_CHAR_CODE_EXTERNAL;
        private Dictionary<char, double> aminoAcidMasses = new Dictionary<char, double>();
        private const Int32 FIRST_CHAR_CODE_EXTERNAL = 128;

        /// <summary>
        /// If set to false invalid amino-acids like "B" will yield zero for mass instead of throwing an exception.
        /// </summary>
        public bool reportInvalidAminoAcids { get; set; }
        /// <summary>
        /// Guards registration and initialisation. Reads through getAminoAcidMass and getMapping
        /// take no lock.
        /// </summary>
        private object REGISTRATION_LOCK = new object();
        public Dictionary<char, string> mappings = new Dictionary<char, string>();

        /// <summary>
        /// Contructor containing set of default set amino acids.
        /// </summary>
        public AminoAcidMasses()
        {
            reportInvalidAminoAcids = true;
            initializeAminoAcidMasses();
        }

        /// <summary>
        /// Get the default monoisotopic mass for the given amino acid.
        /// </summary>
        /// <exception cref="InvalidAminoAcidException">No mass for aminoAcid available</exception>
        /// <param name="aminoAcid">the amino acid</param>
        /// <returns>the monoisotopic amino acid mass</returns>
        public double getAminoAcidMass(char aminoAcid)
        {
            // A missing key throws KeyNotFoundException, which is either rethrown wrapped or
            // turned into mass 0, depending on reportInvalidAminoAcids.
            try { return aminoAcidMasses[aminoAcid]; }
            catch (Exception e)
            {
                if (reportInvalidAminoAcids)
                    throw new InvalidAminoAcidException("No mass for amino acid '" + aminoAcid + "' available.", e);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Overwrite or set a custom mass for a given amino acid.
        /// </summary>
        /// <param name="aminoAcid">the amino acid to modify</param>
        /// <param name="mass">the new monoisotopic mass</param>
        public void setAminoAcidMass(char aminoAcid, double mass)
        {
            // Plain overwrite with no lock. This also replaces the mass of a registered
            // modification code, but its mapping stays as it was.
            aminoAcidMasses[aminoAcid] = mass;
        }

        /// <summary>
        /// Gets the mapping for the given amino acid character.
        /// </summary>
        /// <param name="oneLetterCode">amino acid to get the translation for</param>
        /// <exception cref="InvalidAminoAcidException">No mapping for given amino-acid.</exception>
        /// <returns></returns>
        public string getMapping(char oneLetterCode)
        {
            try { return mappings[oneLetterCode]; }
            catch (Exception e)
            {
                if (reportInvalidAminoAcids)
                    throw new InvalidAminoAcidException("No mapping for amino acid '" + oneLetterCode + "' found.", e);
                else
                    return oneLetterCode.ToString();
            }
        }

        /// <summary>
        /// Gets the dictionary containing amino acid code and there followers monoisotopic mass.
        /// </summary>
        /// <returns></returns>
        public Dictionary<char, double> getAll()
        {
            // Returns the live dictionary rather than a copy, so changes made by the caller affect
            // every mass lookup.
            return aminoAcidMasses;
        }

        /// <summary>
        /// Registers the given modification string and return one letter code for site modification for internal usage.
        /// </summary>
        /// <param name="modificationString">the string used as pmod</param>
        /// <returns></returns>
        /// <exception cref="InvalidCmidParseException">if given modificationString could not be parsed.</exception>
        public char registerModificationAsOneLetterCode(string modificationString)
        {
            lock (REGISTRATION_LOCK)
            {
                // Deduplicates on the caller's raw string, not the underscore-wrapped form. So "X"
                // and "_X_" register as two codes with the same mass.
                if (!mappings.Values.Contains(modificationString))
                {
                    string tmpModString = modificationString;
                    // Pads the string with underscores at both ends before it is parsed as a
                    // polypeptide. For example "M(ox)" becomes "_M(ox)_".
                    if (!tmpModString.StartsWith("_"))
                    {
                        tmpModString = '_' + tmpModString; // ModificationString must start with
                    }
                    if (!tmpModString.EndsWith("_"))
                    {
                        tmpModString += '_';               // and end with an '_'
                    }

                    double? peptideMonoisotopicMass = null;
                    CanonicalLinearPolyPeptide cPeptide = new CanonicalLinearPolyPeptide(tmpModString);
                    peptideMonoisotopicMass = cPeptide.getMonoisotopicMass();                                    //try to give mass of modification
                    if (peptideMonoisotopicMass.HasValue)
                    {
                        // The code is consumed only when a mass was obtained. A parse that yields
                        // no mass leaves the counter unchanged.
                        ushort oneLetterCode = (ushort)nextCharCodeExternal++;
                        // Subtracts the mass of water (18.0105646837) so the stored value is a
                        // residue mass, the same way standard residues are stored. Whole-peptide
                        // masses then add water back once.
                        aminoAcidMasses.Add((char)oneLetterCode, peptideMonoisotopicMass.Value - 18.0105646837); //remove pep term modification

                        mappings.Add((char)oneLetterCode, modificationString);                                  //link one letter code to given string
                        return (char)oneLetterCode;
                    }
                    else
                        throw new InvalidCmidParseException("Given modification string could not be parsed properly: " + tmpModString);
                }
                else
                {
                    // Reverse lookup by value. This is linear in the number of mappings, and
                    // exactly one key matches, because values are only added when absent.
                    return mappings.Keys.Where(key => mappings[key].Equals(modificationString)).First();
                }
            }
        }

        /// <summary>
        /// Fills the internal amino acid dictionary with a predefined set of non standard and standard amino acids.
        /// </summary>
        private void initializeAminoAcidMasses()
        {
            lock(REGISTRATION_LOCK)
            {
                // Only fills the maps when they are empty, so it is a no-op if called again.
                if (aminoAcidMasses.Count == 0)
                {
                    // Replaces the empty dictionary with the returned map, and every default
                    // residue maps to its own letter.
                    aminoAcidMasses = ProteinogenicAminoAcids.getAminoAcidMassMap();
                    foreach (char key in aminoAcidMasses.Keys)
                    {
                        mappings.Add(key, key.ToString());
                    }
                }
            }
        }
    }
}
