using System;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// How one source names a modification: its key there, its name and a description.
    /// </summary>
    [Serializable]
    public class ModificationSourceInfo
    {
        public ModificationSourceInfo(string key, string name, ModificationSource source, string description = "")
        {
            Key = key;
            Name = name;
            Source = source;
            Description = description;
        }

        public string Key { get; set; }

        public string Name { get; set; }

        public ModificationSource Source { get; set; }

        public string Description { get; set; }
    }
}
