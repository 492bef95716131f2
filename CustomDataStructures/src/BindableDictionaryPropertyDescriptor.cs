/*
 * Lets a grid column bind to one dictionary key: GetValue reads the key through getAttributeValue,
 * and SetValue writes the key and raises the value-changed event.
 */
using System;
using System.ComponentModel;

namespace CustomDataStructures
{
    /// <summary>
    /// One key of a BindableDictionary seen as a property, so a grid column can bind to it.
    /// </summary>
    internal class BindableDictionaryPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The type of the key's value when the properties were listed, or object if that value was
        /// null; it does not change later.
        /// </summary>
        private readonly Type type;

        internal BindableDictionaryPropertyDescriptor(string key, Type type)
            : base(key, null)
        {
            this.type = type;
        }

        public override Type ComponentType
        {
            get { return typeof(BindableDictionary); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return this.type; }
        }

        /// <summary>
        /// Null for a row without this key.
        /// </summary>
        public override object GetValue(object component)
        {
            // Name is the key passed to the base constructor; a component that is not a
            // BindableDictionary makes the cast throw.
            return ((BindableDictionary)component).getAttributeValue(this.Name);
        }

        public override void SetValue(object component, object value)
        {
            ((BindableDictionary)component)[this.Name] = value;
            // Tells handlers added through AddValueChanged, such as a bound grid, that the value
            // changed.
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
