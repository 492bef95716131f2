using System.Drawing;

namespace GuiTemplates
{
    /// <summary>
    /// The colours every screen shares: borders, backgrounds, the selection and the palette of
    /// plots and highlights. BORDER_DARK is the group box border of the designer code (RGB 59, 90,
    /// 130); the other values are chosen here, the original ones are not known.
    /// </summary>
    public static class TemplateColors
    {
        public static readonly Color BORDER_DARK = Color.FromArgb(59, 90, 130);
        public static readonly Color BORDER_LIGHT = Color.FromArgb(190, 204, 220);
        public static readonly Color BACKCOLOR = Color.FromArgb(242, 245, 249);
        public static readonly Color SELECTIONCOLOR = Color.FromArgb(214, 226, 240);

        public static readonly Color TELVOTRO_BLUE = Color.FromArgb(43, 152, 212);
        public static readonly Color TELVOTRO_MEDIUM_BLUE = Color.FromArgb(110, 185, 228);
        public static readonly Color TELVOTRO_LIGHT_BLUE = Color.FromArgb(190, 225, 244);
        public static readonly Color TELVOTRO_RED = Color.FromArgb(210, 50, 45);
        public static readonly Color TELVOTRO_MEDIUM_RED = Color.FromArgb(230, 120, 115);
        public static readonly Color TELVOTRO_GREEN = Color.FromArgb(80, 165, 60);
        public static readonly Color TELVOTRO_TURQOISE = Color.FromArgb(30, 170, 160);
        public static readonly Color TELVOTRO_ORANGE = Color.FromArgb(240, 140, 30);
        public static readonly Color TELVOTRO_YELLOW = Color.FromArgb(235, 200, 40);
        public static readonly Color BGS_BLUE = Color.FromArgb(0, 84, 159);

        /// <summary>
        /// Background of an input that needs the user's attention.
        /// </summary>
        public static readonly Color UI_ELEMENT_WARNING_YELLOW = Color.FromArgb(255, 244, 190);
    }
}
