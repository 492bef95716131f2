/*
 * Base for modification filters in which the user picks modification names from an autocomplete
 * list. Construction fills that list from the ModificationManager singleton, either immediately or
 * once the instance is created. After that, each DBChanged event replaces the choices with the
 * names it carries.
 */
using EnvironmentVariables;
using ModificationDesigner;
using PropertiesManagerNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProcessLayer.AnalysisProperties.ModificationFilters
{
    public abstract class ALibraryPeptideModificationFilter : IStringAutoFillTextFilters
    {
        public abstract string getFilterKey();
        protected StringAutoFillProperty modificationFilter = new StringAutoFillProperty(string.Empty, "Select Modifications:", "", "Type here to specify the modification name (e.g. Oxidation (M))...");

        public ALibraryPeptideModificationFilter()
        {
            this.updateChoices();
        }

        /// <summary>
        /// Either path ends in ModificationManager_InstanceCreated, which sets the choices and
        /// subscribes to DBChanged.
        /// </summary>
        public void updateChoices()
        {
            if (ModificationManager.HasInstanceBeenCreatedYet)
            {
                this.ModificationManager_InstanceCreated(ModificationManager.getInstance(), ModificationManager.getInstance());
            }
            else
            {
                ModificationManager.InstanceCreated += ModificationManager_InstanceCreated;
            }
        }
        private void ModificationManager_InstanceCreated(object sender, ModificationManager e)
        {
            this.modificationFilter.setPossibleChoices(e.getAllModificationNames());
            e.DBChanged += E_DBChanged;
        }
        private void E_DBChanged(object sender, string[] e)
        {
            this.modificationFilter.setPossibleChoices(e);
        }
        /// <summary>
        /// Splits the stored text on the property's own delimiter, so text holding two names joined
        /// by that delimiter yields a two-element list, and an empty selection yields one empty
        /// entry.
        /// </summary>
        public List<string> getSelectedChoices()
        {
            string selected = modificationFilter.get();
            return selected.Split(this.modificationFilter.getDelimiter()).ToList();
        }
    }
}
