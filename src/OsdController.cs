/*
 * Builds and drives a volume on-screen display. Initialize sizes the window from the settings,
 * places it on a chosen screen, measures a text slot, and creates the overlay form, brushes and
 * master slider, then hooks the paint, close, click and wheel handlers. Show runs a setup once per
 * showing: fullscreen checks, click-through, and moving to the cursor's screen. When app volumes
 * are enabled, Show also schedules RebuildAppTracks about 200 ms later on the UI thread; that
 * method syncs sliders with AppSessions, sorts them and calls Show again to finish. Scroll and
 * selection state is shared by the click, wheel and paint paths; RebuildTracks clamps it and lays
 * out rows, ResetOnHide clears it on close, and ReleaseResources unhooks and disposes everything.
 */
using System;
using System.Linq;

public sealed class OsdController {
    public OsdRenderer Resources;
    private MainForm mainForm;
    public VolumeOsdForm Overlay;
    /// <summary>
    /// Outer OSD size in pixels. The overlay form is created and resized one pixel larger in each
    /// direction at every call in this class.
    /// </summary>
    public int Width;
    public int Height;
    private System.Drawing.SolidBrush backgroundBrush;
    private System.Drawing.SolidBrush arrowBrush;
    private System.Drawing.SolidBrush highlightBrush;
    private MasterVolumeHotkeyController.Models.OSDVolumeSettings osdSettings;
    private bool clickable;
    public bool IsInteractive;
    /// <summary>
    /// True until Show has run its per-showing setup. ResetOnHide sets it back when the overlay
    /// closes, so each new showing re-checks fullscreen state, position and app sessions.
    /// </summary>
    private bool stateDirty = true;
    /// <summary>
    /// Set by Show when the OSD must be closed instead of shown, either because a hide was
    /// requested or because the OSD hides over another fullscreen app. Cleared by ResetOnHide.
    /// </summary>
    private bool hideNext;
    private int borderRadius;
    public OsdVolumeSlider MasterTrack;
    public System.Collections.Generic.Dictionary<string, AudioSessionInfo> AppSessions = new System.Collections.Generic.Dictionary<string, AudioSessionInfo>();
    public System.Collections.Generic.Dictionary<string, OsdVolumeSlider> AppTracks = new System.Collections.Generic.Dictionary<string, OsdVolumeSlider>();
    /// <summary>
    /// Index in AppTracks order of the first app slider shown; RebuildTracks keeps it within
    /// 0..MaxScrollOffset.
    /// </summary>
    public int ScrollOffset;
    /// <summary>
    /// -1 selects the master row; 0 and up index app rows in AppTracks order.
    /// </summary>
    public int SelectedIndex = -1;
    public AudioSessionInfo SelectedSession;
    public bool KeyScrollActive;
    public int MaxScrollOffset;
    /// <summary>
    /// True while a delayed RebuildAppTracks is queued. Show drops other calls until that refresh
    /// calls back with fromUpdate set.
    /// </summary>
    private bool updatePending;
    /// <summary>
    /// Consecutive wheel ticks in one direction. lastScrollDown stays null until the first tick,
    /// then records whether the last tick went down.
    /// </summary>
    private int scrollTickCount;
    private System.Nullable<bool> lastScrollDown;
    public System.Windows.Forms.Screen TargetScreen;
    /// <summary>
    /// These defaults are replaced in Initialize from the visual settings. A size of 0 turns off
    /// both drawing and hit-testing of the matching arrows.
    /// </summary>
    private int arrowSize = 7;
    private int switchArrowSize = 9;
    /// <summary>
    /// Height reserved at the top for the output-device row; 0 when sound switching is disabled.
    /// </summary>
    public int SwitchSoundHeight;
    public System.Threading.Tasks.Task BackgroundTask;

    public OsdController(MainForm form, ref MasterVolumeHotkeyController.Models.OSDVolumeSettings settings) {
        Initialize(form, ref settings);
    }

    public void Initialize(MainForm form, ref MasterVolumeHotkeyController.Models.OSDVolumeSettings settings) {
        mainForm = form;
        osdSettings = settings;
        clickable = osdSettings.OSDVCkClickable;

        // Screen choice is applied in order, and each step can override the previous one: the
        // primary-monitor flag, then the cursor's screen, then a monitor matched by device name.
        // If no screen has that name, it falls back to the primary screen.
        if (osdSettings.OSDPos.DDMonitor.PrimaryMonitor) {
            TargetScreen = System.Windows.Forms.Screen.PrimaryScreen;
        }

        UpdateCursorScreen();

        if (!string.IsNullOrEmpty(osdSettings.OSDPos.DDMonitor.Monitor)) {
            var si = System.Linq.Enumerable.FirstOrDefault(System.Windows.Forms.Screen.AllScreens, s => s.DeviceName == osdSettings.OSDPos.DDMonitor.Monitor);
            if (si != null) {
                TargetScreen = si;
            }
            else {
                TargetScreen = System.Windows.Forms.Screen.PrimaryScreen;
            }
        }

        int
            curX, curY,
            rect_height,
            rect_width,
            num4,
            alpha,
            num5;

        // A class cannot pass this by ref, so a local copy is passed to the renderer.
        OsdController self = this;
        Resources = new OsdRenderer(mainForm, ref self, ref settings);
        arrowSize = osdSettings.OSDVisuals.NbAppVolTriangleSize;
        switchArrowSize = osdSettings.OSDVisuals.NbSoundSwitchTriangleSize;
        SwitchSoundHeight = 0;
        if (osdSettings.OSDVCkEnableSwitchSound)
            SwitchSoundHeight = Resources.SoundSwitchAreaHeight;

        rect_width = osdSettings.OSDVisuals.NbWidth;
        rect_height = osdSettings.OSDVisuals.NbHeight;
        borderRadius = osdSettings.OSDVisuals.NbBorderRadius;
        // With app volumes, the height holds the master row plus NbAppVolNumOfApps rows. For
        // example, borderRadius 10, TrackAreaHeight 40, 3 apps and a 30 px device row give 20 +
        // 40*4 + 30 = 210. RebuildTracks later shrinks it to the rows actually shown.
        if (osdSettings.OSDVCkEnableAppVols) {
            rect_height = borderRadius * 2
                + Resources.TrackAreaHeight * (osdSettings.OSDVisuals.NbAppVolNumOfApps + 1)
                + SwitchSoundHeight;
        }
        // A device row without app volumes holds just the master row under it; with neither
        // option, NbHeight stays.
        if (!osdSettings.OSDVCkEnableAppVols && osdSettings.OSDVCkEnableSwitchSound)
            rect_height = borderRadius * 2 + Resources.TrackAreaHeight + SwitchSoundHeight;
        Width = rect_width;
        Height = rect_height;

        curX = curY = 0;
        // Placement uses the size derived from settings before the overlay exists; if TargetScreen
        // is null, the corner stays at 0,0.
        ComputePosition(ref curX, ref curY, ref rect_width, ref rect_height, ref TargetScreen);

        // Fade-out duration handed to the overlay, with -1 when animation is turned off.
        num4 = osdSettings.OSDVisuals.NbFadeOutDuration;
        if (osdSettings.OSDVisuals.RadNoAnimation)
            num4 = -1;

        // Converts the opacity percentage to a 0..255 alpha; for example, 50 gives 127. Results
        // above 255 are capped.
        alpha = (int)(osdSettings.OSDVisuals.NbOpacity * 2.55);
        if (alpha > 255)
            alpha = 255;

        Overlay = new VolumeOsdForm(ref Resources, curX, curY, Width + 1, Height + 1, alpha, osdSettings.OSDVisuals.NbHideIn, num4, clickable, ref IsInteractive, ref TargetScreen);

        // Measures a sample string to size the value slot, in a font 2 px larger than PrimaryFont,
        // or 6 px when CkHideVolTextLTNN is set. SlotWidth is reused as the width of the
        // device-switch click area and of the space kept right of the device name.
        System.Drawing.Graphics graphics = Overlay.CreateGraphics();
        System.Drawing.Font _font = new System.Drawing.Font(Resources.PrimaryFont.FontFamily, Resources.PrimaryFont.Size + (osdSettings.OSDVisuals.CkHideVolTextLTNN ? 6 : 2), Resources.PrimaryFont.Style, System.Drawing.GraphicsUnit.Pixel);

        System.Drawing.Size _size = System.Windows.Forms.TextRenderer.MeasureText(
            graphics,
            osdSettings.OSDVisuals.CkHideVolTextLTNN ? StringLookup.LookupString(-1523887954) : StringLookup.LookupString(-1523887948),
            _font,
            mainForm.ClientSize,
            System.Windows.Forms.TextFormatFlags.NoPadding);

        Resources.SlotWidth = _size.Width;
        Resources.SlotHeight = _size.Height;

        // The graphics and font were needed only for measuring.
        graphics.Dispose();
        _font.Dispose();

        // Background alpha is scaled and capped the same way as the window opacity.
        num5 = (int)(osdSettings.OSDVisuals.NbBgOpacity * 2.55);
        if (num5 > 255)
            num5 = 255;

        backgroundBrush = new System.Drawing.SolidBrush(ColorPalette.ij(num5));
        arrowBrush = new System.Drawing.SolidBrush(ColorPalette.ij());
        highlightBrush = new System.Drawing.SolidBrush(ColorPalette.ik());

        Overlay.AddPaintHandler(RenderOsd);

        Overlay.AddCloseHandler(ResetOnHide);

        Overlay.AddMouseDownHandler(OnMouseDown);

        // The wheel handler is hooked only when app volumes and mouse scrolling are both enabled.
        // ReleaseResources unhooks it unconditionally, and removing a handler that was never added
        // has no effect.
        if (Resources.OsdSettings.OSDVCkEnableAppVols && Resources.OsdSettings.OSDVCkAppVolAllowMouseScroll) {
            Overlay.MouseWheel += OnMouseWheel;
        }

        // With only the master slider, the slider is centered vertically; for example, Height 60
        // and TrackAreaHeight 40 give a top of 10. Otherwise it sits directly under the device row
        // at borderRadius + SwitchSoundHeight, and app rows follow below it.
        if (!osdSettings.OSDVCkEnableAppVols && !osdSettings.OSDVCkEnableSwitchSound)
            MasterTrack = new OsdVolumeSlider(ref Resources, ref Overlay, borderRadius, (Height / 2) - (Resources.TrackAreaHeight / 2), Width - (borderRadius * 2), Resources.TrackAreaHeight, osdSettings.OSDVisuals.NbTrackHeight, null);
        else
            MasterTrack = new OsdVolumeSlider(ref Resources, ref Overlay, borderRadius, borderRadius + SwitchSoundHeight, Width - (borderRadius * 2), Resources.TrackAreaHeight, osdSettings.OSDVisuals.NbTrackHeight, null);

        MasterTrack.Show();
    }

    /// <summary>
    /// Acts only when the cursor-monitor option is on; otherwise TargetScreen is left unchanged.
    /// </summary>
    private void UpdateCursorScreen() {
        if (osdSettings.OSDPos.DDMonitor.CursorMonitor) {
            TargetScreen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
        }
    }

    /// <summary>
    /// Hit-tests the two scroll arrows that RenderOsd draws, each padded by 15 px on both sides and
    /// on its outer side. It also hit-tests the device-switch slot at the right end of the device
    /// row.
    /// </summary>
    private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
        if (arrowSize > 0) {
            var mid = Width / 2;
            bool tap = false;
            var triSearch = 15;
            // The down-arrow area starts at the arrow's base under the last app row and extends
            // arrowSize + 15 px downward. It exists only while more rows can scroll into view.
            if (ScrollOffset < MaxScrollOffset) {
                var tri = new System.Drawing.Rectangle(
                    mid - arrowSize - triSearch,
                    borderRadius + (Resources.TrackAreaHeight * (osdSettings.OSDVisuals.NbAppVolNumOfApps + 1)) + SwitchSoundHeight,
                    arrowSize * 2 + triSearch * 2, arrowSize + triSearch);

                if (WinApi.IsPointInRect(tri.X, tri.Y, tri.Width, tri.Height, e.X, e.Y)) {
                    MoveDown(fromClick: false);
                    tap = true;
                }
            }
            // The up-arrow area ends at the base of the up arrow, just above the master slider,
            // and reaches arrowSize + 15 px upward.
            if (ScrollOffset > 0) {
                var tri = new System.Drawing.Rectangle(
                    mid - arrowSize - triSearch,
                    borderRadius + SwitchSoundHeight - arrowSize - triSearch,
                    arrowSize * 2 + triSearch * 2, arrowSize + triSearch);

                if (WinApi.IsPointInRect(tri.X, tri.Y, tri.Width, tri.Height, e.X, e.Y)) {
                    MoveUp(fromClick: false);
                    tap = true;
                }
            }
            // A scroll only re-lays rows. The OSD is redrawn and forced visible with the current
            // master volume and mute state only if RebuildTracks shows at least one app row.
            if (tap) {
                if (RebuildTracks()) {
                    Show((WinApi.RoundToInt(mainForm.Audio.MasterVolume()), mainForm.Audio.IsMuted()), true, false, false);
                }
            }
        }

        // Switching needs a default device and more than one device entry, the same condition
        // under which RenderOsd draws the switch arrow. The click area is SlotWidth wide and spans
        // the full device row.
        if (switchArrowSize > 0 && osdSettings.OSDVCkEnableSwitchSound && mainForm.DefaultDevice != null && mainForm.DeviceEntries.Count > 1) {
            int xPos = Width - borderRadius - Resources.TextPadding - Resources.SlotWidth;
            int yPos = borderRadius + (Resources.SoundSwitchAreaHeight / 2);
            var tri = new System.Drawing.Rectangle(xPos, yPos - Resources.SoundSwitchAreaHeight / 2, Resources.SlotWidth, Resources.SoundSwitchAreaHeight);

            if (WinApi.IsPointInRect(tri.X, tri.Y, tri.Width, tri.Height, e.X, e.Y)) {
                mainForm.SetDefaultAudioDevice(mainForm.GetNextDeviceId(), false);
            }
        }
    }

    /// <summary>
    /// Computes the top-left corner in screen coordinates for the configured anchor, offset inward
    /// by NbPosDistanceFromScreenEdge; width and height are only read. For example, Bottom on a
    /// 1920x1080 screen at the origin, with a 300x100 OSD and a 50 px distance, gives x = 960 - 150
    /// = 810 and y = 1080 - 100 - 50 = 930.
    /// </summary>
    public void ComputePosition(ref int x, ref int y, ref int width, ref int height, ref System.Windows.Forms.Screen screen) {
        // With no screen, x and y keep the caller's values, which are 0,0 at every call in this
        // class.
        if (screen == null) {
            return;
        }

        // An anchor not matched below leaves the corner at the screen's origin.
        x = screen.Bounds.X;
        y = screen.Bounds.Y;

        if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.Bottom) {
            x += (screen.Bounds.Width / 2) - (width / 2);
            y += screen.Bounds.Height - height - osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.BottomLeft) {
            x += 0 + osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
            y += screen.Bounds.Height - height - osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.BottomRight) {
            x += (screen.Bounds.Width - width - osdSettings.OSDPos.NbPosDistanceFromScreenEdge);
            y += screen.Bounds.Height - height - osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.Top) {
            x += (screen.Bounds.Width / 2) - (width / 2);
            y += osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.TopLeft) {
            x += osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
            y += osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.TopRight) {
            x += (screen.Bounds.Width - width - osdSettings.OSDPos.NbPosDistanceFromScreenEdge);
            y += osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.Left) {
            x += osdSettings.OSDPos.NbPosDistanceFromScreenEdge;
            y += (screen.Bounds.Height / 2) - (height / 2);
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.Right) {
            x += (screen.Bounds.Width - width - osdSettings.OSDPos.NbPosDistanceFromScreenEdge);
            y += (screen.Bounds.Height / 2) - (height / 2);
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.Center) {
            x += (screen.Bounds.Width / 2) - (width / 2);
            y += (screen.Bounds.Height / 2) - (height / 2);
        }
        else if (osdSettings.OSDPos.DDPos == MasterVolumeHotkeyController.Models.OSDVDDPos.Custom) {
            x += osdSettings.OSDPos.NbPosX;
            y += osdSettings.OSDPos.NbPosY;
        }
    }

    /// <summary>
    /// Close handler of the overlay. It stops the volume repeat timers, hands a locked overlay back
    /// to MainForm, and clears selection and per-showing flags so that the next Show redoes its
    /// setup.
    /// </summary>
    private void ResetOnHide(bool collapse) {
        if (mainForm.Profiles != null) {
            mainForm.Profiles.StopAppVolumeUpTimer();
            mainForm.Profiles.StopAppVolumeDownTimer();
            mainForm.Profiles.StopSystemVolumeTimers();
        }

        if (osdSettings.OSDVCkExpandOSDOnRepeatedPress && !collapse) {
            mainForm.PendingVolume = 1;
        }

        // ReapplyOsdState runs while the overlay is still locked; only then are the lock and pause
        // flags cleared.
        if (Overlay != null && Overlay.IsLocked) {
            OsdController self = this;
            mainForm.ReapplyOsdState(ref self, false);
            Overlay.IsLocked = false;
            Overlay.IsPaused = false;
        }

        SelectedIndex = -1;
        SelectedSession = null;
        KeyScrollActive = false;
        stateDirty = true;
        hideNext = false;
    }

    /// <summary>
    /// Counts ticks per direction and scrolls one row when the count reaches
    /// OSDVCkAppVolMouseScrollTickCount. A change of direction restarts the count at 1 for the
    /// current tick, and a scroll resets it to 0. For example, with a threshold of 3, the ticks up,
    /// up, down, up, up, up scroll up once, on the last tick. A delta of 0 changes nothing.
    /// </summary>
    private void OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e) {
        bool tap = false;
        if (e.Delta > 0) {
            if (!lastScrollDown.HasValue || !lastScrollDown.Value) {
                scrollTickCount++;
            }
            else {
                scrollTickCount = 1;
            }
            lastScrollDown = false;

            // A threshold of 1 or less scrolls on every tick.
            if (scrollTickCount >= osdSettings.OSDVCkAppVolMouseScrollTickCount) {
                MoveUp(fromClick: false);
                tap = true;
                scrollTickCount = 0;
            }
        }
        else if (e.Delta < 0) {
            if (!lastScrollDown.HasValue || lastScrollDown.Value) {
                scrollTickCount++;
            }
            else {
                scrollTickCount = 1;
            }
            lastScrollDown = true;

            if (scrollTickCount >= osdSettings.OSDVCkAppVolMouseScrollTickCount) {
                MoveDown(fromClick: false);
                tap = true;
                scrollTickCount = 0;
            }
        }

        if (tap) {
            if (RebuildTracks()) {
                Show((WinApi.RoundToInt(mainForm.Audio.MasterVolume()), mainForm.Audio.IsMuted()), true, false, false);
            }
        }
    }

    /// <summary>
    /// Stops the repeat timers of whatever the selection drives: app-volume timers when an app row
    /// is selected, master timers when SelectedIndex is -1. Any other negative value stops nothing.
    /// </summary>
    public void RefreshHotkeyState() {
        if (mainForm.Profiles != null) {
            if (SelectedIndex >= 0) {
                mainForm.Profiles.StopAppVolumeUpTimer();
                mainForm.Profiles.StopAppVolumeDownTimer();
            }
            else if (SelectedIndex == -1) {
                mainForm.Profiles.StopVolumeUpTimer();
                mainForm.Profiles.StopVolumeDownTimer();
            }
        }
    }

    /// <summary>
    /// Does nothing when there are no app sessions. With fromClick, the selection advances up to
    /// the last session, and the view scrolls one row unless the new selection is index 0 or the
    /// end is reached; from -1, the first call selects 0 without scrolling. Without fromClick, only
    /// ScrollOffset moves.
    /// </summary>
    public void MoveDown(bool fromClick) {
        if (AppSessions != null && AppSessions.Count > 0) {
            if (fromClick) {
                if (SelectedIndex < AppSessions.Count - 1) {
                    SelectedIndex++;
                }
                if (SelectedIndex > 0 && ScrollOffset < MaxScrollOffset) {
                    ScrollOffset++;
                }
            }
            else {
                if (ScrollOffset < MaxScrollOffset) {
                    ScrollOffset++;
                }
            }
            RefreshHotkeyState();
        }
    }

    /// <summary>
    /// Unlike MoveDown, this runs even with no app sessions. ScrollOffset stops at 0, and with
    /// fromClick, SelectedIndex stops at -1, the master row.
    /// </summary>
    public void MoveUp(bool fromClick) {
        if (ScrollOffset > 0) {
            ScrollOffset--;
        }
        if (fromClick) {
            if (SelectedIndex > -1)
                SelectedIndex--;
        }
        RefreshHotkeyState();
    }

    /// <summary>
    /// Drops the entries keyed by session.GetSessionId() from both dictionaries, re-lays the rows, and redraws
    /// only if the OSD is visible.
    /// </summary>
    public void AddAppSession(AudioSessionInfo session) {
        // Both Where queries are lazy and are enumerated inside the removal calls; RemoveTracks
        // collects keys before it touches the dictionary.
        mainForm.Audio.RemoveSessions(ref AppSessions, AppSessions.Where(m => m.Key == session.GetSessionId()));
        RemoveTracks(ref AppTracks, AppTracks.Where(m => m.Key == session.GetSessionId()));
        // Its result is ignored here, but it still recomputes scroll limits, the selected session
        // and the window height.
        RebuildTracks();
        if (!IsOsdHidden()) {
            Show((WinApi.RoundToInt(mainForm.Audio.MasterVolume()), mainForm.Audio.IsMuted()), true, false, false);
        }
    }

    /// <summary>
    /// Clamps scroll and selection to the session count, hides all sliders, then shows up to
    /// NbAppVolNumOfApps sliders starting at ScrollOffset in AppTracks order, and sizes the window
    /// to the rows shown. Returns true when at least one app row is shown.
    /// </summary>
    public bool RebuildTracks() {
        int num = 0;

        if (AppTracks != null) {
            // For example, 5 sessions with 3 visible rows give a MaxScrollOffset of 2, so
            // ScrollOffset ranges over 0..2.
            MaxScrollOffset = AppSessions.Count - osdSettings.OSDVisuals.NbAppVolNumOfApps;
            if (MaxScrollOffset < 0)
                MaxScrollOffset = 0;
            if (MaxScrollOffset > AppSessions.Count - 1)
                MaxScrollOffset = AppSessions.Count - 1;

            if (ScrollOffset < 0)
                ScrollOffset = 0;
            if (ScrollOffset > MaxScrollOffset)
                ScrollOffset = MaxScrollOffset;

            if (SelectedIndex < -1)
                SelectedIndex = -1;
            if (SelectedIndex > AppSessions.Count - 1)
                SelectedIndex = AppSessions.Count - 1;

            // Every slider is hidden first so that rows scrolled out of view disappear.
            foreach (var item in AppTracks.Values) {
                item.Hide();
            }

            var list = AppTracks.Values.Skip(ScrollOffset).Take(osdSettings.OSDVisuals.NbAppVolNumOfApps);
            for (int i = 0; i < osdSettings.OSDVisuals.NbAppVolNumOfApps && i < AppSessions.Count; i++) {
                num++;

                var component = list.ElementAt(i);
                // Visible row i sits one TrackAreaHeight per row below the master slider. With
                // borderRadius 10, TrackAreaHeight 40 and SwitchSoundHeight 30, rows 0, 1 and 2
                // get tops of 80, 120 and 160.
                component.SetRowTop(borderRadius + (Resources.TrackAreaHeight * (i + 1)) + SwitchSoundHeight);
                component.Show();
            }

            // Converts the selection to a visible row index. The master row, or an app scrolled
            // out of view, leaves SelectedSession null.
            var sel_height = SelectedIndex - ScrollOffset;
            if (sel_height >= 0 && sel_height <= list.Count() - 1) {
                var componentToFocus = list.ElementAt(sel_height);

                SelectedSession = componentToFocus.appSession;
            }
            else {
                SelectedSession = null;
            }

            // Height follows the rows actually shown, so with fewer sessions than
            // NbAppVolNumOfApps the window is shorter than Initialize made it. A change re-anchors
            // and resizes the overlay.
            int height2 = borderRadius * 2 + Resources.TrackAreaHeight * (num + 1) + SwitchSoundHeight;
            if (Height != height2) {
                Height = height2;

                int curX = 0, curY = 0;
                ComputePosition(ref curX, ref curY, ref Width, ref Height, ref TargetScreen);
                Overlay.MoveAndResize(curX, curY, Width + 1, Height + 1);
            }
        }

        return num > 0;
    }

    /// <summary>
    /// Shows or closes the OSD, where state is the volume and mute pair. The first call after a
    /// hide runs the setup. With app volumes on, that call starts the delayed refresh and returns
    /// without showing; the refresh's own call, with fromUpdate set, completes the setup and shows.
    /// </summary>
    public void Show(object state, bool force, bool hide, bool fromUpdate) {
        // While a refresh is pending, other callers are dropped entirely, including forced shows.
        if (updatePending && !fromUpdate) {
            return;
        }

        if (mainForm.DeviceEntries.Count == 0) {
            return;
        }

        if (stateDirty) {
            bool en = false;
            // These checks read the settings held in SettingsIO, not the osdSettings copy given to
            // Initialize.
            if (MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkClickable
                && MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkMakeUnclickableOnOtherFullscreen
                || MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen) {
                Overlay.IsOtherFullscreen = WinApi.IsForegroundFullScreen();

                if (MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkClickable && MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkMakeUnclickableOnOtherFullscreen) {
                    if (Overlay.IsOtherFullscreen) {
                        Overlay.EnableClickThrough();
                    }
                    else {
                        Overlay.DisableClickThrough();
                    }
                }
                en = MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen && Overlay.IsOtherFullscreen;
            }
            // When hiding over another fullscreen app, fading and topmost are both turned off.
            Overlay.AllowFade = !en;

            Overlay.TopMost = Overlay.AllowFade;

            if (en | hide) {
                hideNext = true;
            }

            // When following the cursor, the screen is re-picked and the window moved on each
            // showing, unless the OSD is about to close.
            if (!hideNext && osdSettings.OSDPos.DDMonitor.CursorMonitor) {
                UpdateCursorScreen();

                int curX = 0, curY = 0;
                ComputePosition(ref curX, ref curY, ref Width, ref Height, ref TargetScreen);

                Overlay.MoveAndResize(curX, curY, Width + 1, Height + 1);
            }

            mainForm.SelectFirstDevice();

            if (!fromUpdate && mainForm.DefaultDevice != null && MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols && !hideNext) {
                if (mainForm?.Audio != null && !hide) {
                    updatePending = true;
                    var elapsedMs = 0;
                    // elapsedMs starts at 0, so the first pass sleeps 200 ms and the second runs
                    // RebuildAppTracks on the UI thread through Invoke, about 200 ms after this
                    // call. Invoke waits for it, so its nested Show call finishes before
                    // updatePending is cleared here.
                    BackgroundTask = System.Threading.Tasks.Task.Factory.StartNew(() => {
                        while (updatePending == true) {
                            if (elapsedMs >= 100) {
                                mainForm.Invoke((System.Windows.Forms.MethodInvoker)(() => {
                                    RebuildAppTracks();
                                }));
                                break;
                            }
                            else {
                                System.Threading.Thread.Sleep(200);
                                elapsedMs += 200;
                            }
                        }
                        updatePending = false;
                    });
                }
            }

            // On the refresh call, the pending flag is cleared here. On the scheduling call, the
            // method returns with stateDirty still true, so the refresh call repeats the setup.
            if (fromUpdate)
                updatePending = false;
            if (updatePending)
                return;

            stateDirty = false;
        }

        if (!hide) {
            // Even when it is about to close, the OSD is still shown if forced, or if it is
            // clickable and interactive.
            if (!hideNext || (clickable && IsInteractive) || force) {
                Overlay.ShowOsd(state, false);
            }
        }

        // hideNext stays set until ResetOnHide runs, so every Show until then closes the overlay
        // again.
        if (hideNext) {
            Overlay.CloseOsd(false, true);
        }
    }

    /// <summary>
    /// Paint handler: fills the background, then draws the scroll arrows, the key-scroll highlight
    /// and the device row with its name and switch arrow.
    /// </summary>
    private void RenderOsd(VolumeOsdForm form, System.Drawing.Graphics g, object state) {
        // High-performance mode drops antialiasing and uses plain rectangles instead of rounded
        // ones; the device name is drawn with TextRenderer instead of DrawString.
        if (osdSettings.OSDVCkUseHighPerformance) {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
        }
        else {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
        }

        var bg_rect = new System.Drawing.Rectangle(0, 0, Width, Height);

        if (osdSettings.OSDVCkUseHighPerformance)
            g.FillRectangle(backgroundBrush, bg_rect);
        else
            WinApi.FillRoundedRect(g, backgroundBrush, bg_rect, borderRadius);

        if (arrowSize > 0) {
            var mid = Width / 2;
            // The down arrow's base lies along the line under the last app row and points down.
            // The up arrow's base lies at the top of the master slider and points up. Both match
            // the hit areas in OnMouseDown.
            if (ScrollOffset < MaxScrollOffset) {
                var y = borderRadius + (Resources.TrackAreaHeight * (osdSettings.OSDVisuals.NbAppVolNumOfApps + 1)) + SwitchSoundHeight;
                g.FillPolygon(arrowBrush, new System.Drawing.Point[] { new System.Drawing.Point(mid - arrowSize, y), new System.Drawing.Point(mid + arrowSize, y), new System.Drawing.Point(mid, y + arrowSize) });
            }

            if (ScrollOffset > 0) {
                var y = borderRadius + SwitchSoundHeight;
                g.FillPolygon(arrowBrush, new System.Drawing.Point[] { new System.Drawing.Point(mid - arrowSize, y), new System.Drawing.Point(mid + arrowSize, y), new System.Drawing.Point(mid, y - arrowSize) });
            }
        }

        if (Resources.OsdSettings.OSDVCkAppVolAllowKeyScroll && KeyScrollActive) {
            int height = 0;
            bool flag = false;
            // Row 0 is the master slider; an app selection maps to row SelectedIndex -
            // ScrollOffset + 1 and is drawn only when that row is visible. For example,
            // SelectedIndex 4 with ScrollOffset 2 gives row 3, and with 3 visible rows only rows
            // 1..3 qualify.
            if (SelectedIndex == -1) {
                height = 0;
                flag = true;
            }
            else {
                height = SelectedIndex - ScrollOffset + 1;
                if (height > 0 && height < Math.Min(osdSettings.OSDVisuals.NbAppVolNumOfApps, AppSessions.Count) + 1) {
                    flag = true;
                }
            }

            if (flag) {
                // The rectangle is inset by borderRadius / 2 + NbSpacing on both the left and the
                // right.
                var sel_rect = new System.Drawing.Rectangle(borderRadius / 2 + osdSettings.OSDVisuals.NbSpacing, borderRadius + Resources.TrackAreaHeight * height + SwitchSoundHeight,
                    Width - borderRadius - osdSettings.OSDVisuals.NbSpacing * 2,
                    Resources.TrackAreaHeight);
                if (osdSettings.OSDVCkUseHighPerformance) {
                    g.FillRectangle(highlightBrush, sel_rect);
                }
                else {
                    WinApi.FillRoundedRect(g, highlightBrush, sel_rect, borderRadius / 2);
                }
            }
        }

        DisplayState devConf = mainForm.DefaultDevice;
        if (osdSettings.OSDVCkEnableSwitchSound && devConf != null) {
            if (!osdSettings.OSDVisuals.CkHideIcon) {
                // The device icon brush is moved to the icon's corner and scaled by the device
                // scale. In quality mode, the size is 1 px smaller before scaling. Without an
                // image or brush, IconBrushMuted is drawn at the fixed icon size.
                if (devConf.GetImage() != null && devConf.GetBrush() != null) {
                    int smol = 1;
                    if (osdSettings.OSDVCkUseHighPerformance)
                        smol = 0;
                    int iW = (int)((devConf.GetWidth() - smol) * devConf.GetScale());
                    int iH = (int)((devConf.GetHeight() - smol) * devConf.GetScale());
                    int x = borderRadius + Resources.TextPadding;
                    int y = borderRadius + (Resources.SoundSwitchAreaHeight / 2) - (iH / 2);
                    System.Drawing.Rectangle swImgRect = new System.Drawing.Rectangle(x, y, iW, iH);
                    devConf.GetBrush().ResetTransform();
                    devConf.GetBrush().TranslateTransform(x, y);
                    devConf.GetBrush().ScaleTransform(devConf.GetScale(), devConf.GetScale());
                    g.FillRectangle(devConf.GetBrush(), swImgRect);
                }
                else {
                    System.Drawing.Rectangle shieldRect = new System.Drawing.Rectangle(borderRadius + Resources.TextPadding, borderRadius + (Resources.SoundSwitchAreaHeight / 2) - (OsdRenderer.IconHeight / 2), OsdRenderer.IconSize, OsdRenderer.IconHeight);
                    Resources.IconBrushMuted.ResetTransform();
                    Resources.IconBrushMuted.TranslateTransform(shieldRect.X, shieldRect.Y);
                    g.FillRectangle(Resources.IconBrushMuted, shieldRect);
                }
            }

            // The name starts after the icon and its spacing. Its width stops before a
            // SlotWidth-wide space for the switch arrow, and that space goes back to the text when
            // the triangle size is 0.
            int x2 = borderRadius + Resources.TextPadding;
            if (!osdSettings.OSDVisuals.CkHideIcon)
                x2 += OsdRenderer.IconSize + Resources.OsdSettings.OSDVisuals.NbSpacing2;

            int txtLen = Width - borderRadius - Resources.TextPadding - x2 - Resources.OsdSettings.OSDVisuals.NbSpacing2 - Resources.SlotWidth;
            if (osdSettings.OSDVisuals.NbSoundSwitchTriangleSize == 0)
                txtLen += Resources.OsdSettings.OSDVisuals.NbSpacing2 + Resources.SlotWidth;
            var swrect = new System.Drawing.Rectangle(x2, borderRadius + (Resources.SoundSwitchAreaHeight / 2) - (Resources.SlotHeight / 2), txtLen, Resources.SlotHeight);

            if (osdSettings.OSDVCkUseHighPerformance)
                System.Windows.Forms.TextRenderer.DrawText(g, devConf.GetCaption(), Resources.SecondaryFont, swrect, ColorPalette.il(), System.Windows.Forms.TextFormatFlags.EndEllipsis | System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.VerticalCenter);
            else
                g.DrawString(devConf.GetCaption(), Resources.SecondaryFont, Resources.PrimaryBrush, swrect, Resources.EllipsisFormat);

            if (switchArrowSize > 0 && mainForm.DeviceEntries.Count > 1) {
                // A right-pointing triangle; its tip ends at Width - borderRadius - Resources.TextPadding.
                int xPos = Width - borderRadius - Resources.TextPadding - switchArrowSize;
                int yPos = borderRadius + (Resources.SoundSwitchAreaHeight / 2);
                g.FillPolygon(arrowBrush, new System.Drawing.Point[] { new System.Drawing.Point(xPos, yPos - switchArrowSize), new System.Drawing.Point(xPos, yPos + switchArrowSize), new System.Drawing.Point(xPos + switchArrowSize, yPos) });
            }
        }
    }

    /// <summary>
    /// Forwards to the overlay; does nothing before the overlay exists.
    /// </summary>
    public void UpdateOsdState(bool stopTimers, bool hide) {
        if (Overlay != null) {
            Overlay.StopTimersAndHide(stopTimers, hide);
        }
    }

    /// <summary>
    /// Treats a missing overlay, or one whose IsReady is true, as hidden.
    /// </summary>
    public bool IsOsdHidden() {
        return Overlay == null || Overlay.IsReady;
    }

    /// <summary>
    /// Detaches each slider, then removes its key. Keys are collected first because callers in this
    /// class pass queries over the same dictionary, and removing entries during that enumeration
    /// would throw InvalidOperationException.
    /// </summary>
    public void RemoveTracks(ref System.Collections.Generic.Dictionary<string, OsdVolumeSlider> tracks, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, OsdVolumeSlider>> toRemove) {
        var rm = new System.Collections.Generic.List<string>();
        foreach (var track_item in toRemove) {
            track_item.Value.Detach();
            rm.Add(track_item.Key);
        }

        foreach (var key in rm) {
            tracks.Remove(key);
        }
    }

    /// <summary>
    /// Tears down in this order: bitmaps, sessions and sliders, the master slider, the overlay's
    /// handlers and form, then the renderer's and this class's GDI objects. Resources is used
    /// without a null check, so Initialize must have run first.
    /// </summary>
    public void ReleaseResources() {
        Resources.DisposeBitmaps();

        mainForm.Audio.RemoveSessions(ref AppSessions, AppSessions.AsEnumerable());
        RemoveTracks(ref AppTracks, AppTracks.AsEnumerable());

        AppSessions.Clear();
        AppTracks.Clear();

        if (MasterTrack != null) {
            MasterTrack.Detach();
        }

        if (Overlay != null) {
            Overlay.RemovePaintHandler(RenderOsd);
            Overlay.RemoveCloseHandler(ResetOnHide);
            Overlay.RemoveMouseDownHandler(OnMouseDown);
            Overlay.MouseWheel -= OnMouseWheel;

            Overlay.Dispose();
        }

        if (Resources.CenterFormat != null)
            Resources.CenterFormat.Dispose();
        if (Resources.IconColorAttributes != null)
            Resources.IconColorAttributes.Dispose();
        if (Resources.DimmedIconAttributes != null)
            Resources.DimmedIconAttributes.Dispose();
        if (Resources.ShadedIconAttributes != null)
            Resources.ShadedIconAttributes.Dispose();
        if (Resources.EllipsisFormat != null)
            Resources.EllipsisFormat.Dispose();
        if (Resources.IconBrushPrimary != null)
            Resources.IconBrushPrimary.Dispose();
        if (Resources.IconBrushSecondary != null)
            Resources.IconBrushSecondary.Dispose();
        if (Resources.IconBrushTertiary != null)
            Resources.IconBrushTertiary.Dispose();
        if (Resources.IconBrushMuted != null)
            Resources.IconBrushMuted.Dispose();
        if (Resources.IconBrushShaded != null)
            Resources.IconBrushShaded.Dispose();
        if (Resources.SoundSwitchBrush != null)
            Resources.SoundSwitchBrush.Dispose();
        if (Resources.SoundSwitchShadedBrush != null)
            Resources.SoundSwitchShadedBrush.Dispose();

        if (backgroundBrush != null)
            backgroundBrush.Dispose();
        if (highlightBrush != null)
            highlightBrush.Dispose();
        if (arrowBrush != null)
            arrowBrush.Dispose();

        if (Resources.SecondaryBrush != null)
            Resources.SecondaryBrush.Dispose();
        if (Resources.AccentBrush != null)
            Resources.AccentBrush.Dispose();
        if (Resources.PrimaryBrush != null)
            Resources.PrimaryBrush.Dispose();
        if (Resources.PrimaryFont != null)
            Resources.PrimaryFont.Dispose();
        if (Resources.SecondaryFont != null)
            Resources.SecondaryFont.Dispose();
    }

    /// <summary>
    /// Runs on the UI thread from Show's delayed task. It syncs AppTracks with AppSessions by key,
    /// orders the sliders, resets scroll and selection, and lays out rows. It then calls Show with
    /// fromUpdate set, even when app volumes are off or AppSessions is null, so the pending flag is
    /// cleared in every case.
    /// </summary>
    private void RebuildAppTracks() {
        if (AppSessions != null && MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols) {
            RemoveTracks(ref AppTracks, AppTracks.Where(IsTrackStale));

            foreach (var track in AppTracks.Values) {
                track.isActive = false;
            }

            foreach (var track_item in AppSessions.Where(IsSessionNew)) {
                // New sliders start at a top of -999999, outside the window, until RebuildTracks
                // gives the visible ones a row.
                OsdVolumeSlider trackModel = new OsdVolumeSlider(ref Resources, ref Overlay, borderRadius, -999999, Width - (borderRadius * 2), Resources.TrackAreaHeight, osdSettings.OSDVisuals.NbTrackHeight, track_item.Value);
                AppTracks.Add(track_item.Key, trackModel);
            }

            // The last modified app is flagged only while it still has a session.
            if (osdSettings.OSDVisuals.CkAppVolShowLastModifiedOnTop && mainForm != null && !string.IsNullOrEmpty(mainForm.LastModifiedAppName) && AppSessions.ContainsKey(mainForm.LastModifiedAppName))
            {
                AppSessions[mainForm.LastModifiedAppName].SetIsHighlighted(true);
            }

            // LINQ sorts are stable and each later OrderBy re-sorts the whole sequence, so the
            // highlight is the primary key (descending), the time the session was first seen
            // breaks ties (descending), and the name comes last (ascending). RebuildTracks takes
            // rows in this dictionary's enumeration order, so the order built here is the
            // on-screen row order.
            AppTracks = AppTracks
                .OrderBy(m => m.Value.appSession.GetDisplayName())
                .OrderByDescending(m => m.Value.appSession.GetProcessId())
                .OrderByDescending(m => m.Value.appSession.GetIsHighlighted())
                .ToDictionary(m => m.Key, m => m.Value);

            // Scrolling and selection restart from the top after each refresh, since the row order
            // may have changed.
            ScrollOffset = 0;
            SelectedIndex = -1;
            SelectedSession = null;
            RebuildTracks();
        }

        Show((WinApi.RoundToInt(mainForm.Audio.MasterVolume()), mainForm.Audio.IsMuted()), true, false, true);
    }

    /// <summary>
    /// A slider is stale when no session has its key.
    /// </summary>
    private bool IsTrackStale(System.Collections.Generic.KeyValuePair<string, OsdVolumeSlider> entry) {
        return !AppSessions.ContainsKey(entry.Key);
    }

    /// <summary>
    /// A session is new when no slider has its key.
    /// </summary>
    private bool IsSessionNew(System.Collections.Generic.KeyValuePair<string, AudioSessionInfo> entry) {
        return !AppTracks.ContainsKey(entry.Key);
    }
}
