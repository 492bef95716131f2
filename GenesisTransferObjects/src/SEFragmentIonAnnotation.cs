/*
 * Carries a search engine's fragment annotation string together with parallel arrays of fragment
 * masses and intensities, stored as given.
 */
namespace Genesis.TransferObjects
{
    public class SEFragmentIonAnnotation
    {
        public SEFragmentIonAnnotation(string fragAnnotation, float[] fragMasses, float[] fragIntensities)
        {
            SeFragAnnotation = fragAnnotation;
            SeFragMasses = fragMasses;
            SeFragIntensity = fragIntensities;

        }
        public string SeFragAnnotation { get; set; }
        public float[] SeFragMasses { get; set; }
        public float[] SeFragIntensity { get; set; }

    }
}
