using System;
using System.Reflection;

namespace QualityControl.Enums
{
    /// <summary>
    /// Marks a QC key that was replaced by another member: files that still name the old key are
    /// read as the new one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DepricatedQCKey : Attribute
    {
        private readonly string newKey;
        private readonly Type enumType;

        public DepricatedQCKey(string newKey, Type enumType)
        {
            this.newKey = newKey;
            this.enumType = enumType;
        }

        /// <summary>
        /// The member that replaces the given key, or the key itself when it is not deprecated.
        /// </summary>
        public static Enum GetEnumKey(Enum key)
        {
            FieldInfo field = key.GetType().GetField(key.ToString());
            DepricatedQCKey deprecated = field == null ? null : (DepricatedQCKey)GetCustomAttribute(field, typeof(DepricatedQCKey));
            if (deprecated != null)
            {
                return (Enum)Enum.Parse(deprecated.enumType, deprecated.newKey);
            }
            return key;
        }
    }
}
