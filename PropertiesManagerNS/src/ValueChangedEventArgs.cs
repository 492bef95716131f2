using System;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Raised after a property was set, or after a change to it was cancelled; value is then the
    /// unchanged value and Cancelled is true.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The property whose value changed.
        /// </summary>
        public readonly object PropertyItem;
        public readonly object value;
        public readonly bool Cancelled;

        public ValueChangedEventArgs(object propertyItem, object value, bool cancelled)
        {
            this.PropertyItem = propertyItem;
            this.value = value;
            this.Cancelled = cancelled;
        }
    }
}
