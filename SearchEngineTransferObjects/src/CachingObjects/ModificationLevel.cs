/*
 * Declares a two-value enum, none or any, for the caching objects.
 */
namespace SearchEngine_TransferObjects.CachingObjects
{
    public enum ModificationLevel
    {
        none, any
    }
}
