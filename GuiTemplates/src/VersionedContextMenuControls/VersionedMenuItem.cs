using System.Windows.Forms;
using EnvironmentVariables;
using Telerik.WinControls.UI;

namespace GuiTemplates.VersionedContextMenuControls
{
    /// <summary>
    /// Menu entry that is offered only from a software version on, with an optional keyboard
    /// shortcut (a key plus the Control, Shift and Alt modifiers it needs).
    /// </summary>
    public class VersionedMenuItem : RadMenuItem
    {
        private readonly SoftwareVersionType minimumVersion;
        private readonly Keys? shortcutKey;
        private readonly bool control;
        private readonly bool shift;
        private readonly bool alt;

        public VersionedMenuItem(string text, SoftwareVersionType minimumVersion = SoftwareVersionType.All, Keys? shortcutKey = null,
                                 bool control = false, bool shift = false, bool alt = false) : base(text)
        {
            this.minimumVersion = minimumVersion;
            this.shortcutKey = shortcutKey;
            this.control = control;
            this.shift = shift;
            this.alt = alt;
        }

        internal bool isAvailableFor(SoftwareVersionType version)
        {
            return version >= minimumVersion;
        }

        /// <summary>
        /// True when the pressed key and modifiers are exactly this entry's shortcut.
        /// </summary>
        internal bool matchesShortcut(KeyEventArgs e)
        {
            return shortcutKey.HasValue && e.KeyCode == shortcutKey.Value
                && e.Control == control && e.Shift == shift && e.Alt == alt;
        }
    }
}
