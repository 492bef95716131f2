/*
 * Processes all scans through an IFileReader, updating the caller's SeparatedRunData list by
 * reference.
 */
using SearchEngineProcessLayer.RawFileAccess.FileReaders;
using System.Collections.Generic;
using SearchEngine_TransferObjects;
namespace SearchEngineProcessLayer.RawFileAccess.FileProcessors {
    interface IFileProcessor {
        RawFileResults processAllScans(IFileReader fileReader, ref List<SeparatedRunData> sepRunData, int nrOfSearches);
    }
}
