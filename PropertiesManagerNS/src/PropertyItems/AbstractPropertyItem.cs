using PropertiesManagerNS.GUIElements;
using EnvironmentVariables;
using System;
using System.Windows.Forms;

namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// Base for every row of the settings panel: each item supplies its control, its current value,
    /// and whether it shows for a given software version.
    /// </summary>
    public abstract class AbstractPropertyItem : IDisposable
    {
        private PropertiesPanel parent;
        protected SoftwareVersionType SOFTWAREVERSION;
        private string sortingKey;
        private string description;
        public abstract Control getControlElement();
        public abstract Object get();
        public abstract Boolean visible(SoftwareVersionType softwareVersion);
        public abstract void Dispose();
        protected Boolean editable = true;

        /// <summary>
        /// Create a new Item for the PropertiesPanel
        /// </summary>
        /// <param name="description">The description of the item</param>
        /// <param name="softwareVersion">The software version in which this item should be visible</param>
        /// <param name="editable">decided whether item is editable or not</param>
        /// <param name="sortingKey">the key used to sort the item</param>
        public AbstractPropertyItem(String description, SoftwareVersionType softwareVersion, Boolean editable, String sortingKey)
        {
            this.description = description;
            this.editable = editable;
            this.sortingKey = sortingKey;
            SOFTWAREVERSION = softwareVersion;
        }

        /// <summary>
        /// The panel that shows this item; until set, updateParent does nothing.
        /// </summary>
        public void setView(PropertiesPanel parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Asks the owning panel to rebuild, so a change in one item can show or hide others.
        /// </summary>
        protected void updateParent()
        {
            if (parent != null)
            {
                parent.rebuild();
            }
        }

        public String getDescription()
        {
            return description;
        }

        public String getSortingKey()
        {
            return sortingKey;
        }

        /// <summary>
        /// determines if item is selectable/enabled
        /// </summary>
        /// <param name="softwareVersion">the current software version</param>
        /// <returns>whether item is enabled</returns>
        public virtual Boolean enabled(SoftwareVersionType softwareVersion)
        {
            return visible(softwareVersion);
        }

        /// <summary>
        /// Uses the value's own text form, so get() must not return null here.
        /// </summary>
        public override string ToString()
        {
            return get().ToString();
        }
    }
}
