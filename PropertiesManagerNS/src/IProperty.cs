namespace PropertiesManagerNS
{
    /// <summary>
    /// A setting of a profile. The serializer writes every field of this type, and a property read
    /// from disk takes over the definition (name, description, limits) of the one it replaces.
    /// </summary>
    public interface IProperty
    {
        string getName();

        /// <summary>
        /// Copies the definition of newProp onto this property and keeps this property's value.
        /// </summary>
        void update(IProperty newProp);
    }
}
