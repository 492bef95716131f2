/*
 * Holds an enum value and the values offered for it, either the ones given or every distinct value
 * of the enum's type. The text form starts with the type's assembly-qualified name, so parse can
 * find the type with Type.GetType and rebuild the value with Enum.Parse.
 */
using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PropertiesManagerNS
{
    /// <summary>
    /// This is a bit weird
    /// </summary>
    public class EnumProperty : AProperty<object>
    {
        private List<object> choices = new List<object>();

        public EnumProperty(object v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, object[] limitchoices = null, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            // Given choices are copied in order as they are. Otherwise v must be non-null so its
            // type can be enumerated, and Distinct drops the repeats Enum.GetValues returns when
            // several names share one numeric value.
            if (limitchoices != null)
            {
                foreach (object o in limitchoices)
                {
                    choices.Add(o);
                }
            }
            else
            {
                // add all enums to list
                foreach (object o in Enum.GetValues(v.GetType()).Cast<object>().Distinct())
                {
                    choices.Add(o);
                }
            }
        }

        public List<object> getChoices()
        {
            return choices;
        }

        public override void update(IProperty newProp)
        {
            base.update(newProp);
            if (newProp is EnumProperty)
            {
                var otherProperties = (EnumProperty)newProp;
                // Copies the incoming choices into a new list, so the two properties do not share
                // one list afterwards.
                this.choices = new List<object>(otherProperties.getChoices());
            }
        }

        /// <summary>
        /// Unlike the other parsers this has no catch, so an unknown type name or value surfaces as
        /// an exception. A parsed property lists every value of the type, because limited choices
        /// are not in the text form.
        /// </summary>
        internal static EnumProperty parse(string line)
        {
            string[] split = line.Split('¦');
            Type type = Type.GetType(split[0], false, false);
            string enumvalue = split[1];
            object v = Enum.Parse(type, enumvalue);
            string name = split[2];
            string description = string.IsNullOrEmpty(split[3]) ? null : split[3];
            var version = parseVersion(split[4]);
            return new EnumProperty(v, name, description, version);
        }

        protected override string doGetDisplayName(object o)
        {
            return EnumPropertyDisplayName.GetDisplayName((Enum)o);
        }

        protected override void doUpdate(IProperty newProp)
        {
        }

        public override string ToString()
        {
            return this.value.GetType().AssemblyQualifiedName + "¦" + this.value.ToString() + "¦" + name + "¦" + description + "¦" + version;
        }
    }
}
