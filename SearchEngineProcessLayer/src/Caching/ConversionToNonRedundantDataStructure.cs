/*
 * Turns the search results of a SuperRun, held as PSMs per search and per FDR stratum, into
 * precursors keyed by PICMID and charge. Each precursor holds one fragment group per channel, and
 * that group collects the PSMs. Every MID is converted to a CMID, then to a PICMID, then through a
 * PICMID-format builder, and createPSM attaches each PSM using scan data from the DataManager.
 * Once all PSMs are placed, precursor values are computed in parallel and the PSMs are regrouped
 * per run into ResultsInNumbers.
 */
using SearchEngine_TransferObjects;
using System.Threading.Tasks;
using MessageLoggerNS;
using System.Collections.Generic;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.Parser.CustomModificationParsing;
using ModificationDesigner;
using System.Linq;
using System;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using SearchEngine_TransferObjects.CachingObjects;

using FragLib;

namespace SearchEngineProcessLayer.Caching
{
    
    public class ConversionToNonRedundantDataStructure
    {

        /// <summary>
        /// Shared by every CreateFragmentGroup call to compute peptide m/z from a CMID and charge.
        /// </summary>
        private static PeptideMasses peptmassCalculator = new PeptideMasses();
        private static CMIDToPICMIDConverter picmidCalculator = new CMIDToPICMIDConverter();
        private static CustomModifiedSequenceParser strippedSequenceCalculator = new CustomModifiedSequenceParser();

        /// <summary>
        /// Mutates superrun in place: it adds precursors and replaces each run's resultsInNumbers.
        /// The steps must run in the shown order, because each lookup table built here feeds the
        /// next, and the mapping loop needs all of them.
        /// </summary>
        public static void ConvertToNonRedundantDataStructure(ref SuperRun superrun) // run is our run to be converted to a precursor-oriented structure
        {
            List<string> MIDs = new List<string>();

            //Get all used modifications in the dataset

            foreach (var search in superrun.searches)
            {
                foreach (var strat in search)
                {
                    MIDs.AddRange(strat.PSMs.Select(x => x.MID).ToList());
                }
            }

            // Duplicate MIDs shared by many PSMs collapse here, so each one is parsed and
            // converted only once.
            HashSet<string> localMIDs = new HashSet<string>(MIDs);

            //Get all custom modifications from MIDs and ref them against the used cached modification files

            Dictionary<string, ModificationObject> uniqueModificationDictionary;
            CustomModificationImportChecker.GetUniqueModificationDictionary(localMIDs, out uniqueModificationDictionary);

            Dictionary<string, ParsingResult> MIDparsed = new Dictionary<string, ParsingResult>();

            CMIDBuilder cmidbuilder = new CMIDBuilder(uniqueModificationDictionary, CMIDBuilder.ConvertionFormat.Mascot, false);
            // Maps each MID to a CMID and fills MIDparsed, whose StrippedCMID later gives each new
            // precursor its stripped sequence.
            Dictionary<string, string> mid2CMID = cmidbuilder.ConvertToCMID2(localMIDs, ref MIDparsed);
            HashSet<string> passedCMIDs = new HashSet<string>();
            foreach (var CMID in mid2CMID.Values)
            {
                passedCMIDs.Add(CMID);
            }

            //calculate PICMID and standardize modifications using the PICMID converter
            CMIDToPICMIDConverter cmidpicmidConverter = new CMIDToPICMIDConverter();
            Dictionary<string, ProteomicsTools.TransferObjects.SearchEngine.Modification.ModificationObject> localModificationDictionaryNonLabel = cmidpicmidConverter.GetAllNonLabelModifications(uniqueModificationDictionary);
            Dictionary<string, string> cmid2Picmid = cmidpicmidConverter.ConvertToPICMID(passedCMIDs);
            // Several CMIDs can map to the same PICMID; this set keeps each PICMID once for the
            // back-conversion below.
            HashSet<string> allPICMIDs = new HashSet<string>();
            foreach (var item in cmid2Picmid.Values)
            {
                allPICMIDs.Add(item);//resulting PICMIDs
            }
            // we have to convert the modifications in the dictionaries and deconvert them to parse the PICMIDs
            Dictionary<string, ModificationObject> PICMIDModifications = new Dictionary<string, ModificationObject>();
            foreach (var keyVal in localModificationDictionaryNonLabel)
            {
                // The key is the first character of the modification key followed by its formula
                // in brackets. For example, key "Kxyz" with formula "C2H2O" gives "K[C2H2O]";
                // entries that share both collapse to the last one written.
                string modmass = keyVal.Key[0] + "[" + keyVal.Value.TotalChemicalFormulaString + "]";
                PICMIDModifications[modmass] = keyVal.Value;
            }
            
            //deconvert MIDS from PCIMD into cmid2 localmid objects
            CMIDBuilder cmidbuilder2 = new CMIDBuilder(PICMIDModifications, CMIDBuilder.ConvertionFormat.PICMID, true);
            // Maps each PICMID to the string that is later stored as the precursor's PMID.
            Dictionary<string, string> lcmid2MID = cmidbuilder2.ConvertToCMID(allPICMIDs);


            #region map cmid to MID
            for (byte search = 0; search < superrun.nrOfSearches; search++)
            {
                // PSMs are taken from getFDRStratificationBuckets here, while the MID collection
                // above enumerated each search directly.
                foreach (var strat in superrun.searches[search].getFDRStratificationBuckets())
                {
                    foreach (var psm in strat.PSMs)
                    {
                        string cmid="", picmid = "", pmid = "", strippedSequence = "";
                        try
                        {
                            // Each dictionary lookup throws if its key is absent, so a MID lost in
                            // any conversion step ends up in the catch below.
                            cmid = mid2CMID[psm.MID];             // CMID
                            picmid = cmid2Picmid[cmid];           // PICMID
                            pmid = lcmid2MID[picmid];             // MID
                            // Trim drops leading and trailing underscores, so "_PEPTIDE_" becomes
                            // "PEPTIDE".
                            strippedSequence = MIDparsed[psm.MID].StrippedCMID.Trim('_');  //strippedSequence
                            createPSM(superrun, psm, search, cmid, picmid, pmid, strippedSequence);
                        }
                        catch (Exception)
                        {
                            // Any exception, including one thrown inside createPSM, is logged as
                            // an error on the parent's channel. Only that PSM is skipped, and the
                            // loop goes on with the next one.
                            MessageLogger.getInstance().logLine("MID of which PICMID/stripped sequence not found: " + psm.MID, ErrorLevel.ERROR, MessageType.SYSTEM, channel: superrun.getParent().getChannel());
                        }
                    }

                }
            }

            #endregion
            //run parallelized precursor property calculations
            Parallel.ForEach(superrun.getPrecursors(), prec =>
            {
                // Runs only after every PSM has been placed, so each precursor's values see its
                // complete set of channels and PSMs; precursors are processed concurrently.
                prec.setPrecursorValues();
            });

            //move from the precursor-oriented data structure to a Run-oriented structure for separate processing of individual runs
            List<PSM> runPSMs = new List<PSM>();

            foreach (Precursor prec in superrun.getPrecursors())
            {
                runPSMs.AddRange(prec.getPSMs());
            }

            foreach (Run run in superrun)
            {
                // Filters the pooled PSMs by runID matching the run's index. PSMs skipped in the
                // catch above are absent, and a run with no matches gets a ResultsInNumbers built
                // from an empty list.
                run.resultsInNumbers = new ResultsInNumbers(runPSMs.Where(x => x.runID == run.index).ToList());
            }
        }

        /// <summary>
        /// The m/z is computed from the CMID and charge, then recalibrated with the run's MS1
        /// calibration at the retention time of the PSM's scan in the MS2 file of its search.
        /// </summary>
        private static FragmentGroup CreateFragmentGroup(SuperRun superrun, Precursor currPrecursor, CachedPSMObject psm, string cmid, ushort charge)
        {
            // Fixes the search index at 0, so the retention time is read from the run's first MS2
            // file.
            return CreateFragmentGroup(superrun, currPrecursor, psm, cmid, charge, 0);
        }

        private static FragmentGroup CreateFragmentGroup(SuperRun superrun, Precursor currPrecursor, CachedPSMObject psm, string cmid, ushort charge, byte search)
        {
            // Opens the DataManager with FULL loading on every call just to read one retention
            // time. CMID and MID come from the PSM that creates this channel.
            FragmentGroup fg = new FragmentGroup(currPrecursor.Meta.getChannelMeta((ushort)psm.Channel, true)) {
                Meta = {
                    MonoisotopicMZ = superrun[psm.runID].m1MassCalibration.getRecalibratedMass(
                    peptmassCalculator.getPepMz(cmid, charge),
                    DataManager.callOpenManager(superrun, SearchEngineProcessLayer.DataManagerLoadingType.FULL).sepRunData[psm.runID].ms2files[search].getRetentionTime(psm.ScanIndex)),
                    CMID = cmid,
                    MID = psm.MID
                }
            };
            return fg;
        }

        /// <summary>
        /// Builds a PSM from scan data and files it under the precursor for its PICMID and charge,
        /// creating the precursor and the channel's fragment group when they are absent. Meta set
        /// at creation (stripped sequence, PMID, channel CMID and m/z) comes from the first PSM
        /// that creates it and is not updated by later PSMs.
        /// </summary>
        private static void createPSM(SuperRun superrun, CachedPSMObject psmObject, byte search, string cmid, string picmid, string pmid, string strippedSequence)
        {
            DataManager dm = DataManager.callOpenManager(superrun, DataManagerLoadingType.FULL);
            // The cached ScanIndex is converted to the original scan index, then to a non-linear
            // index list. Element 0 becomes the scan index; element 1 is read only for AB Sciex
            // data, and otherwise scanIndexB is -1.
            int scanIndex = dm.sepRunData[psmObject.runID].ms2files[search].getOriginalNonLinearScanIndex(dm.sepRunData[psmObject.runID].ms2files[search].getOriginalScanIndex(psmObject.ScanIndex))[0];
            int scanIndexB = dm.isAbSciex ? dm.sepRunData[psmObject.runID].ms2files[search].getOriginalNonLinearScanIndex(dm.sepRunData[psmObject.runID].ms2files[search].getOriginalScanIndex(psmObject.ScanIndex))[1] : -1;
            // Charge and m/z come from the first precursor selection of the scan, addressed by the
            // cached ScanIndex, while the intensity and retention time below use the original scan
            // index.
            int charge = dm.sepRunData[psmObject.runID].ms2files[search].getPrecursorSelection(psmObject.ScanIndex)[0].PrecursorCharge;
            double mass = dm.sepRunData[psmObject.runID].ms2files[search].getPrecursorSelection(psmObject.ScanIndex)[0].PrecursorMZ;
            double fdr = psmObject.FDR;
            double precursorIntensity = dm.sepRunData[psmObject.runID].ms2files[search].getPrecursorIntensity(dm.sepRunData[psmObject.runID].ms2files[search].getOriginalScanIndex(psmObject.ScanIndex));
            // The retention time is read from the MS1 file at the original index of the MS2 scan.
            float rt = (float)dm.sepRunData[psmObject.runID].ms1File.getRetentionTime(dm.sepRunData[psmObject.runID].ms2files[search].getOriginalScanIndex(psmObject.ScanIndex));

            PSM psm = new PSM(psmObject.runID, search, scanIndex, mass, psmObject.Score, fdr, precursorIntensity, rt, psmObject.IsDecoy, psmObject.MatchedIons, scanIndexB);

            // Precursors are identified by PICMID plus charge, so CMIDs that standardize to the
            // same PICMID share one precursor.
            Precursor currPrecursor = superrun.findPrecursor(picmid, charge);
            FragmentGroup currChannel;

            if (currPrecursor != null)
            {
                // Within a precursor, fragment groups are keyed by the PSM's channel; a later PSM
                // with a different CMID reuses the group and the m/z of the first one.
                currChannel = currPrecursor.findChannel(psmObject.Channel);
                if (currChannel == null)
                {
                    currChannel = CreateFragmentGroup(superrun,currPrecursor,psmObject, cmid, (ushort)charge, search);
                    currPrecursor.addChannel(currChannel);
                }

                currChannel.addPSM(psm);

            }
            else
            {
                // Calculate picmid meta only once, the  first time when a new precursor is added
                PrecursorMeta currPrecursorMeta = superrun.getParent().getPrecursorMeta(picmid, (byte)charge);
                currPrecursor = new Precursor(currPrecursorMeta);
                // Stripped sequence and PMID are set only here, from the PSM that creates the
                // precursor.
                currPrecursor.Meta.StrippedSequence = strippedSequence;
                currPrecursor.Meta.PMID = pmid;

                currChannel = CreateFragmentGroup(superrun, currPrecursor, psmObject, cmid, (ushort)charge, search);
                currChannel.addPSM(psm);
                currPrecursor.addChannel(currChannel);
                // Added to the SuperRun only after its first channel and PSM are attached.
                superrun.addPrecursor(currPrecursor);
            }

        }
    }
}
