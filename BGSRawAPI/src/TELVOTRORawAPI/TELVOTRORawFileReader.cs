namespace TELVOTRORawAPI
{
    /// <summary>
    /// The .bgms reader under the format's current name.
    /// </summary>
    public class TELVOTRORawFileReader : BGSRawAPI.BGSRawFileReader
    {
        public TELVOTRORawFileReader(string path)
            : base(path, -1)
        {
        }
    }
}
