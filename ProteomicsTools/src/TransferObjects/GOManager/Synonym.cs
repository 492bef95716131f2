/*
 * Holds a GO synonym's name, scope and optional custom type, all set in the constructor; the
 * private setters are not called anywhere in the class, so the values do not change after
 * construction.
 */
namespace ProteomicsTools.TransferObjects.GOManager
{
    public class Synonym
    {
        private string name;
        private GOSynonymScope scope;
        private string customType;

        /// <summary>
        /// customType stays null when the argument is omitted.
        /// </summary>
        public Synonym(string name, GOSynonymScope scope, string customType = null)
        {
            this.name = name;
            this.scope = scope;
            this.customType = customType;
        }

        public string Name
        {
            get
            {
                return name;
            }

            private set
            {
                name = value;
            }
        }

        public GOSynonymScope Scope
        {
            get
            {
                return scope;
            }

            private set
            {
                scope = value;
            }
        }

        public string CustomType
        {
            get
            {
                return customType;
            }

            private set
            {
                customType = value;
            }
        }
    }
}
