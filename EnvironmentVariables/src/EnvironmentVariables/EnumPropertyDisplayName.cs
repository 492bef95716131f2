using System;
using System.Reflection;

namespace EnvironmentVariables
{
    /// <summary>
    /// Gives an enum member the name and description that the GUI shows for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumPropertyDisplayName : Attribute
    {
        public string DisplayName { get; private set; }
        public string Description { get; private set; }

        public EnumPropertyDisplayName(string displayName, string description)
        {
            this.DisplayName = displayName;
            this.Description = description;
        }

        /// <summary>
        /// The display name of the member, or its plain name when it has none. Where several names
        /// share the value, the one that carries a display name is taken.
        /// </summary>
        public static string GetDisplayName(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                EnumPropertyDisplayName attribute = (EnumPropertyDisplayName)GetCustomAttribute(field, typeof(EnumPropertyDisplayName));
                if (attribute != null && field.GetValue(null).Equals(value))
                {
                    return attribute.DisplayName;
                }
            }
            return value.ToString();
        }
    }
}
