/*
 * Represents a molecular formula as a map from isotope ID to a signed count, plus a net charge,
 * and parses it from two text notations: a compact one such as "(13)C6H12O6++" read by parse, and
 * a signed-term one such as "+H2+O1" read term by term when the string begins with a sign. Both
 * parsers merge repeated isotopes into one IsotopeCount entry and resolve a missing mass number to
 * the most abundant natural isotope through the Isotopes singleton. The add and subtract overloads
 * change the formula in place and clone any entry they insert. The String and CLPPIDString
 * properties render the formula back as text, and the mass is the sum of each entry's isotopic
 * mass corrected for the electrons implied by the charge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ProteomicsTools.Molecule
{
    [Serializable]
    public class ChemicalFormula//Molecular Formula
    {
        /// <summary>
        /// Subtracted once per unit of positive charge, and added once per unit of negative charge,
        /// in getMonoisotopicMass.
        /// </summary>
        public static readonly double ELECTRON_MASS = 0.00054857990946;
        /// <summary>
        /// Matches one signed-notation term: optional bare mass-number digits, then letters for the
        /// element, then optional count digits, e.g. "13C6" gives 13, C and 6. Only the signed-term
        /// parsers use it.
        /// </summary>
        private static Regex massAtomCount = new Regex(@"(\d*)([a-zA-Z]+)(\d*)", RegexOptions.Compiled);
        /// <summary>
        /// Entries are keyed by IsotopeCount.ID, the mass number followed by the symbol, so 12C and
        /// 13C are separate entries of one element.
        /// </summary>
        private Dictionary<string, IsotopeCount> dic;

        public Dictionary<string, IsotopeCount> IsotopeCountDic { get { return dic; } private set { dic = value; } }
        /// <summary>
        /// Net charge in whole units; parse adds one for each '+' and subtracts one for each '-'
        /// found in charge suffixes.
        /// </summary>
        public int NetChargeCount;

        public ChemicalFormula()
        {
            IsotopeCountDic = new Dictionary<string, IsotopeCount>();
        }

        /// <summary>
        /// A leading '+' or '-' selects the signed-term notation; any other string goes to parse.
        /// An empty string takes the parse branch, whose loop does not run, so the result is an
        /// empty formula.
        /// </summary>
        public ChemicalFormula(string formula)
        {
            IsotopeCountDic = new Dictionary<string, IsotopeCount>();
            if (formula.StartsWith("+") || formula.StartsWith("-"))
            {
                // Splitting "+H2+O1" on '+' gives "", "H2", "O1". The leading empty piece is
                // skipped by parsePosPart.
                string[] split = formula.Split('+');

                // Each piece may hold '-' terms and is split again. The last piece is handled
                // below.
                for (int i = 0; i < split.Length - 1; i++)
                {
                    string[] partNeg = split[i].Split('-');
                    parsePosPart(partNeg[0]);
                    for (int j = 1; j < partNeg.Length; j++)
                    {
                        parseNegPart(partNeg[j]);
                    }
                }
                //lastpart must end with empty or '+'
                string[] splitNeg = split[split.Length - 1].Split('-');
                // A formula starting with '-' has only this piece; for "-H2" the split gives ""
                // and "H2", and the empty part is skipped by parsePosPart.
                parsePosPart(splitNeg[0]);
                for (int j = 1; j < splitNeg.Length; j++)
                {
                    parseNegPart(splitNeg[j]);
                }
            }
            else
            {
                parse(formula);
            }
        }

        /// <summary>
        /// Adds one positive term. An empty term is ignored, which absorbs the empty piece left
        /// before a leading sign. With no mass digits, the element's most abundant isotope from
        /// Isotopes is used.
        /// </summary>
        private void parsePosPart(string pos)
        {
            if (string.IsNullOrEmpty(pos)){
                return;
            }
            Match m = massAtomCount.Match(pos);
            if (m.Success)
            {
                string element = m.Groups[2].Value;
                int mass = 0;
                if (m.Groups[1].Value == "")
                {
                    mass = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(element).Value;
                }
                else
                {
                    mass = int.Parse(m.Groups[1].Value);
                }
                string count = m.Groups[3].Value;
                int num = getCountFromCountString(count);
                IsotopeCount item = new IsotopeCount(mass, element, num);
                // Merging by ID means that "+H2+H1" ends with a single H entry of count 3.
                if (IsotopeCountDic.ContainsKey(item.ID))
                {
                    IsotopeCountDic[item.ID].add(item.Count);
                }
                else
                {
                    IsotopeCountDic.Add(item.ID, item);
                }
            }
            else
            {
                throw new ArgumentException("The positive part of the chemical formula notation is not valid");
            }
        }

        /// <summary>
        /// Works like parsePosPart but negates the count, so "O1" adds -1 to the O entry. It has no
        /// empty-string check, so an empty term fails the regex and throws.
        /// </summary>
        private void parseNegPart(string neg)
        {
            Match m = massAtomCount.Match(neg);
            if (m.Success)
            {
                string element = m.Groups[2].Value;
                int mass = 0;
                if (m.Groups[1].Value == "")
                {
                    mass = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(element).Value;
                }
                else
                {
                    mass = int.Parse(m.Groups[1].Value);
                }
                string count = m.Groups[3].Value;
                int num = -getCountFromCountString(count);
                IsotopeCount item = new IsotopeCount(mass, element, num);
                if (IsotopeCountDic.ContainsKey(item.ID))
                {
                    IsotopeCountDic[item.ID].add(item.Count);
                }
                else
                {
                    IsotopeCountDic.Add(item.ID, item);
                }
            }
            else
            {
                throw new ArgumentException("The negative part of the chemical formula notation is not valid");
            }
        }

        /// <summary>
        /// Consumes the formula from the front one element term at a time. A term is an optional
        /// parenthesised mass number, a capitalised symbol, an optional count that may be negative,
        /// and optional charge signs. The loop stops when the string is empty or a pass fails to
        /// shorten it. A remainder that does not match throws, and the message quotes that
        /// remainder.
        /// </summary>
        public void parse(string chemicalFormula)
        {
            int parsecount = 0;
            int length = int.MaxValue;
            while (chemicalFormula.Length > 0 && length - chemicalFormula.Length > 0)
            {
                length = chemicalFormula.Length;
                // The trailing [A-Z\(] in the alternatives requires the next term to start with a
                // capital or '(', and the other alternatives require the end of the string, so any
                // other text after a term makes the match fail.
                if (isotopeCountRegex.Match(chemicalFormula).Success)
                {
                    string massNumberString = isotopeCountRegex.Match(chemicalFormula).Groups["mass_number"].ToString(); ;
                    string element = isotopeCountRegex.Match(chemicalFormula).Groups["element"].ToString(); ;
                    string countString = isotopeCountRegex.Match(chemicalFormula).Groups["count"].ToString(); ;
                    string chargeString = isotopeCountRegex.Match(chemicalFormula).Groups["charge"].ToString();

                    // The length comes from the named groups only, so the next term's first
                    // character, which the regex also matched, stays in the string. For "H2O", H
                    // and 2 give a length of 2 and leave "O", which the next pass reads with count
                    // 1.
                    int matchLength = massNumberString.Length + element.Length + countString.Length + chargeString.Length;
                    chemicalFormula = chemicalFormula.Substring(matchLength, chemicalFormula.Length - matchLength);

                    int count = getCountFromCountString(countString);
                    int massNumber = getMassNumberFromMassNumberString(massNumberString, element);

                    IsotopeCount addictionalElement = new IsotopeCount(massNumber, element, count);
                    if (IsotopeCountDic.ContainsKey(addictionalElement.ID))
                    {
                        IsotopeCountDic[addictionalElement.ID].add(addictionalElement.Count);
                    }
                    else
                    {
                        IsotopeCountDic.Add(addictionalElement.ID, addictionalElement);
                    }
                    // Charge signs may follow any term: "NH4+" adds 1 on the H4 term, and "O--"
                    // subtracts 2.
                    NetChargeCount += getNetChargeFromChargeString(chargeString);
                }
                else
                {
                    throw new ArgumentException("this part of the chemical formula notation is not valid: '" + chemicalFormula + "'");
                }
                parsecount++;
            }
        }

        private static Regex isotopeCountRegex = new Regex(@"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)[A-Z\(]|" +
                                            @"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)$|" +
                                            @"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)[A-Z\(]|" +
                                            @"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)$|" +
                                            @"^(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)[A-Z\(]|" +
                                            @"^(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)$|" +
                                            @"^(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)[A-Z\(]|" +
                                            @"^(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)$", RegexOptions.Compiled);

        /// <summary>
        /// Parses with the constructor, so either notation counts, and turns any exception into
        /// false; the parsed formula is discarded.
        /// </summary>
        public static bool isValid(string formula)
        {
            try
            {
                new ChemicalFormula(formula);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each '+' adds one and each '-' subtracts one, so "++" gives 2. An empty string gives 0,
        /// and any other character throws.
        /// </summary>
        static int getNetChargeFromChargeString(string charge)
        {
            int chargeNumber = 0;
            foreach (char c in charge)
            {
                if (c.Equals('+'))
                {
                    chargeNumber += 1;
                }
                else if (c.Equals('-'))
                {
                    chargeNumber -= 1;
                }
                else
                {
                    throw new ArgumentException("charge string is not properly formated: " + charge);
                }
            }
            return chargeNumber;
        }

        /// <summary>
        /// An omitted count means one atom. Otherwise int.Parse reads the count, including a
        /// leading minus, so "-2" gives -2.
        /// </summary>
        private static int getCountFromCountString(string count)
        {
            if (count.Length == 0)
            {
                return 1;
            }
            else
            {
                return int.Parse(count);
            }
        }

        /// <summary>
        /// Takes the parenthesised group from parse. Empty means the element's most abundant
        /// isotope, and "(13)" has its parentheses stripped to give 13. A non-empty string of two
        /// characters or fewer, such as "()", throws.
        /// </summary>
        private static int getMassNumberFromMassNumberString(string isotope, string element)
        {
            if (isotope.Length == 0)
            {
                return Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(element).Value;
            }
            else if (isotope.Length > 2)
            {
                return int.Parse(isotope.Substring(1, isotope.Length - 2));
            }
            else
            {
                throw new ArgumentException("could not parse mass number: " + isotope);
            }
        }

        /// <summary>
        /// Concatenates each entry's compact form in dictionary order and then the charge signs.
        /// Zero counts render as nothing, and a negative count comes out as, for example, "H-2",
        /// which the count group of parse accepts.
        /// </summary>
        public string String {
            get
            {
                string result = "";
                foreach (string k in IsotopeCountDic.Keys)
                {
                    result += IsotopeCountDic[k].String;
                }
                result += NetChargeString;
                return result;
            }
            private set
            {
                throw new System.NotImplementedException("cannot set String");
            }
        }

        /// <summary>
        /// Builds the signed-term form sorted by IsotopeCount.CompareTo: entries with non-negative
        /// counts come first, then those with negative counts, each group ordered by symbol and
        /// then mass number. Any nonzero NetChargeCount throws ArgumentOutOfRangeException instead.
        /// </summary>
        public string CLPPIDString
        {
            get
            {
                StringBuilder result = new StringBuilder();
                if (NetChargeCount == 0)
                {
                    // Sorting a copied list leaves the dictionary order, which the String property
                    // uses, unchanged.
                    List<IsotopeCount> list = IsotopeCountDic.Values.ToList();
                    list.Sort();

                    foreach (IsotopeCount cnt in list)
                    {
                        result.Append(IsotopeCountDic[cnt.ID].CLPPIDString);
                    }
                    return result.ToString();
                }
                else
                {
                    throw new ArgumentOutOfRangeException("cannot convert charged molecule to delta chemical formula for CLPPIDString");
                }
            }
            private set
            {
                throw new System.NotImplementedException("cannot set delta chemical formula for CLPPIDString");
            }
        }

        /// <summary>
        /// The string overloads parse their argument with the constructor, so either notation
        /// works, and then delegate to the ChemicalFormula overloads.
        /// </summary>
        public void add(string chemicalFormula)
        {
            ChemicalFormula other = new ChemicalFormula(chemicalFormula);
            add(other);
        }

        public void subtract(string chemicalFormula)
        {
            ChemicalFormula other = new ChemicalFormula(chemicalFormula);
            subtract(other);
        }

        public void remove(string chemicalFormula)
        {
            ChemicalFormula other = new ChemicalFormula(chemicalFormula);
            remove(other);
        }

        /// <summary>
        /// Adds every entry of the other formula, and its charge. The other formula stays
        /// unchanged, because entries new to this formula are inserted as clones.
        /// </summary>
        public void add(ChemicalFormula chemicalFormula)
        {
            foreach (string cntID in chemicalFormula.IsotopeCountDic.Keys)
            {
                add(chemicalFormula.IsotopeCountDic[cntID]);
            }
            NetChargeCount += chemicalFormula.NetChargeCount;
        }

        /// <summary>
        /// Subtracts every entry, and the charge. An isotope missing here is inserted with its
        /// count negated, so subtracting H2O from an empty formula leaves H at -2 and O at -1.
        /// </summary>
        public void subtract(ChemicalFormula chemicalFormula)
        {
            foreach (string cntID in chemicalFormula.IsotopeCountDic.Keys)
            {
                subtract(chemicalFormula.IsotopeCountDic[cntID]);
            }
            NetChargeCount -= chemicalFormula.NetChargeCount;
        }

        public void remove(ChemicalFormula chemicalFormula)
        {
            foreach (string cntID in chemicalFormula.IsotopeCountDic.Keys)
            {
                remove(chemicalFormula.IsotopeCountDic[cntID]);
            }
            NetChargeCount += chemicalFormula.NetChargeCount;
        }

        /// <summary>
        /// An existing entry is updated in place. A new isotope is stored as a clone, so later
        /// in-place updates here do not change the caller's object.
        /// </summary>
        public void add(IsotopeCount ic)
        {
            IsotopeCount result;
            if (IsotopeCountDic.TryGetValue(ic.ID, out result))
            {
                result.add(ic.Count);
            }
            else
            {
                result = ic.clone();
                IsotopeCountDic.Add(result.ID, result);
            }
        }

        /// <summary>
        /// Works like add with the count subtracted; a new isotope is stored as a clone with its
        /// count negated.
        /// </summary>
        public void subtract(IsotopeCount ic)
        {
            IsotopeCount result;
            if (IsotopeCountDic.TryGetValue(ic.ID, out result))
            {
                result.subtract(ic.Count);
            }
            else
            {
                result = ic.clone();
                result.Count *= -1;
                IsotopeCountDic.Add(result.ID, result);
            }
        }

        public void remove(IsotopeCount ic)
        {
            if (IsotopeCountDic.ContainsKey(ic.ID))
            {
                IsotopeCountDic[ic.ID].remove(ic.Count);
            }
            else
            {
                IsotopeCount result = ic.clone();
                result.Count *= -1;
                IsotopeCountDic.Add(result.ID, result);
            }
        }

        /// <summary>
        /// Deep copy: each IsotopeCount is cloned, so later add or subtract calls on either formula
        /// leave the other unchanged.
        /// </summary>
        public ChemicalFormula copy()
        {
            ChemicalFormula copied = new ChemicalFormula();
            foreach (KeyValuePair<string, IsotopeCount> kvp in dic)
            {
                copied.dic[kvp.Key] = kvp.Value.clone();
            }
            copied.NetChargeCount = NetChargeCount;
            return copied;
        }

        /// <summary>
        /// Repeats '+' or '-' once per unit of charge, so -2 gives "--" and 0 gives an empty
        /// string.
        /// </summary>
        public string NetChargeString
        {
            get
            {
                if (NetChargeCount == 0)
                {
                    return "";
                }
                else if (NetChargeCount > 0)
                {
                    return new string('+', System.Math.Abs(NetChargeCount));
                }
                else //charge <0 
                {
                    return new string('-', System.Math.Abs(NetChargeCount));
                }
            }
            private set
            {
                throw new System.NotImplementedException("cannot set NetChargeString, set the NetChargeCount instead");
            }
        }

        /// <summary>
        /// Returns true at the first entry with a count below zero, such as one inserted by
        /// subtract.
        /// </summary>
        public bool hasNegativeIsotopeCounts()
        {
            foreach (string k in IsotopeCountDic.Keys)
            {
                if (IsotopeCountDic[k].Count < 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sums each entry's signed mass and then adjusts for electrons: a charge of +1 subtracts
        /// one ELECTRON_MASS, and -1 adds one. An entry with no known mass returns null, and lifted
        /// nullable addition then keeps the whole result null.
        /// </summary>
        public double? getMonoisotopicMass()
        {
            double? m = 0.0;
            foreach (string k in IsotopeCountDic.Keys)
            {
                m = m + IsotopeCountDic[k].getMonoisotopicMass();
            }
            m = m + -1 * NetChargeCount * ELECTRON_MASS;
            return m;
        }

        /// <summary>
        /// Returns the text of double.NaN when the mass is null.
        /// </summary>
        public string ToIntMidString()
        {
            double? mass = getMonoisotopicMass();
            if (mass != null)
            {
                return ToIntMidString(mass.Value);
            }
            else
            {
                return double.NaN.ToString();
            }
        }

        /// <summary>
        /// Rounds to the nearest integer and puts '+' in front when the mass is positive; negative
        /// values get their '-' from int.ToString. For example, 18.0106 gives "+18" and -17.03
        /// gives "-17". Because the sign is chosen before rounding, 0.3 gives "+0".
        /// </summary>
        public static string ToIntMidString(double mass)
        {
            StringBuilder sb = new StringBuilder();
            if (mass > 0)
            {
                sb.Append("+");
            }
            sb.Append(((int)System.Math.Round(mass)).ToString());
            return sb.ToString();
        }

        public int getTotalMassNumber()
        {
            int massNumber = 0;
            foreach (KeyValuePair<string, IsotopeCount> cnt in IsotopeCountDic)
            {
                massNumber += cnt.Value.Count;
            }
            return massNumber;
        }

        /// <summary>
        /// True when every element's count nets to zero across its isotopes, including when there
        /// are no entries at all.
        /// </summary>
        public bool isIsotopicLabel()
        {
            foreach (KeyValuePair<string, IsotopeCount> cnt in IsotopeCountDic)
            {
                if (getElementCount(cnt.Value.PrimaryIsotopeAtomicSymbol) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sums the counts of every isotope with this symbol, so 12C at 6 and 13C at -6 give 0.
        /// </summary>
        public int getElementCount(string element)
        {
            int count = 0;
            foreach (string k in IsotopeCountDic.Keys)
            {
                if (IsotopeCountDic[k].PrimaryIsotopeAtomicSymbol.Equals(element))
                {
                    count += IsotopeCountDic[k].Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Moves each entry onto the most abundant isotope that Isotopes reports for its symbol and
        /// merges through add, so 12C at 4 and 13C at 2 become a single carbon entry of 6.
        /// NetChargeCount is not copied, so the result has a charge of 0.
        /// </summary>
        public ChemicalFormula getPrimaryIsotopeChemicalFormula()
        {
            ChemicalFormula formula = new ChemicalFormula();
            foreach (string k in IsotopeCountDic.Keys)
            {
                short massnumber = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByAtomicSymbol(IsotopeCountDic[k].PrimaryIsotopeAtomicSymbol).Value;
                Isotopes.getInstance().getNaturalIsotopeRankByMassNumberAndPrimaryIsotopeAtomicSymbol(massnumber, IsotopeCountDic[k].PrimaryIsotopeAtomicSymbol);
                IsotopeCount newIsotopeCount = new IsotopeCount(massnumber, IsotopeCountDic[k].PrimaryIsotopeAtomicSymbol, IsotopeCountDic[k].Count);
                formula.add(newIsotopeCount);
            }
            return formula;
        }
    }

    /// <summary>
    /// One signed count of a single isotope of an element. ID, the key that ChemicalFormula uses,
    /// is the mass number followed by the symbol, such as "13C". NaturalIsotopeRank decides whether
    /// the mass number appears in the text forms.
    /// </summary>
    [Serializable]
    public class IsotopeCount : IComparable
    {
        public static readonly char START_MASS_NUMBER_SYMBOL = '(';
        public static readonly char END_MASS_NUMBER_SYMBOL = ')';
        public static readonly char GENERATION_PLUS_ISOTOPE_SYMBOL = '+';
        public static readonly char GENERATION_MINUS_ISOTOPE_SYMBOL = '-';

        public int MassNumber { get; set; }
        public string PrimaryIsotopeAtomicSymbol { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// Looked up from Isotopes at construction and may be null. Rank 1 is written without a
        /// mass number, while null or any other rank is written with one.
        /// </summary>
        public int? NaturalIsotopeRank { get; set; }
        private string id;
        public string ID {
            get { return id; }
            private set
            {
                throw new System.NotImplementedException("cannot set ID");
            }
        }

        public int SignCompare()
        {
            if (Count > 0)
            {
                return 1;
            }
            else if (Count < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The rank lookup casts the mass number to short. The ID is fixed here, so 13 and "C" give
        /// "13C".
        /// </summary>
        public IsotopeCount(int massNumber, string primaryIsotopeAtomicSymbol, int count)
        {
            MassNumber = massNumber;
            PrimaryIsotopeAtomicSymbol = primaryIsotopeAtomicSymbol;
            Count = count;
            NaturalIsotopeRank = Isotopes.getInstance().getNaturalIsotopeRankByMassNumberAndPrimaryIsotopeAtomicSymbol((short)massNumber, primaryIsotopeAtomicSymbol);
            id = MassNumber + PrimaryIsotopeAtomicSymbol;
        }

        /// <summary>
        /// Used only by clone, which copies the rank and ID directly instead of repeating the
        /// Isotopes lookup.
        /// </summary>
        private IsotopeCount()
        {
        }

        public IsotopeCount clone()
        {
            return new IsotopeCount()
            {
                MassNumber = this.MassNumber,
                PrimaryIsotopeAtomicSymbol = this.PrimaryIsotopeAtomicSymbol,
                Count = this.Count,
                NaturalIsotopeRank = this.NaturalIsotopeRank,
                id = this.id
            };
        }

        /// <summary>
        /// remove and subtract both lower Count by the argument, and add raises it. No entry is
        /// dropped on reaching zero; the text properties just skip zero counts.
        /// </summary>
        public void remove(int remove) { this.Count -= remove; }

        public void add(int add) { this.Count += add; }

        public void subtract(int subtract) { this.Count -= subtract; }

        /// <summary>
        /// Compact form used by ChemicalFormula.String: the mass number in parentheses unless the
        /// rank is 1, then the symbol, then the count unless it is 1. Carbon-13 at 6 gives
        /// "(13)C6", a rank-1 O at 1 gives "O", and a zero count gives an empty string.
        /// </summary>
        public string String
        {
            get
            {
                if (Count == 0)
                {
                    return "";
                }
                string formula = "";
                if (NaturalIsotopeRank == null || NaturalIsotopeRank != 1)
                {
                    formula += START_MASS_NUMBER_SYMBOL.ToString() + MassNumber + END_MASS_NUMBER_SYMBOL.ToString();
                }
                formula += PrimaryIsotopeAtomicSymbol;
                if (Count != 1)
                {
                    formula += Count;
                }
                return formula;
            }
            private set
            {
                throw new System.NotImplementedException("cannot set String");
            }
        }

        /// <summary>
        /// Signed form used by ChemicalFormula.CLPPIDString: a sign symbol from
        /// CanonicalLinearPolyPeptide, a bare mass number unless the rank is 1, the symbol, and the
        /// absolute count unless it is 1. A zero count gives an empty string.
        /// </summary>
        public string CLPPIDString
        {
            get
            {
                if (Count == 0)
                {
                    return "";
                }

                string sign = CanonicalLinearPolyPeptide.GENERATION_PLUS_ISOTOPE_SYMBOL.ToString();
                if (Count < 0)
                {
                    sign = CanonicalLinearPolyPeptide.GENERATION_MINUS_ISOTOPE_SYMBOL.ToString();
                }
                int abscnt = System.Math.Abs(Count);

                if (NaturalIsotopeRank != null && NaturalIsotopeRank == 1)
                {
                    if (abscnt == 1)
                    {
                        return sign + PrimaryIsotopeAtomicSymbol;
                    }
                    else
                    {
                        return sign + PrimaryIsotopeAtomicSymbol + abscnt;
                    }
                }
                else
                {
                    if (abscnt == 1)
                    {
                        return sign + MassNumber + PrimaryIsotopeAtomicSymbol;
                    }
                    else
                    {
                        return sign + MassNumber + PrimaryIsotopeAtomicSymbol + abscnt;
                    }
                }
            }
            private set
            {
                throw new System.NotImplementedException("cannot set CLPPIDString");
            }
        }

        /// <summary>
        /// Puts non-negative counts, zero included, before negative ones. Within one sign group,
        /// the order is String.Compare on the symbol and then ascending mass number. A null
        /// argument sorts before this object.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            IsotopeCount otherCount = obj as IsotopeCount;
            bool thisSign = Count >= 0;
            bool otherSign = otherCount.Count >= 0;
            if (thisSign == otherSign)
            {
                int atomicCompareResult = String.Compare(PrimaryIsotopeAtomicSymbol, otherCount.PrimaryIsotopeAtomicSymbol);
                if (atomicCompareResult != 0) return atomicCompareResult;
                if (MassNumber > otherCount.MassNumber)
                {
                    return 1;
                }
                else if (MassNumber == otherCount.MassNumber)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (thisSign && !otherSign)
            {
                return -1;
            }
            else //!thisSign && otherSign
            {
                return 1;
            }
        }

        /// <summary>
        /// Multiplies the signed Count by the isotope's mass, so a negative count gives a negative
        /// mass. It returns null when Isotopes has no mass for this mass number and symbol.
        /// </summary>
        public double? getMonoisotopicMass()
        {
            double abscnt = Count;
            double? isotopeMass = Isotopes.getInstance().getIsotopicMassByMassNumberAndPrimaryIsotopeAtomicSymbol((short)MassNumber, PrimaryIsotopeAtomicSymbol);
            if (isotopeMass == null) return null;
            return abscnt * isotopeMass.GetValueOrDefault();
        }
    }
}
