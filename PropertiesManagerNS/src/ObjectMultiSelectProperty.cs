/*
 * ObjectMultiSelectProperty is a multi-select variant whose value is an Object[] of selected
 * items. Its choices hold the union of that selection and any supplied choices. It serializes as a
 * VALUES block followed by name, description, version and a CHOICES block. parse reads both blocks
 * with the inherited compileChoicesString.
 */
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;
using System;
using System.Collections.Generic;
namespace PropertiesManagerNS
{
    public class ObjectMultiSelectProperty : ChoiceProperty
    {
        /// <summary>
        /// This hides the base event. Handlers attached through an ObjectMultiSelectProperty
        /// reference go here, and only this class's updateChoices raises it.
        /// </summary>
        public new event EventHandler choicesChanged;
        
        /// <summary>
        /// Null is passed up so the base adds only the selection. The list is then cleared and
        /// rebuilt from a HashSet, which drops duplicates by Equals/GetHashCode. HashSet
        /// enumeration order, not insertion order, decides the final order. A null selection
        /// becomes an empty array.
        /// </summary>
        public ObjectMultiSelectProperty(Object[] selection, String name, String description = null, Object[] choices = null, SoftwareVersionType version = SoftwareVersionType.Any, String sortingKey = null) : base(selection, name, description, null, version, sortingKey)
        {
            if (selection == null)
            {
                set(new Object[0]);
            }
            this.choices.Clear();
            HashSet<Object> list = new HashSet<Object>();
            if (selection != null)
            {
                foreach (Object o in selection)
                {
                    list.Add(o);
                }
            }
            
            if (choices != null)
            {
                foreach (Object o in choices)
                {
                    list.Add(o);
                }
            }
            this.choices.AddRange(list);
        }

        public override Boolean set(Object v)
        {
            return base.set(v);
        }

        /// <summary>
        /// The selected values.
        /// </summary>
        public new Object[] get()
        {
            return (Object[])base.get();
        }

        /// <summary>
        /// This hides rather than overrides the base method. A call through a ChoiceProperty
        /// reference runs the base version, which raises the base event instead of this one.
        /// </summary>
        public virtual void updateChoices()
        {
            Object[] values = (Object[])value;

            if (this.choices == null)
            {
                this.choices = new List<Object>();
            }

            for (int i = 0; i < values.Length; i++)
            {
                if (!choices.Contains(values[i]))
                {
                    choices.Add(values[i]);
                }
            }

            if (choicesChanged != null)
            {
                choicesChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Also drops the hidden event's handlers, which base.clearEventHandler cannot reach.
        /// </summary>
        public override void clearEventHandler()
        {
            base.clearEventHandler();
            choicesChanged = null;
        }

        public virtual Object[] Selected
        {
            get
            {
                return (Object[])get();
            }
            
            set
            {
                set(value);
            }
        }

        internal static new ObjectMultiSelectProperty parse(String line)
        {
            try
            {
                int stop = findStart(line);

                string entry1 = line.Substring(stop + 1);
                
                String[] split = entry1.Split(AProperty<object>.DELIMITER);
                
                //version = v
                SoftwareVersionType ver = AProperty<object>.parseVersion(split[2]);

                // The substring runs to the end of the line, but findChoices stops at the brace
                // matching VALUES{, so only the selection is read.
                String valuesString = line.Substring(line.LastIndexOf("VALUES{"));

                List<Object> val = compileChoicesString(valuesString);

                String schemastring = line.Substring(line.LastIndexOf("CHOICES{"));
                List<Object> l = compileChoicesString(schemastring);

                // The sorting key is not stored in the line and is restored as null.
                return new ObjectMultiSelectProperty(val.ToArray(), split[0], (String.IsNullOrEmpty(split[1])) ? null : split[1], l.ToArray(), ver);
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Unlike the base ToString, every choice is written, including the selected ones.
        /// </summary>
        public override string ToString()
        {
            String rtn = String.Concat("VALUES", ProfileSerializer.OPENING);

            foreach (Object o in (Object[])value)
            {
                rtn += ProfileSerializer.serialize(o);
            }

            rtn = rtn + ProfileSerializer.CLOSING + DELIMITER + name + DELIMITER + description + DELIMITER + version + DELIMITER + "CHOICES" + ProfileSerializer.OPENING;
            foreach (Object o in choices)
            {
                rtn += ProfileSerializer.serialize(o);
            }
            rtn += ProfileSerializer.CLOSING;
            return rtn;
        }
    }
}
