using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

public static class BitmapUtil
{
    /// <summary>
    /// Loads an image file as a size x size bitmap. Returns null when the file cannot be read as
    /// an image (missing, an executable, …), so the caller can try it as an icon source instead.
    /// </summary>
    public static Bitmap GetBitmap(string path, int size)
    {
        try
        {
            using (var image = new Bitmap(path))
            {
                return Resize(image, new Size(size, size));
            }
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns a new bitmap of the given size with the image scaled into it. The source is left
    /// as it is and stays owned by the caller.
    /// </summary>
    public static Bitmap Resize(Bitmap image, Size size)
    {
        var result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(result))
        {
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.DrawImage(image, new Rectangle(Point.Empty, size));
        }
        return result;
    }
}
