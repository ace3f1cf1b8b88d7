/*
 * These classes are plain field holders for the OSD settings, nested so that OSDVolumeSettings
 * holds OSDVisuals, which holds OSDColors, and OSDPosition, which holds OSDMonitor. Each nested
 * object is created by a field initializer, so a new root object is complete without further
 * setup. SettingsIO stores the root as JSON, with the public field names as keys. The deserializer
 * constructs each object and then fills in only the keys it finds, so a field missing from the
 * file keeps the initializer value shown here, and renaming a field loses its saved value.
 */
using System.Drawing;

namespace MasterVolumeHotkeyController.Models
{
    public sealed class OSDVolumeSettings
    {
        /// <summary>
        /// On load this object is built afresh from the JSON rather than filled in place, because
        /// SettingsIO's serializer uses ObjectCreationHandling.Replace.
        /// </summary>
        public OSDVisuals OSDVisuals = new OSDVisuals();
        public OSDPosition OSDPos = new OSDPosition();
        public bool OSDVCkEnableOSD = true;
        public bool OSDVCkClickable = true;
        public bool OSDVCkEnableAppVols = true;
        public bool OSDVCkEnableSwitchSound = true;
        public bool OSDVCkHideOnOtherFullscreen;
        public bool OSDVCkMakeUnclickableOnOtherFullscreen;
        public bool OSDVCkAppVolAllowKeyScroll = true;
        public bool OSDVCkAppVolAllowMouseScroll = true;
        public bool OSDVCkAppVolKeysEnableOnFullscreen;
        public int OSDVCkAppVolMouseScrollTickCount = 1;
        public bool OSDVCkChangeVolOnMouseRelease;
        public bool OSDVCkUnmuteVolOnTrackbar = true;
        public bool OSDVCkUseHighPerformance;
        public bool OSDVCkExpandOSDOnRepeatedPress;
        public bool CkMuteAppVolOnZero;
    }

    public sealed class OSDPosition
    {
        public OSDMonitor DDMonitor = new OSDMonitor();
        public OSDVDDPos DDPos = OSDVDDPos.Bottom;
        /// <summary>
        /// Defaults to 50. NbPosX and NbPosY below start at 0 until they are set.
        /// </summary>
        public int NbPosDistanceFromScreenEdge = 50;
        public int NbPosX;
        public int NbPosY;
    }

    public sealed class OSDMonitor
    {
        /// <summary>
        /// PrimaryMonitor and CursorMonitor are separate flags. Nothing in this class keeps at most
        /// one of them true.
        /// </summary>
        public bool PrimaryMonitor = true;
        public bool CursorMonitor;
        /// <summary>
        /// Null until set. A stored JSON null loads back as null.
        /// </summary>
        public string Monitor;
    }

    public sealed class OSDVisuals
    {
        public OSDColors OSDColors = new OSDColors();
        public bool CkAppVolHideSysProc;
        public bool CkAppVolHideThisProc = true;
        public bool CkAppVolShowAbsValues;
        public bool CkAppVolShowLastModifiedOnTop;
        public bool CkAppVolShowNameInTrackbar;
        public bool CkAppVolShowNameOnHover = true;
        public bool CkBorderRounded = true;
        public bool CkFontAlignCenter;
        public bool CkHideIcon;
        public bool CkHideText;
        public bool CkHideVolTextLTNN;
        /// <summary>
        /// RadFadeOutAnimation and RadNoAnimation are independent booleans, and the defaults set
        /// only the first.
        /// </summary>
        public bool RadFadeOutAnimation = true;
        public bool RadNoAnimation;
        // A system family, because the built-in OSD font is a hidden resource.
        public string FontFamily = System.Drawing.FontFamily.GenericSansSerif.Name;
        public float FontSize = 22;
        public FontStyle FontStyle = FontStyle.Regular;
        public string FontSmFamily = System.Drawing.FontFamily.GenericSansSerif.Name;
        public float FontSmSize = 14;
        public FontStyle FontSmStyle = FontStyle.Regular;
        public int NbAppVolNumOfApps = 3;
        public int NbAppVolTriangleSize = 8;
        public int NbAppVolVPadding = 8;
        public int NbBgOpacity = 90;
        public int NbBorderRadius = 10;
        public int NbFadeOutDuration = 200;
        public int NbHeight = 60;
        public int NbHideIn = 1500;
        public int NbIconSize = 32;
        public int NbOpacity = 100;
        public int NbSoundSwitchHeight = 10;
        public int NbSoundSwitchTriangleSize = 8;
        public int NbSpacing = 10;
        public int NbSpacing2 = 8;
        public int NbTrackHeight = 6;
        public int NbWidth = 300;
    }

    /// <summary>
    /// Each colour has a boolean beside it. Every boolean starts false, and every colour starts
    /// with the value written here.
    /// </summary>
    public sealed class OSDColors
    {
        /// <summary>
        /// Not tied to the colour fields: changing the theme does not rewrite them.
        /// </summary>
        public ColorTheme ColorTheme = ColorTheme.Dark;
        public Color ColBgWindow = Color.Black;
        public bool CkColBgWindow;
        public Color ColTxt = Color.White;
        public bool CkColTxt;
        public Color ColBgTrack = Color.Gray;
        public bool CkColBgTrack;
        public Color ColFgTrack = Color.White;
        public bool CkColFgTrack;
        public Color ColTriangle = Color.White;
        public bool CkColTriangle;
        public Color ColSelected = Color.Gray;
        public bool CkColSelected;
        public Color ColMuted = Color.Gray;
        public bool CkColMuted;
        public Color ColIcons = Color.White;
        public bool CkColIcons;

        /// <summary>
        /// MemberwiseClone gives a fully separate copy, because every field is an enum, a bool or a
        /// Color struct, so the copy shares no mutable object with the original.
        /// </summary>
        public OSDColors Clone()
        {
            return (OSDColors)MemberwiseClone();
        }
    }
}
