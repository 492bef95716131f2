/*
 * Declares the abstract Observable base for steps that run over a whole SuperRun, plus an empty
 * event-args type for pipeline processing.
 */
using System;
using ObserverLib;
using SearchEngine_TransferObjects;
using ProteomicsTools.Parser.CustomModificationParsing;

namespace SearchEngineProcessLayer.Pipeline
{
    public class PipelineProcessedEventArgs : EventArgs
    {
    }

    public abstract class ASuperRunProcess : Observable
    {
        internal abstract void executeSuperRun(ref SuperRun run, int runNr);
        public abstract void abort();

        public abstract string getName();
    }

}
