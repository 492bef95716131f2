/*
 * A scored observation that carries its decoy or target class and a q-value, which stays NaN until
 * a constructor or addQValuesToDataset supplies one.
 */
namespace PelbeRex.Stats
{
    public struct Observation
    {
        public double CScore;
        public double QValue;
        public Classification classification;

        public Observation(double cScore, Classification classification)
        {
            CScore = cScore;
            QValue = double.NaN;
            this.classification = classification;
        }

        public Observation(double cScore, double qValue, Classification classification)
        {
            CScore = cScore;
            QValue = qValue;
            this.classification = classification;
        }

        /// <summary>
        /// Formats as CScore:QValue:classification.
        /// </summary>
        public override string ToString()
        {
            return "" + CScore + ":" + QValue + ":" + classification;
        }
    }
}
