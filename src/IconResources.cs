using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// The OSD icons at each size: Primary (row icon), Secondary (row icon while muted) and Muted, each
/// for the Dark and Light themes and for tinting, and SoundSwitch (device-switch area). The icon
/// art is not in this repository, so each one is a blank (transparent) placeholder of its size.
/// Every call returns a new bitmap, which the caller owns and disposes.
/// </summary>
public static class IconResources
{
    private static Bitmap Blank(int size)
    {
        // A new 32bpp ARGB bitmap starts fully transparent.
        return new Bitmap(size, size, PixelFormat.Format32bppArgb);
    }

    public static Bitmap PrimaryDark256() => Blank(256); public static Bitmap PrimaryDark128() => Blank(128); public static Bitmap PrimaryDark64() => Blank(64);
    public static Bitmap PrimaryDark48() => Blank(48); public static Bitmap PrimaryDark32() => Blank(32); public static Bitmap PrimaryDark16() => Blank(16);
    public static Bitmap PrimaryLight256() => Blank(256); public static Bitmap PrimaryLight128() => Blank(128); public static Bitmap PrimaryLight64() => Blank(64);
    public static Bitmap PrimaryLight48() => Blank(48); public static Bitmap PrimaryLight32() => Blank(32); public static Bitmap PrimaryLight16() => Blank(16);
    public static Bitmap PrimaryTint256() => Blank(256); public static Bitmap PrimaryTint128() => Blank(128); public static Bitmap PrimaryTint64() => Blank(64);
    public static Bitmap PrimaryTint48() => Blank(48); public static Bitmap PrimaryTint32() => Blank(32); public static Bitmap PrimaryTint16() => Blank(16);
    public static Bitmap SecondaryDark256() => Blank(256); public static Bitmap SecondaryDark128() => Blank(128); public static Bitmap SecondaryDark64() => Blank(64);
    public static Bitmap SecondaryDark48() => Blank(48); public static Bitmap SecondaryDark32() => Blank(32); public static Bitmap SecondaryDark16() => Blank(16);
    public static Bitmap SecondaryLight256() => Blank(256); public static Bitmap SecondaryLight128() => Blank(128); public static Bitmap SecondaryLight64() => Blank(64);
    public static Bitmap SecondaryLight48() => Blank(48); public static Bitmap SecondaryLight32() => Blank(32); public static Bitmap SecondaryLight16() => Blank(16);
    public static Bitmap SecondaryTint256() => Blank(256); public static Bitmap SecondaryTint128() => Blank(128); public static Bitmap SecondaryTint64() => Blank(64);
    public static Bitmap SecondaryTint48() => Blank(48); public static Bitmap SecondaryTint32() => Blank(32); public static Bitmap SecondaryTint16() => Blank(16);
    public static Bitmap MutedDark256() => Blank(256); public static Bitmap MutedDark128() => Blank(128); public static Bitmap MutedDark64() => Blank(64);
    public static Bitmap MutedDark48() => Blank(48); public static Bitmap MutedDark32() => Blank(32); public static Bitmap MutedDark16() => Blank(16);
    public static Bitmap MutedLight256() => Blank(256); public static Bitmap MutedLight128() => Blank(128); public static Bitmap MutedLight64() => Blank(64);
    public static Bitmap MutedLight48() => Blank(48); public static Bitmap MutedLight32() => Blank(32); public static Bitmap MutedLight16() => Blank(16);
    public static Bitmap MutedTint256() => Blank(256); public static Bitmap MutedTint128() => Blank(128); public static Bitmap MutedTint64() => Blank(64);
    public static Bitmap MutedTint48() => Blank(48); public static Bitmap MutedTint32() => Blank(32); public static Bitmap MutedTint16() => Blank(16);
    public static Bitmap SoundSwitch256() => Blank(256); public static Bitmap SoundSwitch128() => Blank(128); public static Bitmap SoundSwitch64() => Blank(64);
    public static Bitmap SoundSwitch48() => Blank(48); public static Bitmap SoundSwitch32() => Blank(32); public static Bitmap SoundSwitch16() => Blank(16);
}
