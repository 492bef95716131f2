/*
 * Builds a one-bucket peptide search space from a list of spectral-library kit files plus an iRT
 * library, and keeps one manager per set of paths in
 * SearchSpaceManagerStrategy.searchSpaceManager. CreateSearchSpace drives the flow, calling
 * ProcessPath for each path. For each path, ReadKitFile turns rows into target peptides through
 * TargetTask, assigns channels per MQMID group and replaces the synonym-to-modification map;
 * GenerateDecoys then uses that same map to build decoys through DecoyTask. Targets and decoys
 * pile up in peptides[0], are merged by MID, sorted by mass and CMID, and written to a temporary
 * binary bucket file that ReadModifiedPeptideFile reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using ProteomicsTools.Data.TransitionMeasurement;
using KitFilePackageManagement;
using ReaderInterface;
using SearchEngine_TransferObjects;
using ProteomicsTransferObjects;
using ProteomicsTools.Parser.CustomModificationParsing;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;


using ModificationDesigner;

namespace SearchEngineProcessLayer.SearchSpaceSpanning
{
    /// <summary>
    /// Exposes exactly one bucket, peptides[0], through the ISearchSpaceManager members, so every
    /// bucket index used by the file methods is expected to be 0.
    /// </summary>
    public class CreateSearchSpaceFromSpeclib : ISearchSpaceManager
    {
        public List<string> speclibPaths;
        public string irtPeptideSpeclibPath;
        private Dictionary<string, ModificationObject> synonymsToModificationMap;

        public string ssmID;
        public int ssmNumericId;

        /// <summary>
        /// Array of length one; the single list holds every target and decoy, first in insertion
        /// order and, after CreateSearchSpace, sorted by mass.
        /// </summary>
        private List<IIMPG>[] peptides;
        /// <summary>
        /// Stays null until the iRT path has been processed by CreateSearchSpace.
        /// </summary>
        private string[] irtpeptides;

        private CreateSearchSpaceFromSpeclib(List<string> speclibPaths, string irtPeptideSpeclibPath)
        {
            // Joins the paths in the given order; the registry key comes from getID instead, which
            // sorts them first.
            this.ssmID = string.Concat(speclibPaths);
            this.speclibPaths = speclibPaths;
            this.irtPeptideSpeclibPath = irtPeptideSpeclibPath;
            // Taken before the new instance is inserted into the registry, so the first manager
            // gets 0 and the next gets 1; GetBucketfileName uses it to keep bucket files apart.
            this.ssmNumericId = SearchSpaceManagerStrategy.searchSpaceManager.Count;
            this.peptides = new List<IIMPG>[1];
            this.peptides[0] = new List<IIMPG>();
        }

        /// <summary>
        /// Sorting makes the key independent of path order: ["b.kit", "a.kit"] and ["a.kit",
        /// "b.kit"] both give "a.kitb.kit".
        /// </summary>
        public static string getID(List<String> speclibPaths)
        {
            return string.Concat(speclibPaths.OrderBy(x => x).ToList());
        }

        /// <summary>
        /// Returns the registered manager for this set of paths, creating it only on first request;
        /// for an existing key the given irtPeptideSpeclibPath is ignored.
        /// </summary>
        public static CreateSearchSpaceFromSpeclib addSearchSpaceManager(List<string> speclibPaths, string irtPeptideSpeclibPath)
        {
            string ssmID = CreateSearchSpaceFromSpeclib.getID(speclibPaths);
            if (!SearchSpaceManagerStrategy.searchSpaceManager.ContainsKey(ssmID))
            {
                SearchSpaceManagerStrategy.searchSpaceManager[ssmID] = new CreateSearchSpaceFromSpeclib(speclibPaths, irtPeptideSpeclibPath);
            }
            return (CreateSearchSpaceFromSpeclib)SearchSpaceManagerStrategy.getSearchSpaceManager(ssmID);
        }

        public void CreateSearchSpace()
        {
            // ReadKitFile and GenerateDecoys for one path both run inside ProcessPath, so the
            // decoys of a path always use the synonym map produced while reading that same path.
            foreach (string path in speclibPaths)
            {
                ProcessPath(path, false);
            }

            // The iRT library is handled last and goes through the same target and decoy steps, so
            // its peptides also enter the search space and the counters.
            ProcessPath(irtPeptideSpeclibPath, true);

            // These counters are taken before MergePeptides, so peptides sharing an MID are still
            // counted once per occurrence here.
            Console.WriteLine($"Number of target peptides created: {nrOfTargetPeptides}");
            Console.WriteLine($"Number of decoy peptides created: {nrOfDecoyPeptides}");

            MergePeptides();
            // Must follow MergePeptides; bucketBoundaries relies on the list being sorted so that
            // its last element has the largest mass.
            OrderPeptides();

            Console.WriteLine($"Number of peptides left after merging: {peptides[0].Count}");

            // The map is only needed while decoys are generated; from here until the next
            // ReadKitFile it is null, and GenerateDecoys would receive null.
            this.synonymsToModificationMap.Clear();
            this.synonymsToModificationMap = null;

            this.WriteModifiedPeptideFile(0);
        }

        public string[] getIRTPeptides()
        {
            return irtpeptides;
        }

        /// <summary>
        /// Reads the file's targets, then builds their decoys from them; both lists are appended to
        /// peptides[0] and added to the running totals, which are never reset.
        /// </summary>
        private void ProcessPath(string path, bool isIRT)
        {
            List<SpeclibPeptide> targets = this.ReadKitFile(path);
            if (isIRT)
            {
                // Only the most recent call with isIRT true is kept, as a fresh array of
                // StrippedSequence values.
                this.irtpeptides = targets.Select(x => x.StrippedSequence).ToArray();
            }
            this.peptides[0].AddRange(targets.Cast<IIMPG>().ToList());
            nrOfTargetPeptides += targets.Count;

            List<SpeclibPeptide> decoys = this.GenerateDecoys(targets);
            this.peptides[0].AddRange(decoys.Cast<IIMPG>().ToList());
            nrOfDecoyPeptides += decoys.Count;
        }

        /// <summary>
        /// Parses the header row to locate columns, then turns each valid data row into a
        /// TargetTask, deduplicated on the STAR column. It replaces the synonym map from the
        /// collected STAR values and converts them to ParsingResults. It then builds the peptides
        /// in parallel and assigns channels per MQMID group before returning this file's targets.
        /// </summary>
        private List<SpeclibPeptide> ReadKitFile(string path)
        {
            Dictionary<string, TargetTask> mzMIDtotargetTask = new Dictionary<string, TargetTask>();
            Dictionary<string, List<CmidMZ>> mqmidToCmidMZ = new Dictionary<string, List<CmidMZ>>();
            HashSet<string> MIDs = new HashSet<string>();
            List<TargetTask> targetTasks = new List<TargetTask>();

            KitFileManager kfm = new KitFileManager(path);
            IReader kitReader = kfm.getKitReader(false /* removeNativePeptideIntensities */);

            string line;
            bool isFirst = true;
            int headerlength = 0;
            int idxStar = -1;
            int idxChagredPeptide = -1;
            int idxStripped = -1;
            int idxModSpecPeptide = -1;
            int idxMQMID = -1;
            int idxPrecMZ = -1;
            int idxGPid = -1;

            // 2. looking for index of necessary fields in the first line
            if (kitReader != null)
            {
                while ((line = kitReader.ReadLine()) != null)
                {
                    // The first row is treated as the header; every later row is matched against
                    // its column positions.
                    string[] words = line.Split(KitFileManager.KITSEPARATOR);

                    if (isFirst)
                    {
                        isFirst = false;
                        headerlength = words.Length;
                        // Header names map to indices in a crossed way: the ModSpecPeptide column
                        // feeds idxStripped and the MQPMID column feeds idxModSpecPeptide. All
                        // seven must be present, or every data row is skipped.
                        for (int i = 0; i < words.Length; i++)
                        {
                            if (words[i].Equals(EnumMTFKeys.STAR.ToString()))
                            {
                                idxStar = i;
                            }
                            else if (words[i].Equals(EnumMTFKeys.ModSpecPeptide.ToString()))
                            {
                                idxStripped = i;
                            }
                            else if (words[i].Equals(EnumMTFKeys.Leading_Proteins.ToString()))
                            {
                                idxGPid = i;
                            }
                            else if (words[i].Equals(EnumMTFKeys.PrecursorCharge.ToString()))
                            {
                                idxChagredPeptide = i;
                            }
                            else if (words[i].Equals(EnumMTFKeys.PrecursorMZ.ToString()))
                            {
                                idxPrecMZ = i;
                            }
                            else if (words[i].Equals(EnumMTFKeys.MQMID.ToString()))
                            {
                                idxMQMID = i;
                            }
                            else if (words[i].Equals(EnumMTFKeys.MQPMID.ToString()))
                            {
                                idxModSpecPeptide = i;
                            }
                        }
                    }
                    else
                    {
                        // A row is also skipped when its column count differs from the header, or
                        // when charge or precursor m/z fail to parse; double.TryParse uses the
                        // current culture.
                        if (idxStar >= 0 
                            && idxModSpecPeptide >= 0
                            && idxStripped >= 0
                            && idxChagredPeptide >= 0
                            && idxPrecMZ >= 0
                            && idxMQMID >= 0
                            && idxGPid >= 0
                            && headerlength == words.Length)   // not a valid line (e.g.  null or less or more columns than expected
                        {
                            string strippedSequence = words[idxStripped];
                            bool isCharge = ushort.TryParse(words[idxChagredPeptide], out ushort charge);
                            bool isMZ = double.TryParse(words[idxPrecMZ], out double mz);

                            if (isCharge && isMZ)
                            {
                                string PG = words[idxGPid];
                                string MQMID = words[idxMQMID];
                                string MID = words[idxModSpecPeptide];
                                string CMID = words[idxStar];

                                // Only the first row for a given STAR value is kept; later rows
                                // with the same value are ignored, even if their charge or m/z
                                // differ.
                                if (!mzMIDtotargetTask.ContainsKey(CMID))
                                {
                                    // Arguments are positional: the ModSpecPeptide value becomes
                                    // TargetTask.cmid, the STAR value becomes TargetTask.mid and
                                    // the MQPMID value becomes TargetTask.pmid.
                                    TargetTask tt = new TargetTask(strippedSequence, charge, mz, PG, CMID, MID);
                                    mzMIDtotargetTask.Add(CMID, tt);
                                    targetTasks.Add(tt);
                                    MIDs.Add(CMID);

                                    if (!mqmidToCmidMZ.ContainsKey(MQMID))
                                    {
                                        mqmidToCmidMZ.Add(MQMID, new List<CmidMZ>());
                                    }
                                    // getCmidMZ returns true only the first time a (sequence, m/z)
                                    // pair is seen by the process-wide registry, so a pair already
                                    // met in an earlier file is not added to this file's MQMID
                                    // group.
                                    if (CmidMZ.getCmidMZ(strippedSequence, mz, out CmidMZ cmidMZ))
                                    {
                                        mqmidToCmidMZ[MQMID].Add(cmidMZ);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Dictionary<string, ParsingResult> parsingResults = new Dictionary<string, ParsingResult>();

            // Replaces the map on every call, built only from this file's STAR values;
            // GenerateDecoys for the same path relies on this map.
            CustomModificationImportChecker.GetUniqueModificationDictionary(MIDs, out this.synonymsToModificationMap);
            CMIDBuilder cmidBuilder = new CMIDBuilder(this.synonymsToModificationMap,
                                                      CMIDBuilder.ConvertionFormat.FromMigraineSequenceFormat,
                                                      false);
            // Fills parsingResults keyed by the STAR values; CreateSpeclibPeptide looks them up by
            // TargetTask.mid and throws KeyNotFoundException for a value with no result.
            cmidBuilder.ConvertToCMID2(MIDs, ref parsingResults);

            Parallel.ForEach(targetTasks, task =>
            {
                task.CreateSpeclibPeptide(parsingResults);
            });

            List<SpeclibPeptide> peptides = targetTasks.Select(x => x.targetPeptide).ToList();

            // Within one MQMID group, entries are sorted by ascending m/z and the position becomes
            // the channel. For example, entries at 500.25 and 504.25 get channels 0 and 1, and
            // every peptide whose CMID matches an entry gets that channel.
            Parallel.ForEach(mqmidToCmidMZ, entry =>
            {
                var tmp = entry.Value.OrderBy(x => x.MZ).ToList();
                for (byte i = 0; i < tmp.Count; i++)
                {
                    // Every peptide of this file and of the search space with a matching CMID gets
                    // the channel, including peptides added from earlier files.
                    var cmidsWithSpecificMZ = this.peptides[0].Cast<SpeclibPeptide>().Concat(peptides).Where(x => x.CMID == tmp[i].CMID).ToList();
                    foreach (var sp in cmidsWithSpecificMZ)
                    {
                        sp.channel = i;
                    }
                }
            });

            return peptides;
        }

        /// <summary>
        /// Creates one DecoyTask per target and computes decoy MIDs in parallel. The MIDs are then
        /// converted in three stages: MID to CMID, CMID to PICMID, and PICMID to PMID through a
        /// synonym map rebuilt from the non-label modifications. Decoys whose MID could not be made
        /// or whose chain of lookups breaks are dropped.
        /// </summary>
        private List<SpeclibPeptide> GenerateDecoys(List<SpeclibPeptide> targets)
        {
            List<DecoyTask> tasks = new List<DecoyTask>(targets.Count);
            foreach (SpeclibPeptide target in targets)
            {
                tasks.Add(new DecoyTask(target));
            }

            Parallel.ForEach(tasks, task =>
            {
                task.GenerateMID();
            });


            HashSet<string> MIDs = new HashSet<string>();
            foreach (var d in tasks)
            {
                // A null mid marks a target for which both inversion and scrambling failed; it
                // gets no decoy.
                if (d.mid != null)
                {
                    MIDs.Add(d.mid);
                }
            }


            Dictionary<string, ParsingResult> parsingResults = new Dictionary<string, ParsingResult>();
            CMIDBuilder cmidBuilder = new CMIDBuilder(this.synonymsToModificationMap,
                                                      CMIDBuilder.ConvertionFormat.FromMigraineSequenceFormat,
                                                      false);
            // Also fills parsingResults for the decoy MIDs, which CreateDecoySpeclibPeptide reads
            // for the stripped sequence.
            Dictionary<string, string> userLabeledModifiedToCmidMap = cmidBuilder.ConvertToCMID2(MIDs, ref parsingResults);
            HashSet<string> cmids = new HashSet<string>();
            foreach (string cmid in userLabeledModifiedToCmidMap.Values)
            {
                cmids.Add(cmid);
            }


            CMIDToPICMIDConverter converter = new CMIDToPICMIDConverter();
            Dictionary<string, ModificationObject> allNonLabelModifications = converter.GetAllNonLabelModifications(this.synonymsToModificationMap);
            Dictionary<string, string> userLabeledModifiedToPicmidMap = converter.ConvertToPICMID(cmids);
            HashSet<string> picmids = new HashSet<string>();
            foreach (string picmid in userLabeledModifiedToPicmidMap.Values)
            {
                picmids.Add(picmid);
            }


            Dictionary<string, ModificationObject> newSynonymsToModificationMap = new Dictionary<string, ModificationObject>();

            foreach (KeyValuePair<string, ModificationObject> item in allNonLabelModifications)
            {
                // The new key is the first character of the old synonym plus the total formula in
                // brackets; for example, a key starting with 'M' whose formula string is "O"
                // becomes "M[O]". Later entries with the same key overwrite earlier ones.
                var synonym = $"{item.Key[0]}[{item.Value.TotalChemicalFormulaString}]";
                newSynonymsToModificationMap[synonym] = item.Value;
            }

            cmidBuilder = new CMIDBuilder(newSynonymsToModificationMap,
                                          CMIDBuilder.ConvertionFormat.FromCMIDowlSyntax,
                                          true);
            Dictionary<string, string> userLabeledModifiedToPMIDMap = cmidBuilder.ConvertToCMID(picmids);


            Parallel.ForEach(tasks, task =>
            {
                task.CreateDecoySpeclibPeptide(parsingResults, userLabeledModifiedToCmidMap, userLabeledModifiedToPicmidMap, userLabeledModifiedToPMIDMap);
            });

            // Tasks whose decoy stayed null are filtered out, so the result can be shorter than
            // targets.
            return tasks.Where(task => task.decoy != null).Select(task => task.decoy).ToList();
        }
        private static CustomModifiedSequenceParser strippedSeqBuilder = new CustomModifiedSequenceParser();
        /// <summary>
        /// Shared by all DecoyTask instances, including those running in parallel inside
        /// GenerateDecoys.
        /// </summary>
        private static FragLib.PeptideMasses pm = new FragLib.PeptideMasses(null);
        /// <summary>
        /// Holds the fields of one kit-file row until the parsing results exist, then builds its
        /// target SpeclibPeptide.
        /// </summary>
        private class TargetTask
        {
            public string cmid;
            public string mid;
            public string pmid;
            public ushort charge;
            public double mz;
            public string PG;

            public SpeclibPeptide targetPeptide;

            public TargetTask(string cmid, ushort charge, double mz, string pg, string mid, string pmid)
            {
                this.cmid = cmid;
                this.charge = charge;
                this.mz = mz;
                this.PG = pg;
                this.mid = mid;
                this.pmid = pmid;
            }

            public void CreateSpeclibPeptide(Dictionary<string, ParsingResult> midToParsingResult)
            {
                var cmidParsingResult = midToParsingResult[this.mid];

                string strippedCMID = cmidParsingResult.StrippedCMID.Trim('_');

                // Counts the modifications whose ModObject is not a cumulative total chemical
                // formula; the others are left out of the modification count.
                ushort numberOfModification = (ushort)cmidParsingResult.Modifications.Select(x => x.ModObject).Where(x => !x.isCumulativeTotalChemForm()).Count();
                this.targetPeptide = new SpeclibPeptide(this.cmid,
                                                        this.charge,
                                                        this.mz,
                                                        this.PG,
                                                        this.mid,
                                                        this.pmid,
                                                        strippedCMID,
                                                        numberOfModification);
            }

            public override string ToString()
            {
                return $"{this.mid} ({this.PG})";
            }

        }

        /// <summary>
        /// Derives one decoy from one target: GenerateMID makes the decoy MID, and
        /// CreateDecoySpeclibPeptide later turns it into a SpeclibPeptide once the conversion maps
        /// exist.
        /// </summary>
        private class DecoyTask
        {
            public SpeclibPeptide target;
            public SpeclibPeptide decoy;
            public string mid;
            private bool modificationPresent;
            public DecoyTask(SpeclibPeptide target)
            {
                this.target = target;
            }

            /// <summary>
            /// Tries Invert first and falls back to Scramble if Invert throws; if both throw, mid
            /// stays null and no decoy is made.
            /// </summary>
            public void GenerateMID()
            {
                // invert
                string tmp_mid = null;
                bool fail = false;
                try
                {
                    tmp_mid = CanonicalLinearPolyPeptide.Invert(target.MID);
                }
                catch (Exception)
                {
                    fail = true;
                }
                if (fail)
                {
                    fail = false;
                    try
                    {
                        tmp_mid = CanonicalLinearPolyPeptide.Scramble(target.MID, null);
                    }
                    catch (Exception)
                    {
                        fail = true;
                        tmp_mid = null;
                    }
                }

                if (tmp_mid != null)
                {
                    // The seed comes from the sequence's hash code, so within one process the same
                    // inverted sequence always gets the same last-residue substitution.
                    Random rnd = new Random(tmp_mid.GetHashCode());
                    string modifiedModSpecPeptideSequence = CanonicalLinearPolyPeptide.SubstituteLastAA(tmp_mid, rnd);
                    // modificationPresent is set here and later lowers the decoy's modification
                    // count by one.
                    string halfMID = CanonicalLinearPolyPeptide.DoModificationCheckOnLastAA(modifiedModSpecPeptideSequence, out this.modificationPresent);

                    this.mid = halfMID;
                }
            }

            public void CreateDecoySpeclibPeptide(Dictionary<string, ParsingResult> midToParsingResult,
                                                  Dictionary<string, string> userLabeledModifiedToCmidMap,
                                                  Dictionary<string, string> userLabeledModifiedToPicmidMap,
                                                  Dictionary<string, string> userLabeledModifiedToPMIDMap)
            {
                if (this.mid != null)
                {
                    var cmidParsingResult = midToParsingResult[this.mid];

                    string stippedCMID = cmidParsingResult.StrippedCMID.Trim('_');

                    string cmid = null;
                    string picmid = null;
                    string pmid = null;

                    // Each lookup depends on the previous one: MID to CMID, CMID to PICMID, PICMID
                    // to PMID; any missing link leaves that value null.
                    if (userLabeledModifiedToCmidMap.ContainsKey(this.mid))
                    {
                        cmid = userLabeledModifiedToCmidMap[this.mid];
                    }
                    if (cmid != null && userLabeledModifiedToPicmidMap.ContainsKey(cmid))
                    {
                        picmid = userLabeledModifiedToPicmidMap[cmid];
                    }
                    if (picmid != null && userLabeledModifiedToPMIDMap.ContainsKey(picmid))
                    {
                        pmid = userLabeledModifiedToPMIDMap[picmid];
                    }

                    if (cmid == null 
                        || picmid == null 
                        || pmid == null)
                    {
                        this.decoy = null;
                        return;
                    }

                    // The decoy's m/z is recomputed from its new CMID rather than copied from the
                    // target, because the last residue was substituted.
                    float mz = (float)CreateSearchSpaceFromSpeclib.pm.getPepMass(cmid, 0);

                    ushort numberOfModification = modificationPresent ? (ushort)(this.target.NrOfMod - 1) : this.target.NrOfMod;
                    this.decoy = new SpeclibPeptide
                    (
                        cmid,
                        this.target.channel,
                        mz,
                        this.target.ProteinGroup,
                        stippedCMID,
                        numberOfModification,
                        this.mid,
                        pmid
                    );
                }
                else
                {
                    this.decoy = null;
                }
            }


        }


        /// <summary>
        /// Running totals over every processed path, including the iRT library, counted before
        /// merging.
        /// </summary>
        public int nrOfTargetPeptides = 0;
        public int nrOfDecoyPeptides = 0;





        public int NrOfPeptides
        { get { return this.peptides[0].Count; } }

        // Not relevant here as only one 'bucket'
        public int numberOfBuckets
        {
            get
            {
                return 1;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Returns the internal array itself, so callers that change it change this manager's
        /// search space; the setter replaces it outright.
        /// </summary>
        public List<IIMPG>[] buckets
        {
            get
            {
                return this.peptides;
            }
            set
            {
                this.peptides = value;
            }
        }
        public float[] bucketBoundaries
        {
            get
            {
                // Single boundary: the mass of the last peptide, which is the largest once
                // OrderPeptides has run. Last throws InvalidOperationException on an empty bucket.
                return new float[] { (this.peptides[0].Last()).mass };
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Collapses peptides sharing an MID into one entry, keeping group order by first
        /// occurrence, so targets from earlier paths come before later ones.
        /// </summary>
        private void MergePeptides()
        {
            List<SpeclibPeptide> newPeptides = new List<SpeclibPeptide>();

            var groupedPeptides = this.peptides[0].Cast<SpeclibPeptide>().GroupBy(pept => pept.MID).Select(g => new { MSMS = g.Key, pepts = g.ToList() });
            foreach (var d in groupedPeptides)
            {
                var pept = MergePeptides(d.pepts);
                newPeptides.Add(pept);
            }
            this.peptides[0] = newPeptides.Cast<IIMPG>().ToList();
        }

        /// <summary>
        /// Keeps the first peptide of the group and drops the rest, after giving it every member's
        /// protein group joined with '|'. Because ProteinGroup is the first sort key, the result is
        /// alphabetical and keeps repeats: "P2", "P1", "P1" becomes "P1|P1|P2".
        /// </summary>
        private SpeclibPeptide MergePeptides(List<SpeclibPeptide> speclibEqualMIDs)
        {
            var joinedPGs = string.Join("|", speclibEqualMIDs.OrderBy(x => x.ProteinGroup).ThenBy(x => x.channel).ThenBy(x => x.IsDecoy).ThenBy(x => x.ProteinGroup).Select(x => x.ProteinGroup).ToList());

            speclibEqualMIDs[0].ProteinGroup = joinedPGs;

            return speclibEqualMIDs[0];
        }

        private void OrderPeptides()
        {
            // The ordered PLINQ query keeps its sort through ToList; CMID breaks ties between
            // peptides of equal mass.
            this.peptides[0] = (from x in this.peptides[0].Cast<SpeclibPeptide>().AsParallel()
                                orderby x.mass, x.CMID
                                select (IIMPG)x).ToList();
        }

        /// <summary>
        /// File layout: the peptide count as written by BinaryConverter.toByte, then each peptide's
        /// ToByte bytes back to back. File.Create overwrites an existing bucket file.
        /// </summary>
        public void WriteModifiedPeptideFile(int bucket)
        {
            Console.WriteLine("Writing search space to the hard drive");

            FileStream fs = File.Create(GetBucketfileName(bucket));

            fs.Write(CachingFramework.BinaryConverter.toByte(this.peptides[bucket].Count), 0, CachingFramework.BinaryConverter.toByte(this.peptides[bucket].Count).Length);
            for (var i = 0; i < this.peptides[bucket].Count; i++)
            {
                byte[] pept = this.peptides[bucket][i].ToByte();
                fs.Write(pept, 0, pept.Length);
            }

            fs.Close();
        }

        /// <summary>
        /// Mirrors WriteModifiedPeptideFile: reads the count, then builds that many peptides from
        /// the stream. Each SpeclibPeptide(ms) call must consume exactly the bytes written by
        /// ToByte, or later peptides are misread.
        /// </summary>
        public List<IIMPG> ReadModifiedPeptideFile(int bucket)
        {
            List<SpeclibPeptide> ret = new List<SpeclibPeptide>();
            byte[] all = File.ReadAllBytes(GetBucketfileName(bucket));
            MemoryStream ms = new MemoryStream(all);

            int count = CachingFramework.BinaryConverter.readInt(ms);

            for (int i = 0; i < count; i++)
            {
                ret.Add(new SpeclibPeptide(ms));
            }
            return ret.Cast<IIMPG>().ToList();
        }

        public bool IsDecoy(IPeptide smp)
        {
            // Casts without checking, so any IPeptide that is not a SpeclibPeptide throws
            // InvalidCastException.
            return ((SpeclibPeptide)smp).IsDecoy;
        }

        public string GetBucketfileName(int bucket)
        {
            // For example, manager id 2 and bucket 0 give "<temp dir>\SSID2_bucket0"; the
            // backslash separator is written into the string.
            return SearchEngineEnvironmentUtil.Util.getTempDir() + @"\SSID" + ssmNumericId + @"_bucket" + bucket.ToString();
        }

        public void RemovePeptideFile(int bucket)
        {
            if (File.Exists(GetBucketfileName(bucket)))
            {
                File.Delete(GetBucketfileName(bucket));
            }
        }
        /// <summary>
        /// Process-wide registry of (sequence, m/z) pairs, shared by every manager and file, used
        /// to put each pair into at most one MQMID group.
        /// </summary>
        private class CmidMZ
        {
            private static Dictionary<string, CmidMZ> CmidMZDictionary = new Dictionary<string, CmidMZ>();

            private string cmid;
            private double mz;
            private CmidMZ(string cmid, double mz)
            {
                this.cmid = cmid;
                this.mz = mz;
            }

            /// <summary>
            /// The out value is always the stored instance for the key; the return value tells only
            /// whether this call created it. The dictionary has no locking, and the only caller is
            /// the sequential row loop of ReadKitFile.
            /// </summary>
            public static bool getCmidMZ(string cmid, double mz, out CmidMZ cmidMZ)
            {
                bool new_added = false;
                if (!CmidMZDictionary.ContainsKey(getID(cmid, mz)))
                {
                    CmidMZDictionary.Add(getID(cmid, mz), new CmidMZ(cmid, mz));
                    new_added = true;
                }
                cmidMZ = CmidMZDictionary[getID(cmid, mz)];
                return new_added;
            }

            public double MZ
            {
                get
                {
                    return mz;
                }
            }

            public string CMID
            {
                get
                {
                    return cmid;
                }
            }

            public override string ToString()
            {
                return getID(cmid, mz);
            }

            /// <summary>
            /// The m/z is formatted with the default double ToString, so ("PEPTIDE", 500.25) gives
            /// "PEPTIDE[500.25]" under a culture that uses '.' as the decimal separator.
            /// </summary>
            public static string getID(string cmid, double mz)
            {
                return $"{cmid}[{mz}]";
            }
        }
    }
}
