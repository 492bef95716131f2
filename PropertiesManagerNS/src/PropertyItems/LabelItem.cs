/*
 * LabelItem stands in for an ObjectProperty with an empty label. It builds a nested
 * PropertiesCollection from the property's value and forwards that collection's changes to the
 * parent collection. The item is visible if the property is shown in the version or, when
 * sub-collections are enabled, any nested item is visible. Being enabled follows the property
 * alone.
 */
using System;
using System.Windows.Forms;
using EnvironmentVariables;
namespace PropertiesManagerNS.PropertyItems
{
    internal class LabelItem : AbstractPropertyItem, ISubCollectionAble
    {
        private Label l;
        private PropertiesCollection c;

        private ObjectProperty prop;

        private Boolean _showSubCollections = true;
        /// <summary>
        /// Create a new object Item
        /// </summary>
        /// <param name="o">the property that stores the value</param>
        /// <param name="parent">the parent properties collection</param>
        /// <param name="softwareVersion">the SOFTWARE_VERSION of this instance</param>
        public LabelItem(ObjectProperty o, PropertiesCollection parent, SoftwareVersionType softwareVersion, Boolean editable, Boolean showSubCollections, String sortingKey) : base(null, softwareVersion, editable, sortingKey)
        {
            // The nested collection shares this item's software version and editability.
            this.c = new PropertiesCollection(softwareVersion, "", "", editable);
            this.l = new Label();
            this.l.Text = "";
            this.prop = o;
            this._showSubCollections = showSubCollections;

            // The subscription is made before parse fills the collection, so ValueChanged raised
            // during filling already reaches the parent.
            c.ValueChanged += parent.subCollectionChanged;
            PropertiesCollection.parse(o.get(), this.c); //sets the collection from the value
        }


        public override Control getControlElement()
        {
            return l;
        }

        public override Object get()
        {
            // Only the constructor sets the label text, to empty.
            return l.Text;
        }

        public PropertiesCollection getChoice()
        {
            return c;
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            Boolean showMainProp = prop.show(softwareVersion);
            // When the property itself is shown, nested items are not consulted. When it is hidden
            // and showSubCollections is false, the result is false.
            if (!showMainProp && _showSubCollections)
            {
                //default is not visible
                showMainProp = false;
                PropertiesCollection ary = getChoice();
                if (ary != null)
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, AbstractPropertyItem> entry in ary)
                    {
                        // Once showMainProp is true, || skips calling visible on the remaining
                        // entries.
                        showMainProp = showMainProp || entry.Value.visible(softwareVersion);
                    }
                }    
            }
            return showMainProp;
        }

        /// <summary>
        /// enabled if the property is shown in the software version
        /// </summary>
        /// <param name="softwareVersion"></param>
        /// <returns></returns>
        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }

        /// <summary>
        /// The null check on l makes repeated calls do nothing.
        /// </summary>
        public override void Dispose()
        {
            if (l != null)
            {
                l.Dispose();
                l = null;
                prop.clearEventHandler();
                
            }
        }
    }
}
