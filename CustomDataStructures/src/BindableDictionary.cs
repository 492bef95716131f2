using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace CustomDataStructures
{
    /// <summary>
    /// A row of named values that a grid can show: bound as a list of rows, or alone as one row,
    /// each key is a column.
    /// </summary>
    public class BindableDictionary : Dictionary<string, object>, ICustomTypeDescriptor, IListSource
    {
        public BindableDictionary()
        {
        }

        /// <summary>
        /// Starts with the entries of another dictionary, keys as text.
        /// </summary>
        public BindableDictionary(IDictionary source)
        {
            copy(source);
        }

        /// <summary>
        /// Sets each entry of the source, keys as text, replacing values of keys already here.
        /// </summary>
        public void copy(IDictionary source)
        {
            foreach (DictionaryEntry entry in source)
            {
                this[entry.Key.ToString()] = entry.Value;
            }
        }

        /// <summary>
        /// The value of the key, or null if it has none.
        /// </summary>
        public object getAttributeValue(string key)
        {
            object value;
            return TryGetValue(key, out value) ? value : null;
        }

        #region ICustomTypeDescriptor: the keys are the properties

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            foreach (KeyValuePair<string, object> entry in this)
            {
                Type type = entry.Value != null ? entry.Value.GetType() : typeof(object);
                properties.Add(new BindableDictionaryPropertyDescriptor(entry.Key, type));
            }
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return null;
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #region IListSource: bound alone, the dictionary is one row

        bool IListSource.ContainsListCollection
        {
            get { return false; }
        }

        IList IListSource.GetList()
        {
            return new List<BindableDictionary>() { this };
        }

        #endregion
    }
}
