/*
 * Makes the base parser treat round brackets as modification delimiters.
 */
namespace ProcessLayer.ModParser
{
    public class MaxQuantModParser : AbstractModParser
    {
        public MaxQuantModParser()
        {
            this.modOpening = '(';
            this.modClosing = ')'; }
    }
}
