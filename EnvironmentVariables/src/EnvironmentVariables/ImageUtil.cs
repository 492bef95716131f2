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
        /// A copy of the image drawn at the given size; a size not given follows the other by the
        /// image's aspect ratio, or stays when neither is given.
        /// </summary>
        public static Image Resize(this Image image, int? width, int? height)
        {
            int w = width ?? (height.HasValue ? image.Width * height.Value / image.Height : image.Width);
            int h = height ?? (width.HasValue ? image.Height * width.Value / image.Width : image.Height);
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, w, h);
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
