using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GuiTemplates;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    /// <summary>
    /// Lists the saved schemas (the .prop files of one profile type in its schemas directory) and
    /// lets the user choose, create, save, save as and delete them. Choosing a schema loads it
    /// from disk and raises SelectionChanged with the loaded profile. Locked schemas are grey and
    /// can only be saved under a new name.
    /// </summary>
    public class PropertiesSchemaPanel : SplitPanelTemplate
    {
        /// <summary>
        /// Schema names become file names, so only word characters, spaces, '-' and brackets are
        /// accepted.
        /// </summary>
        private static readonly Regex SCHEMANAME = new Regex(@"[\w\- ()]+");

        private AbstractPropertiesProfile profile;
        private bool readonlyMode;
        private string defaultSchemaName;

        private GroupBoxTemplate groupBox = new GroupBoxTemplate("Schemas", true);
        private RadTreeView schemaTree = new RadTreeView();
        private FlowLayoutPanel linkPanel = new FlowLayoutPanel();
        private LinkLabelTemplate newLink = new LinkLabelTemplate("New...");
        private LinkLabelTemplate saveLink = new LinkLabelTemplate("Save");
        private LinkLabelTemplate saveAsLink = new LinkLabelTemplate("Save As...");
        private LinkLabelTemplate deleteLink = new LinkLabelTemplate("Delete");

        /// <summary>
        /// Set while the tree is filled or selected from code, so that no unsaved-changes question
        /// is asked and no schema is loaded.
        /// </summary>
        private bool syncing = false;

        /// <summary>
        /// Raised with the profile loaded for the chosen schema.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The profile is the one shown at first; its schema is selected in the list without being
        /// reloaded.
        /// </summary>
        /// <param name="readonlyMode">schemas can be chosen but not created, saved or deleted</param>
        public PropertiesSchemaPanel(AbstractPropertiesProfile profile, bool readonlyMode)
        {
            this.profile = profile;
            this.readonlyMode = readonlyMode;
            this.defaultSchemaName = profile.getSchemaName();

            this.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Relative;
            this.SizeInfo.RelativeRatio = new SizeF(0.2f, 1);

            schemaTree.Dock = DockStyle.Fill;
            schemaTree.TreeViewElement.BorderColor = TemplateColors.BORDER_LIGHT;
            schemaTree.SelectedNodeChanging += schemaTree_SelectedNodeChanging;
            schemaTree.SelectedNodeChanged += schemaTree_SelectedNodeChanged;

            linkPanel.Dock = DockStyle.Bottom;
            linkPanel.Height = 45;
            linkPanel.BackColor = Color.White;
            linkPanel.Controls.Add(newLink);
            linkPanel.Controls.Add(saveLink);
            linkPanel.Controls.Add(saveAsLink);
            linkPanel.Controls.Add(deleteLink);
            newLink.Click += newLink_Click;
            saveLink.Click += saveLink_Click;
            saveAsLink.Click += saveAsLink_Click;
            deleteLink.Click += deleteLink_Click;

            groupBox.Controls.Add(schemaTree);
            if (!readonlyMode)
            {
                groupBox.Controls.Add(linkPanel);
            }
            this.Controls.Add(groupBox);

            reloadSchemas();
        }

        public void setDefaultSchemaName(string name)
        {
            this.defaultSchemaName = name;
        }

        /// <summary>
        /// Loads the default schema and shows it, even when it is already selected; without a file
        /// of that name nothing changes.
        /// </summary>
        public void selectDefaultSchema()
        {
            selectSchema(defaultSchemaName);
        }

        /// <summary>
        /// Asks whether unsaved changes of the current schema are to be saved. Yes saves them; for
        /// a locked schema it opens Save As instead and returns false, so the switch does not
        /// proceed. No discards them by reloading the schema. Cancel returns false to keep the
        /// current schema and page.
        /// </summary>
        public bool LoosingFocus()
        {
            if (readonlyMode || !profile.Changed || profile.AskedToSave)
            {
                return true;
            }
            profile.AskedToSave = true;
            DialogResult result = RadMessageBox.Show(this.FindForm(), "Do you want to save the changes you made to '" + profile.getSchemaName() + "'?", "Unsaved changes", MessageBoxButtons.YesNoCancel, RadMessageIcon.Question);
            if (result == DialogResult.Yes)
            {
                if (save())
                {
                    return true;
                }
            }
            else if (result == DialogResult.No)
            {
                loadSchema(profile.getSchemaName());
                return true;
            }
            profile.AskedToSave = false;
            return false;
        }

        private string getSchemaPath(string schemaName)
        {
            return profile.getSchemasDir() + "/" + schemaName + ".prop";
        }

        /// <summary>
        /// A schema is locked when its file is not editable; the file counts, not the profile in
        /// memory.
        /// </summary>
        private bool isLocked(string schemaName)
        {
            AbstractPropertiesProfile onDisk = AbstractPropertiesProfile.load(getSchemaPath(schemaName));
            return onDisk != null && !onDisk.isEditable();
        }

        /// <summary>
        /// Fills the tree with the schemas on disk, sorted by name, and selects the current one.
        /// </summary>
        private void reloadSchemas()
        {
            syncing = true;
            schemaTree.BeginUpdate();
            schemaTree.Nodes.Clear();
            List<AbstractPropertiesProfile> schemas = AbstractPropertiesProfile.getValidSchemaList(profile.getSchemasDir(), profile.GetType())
                .OrderBy(x => x.getSchemaName()).ToList();
            foreach (AbstractPropertiesProfile schema in schemas)
            {
                RadTreeNode node = new RadTreeNode(schema.getSchemaName());
                node.ForeColor = schema.isEditable() ? Color.Black : Color.Gray;
                schemaTree.Nodes.Add(node);
            }
            schemaTree.EndUpdate();
            schemaTree.SelectedNode = findNode(profile.getSchemaName());
            syncing = false;
        }

        private RadTreeNode findNode(string schemaName)
        {
            return schemaTree.Nodes.FirstOrDefault(x => x.Text.Equals(schemaName));
        }

        /// <summary>
        /// Selects and loads the named schema without asking about unsaved changes.
        /// </summary>
        private void selectSchema(string schemaName)
        {
            RadTreeNode node = findNode(schemaName);
            if (node != null)
            {
                syncing = true;
                schemaTree.SelectedNode = node;
                syncing = false;
                loadSchema(schemaName);
            }
        }

        private void loadSchema(string schemaName)
        {
            AbstractPropertiesProfile loaded = AbstractPropertiesProfile.load(getSchemaPath(schemaName));
            if (loaded != null)
            {
                profile = loaded;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs(loaded));
                }
            }
        }

        private void schemaTree_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            if (!syncing && !LoosingFocus())
            {
                e.Cancel = true;
            }
        }

        private void schemaTree_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            if (!syncing && schemaTree.SelectedNode != null)
            {
                loadSchema(schemaTree.SelectedNode.Text);
            }
        }

        /// <summary>
        /// Asks for a schema name; returns null when cancelled, empty, or when an existing schema
        /// of that name is locked or is not to be overwritten.
        /// </summary>
        private string askSchemaName(string title, string text)
        {
            SimpleTextInputForm form = new SimpleTextInputForm(title, text, SCHEMANAME, true, true);
            Form owner = this.FindForm();
            if (owner != null)
            {
                form.Icon = owner.Icon;
            }
            string name = null;
            if (form.ShowDialog(owner) == DialogResult.OK)
            {
                name = form.getUserInputText().Trim();
            }
            form.Dispose();
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (File.Exists(getSchemaPath(name)))
            {
                if (isLocked(name))
                {
                    RadMessageBox.Show(owner, "Schema '" + name + "' is not editable!\nChoose another name.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                    return null;
                }
                if (RadMessageBox.Show(owner, "Do you want to overwrite the existing schema: '" + name + "'?", "Overwrite Schema", MessageBoxButtons.YesNo, RadMessageIcon.Question) != DialogResult.Yes)
                {
                    return null;
                }
            }
            return name;
        }

        /// <summary>
        /// Saves the current schema. A locked one is saved under a new name instead, and false is
        /// returned because the schema shown is then another one.
        /// </summary>
        private bool save()
        {
            if (!profile.isEditable() || isLocked(profile.getSchemaName()))
            {
                saveAs();
                return false;
            }
            profile.save();
            return true;
        }

        /// <summary>
        /// Writes the current values as a new, editable schema and switches to it.
        /// </summary>
        private void saveAs()
        {
            string name = askSchemaName("Save Schema As", profile.getSchemaName());
            if (name == null)
            {
                return;
            }
            AbstractPropertiesProfile newProfile = profile.copy();
            newProfile.makeEditable();
            newProfile.saveAs(getSchemaPath(name));
            reloadSchemas();
            selectSchema(name);
        }

        private void newLink_Click(object sender, EventArgs e)
        {
            if (!LoosingFocus())
            {
                return;
            }
            string name = askSchemaName("New Schema", "");
            if (name != null)
            {
                // A fresh instance carries the default values of the profile type.
                AbstractPropertiesProfile newProfile = (AbstractPropertiesProfile)Activator.CreateInstance(profile.GetType(), true);
                newProfile.makeEditable();
                newProfile.saveAs(getSchemaPath(name));
                reloadSchemas();
                selectSchema(name);
            }
        }

        private void saveLink_Click(object sender, EventArgs e)
        {
            save();
        }

        private void saveAsLink_Click(object sender, EventArgs e)
        {
            saveAs();
        }

        /// <summary>
        /// Deletes the current schema file after confirmation and shows the default schema.
        /// </summary>
        private void deleteLink_Click(object sender, EventArgs e)
        {
            Form owner = this.FindForm();
            string name = profile.getSchemaName();
            AbstractPropertiesProfile onDisk = AbstractPropertiesProfile.load(getSchemaPath(name));
            if (onDisk == null || !onDisk.isEditable())
            {
                RadMessageBox.Show(owner, "Schema is not editable!\nIt cannot be deleted.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                return;
            }
            if (RadMessageBox.Show(owner, "Do you want to delete the schema '" + name + "'?", "Delete Schema", MessageBoxButtons.YesNo, RadMessageIcon.Question) == DialogResult.Yes
                && onDisk.remove())
            {
                reloadSchemas();
                selectSchema(name.Equals(defaultSchemaName) || findNode(defaultSchemaName) == null
                    ? schemaTree.Nodes.Select(x => x.Text).FirstOrDefault()
                    : defaultSchemaName);
            }
        }
    }
}
