/*
 * Holds an int setting with optional bounds in the form value¦name¦description¦version¦min¦max,
 * where a null bound is an empty field. For example, "5¦Count¦¦None¦0¦" parses to min 0 and max
 * null.
 */
using System;
namespace PropertiesManagerNS
{
    public class IntProperty : AProperty<int>
    {
        public Nullable<int> min = null;
        public Nullable<int> max = null;

        public IntProperty(int v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, Nullable<int> min = null, Nullable<int> max = null, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            this.min = min;
            this.max = max;
        }

        internal static IntProperty parse(string line)
        {
            try
            {
                string[] split = line.Split('¦');
                var version = parseVersion(split[3]);
                // Empty bound fields map back to null. A non-numeric field makes int.Parse throw,
                // and parse then returns null.
                Nullable<int> min = string.IsNullOrEmpty(split[4]) ? (Nullable<int>)null : int.Parse(split[4]);
                Nullable<int> max = string.IsNullOrEmpty(split[5]) ? (Nullable<int>)null : int.Parse(split[5]);
                IntProperty sp = new IntProperty(int.Parse(split[0]), split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], version, min, max, null);
                return sp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override string ToString()
        {
            return value + "¦" + name + "¦" + description + "¦" + version + "¦" + min + "¦" + max;
        }

        /// <summary>
        /// Takes only min and max from the incoming property; its value is not copied.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is IntProperty)
            {
                this.min = ((IntProperty)newProp).min;
                this.max = ((IntProperty)newProp).max;
            }
        }
    }
}
