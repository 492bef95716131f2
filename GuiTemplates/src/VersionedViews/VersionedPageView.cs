using EnvironmentVariables;
using Telerik.WinControls.UI;

namespace GuiTemplates.VersionedViews
{
    /// <summary>
    /// Page view built for one software version, with its tab strip on the given side.
    /// </summary>
    public class VersionedPageView : RadPageView
    {
        private readonly SoftwareVersionType softwareVersion;

        public VersionedPageView(SoftwareVersionType softwareVersion, StripViewAlignment stripAlignment)
        {
            this.softwareVersion = softwareVersion;
            this.ViewElement.StripAlignment = stripAlignment;
        }
    }
}
