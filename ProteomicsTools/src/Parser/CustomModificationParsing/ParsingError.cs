namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// A problem found in a modified sequence. A fatal one means the sequence could not be read.
    /// </summary>
    public class ParsingError
    {
        public ParsingError(string sequence, string message, bool isFatal)
        {
            Sequence = sequence;
            Message = message;
            this.isFatal = isFatal;
        }

        public string Sequence { get; private set; }

        public string Message { get; private set; }

        public bool isFatal { get; private set; }

        public override string ToString()
        {
            return Sequence + ": " + Message;
        }
    }
}
