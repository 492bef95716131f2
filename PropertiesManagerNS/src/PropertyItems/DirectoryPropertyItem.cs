/*
 * DirectoryPropertyItem shows a DirectoryProperty path in a read-only text box, with a Browse link
 * docked to its right. For a FileProperty, Browse opens a file dialog using the property's filter;
 * otherwise it opens a folder browser. The chosen path goes through validate. validate stores the
 * path only when the item is editable or the version is Investor, the path exists and it contains
 * no braces. In other cases the current value is kept, and a non-editable item shows a permission
 * message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using GuiTemplates;
using EnvironmentVariables;

namespace PropertiesManagerNS.PropertyItems
{
    
    internal class DirectoryPropertyItem : AbstractPropertyItem
    {
        private LinkLabelTemplate browseButton = new LinkLabelTemplate();
        private RadPanel panel = new RadPanel();
        private DirectoryProperty prop;
        private RadTextBox textBox = new RadTextBox();

        /// <summary>
        /// Creates a new item for displaying a directory.
        /// </summary>
        /// <param name="value">The DirectoryProperty to display</param>
        /// <param name="softwareVersion">The software version in which this item should be visible</param>
        public DirectoryPropertyItem(ref DirectoryProperty value, SoftwareVersionType softwareVersion, Boolean editable, String sortingKey) : base(value.getDescription(), softwareVersion, editable, sortingKey)
        {
            prop = value;
            this.textBox.ReadOnly = true;
            // Browsing is possible when the item is editable or the version is Investor. validate
            // applies the same condition.
            this.browseButton.Enabled = editable || this.SOFTWAREVERSION == SoftwareVersionType.Investor ? true : false;

            this.browseButton.Text = "Browse...";
            this.browseButton.Width = 70;

            this.textBox.Dock = DockStyle.Fill;
            // The text box is only written here and when validate accepts a new path.
            this.textBox.Text = value.get();
            this.browseButton.Dock = DockStyle.Right;
            this.browseButton.AutoSize = false;
            this.browseButton.TextAlign = ContentAlignment.MiddleLeft;
            this.panel.Controls.Add(this.textBox);
            this.panel.Controls.Add(this.browseButton);
            this.panel.Height = 20;
            this.panel.PanelElement.PanelBorder.Width = 0;

            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
        }

        /// <summary>
        /// In the file branch, validate may already have set the property. Its result, either the
        /// new path or the current value, is then passed to set again. The dialog is disposed
        /// whether or not the user confirmed.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            if (prop is FileProperty)
            {
                OpenFileDialog ofd = SmartFileDialog.getOpenFileDialog(prop.getName());
                ofd.Filter = ((FileProperty)prop).getFileFilter();
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    String s = ofd.FileName;
                    s = validate(s);
                    prop.set(s);
                }
				ofd.Dispose();
            }
            else
            {
                if (prop != null )
                {
                    string file = "";
                    // In the folder branch, validate alone stores an accepted path and updates the
                    // text box.
                    if (SmartFileDialog.getFolderBrowserDialog(prop.getName(), out file, "", true)==DialogResult.OK)
                    {
                        file = validate(file);
                    }
                }
            }
        }

        /// <summary>
        /// validates whether the directory/file exist and whether it contains variables '{..}'
        /// </summary>
        /// <param name="sValue">the selected directory/file</param>
        /// <returns>the accepted value, otherwise the current value</returns>
        public String validate(String sValue)
        {
            // Existence is checked with File.Exists for a FileProperty and Directory.Exists
            // otherwise. Any '{' or '}' rejects the path, as in "C:\data\{run}". sValue is
            // returned once set has been called, even if set returned false.
            if (prop != null)
            {
                if (editable || this.SOFTWAREVERSION == SoftwareVersionType.Investor)
                {
                    bool validated = (prop is FileProperty) ? File.Exists(sValue) : (prop != null) ? Directory.Exists(sValue) : false;
                    if (!sValue.Contains("{") && !sValue.Contains("}"))
                    {
                        if (validated)
                        {
                            if (prop.set(sValue))
                            {
                                textBox.Text = sValue;
                            }
                            return sValue;
                        }
                    }
                }
                else
                {
                    // The message appears only when the chosen path differs from the stored one.
                    if (sValue != prop.get())
                    {
                        Form owner = this.getControlElement().FindForm();
                        RadMessageBox.Show(owner, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                    }
                }
            }
            // Every rejected path falls back to the property's current value.
            return prop.get();
        }

        public override object get()
        {
            return prop.get();
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return prop.show(softwareVersion);
        }

        public override Control getControlElement()
        {
            return panel;
        }

        /// <summary>
        /// The null check on panel makes repeated calls do nothing. Disposing the panel also
        /// disposes the text box and link it contains.
        /// </summary>
        public override void Dispose()
        {
            if (panel != null)
            {
                panel.Dispose();
                panel = null;
                textBox = null;
                browseButton = null;
                prop.clearEventHandler();
            }
        }
    }
}
