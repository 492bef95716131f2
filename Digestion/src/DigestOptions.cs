using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CachingFramework;
using Digestion.Enzyme;

namespace Digestion
{
    /// <summary>
    /// The settings of one digest: the enzymes (cutting together), the mode, the allowed missed
    /// cleavages, the peptide length limits and the N-terminal methionine toggle. Kit files store
    /// it with ToByte and read it back with Parse; the enzymes are stored with their rules, so a
    /// kit digests the same way on a machine whose rules file differs.
    /// </summary>
    public class DigestOptions
    {
        private const int FORMAT_VERSION = 1;

        private readonly IEnzyme combinedEnzyme;

        /// <summary>
        /// Throws ArgumentException when enzymes holds null (a rule name EnzymeManager does not
        /// know).
        /// </summary>
        public DigestOptions(List<IEnzyme> enzymes, DigestionMode mode, int missedCleavages, int minLength, int maxLength, bool toggleMethionine)
        {
            if (enzymes == null || enzymes.Any(e => e == null))
            {
                throw new ArgumentException("The digest needs its enzymes; a digest rule name may be unknown to the rules file.", "enzymes");
            }
            this.enzymes = new List<IEnzyme>(enzymes);
            this.mode = mode;
            this.missedCleavages = missedCleavages;
            this.minLength = minLength;
            this.maxLength = maxLength;
            this.toggleMethionine = toggleMethionine;
            this.combinedEnzyme = this.enzymes.Count == 0 ? null : this.enzymes.Aggregate((a, b) => a.combine(b));
        }

        public List<IEnzyme> enzymes { get; private set; }

        public DigestionMode mode { get; private set; }

        public int missedCleavages { get; private set; }

        public int minLength { get; private set; }

        public int maxLength { get; private set; }

        /// <summary>
        /// Whether proteins starting with M are also digested as if the initiator M were removed.
        /// </summary>
        public bool toggleMethionine { get; private set; }

        /// <summary>
        /// All enzymes as one rule, or null when there are none (nothing is cut).
        /// </summary>
        internal IEnzyme CombinedEnzyme
        {
            get { return combinedEnzyme; }
        }

        /// <summary>
        /// Equal settings and the same enzymes with the same cleavage rules, in any order.
        /// </summary>
        public override bool Equals(object obj)
        {
            DigestOptions other = obj as DigestOptions;
            return other != null && SimpleEquals(other)
                && enzymeKeys(true).SequenceEqual(other.enzymeKeys(true), StringComparer.Ordinal);
        }

        /// <summary>
        /// Equal settings and the same enzyme names in any order, whatever rules stand behind the
        /// names (e.g. an option read from a kit whose rule has since been edited).
        /// </summary>
        public bool SimpleEquals(DigestOptions other)
        {
            return other != null
                && mode == other.mode
                && missedCleavages == other.missedCleavages
                && minLength == other.minLength
                && maxLength == other.maxLength
                && toggleMethionine == other.toggleMethionine
                && enzymeKeys(false).SequenceEqual(other.enzymeKeys(false), StringComparer.Ordinal);
        }

        public override int GetHashCode()
        {
            int hash = ((((int)mode * 31 + missedCleavages) * 31 + minLength) * 31 + maxLength) * 2 + (toggleMethionine ? 1 : 0);
            foreach (string key in enzymeKeys(false))
            {
                hash = hash * 31 + key.GetHashCode();
            }
            return hash;
        }

        private List<string> enzymeKeys(bool withRules)
        {
            return enzymes.Select(e => e.getName().ToUpperInvariant() + (withRules ? "\t" + e.getRule() : ""))
                .OrderBy(k => k, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// The options as bytes: format version, mode, missed cleavages, minimum and maximum
        /// length, toggle, the enzyme count, then each enzyme's name and rule (each string with
        /// its byte length in front). Parse reads exactly these bytes back.
        /// </summary>
        public byte[] ToByte()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                stream.write(FORMAT_VERSION.toByte());
                stream.write(((int)mode).toByte());
                stream.write(missedCleavages.toByte());
                stream.write(minLength.toByte());
                stream.write(maxLength.toByte());
                stream.write(toggleMethionine.toByte());
                stream.write(enzymes.Count.toByte());
                foreach (IEnzyme enzyme in enzymes)
                {
                    writeString(stream, enzyme.getName());
                    writeString(stream, enzyme.getRule());
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads options that ToByte wrote from the stream's current position and leaves the
        /// stream just after them. Throws FormatException for an unknown format version.
        /// </summary>
        public static DigestOptions Parse(Stream stream)
        {
            int version = stream.readInt();
            if (version != FORMAT_VERSION)
            {
                throw new FormatException("Unknown format version " + version + " of stored digest options.");
            }
            DigestionMode mode = (DigestionMode)stream.readInt();
            int missedCleavages = stream.readInt();
            int minLength = stream.readInt();
            int maxLength = stream.readInt();
            bool toggleMethionine = stream.readBool();
            int count = stream.readInt();
            List<IEnzyme> enzymes = new List<IEnzyme>();
            for (int i = 0; i < count; i++)
            {
                string name = readString(stream);
                string rule = readString(stream);
                enzymes.Add(EnzymeFactory.Parse(name, rule));
            }
            return new DigestOptions(enzymes, mode, missedCleavages, minLength, maxLength, toggleMethionine);
        }

        private static void writeString(Stream stream, string value)
        {
            byte[] bytes = value.toByte();
            stream.write(bytes.Length.toByte());
            stream.write(bytes);
        }

        private static string readString(Stream stream)
        {
            int length = stream.readInt();
            return stream.readString(length);
        }

        /// <summary>
        /// E.g. "Trypsin/P, FULLY_SPECIFIC, 2 missed cleavages, length 7-52, toggle M".
        /// </summary>
        public override string ToString()
        {
            return string.Join("+", enzymes.Select(e => e.getName())) + ", " + mode + ", " + missedCleavages + " missed cleavages, length "
                + minLength + "-" + maxLength + (toggleMethionine ? ", toggle M" : "");
        }
    }
}
