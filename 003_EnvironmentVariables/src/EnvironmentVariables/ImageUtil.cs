using System.Drawing;
using System.Drawing.Drawing2D;

namespace EnvironmentVariables
{
    /// <summary>
    /// Helpers for icons and images.
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// A copy of the image drawn at the given size.
        /// </summary>
        public static Image Resize(this Image image, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// The icon as an image of size x size pixels; a size of 0 keeps the icon's own size.
        /// </summary>
        public static Image getIconFromResourceAsImage(Icon icon, int size)
        {
            if (size <= 0)
            {
                return icon.ToBitmap();
            }
            return new Icon(icon, size, size).ToBitmap().Resize(size, size);
        }
    }
}
