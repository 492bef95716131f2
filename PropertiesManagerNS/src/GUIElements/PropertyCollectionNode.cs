/*
 * Tree node for one PropertiesCollection, showing the collection's display name and ordering nodes
 * by the collection's grouping key.
 */
using System;
using System.Drawing;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    public class PropertyCollectionNode : RadTreeNode, IComparable<PropertyCollectionNode>
    {

        PropertiesCollection collection;
        public PropertyCollectionNode(string name, PropertiesCollection collection)
        {
            Text = collection.getDisplayName();
            this.collection = collection;
        }
        public PropertiesCollection getCollection()
        {
            return collection;
        }

        /// <summary>
        /// Orders nodes by comparing grouping keys as strings, so nodes with equal keys compare as
        /// 0.
        /// </summary>
        public int CompareTo(PropertyCollectionNode b)
        {
            return collection.getGroupingKey().CompareTo( b.collection.getGroupingKey());
        }

        /// <summary>
        /// Hides the base Enabled so that a change also sets the text colour: black when enabled,
        /// gray when disabled.
        /// </summary>
        public new bool Enabled { get {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                if (value)
                    ForeColor = Color.Black;
                else ForeColor = Color.Gray;
            }
        }

        public string GroupingKey
        {
            get { return collection.getGroupingKey(); }
        }
    }
}
