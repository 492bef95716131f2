/*
 * Parses and validates a linear peptide written as a string of elements: an underscore N-terminus,
 * one-letter amino acids and an underscore C-terminus, each optionally followed by a bracketed
 * isotope delta such as C[+O] or K[-H2+16O]. The constructor splits the string with MPPERegex1,
 * turns each piece into a ModifiablePolyPeptideElement through parseMPPEString and
 * parseDeltaChemicalFormula, and then checks the whole list in validateMPPEs. The parsed list is
 * the only instance state, and copy, add and remove all work by writing CLPPIDString and feeding
 * it back into the constructor. Static helpers act directly on such strings or on plain residue
 * sequences to split, scramble, invert, mutate, strip and count sulfur-bearing residues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EnvironmentVariables;
using FragLib.TransferObjects;

namespace ProteomicsTools.Molecule
{
    //https://en.wikipedia.org/wiki/Proteinogenic_amino_acid
    public class CanonicalLinearPolyPeptide
    {
        public static readonly string PARSING_AA_ONE_LETTER_CODE = "ACDEFGHIKLMNPQRSTVWY";
        public static readonly char PARSING_AA_TERMINUS_SYMBOL = '_';
        /// <summary>
        /// Character class of the 20 one-letter codes plus the terminus symbol, shared by both
        /// element regexes.
        /// </summary>
        private static string MPPESymbols = "[" + PARSING_AA_ONE_LETTER_CODE + PARSING_AA_TERMINUS_SYMBOL + "]";

        public static readonly char GENERATION_AA_TERMINUS_SYMBOL = '_';
        public static readonly char GENERATION_OPEN_DELTA_SYMBOL = '[';//do not use: "(", ")", "\"", "<", ">", "{", "}"
        public static readonly char GENERATION_CLOSE_DELTA_SYMBOL = ']';
        public static readonly char GENERATION_PLUS_ISOTOPE_SYMBOL = '+';
        public static readonly char GENERATION_MINUS_ISOTOPE_SYMBOL = '-';



        /// <summary>
        /// Matches one element at the start of the remaining string in three ways: a symbol with
        /// its bracket group, a symbol followed by anything but '[', or a symbol that ends the
        /// string. The MPPE group holds only the symbol and its brackets, never the extra following
        /// character, so its length is exactly what parseLPPID trims off. For "_AC[+O]K_" the
        /// successive groups are "_", "A", "C[+O]", "K", "_".
        /// </summary>
        private static Regex MPPERegex1 = new Regex("^(?<MPPE>" + MPPESymbols + "\\[[^\\]]+\\])" +
                         "|^(?<MPPE>" + MPPESymbols + ")[^\\[]" +
                         "|^(?<MPPE>" + MPPESymbols + ")$", RegexOptions.Compiled);


        /// <summary>
        /// Matches one whole element, capturing the symbol and, when present, the text between the
        /// brackets as delta; an element without brackets yields an empty delta.
        /// </summary>
        private static Regex MPPERegex2 = new Regex("^(?<MPPE>" + MPPESymbols + ")\\[(?<delta>[^\\]]+)\\]$" +
                         "|^(?<MPPE>" + MPPESymbols + ")$");

        /// <summary>
        /// Accepts only strings made of the 20 one-letter codes, the empty string included;
        /// terminus symbols and brackets do not match.
        /// </summary>
        public static Regex
          STRIPPEDSEQUENCE = new Regex(@"^[ARNDCQEGHILKMFPSTWYV]*$", RegexOptions.Compiled);

        /// <summary>
        /// Each alternative reads one signed term: a sign, an optional mass number before the
        /// element symbol, an optional count after it, then either the next sign or the end. The
        /// trailing sign is part of the match but of no group, so the trimmed length leaves it in
        /// front to start the next term.
        /// </summary>
        private static Regex isotopeCountRegex = new Regex(@"^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)(?<count>\d+)[\+-]" +
                         @"|^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)(?<count>\d+)$" +
                         @"|^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)[\+-]" +
                         @"|^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)$" +
                         @"|^(?<sign>[\+-])(?<element>[A-Z][a-z]*)(?<count>\d+)[\+-]" +
                         @"|^(?<sign>[\+-])(?<element>[A-Z][a-z]*)(?<count>\d+)$" +
                         @"|^(?<sign>[\+-])(?<element>[A-Z][a-z]*)[\+-]" +
                         @"|^(?<sign>[\+-])(?<element>[A-Z][a-z]*)$", RegexOptions.Compiled);

        /// <summary>
        /// Lookup indexed by character minus 'A'; 31 slots reach exactly to '_' ('_' minus 'A' is
        /// 30), so all 20 codes and the terminus fit.
        /// </summary>
        private static bool[] validResidue = new bool[31];

        private static char[] AAs = new char[] { 'A', 'R', 'N', 'D', 'C', 'E', 'Q', 'G', 'H', 'K', 'M', 'F', 'P', 'S', 'T', 'W', 'Y', 'V', 'I', 'L' };

        /// <summary>
        /// Marks the 20 one-letter codes and the terminus symbol; other letters such as B, J, O, U,
        /// X and Z stay false.
        /// </summary>
        static CanonicalLinearPolyPeptide()
        {
            validResidue[ToIndex('A')] = true;
            validResidue[ToIndex('C')] = true;
            validResidue[ToIndex('D')] = true;
            validResidue[ToIndex('E')] = true;
            validResidue[ToIndex('F')] = true;
            validResidue[ToIndex('G')] = true;
            validResidue[ToIndex('H')] = true;
            validResidue[ToIndex('I')] = true;
            validResidue[ToIndex('K')] = true;
            validResidue[ToIndex('L')] = true;
            validResidue[ToIndex('M')] = true;
            validResidue[ToIndex('N')] = true;
            validResidue[ToIndex('P')] = true;
            validResidue[ToIndex('Q')] = true;
            validResidue[ToIndex('R')] = true;
            validResidue[ToIndex('S')] = true;
            validResidue[ToIndex('T')] = true;
            validResidue[ToIndex('V')] = true;
            validResidue[ToIndex('W')] = true;
            validResidue[ToIndex('Y')] = true;
            validResidue[ToIndex('_')] = true;
        }

        private static int ToIndex(char c)
        {
            return (c - 'A');
        }

        /// <summary>
        /// Characters below 'A' give a negative index and those past '_', such as lowercase
        /// letters, an index of 31 or more, so the bounds check returns false before the table is
        /// read.
        /// </summary>
        public static bool IsValidCMIDResidue(char c)
        {
            var index = ToIndex(c);
            return (index >= 0 && index < validResidue.Length) && validResidue[index];
        }
        /// <summary>
        /// Same check as IsValidCMIDResidue except that '_' is rejected, so only the 20 one-letter
        /// codes pass.
        /// </summary>
        public static bool IsValidStrippedResidue(char c)
        {
            var index = ToIndex(c);
            return (index >= 0 && index < validResidue.Length) ? (validResidue[index] ? c.Equals('_') ? false : true : false) : false;
        }

        #region properties        

        /// <summary>
        /// Ordered N-terminus, residues, C-terminus; the setter is private but the list itself is
        /// mutable, and getPrimaryIsotopeCLPP replaces entries in place on its copy.
        /// </summary>
        public List<ModifiablePolyPeptideElement> ModifiablePolyPeptideElementList
        {
            get;
            private set;
        }
        #endregion
        #region constructor
        /// <summary>
        /// Throws ArgumentNullException for null, ArgumentException for a string the regexes cannot
        /// split, and FormatException when the parsed elements fail validateMPPEs; on success the
        /// list holds at least three elements.
        /// </summary>
        public CanonicalLinearPolyPeptide(String LPPIDString)
        {
            if (LPPIDString == null)
            {
                throw new System.ArgumentNullException("LPPIDString is null");
            }

            ModifiablePolyPeptideElementList = parseLPPID(LPPIDString);
        }
        #endregion

        private List<ModifiablePolyPeptideElement> parseLPPID(String LPPIDString)
        {
            if (LPPIDString == null)
            {
                throw new System.ArgumentNullException("LPPIDString is null");
            }

            List<ModifiablePolyPeptideElement> MPPEs = new List<ModifiablePolyPeptideElement>();

            int MPPECount = 0;
            int prevVal = int.MaxValue;
            // prevVal keeps the length before each pass, so the loop also stops if a pass fails to
            // shorten the string; a successful match always removes at least one symbol, so this
            // only guards against endless looping.
            while (LPPIDString.Length > 0 && prevVal - LPPIDString.Length > 0)
            {
                prevVal = LPPIDString.Length;
                // MPPECount is the element's position, which parseMPPEString needs to tell an
                // N-terminal '_' (position 0) from a C-terminal one.
                if (MPPERegex1.Match(LPPIDString).Success)
                {
                    string MPPEString = MPPERegex1.Match(LPPIDString).Groups["MPPE"].ToString();
                    MPPEs.Add(parseMPPEString(MPPEString, MPPECount));
                    LPPIDString = LPPIDString.Substring(MPPEString.Length, LPPIDString.Length - MPPEString.Length);
                }
                else
                {
                    throw new System.ArgumentException("notation of modifiable poly peptide elements is not valid " + LPPIDString);
                }
                MPPECount++;
            }

            // Splitting accepts any run of symbols; the structural rules are enforced only here,
            // after the whole string is consumed.
            validateMPPEs(MPPEs);

            return MPPEs;
        }

        /// <summary>
        /// The minimum of three is one N-terminus, one residue and one C-terminus. Because
        /// parseMPPEString classes every '_' after position 0 as a C-terminus, an underscore inside
        /// the chain fails the amino acid check. The last loop rejects any element whose
        /// isPossibleChemicalFormula is false.
        /// </summary>
        private void validateMPPEs(List<ModifiablePolyPeptideElement> MPPEs)
        {
            if (MPPEs.Count < 3)
            {
                throw new FormatException("linear poly peptide must have at least three modifiable poly peptide elements");
            }

            if (!MPPEs[0].isNTerminus())
            {
                throw new FormatException("linear poly peptide must have an N-terminus as first modifiable poly peptide element");
            }

            if (!MPPEs[MPPEs.Count - 1].isCTerminus())
            {
                throw new FormatException("linear poly peptide must have an C-terminus as last modifiable poly peptide element");
            }
            for (int i = 1; i < MPPEs.Count - 1; i++)
            {
                if (!MPPEs[i].isAminoAcid())
                {
                    throw new FormatException("linear poly peptide must have amino acids between the N-terminus and the C-terminus");
                }
            }
            foreach (var MPPE in MPPEs)
            {
                if (!MPPE.isPossibleChemicalFormula())
                {
                    throw new FormatException("modifiable poly peptide element " + MPPE.BasicMPPESymbolForCLPPID + " cannot have negative isotope count");
                }
            }
        }

        private ModifiablePolyPeptideElement parseMPPEString(String MPPEString, int MPPECount)
        {
            if (MPPEString == null)
            {
                throw new System.ArgumentNullException("MPPEString is null");
            }
            if (MPPEString.Length == 0)
            {
                throw new System.ArgumentException("MPPEString has length zero");
            }

            if (MPPERegex2.Match(MPPEString).Success)
            {
                string MPPE = MPPERegex2.Match(MPPEString).Groups["MPPE"].ToString();
                string MPPEDelta = MPPERegex2.Match(MPPEString).Groups["delta"].ToString();

                ModifiablePolyPeptideElement.EnumMPPEID MPPEID;
                // An underscore becomes Nterm only at position 0 and Cterm anywhere else; letters
                // go through Enum.Parse by name.
                if (MPPE.Equals(PARSING_AA_TERMINUS_SYMBOL.ToString()))
                {
                    if (MPPECount == 0)
                    {
                        MPPEID = ModifiablePolyPeptideElement.EnumMPPEID.Nterm;
                    }
                    else
                    {
                        MPPEID = ModifiablePolyPeptideElement.EnumMPPEID.Cterm;
                    }
                }
                else
                {
                    MPPEID = (ModifiablePolyPeptideElement.EnumMPPEID)Enum.Parse(typeof(ModifiablePolyPeptideElement.EnumMPPEID), MPPE);
                }

                // An empty delta string gives an empty ChemicalFormula, so unmodified elements
                // still carry a delta object.
                return new ModifiablePolyPeptideElement(MPPEID, parseDeltaChemicalFormula(MPPEDelta));
            }

            throw new System.ArgumentException("notation of modifiable poly peptide element is not valid " + MPPEString);
        }



        /// <summary>
        /// Reads the text inside one bracket pair term by term, adding one IsotopeCount per term to
        /// a new ChemicalFormula. For "+O-H2" the first pass matches sign '+', element O and no
        /// count, trims two characters and adds one O; the second matches '-', H and count 2 and
        /// adds -2 for H. Leftover text that no alternative matches throws ArgumentException; null
        /// throws ArgumentNullException and the empty string returns an empty formula.
        /// </summary>
        public static ChemicalFormula parseDeltaChemicalFormula(String MPPEDelta)
        {


            ChemicalFormula deltaChemicalFormula = new ChemicalFormula();

            if (MPPEDelta == null)
            {
                throw new System.ArgumentNullException("MPPEDelta string is null");
            }
            if (MPPEDelta.Equals(""))
            {
                return deltaChemicalFormula;
            }


            int isotopeCount = 0;
            int prevVal = int.MaxValue;
            while (MPPEDelta.Length > 0 && prevVal - MPPEDelta.Length > 0)
            {
                prevVal = MPPEDelta.Length;



                if (isotopeCountRegex.Match(MPPEDelta).Success)
                {
                    string sign = isotopeCountRegex.Match(MPPEDelta).Groups["sign"].ToString();
                    string mass_number = isotopeCountRegex.Match(MPPEDelta).Groups["mass_number"].ToString();
                    string element = isotopeCountRegex.Match(MPPEDelta).Groups["element"].ToString();
                    string count = isotopeCountRegex.Match(MPPEDelta).Groups["count"].ToString();

                    // The group lengths sum to the term without its trailing sign, so the next
                    // sign stays at the front of the string.
                    int trimLength = sign.Length + mass_number.Length + element.Length + count.Length;
                    MPPEDelta = MPPEDelta.Substring(trimLength, MPPEDelta.Length - trimLength);
                    // An omitted count means one atom, which the minus sign then turns into -1.
                    int countNum = getCountFromCountString(count);
                    if (sign.Equals("-"))
                    {
                        countNum *= -1;
                    }

                    // Digits before the element symbol are a mass number and digits after it a
                    // count, so "+2H" and "+H2" give different terms.
                    int massNumber = getMassNumberFromMassNumberString(mass_number, element);

                    var isoCount = new IsotopeCount(massNumber, element, countNum);
                    deltaChemicalFormula.add(isoCount);

                }
                else
                {
                    throw new System.ArgumentException("notation of modifiable poly peptide element modification is not valid " + MPPEDelta);
                }
                isotopeCount++;
            }
            return deltaChemicalFormula;
        }


        private static int getCountFromCountString(string count)
        {
            int countNum;
            if (count.Length == 0)
            {
                countNum = 1;
            }
            else
            {
                countNum = int.Parse(count);
            }
            return countNum;
        }

        /// <summary>
        /// Without an explicit mass number the value comes from the Isotopes instance for the
        /// element symbol; with one, the digits are parsed as written.
        /// </summary>
        private static int getMassNumberFromMassNumberString(string isotope, string element)
        {
            if (isotope.Length == 0)
            {
                var massNumber = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(element);
                return massNumber.Value;
            }
            else
            {
                return int.Parse(isotope);
            }
        }

        /// <summary>
        /// True only if the string parses and regenerating it from the parsed elements reproduces
        /// it character for character; null, a parse failure or any other exception yields false.
        /// </summary>
        public static bool isCanonicalLPPID(string LPPID)
        {
            try
            {
                var lppid = new CanonicalLinearPolyPeptide(LPPID);
                string CLPPIDString = lppid.CLPPIDString;
                if (LPPID.Equals(CLPPIDString))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reports only whether the constructor succeeds; unlike isCanonicalLPPID it accepts
        /// strings whose regenerated form differs from the input.
        /// </summary>
        public static bool isValidLPPID(string LPPID)
        {
            try
            {
                var lppid = new CanonicalLinearPolyPeptide(LPPID);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string getPrimaryIsotopeCanonicalMoleculeID()
        {
            return getPrimaryIsotopeCLPP().CLPPIDString;
        }

        /// <summary>
        /// Works on a copy, so this instance's elements are not replaced; each element of the copy
        /// is swapped for what getPrimaryIsotopeMPPE returns.
        /// </summary>
        public CanonicalLinearPolyPeptide getPrimaryIsotopeCLPP()
        {
            CanonicalLinearPolyPeptide pCLPP = this.copy();

            for (int i = 0; i < pCLPP.ModifiablePolyPeptideElementList.Count; i++)
            {
                pCLPP.ModifiablePolyPeptideElementList[i] = pCLPP.ModifiablePolyPeptideElementList[i].getPrimaryIsotopeMPPE();
            }
            return pCLPP;
        }

        /// <summary>
        /// Copies by writing the canonical string and parsing it again, so the new instance holds
        /// elements built by its own parse and the string must pass validation once more.
        /// </summary>
        public CanonicalLinearPolyPeptide copy()
        {
            return new CanonicalLinearPolyPeptide(CLPPIDString);
        }

        /// <summary>
        /// Produces the same string as CLPPIDString, concatenating each element's CLPPIDString in
        /// list order.
        /// </summary>
        public String getCanonicalMoleculeID()
        {
            string str = "";
            foreach (var MPPE in ModifiablePolyPeptideElementList)
            {
                str += MPPE.CLPPIDString;
            }
            return str;
        }
        public string CLPPIDString
        {
            get
            {
                string str = "";
                foreach (var MPPE in ModifiablePolyPeptideElementList)
                {
                    str += MPPE.CLPPIDString;
                }
                return str;
            }
            private set
            {
                throw new NotImplementedException("cannot set CLPPIDString");
            }
        }

        /// <summary>
        /// Splits a molecule ID into elements: each character stands alone unless the next one is
        /// '[', in which case it is joined with everything up to the closing ']'. For "_AC[+O]K_"
        /// the result is "_", "A", "C[+O]", "K", "_"; the last character is added after the loop
        /// because the look-ahead test cannot fire on it.
        /// </summary>
        public static List<string> identifyParts(string CMID)
        {
            var parts = new List<string>();
            string current = "";
            bool inside = false;
            for (int i = 0; i < CMID.Length; i++)
            {
                current += CMID[i];
                if ((i + 1 < CMID.Length && !inside && !CMID[i + 1].Equals('[')) || (CMID[i].Equals(']') && inside))
                {
                    parts.Add(current);
                    current = "";
                    inside = false;
                }
                else if (i + 1 < CMID.Length && CMID[i + 1].Equals('['))
                {
                    inside = true;
                }
            }
            parts.Add(current);
            return parts;
        }

        /// <summary>
        /// Counts M and C, the sulfur-bearing residues, by how much the length drops when each
        /// letter is removed; "MCCK" gives 1 plus 2, so 3. Null or empty input returns 0, and any
        /// exception is written to the console and gives 0.
        /// </summary>
        public static int CountSulfur(string strippedSequence)
        {
            try
            {
                if (string.IsNullOrEmpty(strippedSequence))
                {
                    return 0;
                }
                int res = strippedSequence.Length - strippedSequence.Replace("M", "").Length;
                res += strippedSequence.Length - strippedSequence.Replace("C", "").Length;
                return res;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return 0;
        }

        /// <summary>
        /// For c, y and zdot ions the window is the last frgIndex residues; for any other ion type
        /// it is the first frgIndex, capped at the sequence length. For "PEPTMCK" and y3 the window
        /// is indices 4 to 6, holding M and C, so 2. Any exception inside the loop makes the result
        /// 0.
        /// </summary>
        public static int CountSulfur(string strippedSequence, IonTypes frgType, int frgIndex)
        {
            int cnt = 0;
            if (!string.IsNullOrEmpty(strippedSequence))
            {
                try
                {
                    int start = 0;
                    int end = Math.Min(strippedSequence.Length, frgIndex);

                    switch (frgType)
                    {
                        case IonTypes.c:
                        case IonTypes.y:
                        case IonTypes.zdot:
                            {
                                start = strippedSequence.Length - frgIndex;
                                end = strippedSequence.Length;
                                break;
                            }
                    }
                    for (int i = start; i < end; i++)
                    {
                        if (i >= 0 && strippedSequence[i] == 'M')
                        {
                            cnt++;
                        }
                        else if (strippedSequence[i] == 'C')
                        {
                            cnt++;
                        }
                    }

                }
                catch
                {
                    cnt = 0;
                }
            }


            return cnt;
        }


        /// <summary>
        /// Returns the last nr residues for c, y and zdot, otherwise the first nr, or the whole
        /// sequence when nr is not smaller than its length. Buffer.BlockCopy counts bytes, so
        /// offsets and lengths are doubled for two-byte chars; for "PEPTIDE" and y3 the source
        /// offset is 2 * (7 - 3) = 8 bytes, character 4, giving "IDE".
        /// </summary>
        public static string FragmentSequence(string strippedSequence, IonTypes type, int nr)
        {
            if (string.IsNullOrEmpty(strippedSequence))
                return "";
            char[] seqChars = new char[nr];
            if (nr < strippedSequence.Length)
            {
                var wholeSeqCharArr = strippedSequence.ToCharArray();

                switch (type)
                {
                    case IonTypes.c:
                    case IonTypes.y:
                    case IonTypes.zdot:
                        {
                            Buffer.BlockCopy(wholeSeqCharArr, 2 * (wholeSeqCharArr.Length - nr), seqChars, 0, 2 * nr);
                            break;
                        }
                    default:
                        {
                            Buffer.BlockCopy(wholeSeqCharArr, 0, seqChars, 0, 2 * nr);
                            break;
                        }
                }
                return new string(seqChars);
            }
            return strippedSequence;
        }

        /// <summary>
        /// Keeps the first part and the last two parts, the final residue and the C-terminus, in
        /// place and shuffles everything between them with rand, repeating while the result equals
        /// the input. The loop throws InvalidOperationException once it reaches its sixth pass, so
        /// input whose movable parts are all alike, such as "_AAAK_", always ends in that
        /// exception.
        /// </summary>
        public static string Scramble(string CMID, Random rand = null)
        {
            string res = "";
            int i = 0;
            do
            {
                res = "";
                List<string> parts = identifyParts(CMID);
                res += parts[0];
                parts.RemoveAt(0);
                string C_Terminus = parts[parts.Count - 2] + parts[parts.Count - 1];
                parts.RemoveAt(parts.Count - 1);
                parts.RemoveAt(parts.Count - 1);
                parts.Shuffle(rand);
                for (int j = 0; j < parts.Count; j++)
                {
                    res += parts[j];
                }
                res += C_Terminus;
                i++;
                if (i > 5)
                {
                    throw new System.InvalidOperationException("Selected Sequence \"" + CMID + "\" can not be shuffled");
                }
            } while (CMID.Equals(res));
            return res;
        }

        public static string ToStrippedSequence(string CMID)
        {
            var parts = identifyParts(CMID);
            string res = "";
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i][0] != '_')
                {
                    res += parts[i][0];
                }
            }
            return res;
        }

        /// <summary>
        /// Reverses the parts between the N-terminus and the final residue, leaving the first part
        /// and the last two in place. For "_ABCD_" the parts are _, A, B, C, D, _, the loop emits
        /// C, B, A, and the result is "_CBAD_". When reversal changes nothing, as for "_ABAD_", it
        /// throws InvalidOperationException.
        /// </summary>
        public static string Invert(string CMID)
        {
            string res = "";
            List<string> parts = identifyParts(CMID);
            res += parts[0];
            for (int i = parts.Count - 3; i > 0; i--)
            {
                res += parts[i];
            }
            res += parts[parts.Count - 2];
            res += parts[parts.Count - 1];
            if (res.Equals(CMID))
            {
                throw new System.InvalidOperationException("Selected Sequence \"" + CMID + "\" can not be inverted");
            }
            return res;
        }

        /// <summary>
        /// Scans backward for the last capital letter outside any bracket group: ']' switches into
        /// modification mode and '[' out of it, so element symbols such as the O in "[+O]" are
        /// skipped. In "_PEPTIDEK[+O]_" the K is found and becomes R; with no such letter the input
        /// comes back unchanged.
        /// </summary>
        public static string SubstituteLastAA(string sequence, Random rand)
        {
            int i = sequence.Length;
            bool isModification = false;
            bool found = false;
            while (!found)
            {
                i--;
                if (i < 0)
                {
                    return sequence;
                }
                if (sequence[i] == ']')
                {
                    isModification = true;
                    continue;
                }    //start of closing modification
                else if (sequence[i] == '[')
                {
                    isModification = false;
                    continue;
                }    //end of opening modification
                else if (sequence[i] >= 'A' && sequence[i] <= 'Z')
                {
                    if (!isModification)
                    {
                        found = true;
                    }
                }
            }
            char[] array = sequence.ToArray();
            array[i] = getNewAA(array[i], rand);
            return new string(array);
        }

        /// <summary>
        /// Looks only at the second-to-last character, just before a C-terminal '_': when it is
        /// ']', the bracket group is cut out and the last character reattached, so "_PEPK[+O]_"
        /// becomes "_PEPK_" with modificationPresent true. Otherwise the input is returned
        /// unchanged.
        /// </summary>
        public static string DoModificationCheckOnLastAA(string sequence, out bool modificationPresent)
        {
            modificationPresent = false;
            int i = sequence.Length - 2;
            if (sequence[i] == ']')
            {
                modificationPresent = true;
                bool found = false;
                while (!found)
                {
                    i--;
                    if (sequence[i] == '[')
                    {
                        found = true;
                    }
                }
                sequence = sequence.Substring(0, i) + sequence.Last();
            }
            return sequence;
        }

        private static char getNewAA(char current, Random rand)
        {
            char res = current;
            if (current == 'K')
            {
                res = 'R';
            }
            else if (current == 'R')
            {
                res = 'K';
            }
            else
            {
                res = current;
                int max = current.Equals('I') || current.Equals('L') ? AAs.Length - 2 : AAs.Length;
                do
                {
                    int val = rand.Next(max);
                    res = AAs[val];
                } while (res.Equals(current));
            }
            return res;
        }

        /// <summary>
        /// Concatenates the symbol of every non-terminus element, so bracketed deltas are dropped.
        /// </summary>
        public string getAminoAcidSequence()
        {
            string seq = "";
            foreach (var mppe in ModifiablePolyPeptideElementList)
            {
                if (!mppe.isTerminus())
                {
                    seq += mppe.BasicMPPESymbolForCLPPID;
                }
            }
            return seq;
        }
        /// <summary>
        /// Starts at 0 and adds each element's mass; nullable addition makes the total null as soon
        /// as any element reports null.
        /// </summary>
        public double? getMonoisotopicMass()
        {
            double? mono = 0;
            foreach (var mppe in ModifiablePolyPeptideElementList)
            {
                mono = mono + mppe.getMonoisotopicMass();
            }
            return mono;
        }
        /// <summary>
        /// Adds every element's MPPEChemicalFormula, termini included, into a new formula.
        /// </summary>
        public ChemicalFormula getChemicalFormula()
        {
            ChemicalFormula cf = new ChemicalFormula();
            foreach (var mppe in ModifiablePolyPeptideElementList)
            {
                cf.add(mppe.MPPEChemicalFormula);
            }
            return cf;
        }
      
        /// <summary>
        /// Trial first: the delta is added on a copy, the copy's string is reparsed, and only if
        /// that reparsed string is canonical is the same formula added to this instance. A trial
        /// that parses but is not canonical leaves this instance unchanged without error. Any
        /// exception, from a bad position to a failed parse, is replaced by a plain Exception
        /// naming the formula, this peptide and the position.
        /// </summary>
        public void add(ChemicalFormula cf, int position)
        {
            try
            {
                CanonicalLinearPolyPeptide test = this.copy();
                test.ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.add(cf);
                var newTest = new CanonicalLinearPolyPeptide(test.CLPPIDString);
                if (isCanonicalLPPID(newTest.CLPPIDString))
                {
                    ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.add(cf);
                }
            }
            catch
            {
                throw new Exception("add " + cf.String + " not valid for " + this.CLPPIDString + " at position " + position + "!");
            }
        }
        /// <summary>
        /// Mirrors add with subtraction: a removal that makes the reparsed trial fail validation
        /// throws and is reported as the plain Exception below, and this instance changes only when
        /// the trial passes.
        /// </summary>
        public void remove(ChemicalFormula cf, int position)
        {
            try
            {
                CanonicalLinearPolyPeptide test = this.copy();
                test.ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.remove(cf);
                var newTest = new CanonicalLinearPolyPeptide(test.CLPPIDString);
                if (isCanonicalLPPID(newTest.CLPPIDString))
                {
                    ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.remove(cf);
                }
            }
            catch
            {
                throw new Exception("remove " + cf.String + " not valid for " + this.CLPPIDString + " at position " + position + "!");
            }
        }
    }
}
