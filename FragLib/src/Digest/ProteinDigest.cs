using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using EnvironmentVariables;
using FragLib.TransferObjects;
using ProteomicsTools.Parser.Fasta;

namespace FragLib.Digest
{
    /// <summary>
    /// Digests proteins with every configured enzyme and reports progress and errors to observers.
    /// </summary>
    public class ProteinDigest : AbstractObservable<String>
    {
        private DigestOptions _digestOptions;
        private PeptideMasses _pMasses = new PeptideMasses();
        private HashSet<CleavedProtein> _proteins = new HashSet<CleavedProtein>();
        /// <summary>
        /// Guards the merge in the multi-file overload; LOCK_RESULTS guards the per-call result set. They are
        /// separate objects so that the per-file work and the merge do not block each other.
        /// </summary>
        private object LOCK_OUTER_RESULTS = new object();
        private object LOCK_RESULTS = new object();

        public ProteinDigest(DigestOptions options)
        {
            // Options are required because every digest reads enzymes and filters from them.
            if (options == null)
                throw new ArgumentNullException("options", "Argument can not be null.");
            _digestOptions = options;
        }
        /// <summary>
        /// Creates a HashSet of CleavedProteins - containing the peptides of these proteins as well.
        /// </summary>
        /// <param name="fastaFilePath">The FASTA file to digest.</param>
        /// <returns>HashSet of CleavedProteins - containing the peptides of these proteins as well.</returns>
        public HashSet<CleavedProtein> Digest(string fastaFilePath)
        {
            return Digest(new FastaParser(fastaFilePath).getProteins());
        }
        /// <summary>
        /// Creates a HashSet of CleavedProteins - containing the peptides of these proteins as well.
        /// </summary>
        /// <param name="fastaFilePaths">The FASTA files to digest in parallel.</param>
        /// <returns>HashSet of CleavedProteins - containing the peptides of these proteins as well.</returns>
        public HashSet<CleavedProtein> Digest(List<String> fastaFilePaths)
        {
            HashSet<CleavedProtein> proteins = new HashSet<CleavedProtein>();
            // Each file is parsed and digested in parallel. Every call returns its own set,
            // so curRes differs on every iteration.
            Parallel.ForEach(fastaFilePaths, (fastaFilePath) =>
            {
                HashSet<CleavedProtein> curRes = Digest(new FastaParser(fastaFilePath).getProteins());
                // combine results with other results in main collection!
                lock (LOCK_OUTER_RESULTS)
                {
                    CleavedProtein prot;
                    foreach (CleavedProtein curProt in curRes)
                    {
                        // A protein that is already present is not replaced. Instead its peptides
                        // are merged into the stored instance, which relies on CleavedProtein
                        // equality.
                        if (!proteins.Contains(curProt)) proteins.Add(curProt);
                        else
                        {
                            // A linear scan is needed because HashSet cannot return the stored
                            // element that equals curProt.
                            prot = proteins.Where(pr => pr.Equals(curProt)).First();
                            foreach (Peptide curPeb in curProt.Peptides) { prot.AddPeptide(curPeb); }
                        }
                    }
                }
            });
            return proteins;
        }
        /// <summary>
        /// Creates a HashSet of CleavedProteins - containing the peptides of these proteins as well.
        /// </summary>
        /// <param name="proteins">The proteins to digest.</param>
        /// <returns>HashSet of CleavedProteins - containing the peptides of these proteins as well.</returns>
        public HashSet<CleavedProtein> Digest(List<ProteomicsTools.Molecule.Protein> proteins)
        {
            if (proteins == null)
                throw new ArgumentNullException("proteins", "Argument can not be null.");

            // maxSequences counts proteins only, while sequenceCount goes up once per enzyme. With
            // two enzymes the count can therefore reach twice maxSequences.
            int sequenceCount = 0, maxSequences = proteins.Count;
            HashSet<CleavedProtein> digested = new HashSet<CleavedProtein>();
            Parallel.ForEach(proteins, (protein) =>
            {
                foreach (AbstractEnzyme curEnzyme in Options.Enzymes)
                {
                    try
                    {
                        // Establish the number of sequences that have already been computed! (for a nice loading animation)
                        if((++sequenceCount % 50 == 0)) NotifyObservers(String.Format("Digesting and Filtering @ Sequence {0} of {1}",sequenceCount, maxSequences));
                        
                        double mass = 0;
                        if (Options.CalculatePeptideMasses)
                        {
                            // Charge 0 yields the uncharged mass of the whole protein. It stays 0
                            // when mass calculation is off.
                            mass = _pMasses.getPeptideMass(protein.ProteinSeq, 0, false);
                        }

                        CleavedProtein prot = curEnzyme.digest(new Protein(protein.AccessionId, protein.GeneName, protein.ProteinSeq, mass, protein.Decoy), Options);

                        lock (LOCK_RESULTS) { digested.Add(prot); }
                    }
                    catch (Exception ex)
                    {
                        NotifyObserversError(ex);
                    }
                }
            });
            // Returns the set built by this call only, so results from earlier calls
            // are not included.
            return digested;
        }

        private void addResult(CleavedProtein prot)
        {
            lock (LOCK_RESULTS)
            {
                _proteins.Add(prot);
            }
        }



        public DigestOptions Options
        {
            get { return _digestOptions; }
        }

        protected override void onSubscribe()
        {
            // nothing to do...
        }

        public override void Dispose()
        {
            // nothing to do...
        }
    }
}
