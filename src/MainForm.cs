/*
 * Win32 interop, WinForms helpers and GDI+ drawing state for an on-screen volume display. WinApi
 * wraps user32, kernel32 and shell32 calls for key mapping, foreground-window and full-screen
 * checks, process paths and icons. It also has helpers for modifier keys, recursive control setup,
 * embedded fonts, rounded rectangles and icon loading. ComFloatBuffer reads per-channel peak
 * levels through an audio meter COM interface. OsdRenderer builds its fonts, formats, brushes and
 * tinted icon brushes once in its constructor from the OSD settings, and writes the static
 * IconSize and IconHeight that LoadIconBitmap and SelectIconBitmap read; until a renderer is built
 * they hold 32.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using NAudio.CoreAudioApi;

///////////////////////////////////
// WinApi
///////////////////////////////////
public static class WinApi
{
    #region WinOpen
    /// <summary>
    /// With map type 0 the value passed in is read as a virtual-key code and turned into a scan
    /// code; with map type 1 a scan code is turned back into a virtual-key code, which is how
    /// ToScanCode and ToVirtualKey use it.
    /// </summary>
    [DllImport("User32.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MapVirtualKey(UInt32 uCode, UInt32 uMapType);
    [DllImport("user32.dll")]
    private static extern UInt32 MapVirtualKeyEx(uint uCode, uint uMapType, IntPtr dwhkl);
    [DllImport("user32.dll")]
    private static extern IntPtr GetKeyboardLayout(uint idThread);
    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);
    [DllImport("user32.dll")]
    public static extern uint GetWindowLong(IntPtr hwnd, int index);
    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hwnd, int index, uint value);

    // GetWindowThreadProcessId Auto
    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);
    [DllImport("kernel32.dll")]
    public static extern uint GetCurrentThreadId();
    [DllImport("user32.dll", SetLastError = true)]
    public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
    [DllImport("user32.dll")]
    public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);
    /// <summary>
    /// Fills WindowRect in screen coordinates; IsWindowFullScreen derives width as Right - Left and
    /// height as Bottom - Top from it.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern int GetWindowRect(IntPtr hWnd, out WindowRect lpRect);

    [DllImport("USER32.DLL")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("USER32.DLL")]
    public static extern IntPtr SetActiveWindow(IntPtr handle);

    [DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    /// <summary>
    /// Returns the number of characters copied, or 0 on failure; IsWindowFullScreen treats 0 as
    /// "not a desktop window".
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int GetClassName(IntPtr hwnd, System.Text.StringBuilder name, int count);

    /// <summary>
    /// Frees an unmanaged icon handle; GetIconFromFile uses it on the icon size it does not keep.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern bool DestroyIcon(IntPtr handle);
    #endregion

    /// <summary>
    /// Returns 0 when the key has no mapping.
    /// </summary>
    public static uint ToScanCode(uint keyChar) => MapVirtualKey(keyChar, 0);

    public static uint ToVirtualKey(uint keyChar) => MapVirtualKey(keyChar, 1);

    /// <summary>
    /// One shared collection for the whole process: LoadFontFromBytes adds faces to it and
    /// FindFontFamily searches only it, not the installed fonts.
    /// </summary>
    private static System.Drawing.Text.PrivateFontCollection primaryFontCollection = new System.Drawing.Text.PrivateFontCollection();

    /// <summary>
    /// Accepts the modifier flag and all three key codes, so both a KeyCode and a bare modifier
    /// match; the test is exact equality, so a combined value such as Control plus A does not
    /// match.
    /// </summary>
    public static bool IsCtrlKey(Keys key)
    {
        return (key == Keys.Control ||
                key == Keys.ControlKey ||
                key == Keys.LControlKey ||
                key == Keys.RControlKey);
    }

    public static bool IsShiftKey(Keys key)
    {
        return (key == Keys.Shift ||
                key == Keys.ShiftKey ||
                key == Keys.LShiftKey ||
                key == Keys.RShiftKey);
    }

    public static bool IsAltKey(Keys key)
    {
        return (key == Keys.Alt ||
                key == Keys.Menu ||
                key == Keys.LMenu ||
                key == Keys.RMenu);
    }

    /// <summary>
    /// Sequential layout of four ints in this order matches the Win32 RECT that GetWindowRect
    /// writes into.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowRect
    {
        public int Left;        // x position of upper-left corner
        public int Top;         // y position of upper-left corner
        public int Right;       // x position of lower-right corner
        public int Bottom;      // y position of lower-right corner
    }

    /// <summary>
    /// Sets the non-public DoubleBuffered property through reflection on every descendant at any
    /// depth, but not on the control passed in itself.
    /// </summary>
    public static void EnableDoubleBuffering(Control control)
    {
        PropertyInfo prop = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (Control control2 in control.Controls)
        {
            prop.SetValue(control2, true, null);

            if (control2.Controls.Count > 0)
            {
                EnableDoubleBuffering(control2);
            }
        }
    }

    /// <summary>
    /// Folds left, right and generic variants into the modifier flag, e.g. LShiftKey becomes
    /// Keys.Shift and RMenu becomes Keys.Alt; any other key comes back unchanged, and since the
    /// three sets do not overlap at most one branch applies.
    /// </summary>
    public static Keys NormalizeModifier(Keys keyCode)
    {
        if (IsCtrlKey(keyCode))
        {
            keyCode = Keys.Control;
        }

        if (IsShiftKey(keyCode))
        {
            keyCode = Keys.Shift;
        }

        if (IsAltKey(keyCode))
        {
            keyCode = Keys.Alt;
        }

        return keyCode;
    }

    /// <summary>
    /// Walks all descendants depth-first, setting Enabled to value on each.
    /// </summary>
    public static void SetEnabledExcept(Control control, Control exception, bool value)
    {
        foreach (Control childControl in control.Controls)
        {
            childControl.Enabled = value;
            SetEnabledExcept(childControl, exception, value);

            // This runs after the recursion, so the exception itself ends up enabled while its own
            // children keep the value passed in.
            if (childControl.Equals(exception))
            {
                childControl.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Joins the key names with "+", e.g. Control, Shift and F5 give "Control+Shift+F5"; a null
    /// hotkey gives MainForm.NoHotkeyText and an empty key list gives an empty string.
    /// </summary>
    public static string HotkeyToString(Hotkey hotkey)
    {
        if (hotkey == null)
        {
            return MainForm.NoHotkeyText;
        }

        var hotkeys = new List<string>();
        foreach (HotkeyKey key in hotkey.Keys)
        {
            hotkeys.Add(key.Key.ToString());
        }

        return String.Join("+", hotkeys);
    }

    /// <summary>
    /// Every Label at any depth keeps its set size and cuts overflowing text with an ellipsis;
    /// children of labels are visited as well.
    /// </summary>
    public static void ConfigureLabels(Control control)
    {
        foreach (Control childControl in control.Controls)
        {
            if (childControl is System.Windows.Forms.Label)
            {
                ((System.Windows.Forms.Label)childControl).AutoSize = false;
                ((System.Windows.Forms.Label)childControl).AutoEllipsis = true;
            }

            // Check for child controls
            if (childControl.Controls.Count > 0)
            {
                ConfigureLabels(childControl);
            }
        }
    }

    /// <summary>
    /// Reads the attribute from the enum member's field; SingleOrDefault gives null when it is
    /// absent and throws if it occurs more than once. A value that is not a named member makes
    /// GetName return null, and GetField then throws.
    /// </summary>
    public static TAttribute GetAttribute<TAttribute>(this System.Enum enumValue)
        where TAttribute : System.Attribute
    {
        System.Type type = enumValue.GetType();
        string name = System.Enum.GetName(type, enumValue);
        return type.GetField(name)
            .GetCustomAttributes(false)
            .OfType<TAttribute>()
            .SingleOrDefault();
    }

    /// <summary>
    /// Matches the family name exactly and returns null when no loaded font has that name.
    /// </summary>
    public static FontFamily FindFontFamily(string fontName) => primaryFontCollection.Families.FirstOrDefault(font => font.Name == fontName);

    /// <summary>
    /// The array is pinned so its address stays fixed while GDI+ reads it; the handle is released
    /// in finally even when AddMemoryFont throws.
    /// </summary>
    public static void LoadFontFromBytes(byte[] byteFont)
    {
        var selfPointer = GCHandle.Alloc(byteFont, GCHandleType.Pinned);
        var ptrFont = selfPointer.AddrOfPinnedObject();

        try
        {
            primaryFontCollection.AddMemoryFont(ptrFont, byteFont.Length);
        }
        finally
        {
            selfPointer.Free();
        }
    }

    /// <summary>
    /// Compares the process id that owns the foreground window with our own; no foreground window,
    /// or any exception, gives false.
    /// </summary>
    public static bool IsCurrentProcessForeground()
    {
        try
        {
            IntPtr hwnd = GetForegroundWindow();
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            int pid;
            using (Process process = Process.GetCurrentProcess())
            {
                pid = process.Id;
            }

            int foregroundWindowPID;
            GetWindowThreadProcessId(hwnd, out foregroundWindowPID);

            return foregroundWindowPID == pid;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Setting 1 maps to Multimedia, 2 to Communications, and any other value, 0 included, to
    /// Console; GetAudioRoleValue repeats the same mapping for the app's AudioRole enum, so the two
    /// must be changed together.
    /// </summary>
    public static Role GetAudioRole()
    {
        if (SettingsIO.DeviceRole == 1)
        {
            return Role.Multimedia;
        }

        if (SettingsIO.DeviceRole == 2)
        {
            return Role.Communications;
        }

        return Role.Console;
    }

    public static AudioRole GetAudioRoleValue()
    {
        if (SettingsIO.DeviceRole == 1)
        {
            return AudioRole.Multimedia;
        }

        if (SettingsIO.DeviceRole == 2)
        {
            return AudioRole.Communications;
        }

        return AudioRole.Console;
    }

    public static bool IsForegroundFullScreen()
    {
        return IsWindowFullScreen(GetForegroundWindow());
    }

    /// <summary>
    /// The desktop classes Progman and WorkerW are excluded because they cover the whole screen.
    /// Any other window counts only when its size equals exactly the bounds of the monitor it is
    /// on, e.g. 1920x1080 on a 1920x1080 screen; 1920x1040 does not. Its position is not compared,
    /// and a zero handle gives false.
    /// </summary>
    public static bool IsWindowFullScreen(IntPtr hwnd)
    {
        bool isFullScreen = false;

        if (!hwnd.Equals(IntPtr.Zero))
        {
            // If foreground window is desktop or shell-window
            var className = new StringBuilder(256);
            Boolean isDesktop = false;

            if (GetClassName(hwnd, className, 256) > 0)
            {
                string classNameString = className.ToString();
                if (classNameString == "Progman" || classNameString == "WorkerW")
                {
                    isDesktop = true;
                }
            }

            // If class name not desktop or shell-window, compare resolution
            if (!isDesktop)
            {
                GetWindowRect(hwnd, out WindowRect appBounds);
                Rectangle screenBounds = Screen.FromHandle(hwnd).Bounds;

                if ((appBounds.Bottom - appBounds.Top) == screenBounds.Height && (appBounds.Right - appBounds.Left) == screenBounds.Width)
                {
                    isFullScreen = true;
                }
            }
        }

        return isFullScreen;
    }

    /// <summary>
    /// MainModule is tried first; reading it can throw for some processes, and that exception is
    /// swallowed so the QueryFullProcessImageName path runs instead. Any later failure, or a zero
    /// return from that call, yields null.
    /// </summary>
    public static string GetProcessPath(this Process Process, int buffer)
    {
        try
        {
            string output = null;

            try
            {
                output = Process.MainModule.FileName;
                if (!String.IsNullOrEmpty(output))
                {
                    return output;
                }
            }
            catch
            {
            }

            var sb = new StringBuilder(buffer);
            uint size = (uint)sb.Capacity + 1;
            if (QueryFullProcessImageName(Process.Handle, 0, sb, ref size) == 0)
            {
                return null;
            }

            return sb.ToString();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Nonzero on success; the second argument carries the path-format flags, where 0 asks for a
    /// Win32 path, and lpdwSize goes in as the buffer size and comes back as the number of
    /// characters written.
    /// </summary>
    [DllImport("Kernel32.dll")]
    static extern uint QueryFullProcessImageName(
       [In] IntPtr hProcess,
       [In] uint processAccess,
       [Out] StringBuilder lpExeName,
       [In][Out] ref uint lpdwSize
    );

    /// <summary>
    /// Looks up the executable path with a 1024-character buffer, then takes the icon associated
    /// with that file; any exception, including one from a null path, gives null.
    /// </summary>
    public static Icon GetProcessIcon(this Process process)
    {
        try
        {
            string path = GetProcessPath(process, 1024);
            return (Icon.ExtractAssociatedIcon(path));
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// Same lookup for an arbitrary file path, and any exception again gives null.
    /// </summary>
    public static Icon GetFileIcon(string path)
    {
        try
        {
            return (Icon.ExtractAssociatedIcon(path));
        }
        catch
        {
        }

        return null;
    }

    [DllImport("Shell32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
    static extern int ExtractIconExW([MarshalAs(UnmanagedType.LPWStr)] string lpszFile, int nIconIndex, out IntPtr phiconLarge, out IntPtr phiconSmall, int nIcons);

    /// <summary>
    /// The icon index is passed straight to ExtractIconExW, and bLargeIcon decides which of the two
    /// sizes is wrapped and returned; any exception gives null.
    /// </summary>
    public static Icon GetIconFromFile(string fileName, int iIndex, bool bLargeIcon)
    {
        try
        {
            // Asks for exactly one icon at the given index. Both the large and the small handle
            // are filled, only one is wrapped, and the other is destroyed.
            ExtractIconExW(fileName, iIndex, out IntPtr p_Large, out IntPtr p_Small, 1);
            DestroyIcon(bLargeIcon ? p_Small : p_Large);

            return (Icon.FromHandle(bLargeIcon ? p_Large : p_Small));
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// With rounded borders turned off in the OSD settings, a plain rectangle is filled with
    /// anti-aliasing off so its edges stay crisp, cornerRadius is ignored, and the previous
    /// smoothing mode is restored.
    /// </summary>
    public static void FillRoundedRect(Graphics gfx, Brush brush, Rectangle rectangle, int cornerRadius)
    {
        if (!SettingsIO.OSDVolumeSettings.OSDVisuals.CkBorderRounded)
        {
            var oldSmoothing = gfx.SmoothingMode;
            gfx.SmoothingMode = SmoothingMode.None;
            gfx.FillRectangle(brush, rectangle);
            gfx.SmoothingMode = oldSmoothing;
            return;
        }

        using(var path = CreateRoundedRectPath(rectangle, cornerRadius))
        {
            gfx.FillPath(brush, path);
        }
    }

    public static void FillPathBrush(Graphics gfx, Brush brush, GraphicsPath path)
    {
        gfx.FillPath(brush, path);
    }

    /// <summary>
    /// Builds four quarter arcs clockwise from the top-left. GraphicsPath joins consecutive arcs
    /// with straight edges, and CloseFigure joins the last arc back to the first. For bounds
    /// (0,0,100,40) with radius 8, the 16x16 arc squares sit at (0,0), (84,0), (84,24) and (0,24).
    /// The caller owns the returned path and must dispose it, as FillRoundedRect does.
    /// </summary>
    public static GraphicsPath CreateRoundedRectPath(Rectangle bounds, int cornerRadius)
    {
        int diameter = cornerRadius * 2;
        var size = new Size(diameter, diameter);
        var arc = new Rectangle(bounds.Location, size);
        var path = new GraphicsPath();

        // Radius 0 adds the rectangle directly instead of arcs of zero size.
        if (cornerRadius == 0)
        {
            path.AddRectangle(bounds);
            return path;
        }

        // top left arc
        path.AddArc(arc, 180, 90);

        // top right arc
        arc.X = bounds.Right - diameter;
        path.AddArc(arc, 270, 90);

        // bottom right arc
        arc.Y = bounds.Bottom - diameter;
        path.AddArc(arc, 0, 90);

        // bottom left arc 
        arc.X = bounds.Left;
        path.AddArc(arc, 90, 90);

        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Inclusive on every edge: x 10 with width 5 accepts 10 through 15, six columns, whereas
    /// Rectangle.Contains leaves out the right and bottom edges.
    /// </summary>
    public static bool IsPointInRect(int xBound, int yBound, int widthBound, int heightBound, int xPos, int yPos)
    {
        return xPos >= xBound &&
               xPos <= xBound + widthBound &&
               yPos >= yBound &&
               yPos <= yBound + heightBound;
    }

    /// <summary>
    /// Halves round away from zero, so 2.5 gives 3 and -2.5 gives -3, where Math.Round's default
    /// would give 2 and -2.
    /// </summary>
    public static int RoundToInt(decimal number) => (int)Math.Round(number, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Only the first character is upper-cased, using invariant rules, e.g. "volume" becomes
    /// "Volume"; one-character words and words that already start with a non-lowercase character
    /// come back unchanged.
    /// </summary>
    public static string CapitalizeFirst(string word)
    {
        if (!String.IsNullOrEmpty(word) && word.Count() > 1 && char.IsLower(word[0]))
        {
            return word[0].ToString().ToUpperInvariant() + word.Substring(1);
        }

        return word;
    }

    /// <summary>
    /// A source like "shell32.dll,4" is split on commas: the last part is the icon index and the
    /// part before it the file. If that index does not parse, the whole string goes to
    /// BitmapUtil.GetBitmap, and only if that returns null is icon 0 extracted. Sizes come from the
    /// static OsdRenderer.IconSize.
    /// </summary>
    public static Bitmap LoadIconBitmap(string iconSource)
    {
        if (String.IsNullOrEmpty(iconSource))
        {
            return null;
        }

        if (iconSource.Contains(','))
        {
            var iconVs = iconSource.Split(',');

            if (iconVs.Length >= 2 && Int32.TryParse(iconVs.Last(), out int iconIndex))
            {
                return IconExtractor.ExtractIconBitmap(iconVs.ElementAt(iconVs.Length - 2), iconIndex, OsdRenderer.IconSize);
            }
        }

        return BitmapUtil.GetBitmap(iconSource, OsdRenderer.IconSize) ??
               IconExtractor.ExtractIconBitmap(iconSource, 0, OsdRenderer.IconSize);
    }

    /// <summary>
    /// E.g. a wParam of 0x00020040 shifts to 0x0002 and gives 2; the low word is dropped.
    /// </summary>
    public static class Macros
    {
        /// <summary>
        /// The high word of an X-button message's wParam: 1 for XButton1, 2 for XButton2.
        /// </summary>
        public static ushort GetXButtonWParam(IntPtr wParam) => (ushort)((wParam.ToInt64() >> 16) & 0xFFFF);
    }
}

/// <summary>
/// Each indexer read asks the meter for the channel count and then all channel peaks, so reading N
/// channels makes N full queries. A failing HRESULT becomes an exception through
/// ThrowExceptionForHR, and a channel outside the count throws IndexOutOfRangeException.
/// </summary>
public sealed class ComFloatBuffer
{
    private readonly ComAudioMeter _audioMeter = null;

    internal ComFloatBuffer(ComAudioMeter audioMeter)
    {
        _audioMeter = audioMeter;
    }

    public int GetCount()
    {
        Marshal.ThrowExceptionForHR(_audioMeter.GetMeteringChannelCount(out int channelCount));
        return channelCount;
    }

    public float this[int channel]
    {
        get
        {
            float[] floatsToRead = new float[GetCount()];
            // Pinning keeps the array at a fixed address while the COM call writes the peaks into
            // it; the handle is freed in finally even if the call fails.
            GCHandle guk = GCHandle.Alloc(floatsToRead, GCHandleType.Pinned);
            try
            {
                Marshal.ThrowExceptionForHR(_audioMeter.GetChannelsPeakValues(floatsToRead.Length, guk.AddrOfPinnedObject()));
            }
            finally
            {
                guk.Free();
            }
            return floatsToRead[channel];
        }
    }
}

/// <summary>
/// Holds every font, format, brush and icon texture the OSD is drawn with. All of them are built
/// once in the constructor from the settings passed in, and the public fields are read by the
/// drawing code afterwards.
/// </summary>
public sealed class OsdRenderer
{
    public MainForm Host;

    public OsdController Style;

    public Font PrimaryFont;
    public Font SecondaryFont;

    public StringFormat EllipsisFormat;
    public StringFormat CenterFormat;

    public SolidBrush SecondaryBrush;
    public SolidBrush PrimaryBrush;
    public SolidBrush AccentBrush;

    // Margins and switch dimensions
    public int TextPadding = 0;
    public int AppVolumePadding = 0;
    public int SlotWidth = 0;
    public int SlotHeight = 0;
    public int TrackAreaHeight = 0;
    public int SoundSwitchAreaHeight = 0;

    public OSDVolumeSettings OsdSettings;

    public TextureBrush
        IconBrushPrimary,
        IconBrushSecondary,
        IconBrushTertiary,
        IconBrushMuted,
        IconBrushShaded,
        SoundSwitchBrush,
        SoundSwitchShadedBrush;

    public ImageAttributes IconColorAttributes;
    public ImageAttributes DimmedIconAttributes;
    public ImageAttributes ShadedIconAttributes;

    public List<Bitmap> BitmapCache = new List<Bitmap>();

    /// <summary>
    /// The static IconSize is written first because SelectIconBitmap, which runs further down,
    /// reads it. The area heights derive from it: with track height 20, icon 32 and padding 4,
    /// TrackAreaHeight is max(20, 32) + 4 = 36, and with a switch height of 10,
    /// SoundSwitchAreaHeight is 32 + 10 = 42.
    /// </summary>
    public OsdRenderer(MainForm host, ref OsdController style, ref OSDVolumeSettings osdSettings)
    {
        OsdSettings = osdSettings;
        // These are static, so the most recently built renderer sets the icon size for every user,
        // LoadIconBitmap included.
        IconSize = OsdSettings.OSDVisuals.NbIconSize;
        IconHeight = IconSize;

        TextPadding = OsdSettings.OSDVisuals.NbSpacing;
        AppVolumePadding = OsdSettings.OSDVisuals.NbAppVolVPadding;

        Host = host;
        Style = style;

        TrackAreaHeight = Math.Max(OsdSettings.OSDVisuals.NbTrackHeight, IconHeight) + AppVolumePadding;
        SoundSwitchAreaHeight = IconHeight + OsdSettings.OSDVisuals.NbSoundSwitchHeight;

        // Load fonts
        if (String.IsNullOrEmpty(OsdSettings.OSDVisuals.FontFamily))
        {
            // An empty family setting falls back to a family looked up in the private font
            // collection, at 22 pixels here and 14 for the secondary font; FindFontFamily returns
            // null when that family was never loaded.
            PrimaryFont = new Font(WinApi.FindFontFamily(StringLookup.LookupString(-1523887271)), 22, FontStyle.Regular, GraphicsUnit.Pixel);
        }
        else
        {
            PrimaryFont = new Font(OsdSettings.OSDVisuals.FontFamily, OsdSettings.OSDVisuals.FontSize, OsdSettings.OSDVisuals.FontStyle, GraphicsUnit.Pixel);
        }

        if (String.IsNullOrEmpty(OsdSettings.OSDVisuals.FontSmFamily))
        {
            SecondaryFont = new Font(WinApi.FindFontFamily(StringLookup.LookupString(-1523887271)), 14, FontStyle.Regular, GraphicsUnit.Pixel);
        }
        else
        {
            SecondaryFont = new Font(OsdSettings.OSDVisuals.FontSmFamily, OsdSettings.OSDVisuals.FontSmSize, OsdSettings.OSDVisuals.FontSmStyle, GraphicsUnit.Pixel);
        }

        // OSD Global title text formatting
        CenterFormat = new StringFormat(StringFormat.GenericTypographic);
        CenterFormat.LineAlignment = StringAlignment.Center;
        // Far alignment puts the title against the trailing edge, which is the right edge for
        // left-to-right text.
        CenterFormat.Alignment = OsdSettings.OSDVisuals.CkFontAlignCenter ? StringAlignment.Center : StringAlignment.Far;

        // Control names formatting
        EllipsisFormat = new StringFormat(StringFormat.GenericTypographic);
        EllipsisFormat.LineAlignment = StringAlignment.Center;
        // NoWrap keeps names on one line, and with EllipsisCharacter trimming, overflow ends in
        // "…".
        EllipsisFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
        EllipsisFormat.Trimming = StringTrimming.EllipsisCharacter;
        EllipsisFormat.Alignment = StringAlignment.Near;

        // Fonts colors
        PrimaryBrush = new SolidBrush(ColorPalette.White05());
        SecondaryBrush = new SolidBrush(ColorPalette.White03());
        AccentBrush = new SolidBrush(ColorPalette.White01());

        //
        // Icons
        //
        bool useThemeIcons = !OsdSettings.OSDVisuals.OSDColors.CkColIcons;
        float TwR = 1f;
        float TwG = 1f;
        float TwB = 1f;
        float TwA = 1f;

        if (!useThemeIcons)
        {
            // E.g. a custom color of (A 255, R 255, G 128, B 0) gives factors 1, about 0.502, 0
            // and 1, so each pixel's channels are scaled by those amounts.
            TwR = OsdSettings.OSDVisuals.OSDColors.ColIcons.R / 255F;
            TwG = OsdSettings.OSDVisuals.OSDColors.ColIcons.G / 255F;
            TwB = OsdSettings.OSDVisuals.OSDColors.ColIcons.B / 255F;
            TwA = OsdSettings.OSDVisuals.OSDColors.ColIcons.A / 255F;
        }

        // Icons tinted with the custom icon color
        ColorMatrix mtxTint = new ColorMatrix(new float[][]
            {
                new float[] {TwR, 0, 0, 0, 0},
                new float[] {0, TwG, 0, 0, 0},
                new float[] {0, 0, TwB, 0, 0},
                new float[] {0, 0, 0, TwA, 0},
                new float[] {0, 0, 0, 0, 1}
             });

        IconColorAttributes = new ImageAttributes();
        IconColorAttributes.SetColorMatrix(mtxTint, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

        // Same but with reduced alpha, so they look duller
        ColorMatrix mtxHoverHalf = new ColorMatrix(new float[][]
            {
                new float[] {1f, 0, 0, 0, 0},
                new float[] {0, 1f, 0, 0, 0},
                new float[] {0, 0, 1f, 0, 0},
                new float[] {0, 0, 0, 0.6f, 0},
                new float[] {0, 0, 0, 0, 1}
             });
        DimmedIconAttributes = new ImageAttributes();
        DimmedIconAttributes.SetColorMatrix(mtxHoverHalf, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

        // The shaded alpha is 0.6 times the custom alpha, e.g. A 200 gives 200 / 255 * 0.6, about
        // 0.47; with theme icons it stays 0.6.
        float factorA = 0.6f;
        float factorR = 1f;
        float factorG = 1f;
        float factorB = 1f;

        if (!useThemeIcons)
        {
            factorA = Math.Max(0, Math.Min(255, OsdSettings.OSDVisuals.OSDColors.ColIcons.A / 255F * factorA));
            factorR = OsdSettings.OSDVisuals.OSDColors.ColIcons.R / 255F;
            factorG = OsdSettings.OSDVisuals.OSDColors.ColIcons.G / 255F;
            factorB = OsdSettings.OSDVisuals.OSDColors.ColIcons.B / 255F;
        }

        ColorMatrix mtxHoverHalfColorMtx = new ColorMatrix(new float[][]
            {
                    new float[] {factorR, 0, 0, 0, 0},
                    new float[] {0, factorG, 0, 0, 0},
                    new float[] {0, 0, factorB, 0, 0},
                    new float[] {0, 0, 0, factorA, 0},
                    new float[] {0, 0, 0, 0, 1}
             });
        ShadedIconAttributes = new ImageAttributes();
        ShadedIconAttributes.SetColorMatrix(mtxHoverHalfColorMtx, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

        // With icons hidden, none of the icon or sound-switch brushes are created and they remain
        // null.
        if (!OsdSettings.OSDVisuals.CkHideIcon)
        {
            Bitmap primaryIcon = null, secondaryIcon = null, mutedIcon = null, soundSwitchIcon = null;

            if (!useThemeIcons)
            {
                primaryIcon = SelectIconBitmap(IconResources.PrimaryTint256(), IconResources.PrimaryTint128(), IconResources.PrimaryTint64(), IconResources.PrimaryTint48(), IconResources.PrimaryTint32(), IconResources.PrimaryTint16());
                // The rectangle crops the bitmap to IconSize by IconHeight, and the tint is
                // applied through the image attributes when the brush is made.
                IconBrushPrimary = new TextureBrush(primaryIcon, new Rectangle(0, 0, IconSize, IconHeight), IconColorAttributes);

                secondaryIcon = SelectIconBitmap(IconResources.SecondaryTint256(), IconResources.SecondaryTint128(), IconResources.SecondaryTint64(), IconResources.SecondaryTint48(), IconResources.SecondaryTint32(), IconResources.SecondaryTint16());
                IconBrushSecondary = new TextureBrush(secondaryIcon, new Rectangle(0, 0, IconSize, IconHeight), IconColorAttributes);

                mutedIcon = SelectIconBitmap(IconResources.MutedTint256(), IconResources.MutedTint128(), IconResources.MutedTint64(), IconResources.MutedTint48(), IconResources.MutedTint32(), IconResources.MutedTint16());
                IconBrushMuted = new TextureBrush(mutedIcon, new Rectangle(0, 0, IconSize, IconHeight), IconColorAttributes);
                IconBrushShaded = new TextureBrush(mutedIcon, new Rectangle(0, 0, IconSize, IconHeight), ShadedIconAttributes);
            }
            else
            {
                // A theme other than Dark or Light creates none of these four brushes.
                if (OsdSettings.OSDVisuals.OSDColors.ColorTheme == ColorTheme.Dark)
                {
                    primaryIcon = SelectIconBitmap(IconResources.PrimaryDark256(), IconResources.PrimaryDark128(), IconResources.PrimaryDark64(), IconResources.PrimaryDark48(), IconResources.PrimaryDark32(), IconResources.PrimaryDark16());
                    IconBrushPrimary = new TextureBrush(primaryIcon, WrapMode.Clamp);

                    secondaryIcon = SelectIconBitmap(IconResources.SecondaryDark256(), IconResources.SecondaryDark128(), IconResources.SecondaryDark64(), IconResources.SecondaryDark48(), IconResources.SecondaryDark32(), IconResources.SecondaryDark16());
                    IconBrushSecondary = new TextureBrush(secondaryIcon, WrapMode.Clamp);

                    mutedIcon = SelectIconBitmap(IconResources.MutedDark256(), IconResources.MutedDark128(), IconResources.MutedDark64(), IconResources.MutedDark48(), IconResources.MutedDark32(), IconResources.MutedDark16());
                    IconBrushMuted = new TextureBrush(mutedIcon, WrapMode.Clamp);
                    IconBrushShaded = new TextureBrush(mutedIcon, new Rectangle(0, 0, IconSize, IconHeight), DimmedIconAttributes);
                }

                if (OsdSettings.OSDVisuals.OSDColors.ColorTheme == ColorTheme.Light)
                {
                    primaryIcon = SelectIconBitmap(IconResources.PrimaryLight256(), IconResources.PrimaryLight128(), IconResources.PrimaryLight64(), IconResources.PrimaryLight48(), IconResources.PrimaryLight32(), IconResources.PrimaryLight16());
                    IconBrushPrimary = new TextureBrush(primaryIcon, WrapMode.Clamp);

                    secondaryIcon = SelectIconBitmap(IconResources.SecondaryLight256(), IconResources.SecondaryLight128(), IconResources.SecondaryLight64(), IconResources.SecondaryLight48(), IconResources.SecondaryLight32(), IconResources.SecondaryLight16());
                    IconBrushSecondary = new TextureBrush(secondaryIcon, WrapMode.Clamp);

                    mutedIcon = SelectIconBitmap(IconResources.MutedLight256(), IconResources.MutedLight128(), IconResources.MutedLight64(), IconResources.MutedLight48(), IconResources.MutedLight32(), IconResources.MutedLight16());
                    IconBrushMuted = new TextureBrush(mutedIcon, WrapMode.Clamp);
                    IconBrushShaded = new TextureBrush(mutedIcon, new Rectangle(0, 0, IconSize, IconHeight), DimmedIconAttributes);
                }
            }

            // The sound-switch icon never takes the custom tint: it gets one plain brush and one
            // dimmed by the 0.6 alpha matrix.
            soundSwitchIcon = SelectIconBitmap(IconResources.SoundSwitch256(), IconResources.SoundSwitch128(), IconResources.SoundSwitch64(), IconResources.SoundSwitch48(), IconResources.SoundSwitch32(), IconResources.SoundSwitch16());
            SoundSwitchBrush = new TextureBrush(soundSwitchIcon, WrapMode.Clamp);
            SoundSwitchShadedBrush = new TextureBrush(soundSwitchIcon, new Rectangle(0, 0, IconSize, IconHeight), DimmedIconAttributes);

            // The texture brushes hold their own copies
            primaryIcon?.Dispose();
            secondaryIcon?.Dispose();
            mutedIcon?.Dispose();
            soundSwitchIcon?.Dispose();
        }
    }

    public static int IconSize = 32;
    public static int IconHeight = IconSize;
    public static int SmallIconSize = 24;
    public static int SmallIconHeight = SmallIconSize;

    /// <summary>
    /// Picks the bitmap matching the current icon size and resizes it when its width differs
    /// </summary>
    /// <param name="b256">Bitmap used above 128px</param>
    /// <param name="b128">Bitmap used above 64px up to 128px</param>
    /// <param name="b64">Bitmap used above 48px up to 64px</param>
    /// <param name="b48">Bitmap used above 32px up to 48px</param>
    /// <param name="b32">Bitmap used above 16px up to 32px</param>
    /// <param name="b16">Bitmap used at 16px</param>
    /// <returns></returns>
    public Bitmap SelectIconBitmap(Bitmap b256, Bitmap b128, Bitmap b64, Bitmap b48, Bitmap b32, Bitmap b16)
    {
        int size = IconSize;
        Bitmap img = null;

        if (size > 128)
        {
            img = b256;
        }

        if (size > 64 && size <= 128)
        {
            img = b128;
        }

        if (size > 48 && size <= 64)
        {
            img = b64;
        }
        else if (size > 32 && size <= 48)
        {
            img = b48;
        }
        else if (size > 16 && size <= 32)
        {
            img = b32;
        }
        else if (size == 16)
        {
            img = b16;
        }

        // Only bitmaps whose width is one of the six standard sizes are compared; a bitmap of any
        // other width is kept unscaled.
        if (img.Width == 256 && size != 256 ||
            img.Width == 128 && size != 128 ||
            img.Width == 64 && size != 64 ||
            img.Width == 48 && size != 48 ||
            img.Width == 32 && size != 32 ||
            img.Width == 16 && size != 16)
        {
            img = BitmapUtil.Resize(img, new Size(size, size));
        }

        BitmapCache.Add(img);
        return img;
    }

    /// <summary>
    /// Disposes every cached bitmap, skipping nulls, then empties the list; none of those bitmaps
    /// may be drawn afterwards.
    /// </summary>
    public void DisposeBitmaps()
    {
        foreach (var image in BitmapCache)
        {
            if (image != null)
            {
                image.Dispose();
            }
        }

        BitmapCache.Clear();
    }
}
