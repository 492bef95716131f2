/*
 * Holds the fixed, label and variable modification definitions together with the cap on variable
 * modifications, all set once by the constructor and exposed only through getters. Labels is a
 * jagged array that SingleModifiedPeptide indexes by channel first and label index second. The
 * getters return the stored arrays themselves, so element changes made through them are seen by
 * every holder.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.Molecule;

namespace SearchEngine_TransferObjects
{
    public class SearchEngineModificationSettings
    {
        private ModificationObject[] fixedModifications;
        private ModificationObject[][] labels;
        private ModificationObject[] variableModifications;
        private byte maximumVariableModifications; 

        public SearchEngineModificationSettings(ModificationObject[] fixedModifications, ModificationObject[][] labels, ModificationObject[] variableModifications, byte maximumVariableModifications)
        {
            this.fixedModifications = fixedModifications;
            this.labels = labels;
            this.variableModifications = variableModifications;
            this.maximumVariableModifications = maximumVariableModifications;
        }

        public ModificationObject[] FixedModifications
        {
            get { return fixedModifications; }
        }

        public ModificationObject[][] Labels
        {
            get { return labels; }
        }

        public ModificationObject[] VariableModifications
        {
            get { return variableModifications; }
        }

        public byte MaximumVariableModifications
        {
            get { return maximumVariableModifications; }
        }

    }
}
