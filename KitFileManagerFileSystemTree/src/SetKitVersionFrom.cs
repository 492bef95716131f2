/*
 * Shows a dialog listing a kit's versions from the factory version (or the current selection when
 * no factory version is defined) through the end of the version list, and lets the user make one
 * of them current. The constructor fills and preselects the list. Choosing a different entry
 * enables the link, and clicking it loads and saves that version, then closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvironmentVariables;
using KitFilePackageManagement;
using Telerik.WinControls.UI;

namespace KitFileManagerFileSystemTree
{
    public partial class SetKitVersionFrom : Form
    {
        private string selectedVersion;
        private KitFileManager kit;
        
        private SetKitVersionFrom()
        {
            InitializeComponent();
        }

        public SetKitVersionFrom(KitFileManager kit)
            : this() 
        {
            this.kit = kit;
            
            string factoryVersion = kit.hasDefinedFactoryVersion() ? kit.getFactoryVersionId() : kit.getSelectedVersion();
            string[] versions = kit.getKitVersions();
            selectedVersion = kit.getSelectedVersion();

            List<string> relaventVersions = new List<string>();
            // Walks backwards and stops after adding the factory version, so only it and the
            // entries after it remain; e.g. [A,B,C,D] with factory B yields D,C,B, reversed to
            // B,C,D. If no entry matches, every version is listed.
            for (int q = versions.Length - 1; q >= 0; q--)
            {
                relaventVersions.Add(versions[q]);
                if (versions[q].Equals(factoryVersion))
                {
                    break;
                }
            }     
            relaventVersions.Reverse();

            RadListDataItem selectedVersionItem = null;
            foreach (string version in relaventVersions)
            {
                // Assumes each id has at least 15 characters: the first 15 are a timestamp, and
                // any trimmed remainder becomes a " - suffix" label.
                string stamp = version.Substring(0, 15);
                string postAppendix = version.Substring(15, version.Length - 15).Trim();
                DateTime dateValue = EnvironmentVariables.Util.parseDateTimeStampString(stamp);
                if (!string.IsNullOrEmpty(postAppendix))
                {
                    postAppendix = " - " + postAppendix;
                }
                string displayName = version.Equals(factoryVersion)? dateValue.ToString() + " - (factory version)" : dateValue.ToString() + postAppendix;
                RadListDataItem versionItem = new RadListDataItem(displayName, version);
                versionDropDownList.Items.Add(versionItem);

                if (version.Equals(selectedVersion))
                {
                    selectedVersionItem = versionItem;
                }
            }
            versionDropDownList.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            // Stays null if the current version isn't listed, leaving nothing preselected.
            versionDropDownList.SelectedItem = selectedVersionItem;

            // Attached after the preselection, so setting SelectedItem above doesn't enable the
            // link.
            versionDropDownList.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(versionDropDownList_SelectedIndexChanged);
            setVersionLink.Click += new EventHandler(setVersionLink_Click);
        }

        private void versionDropDownList_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // The link is enabled only when the chosen id differs from the version already
            // current.
            setVersionLink.Enabled = !((string)versionDropDownList.SelectedItem.Value).Equals(selectedVersion);
        }

        private void setVersionLink_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.AppStarting;
            string versionId = (string)versionDropDownList.SelectedItem.Value;
            KitFileManager selectedVersionKit = kit.loadVersion(versionId);
            selectedVersionKit.save();
            Cursor = Cursors.Default;
            this.Close();
        }
    }
}
