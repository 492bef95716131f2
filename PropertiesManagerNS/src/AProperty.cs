using EnvironmentVariables;
using System;
using System.Collections.Generic;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Properties with a hidden event for internal use. For example: For these events, the ProfileSerializerManager is subscribed and will
    /// correctly update a ProfileSerializer
    /// </summary>
    public abstract class AProperty<T> : IProperty
    {
        /// <summary>
        /// Separates the fields of the text form, e.g. value¦name¦description¦version.
        /// </summary>
        public static readonly char DELIMITER = '¦';

        protected T value;
        protected string name;
        protected string description;

        /// <summary>
        /// Sorting Key, e.g. to sort the properties in property grid
        /// Typically you want to precede the key with a '_' so that you maintain the ordering of the profile
        /// </summary>
        protected string sortingKey;

        /// <summary>
        /// an event handler for internal handling of the event
        /// </summary>
        internal event ValueChangedEventHandler ValueChangedInternal;

        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Raised when the value of the property is about to change, but before actually making the change. Allows the listener to cancel the change.
        /// </summary>
        public event ValueChangingEventHandler ValueChanging;

        /// <summary>
        /// Software version on which this properties first appears
        /// </summary>
        protected SoftwareVersionType version = SoftwareVersionType.None;

        /// <summary>
        /// Optional arguments default to null or None; a null sortingKey is resolved lazily by
        /// getSortingKey, so it is stored as given.
        /// </summary>
        public AProperty(T v, string name, string description = null, SoftwareVersionType version = SoftwareVersionType.None, string sortingKey = null)
        {
            this.value = v;
            this.name = name;
            this.description = description;
            this.sortingKey = sortingKey;
            this.version = version;
        }

        /// <summary>
        /// Called by update only after the shared fields were copied and only when newProp is an
        /// AProperty&lt;T&gt;, so overrides may rely on that.
        /// </summary>
        protected abstract void doUpdate(IProperty newProp);

        /// <summary>
        /// Raises the ValueChanging event.
        /// </summary>
        protected virtual void OnValueChanging(ValueChangingEventArgs e)
        {
            if (ValueChanging != null) { ValueChanging(this, e); }
        }

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // The internal handler runs before public listeners, so anything mirroring the value
            // is updated before outside code reacts.
            if (ValueChangedInternal != null) { ValueChangedInternal(this, e); }
            if (ValueChanged != null) { ValueChanged(this, e); }
        }

        /// <summary>
        /// Remove the internal handler
        /// </summary>
        public virtual void clearEventHandler()
        {
            this.ValueChangedInternal = null;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <returns></returns>
        public string getDescription()
        {
            return this.description;
        }

        /// <summary>
        /// Gets the sorting key.
        /// </summary>
        /// <returns></returns>
        public string getSortingKey()
        {
            // Without an explicit key the name is used with a leading '_', e.g. "Threshold" sorts
            // as "_Threshold", keeping unkeyed properties grouped together.
            if (this.sortingKey != null) { return this.sortingKey; }
            return "_" + this.name;
        }

        public T get()
        {
            return this.value;
        }

        public virtual bool set(T v)
        {
            // Listeners see the old and proposed value before anything changes and may set Cancel.
            var e = new ValueChangingEventArgs(this, this.value, v);
            OnValueChanging(e);
            // Setting an equal value raises no ValueChanged at all; value must be non-null here
            // because Equals is called on it.
            if (e.Cancel == false && value.Equals(v) == false)
            { // we only do set if it is different
                this.value = v;
                OnValueChanged(new ValueChangedEventArgs(this, v, false));
            }
            else if (e.Cancel)
            {
                // A cancelled change still raises ValueChanged, carrying the unchanged value and
                // the cancel flag, so listeners can revert any display that already showed the new
                // value.
                OnValueChanged(new ValueChangedEventArgs(this, this.value, e.Cancel));
            }
            // Returns false only when cancelled; an unchanged value still counts as success.
            return !e.Cancel;
        }

        /// <summary>
        /// This should only be called from the serializer
        /// Updates the value WITHOUT raising the value changed event. This allows the GUI to make sure that things are properly synced without starting a chain reaction
        /// of reload cycles.
        /// </summary>
        internal void tmpSet(T v)
        {
            this.value = v; // no events on purpose
        }

        public string getName()
        {
            return this.name;
        }

        public override string ToString()
        {
            return value.ToString();
        }

        Dictionary<string, string> displayNameOverride; // access via the below methods

        /// <summary>
        /// Gets the display name for value o.
        /// NOTE: This display should be unique for each possible value
        /// </summary>
        public string getDisplayName(object o)
        {
            // Overrides are keyed by the value's ToString, so two values with the same text share
            // one display name; o must not be null.
            string s = o.ToString();
            string result = null;
            if (displayNameOverride == null || !displayNameOverride.TryGetValue(s, out result))
            {
                result = doGetDisplayName(o);
            }
            return result;
        }

        protected virtual string doGetDisplayName(object o)
        {
            return o.ToString();
        }

        /// <summary>
        /// Use for dealing with property properties generated through the 
        /// Util#MapPropertyGridToReflection (since TAG is taken there)
        /// </summary>
        /// <param name="names"></param>
        public void setDisplayNameOverride(Dictionary<string, string> names)
        {
            this.displayNameOverride = names;
        }

        /// <summary>
        /// Checks whether this should be shown given the software version passed.
        /// </summary>
        public bool show(SoftwareVersionType softwareVersion)
        {
            // Compares the enum's underlying integers, so a property with version None is shown
            // for any version whose number is at least None's.
            return (int)softwareVersion >= (int)version;
        }

        protected static SoftwareVersionType parseVersion(string s)
        {
            SoftwareVersionType version = SoftwareVersionType.None;
            // Any unknown or empty text falls back to None, so an unreadable version never stops a
            // profile line from loading.
            if (System.Enum.TryParse<SoftwareVersionType>(s, out version))
            {
                return version;
            }
            return SoftwareVersionType.None;
        }

        public virtual void update(IProperty newProp)
        {
            // A property of a different value type is ignored silently, leaving this one
            // untouched.
            if (newProp is AProperty<T>)
            {
                AProperty<T> property = newProp as AProperty<T>;
                name = property.name;
                description = property.description;
                sortingKey = property.sortingKey;
                version = property.version;
                doUpdate(newProp);
            }
        }
    }
}
