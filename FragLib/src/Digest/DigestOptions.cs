using System;
using System.Collections.Generic;
using System.Linq;
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;
using FragLib.Digest.Modifications;

namespace FragLib.Digest
{
    /// <summary>
    /// This models all the information that is required for a digest based on a
    /// list of one or more enzymes which are described by DigestRules objects.
    /// Additionally, many filter criteria can be set to process only certain
    /// digest results. Filter criteria include minimum and maximum allowed adducted
    /// masses, 'm/z' ratios (accepted 1,2 or 3+ charges or even specific ones) or 
    /// the maximum allowed missed cleavage sites.
    /// </summary>
    public class DigestOptions
    {
        /// <summary>
        /// Defaults of length 6 to 25 and charge 1 apply whenever the constructor arguments are
        /// left out or rejected.
        /// </summary>
        public const int DEFAULT_MIN_PEP_LENGTH = 6;
        public const int DEFAULT_MAX_PEP_LENGTH = 25;
        public const int DEFAULT_CHARGE = 1;
        private int _maxMissedCleavageSites;
        private bool _includeSemiCleavedPeptides;
        private double _minMass;
        private bool _massOrMzChecksRequired;
        private double _minMz;
        private ushort[] _charges;
        /// <summary>
        /// Records whether the charge count is odd. isInAnyMzAndMassRange relies on it so that the
        /// middle charge is not checked twice.
        /// </summary>
        private bool _isOddNrOfCharges;
        private HashSet<AbstractEnzyme> _enzymes = new HashSet<AbstractEnzyme>();
        private double _maxMass = Double.MaxValue;
        private double _maxMz = Double.MaxValue;
        private int _minPeptideLength = DEFAULT_MIN_PEP_LENGTH;
        private int _maxPeptideLength = DEFAULT_MAX_PEP_LENGTH;
        /// <summary>
        /// Per instance, so registering modifications through one DigestOptions instance does not
        /// change the masses used by any other instance.
        /// </summary>
        private readonly PeptideMasses _masses = new PeptideMasses();
        private bool _calculatePeptideMasses = true;
        private bool _keepUnmodifiedPeptides = true;
        private List<AminoAcidModification> _aminoAcidModifications = new List<AminoAcidModification>();
        private List<AbstractSequenceModification> _sequenceModifications = new List<AbstractSequenceModification>();
        /// <summary>Default constructor.</summary>
        public DigestOptions()
        {
            _charges = new ushort[1];
            _charges[0] = DEFAULT_CHARGE;
            // With the single default charge, the count is 1 and therefore odd.
            _isOddNrOfCharges = (_charges.Length % 2 == 0 ? false : true);
        }
        /// <summary>Constructor to prepare a digest with all possible parameters.</summary>
        /// <param name="enzyme">Enzyme to use.</param>
        /// <param name="maxMissedCleavageSites">Maximum number of allowed missed cleavage sites</param>
        /// <param name="minPeptideLength">Minimum length of peptides (length = number of amino acids per peptide)</param>
        /// <param name="maxPeptideLength">Maximum length of peptides (length = number of amino acids per peptide)</param>
        /// <param name="minMass">The minimum adducted mass for a peptide.</param>
        /// <param name="maxMass">The maximum adducted mass for a peptide.</param>
        /// <param name="minMz">The minimum 'm/z' ratio, also determined by the allowed adducted masses.</param>
        /// <param name="maxMz">The maximum 'm/z' ratio, also determined by the allowed adducted masses.</param>
        /// <param name="includeSemiCleavedPeptides">Semi-cleaved peptides should be included in digest results</param>
        /// <param name="charges">Peptide charges that are allowed in the digest results.</param>
        public DigestOptions(List<AbstractEnzyme> enzymes, List<AminoAcidModification> aminoAcidModifications, int maxMissedCleavageSites = 0, int minPeptideLength = DEFAULT_MIN_PEP_LENGTH, int maxPeptideLength = DEFAULT_MAX_PEP_LENGTH, double minMass = 0.0, double maxMass = Double.MaxValue, double minMz = 0.0, double maxMz = Double.MaxValue, bool includeSemiCleavedPeptides = false, params int[] charges) : this()
        {
            // A null or empty enzyme list falls back to Trypsin alone.
            if(enzymes == null || enzymes.Count == 0) _enzymes.Add(new Trypsin());
            else foreach (AbstractEnzyme enzyme in enzymes) _enzymes.Add(enzyme);
            if (aminoAcidModifications != null)
            {
                _aminoAcidModifications = aminoAcidModifications;
                // The modification characters must be registered before the enzymes receive the
                // masses, or modified residues would have no mass.
                registerModifications();
            }
            // Each bound is applied only when it is meaningful. A max that is not above its min is
            // ignored and keeps its default, so maxPeptideLength 4 with min 6 leaves the max at
            // 25.
            if (maxMissedCleavageSites > 0) _maxMissedCleavageSites = maxMissedCleavageSites;
            if (minPeptideLength > 0) _minPeptideLength = minPeptideLength;
            if (maxPeptideLength > _minPeptideLength) _maxPeptideLength = maxPeptideLength;
            if (minMass > 0.0) _minMass = minMass;
            if (maxMass > _minMass) _maxMass = maxMass;
            if (minMz > 0.0) _minMz = minMz;
            if (maxMz > _minMz) _maxMz = maxMz;
            _includeSemiCleavedPeptides = includeSemiCleavedPeptides;
            if (charges != null && charges.Length > 0)
            {
                List<UInt16> chargeList = new List<ushort>();
                ushort curUS;
                foreach (int curI in charges)
                {
                    // The cast wraps negative values, for example -1 becomes 65535. Duplicates are
                    // removed after the cast.
                    curUS = (ushort)curI;
                    if (!chargeList.Contains(curUS)) chargeList.Add(curUS);
                }
                _charges = chargeList.ToArray();
            }
            // Charges are sorted so that the range scan can pair the smallest and largest charges,
            // for example [1,2,3,4] is checked as the pairs (1,4) and (2,3).
            Array.Sort(_charges);
            _isOddNrOfCharges = (_charges.Length % 2 == 0 ? false : true);
            updateMassOrMzChecksRequirement();
        }

        private void updateMassOrMzChecksRequirement()
        {
            // When no bound is narrowed from its default, all range checks short-circuit to true.
            _massOrMzChecksRequired = (_minMass > 0.0 || _maxMass < Double.MaxValue || _minMz > 0.0 || _maxMz < Double.MaxValue);
        }

        private void registerModifications()
        {
            AminoAcidMasses aam = new AminoAcidMasses();
            foreach(AminoAcidModification curModification in _aminoAcidModifications)
            {
                // Each modification is given the one-letter code that the registry assigns, which
                // overwrites whatever character was passed to its constructor.
                curModification.ModificationCharacter = aam.registerModificationAsOneLetterCode(curModification.FullModificationString);
            }
            foreach (AbstractEnzyme curEnzyme in _enzymes) curEnzyme.setAminoAcidMasses(aam);
            // Enzymes and the shared mass calculator must use the same registry so that modified
            // residues resolve to the same masses.
            _masses.setAminoAcidMasses(aam);
        }

        /// <summary>
        /// All the required properties to describe the enzymatic cleavage of the proteins in a given database.
        /// </summary>
        public HashSet<AbstractEnzyme> Enzymes
        {
            get 
            {
                return _enzymes;
            }
            set
            {
                // A null value is ignored and the current set is kept.
                if(value != null) _enzymes = value;
            }
        }
        /// <summary>
        /// Should semi-cleaved peptides beside the ether-cleaved peptides be
        /// generated by the digest 
        /// (e.g. additional peptides with two termini, where cleavage happened
        /// =[ - - = cleaved with enzyme, - = regular peptide bond):
        /// =[ - - - - - - =] - - - =]
        /// The above consisting of 2 ether-cleaved peptides and 2 semi-cleaved peptides.
        /// </summary>
        public bool IncludeSemiCleavedPeptides
        {
            get
            { 
                return _includeSemiCleavedPeptides;
            }
            set
            {
                _includeSemiCleavedPeptides = value;
            }
        }
        /// <summary>
        /// Should peptide masses be calculated?
        /// </summary>
        public bool CalculatePeptideMasses
        {
            get
            {
                return _calculatePeptideMasses;
            }
            set
            {
                _calculatePeptideMasses = value;
            }
        }
        /// <summary>
        /// Should all unmodified peptides be kept, despite specified modifications?
        /// </summary>
        public bool KeepUnmodifiedPeptides
        {
            get
            {
                return _keepUnmodifiedPeptides;
            }
            set
            {
                _keepUnmodifiedPeptides = value;
            }
        }
        /// <summary>
        /// All the required properties to describe a digest.
        /// </summary>
        public int MaxMissedCleavageSites
        {
            get 
            {
                return _maxMissedCleavageSites;
            }
            set
            {
                _maxMissedCleavageSites = value;
            }
        }
        /// <summary>
        /// The maximum adducted mass for a peptide.
        /// </summary>
        public double MaxMass
        {
            get
            {
                return _maxMass;
            }
            set
            {
                // Double.MaxValue itself is ignored, so once set, a max cannot be reset to
                // unbounded through this setter. MinMass, MinMz and MaxMz behave the same way.
                if (value < Double.MaxValue) _maxMass = value;
                updateMassOrMzChecksRequirement();
            }
        }
        /// <summary>
        /// The minimum adducted mass for a peptide.
        /// </summary>
        public double MinMass
        {
            get
            {
                return _minMass;
            }
            set
            {
                // Zero or negative values are ignored, so a minimum cannot be cleared back to 0
                // through this setter.
                if (value > 0.0) _minMass = value;
                updateMassOrMzChecksRequirement();
            }
        }
        /// <summary>
        /// The maximum 'm/z' ratio, also determined by the allowed adducted masses
        /// depending on charge.
        /// </summary>
        public double MaxMz
        {
            get
            {
                return _maxMz;
            }
            set
            {
                if (value < Double.MaxValue) _maxMz = value;
                updateMassOrMzChecksRequirement();
            }
        }
        /// <summary>
        /// The minimum 'm/z' ratio, also determined by the allowed adducted masses
        /// depending on charge.
        /// </summary>
        public double MinMz
        {
            get
            {
                return _minMz;
            }
            set
            {
                if (value > 0.0) _minMz = value;
                updateMassOrMzChecksRequirement();
            }
        }
        /// <summary>
        /// The maximum peptide length (number of amino acids of peptide). Can be deactivated
        /// by setting it to Int16.MaxValue.
        /// </summary>
        public int MaxPeptideLength
        {
            get
            {
                return _maxPeptideLength;
            }
            set
            {
                // Unlike the constructor, no check against the minimum length is done here.
                _maxPeptideLength = value;
            }
        }
        /// <summary>
        /// The minimum peptide length (number of amino acids of a peptide).
        /// </summary>
        public int MinPeptideLength
        {
            get
            {
                return _minPeptideLength;
            }
            set
            {
                _minPeptideLength = value;
            }
        }
        public List<ushort> Charges
        {
            get
            {
                // Returns a copy, so changing the list does not affect these options; assign the
                // property instead.
                return new List<UInt16>(_charges);
            }
            set
            {
                if (value == null || value.Count == 0)
                {
                    _charges = new ushort[1];
                    _charges[0] = DEFAULT_CHARGE;
                }
                else
                {
                    // Duplicates are not removed here, unlike in the constructor.
                    _charges = value.ToArray();
                    Array.Sort(_charges);
                }
                _isOddNrOfCharges = (_charges.Length % 2 == 0 ? false : true);
            }
        }
        
        public List<AminoAcidModification> AminoAcidModifications
        {
            get { return _aminoAcidModifications; }
            set
            {
                if (value != null)
                {
                    _aminoAcidModifications = value;
                    registerModifications();
                }
            }
        }
        public List<AbstractSequenceModification> SequenceModifications
        {
            get { return _sequenceModifications; }
            set
            {
                if (value != null)
                {
                    _sequenceModifications = value;
                }
            }
        }

        /// <summary>
        /// Is the given mass within mass or 'm/z' boundaries?
        /// </summary>
        /// <param name="mass"></param>
        /// <returns></returns>
        public bool isInMassRange (double mass)
        {
            // Uses the mass bounds only. The shared flag means that setting only an m/z bound
            // still turns this check on, with the mass bounds left at their defaults.
            return (!_massOrMzChecksRequired) ? true : (_minMass <= mass && mass <= _maxMass);
        }
        /// <summary>
        /// Is the 'm/z' ratio within its boundaries?
        /// </summary>
        /// <param name="mass">The non-reduced (non adducted, not charge-divided) mass.</param>
        /// <param name="charge">The charge of the molecule this ratio is related to.</param>
        /// <returns></returns>
        public bool isInMzRange (double mass, int charge)
        {
            // A charge of 0 divides to infinity or NaN, and neither falls within finite bounds.
            return (!_massOrMzChecksRequired) ? true : isInMzRange(mass / charge);
        }

        /// <summary>
        /// Is the 'm/z' ratio within its boundaries?
        /// </summary>
        /// <param name="mz">The 'm/z' ratio.</param>
        /// <returns></returns>
        public bool isInMzRange(double mz)
        {
            return (!_massOrMzChecksRequired) ? true : (_minMz <= mz && mz <= _maxMz);
        }
        /// <summary>
        /// Is the peptide length within its boundaries?
        /// </summary>
        /// <param name="sequence">The offending peptide.</param>
        /// <returns>true or false</returns>
        public bool isPeptideLengthOk(String sequence)
        {
            return (sequence == null ? false : isPeptideLengthOk(sequence.Length));
        }
        /// <summary>
        /// Is peptide length within boundaries?
        /// </summary>
        /// <param name="peptideLength">the length of the offending peptide.</param>
        /// <returns>true or false</returns>
        public bool isPeptideLengthOk(int peptideLength)
        {
            // Both bounds are inclusive, so with the defaults lengths 6 through 25 pass.
            return (_minPeptideLength <= peptideLength && !(peptideLength > _maxPeptideLength));
        }
        /// <summary>
        /// Is the peptide or 'm/z' ratio within its boundaries with any of the given charges?
        /// </summary>
        /// <param name="peptide">The peptide object in question.</param>
        /// <param name="matchingCharges">The charges out of this.Charges that matched the peptide mass/charge</param>
        /// <returns>true or false</returns>
        public bool isInAnyMzAndMassRange (String peptide, out ushort[] matchingCharges, out double[] matchingMasses)
        {
            if (_massOrMzChecksRequired && _calculatePeptideMasses)
            {
                // Scans from both ends at once. With 5 charges, arrLength is 3 and pairs (0,4) and
                // (1,3) are checked, then the middle charge 2 only once.
                int arrLength = (_charges.Length + 1) / 2;
                int i = 0;
                ushort[] qualifyingCharges = new ushort[_charges.Length];
                double[] qualifyingMasses = new double[_charges.Length];
                for (int j = 0; j < arrLength; j++)
                {
                    // The mass is computed first with the low charge. The high charge in the
                    // same pair gets its own mass computed below.
                    double pepMass = _masses.getPeptideMass(peptide, _charges[j], false);
                    double numeratorValue = pepMass;
                    // A charge of 0 is tested as its raw mass.
                    if (_charges[j] > 0) numeratorValue = pepMass / _charges[j];
                    if (isInMzRange(numeratorValue))
                    {
                        qualifyingCharges[i] = _charges[j];
                        qualifyingMasses[i++] = pepMass;
                    }
                    // Skips the mirrored check on the last pass when the count is odd, because
                    // then both indices point at the middle charge.
                    if (j < arrLength - 1 || !_isOddNrOfCharges)
                    {
                        // Get the charge from the end of the array
                        // use j to determine the distance from the beginning of the array. the math is: arr.Length - (j + 1).
                        pepMass = _masses.getPeptideMass(peptide, _charges[_charges.Length - j - 1], false);
                        numeratorValue = pepMass;
                        if (_charges[_charges.Length - j - 1] > 0) numeratorValue = pepMass / _charges[_charges.Length - j - 1];
                        if (isInMzRange(numeratorValue))
                        {
                            qualifyingCharges[i] = _charges[_charges.Length - j - 1];
                            qualifyingMasses[i++] = pepMass;
                        }
                    }
                }
                // Copy matches if there are any...
                if (i > 0)
                {
                    matchingCharges = new ushort[i];
                    // The output is trimmed to the matches. The order is paired, low then high,
                    // not sorted.
                    Array.Copy(qualifyingCharges, 0, matchingCharges, 0, i);
                    qualifyingCharges = null;
                    matchingMasses = new double[i];
                    Array.Copy(qualifyingMasses, 0, matchingMasses, 0, i);
                    qualifyingMasses = null;
                }
                else
                {
                    // With no match, both outputs are null and not empty arrays, so callers must
                    // check for null.
                    matchingCharges = null;
                    matchingMasses = null;
                }
                return (i > 0);
            }
            else
            {
                // Without active bounds every charge qualifies, and its charged mass is calculated
                // for each.
                if (_calculatePeptideMasses)
                {
                    matchingCharges = new ushort[_charges.Length];
                    matchingMasses = new double[_charges.Length];
                    double chargedMass;
                    for (int i = 0; i < matchingCharges.Length; i++)
                    {
                        chargedMass = 0.0;
                        chargedMass = _masses.getPeptideMass(peptide, _charges[i], false);
                        matchingCharges[i] = _charges[i];
                        matchingMasses[i] = chargedMass;
                    }
                }
                else
                {
                    matchingCharges = new ushort[_charges.Length];
                    matchingMasses = new double[_charges.Length];
                    // Without mass calculation only the charges are copied, 2 bytes each for
                    // ushort, and every mass stays 0.
                    Buffer.BlockCopy(_charges, 0, matchingCharges, 0, _charges.Length * 2);
                }
                return true;
            }
        }
    }
}
