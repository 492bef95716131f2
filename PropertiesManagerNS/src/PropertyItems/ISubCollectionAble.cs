namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// An item that carries nested settings for its current value, shown beneath it.
    /// </summary>
    public interface ISubCollectionAble
    {
        /// <summary>
        /// The nested settings of the current value, or null when it has none.
        /// </summary>
        PropertiesCollection getChoice();
    }
}
