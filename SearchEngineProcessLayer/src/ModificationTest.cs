/*
 * Builds ModifiedSearchSpaceFactory objects from a modifications XML read through
 * MaxQuantModificationsFileHandler and a trypsin digest, and sometimes runs them through
 * processNextN or a SearchSpaceManager while timing the run with a Stopwatch. Each scenario
 * follows the same order: it gets a DigestManager from CreateStandardDigestManager, reads the
 * modification list with testReadingMQfile, and picks entries by position into a single-entry
 * variableFixed1 array, a jagged variableModifications1 array and a requested_modifications array.
 * It then passes these and an integer (2, 5 or 10) to the factory constructor. Because the picks
 * are positional, each scenario depends on the order and length of the list parsed from its XML
 * file. The file also declares the DataManagerLoadingType and ProteinFDRType enums and the
 * IBucketStrategy and ISearchSpaceFactory contracts.
 */
using System;
using System.Collections.Generic;

using ProteomicsTools.Parser.MaxQuantModificationFile;
using ProteomicsTools.TransferObjects.Digest;
using System.Diagnostics;
using Digestion;
using Digestion.Enzyme;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

using SearchEngineProcessLayer.RawFileAccess.FileProcessors;
using SearchEngineProcessLayer.RawFileAccess.FileReaders;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.TransferObjects;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses;
using SearchEngine_TransferObjects;
using CustomDataStructures;
using System.Collections.Concurrent;
namespace SearchEngineProcessLayer { 
    /// <summary>
    /// Scenario methods share no fields, so each call builds its own DigestManager and reads its
    /// modification file again.
    /// </summary>
    public class TestModifications {
        /// <summary>
        /// Returns the parsed list in the order the handler yields it, and every caller's index
        /// picks depend on that order.
        /// </summary>
        public List<ModificationObject> testReadingMQfile(string path) {
            MaxQuantModificationsFileHandler reader = new MaxQuantModificationsFileHandler(path);
            List<ModificationObject> mod_test = reader.readModificationsXML();
            return mod_test;
        }
        /// <summary>
        /// Returns a list that holds exactly one DigestPeptide built from constant constructor
        /// arguments.
        /// </summary>
        public List<DigestPeptide> createDigestPeptides(Fasta fastaObject) {
            var digestpeptidelist = new List<DigestPeptide>();
            DigestPeptide testPeptide = new DigestPeptide(0, 0, 9, 249758634039736679);
            digestpeptidelist.Add(testPeptide);
            return digestpeptidelist;
        }
        /// <summary>
        /// Every scenario goes through this method, so changing these settings changes the digest
        /// for all of them: one trypsin enzyme built with the basic amino acids, SEMI mode, up to 2
        /// missed cleavages, lengths 0 to 25, no contaminants, a DJB2 instance and a true flag.
        /// </summary>
        public DigestManager CreateStandardDigestManager(Fasta fasta_object) {
            List<IEnzyme> enzymes = new List<IEnzyme>();
            enzymes.Add(EnzymeFactory.Get("trypsin", AminoAcids.basicAminoAcids()));
            DigestionMode mode = DigestionMode.SEMI;
            int num_missed_cleavages = 2;
            int minimum_length = 0;
            int maximum_length = 25;
            bool addContaminants = false;
            return new DigestManager(fasta_object, new DigestOptions(enzymes, mode, num_missed_cleavages, minimum_length, maximum_length, addContaminants), new DJB2(), true);
        }
        public void TestModificationOfOnePeptide(Fasta fasta_object, List<DigestPeptide> digestPeptideList) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            // Index 7 is the highest used, so the file must parse to at least 8 modifications, or
            // the indexing below throws ArgumentOutOfRangeException.
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example4.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[2] };
            // One variable group holding one modification, mod_test[0]; giveBasicExampleMSSF
            // passes an empty group instead.
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { mod_test[0] } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[3], mod_test[4], mod_test[5], mod_test[6], mod_test[7] };
            // Only the constructor runs here; no peptides are requested from the factory.
            ModifiedSearchSpaceFactory factory2 = new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 2, digestmanager);
        }
        public ModifiedSearchSpaceFactory giveBasicExampleMSSF(Fasta fasta_object) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example4.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[2] };
            // The single group is empty, so this differs from the method above only in
            // variableModifications1.
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[3], mod_test[4], mod_test[5], mod_test[6], mod_test[7] };
            return new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 2, digestmanager);

        }
        public List<ModifiedPeptide> TestModificationsOfPeptideList(Fasta fasta_object) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example1.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[4]};
            // Two groups, the first empty and the second holding mod_test[0] to mod_test[3];
            // together with indices 4 to 9 the file must yield at least 10 entries.
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { }, new ModificationObject[] { mod_test[0], mod_test[1], mod_test[2], mod_test[3] } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[5], mod_test[6], mod_test[7], mod_test[8], mod_test[9]};
            ModifiedSearchSpaceFactory factory2 = new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 5, digestmanager);
            Stopwatch time = new Stopwatch();
            time.Start();
            // Only the processNextN call sits between Start and Stop, so the printed time covers
            // that one batch of up to 10000 requests and not the setup.
            List<ModifiedPeptide> lst_04 = factory2.processNextN(10000);
            time.Stop();
            Console.WriteLine("Elapsed = {0}", time.Elapsed);
            return lst_04;
        }
        /// <summary>
        /// Wraps the single path in a list because Fasta is constructed from a list of paths.
        /// </summary>
        public ModifiedSearchSpaceFactory CreateModifiedSearchSpaceFactory(string fasta_location) {
            List<string> list = new List<string>();
            list.Add(fasta_location);
            Fasta fasta_object = new Fasta(list);
            createDigestPeptides(fasta_object);
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            // A relative name, so it is resolved against the process's current working directory,
            // unlike the absolute paths used by the other scenarios.
            List<ModificationObject> mod_test = testReadingMQfile(@"mod_example4.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[2] };
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { mod_test[0] } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[3], mod_test[4], mod_test[5], mod_test[6], mod_test[7] };
            return new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 2, digestmanager);

        }
        /// <summary>
        /// The requested set spans indices 5 to 14, so mod_example1.xml must yield at least 15
        /// entries here.
        /// </summary>
        public void ManagingSearchSpace(Fasta fasta_object) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example1.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[4] };
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { }, new ModificationObject[] { mod_test[0], mod_test[1], mod_test[2], mod_test[3] } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[5], mod_test[6], mod_test[7], mod_test[8], mod_test[9], mod_test[10], mod_test[11], mod_test[12], mod_test[13], mod_test[14] };
            ModifiedSearchSpaceFactory factory2 = new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 5, digestmanager);

            // Registers the factory under the name "tmp" with the same argument pattern as
            // FullSearchTwentyVariableModifications, which passes 500 and 100 where this passes
            // 5000 and 1000.
            SearchSpaceManager manager = SearchSpaceManager.addSearchSpaceManager("tmp", factory2, 5000, true, 1000, 0, null, false);



            Stopwatch time = new Stopwatch();
            time.Start();
            // The timed span covers ModifyAllProteins alone, after the manager has been created.
            manager.ModifyAllProteins();
            time.Stop();
            Console.WriteLine("Elapsed = {0}", time.Elapsed);

        }
        /// <summary>
        /// Same selections and integer as TestModificationsOfPeptideList, but it returns the
        /// factory without processing any peptides.
        /// </summary>
        public ModifiedSearchSpaceFactory FullSearchSpaceFiveVarModMaxFive(Fasta fasta_object) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example1.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[4] };
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { }, new ModificationObject[] { mod_test[0], mod_test[1], mod_test[2], mod_test[3] } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[5], mod_test[6], mod_test[7], mod_test[8], mod_test[9] };
            ModifiedSearchSpaceFactory factory2 = new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 5, digestmanager);
            return factory2;
        }
        /// <summary>
        /// One empty variable group and only two requested modifications, indices 6 and 9, with the
        /// integer 5.
        /// </summary>
        public ModifiedSearchSpaceFactory BGSSettingsForSS(Fasta fasta_object) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example1.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[4] };
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[6], mod_test[9] };
            return new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 5, digestmanager);
        }
        /// <summary>
        /// Same selections as ManagingSearchSpace but with the integer 10, and the
        /// SearchSpaceManager is built through its constructor with 500 rather than through
        /// addSearchSpaceManager.
        /// </summary>
        public void NumberOfModifiedPeptidesPerDigestPeptide(Fasta fasta_object) {
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\mod_example1.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[4] };
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { }, new ModificationObject[] { mod_test[0], mod_test[1], mod_test[2], mod_test[3] } };
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[5], mod_test[6], mod_test[7], mod_test[8], mod_test[9], mod_test[10], mod_test[11], mod_test[12], mod_test[13], mod_test[14] };
            ModifiedSearchSpaceFactory factory2 = new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 10, digestmanager);
            SearchSpaceManager manager = new SearchSpaceManager(factory2, 500);
        }

        /// <summary>
        /// Loads its own FASTA file instead of taking one as a parameter, then registers and runs
        /// the manager without timing it.
        /// </summary>
        public void FullSearchTwentyVariableModifications() {
            string path = @"C:\Dropbox (Fensatix)\Documents\Search engine\uniprot_sprot_2014-12-11_HUMAN_ISOFORMS.fasta";
            List<string> lstfasta = new List<string>();
            lstfasta.Add(path);
            Fasta fasta_object = new Fasta(lstfasta);
            DigestManager digestmanager = CreateStandardDigestManager(fasta_object);
            List<ModificationObject> mod_test = testReadingMQfile(@"C:\Dropbox (Fensatix)\Documents\Search engine\Modifications\modifications.xml");
            ModificationObject[] variableFixed1 = new ModificationObject[] { mod_test[0] };
            ModificationObject[][] variableModifications1 = new ModificationObject[][] { new ModificationObject[] { } };
            // The requested set takes indices 1 to 4 and 10 to 15 and skips 5 to 9, which gives
            // ten modifications; index 15 requires at least 16 parsed entries.
            ModificationObject[] requested_modifications = new ModificationObject[] { mod_test[1], mod_test[2], mod_test[3], mod_test[4], mod_test[10], mod_test[11], mod_test[12], mod_test[13], mod_test[14], mod_test[15]};
            ModifiedSearchSpaceFactory factory2 = new ModifiedSearchSpaceFactory(variableFixed1, variableModifications1, requested_modifications, 10, digestmanager);
            SearchSpaceManager manager = SearchSpaceManager.addSearchSpaceManager("tmp", factory2, 500, true, 100, 0, null,false);
            manager.ModifyAllProteins();
        }
    }

    public enum DataManagerLoadingType { FULL, GUI }

    /// <summary>
    /// Turns the path of an MS2 file into an array of BucketObject boundaries.
    /// </summary>
    public interface IBucketStrategy {
        BucketObject[] getBucketBoundaries(string bgmsMS2FilePath);
    }

    /// <summary>
    /// Holds the settings, digest manager, lookup table and the two stopwatches together with batch
    /// retrieval; the scenarios above call processNextN on ModifiedSearchSpaceFactory the same way.
    /// </summary>
    public interface ISearchSpaceFactory {
        SearchEngineModificationSettings modificationSettings { get; set; }
        DigestManager digestManager { get; set; }
        /// <summary>
        /// A three-level jagged array whose cells are lists of bytes.
        /// </summary>
        List<byte>[][][] lookUpTable { get; set; }
        Stopwatch digestionWatch { get; set; }
        Stopwatch modifyWatch { get; set; }
        /// <summary>
        /// Returns at most n results per call; the scenarios above ask for 10000.
        /// </summary>
        List<ModifiedPeptide> processNextN(int n);
        int getMaxtotalCount();
        void ClearModifiedPeptideList();
    }

}
namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses {
    /// <summary>
    /// Two protein FDR variants, V1 and V2, declared in the ExperimentPostProcesses namespace that
    /// this file imports.
    /// </summary>
    public enum ProteinFDRType { V1, V2 }
}
