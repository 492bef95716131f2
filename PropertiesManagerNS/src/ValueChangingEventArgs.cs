using System.ComponentModel;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Raised before a property takes a new value; setting Cancel keeps the old value.
    /// </summary>
    public class ValueChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The property about to change.
        /// </summary>
        public readonly object PropertyItem;
        public readonly object oldValue;
        public readonly object newValue;

        public ValueChangingEventArgs(object propertyItem, object oldValue, object newValue)
        {
            this.PropertyItem = propertyItem;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
    }
}
