/*
 * Holds an ordered list of named property items, filled either by the typed addProperty overloads
 * or by parse, which walks an object's fields by reflection and hands each IProperty to the
 * matching overload. Each add wraps the property in a UI item carrying this collection's software
 * version and editable flag. It also hooks the property's internal change event, so any change
 * re-raises ValueChanged here, and nested collections forward their changes through
 * subCollectionChanged. The same list feeds isEmpty, enumeration and two recursive renderers: one
 * builds AsciiPrintTree nodes and one a plain text dump. Both skip hidden items and descend into
 * the sub-collection an item currently selects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CustomDataStructures;
using EnvironmentVariables;
using PropertiesManagerNS.PropertyItems;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Enumerating yields boxed KeyValuePair&lt;string, AbstractPropertyItem&gt; entries, so a
    /// foreach over a collection must declare that element type to get the cast.
    /// </summary>
    public class PropertiesCollection : IEnumerable
    {
        /// <summary>
        /// Kept as a list, not a dictionary: entries stay in the order they were added, and two
        /// properties with the same name are both kept.
        /// </summary>
        private List<KeyValuePair<string, AbstractPropertyItem>> properties = new List<KeyValuePair<string, AbstractPropertyItem>>();
        /// <summary>
        /// Version handed to every item created here and used by both renderers to decide
        /// visibility; isEmpty takes its version as an argument instead.
        /// </summary>
        private SoftwareVersionType SOFTWAREVERSION = SoftwareVersionType.UNKOWN;
        /// <summary>
        /// Copied into each item, where a user edit is accepted only if this is true or the version
        /// is QC.
        /// </summary>
        private bool editable = true;

        private string displayName = "";
        private string groupingKey = "";

        /// <summary>
        /// Fires, if an contained value is changed by the user
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;



        public PropertiesCollection(SoftwareVersionType softwareVersion, string displayName, string groupingKey, bool editable)
        {
            this.SOFTWAREVERSION = softwareVersion;           
            this.editable = editable;

            // A null or empty grouping key falls back to the display name, e.g. ("Camera", "")
            // gives a grouping key of "Camera".
            if (string.IsNullOrEmpty(groupingKey))
            {
                groupingKey = displayName;
            }
            this.groupingKey = groupingKey;
            this.displayName = displayName;
        }

        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // The null check avoids a NullReferenceException when nothing has subscribed.
            if (ValueChanged != null)
                ValueChanged(this, e);
        }

        public string getDisplayName()
        {
            return displayName;
        }

        public string getGroupingKey()
        {
            return groupingKey;
        }

        public int Count()
        {
            return properties.Count;
        }

        /// <summary>
        /// Every add method follows one sequence: clear the property's handlers, subscribe
        /// value_ValueChanged so its changes re-raise ValueChanged on this collection, wrap it in
        /// the matching item with this collection's version and editable flag, and append it under
        /// the property's name. The clear comes before the item is built; BooleanPropertyItem's
        /// constructor subscribes to ValueChangedInternal itself, and that subscription lands after
        /// the clear.
        /// </summary>
        internal StringPropertyItem addProperty(ref StringProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            StringPropertyItem item = new StringPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        internal StringAutofillPropertyItem addProperty(ref StringAutoFillProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            StringAutofillPropertyItem item = new StringAutofillPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        internal DirectoryPropertyItem addProperty(ref DirectoryProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            DirectoryPropertyItem item = new DirectoryPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        internal DoublePropertyItem addProperty(ref DoubleProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            DoublePropertyItem item = new DoublePropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        internal IntPropertyItem addProperty(ref IntProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            IntPropertyItem item = new IntPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        /// <summary>
        /// The Boolean item also receives this collection as parent, so the sub-collection it
        /// builds for its true object can forward changes to subCollectionChanged.
        /// </summary>
        internal BooleanPropertyItem addProperty(ref BoolProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            BooleanPropertyItem item = new BooleanPropertyItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }


        /// <summary>
        /// Counts items visible for the given version, not the stored one; a collection with no
        /// items, or with only hidden ones, is empty.
        /// </summary>
        public bool isEmpty(SoftwareVersionType version)
        {
            int count = 0;
            foreach (KeyValuePair<string, AbstractPropertyItem> pair in properties)
            {
                count += pair.Value.visible(version) ? 1 : 0;
            }
            return count == 0;
        }

        /// <summary>
        /// showSubCollection is passed straight to the item; parse always passes true.
        /// </summary>
        internal MultipleChoiceItem addProperty(ref ChoiceProperty value, bool showSubCollection)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            MultipleChoiceItem item = new MultipleChoiceItem(ref value, this, SOFTWAREVERSION, editable, showSubCollection, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        /// <summary>
        /// Takes this collection as parent, like the Boolean and choice items.
        /// </summary>
        internal MultiSelectObjectCheckboxItem addProperty(ref ObjectMultiSelectProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            MultiSelectObjectCheckboxItem item = new MultiSelectObjectCheckboxItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));

            return item;
        }

        internal ParsingRulePropertyItem addProperty(ref StringParsingRuleProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            ParsingRulePropertyItem item = new ParsingRulePropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        /// <summary>
        /// String choices and enums use the same MultipleChoiceItem as ChoiceProperty, through the
        /// constructor that takes no showSubCollection flag.
        /// </summary>
        internal MultipleChoiceItem addProperty(ref StringChoiceProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            MultipleChoiceItem item = new MultipleChoiceItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        internal MultipleChoiceItem addProperty(ref EnumProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            MultipleChoiceItem item = new MultipleChoiceItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(value.getName(), item));
            return item;
        }

        /// <summary>
        /// Object properties become a LabelItem and, unlike the addProperty overloads, the item is
        /// not returned.
        /// </summary>
        internal void addObject(ObjectProperty o, bool showSubCollection)
        {
            o.clearEventHandler();
            o.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            LabelItem item = new LabelItem(o, this, SOFTWAREVERSION, editable, showSubCollection, o.getSortingKey());
            properties.Add(new KeyValuePair<string, AbstractPropertyItem>(o.getName(), item));
        }

        /// <summary>
        /// Concatenates the text of each top-level entry in insertion order; hidden entries
        /// contribute an empty string, so a collection with nothing visible gives "".
        /// </summary>
        public string makeCollectionString()
        {
            StringBuilder b = new StringBuilder();
            AbstractPropertyItem item;
            foreach (KeyValuePair<string, AbstractPropertyItem> pair in properties)
            {
                item = pair.Value;
                b.Append(makePropertyItemString(pair.Key, item, 0));
            }
            return b.ToString();
        }

        /// <summary>
        /// Returns one tree per top-level entry that buildPropertyItemSubNodes keeps; entries that
        /// come back null are dropped, so the list can be shorter than Count() or empty.
        /// </summary>
        internal List<AsciiPrintTree> buildVisibleSubNodes()
        {
            List<AsciiPrintTree> allNodes = new List<AsciiPrintTree>();
            AbstractPropertyItem item;
            AsciiPrintTree subTree;
            foreach (KeyValuePair<string, AbstractPropertyItem> pair in properties)
            {
                item = pair.Value;
                subTree = buildPropertyItemSubNodes(pair.Key, item);
                if (subTree != null)
                {
                    allNodes.Add(subTree);
                }
            }
            return allNodes;
        }

        /// <summary>
        /// Does not build a node if item's corresponding component is not visible
        /// </summary>
        /// <param name="name">item's grid lable</param>
        /// <param name="item">item</param>
        /// <returns></returns>
        private AsciiPrintTree buildPropertyItemSubNodes(string name, AbstractPropertyItem item)
        {
            bool hasChild = false;
            bool itemVisible = false;
            // The rule reduces to this: an ordinary item is shown when visible for
            // SOFTWAREVERSION; a MultipleChoiceItem is shown only when visible and offering more
            // than one choice. For a visible MultipleChoiceItem with countCoices() = 1 the
            // expression gives (true || false) && (false || false) = false; a hidden ordinary item
            // never enters the block and stays false.
            if (item.visible(SOFTWAREVERSION) || item is MultipleChoiceItem)
            {
                itemVisible = (item.visible(SOFTWAREVERSION) || (!(item is MultipleChoiceItem))) && ((!(item is MultipleChoiceItem)) || ((MultipleChoiceItem)item).countCoices() > 1);
                //item.visible() - don't show
                //item is MultipleChoiceItem - don't show if first branch fails
                //((MultipleChoiceItem)item).countCoices() > 1 - show if first brance succeeds
            }
            string text;
            AsciiPrintTree newNode;
            // Multi-select items show only their name, with one child node per selectable object
            // carrying its selected flag; every other item shows the name, a colon and a tab, then
            // item.ToString().
            if (item is MultiSelectObjectCheckboxItem)
            {
                text = name; // *Name is displayed only*
                newNode = new AsciiPrintTree(text);

                List<Tuple<object, bool>> sset = ((MultiSelectObjectCheckboxItem)item).getSelectionChoiceSet();
                foreach (Tuple<object, bool> tup in sset)
                {
                    newNode.Nodes.Add(new AsciiPrintTree(tup.Item1.ToString(), tup.Item2));
                }
            }
            else
            {
                text = name + ":\t" + item.ToString();
                newNode = new AsciiPrintTree(text);
            }
            
            // Only items implementing ISubCollectionAble can nest a collection, and getChoice
            // returns the one for the item's current value, or null when there is none.
            PropertiesCollection choice = null;
            if (item is ISubCollectionAble)
            {
                choice = ((ISubCollectionAble)item).getChoice();
            }

            // With a sub-collection, the node is kept only if at least one nested entry is kept,
            // and the item's own visibility is not consulted; checkbox children of a multi-select
            // item do not count. Nested entries are judged against this instance's SOFTWAREVERSION
            // because the recursion stays on this object. Without a sub-collection the node is
            // kept exactly when itemVisible is true.
            if (choice != null)
            {
                AsciiPrintTree subNode;
                foreach (KeyValuePair<string, AbstractPropertyItem> pair in choice)
                {
                    subNode = buildPropertyItemSubNodes(pair.Key, pair.Value);
                    if (subNode != null)
                    {
                        newNode.Nodes.Add(subNode);
                        hasChild = true;
                    }
                }
            }
            else
            {
                hasChild = itemVisible;
            }

            if (hasChild)
            {
                return newNode;
            }

            // Null tells the caller to leave this node out entirely.
            return null;
        }

        /// <summary>
        /// Does not print out item if item's corresponding component is not visible
        /// </summary>
        /// <param name="name">item's grid lable</param>
        /// <param name="item">item</param>
        /// <param name="level">parent level + 1</param>
        /// <returns></returns>
        private string makePropertyItemString(string name, AbstractPropertyItem item, int level)
        {
            bool hasChild = false;
            bool itemVisible = false;
            StringBuilder builder = new StringBuilder();
            if (item.visible(SOFTWAREVERSION) || item is MultipleChoiceItem)
            {
                itemVisible = (item.visible(SOFTWAREVERSION) || (!(item is MultipleChoiceItem))) && ((!(item is MultipleChoiceItem)) || ((MultipleChoiceItem)item).countCoices() > 1);
                //item.visible() - don't show
                //item is MultipleChoiceItem - don't show if first branch fails
                //((MultipleChoiceItem)item).countCoices() > 1 - show if first brance succeeds
            }
            // The line is built before the keep-or-drop decision and is thrown away below when
            // hasChild ends up false.
            string text = name + ": " + item.ToString();
            builder.Append(text);
            builder.Append(System.Environment.NewLine);

            PropertiesCollection choice = null;
            if (item is ISubCollectionAble)
            {
                choice = ((ISubCollectionAble)item).getChoice();
            }

            // Same keep-or-drop rule as buildPropertyItemSubNodes: non-empty text from any nested
            // entry keeps this line and its nested lines, whatever the item's own visibility.
            if (choice != null)
            {
                string subText = "";
                foreach (KeyValuePair<string, AbstractPropertyItem> pair in choice)
                {
                    subText += makePropertyItemString(pair.Key, pair.Value, level + 1);
                }
                if (!string.IsNullOrEmpty(subText))
                {
                    hasChild = true;
                    builder.Append(subText);
                }
            }
            else
            {
                hasChild = itemVisible;
            }

            if (hasChild)
            {
                return builder.ToString();
            }

            // An empty string means the item and all its nested entries are hidden.
            return "";
        }

        public void dispose()
        {
        }


        /// <summary>
        /// Parses all fields implementing IProperty by reflection
        /// </summary>
        /// <param name="o">object to be parsed</param>
        /// <param name="c">instance to stor parsed properties</param>
        public static void parse(object o, PropertiesCollection c)
        {
            // Instance fields of every accessibility are read; static fields are not, and C#
            // properties are not fields, so they are not picked up either.
            Type type = o.GetType();
            var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (var f in fields)
            {
                // Any exception from reading or adding a field is swallowed, so that field is left
                // out and the remaining fields are still parsed.
                try
                {
                    object x = f.GetValue(o);
                    // Null fields and values that are not IProperty are skipped. The type tests
                    // run in a fixed order and the first match wins, so a value matching several
                    // tests goes to the earliest one; moving or inserting a case changes which
                    // overload handles it.
                    if (x is IProperty)
                    {
                        if (x is DirectoryProperty)
                        {
                            DirectoryProperty y = (DirectoryProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is StringParsingRuleProperty)
                        {
                            StringParsingRuleProperty y = (StringParsingRuleProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is StringAutoFillProperty)
                        {
                            StringAutoFillProperty y = (StringAutoFillProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is StringProperty)
                        {
                            StringProperty y = (StringProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is DoubleProperty)
                        {
                            DoubleProperty y = (DoubleProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is IntProperty)
                        {
                            IntProperty y = (IntProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is BoolProperty)
                        {
                            BoolProperty y = (BoolProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is ObjectProperty)
                        {
                            ObjectProperty y = (ObjectProperty)x;
                            // Object properties go through addObject with sub-collections shown,
                            // and ChoiceProperty below also gets showSubCollection true.
                            c.addObject(y, true);
                        }
                        else if (x is ObjectMultiSelectProperty)
                        {
                            ObjectMultiSelectProperty y = (ObjectMultiSelectProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is ChoiceProperty)
                        {
                            ChoiceProperty y = (ChoiceProperty)x;
                            c.addProperty(ref y,true);
                        }
                        else if (x is EnumProperty)
                        {
                            EnumProperty y = (EnumProperty)x;
                            c.addProperty(ref y);
                        }
                        else if (x is StringChoiceProperty)
                        {
                            StringChoiceProperty y = (StringChoiceProperty)x;
                            c.addProperty(ref y);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Walks the live list, so adding entries during enumeration makes List's enumerator
            // throw InvalidOperationException.
            foreach (KeyValuePair<string, AbstractPropertyItem> entry in properties)
                yield return entry;
        }

        /// <summary>
        /// Relay for every contained property's internal change event; the original sender is
        /// dropped and this collection becomes the sender.
        /// </summary>
        private void value_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            OnValueChanged(e);
        }

        /// <summary>
        /// Public so that nested collections built by items can attach it to their ValueChanged,
        /// which lets a change deep in the tree surface on the outermost collection.
        /// </summary>
        public void subCollectionChanged(object sender, ValueChangedEventArgs e)
        {
            OnValueChanged(e);
        }
    }
}
