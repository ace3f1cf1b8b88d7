/*
 * Named choices for the OSD theme, a preset's master volume change, the OSD position and the
 * volume behaviour mode; SettingsIO's serializer has no enum converter, so stored settings hold
 * these as their implicit numbers 0, 1, 2 and so on, and reordering members changes what a saved
 * file means.
 */
namespace MasterVolumeHotkeyController.Models
{
    public enum ColorTheme
    {
        Dark,
        Light
    }

    public enum MasterVolumeMode
    {
        Set,
        Increase,
        Decrease
    }

    public enum OSDVDDPos
    {
        Bottom,
        BottomLeft,
        BottomRight,
        Top,
        TopLeft,
        TopRight,
        Left,
        Right,
        Center,
        Custom
    }

    public enum VolumeBehaviourMode
    {
        Sharp,
        Smooth,
        Hybrid
    }
}
