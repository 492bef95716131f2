/*
 * Checks the peptide chemistry library against masses built by hand from monoisotopic element
 * constants. It covers fragment ions and neutral losses, loss rules, tryptic digestion, peptide
 * and modification masses, conversion between named and formula modification ids, FASTA import
 * through the database manager, and decoy generation. Each test builds its own objects. The FASTA
 * test also writes a temporary directory and rebuilds the manager singleton on it, deleting the
 * directory afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FragLib;
using FragLib.Digest;
using FragLib.Fragments;
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;
using ProteomicsTools.Parser.CustomModificationParsing;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.BasicObjects;
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicsTools.TransferObjects.SearchEngine;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using Xunit;

namespace Tests.Chemistry
{
    public class ChemistryTests
    {
        // Monoisotopic element masses; every expected value below is built from them.
        private const double H = 1.00782503207, C = 12.0, N = 14.0030740048, O = 15.99491461956, S = 31.97207100, P = 30.97376163;
        /// <summary>
        /// C13 and N15 feed the heavy-label deltas. PROTON is added once per charge when a neutral
        /// mass becomes an m/z.
        /// </summary>
        private const double C13 = 13.0033548378, N15 = 15.0001088982, PROTON = 1.007276466812;
        private const double WATER = 2 * H + O;
        /// <summary>
        /// Residue masses lack one water, as in a peptide bond, so a whole peptide is the sum of
        /// its residues plus one WATER. For example, GASK is GLY + ALA + SER + LYS + WATER.
        /// </summary>
        private const double ALA = 3 * C + 5 * H + N + O, SER = 3 * C + 5 * H + N + 2 * O, CYS = 3 * C + 5 * H + N + O + S;
        private const double MET = 5 * C + 9 * H + N + O + S, LYS = 6 * C + 12 * H + 2 * N + O, GLY = 2 * C + 3 * H + N + O;

        /// <summary>
        /// Returns the factory's loss type for a common kind. The Assert.Same checks below rely on
        /// the factory handing back one shared instance per kind.
        /// </summary>
        private static LossType common(CommonLossTypes type)
        {
            return CommonFragmentLossTypesFactory.getInstance().getCommonLossType(type);
        }

        /// <summary>
        /// Single throws when no ion or several ions match, so a missing or duplicated ion fails
        /// the test as well.
        /// </summary>
        private static FragmentIon single(List<FragmentIon> ions, IonTypes type, int position, int charge, LossType loss)
        {
            return ions.Single(x => x.Type == type && x.Position == position && x.Charge == charge && x.LossType.Equals(loss));
        }

        [Fact]
        public void FragmentIonsOfAModifiedPeptideCarryEveryLossAndChargeUpToThePrecursorCharge()
        {
            FragmentationOptions options = new FragmentationOptions(new HashSet<IonTypes>() { IonTypes.B, IonTypes.Y },
                new LossType[] { common(CommonLossTypes.NO_LOSS), common(CommonLossTypes.H2O) });
            // Precursor charge 2. Underscores mark the peptide ends and [+O] adds one oxygen to
            // the M before it.
            List<FragmentIon> ions = new Fragmentation().getFragments("_AM[+O]SK_", 2, options);

            // Positions 1 to 3 (the full length is the precursor), b and y, charges 1 and 2, two losses.
            Assert.Equal(24, ions.Count);
            Assert.Equal(new[] { 1, 2, 3 }, ions.Select(x => (int)x.Position).Distinct().OrderBy(x => x));
            // A b ion holds no terminal water: b2 of AM[+O]SK is A + M + O plus one proton.
            Assert.Equal(ALA + MET + O + PROTON, single(ions, IonTypes.B, 2, 1, common(CommonLossTypes.NO_LOSS)).Mz, 6);
            // A y ion keeps the C-terminal water: y1 is K + WATER + proton.
            Assert.Equal(LYS + WATER + PROTON, single(ions, IonTypes.Y, 1, 1, common(CommonLossTypes.NO_LOSS)).Mz, 6);
            // y3 is M[+O]SK plus water, minus the lost water, halved for charge 2, plus one proton
            // per charge.
            Assert.Equal((MET + O + SER + LYS + WATER - WATER) / 2 + PROTON, single(ions, IonTypes.y, 3, 2, common(CommonLossTypes.H2O)).Mz, 5);

            // The ref-list overload recomputes m/z of the ions it is given from their own type and loss.
            List<FragmentIon> given = new List<FragmentIon>() { new FragmentIon(IonTypes.B_ION, 3, double.NaN, 2, common(CommonLossTypes.H2O)) };
            // The given ion has an m/z of NaN on entry, so the asserted value can only come from
            // this call. B_ION at position 3 gives AM[+O]S minus water, at charge 2.
            new Fragmentation().getFragments("_AM[+O]SK_", ref given);
            Assert.Equal((ALA + MET + O + SER - WATER) / 2 + PROTON, given[0].Mz, 5);
        }

        [Fact]
        public void AModificationSpecificLossGoesOnlyToTheIonsThatHoldTheModifiedResidue()
        {
            LossType phosphoricAcid = common(CommonLossTypes.PHOSPHORIC_ACID);
            // The loss is declared only for the phospho-serine peptide, so no other ion kind
            // receives it.
            ModificationOptions modifications = new ModificationOptions("SAGLK", new Dictionary<int, List<LossType>>() { { 1, new List<LossType>() { phosphoricAcid } } });
            // No loss types given: the options fall back to the common no-loss type.
            FragmentationOptions options = new FragmentationOptions(new HashSet<IonTypes>() { IonTypes.B, IonTypes.Y }, null);
            Assert.Same(common(CommonLossTypes.NoLoss), options.LossTypes.Single());

            // Precursor charge 1, so every ion is singly charged.
            List<FragmentIon> ions = new Fragmentation().getFragments("_S[+H+O3+P]AGLK_", 1, options, modifications);

            List<FragmentIon> withLoss = ions.Where(x => x.LossType.Equals(phosphoricAcid)).ToList();
            // The modified S is the first residue, so every b ion from b1 to b4 holds it. y1 to y4
            // (K, LK, GLK, AGLK) do not, and get no phosphoric acid loss.
            Assert.Equal(new[] { 1, 2, 3, 4 }, withLoss.Select(x => (int)x.Position).OrderBy(x => x));
            Assert.All(withLoss, x => Assert.Equal(IonTypes.B, x.Type));
            // Twelve ions: 4 positions × 2 types give 8 without loss, plus the 4 b ions with the
            // loss.
            Assert.Equal(12, ions.Count);
            // b2 is phospho-serine plus alanine. The loss then removes H3PO4, that is 3 H + 4 O +
            // P.
            double b2 = SER + (H + 3 * O + P) + ALA;
            // Loss masses are kept as float, good to about 1e-5 Da.
            Assert.Equal(b2 - (3 * H + 4 * O + P) + PROTON, single(ions, IonTypes.B, 2, 1, phosphoricAcid).Mz, 5);
        }

        [Fact]
        public void LossRulesSeeTheFactoryLossTypesThatIonsAndFragmentMetasReadBack()
        {
            // The same loss instance must survive copying the ion and wrapping it in a
            // FragmentMeta.
            CommonFragmentLossTypesFactory factory = CommonFragmentLossTypesFactory.getInstance();
            LossType water = common(CommonLossTypes.WATER);
            FragmentIon b3 = new FragmentIon(IonTypes.B, 3, 0, 1, water);
            Assert.Same(water, b3.LossType);
            Assert.Same(water, b3.copy().LossType);
            Assert.Same(water, new FragmentMeta(b3).LossType);

            // Water leaves only from S or T, ammonia only from Q, N, R or H, within the residues the ion holds.
            Assert.False(factory.allowLoss(water, "PEPTIDEK", b3));
            // In PEPTIDEK, b3 (PEP) holds no S or T, while b4 (PEPT) holds the T at index 3. y4
            // (IDEK) holds none, while y5 (TIDEK) starts at the T. y8 is the whole peptide, which
            // has no Q, N, R or H. The no-loss kind is allowed even on b3.
            Assert.True(factory.allowLoss(water, "PEPTIDEK", new FragmentIon(IonTypes.B, 4, 0, 1, water)));
            Assert.False(factory.allowLoss(water, "PEPTIDEK", new FragmentIon(IonTypes.Y, 4, 0, 1, water)));
            Assert.True(factory.allowLoss(water, "PEPTIDEK", new FragmentIon(IonTypes.Y, 5, 0, 1, water)));
            Assert.False(factory.allowLoss(common(CommonLossTypes.NH3), "PEPTIDEK", new FragmentIon(IonTypes.Y, 8, 0, 1, water)));
            Assert.True(factory.allowLoss(common(CommonLossTypes.None), "PEPTIDEK", b3));

            // The default calculator on an 8-residue peptide yields ions only from position 3
            // upward.
            List<FragmentIon> ions = new EasyFragmentCalculator().GenerateFragments("_PEPTIDEK_");
            Assert.All(ions, x => Assert.True(x.Position >= 3));
            Assert.DoesNotContain(ions, x => x.LossType.CommonLossType == CommonLossTypes.AMMONIA);
            List<FragmentIon> waterLosses = ions.Where(x => x.LossType.CommonLossType == CommonLossTypes.H2O).ToList();
            Assert.NotEmpty(waterLosses);
            // Water loss needs the T: b ions reach it from b4 and y ions from y5.
            Assert.All(waterLosses, x => Assert.True(x.Type == IonTypes.B ? x.Position >= 4 : x.Position >= 5));
            // Positions 3 to 7 for both b and y give 5 × 2 = 10 singly charged ions without loss.
            Assert.Equal(10, ions.Count(x => x.LossType.CommonLossType == CommonLossTypes.NoLossType && x.Charge == 1));
        }

        [Fact]
        public void AModificationSpecificLossIsAllowedOnTheIonsThatEndOrStartAtTheModifiedResidue()
        {
            // Phospho adds H1O3P1 and, on S, brings its own H3PO4 neutral loss.
            ModificationObject phospho = new ModificationObject("Phospho", "H1O3P1", "", ModificationPositionType.Anywhere, ModificationType.Normal);
            phospho.addSite("S", new List<ModificationNeutralLossType>() { new ModificationNeutralLossType("H3PO4", "+H3+O4+P") });
            LossType phosphoricAcid = common(CommonLossTypes.PHOSPHORIC_ACID);
            CommonFragmentLossTypesFactory factory = CommonFragmentLossTypesFactory.getInstance();

            // S is residue 3 (from 0) of PEPSIDEK: b4 ends at it and y5 (SIDEK) starts at it.
            Assert.True(factory.allowLoss(phosphoricAcid, "PEPSIDEK", new FragmentIon(IonTypes.B, 4, 0, 1, phosphoricAcid), 3, phospho));
            // y5 is SIDEK, which starts at the S, so the loss is allowed.
            Assert.True(factory.allowLoss(phosphoricAcid, "PEPSIDEK", new FragmentIon(IonTypes.Y, 5, 0, 1, phosphoricAcid), 3, phospho));
            // y6 is PSIDEK: it holds the S but starts one residue before it, and is refused.
            // Merely holding the modified residue is not enough for this check.
            Assert.False(factory.allowLoss(phosphoricAcid, "PEPSIDEK", new FragmentIon(IonTypes.Y, 6, 0, 1, phosphoricAcid), 3, phospho));
        }

        [Fact]
        public void TheFullLengthFragmentOfAnOddPeptideWithAModifiedMiddleResidueIsThePrecursor()
        {
            // Null loss types: only no-loss ions are produced.
            FragmentationOptions options = new FragmentationOptions(new HashSet<IonTypes>() { IonTypes.B, IonTypes.Y }, null);
            // With charge 1 and two ion types, the only variation left is position.
            List<FragmentIon> ions = new Fragmentation().getFragments("_AM[+O]K_", 1, options);

            // Three residues: positions 1 and 2; the full length, position 3, is the precursor.
            Assert.Equal(new[] { 1, 2 }, ions.Select(x => (int)x.Position).Distinct().OrderBy(x => x));
            // b2 is AM[+O], one residue short of the whole peptide, plus a proton.
            Assert.Equal(ALA + MET + O + PROTON, single(ions, IonTypes.B, 2, 1, common(CommonLossTypes.NO_LOSS)).Mz, 6);
            // y2 is M[+O]K with its terminal water.
            Assert.Equal(MET + O + LYS + WATER + PROTON, single(ions, IonTypes.Y, 2, 1, common(CommonLossTypes.NO_LOSS)).Mz, 6);
        }

        [Fact]
        public void ASemiSpecificDigestAddsThePiecesCutAtOnlyOneEnd()
        {
            List<AbstractEnzyme> trypsin = new List<AbstractEnzyme>() { new Trypsin() };
            // Returns the sorted sequences, so the expected lists below are in ordinal order
            // rather than cleavage order.
            Func<DigestOptions, IEnumerable<string>> digest = options => new Trypsin().digest("AGSKLMNRPK", options).Select(x => x.Sequence).OrderBy(x => x);

            // K and R cut, but not R before P: the fully cleaved pieces are AGSK and LMNRPK.
            Assert.Equal(new[] { "AGSK", "LMNRPK" }, digest(new DigestOptions(trypsin, null, 0, 3, 25)));
            // Semi-cleaved pieces keep one tryptic end and trim the other. Pieces of length two,
            // such as LM or SK, do not appear, consistent with the 3 passed beside the 25.
            Assert.Equal(new[] { "AGS", "AGSK", "GSK", "LMN", "LMNR", "LMNRP", "LMNRPK", "MNRPK", "NRPK", "RPK" },
                digest(new DigestOptions(trypsin, null, 0, 3, 25, includeSemiCleavedPeptides: true)));
            // Raising the third argument from 0 to 1 lets a piece span the K cut, as GSK + LMNRPK
            // does.
            Assert.Contains("GSKLMNRPK", digest(new DigestOptions(trypsin, null, 1, 3, 25, includeSemiCleavedPeptides: true)));
            // MH of GASK is its neutral mass plus one proton. With 4 in place of 3, the 4-residue
            // piece GASK is still included.
            Assert.Equal(GLY + ALA + SER + LYS + WATER + PROTON, new Trypsin().digest("GASKL", new DigestOptions(trypsin, null, 0, 4, 25, includeSemiCleavedPeptides: true)).Single(x => x.Sequence == "GASK").MH, 9);
        }

        [Fact]
        public void PeptideAndModificationMassesFollowTheirChemicalFormulas()
        {
            // Carbamidomethyl, C2H3NO, about 57.02 Da.
            double carbamidomethyl = 2 * C + 3 * H + N + O;
            PeptideMasses masses = PeptideMasses.getInstance();
            Assert.Equal(carbamidomethyl, masses.getModificationMass("+C2+H3+N+O"), 9);
            Assert.Equal(GLY + ALA + SER + LYS + WATER, masses.getPepMass("GASK"), 9);
            Assert.Equal(GLY + ALA + SER + LYS + WATER, masses.getPeptideMass("GASK", 0, true), 9);
            // At charge 2 the m/z is the neutral mass plus two protons, divided by 2.
            Assert.Equal((ALA + CYS + carbamidomethyl + LYS + WATER + 2 * PROTON) / 2, masses.getPepMz("_AC[+C2+H3+N+O]K_", 2), 9);
            // The generic id writes that 57.02 Da delta as +57.
            Assert.Equal("_AC[+57]K_", masses.ToGenericMID("_AC[+C2+H3+N+O]K_"));

            // Heavy lysine: isotopes given by mass number, as a plain formula and as a signed delta.
            double label = 6 * (C13 - C) + 2 * (N15 - N);
            // A number in parentheses gives the mass number of the isotope that follows.
            Assert.Equal(6 * C13 + 2 * N15, new ChemicalFormula("(13)C6(15)N2").getMonoisotopicMass().Value, 9);
            // The label delta is 6 × (13C − 12C) + 2 × (15N − 14N), about 8.014 Da.
            Assert.Equal(label, CanonicalLinearPolyPeptide.parseDeltaChemicalFormula("+13C6+15N2-C6-N2").getMonoisotopicMass().Value, 9);
            Assert.Equal(label, masses.getPepMass("_GASK[+13C6+15N2-C6-N2]_") - masses.getPepMass("GASK"), 9);
            // A signed formula that opens with a removed part.
            Assert.Equal(O - H - N, new ChemicalFormula("-H1-N1+O1").getMonoisotopicMass().Value, 9);

            // A modification given as added and removed parts keeps the net, canonical delta.
            ModificationObject deamidation = new ModificationObject("Deamidated", "O", "HN", ModificationPositionType.Anywhere, ModificationType.Normal);
            // Added O and removed HN combine into one signed formula.
            Assert.Equal("+O-H-N", deamidation.TotalChemicalFormulaString);
            Assert.Equal(O - H - N, deamidation.mass, 4);
            // A bracketed delta of only a removed part on G is rejected with a FormatException.
            Assert.Throws<FormatException>(() => new CanonicalLinearPolyPeptide("_G[-N2]ASK_"));
        }

        [Fact]
        public void NamedModificationsBecomeCanonicalIdsAndLabelsDropFromThePrimaryIsotopeId()
        {
            ModificationObject oxidation = new ModificationObject("Oxidation", "O", "", ModificationPositionType.Anywhere, ModificationType.Normal);
            oxidation.addSite("M", null);
            ModificationObject heavyLys = new ModificationObject("Label:13C(6)", "(13)C6", "C6", ModificationPositionType.Anywhere, ModificationType.Normal);
            heavyLys.addSite("K", null);
            Assert.False(CMIDToPICMIDConverter.isLabel(oxidation));
            // Oxidation does not count as a label, but the 13C swap does; this split decides what
            // the PICMID conversion drops.
            Assert.True(CMIDToPICMIDConverter.isLabel(heavyLys));

            Dictionary<string, ModificationObject> byName = new Dictionary<string, ModificationObject>() { { "M[Oxidation]", oxidation }, { "K[Label:13C(6)]", heavyLys } };
            Dictionary<string, ParsingResult> parsed = new Dictionary<string, ParsingResult>();
            // The second sequence uses Phospho, which is not in the name map, so only the first
            // sequence appears in the result.
            Dictionary<string, string> cmids = new CMIDBuilder(byName, CMIDBuilder.ConvertionFormat.Mascot, false)
                .ConvertToCMID2(new[] { "_PEPM[Oxidation]TIDEK[Label:13C(6)]_", "_PEPM[Phospho]TIDEK_" }, ref parsed);
            Assert.Equal("_PEPM[+O]TIDEK[+13C6-C6]_", cmids.Single().Value);
            // The parsing result is keyed by the input string and keeps the sequence with all
            // modifications stripped.
            Assert.Equal("_PEPMTIDEK_", parsed["_PEPM[Oxidation]TIDEK[Label:13C(6)]_"].StrippedCMID);

            Dictionary<string, string> picmids = new CMIDToPICMIDConverter().ConvertToPICMID(cmids.Values);
            // Going to the primary isotope id drops the +13C6-C6 label but keeps +O.
            Assert.Equal("_PEPM[+O]TIDEK_", picmids["_PEPM[+O]TIDEK[+13C6-C6]_"]);

            Dictionary<string, ModificationObject> byFormula = new Dictionary<string, ModificationObject>() { { "M[+O]", oxidation } };
            // With a map keyed by residue and formula, the PICMID form maps back to the named
            // Oxidation.
            Assert.Equal("_PEPM[Oxidation]TIDEK_", new CMIDBuilder(byFormula, CMIDBuilder.ConvertionFormat.PICMID, true).ConvertToCMID(picmids.Values).Single().Value);
        }

        [Fact]
        public void AFastaFileImportedWithAParsingRuleReadsBackFromTheManagedDatabase()
        {
            // A unique temporary directory keeps runs apart; the finally block deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "ChemistryTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string text = Path.Combine(dir, "human.fasta");
                // The records wrap a sequence over two lines and use a lower-case sequence; both
                // are expected to be normalized on import.
                File.WriteAllText(text,
                    ">sp|P02768|ALBU_HUMAN Serum albumin OS=Homo sapiens GN=ALB PE=1\n" +
                    "MKWVTFISLL\nFLFSSAYSR\n" +
                    ">sp|P01009|A1AT_HUMAN Alpha-1-antitrypsin OS=Homo sapiens GN=SERPINA1 PE=1\n" +
                    "MPSSVSWGILLLAGLCCLVPVSLA\n" +
                    ">tr|Q9XYZ1|Q9XYZ1_HUMAN Uncharacterized protein OS=Homo sapiens\n" +
                    "peptidekr\n");

                ManagedFASTAFile imported = ManagedFASTAFile.fromTextFile(text);
                // Each regex captures its value in group 1: the accession between the first two
                // bars, the token after GN=, and the text after OS= up to the next two-letter key
                // or the line end.
                imported.ParsingRule = new FASTAParsingRule(KeywordMightyEnumMap.PROTEINID, new Dictionary<string, string>()
                {
                    { KeywordMightyEnumMap.PROTEINID, @"^>?[^|\s]+\|([^|\s]+)\|" },
                    { KeywordMightyEnumMap.GENEID, @"\bGN=(\S+)" },
                    { KeywordMightyEnumMap.ORGANISM, @"\bOS=(.+?)(?: [A-Z]{2}=|$)" }
                });
                imported.Name = "Human";
                imported.saveAs(Path.Combine(dir, "human"));

                // Called before buildInstance, so the lookup below runs against a manager built on
                // this directory and its rules file.
                ProgramStart.unbuild(typeof(FASTADBManager));
                FASTADBManager.buildInstance(dir, Path.Combine(dir, "fasta_rules.xml"));
                // The lookup name differs in case from the written human.fasta, and the test
                // expects a match anyway.
                ManagedFASTAFile db = FASTADBManager.getInstance().getFASTAByOriginalFileName("HUMAN.fasta").Single();
                Assert.Equal("Human", db.Name);
                Assert.Equal(3, db.NrOfEntries);

                db = new ManagedFASTAFile(Path.Combine(dir, "human" + ManagedFASTAFile.FASTAFILEEXTENSION), false);
                // The wrapped lines are joined, and peptidekr comes back upper-cased.
                Assert.Equal(new[] { "MKWVTFISLLFLFSSAYSR", "MPSSVSWGILLLAGLCCLVPVSLA", "PEPTIDEKR" }, db.Entries.Select(x => x.Sequence));
                Assert.Equal(new[] { "P02768", "P01009", "Q9XYZ1" }, db.Entries.Select(x => x.InferenceId));
                Assert.Equal("SERPINA1", db.Entries[1].Meta[KeywordMightyEnumMap.GENEID]);
                // The third header has no GN= field, so no gene key is stored for it.
                Assert.False(db.Entries[2].Meta.ContainsKey(KeywordMightyEnumMap.GENEID));
                // The lazy OS pattern stops at the end of the line, giving Homo sapiens.
                Assert.Equal("Homo sapiens", db.getMetaValue("Q9XYZ1", KeywordMightyEnumMap.ORGANISM));

                ParsedHeader albumin = db.getMergedHeaderMeta("P02768");
                Assert.Equal("Human", albumin[ManagedFASTAFile.FASTANAME_META_KEY]);
                Assert.StartsWith(">sp|P02768|ALBU_HUMAN", albumin[ManagedFASTAFile.FASTAHEADER_META_KEY]);
                assertProtein(db, "P01009", "MPSSVSWGILLLAGLCCLVPVSLA");
            }
            finally
            {
                // Recursive delete, so the saved database files go as well.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Checks that a known id is found with its sequence and that an unknown id returns false.
        /// </summary>
        private static void assertProtein(ManagedFASTAFile db, string id, string sequence)
        {
            ProteomicsTools.TransferObjects.Interfaces.IProtein protein;
            Assert.True(db.TryGetProtein(id, out protein));
            Assert.Equal(sequence, protein.Sequence);
            Assert.False(db.TryGetProtein("P99999", out protein));
        }

        [Fact]
        public void DecoysKeepTheirEndsAndTheMassOfTheTarget()
        {
            // The first and last residues stay put and the middle is reversed: KWVTFIS becomes
            // SIFTVWK, giving M + SIFTVWK + R.
            Assert.Equal("MSIFTVWKR", new DecoyGenerator().GenerateDecoyProtein("MKWVTFISR"));
            FASTAFileProteinEntry target = new FASTAFileProteinEntry(">sp|P1|X", "MKWVTFISR", 0, null) { InferenceId = "P1" };
            FASTAFileProteinEntry decoy = target.createDecoy(new DecoyGenerator(), 1);
            Assert.True(decoy.IsDecoy);
            // The decoy header is the target header with INV_ in front, while the inference id
            // stays that of the target.
            Assert.Equal("INV_>sp|P1|X", decoy.Header);
            Assert.Equal("P1", decoy.InferenceId);

            // Peptide decoys keep the N-terminus, the last residue and every modification on its residue.
            string inverted = CanonicalLinearPolyPeptide.Invert("_PEPM[+O]TIDEK_");
            // PEPMTIDE reversed is EDITMPEP, with K left last and [+O] moving with its M.
            Assert.Equal("_EDITM[+O]PEPK_", inverted);
            Assert.Equal(PeptideMasses.getInstance().getPepMass("_PEPM[+O]TIDEK_"), PeptideMasses.getInstance().getPepMass(inverted), 9);

            // A seeded Random makes the scramble the same on every run.
            string scrambled = CanonicalLinearPolyPeptide.Scramble("_PEPM[+O]TIDEK_", new Random(7));
            Assert.NotEqual("_PEPM[+O]TIDEK_", scrambled);
            Assert.EndsWith("K_", scrambled);
            Assert.Contains("M[+O]", scrambled);
            // Sorting the letters compares only composition: PEPMTIDEK sorted is DEEIKMPPT.
            Assert.Equal("DEEIKMPPT", string.Concat(CanonicalLinearPolyPeptide.ToStrippedSequence(scrambled).OrderBy(x => x)));

            // A sequence whose inner residues read the same backwards has no inverted decoy.
            Assert.Throws<InvalidOperationException>(() => CanonicalLinearPolyPeptide.Invert("_AGAK_"));
        }
    }
}
