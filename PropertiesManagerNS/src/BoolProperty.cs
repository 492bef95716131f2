/*
 * Holds a boolean setting with an optional companion object, converting it to and from
 * value¦name¦description¦version. When the object is set, ToString appends its ProfileSerializer
 * form, and parse finds that part between braces and cuts it out before splitting the remaining
 * fields. update copies the metadata, then doUpdate decides whether the object is taken over.
 */
using EnvironmentVariables;
using System;
using PropertiesManagerNS.Serialization;

namespace PropertiesManagerNS
{
    public class BoolProperty : AProperty<bool>
    {
        private object trueObject;

        public BoolProperty(bool v, string name, string description = null, EnvironmentVariables.SoftwareVersionType version = EnvironmentVariables.SoftwareVersionType.None, object trueObject = null, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            this.trueObject = trueObject;
        }

        internal static BoolProperty parse(string line)
        {
            try
            {
                var objectStart = line.IndexOf('{');
                var objectEnd = line.LastIndexOf('}');
                object o = null;
                if (objectStart >= 0 && objectEnd >= 0)
                {
                    var serializedPart = line.Substring(objectStart, objectEnd - objectStart + 1);
                    o = ProfileSerializer.deserialize(serializedPart);
                    // Removes the braced part and the ¦ just before it, so "true¦Flag¦¦None¦{...}"
                    // becomes "true¦Flag¦¦None".
                    line = line.Substring(0, objectStart - 1);
                }
                string[] split = line.Split('¦');
                var version = parseVersion(split[3]);
                BoolProperty sp = new BoolProperty(bool.Parse(split[0]), split[1], string.IsNullOrEmpty(split[2]) ? null : split[2], version, o);
                return sp;
            }
            catch (Exception)
            {
                // Too few fields, a value bool.Parse rejects, or a failing deserialization all
                // yield null.
                return null;
            }
        }

        public override string ToString()
        {
            string s = value + "¦" + name + "¦" + description + "¦" + version;
            if (trueObject != null)
            {
                s = s + "¦" + ProfileSerializer.serialize(trueObject, "");
            }
            return s;
        }

        public object GetTrueObject()
        {
            return trueObject;
        }

        public void setTrueObject(object o)
        {
            this.trueObject = o;
        }

        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is BoolProperty)
            {
                BoolProperty bp = (BoolProperty)newProp;
                // The incoming object replaces the current one only when exactly one of them is
                // null or their runtime types differ; an object of the same type is kept.
                if ((this.trueObject == null && bp.trueObject != null) ||
                    (this.trueObject != null && bp.trueObject == null) ||
                    (this.trueObject != null && bp.trueObject != null && !this.trueObject.GetType().Equals(bp.trueObject.GetType())))
                    this.trueObject = ((BoolProperty)newProp).trueObject;
            }
        }
    }
}
