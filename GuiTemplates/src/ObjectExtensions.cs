namespace GuiTemplates
{
    /// <summary>
    /// Type tests on values of unknown type, such as the values of tree nodes.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// True for the numeric types, boxed or not; false for null, text and everything else.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort
                || value is int || value is uint || value is long || value is ulong
                || value is float || value is double || value is decimal;
        }
    }
}
