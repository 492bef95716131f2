namespace iRT_Search
{
    /// <summary>
    /// One reference peptide of a kit found in a spectrum of a raw file: the kit entry (its
    /// sequence, molecule ids, charge and iRT) with the retention time of the spectrum and the
    /// score of the match.
    /// </summary>
    public class Match
    {
        private readonly string identifier;
        private readonly string cmid;
        private readonly int charge;
        private readonly double iRT;
        private readonly bool hrmKitPeptide;
        private readonly double msRetentionTime;
        private readonly double score;

        public Match(string identifier, string cmid, int charge, double iRT, bool hrmKitPeptide, double msRetentionTime, double score)
        {
            this.identifier = identifier;
            this.cmid = cmid;
            this.charge = charge;
            this.iRT = iRT;
            this.hrmKitPeptide = hrmKitPeptide;
            this.msRetentionTime = msRetentionTime;
            this.score = score;
        }

        /// <summary>
        /// The sequence under which the kit lists the peptide.
        /// </summary>
        public string getIdentifier()
        {
            return identifier;
        }

        public string getISSCMID()
        {
            return cmid;
        }

        /// <summary>
        /// The kit's peptides carry no isotope label, so the primary isotope id is the molecule id.
        /// </summary>
        public string getISSPICMID()
        {
            return cmid;
        }

        public int getISSCharge()
        {
            return charge;
        }

        /// <summary>
        /// The iRT the kit gives the peptide.
        /// </summary>
        public double getiSSRetentionTime()
        {
            return iRT;
        }

        public bool isHRMKitPeptide()
        {
            return hrmKitPeptide;
        }

        /// <summary>
        /// The retention time of the matched spectrum, in minutes.
        /// </summary>
        public double getMSRetentionTime()
        {
            return msRetentionTime;
        }

        /// <summary>
        /// The score of the match, from 0 to 1: the share of the kit's fragment intensity found
        /// in the spectrum.
        /// </summary>
        public double getMLScore()
        {
            return score;
        }
    }
}
