/*
 * Shows one tab per properties profile in a Telerik RadPageView, each tab wrapping a
 * PropertiesProfileTabPanel built with this panel's version, schema and read-only settings. The
 * constructor styles the strip and then calls setProfiles, which unhooks the old tab panels,
 * clears all pages and re-adds each profile through addProfilePage. Node-added events from the tab
 * panels are re-raised through PropertyCollectionNodeAdded, and tab changes are re-raised through
 * SelectedPageChanged with the newly selected page. Before a tab switch, and when this panel loses
 * focus, the selected page's LoosingFocus is asked, and a false answer blocks the switch.
 */
using EnvironmentVariables;
using GuiTemplates;
using GuiTemplates.BGSGUIDesign;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    public class PropertiesProfilePanel : TELVOTROMenuPanel
    {
        private bool readonlyMode;

        /// <summary>
        /// Backing delegate for the explicit event, raised only by profileTabs_SelectedPageChanged,
        /// which addCustomPages also calls.
        /// </summary>
        private EventHandler<RadPageViewPage> SelectedPageChanged1;
        public  event EventHandler<RadPageViewPage> SelectedPageChanged
        {
            add { SelectedPageChanged1 += value; }
            remove { SelectedPageChanged1 -= value; }
        }
        /// <summary>
        /// Backing delegate for the explicit event; it is invoked with the tab panel as sender, not
        /// this panel.
        /// </summary>
        private EventHandler<PropertyCollectionNode> PropertyCollectionNodeAdded1;
        public event EventHandler<PropertyCollectionNode> PropertyCollectionNodeAdded
        {
            add { PropertyCollectionNodeAdded1 += value; }
            remove { PropertyCollectionNodeAdded1 -= value; }
        }


        private RadPageView profileTabs = new RadPageView();

        /// <summary>
        /// These settings are stored once and passed to every tab panel that addProfilePage
        /// creates.
        /// </summary>
        SoftwareVersionType softwareVersion = SoftwareVersionType.Unknown;

        Boolean showSchemas = true;
        Boolean allowCreatingSchemas = true;



        public PropertiesProfilePanel(AbstractPropertiesProfile[] profiles, SoftwareVersionType softwareVersion, Boolean showSchemas = true, Boolean allowCreatingSchemas = true, bool readonlyMode = false)
        {
            profileTabs.Dock = DockStyle.Fill;
            this.readonlyMode = readonlyMode;
            this.showSchemas = showSchemas;
            this.allowCreatingSchemas = allowCreatingSchemas;
            this.softwareVersion = softwareVersion;

            // A RadPageView shows a strip by default, so this cast gives the strip element whose
            // content area and buttons are styled below.
            RadPageViewStripElement profileTabsPageViewStripElement = profileTabs.ViewElement as RadPageViewStripElement;
            profileTabsPageViewStripElement.ContentArea.BackColor = TemplateColors.BACKCOLOR;
            profileTabsPageViewStripElement.BackColor = Color.Transparent;
            profileTabs.BackColor = Color.Transparent;
            profileTabs.ViewElement.ContentArea.Padding = new Padding(0);
            profileTabs.ViewElement.ContentArea.BorderColor = TemplateColors.BORDER_DARK;

            // Scroll buttons move through tabs that don't fit the strip's width.
            profileTabsPageViewStripElement.StripButtons = StripViewButtons.Scroll;

            this.PanelElement.PanelBorder.Width = 0; 
            // Changing is used as a veto point, while Changed only notifies listeners.
            profileTabs.SelectedPageChanging += profileTabs_SelectedPageChanging;
            profileTabs.SelectedPageChanged += profileTabs_SelectedPageChanged;

            // setProfiles removes profileTabs from Controls but never adds it back, so the view is
            // added here afterwards.
            setProfiles(profiles);
            this.Controls.Add(profileTabs);
        }

        /// <summary>
        /// Sends profileTabs.SelectedPage rather than reading e, so the null e passed by
        /// addCustomPages is fine.
        /// </summary>
        private void profileTabs_SelectedPageChanged(object sender, EventArgs e)
        {
            if (SelectedPageChanged1 != null)
                SelectedPageChanged1(this, profileTabs.SelectedPage);
        }

        /// <summary>
        /// Setting e.Cancel keeps the current tab when its content refuses to let focus go, for
        /// example while it holds input it won't accept.
        /// </summary>
        private void profileTabs_SelectedPageChanging(object sender, RadPageViewCancelEventArgs e)
        {
            if (profileTabs.SelectedPage != null && profileTabs.SelectedPage is IFocusableGuiElement)
            {
                e.Cancel = !((IFocusableGuiElement)profileTabs.SelectedPage).LoosingFocus();
            }
        }
        /// <summary>
        /// Holds the tab panels in the same order as their profile pages; custom pages are not
        /// listed, so rebuild skips them.
        /// </summary>
        List<PropertiesProfileTabPanel> profilePanels = new List<PropertiesProfileTabPanel>();

        public void rebuild()
        {
            foreach(PropertiesProfileTabPanel panel in profilePanels)
            {
                panel.rebuild();
            }
        }

        /// <summary>
        /// A null array leaves the panel unchanged, while an empty array clears every page and
        /// leaves none.
        /// </summary>
        void setProfiles(AbstractPropertiesProfile[] profiles)
        {
            if (profiles != null)
            {
                this.Controls.Remove(profileTabs);
                // Unhooking the old panels stops them from forwarding node-added events after they
                // are replaced.
                if (profilePanels != null) foreach (PropertiesProfileTabPanel panel in profilePanels)
                {
                    panel.PropertyCollectionNodeAdded -= PropertiesProfilePanel_PropertyCollectionNodeAdded;
                }
                profilePanels.Clear();
                profileTabs.Pages.Clear();

                for (int i = 0; i < profiles.Length; i++)
                {
                    addProfilePage(profiles[i], null);
                }

            }
        }

        public void addProfilePage(AbstractPropertiesProfile profile, HashSet<string> exclusionList = null)
        {
            // Each schema flag is ANDed with the profile's own permission, so a profile that
            // disallows user schemas gets false for both, even when showSchemas is true.
            // setProfiles passes a null exclusion list.
            PropertiesProfileTabPanel profilePanel = new PropertiesProfileTabPanel(profile, softwareVersion, profile.allowUserSchemas() && showSchemas, profile.allowUserSchemas() && allowCreatingSchemas, readonlyMode, null, exclusionList);

            profilePanel.PropertyCollectionNodeAdded += PropertiesProfilePanel_PropertyCollectionNodeAdded;

            profilePanels.Add(profilePanel);
            profileTabs.Pages.Add(new PropertiesProfileTabPage(profilePanel));
            // The count includes custom pages that were already added, so the strip is hidden only
            // when this page is the only one.
            if (profileTabs.Pages.Count == 1)
            {
                ((RadPageViewStripElement)profileTabs.ViewElement).ItemContainer.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
                profileTabs.ViewElement.Padding = new Padding(0);
            }
            else
            {
                ((RadPageViewStripElement)profileTabs.ViewElement).ItemContainer.Visibility = Telerik.WinControls.ElementVisibility.Visible;
                profileTabs.ViewElement.Padding = new Padding(5);
            }

        }

        /// <summary>
        /// Keeps the tab panel as sender so listeners can tell which profile added the node.
        /// </summary>
        private void PropertiesProfilePanel_PropertyCollectionNodeAdded(object sender, PropertyCollectionNode e)
        {
            if (PropertyCollectionNodeAdded1 != null)
                PropertyCollectionNodeAdded1(sender, e);
        }

        /// <summary>
        /// Shows the strip even when there is only one page, then raises SelectedPageChanged with
        /// the current selection.
        /// </summary>
        public void addCustomPages(RadPageViewPage customPage)
        {
            profileTabs.Pages.Add(customPage);
            ((RadPageViewStripElement)profileTabs.ViewElement).ItemContainer.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            profileTabs_SelectedPageChanged(profileTabs, null);
        }

        /// <summary>
        /// Tab page titled with the profile name, which passes rebuild, schema, profile and focus
        /// calls through to its panel.
        /// </summary>
        public class PropertiesProfileTabPage : RadPageViewPage, IFocusableGuiElement
        {
            PropertiesProfileTabPanel panel;
            public PropertiesProfileTabPage(PropertiesProfileTabPanel panel)
            {
                this.panel = panel;
                this.Dock = DockStyle.Fill;
                this.Controls.Add(panel);
                this.Text = panel.getProfile().getName();
            }


            public void rebuild()
            {
                panel.rebuild();
            }

            public void setDefaultSchema(string name)
            {
                panel.setDefaultSchema(name);
            }

            public AbstractPropertiesProfile getProfile()
            {
                return panel.getProfile();
            }


            /// <summary>
            /// Returning false makes profileTabs_SelectedPageChanging cancel the tab switch.
            /// </summary>
            public bool LoosingFocus()
            {
                return panel.LoosingFocus();
            }

            /// <summary>
            /// Does nothing, because the page itself takes no focus action.
            /// </summary>
            public void SetFocus()
            {
            }
        }


        /// <summary>
        /// When pages exist and the selected one is focusable, its answer decides; otherwise the
        /// base panel decides.
        /// </summary>
        public override bool LoosingFocus()
        {
            if (profileTabs.Pages.Count > 0 && profileTabs.SelectedPage is IFocusableGuiElement)
            {
                return ((IFocusableGuiElement)profileTabs.SelectedPage).LoosingFocus();
            }
            return base.LoosingFocus();
        }

    }
}
