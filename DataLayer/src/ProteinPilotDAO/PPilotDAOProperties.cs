using PropertiesManagerNS;

namespace DataLayer.ProteinPilotDAO
{
    /// <summary>
    /// The ProteinPilot settings of the library generation: peptides below the confidence or
    /// with a protein below the unused score are not loaded.
    /// </summary>
    public class PPilotDAOProperties
    {
        private static PPilotDAOProperties instance;

        private DoubleProperty peptideConfidence = new DoubleProperty(95, "Peptide Confidence",
            "Minimum confidence (Conf, %) of a peptide", min: 0, max: 100);

        private DoubleProperty proteinUnusedScore = new DoubleProperty(1.3, "Protein Unused Score",
            "Minimum unused score (Unused) of the peptide's protein", min: 0);

        public static PPilotDAOProperties getInstance()
        {
            if (instance == null)
            {
                instance = new PPilotDAOProperties();
            }
            return instance;
        }

        public float getPpilotPeptideConfidence()
        {
            return (float)peptideConfidence.get();
        }

        public float getPpilotProtUnusedScore()
        {
            return (float)proteinUnusedScore.get();
        }
    }
}
