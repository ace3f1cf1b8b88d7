/*
 * Draws one volume row on the OSD form and makes it interactive, either for the master volume or,
 * when an AudioSessionInfo is given, for a single application's session. The constructor works out
 * the icon, track and text geometry from the renderer and settings, then registers DrawBackground
 * as a paint handler. If the OSD is clickable, it also registers mouse and close handlers. A left
 * press on the track starts a drag, and drag moves record a pending percentage that painting shows
 * at once. Depending on the on-release setting, the volume is applied either during the drag or
 * when the button is released. Detach unregisters the handlers and disposes the slider's GDI
 * objects.
 */
using MasterVolumeHotkeyController.Models;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public sealed class OsdVolumeSlider
{
    private MainForm formOSDVol;
    private VolumeOsdForm formOSDCont;
    private OsdController osdController;
    private OsdRenderer osdRenderer;
    /// <summary>
    /// Last percentage computed from the mouse during a drag; MouseUp applies it when volume
    /// changes on release.
    /// </summary>
    private int iNewVolumeByTrackbar;
    /// <summary>
    /// Together with iPendingVolume, this lets DrawBackground show the dragged value instead of the
    /// reported one until MouseUp clears it.
    /// </summary>
    public bool hasPendingVolume;
    private int iPendingVolume;
    private int iClickableX;
    /// <summary>
    /// Top edge of the row; every vertical position in hit tests and painting is measured from it.
    /// </summary>
    private int iTrackY;
    private int iClickableWidth;
    private int iClickableHeight;
    private int iTrackX;
    private int iTrackWidth;
    private int iTrackHeight;
    public bool isDragging;
    private OSDVolumeSettings _OSDVolumeSettings;
    public AudioSessionInfo appSession;
    /// <summary>
    /// True for an application-session row and false for the master row; it selects the volume
    /// source, the icon path and whether the volume cap applies.
    /// </summary>
    private bool StartUpAppVolTrackbar = false;
    /// <summary>
    /// Used as vertical slack above and below the track line, which makes the track's hit area
    /// taller than the drawn line.
    /// </summary>
    private int iTrackMoveX;
    /// <summary>
    /// Vertical slack added above and below the icon for the mute and hover hit tests.
    /// </summary>
    private int iTrackMoveY;
    /// <summary>
    /// Set only by hover over an app row's icon; while true, the row paints the app name in place
    /// of the track.
    /// </summary>
    private bool ShowAppName;
    /// <summary>
    /// Value of ShowAppName at the previous mouse move, used so the OSD repaints only when the
    /// hover state flips.
    /// </summary>
    private bool lastShowAppName;
    private int iIconWidthOriginal;
    private int iIconHeightOriginal;
    private int iIconImageWidth;
    private int iIconImageHeight;
    private TextureBrush textureBrushIcon;
    private TextureBrush textureBrushIconReverse;
    /// <summary>
    /// Ratio that fits the larger side of the session icon into the larger side of the renderer's
    /// icon slot.
    /// </summary>
    private float fIconScale;
    private Pen fillVolPen;
    public bool isActive;
    private bool locked;

    public OsdVolumeSlider(
        ref OsdRenderer osdRenderer,
        ref VolumeOsdForm formOSDCont,
        int iClickableX,
        int iClickableY,
        int iClickableWidth,
        int iClickableHeight,
        int iTrackLineHeight,
        AudioSessionInfo appSession = null
        )
    {
        // The host form, settings and style are taken from the renderer, so the slider shares its
        // fonts, brushes and sizes.
        this.formOSDVol = osdRenderer.Host;
        this.osdRenderer = osdRenderer;
        this.formOSDCont = formOSDCont;
        _OSDVolumeSettings = osdRenderer.OsdSettings;
        this.osdController = osdRenderer.Style;
        this.appSession = appSession;
        StartUpAppVolTrackbar = this.appSession != null;

        // ICON START
        iIconWidthOriginal = OsdRenderer.IconSize;
        iIconHeightOriginal = OsdRenderer.IconHeight;
        // Brushes exist only for sessions that have an icon; the drawing code checks GetIcon again
        // before it uses them.
        if (StartUpAppVolTrackbar && this.appSession.GetIcon() != null)
        {
            textureBrushIcon = new TextureBrush(this.appSession.GetIcon(), WrapMode.Clamp);
            iIconImageWidth = this.appSession.GetIcon().Width;
            iIconImageHeight = this.appSession.GetIcon().Height;
            // For example, a 20×20 slot and a 40×32 image give 20 / 40 = 0.5, so the image is
            // drawn at 20×16.
            fIconScale = (float)Math.Max(iIconWidthOriginal, iIconHeightOriginal) / (float)Math.Max(iIconImageWidth, iIconImageHeight);

            // Second brush for the same image, using the renderer's DimmedIconAttributes; it is
            // painted while the session is muted.
            textureBrushIconReverse = new TextureBrush(this.appSession.GetIcon(), new Rectangle(0, 0, this.appSession.GetIcon().Width, this.appSession.GetIcon().Height), osdRenderer.DimmedIconAttributes);
        }
        // ICON DONE

        fillVolPen = new Pen(ColorPalette.GetIconLineColor());

        // set border / offset variables
        this.iClickableX = iClickableX;
        this.iTrackY = iClickableY;
        this.iClickableWidth = iClickableWidth;
        this.iClickableHeight = iClickableHeight;
        this.iTrackHeight = iTrackLineHeight;
        // For example, a 30-pixel row with a 4-pixel track line gives (30 − 4) / 2 − 2 = 11 pixels
        // of extra hit area on each side.
        iTrackMoveX = (iClickableHeight - iTrackLineHeight) / 2 - 2;
        iTrackMoveY = (iClickableHeight - iIconHeightOriginal) / 2 - 2;

        // calculate actual icon / text / track spaces
        if (!_OSDVolumeSettings.OSDVisuals.CkHideIcon)
        {
            // The track starts after the left padding, then the icon slot, then the spacing; with
            // the icon hidden it starts right after the padding.
            iTrackX = iClickableX + osdRenderer.TextPadding + iIconWidthOriginal + _OSDVolumeSettings.OSDVisuals.NbSpacing2;
        }
        else
        {
            iTrackX = iClickableX + osdRenderer.TextPadding;
        }

        if (!_OSDVolumeSettings.OSDVisuals.CkHideText)
        {
            // Subtracting iTrackX − iClickableX removes the icon area. For example, width 300,
            // padding 10, slot 40, spacing 8 and track offset 40 leave 300 − 10 − 40 − 8 − 40 =
            // 202 pixels.
            iTrackWidth = iClickableWidth - osdRenderer.TextPadding - osdRenderer.SlotWidth - _OSDVolumeSettings.OSDVisuals.NbSpacing2 - iTrackX + iClickableX;
        }
        else
        {
            iTrackWidth = iClickableWidth - osdRenderer.TextPadding - iTrackX + iClickableX;
        }

        // The width never drops below the line height, which leaves room for the rounded ends when
        // painting.
        if (iTrackWidth < iTrackLineHeight)
        {
            iTrackWidth = iTrackLineHeight;
        }

        // bind events
        formOSDCont.AddPaintHandler(new VolumeOsdForm.PaintHandler(DrawBackground));

        // Bind external events in case of is clickable
        if (_OSDVolumeSettings.OSDVCkClickable)
        {
            // Mouse and close handlers are attached only when the OSD is clickable; otherwise the
            // row is paint-only.
            formOSDCont.AddMouseDownHandler(new MouseEventHandler(MouseDown));
            formOSDCont.AddMouseUpHandler(new MouseEventHandler(MouseUp));
            formOSDCont.AddMouseMoveHandler(new MouseEventHandler(MouseMove));
            formOSDCont.AddCloseHandler(new VolumeOsdForm.CloseHandler(OnOsdClosed));
        }
    }


    public bool GetLocked()
    {
        return locked;
    }

    public void SetLocked(bool val)
    {
        locked = val;
    }

    /// <summary>
    /// Callback received when the container gets closed
    /// </summary>
    /// <param name="hiding"></param>
    private void OnOsdClosed(bool hiding)
    {
        ShowAppName = false;
        isDragging = false;
    }

    public void SetRowTop(int rowTop)
    {
        iTrackY = rowTop;
    }

    public void Show()
    {
        isActive = true;
    }

    public void Hide()
    {
        isActive = false;
        // Moves the row far off the form, so both painting and the hit rectangles fall outside the
        // visible area.
        iTrackY = -999999;
    }

    /// <summary>
    /// Temporary set volume while draging
    /// </summary>
    /// <param name="newVolByTrackbar"></param>
    private void OSDVolumfillVolumePercentsInVolTrackBarSet(int newVolByTrackbar)
    {
        iNewVolumeByTrackbar = newVolByTrackbar;
        hasPendingVolume = true;
        iPendingVolume = newVolByTrackbar;
        if (_OSDVolumeSettings.OSDVCkChangeVolOnMouseRelease == false)
        {
            if (_OSDVolumeSettings.OSDVCkUnmuteVolOnTrackbar)
            {
                formOSDVol.Audio.SetMute(false, false, appSession, null);
            }
            formOSDVol.Audio.SetVolume((decimal)newVolByTrackbar, false, appSession, false, true, null, !StartUpAppVolTrackbar, false);
        }
        formOSDCont.ShowOsd(new ValueTuple<int, bool>(WinApi.RoundToInt(formOSDVol.Audio.MasterVolume()), formOSDVol.Audio.IsMuted()), false);
    }

    private void MouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left) { return; }
        if (!isActive) { return; }
        // Audio can be unavailable while the host is still starting, so the press is ignored.
        if (formOSDVol == null || formOSDVol.Audio == null)
        {
            return;
        }// not ready

        // get new track volume
        int trackX = iTrackX;
        // Vertical centre of the row, minus half the line, minus the slack; this matches the area
        // DrawBackground fills.
        int trackY = iTrackY + iClickableHeight / 2 - iTrackHeight / 2 - iTrackMoveX;
        int width = iTrackWidth;
        // In absolute mode an app row's track is scaled by the master volume. For example, 200 px
        // at master 40 gives 200 / (100 / 40) = 80 px, so a full drag reaches 100% of that shorter
        // bar.
        if (StartUpAppVolTrackbar && _OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues) { width = (int)(iTrackWidth / (100d / WinApi.RoundToInt(formOSDVol.Audio.MasterVolume()))); }
        int hitWidth = width;
        int hitHeight = iTrackHeight + iTrackMoveX * 2;

        if (iTrackHeight > 0 && WinApi.IsPointInRect(trackX, trackY, hitWidth, hitHeight, e.X, e.Y))
        {
            isDragging = true;
            int percentByCurrentDraggedPos = GetVolumeAt(trackX, trackY, hitWidth, hitHeight, 100, 0, e);
            if (percentByCurrentDraggedPos >= 0)
            {
                OSDVolumfillVolumePercentsInVolTrackBarSet(percentByCurrentDraggedPos);
            }
        }

        // trigger mouse mute feature
        if (!_OSDVolumeSettings.OSDVisuals.CkHideIcon && WinApi.IsPointInRect(iClickableX + osdRenderer.TextPadding, iTrackY + iClickableHeight / 2 - iIconHeightOriginal / 2 - iTrackMoveY, iIconWidthOriginal, iIconHeightOriginal + iTrackMoveY * 2, e.X, e.Y) && formOSDVol != null && formOSDVol.Audio != null)
        {
            if (appSession == null)
            {
                formOSDVol.Audio.ToggleMute();
            }
            if (appSession != null)
            {
                formOSDVol.Audio.SetMute(!appSession.GetVolumeControl().Mute, true, appSession, null);
            }
        }
    }

    private void MouseUp(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left) { return; }
        if (!isActive) { return; }

        // A tick plays only when a drag ends, not on a plain release.
        if (isDragging && formOSDVol != null && formOSDVol.Audio != null && formOSDVol.Audio.TickSound != null)
        {
            formOSDVol.Audio.TickSound.PlayTick(null);
        }

        // On-release mode: the value recorded during the drag is applied now, with the same unmute
        // option and the same SetVolume arguments as the live path.
        if (_OSDVolumeSettings.OSDVCkChangeVolOnMouseRelease && isDragging)
        {
            if (MasterVolumeHotkeyController.Models.SettingsIO.OSDVolumeSettings.OSDVCkUnmuteVolOnTrackbar)
            {
                formOSDVol.Audio.SetMute(false, false, appSession, null);
            }
            formOSDVol.Audio.SetVolume((decimal)iNewVolumeByTrackbar, false, appSession, false, true, null, !StartUpAppVolTrackbar, false);
            formOSDCont.ShowOsd(new ValueTuple<int, bool>(WinApi.RoundToInt(formOSDVol.Audio.MasterVolume()), formOSDVol.Audio.IsMuted()), false);
        }

        // Clearing the pending flag makes the next paint use the volume reported by audio again.
        hasPendingVolume = false;
        isDragging = false;
    }

    /// <summary>
    /// Mouse move for hovered mouse effect
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MouseMove(object sender, MouseEventArgs e)
    {
        if (!isActive) { return; }

        // Hover-to-show-name applies only to app rows with a visible icon, and only when the name
        // is not already shown permanently in the track.
        if (StartUpAppVolTrackbar && !_OSDVolumeSettings.OSDVisuals.CkHideIcon)
        {
            if (WinApi.IsPointInRect(iClickableX + osdRenderer.TextPadding, iTrackY + iClickableHeight / 2 - iIconHeightOriginal / 2 - iTrackMoveY, iIconWidthOriginal, iIconHeightOriginal + iTrackMoveY * 2, e.X, e.Y))
            {
                if (_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameOnHover && !_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameInTrackbar && !ShowAppName)
                {
                    ShowAppName = true;
                }
            }
            else if (_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameOnHover && !_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameInTrackbar && ShowAppName)
            {
                ShowAppName = false;
            }

            if (_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameOnHover && !_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameInTrackbar)
            {
                if (lastShowAppName != ShowAppName)
                {
                    // The style repaints only when the hover state flips, not on every move over
                    // the icon.
                    osdRenderer.Style.Show(new ValueTuple<int, bool>(WinApi.RoundToInt(formOSDVol.Audio.MasterVolume()), formOSDVol.Audio.IsMuted()), true, false, false);
                }
                lastShowAppName = ShowAppName;
            }
        }

        // get new track volume / fill volume while while dragging the track
        if (e.Button == MouseButtons.Left && isDragging)
        {
            if (formOSDVol == null || formOSDVol.Audio == null)
            {
                return;
            }
            int width = iTrackWidth;
            if (StartUpAppVolTrackbar && _OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues) { width = (int)(iTrackWidth / (100d / WinApi.RoundToInt(formOSDVol.Audio.MasterVolume()))); }

            int percentByCurrentDraggedPos = GetVolumeAt(iTrackX, iTrackY + iClickableHeight / 2 - iTrackHeight / 2 - iTrackMoveX, width, iTrackHeight + iTrackMoveX * 2, 100, 0, e);
            if (percentByCurrentDraggedPos >= 0 && formOSDVol != null && formOSDVol.Audio != null)
            {
                OSDVolumfillVolumePercentsInVolTrackBarSet(percentByCurrentDraggedPos);
            }
        }
    }

    /// <summary>
    /// Clamps the x offset to the range 0 to width and scales it to max − min. For example, x = 50,
    /// width 200 and e.X = 150 give 100 / 200 × 100 = 50, and e.X = 400 gives 100. On the master
    /// row the result is further limited to NbCapMaxVol when the profile's cap is on. The value is
    /// rounded, and −1 is returned if it falls outside min to max.
    /// </summary>
    public int GetVolumeAt(int x, int y, int width, int height, int max, int min, MouseEventArgs e)
    {
        double volume = (double)Math.Max(0, Math.Min(e.X - x, width)) / (double)width * (max - min);
        if (!StartUpAppVolTrackbar)
        {
            double capVolume = volume;
            VolumeBehaviourSettings behaviour = formOSDVol.Profiles.GetVolumeBehaviour(null);
            if (behaviour.CkCapMaxVol)
            {
                capVolume = (double)behaviour.NbCapMaxVol;
            }
            if (volume > capVolume)
            {
                volume = capVolume;
            }
        }
        if (volume >= min && volume <= max)
        {
            return WinApi.RoundToInt((decimal)volume);
        }
        return -1;
    }

    private void DrawBackground(VolumeOsdForm sender, Graphics g, object state)
    {
        if (!isActive || formOSDVol.DeviceEntries.Count == 0)
        {
            return;
        }

        // The state is the (volume, muted) tuple passed to the OSD's show call; Item1 is the
        // master volume.
        ValueTuple<int, bool> volumeState = (ValueTuple<int, bool>)state;
        int iNewVolume = volumeState.Item1;
        bool Muted = volumeState.Item2;
        // Keeps the master volume; it is the full-scale value for app rows in absolute mode.
        int iMaxVol = iNewVolume;
        if (hasPendingVolume && iPendingVolume >= 0)
        {
            iNewVolume = iPendingVolume;
        }

        if (appSession != null && appSession.GetVolumeControl() != null)
        {
            try
            {
                decimal sessionVolume;
                if (hasPendingVolume && iPendingVolume >= 0)
                {
                    // A pending percentage is turned into the session's 0–1 scale, so both sources
                    // pass through the same code below.
                    sessionVolume = (decimal)iPendingVolume / 100m;
                }
                else
                {
                    sessionVolume = (decimal)appSession.GetVolumeControl().Volume;
                }
                if (_OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues)
                {
                    // In absolute mode, the app level is its share of the master volume. For
                    // example, session 0.5 at master 60 gives 30; with master at 0 the value is
                    // forced to 0.
                    if (iMaxVol > 0)
                    {
                        iNewVolume = WinApi.RoundToInt(sessionVolume * iMaxVol);
                    }
                    else
                    {
                        iNewVolume = 0;
                    }
                }
                else
                {
                    iNewVolume = WinApi.RoundToInt(sessionVolume * 100m);
                }
                Muted = appSession.GetVolumeControl().Mute;
            }
            catch
            {
                return;
            }
        }

        int iconShrink = 0;

        // app name
        if (StartUpAppVolTrackbar)
        {
            if (_OSDVolumeSettings.OSDVisuals.CkAppVolShowNameInTrackbar || ShowAppName)
            {
                if (!string.IsNullOrEmpty(appSession.GetDisplayName()))
                {
                    // By default the name sits in the lower half of the row, below the track line.
                    // When shown on hover, or when the track height setting is 0, it uses the full
                    // row height.
                    Rectangle rect3 = new Rectangle(iTrackX, iTrackY + iClickableHeight / 2 + iTrackHeight / 2 + 1, iTrackWidth, iClickableHeight / 2 - iTrackHeight / 2 - 1);
                    if (ShowAppName || _OSDVolumeSettings.OSDVisuals.NbTrackHeight == 0)
                    {
                        rect3 = new Rectangle(iTrackX, iTrackY + 1, iTrackWidth, iClickableHeight - 1);
                    }
                    // High-performance mode draws text with TextRenderer (GDI); otherwise
                    // Graphics.DrawString (GDI+) is used with the renderer's ellipsis format.
                    if (_OSDVolumeSettings.OSDVCkUseHighPerformance)
                    {
                        TextRenderer.DrawText(g, appSession.GetDisplayName(), osdRenderer.SecondaryFont, rect3, ColorPalette.GetTextColor(), TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                    }
                    else
                    {
                        g.DrawString(appSession.GetDisplayName(), osdRenderer.SecondaryFont, osdRenderer.PrimaryBrush, rect3, osdRenderer.EllipsisFormat);
                    }
                }
            }
        }

        // Draw Icon
        if (StartUpAppVolTrackbar && !_OSDVolumeSettings.OSDVisuals.CkHideIcon)
        {
            // The image is drawn at its own size times fIconScale and centred vertically, so
            // non-square icons keep their aspect ratio.
            int iconInnerSizeWidth = (int)((iIconImageWidth - iconShrink) * fIconScale);
            int iconInnerSizeHeight = (int)((iIconImageHeight - iconShrink) * fIconScale);
            int iconX = iClickableX + osdRenderer.TextPadding;
            int iconY = iTrackY + iClickableHeight / 2 - iconInnerSizeHeight / 2;

            if (appSession.GetIcon() != null && !appSession.GetIsSystem())
            {
                Rectangle rectIcon = new Rectangle(iconX, iconY, iconInnerSizeWidth, iconInnerSizeHeight);

                if (!Muted)
                {
                    // The texture is anchored at the icon's top-left and scaled, so the image maps
                    // into rectIcon instead of tiling from the form origin.
                    textureBrushIcon.ResetTransform();
                    textureBrushIcon.TranslateTransform(iconX, iconY);
                    textureBrushIcon.ScaleTransform(fIconScale, fIconScale);

                    g.FillRectangle(textureBrushIcon, rectIcon);
                }
                else
                {
                    textureBrushIconReverse.ResetTransform();
                    textureBrushIconReverse.TranslateTransform(iconX, iconY);
                    textureBrushIconReverse.ScaleTransform(fIconScale, fIconScale);

                    g.FillRectangle(textureBrushIconReverse, rectIcon);
                }
            }
            else
            {
                // Sessions without their own icon, and system sessions, use the renderer's shared
                // brushes in the full icon slot. System sessions get the SoundSwitch pair, and the
                // mute state picks the plain or shaded variant.
                Rectangle rectIcon = new Rectangle(iClickableX + osdRenderer.TextPadding, iTrackY + iClickableHeight / 2 - iIconHeightOriginal / 2, iIconWidthOriginal, iIconHeightOriginal);
                if (!Muted)
                {
                    if (!appSession.GetIsSystem())
                    {
                        osdRenderer.IconBrushMuted.ResetTransform();
                        osdRenderer.IconBrushMuted.TranslateTransform(rectIcon.X, rectIcon.Y);

                        g.FillRectangle(osdRenderer.IconBrushMuted, rectIcon);
                    }
                    else
                    {
                        osdRenderer.SoundSwitchBrush.ResetTransform();
                        osdRenderer.SoundSwitchBrush.TranslateTransform(rectIcon.X, rectIcon.Y);

                        g.FillRectangle(osdRenderer.SoundSwitchBrush, rectIcon);
                    }
                }
                else if (!appSession.GetIsSystem())
                {
                    osdRenderer.IconBrushShaded.ResetTransform();
                    osdRenderer.IconBrushShaded.TranslateTransform(rectIcon.X, rectIcon.Y);

                    g.FillRectangle(osdRenderer.IconBrushShaded, rectIcon);
                }
                else
                {
                    osdRenderer.SoundSwitchShadedBrush.ResetTransform();
                    osdRenderer.SoundSwitchShadedBrush.TranslateTransform(rectIcon.X, rectIcon.Y);

                    g.FillRectangle(osdRenderer.SoundSwitchShadedBrush, rectIcon);
                }
            }

            // muted indicator line
            if (Muted)
            {
                // The stroke is 10% of the icon width, rounded, with a minimum of 2 px. For
                // example, a 16 px icon gives 1.6, which rounds to 2.
                double dButtonWidth = Math.Round((double)(iIconWidthOriginal * 0.1f));
                if (dButtonWidth < 2)
                {
                    dButtonWidth = 2;
                }

                fillVolPen.Width = (float)dButtonWidth;
                // A diagonal line from the top-left to the bottom-right of the icon slot marks the
                // row as muted.
                g.DrawLine(fillVolPen, new Point(iClickableX + osdRenderer.TextPadding, iTrackY + iClickableHeight / 2 - iIconHeightOriginal / 2), new Point(iClickableX + osdRenderer.TextPadding + OsdRenderer.IconSize - iconShrink, iTrackY + iClickableHeight / 2 - iIconHeightOriginal / 2 + OsdRenderer.IconHeight - iconShrink));
            }
        }

        // Draw Icon
        if (!StartUpAppVolTrackbar && (!_OSDVolumeSettings.OSDVisuals.CkHideIcon))
        {
            int iconX = iClickableX + osdRenderer.TextPadding;
            int iconY = iTrackY + iClickableHeight / 2 - iIconHeightOriginal / 2;

            if (!Muted)
            {
                osdRenderer.IconBrushPrimary.ResetTransform();
                osdRenderer.IconBrushPrimary.TranslateTransform(iconX, iconY);
            }
            else
            {
                osdRenderer.IconBrushSecondary.ResetTransform();
                osdRenderer.IconBrushSecondary.TranslateTransform(iconX, iconY);
            }

            Rectangle rectIcon = new Rectangle(iconX, iconY, iIconWidthOriginal - iconShrink, iIconHeightOriginal - iconShrink);
            g.FillRectangle(!Muted ? osdRenderer.IconBrushPrimary : osdRenderer.IconBrushSecondary, rectIcon);
        }

        // volume text
        if (_OSDVolumeSettings.OSDVisuals.CkHideText == false)
        {
            int setTextValue = iNewVolume;
            // With this option, 100 is shown as 99 so the text never needs three digits.
            if (_OSDVolumeSettings.OSDVisuals.CkHideVolTextLTNN && iNewVolume > 99)
            {
                setTextValue = 99;
            }
            // The text slot is right-aligned inside the row and centred vertically, which matches
            // the space reserved when iTrackWidth was computed.
            Rectangle rect4 = new Rectangle(
                iClickableX + iClickableWidth - osdRenderer.TextPadding - osdRenderer.SlotWidth,
                iTrackY + iClickableHeight / 2 - osdRenderer.SlotHeight / 2,
                osdRenderer.SlotWidth,
                osdRenderer.SlotHeight);
            if (_OSDVolumeSettings.OSDVCkUseHighPerformance)
            {
                TextFormatFlags flag_ = TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
                if (_OSDVolumeSettings.OSDVisuals.CkFontAlignCenter)
                {
                    flag_ = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
                }

                TextRenderer.DrawText(g, setTextValue.ToString(), osdRenderer.PrimaryFont, rect4, ColorPalette.GetTextColor(), flag_);
            }
            else
            {
                g.DrawString(setTextValue.ToString(), osdRenderer.PrimaryFont, osdRenderer.PrimaryBrush, rect4, osdRenderer.CenterFormat);
            }
        }

        // While the app name is shown on hover, the track is not drawn. For the master row
        // ShowAppName stays false, so the short-circuit keeps appSession from being read.
        if (ShowAppName == false || String.IsNullOrEmpty(appSession.GetDisplayName()))
        {
            int iTrackWidthApp = iTrackWidth;
            // Same scaling as the hit test: in absolute mode an app row's bar spans iTrackWidth ×
            // master / 100.
            if (StartUpAppVolTrackbar && _OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues) { iTrackWidthApp = (int)(iTrackWidth / (100d / iMaxVol)); }

            // background track
            if (_OSDVolumeSettings.OSDVisuals.CkBorderRounded && (iTrackWidthApp >= iTrackHeight) || ((_OSDVolumeSettings.OSDVisuals.CkBorderRounded == false) && (iTrackWidthApp > 0)))
            {
                Rectangle rect =
                    new Rectangle(
                        iTrackX,
                        iTrackY + iClickableHeight / 2 - iTrackHeight / 2,
                        iTrackWidthApp,
                        iTrackHeight
                        );

                if (_OSDVolumeSettings.OSDVCkUseHighPerformance)
                {
                    g.FillRectangle(osdRenderer.SecondaryBrush, rect);
                }
                else
                {
                    WinApi.FillRoundedRect(g, osdRenderer.SecondaryBrush, rect, iTrackHeight / 2);
                }
            }

            // percent fill track
            double iTrackWidthMax = 100d;
            if (StartUpAppVolTrackbar && _OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues) { iTrackWidthMax = iMaxVol; }

            // Fill width equals bar width × volume / full scale. For example, 200 px at 50 of 100
            // gives 100 px; in absolute mode, a 120 px bar with master 60 and app 30 gives 60 px.
            // A volume of 0 divides by zero in doubles and yields 0 px.
            int iVolumeWidthCalculated = (int)(iTrackWidthApp / (iTrackWidthMax / (double)iNewVolume));
            // For rounded bars, a small non-zero volume is widened to one line height so a round
            // cap is still visible.
            if (_OSDVolumeSettings.OSDVisuals.CkBorderRounded && iNewVolume > 0 && iVolumeWidthCalculated < iTrackHeight) { iVolumeWidthCalculated = iTrackHeight; }

            if (iNewVolume > 0)
            {
                if ((_OSDVolumeSettings.OSDVisuals.CkBorderRounded == false) || ((_OSDVolumeSettings.OSDVisuals.CkBorderRounded && iVolumeWidthCalculated >= iTrackHeight)))
                {
                    Rectangle rect =
                        new Rectangle(
                            iTrackX,
                            iTrackY + iClickableHeight / 2 - iTrackHeight / 2,
                            iVolumeWidthCalculated,
                            iTrackHeight
                            );

                    if (_OSDVolumeSettings.OSDVCkUseHighPerformance)
                    {
                        g.FillRectangle(osdRenderer.AccentBrush, rect);
                    }
                    else
                    {
                        // The corner radius is half the line height, which gives fully rounded
                        // ends.
                        WinApi.FillRoundedRect(g, osdRenderer.AccentBrush, rect, iTrackHeight / 2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delegates built from the same instance methods compare equal to the ones registered, so they
    /// identify the handlers to remove. The pen and brushes are disposed afterwards, so the slider
    /// must not be painted after this call.
    /// </summary>
    public void Detach()
    {
        if (formOSDCont != null)
        {
            formOSDCont.RemovePaintHandler(new VolumeOsdForm.PaintHandler(DrawBackground));
            formOSDCont.RemoveMouseMoveHandler(new MouseEventHandler(MouseMove));
            formOSDCont.RemoveCloseHandler(new VolumeOsdForm.CloseHandler(OnOsdClosed));
            formOSDCont.RemoveMouseDownHandler(new MouseEventHandler(MouseDown));
            formOSDCont.RemoveMouseUpHandler(new MouseEventHandler(MouseUp));
        }
        if (textureBrushIcon != null)
        {
            textureBrushIcon.Dispose();
        }
        if (textureBrushIconReverse != null)
        {
            textureBrushIconReverse.Dispose();
        }
        if (fillVolPen != null)
        {
            fillVolPen.Dispose();
        }
    }
}
