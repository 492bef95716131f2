/*
 * Base class for readers that pull experiments out of one or more SQLite result databases. The
 * constructor opens a SqliteDao per path, loadModifications fills the shared modification
 * dictionaries for one database, and loadExperiment builds an Experiment from the runs that
 * getEmptyRuns returns. The modification dictionaries are instance fields reset on each
 * loadModifications call, so they reflect only the last database loaded.
 */
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProteomeDiscovererResultsParser;
using ProteomeDiscovererResultsParser.SqlLiteDAO;
using ProteomicsTools.Parser.CustomModificationParsing;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;


using System;
using System.Collections.Generic;

using System.Linq;

namespace DataLayer.ProteomeDiscovererDAO {
    public abstract class ProteomeDiscovererDAO : ADAO {
        /// <summary>
        /// Set by abort; nothing here resets it, so it stays true for the rest of the instance's
        /// life.
        /// </summary>
        protected bool aborted = false;

        public override void abort() {
            this.aborted = true;
        }

        protected ProteomeDiscovererResultsParser.PDModificationReader modificationReader = null;

        protected Dictionary<string, SqliteDao> daoDictionary = new Dictionary<string, SqliteDao>();
        /// <summary>
        /// Filled by the modification reader, then split by title into noLabelModDictionary and
        /// labelDictionary.
        /// </summary>
        protected Dictionary<int, ModificationObject> modDictionary = new Dictionary<int, ModificationObject>();
        protected Dictionary<String, ModificationObject> noLabelModDictionary = new Dictionary<String, ModificationObject>();
        protected Dictionary<String, ModificationObject> labelDictionary = new Dictionary<String, ModificationObject>();

        protected AdvancedSwissprotFastaParser parser = new AdvancedSwissprotFastaParser();


        #region pd 2.0 based variables/statics

        // Dictionary that maps pdResults table ModPosition values to ModPositionType enums
        protected Dictionary<int, ModificationPositionType> modPosTypeHash = new Dictionary<int, ModificationPositionType> {
                                                                                        { 0, ModificationPositionType.AnyN },
                                                                                        {1, ModificationPositionType.AnyC },
                                                                                        {2, ModificationPositionType.CTerm},
                                                                                        {3, ModificationPositionType.NTerm}
                                                                                   ,    {4, ModificationPositionType.Any}
                                                                                    };

        protected List<String> fileInfoTableNameList = new List<String>() { "FileInfos", "WorkflowInputFiles" };

        #endregion

        /// <summary>
        /// A repeated path keeps a single SqliteDao, the later one replacing the first.
        /// </summary>
        public ProteomeDiscovererDAO(List<String> dbPaths) {
            foreach (var dbPath in dbPaths) {
                this.daoDictionary[dbPath] = new SqliteDao(dbPath);
            }
        }

        public void loadModifications(SqliteDao dao, LcRun run) {
            try {
                // Clearing first keeps mods from a previously loaded database out of this one's
                // split.
                modDictionary.Clear();
                labelDictionary.Clear();
                noLabelModDictionary.Clear();
                // Any exception, including one from a reader that was never assigned, is
                // logged, and the dictionaries may be left empty or only partly filled.
                modificationReader.loadModifications(dao, ref modDictionary);
                if (modDictionary.Count > 0) {
                    CMIDToPICMIDConverter cmid2picmidConverter = new CMIDToPICMIDConverter();
                    var nonLabelMods = cmid2picmidConverter.GetAllNonLabelModifications(modDictionary.Values.ToList());
                    // A mod counts as non-label when its title matches any title the converter
                    // returns, and every other mod goes to labelDictionary; mods sharing a title
                    // keep only the last one seen in each dictionary.
                    HashSet<string> titles = new HashSet<string>();
                    foreach (var nmo in nonLabelMods) {
                        titles.Add(nmo.Title);
                    }

                    foreach (KeyValuePair<int, ModificationObject> next in modDictionary) {
                        if (titles.Contains(next.Value.Title)) {
                            noLabelModDictionary[next.Value.Title] = next.Value;
                        } else {
                            labelDictionary[next.Value.Title] = next.Value;
                        }
                    }
                }
            } catch (Exception e) {
                MessageLoggerNS.MessageLogger.getInstance().logLine("Modifications could not be loaded from the search result database.",
                    ErrorLevel.WARNING, MessageType.USER_MESSAGE, e);
            }
        }

        /// <summary>
        /// Delegates to the overload with true.
        /// </summary>
        public Dictionary<string,LcRun> getEmptyRuns() {
            return this.getEmptyRuns(true);
        }
        
        public override Experiment loadExperiment(String name) {
            var exp = new Experiment(name);

            try {

                var runs = this.getEmptyRuns();
                // The experiment is valid only when at least one run comes back; a null or empty
                // result, or any exception, marks it invalid, and the error is logged rather than
                // thrown.
                if (runs != null && runs.Count > 0) {
                    exp.Valid = true;
                    foreach (var run in runs) {
                        exp.addRun(run.Value);
                    }
                } else {
                    exp.Valid = false;
                }
            } catch (Exception e) {
                exp.Valid = false;
                MessageLoggerNS.MessageLogger.getInstance().logLine("Unexpected search result format encountered. Please contact Fensatix.",
                    ErrorLevel.WARNING, MessageType.USER_MESSAGE, e);
            }

            if (exp != null) {
                // Set whether or not the experiment turned out valid.
                exp.SupportExternalProteinAnnotation = this.allowExternaProteinAnnotation();
            }

            return exp;
        }


        
    }
}
