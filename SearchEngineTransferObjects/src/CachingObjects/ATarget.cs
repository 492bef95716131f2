/*
 * Models target proteins and their decoys for a picking step in which each target competes with
 * its own decoys by score. A Protein keeps no copy of its sequence, id or FASTA metadata and reads
 * them through the parent ManagedFASTAFile at its index. It owns its Decoy objects through an
 * OwnedList, one per sequence. After scores are set, pick() either keeps the target or switches to
 * the best decoy and adopts the winning score. A Decoy answers its InferenceId and Target through
 * its owning Protein.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OwnedListLib;
using ProteomicsTools.TransferObjects.Interfaces;


namespace SearchEngine_TransferObjects.CachingObjects {
    public abstract class ATargetProtein : AProtein {




        public abstract void pick();

        public abstract bool IsDecoy { get; }


        protected ATargetProtein() {

        }









    }




    public class Protein : ATargetProtein, IOwner, ProteomicsTools.TransferObjects.Interfaces.IProtein, ProteomicsTools.TransferObjects.Interfaces.IInferenceGroupingObject {
        ProteomicsTools.TransferObjects.ManagedFASTAFile parent;
        int indexInFasta;
        /// <summary>
        /// Maps each decoy sequence to its single Decoy object, so repeated addDecoy calls for one
        /// sequence share one instance.
        /// </summary>
        Dictionary<string, Decoy> seqToDecoy = new Dictionary<string, Decoy>();
        OwnedList<Protein, Decoy> decoys;
        /// <summary>
        /// pickedTarget starts true and pickedDecoy at 255. They change only when pick() finds a
        /// decoy that outscores the target.
        /// </summary>
        bool pickedTarget = true;
        byte pickedDecoy = 255;        

        public Protein(
            ProteomicsTools.TransferObjects.ManagedFASTAFile parent,
            int index
        ) {
            this.parent = parent;
            this.indexInFasta = index;
            decoys = new OwnedList<Protein, Decoy>(this);
            seqToDecoy = new Dictionary<string, Decoy>();
        }


        /// <summary>
        /// Returns the existing Decoy for a sequence already seen. Only a new sequence creates a
        /// Decoy and appends it to the owned list, so the list and the dictionary stay in step.
        /// </summary>
        public Decoy addDecoy(string sequence) {
            if (!seqToDecoy.ContainsKey(sequence)) {
                seqToDecoy.Add(sequence, new Decoy(sequence));
                decoys.Add(seqToDecoy[sequence]);
            }
            return seqToDecoy[sequence];
        }

        /// <summary>
        /// Decoy scores go in at indices 0..n-1 in list order, and the target's own score goes last
        /// at index n. Sorting is by score, and equal scores are ordered by the higher index, so
        /// the target wins any tie. Example: decoys 2.0 and 5.0 with target 5.0 give
        /// (5.0,2),(5.0,1),(2.0,0), so the target stays picked. With target 4.0 the top entry is
        /// (5.0,1), so pickedDecoy becomes 1. Either way the score becomes the top value.
        /// </summary>
        public override void pick() {
            List<double> scores = new List<double>();
            foreach (Decoy decoy in decoys) {
                scores.Add(decoy.Score);
            }
            scores.Add(score);

            IEnumerable<KeyValuePair<double, int>> observations =
                scores.Select((value, i) => new KeyValuePair<double, int>(value, i))
                    .OrderByDescending(observation => observation.Key)
                    .ThenByDescending(obs => obs.Value);
            var scoreList = observations.ToList();
            var tuple = scoreList.First();
            int maxObs = tuple.Value;
            if (maxObs != scores.Count - 1) {
                pickedTarget = false;
                pickedDecoy = (byte)maxObs;
            }
            score = scoreList.First().Key;
        }

        public override bool IsDecoy {
            get { return !pickedTarget; }
        }

        #region IOwner
        /// <summary>
        /// Re-sorting after the removal changes the decoy positions that pick() records in
        /// pickedDecoy.
        /// </summary>
        public void removeItem(AOwnedItem item) {
            decoys.Remove((Decoy)item);
            decoys.Sort();
        }

        #endregion
        public override string InferenceId {
            get {
                return parent.Proteins[indexInFasta].InferenceId;
            }

            set {
                throw new NotImplementedException();
            }
        }

        public override string ToString() {
            return InferenceId + ": " + score + " (" + decoys.Count + "decoys)";
        }

        #region IProtein Members

        public ProteomicsTools.TransferObjects.Interfaces.IProtein copy() {
            throw new NotImplementedException();
        }

        public string Sequence {
            get {
                return parent.Proteins[indexInFasta].Sequence;
            }
            set {
                throw new NotImplementedException();
            }
        }

        public int Index {
            get {
                return indexInFasta;
            }
            set {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException when the FASTA entry has no
        /// description key; AccessionId behaves the same for its id key.
        /// </summary>
        public string FastaDescription {
            get {
                return Meta[ProteomicsTools.Parser.Fasta.KeywordMightyEnumMap.PROTEINDESCRIPTION];
            }
        }



        public Dictionary<string, string> Meta {
            get {
                return parent.Proteins[indexInFasta].Meta;
            }
            set {
                throw new NotImplementedException();
            }
        }
        public string AccessionId {
            get {
                return Meta[ProteomicsTools.Parser.Fasta.KeywordMightyEnumMap.PROTEINID];
            }
        }




        #endregion
    }


    public class Decoy : AProtein {
        string sequence;
        public Decoy(string sequence) {
            this.sequence = sequence;
        }

        public string Sequence {
            get {
                return sequence;
            }
        }

        public override string ToString() {
            return "Decoy: " + score + " (target: " + ((Protein)getOwner()).InferenceId + ")";
        }

        /// <summary>
        /// Casts getOwner() to Protein, so the decoy must belong to a Protein's owned list, as
        /// addDecoy arranges, before Target, InferenceId or ToString are used.
        /// </summary>
        public Protein Target {
            get {
                return (Protein)getOwner();
            }
        }

        public override string InferenceId {
            get {
                return ((Protein)getOwner()).InferenceId;
            }

            set {
                throw new NotImplementedException();
            }
        }
    }
}
