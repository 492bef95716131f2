/*
 * Adds no members to ASuperRunProcess; subclasses still implement executeSuperRun, abort and
 * getName.
 */
using SearchEngine_TransferObjects;
using ObserverLib;
using SearchEngineProcessLayer.Pipeline;
using ThermoUtility;

namespace SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses
{
    public abstract class AbstractSuperRunPreProcess : ASuperRunProcess
    {

       
    }


}
