/*
 * Holds one bucket's range as public fields: a start and end scan index and a start and end mass,
 * all four set together by the constructor.
 */
namespace SearchEngineProcessLayer
{
    public class BucketObject
    {
        public int startScanIndex;
        public int endScanIndex;
        public float startMass;
        public float endMass;


        public BucketObject(int startScanIndex,int endScanIndex,float startMass, float endMass)
        {
            this.startScanIndex = startScanIndex;
            this.endScanIndex = endScanIndex;
            this.startMass = startMass;
            this.endMass = endMass;
        }


    }
}
