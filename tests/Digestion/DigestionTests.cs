/*
 * Digests a two-protein FASTA database with the Trypsin/P rule and checks several things: the
 * peptides each mode and option set yields, batch-wise processing, the mapping of peptides back to
 * proteins, the byte round trip of DigestOptions and the reload of enzyme rules from their file.
 * xUnit builds a new instance for each test, so the constructor gives each test its own temporary
 * folder and rebuilds the shared EnzymeManager there, and Dispose removes the folder. The helpers
 * importFasta, options and digest wrap the database import, a Trypsin/P option set and a full
 * DigestManager run. The expected lists show that run yielding peptides protein by protein, by
 * start position, shorter first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CachingFramework;
using Digestion;
using Digestion.Enzyme;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.Parsing;
using Xunit;

namespace Tests.Digestion
{
    // The Digest Rules page test (tests/SettingsPages) builds the same EnzymeManager, so the two
    // run one after the other.
    [Collection("WinForms")]
    public class DigestionTests : IDisposable
    {
        // Trypsin/P cuts protein A after K8 and R15, protein B after K6, R13 and K19; B holds an X.
        private const string PROTEIN_A = "MPEPTIDEKAAGGSSRLLVVYY";
        /// <summary>
        /// The X puts FFXFFK between R13 and K19. The tests expect no peptide holding the X in any
        /// result, even at lengths the options allow, such as FFXFFK at minimum 6 or AAGGSSRFFXFFK
        /// at 13 residues.
        /// </summary>
        private const string PROTEIN_B = "LLNNWWKAAGGSSRFFXFFKHHNN";

        /// <summary>
        /// A Guid in "N" form gives each test instance a folder of its own, so no files carry over
        /// between tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DigestionTests_" + Guid.NewGuid().ToString("N"));

        public DigestionTests()
        {
            Directory.CreateDirectory(this.folder);
            // Rebuilding the shared instance on a fresh data folder leaves one rules file there,
            // which EnzymeRulesSurviveARestartOfTheEnzymeManager finds as the folder's single
            // file.
            EnzymeManager.buildInstance(Path.Combine(this.folder, "data"));
        }

        public void Dispose()
        {
            // The recursive delete also removes the saved database and the rules file.
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void TrypsinPDigestKeepsTheMissedCleavageLengthAndMethionineRules()
        {
            ManagedFASTAFile db = importFasta();
            Fasta fasta = new Fasta(new List<ManagedFASTAFile>() { db });
            // The digests below must still yield every peptide after the database's cache has been
            // cleared.
            db.clearCache();

            // This run allows one missed cleavage, 7 to 15 residues and the methionine toggle. A
            // gives PEPTIDEK without its M and PEPTIDEKAAGGSSR at 15 residues, but not
            // MPEPTIDEKAAGGSSR at 16, and LLVVYY falls below 7. B loses AAGGSSRFFXFFK for its X.
            Assert.Equal(new[] { "MPEPTIDEK", "PEPTIDEK", "PEPTIDEKAAGGSSR", "AAGGSSR", "AAGGSSRLLVVYY", "LLNNWWK", "LLNNWWKAAGGSSR", "AAGGSSR" },
                digest(fasta, options(DigestionMode.FULLY_SPECIFIC, 1, 7, 15, true)));
            // Without the toggle there is no PEPTIDEK and no PEPTIDEKAAGGSSR; otherwise TRYPTIC
            // gives the same peptides as the fully specific mode.
            Assert.Equal(new[] { "MPEPTIDEK", "AAGGSSR", "AAGGSSRLLVVYY", "LLNNWWK", "LLNNWWKAAGGSSR", "AAGGSSR" },
                digest(fasta, options(DigestionMode.TRYPTIC, 1, 7, 15, false)));
            // With no missed cleavages only single fragments remain, and AAGGSSR comes once per
            // protein rather than once overall.
            Assert.Equal(new[] { "MPEPTIDEK", "PEPTIDEK", "AAGGSSR", "LLNNWWK", "AAGGSSR" },
                digest(fasta, options(DigestionMode.FULLY_SPECIFIC, 0, 7, 15, true)));

            // The search digests protein by protein: one protein per batch here.
            DigestManager manager = new DigestManager(fasta, options(DigestionMode.FULLY_SPECIFIC, 0, 7, 15, true), new DJB2());
            // The first call gives A's three peptides from the list above, the second gives B's
            // two.
            Assert.Equal(new[] { "MPEPTIDEK", "PEPTIDEK", "AAGGSSR" }, manager.processNextN(1).Select(p => fasta.getPeptideSequence(p).ToString()));
            Assert.Equal(new[] { "LLNNWWK", "AAGGSSR" }, manager.processNextN(1).Select(p => fasta.getPeptideSequence(p).ToString()));
            // With both proteins used up, the next batch is empty.
            Assert.Empty(manager.processNextN(1));
        }

        [Fact]
        public void SemiSpecificModesKeepPeptidesWithOneSpecificEnd()
        {
            // With no missed cleavages and 7 to 8 residues, MPEPTIDEK at 9 is too long, so A's
            // semi peptides are cut from it: MPEPTID and MPEPTIDE keep its start, PEPTIDEK and
            // EPTIDEK its end.
            Fasta fasta = new Fasta(new List<ManagedFASTAFile>() { importFasta() });

            // Either end specific; then only a specific C-terminus with a non-specific N-terminus.
            Assert.Equal(new[] { "MPEPTID", "MPEPTIDE", "PEPTIDEK", "EPTIDEK", "AAGGSSR", "LLNNWWK", "AAGGSSR" },
                digest(fasta, options(DigestionMode.SEMI, 0, 7, 8, false)));
            // The strict half mode also leaves out AAGGSSR and LLNNWWK, whose two ends are both
            // specific.
            Assert.Equal(new[] { "PEPTIDEK", "EPTIDEK" },
                digest(fasta, options(DigestionMode.HALFSEMISPECSTRICT, 0, 7, 8, false)));
        }

        [Fact]
        public void PeptidesMapToTheProteinsWhoseDigestYieldsThem()
        {
            ManagedFASTAFile db = importFasta();
            // The map is read back in the order of this array, one protein list per peptide.
            string[] peptides = new[] { "AAGGSSR", "EPTIDEK", "FFXFFK", "LLNNWWK", "PEPTIDEK" };

            // This is fully specific with one missed cleavage and 6 to 15 residues. EPTIDEK lacks
            // a specific N-terminus and FFXFFK holds the X, so both map to nothing, while AAGGSSR
            // lies in both proteins. The ids come from the parsing rule set in importFasta.
            SelectionBasedExtraction specific = new SelectionBasedExtraction(new List<ManagedFASTAFile>() { db }, peptides, options(DigestionMode.FULLY_SPECIFIC, 1, 6, 15, true));
            specific.digest();
            Assert.Equal(new[] { "PA;PB", "", "", "PB", "PA" }, specific.getPeptideProteinMap().Select(proteins => string.Join(";", proteins.Select(p => p.InferenceId))));

            // This constructor takes the database's entries rather than the file. In the semi mode
            // EPTIDEK, specific only at its C-terminus, now maps to A.
            SelectionBasedExtraction semi = new SelectionBasedExtraction(db.Entries.ToList(), peptides, options(DigestionMode.SemiTryptic, 1, 6, 15, true));
            semi.digest();
            Assert.Equal(new[] { "PA;PB", "PA", "", "PB", "PA" }, semi.getPeptideProteinMap().Select(proteins => string.Join(";", proteins.Select(p => p.InferenceId))));
        }

        [Fact]
        public void DigestOptionsReadBackFromTheirBytesAreEqual()
        {
            // The two option sets differ in every field: enzymes, mode, missed cleavages, both
            // lengths and the toggle.
            DigestOptions written = new DigestOptions(new List<IEnzyme>() { EnzymeManager.getInstance().getEnzyme(EnzymeManager.TRYPSINP_KEY), EnzymeManager.getInstance().getEnzyme("Lys-C") },
                DigestionMode.HALFSEMISPEC, 2, 7, 52, true);
            DigestOptions other = options(DigestionMode.NONSPECIFIC, 0, 5, 30, false);

            // Laid out as a kit file's FASTA block: a count, the options, then whatever follows.
            MemoryStream block = new MemoryStream();
            BinaryConverter.write(block, BinaryConverter.toByte(2));
            BinaryConverter.write(block, written.ToByte());
            BinaryConverter.write(block, other.ToByte());
            BinaryConverter.write(block, BinaryConverter.toByte(77));
            block.Position = 0;

            Assert.Equal(2, BinaryConverter.readInt(block));
            DigestOptions read = DigestOptions.Parse(block);
            DigestOptions readOther = DigestOptions.Parse(block);
            // Reading 77 here shows that the second Parse stopped at the end of its own bytes.
            Assert.Equal(77, BinaryConverter.readInt(block));
            // The read options are new objects, so these checks hold only because the options
            // compare by content.
            Assert.Equal(written, read);
            Assert.Equal(other, readOther);
            Assert.NotEqual(read, readOther);
            // The options were written with HALFSEMISPEC, so that mode compares equal to
            // HalfTryptic.
            Assert.Equal(DigestionMode.HalfTryptic, read.mode);
        }

        [Fact]
        public void EnzymeRulesSurviveARestartOfTheEnzymeManager()
        {
            string dataDir = Path.Combine(this.folder, "data");
            // The constructor's buildInstance left a single file in the data folder, and this is
            // the rules file.
            string rulesFile = Directory.GetFiles(dataDir).Single();
            Assert.Contains(EnzymeManager.TRYPSINP_KEY, EnzymeManager.getInstance().getAllEnzymeNames());
            // In AKPEKR the K before P counts as a missed cleavage for Trypsin/P but not for
            // Trypsin, and the final R counts for neither, giving 2 and 1.
            Assert.Equal(1, DigestTask.CountMissedCleavages("AKPEKR", EnzymeManager.getInstance().getEnzyme("Trypsin")));
            Assert.Equal(2, DigestTask.CountMissedCleavages("AKPEKR", EnzymeManager.getInstance().getEnzyme(EnzymeManager.TRYPSINP_KEY)));

            // A rule added to the file (as the rule editor does) is there after the restart, and
            // the file is not seeded again.
            File.AppendAllText(rulesFile, "Asp-N\t|D" + Environment.NewLine);
            // The listener hangs on the instance built before the restart and keeps the enzyme
            // names the restart announces.
            string[] announced = null;
            EventHandler<string[]> listener = (sender, names) => announced = names;
            EnzymeManager.getInstance().DBChanged += listener;
            try
            {
                // Rebuilding on the same folder reads the existing file, appended rule included.
                EnzymeManager.buildInstance(dataDir);
            }
            finally
            {
                EnzymeManager.getInstance().DBChanged -= listener;
            }

            // The announced names are the full list after the restart, with the appended rule
            // last.
            Assert.Equal(EnzymeManager.getInstance().getAllEnzymeNames(), announced);
            Assert.Equal("Asp-N", announced.Last());
            // The lower-case lookup finds Asp-N, and PEPDTIDEK counts 2, one for each D inside it,
            // while Trypsin keeps its count of 1.
            Assert.Equal(2, DigestTask.CountMissedCleavages("PEPDTIDEK", EnzymeManager.getInstance().getEnzyme("asp-n")));
            Assert.Equal(1, DigestTask.CountMissedCleavages("AKPEKR", EnzymeManager.getInstance().getEnzyme("Trypsin")));
            // One Asp-N line, not two, shows the rebuild left the file's lines as they were.
            Assert.Single(File.ReadAllLines(rulesFile), line => line.StartsWith("Asp-N\t"));
        }

        /// <summary>
        /// Imports a FASTA text file into the managed database and opens it as the program does.
        /// </summary>
        private ManagedFASTAFile importFasta()
        {
            string text = Path.Combine(this.folder, "small.fasta");
            // Protein A is split over two lines, so the import must join its sequence. The headers
            // carry the ids PA and PB between their first two bars.
            File.WriteAllText(text, ">sp|PA|A_HUMAN Protein A\n" + PROTEIN_A.Substring(0, 10) + "\n" + PROTEIN_A.Substring(10) + "\n>sp|PB|B_HUMAN Protein B\n" + PROTEIN_B + "\n");
            ManagedFASTAFile imported = ManagedFASTAFile.fromTextFile(text);
            // The rule takes the text between the first and second bar of a header as the protein
            // id, which the mapping test reads back as InferenceId.
            imported.ParsingRule = new FASTAParsingRule(KeywordMightyEnumMap.PROTEINID, new Dictionary<string, string>()
            {
                { KeywordMightyEnumMap.PROTEINID, @"^>?[^|\s]+\|([^|\s]+)\|" }
            });
            imported.Name = "Small";
            imported.saveAs(Path.Combine(this.folder, "small"));
            // The tests work on the database reopened from the saved path plus FASTAFILEEXTENSION,
            // not on the imported object.
            return new ManagedFASTAFile(Path.Combine(this.folder, "small" + ManagedFASTAFile.FASTAFILEEXTENSION), true);
        }

        private static DigestOptions options(DigestionMode mode, int missedCleavages, int minLength, int maxLength, bool toggleMethionine)
        {
            // Every option set uses Trypsin/P alone, the enzyme whose cuts the constants' comment
            // lists.
            return new DigestOptions(new List<IEnzyme>() { EnzymeManager.getInstance().getEnzyme(EnzymeManager.TRYPSINP_KEY) }, mode, missedCleavages, minLength, maxLength, toggleMethionine);
        }

        private static List<string> digest(IFasta fasta, DigestOptions digestOptions)
        {
            DigestManager manager = new DigestManager(fasta, digestOptions, new DJB2());
            // processAll returns peptide references, and each is turned back into its sequence
            // through the same Fasta, keeping the digest's order.
            return manager.processAll().Select(p => fasta.getPeptideSequence(p).ToString()).ToList();
        }
    }
}
