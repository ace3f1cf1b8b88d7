using System.Drawing;
using MasterVolumeHotkeyController.Models;

/// <summary>
/// Colors of the OSD. Each one is the custom color of SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors
/// when its switch is on, otherwise the color of the chosen ColorTheme. Read when the OSD
/// resources are built, so a change applies from the next rebuild.
/// </summary>
public static class ColorPalette
{
    private static OSDColors Colors
    {
        get { return SettingsIO.OSDVolumeSettings.OSDVisuals.OSDColors; }
    }

    /// <summary>
    /// The custom color when its switch is on, else the theme's: dark for Dark, light for Light.
    /// </summary>
    private static Color Pick(bool custom, Color color, Color dark, Color light)
    {
        if (custom)
            return color;
        return Colors.ColorTheme == ColorTheme.Light ? light : dark;
    }

    /// <summary>
    /// Text (volume number, names, device caption): ColTxt.
    /// </summary>
    public static Color White05()
    {
        return Pick(Colors.CkColTxt, Colors.ColTxt, ThemeColors.WhiteColor, ThemeColors.BlackPrimary);
    }

    /// <summary>
    /// Track background: ColBgTrack.
    /// </summary>
    public static Color White03()
    {
        return Pick(Colors.CkColBgTrack, Colors.ColBgTrack, ThemeColors.Gray80, ThemeColors.Gray192);
    }

    /// <summary>
    /// Track fill: ColFgTrack.
    /// </summary>
    public static Color White01()
    {
        return Pick(Colors.CkColFgTrack, Colors.ColFgTrack, ThemeColors.WhiteColor, ThemeColors.Gray50);
    }

    /// <summary>
    /// Window background: ColBgWindow with the given alpha (the background opacity setting).
    /// </summary>
    public static Color ij(int alpha)
    {
        return Color.FromArgb(alpha, Pick(Colors.CkColBgWindow, Colors.ColBgWindow, ThemeColors.Gray50, ThemeColors.Gray244));
    }

    /// <summary>
    /// Scroll and device-switch triangles: ColTriangle.
    /// </summary>
    public static Color ij()
    {
        return Pick(Colors.CkColTriangle, Colors.ColTriangle, ThemeColors.Gray225, ThemeColors.Gray80);
    }

    /// <summary>
    /// Highlight of the selected row: ColSelected.
    /// </summary>
    public static Color ik()
    {
        return Pick(Colors.CkColSelected, Colors.ColSelected, ThemeColors.Gray80, ThemeColors.Gray218);
    }

    /// <summary>
    /// Device caption drawn with TextRenderer: ColTxt, like White05.
    /// </summary>
    public static Color il()
    {
        return White05();
    }

    /// <summary>
    /// Line drawn across the icon of a muted row: ColMuted.
    /// </summary>
    public static Color GetIconLineColor()
    {
        return Pick(Colors.CkColMuted, Colors.ColMuted, ThemeColors.Gray180, ThemeColors.Gray110);
    }

    /// <summary>
    /// Text drawn with TextRenderer (volume number, names): ColTxt, like White05.
    /// </summary>
    public static Color GetTextColor()
    {
        return White05();
    }
}
