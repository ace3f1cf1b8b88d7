using System.Drawing;

public static class IconExtractor
{
    /// <summary>
    /// Reads icon number index of a file (exe, dll, ico) through WinApi.GetIconFromFile, the large
    /// icon for sizes above 16, and returns it as a size x size bitmap. Null when the file has no
    /// such icon.
    /// </summary>
    public static Bitmap ExtractIconBitmap(string file, int index, int size)
    {
        Icon icon = WinApi.GetIconFromFile(file, index, size > 16);
        if (icon == null)
        {
            return null;
        }

        try
        {
            using (Bitmap bitmap = icon.ToBitmap())
            {
                return BitmapUtil.Resize(bitmap, new Size(size, size));
            }
        }
        finally
        {
            // Icon.FromHandle does not own the handle ExtractIconExW created, so it is destroyed
            // here once the bitmap is copied.
            WinApi.DestroyIcon(icon.Handle);
            icon.Dispose();
        }
    }
}
