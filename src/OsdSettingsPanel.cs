/*
 * Moves the OSD appearance settings between an OSDVisuals record and this panel's controls:
 * LoadVisuals fills the spinners, check boxes, colors and fonts, the user edits them, and
 * SaveVisuals writes them back and pushes the icon size to OsdRenderer. SetController must be
 * called before SaveVisuals, the Set…Enabled methods, the colors button, or any balloon tip can
 * appear, since these read mainForm. The fonts live only in the osdFont and osdSmallFont fields
 * between the load and the save, and the font buttons replace or clear them. Balloon tips explain
 * why the height spinner or a group is disabled, with tooltipOwner ensuring one is shown per
 * hover.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;

public sealed partial class OsdSettingsPanel
{
    public OsdSettingsPanel()
    {
        InitializeComponent();
        // Only the maximums are raised here; the minimums stay as InitializeComponent set them.
        // Capping at int.MaxValue keeps values in range for the (int) casts in SaveVisuals.
        NbWidth.SetMaximum(new decimal(int.MaxValue));
        NbHeight.SetMaximum(new decimal(int.MaxValue));
        NbHideIn.SetMaximum(new decimal(int.MaxValue));
        NbSpacing.SetMaximum(new decimal(int.MaxValue));
        NbTrackHeight.SetMaximum(new decimal(int.MaxValue));
        NbSpacing2.SetMaximum(new decimal(int.MaxValue));
        NbAppVolNumOfApps.SetMaximum(new decimal(int.MaxValue));
        NbAppVolVPadding.SetMaximum(new decimal(int.MaxValue));
        NbSoundSwitchHeight.SetMaximum(new decimal(int.MaxValue));
        NbSoundSwitchTriangleSize.SetMaximum(new decimal(int.MaxValue));
        NbAppVolTriangleSize.SetMaximum(new decimal(int.MaxValue));
        NbBorderRadius.SetMaximum(new decimal(int.MaxValue));
    }

    public void SetController(MainForm controller)
    {
        // Nothing is checked here; a null controller makes the later mainForm reads fail.
        mainForm = controller;
    }
    
    // load from ref
    public void LoadVisuals(ref OSDVisuals visuals)
    {
        // colors
        OsdColors = visuals.OSDColors.Clone();
        // basic
        NbBgOpacity.SetValue(visuals.NbBgOpacity);
        // The visuals argument is read, not changed; ref only avoids copying it if it is a struct.
        // OsdColors is a clone, so color edits stay in the panel until SaveVisuals clones them
        // back.
        NbFadeOutDuration.SetValue(visuals.NbFadeOutDuration);
        NbHeight.SetValue(visuals.NbHeight);
        NbWidth.SetValue(visuals.NbWidth);
        NbHideIn.SetValue(visuals.NbHideIn);
        NbOpacity.SetValue(visuals.NbOpacity);
        NbSpacing.SetValue(visuals.NbSpacing);
        // Setting RadFadeOutAnimation.Checked raises CheckedChanged when the value changes, which
        // runs OnFadeOutAnimationChanged and updates NbFadeOutDuration.Enabled.
        RadFadeOutAnimation.Checked = visuals.RadFadeOutAnimation;
        RadNoAnimation.Checked = visuals.RadNoAnimation;
        // media
        NbTrackHeight.SetValue(visuals.NbTrackHeight);
        NbSpacing2.SetValue(visuals.NbSpacing2);
        CkHideIcon.Checked = visuals.CkHideIcon;
        CkHideText.Checked = visuals.CkHideText;
        // app volume
        NbAppVolNumOfApps.SetValue(visuals.NbAppVolNumOfApps);
        NbAppVolVPadding.SetValue(visuals.NbAppVolVPadding);
        CkAppVolShowAbsValues.Checked = visuals.CkAppVolShowAbsValues;
        CkAppVolShowNameInTrackbar.Checked = visuals.CkAppVolShowNameInTrackbar;
        CkAppVolShowNameOnHover.Checked = visuals.CkAppVolShowNameOnHover;
        CkAppVolHideSysProc.Checked = visuals.CkAppVolHideSysProc;
        CkAppVolHideThisProc.Checked = visuals.CkAppVolHideThisProc;
        CkAppVolShowLastModifiedOnTop.Checked = visuals.CkAppVolShowLastModifiedOnTop;
        // sound switch
        NbSoundSwitchHeight.SetValue(visuals.NbSoundSwitchHeight);
        NbSoundSwitchTriangleSize.SetValue(visuals.NbSoundSwitchTriangleSize);
        // triangle size for app vol
        NbAppVolTriangleSize.SetValue(visuals.NbAppVolTriangleSize);
        // rounded edges
        NbBorderRadius.SetValue(visuals.NbBorderRadius);
        CkBorderRounded.Checked = visuals.CkBorderRounded;

        // The fonts come from SettingsIO.OSDVolumeSettings.OSDVisuals, not from the visuals
        // argument. When the family name is empty or null, the current font field is left as it
        // is.
        if (!string.IsNullOrEmpty(SettingsIO.OSDVolumeSettings.OSDVisuals.FontFamily))
        {
            // use font set on file
            if (osdFont != null) osdFont.Dispose();
            // The old font is disposed before it is replaced, because only this field refers to
            // it.
            osdFont = new Font(SettingsIO.OSDVolumeSettings.OSDVisuals.FontFamily, SettingsIO.OSDVolumeSettings.OSDVisuals.FontSize, SettingsIO.OSDVolumeSettings.OSDVisuals.FontStyle);
        }

        if (!string.IsNullOrEmpty(SettingsIO.OSDVolumeSettings.OSDVisuals.FontSmFamily))
        {
            // use font set on file
            if (osdSmallFont != null) osdSmallFont.Dispose();
            osdSmallFont = new Font(SettingsIO.OSDVolumeSettings.OSDVisuals.FontSmFamily, SettingsIO.OSDVolumeSettings.OSDVisuals.FontSmSize, SettingsIO.OSDVolumeSettings.OSDVisuals.FontSmStyle);
        }

        // hide value text less than no notch
        CkHideVolTextLTNN.Checked = visuals.CkHideVolTextLTNN;

        CkFontAlignCenter.Checked = visuals.CkFontAlignCenter;

        // icon size
        NbIconSize.SetValue(visuals.NbIconSize);
    }

    // save to ref
    public void SaveVisuals(ref OSDVisuals visuals)
    {
        // colors
        visuals.OSDColors = OsdColors.Clone();
        // basic
        visuals.NbBgOpacity = (int)NbBgOpacity.GetCurrentValue();
        // GetCurrentValue returns a decimal, and the (int) cast drops any fraction. All spinners
        // use zero decimal places, so no fraction is expected.
        visuals.NbFadeOutDuration = (int)NbFadeOutDuration.GetCurrentValue();
        visuals.NbHeight = (int)NbHeight.GetCurrentValue();
        visuals.NbWidth = (int)NbWidth.GetCurrentValue();
        visuals.NbHideIn = (int)NbHideIn.GetCurrentValue();
        visuals.NbOpacity = (int)NbOpacity.GetCurrentValue();
        visuals.NbSpacing = (int)NbSpacing.GetCurrentValue();
        visuals.RadFadeOutAnimation = RadFadeOutAnimation.Checked;
        visuals.RadNoAnimation = RadNoAnimation.Checked;
        // media
        visuals.NbTrackHeight = (int)NbTrackHeight.GetCurrentValue();
        visuals.NbSpacing2 = (int)NbSpacing2.GetCurrentValue();
        visuals.CkHideIcon = CkHideIcon.Checked;
        visuals.CkHideText = CkHideText.Checked;
        // app volume
        visuals.NbAppVolNumOfApps = (int)NbAppVolNumOfApps.GetCurrentValue();
        visuals.NbAppVolVPadding = (int)NbAppVolVPadding.GetCurrentValue();
        visuals.CkAppVolShowAbsValues = CkAppVolShowAbsValues.Checked;
        visuals.CkAppVolShowNameInTrackbar = CkAppVolShowNameInTrackbar.Checked;
        visuals.CkAppVolShowNameOnHover = CkAppVolShowNameOnHover.Checked;
        visuals.CkAppVolHideSysProc = CkAppVolHideSysProc.Checked;
        visuals.CkAppVolHideThisProc = CkAppVolHideThisProc.Checked;
        visuals.CkAppVolShowLastModifiedOnTop = CkAppVolShowLastModifiedOnTop.Checked;
        // triangle size for app vol
        visuals.NbAppVolTriangleSize = (int)NbAppVolTriangleSize.GetCurrentValue();
        // sound switch
        visuals.NbSoundSwitchTriangleSize = (int)NbSoundSwitchTriangleSize.GetCurrentValue();
        visuals.NbSoundSwitchHeight = (int)NbSoundSwitchHeight.GetCurrentValue();


        // rounded edges
        visuals.NbBorderRadius = (int)NbBorderRadius.GetCurrentValue();
        visuals.CkBorderRounded = CkBorderRounded.Checked;

        // font
        visuals.FontFamily = osdFont?.FontFamily?.Name;
        // With no font chosen (osdFont null), FontFamily is stored as null and FontSize and
        // FontStyle keep whatever values visuals already had.
        if (visuals.FontFamily != null)
        {
            visuals.FontSize = osdFont.Size;
            visuals.FontStyle = osdFont.Style;
        }
        visuals.FontSmFamily = osdSmallFont?.FontFamily?.Name;
        if (visuals.FontSmFamily != null)
        {
            visuals.FontSmSize = osdSmallFont.Size;
            visuals.FontSmStyle = osdSmallFont.Style;
        }

        // hide vol text less than no notch
        visuals.CkHideVolTextLTNN = CkHideVolTextLTNN.Checked;

        visuals.CkFontAlignCenter = CkFontAlignCenter.Checked;

        // icon size
        visuals.NbIconSize = (int)NbIconSize.GetCurrentValue();
        // The renderer's static icon width and height are both set to the single spinner value
        // before RefreshDeviceIcons is called. For example, 32 gives a 32 by 32 icon.
        OsdRenderer.IconSize = visuals.NbIconSize;
        OsdRenderer.IconHeight = visuals.NbIconSize;

        // mainForm must have been set through SetController, or this call throws.
        mainForm.RefreshDeviceIcons(); 
    }

    public void OnFadeOutAnimationChanged(object sender, EventArgs e)
    {
        // The duration spinner is enabled only while the fade-out radio button is checked.
        NbFadeOutDuration.Enabled = RadFadeOutAnimation.Checked;
    }

    public void SetAppVolumeEnabled(bool enabled)
    {
        GroupAppVolume.Enabled = enabled;
        // The height spinner is enabled only when both app volume and sound switch are off. For
        // example, enabled=false with EnableSwitchSoundCheck unchecked enables it, and either one
        // on disables it.
        NbHeight.Enabled = !enabled && !mainForm.EnableSwitchSoundCheck.Checked;
        SetAppNameOnHoverEnabled(mainForm.ClickableCheck.Checked);
    }

    public void SetSoundSwitchEnabled(bool enabled)
    {
        GroupSoundSwitch.Enabled = enabled;
        // This mirrors SetAppVolumeEnabled, with the two checks swapped.
        NbHeight.Enabled = !enabled && !mainForm.EnableAppVolsCheck.Checked;
    }

    public void SetAppNameOnHoverEnabled(bool enabled)
    {
        // All three must hold. When called from SetAppVolumeEnabled with ClickableCheck.Checked,
        // the result is EnableAppVolsCheck && ClickableCheck. Note that this reads the check box,
        // not the enabled argument given to SetAppVolumeEnabled.
        CkAppVolShowNameOnHover.Enabled = enabled && mainForm.EnableAppVolsCheck.Checked && mainForm.ClickableCheck.Checked;
    }

    private void OnPanelMouseMove(object sender, MouseEventArgs e)
    {
        // GetChildAtPoint returns only direct children, so controls inside a group resolve to the
        // group itself.
        Control c = GetChildAtPoint(e.Location);
        if (c != null)
        {
            // A tip is shown only for a disabled control, and only when none is active, so
            // repeated mouse moves over the same control do not recreate it.
            if (!c.Enabled && tooltipOwner == null && mainForm != null)
            {
                // The string id here is the same one the designer uses for NbHeight.Name, so this
                // branch matches the height spinner.
                if (c.Name == StringLookup.LookupString(-1523887462))
                {
                    ShowTooltip(c, StringLookup.LookupString(-1523887477));
                    tooltipOwner = c;
                }
            
                if (c.Name == GroupAppVolume.Name)
                {
                    ShowTooltip(c, StringLookup.LookupString(-1523897085));
                    tooltipOwner = c;
                }
            
                if (c.Name == GroupSoundSwitch.Name)
                {
                    ShowTooltip(c, StringLookup.LookupString(-1523896931));
                    tooltipOwner = c;
                }
            }
        }
        else
        {
            // Reaching the panel surface, with no child under the pointer, ends the current tip
            // and allows a new one.
            if (tooltipOwner != null && balloonTip != null)
                balloonTip.bji();
            tooltipOwner = null;
        }
    }

    public void ShowTooltip(Control control, string text)
    {
        if (balloonTip != null)
            balloonTip.bji();
        // Any previous balloon is handled first, so at most one BalloonTip is kept in the field.
        balloonTip = new BalloonTip(control);
        balloonTip.bjf(text);
        balloonTip.bje = ToolTipIcon.Info;
        balloonTip.bjg();
        // The anchor point uses integer division to find the control's center. For example, a
        // 62×19 spinner gives (31, 9).
        balloonTip.bpc(new Point(control.Width / 2, control.Height / 2));
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
        // The balloon is tied to a control on this panel, so it is handled before the base handle
        // teardown.
        if (balloonTip != null)
            balloonTip.bji();
        base.OnHandleDestroyed(e);
    }

    private void BtnFont_Click(object sender, EventArgs e)
    {
        // MainForm.IsHidden is set for the time the modal font dialog is open, and cleared after
        // it closes.
        MainForm.IsHidden = true;
        var Df2 = new FontDialog();
        Df2.ShowEffects = false;
        Df2.AllowScriptChange = false;
        Df2.AllowVerticalFonts = true;
        Df2.AllowSimulations = true;
        Df2.AllowVectorFonts = true;
        Df2.FontMustExist = true;
        Df2.Font = osdFont;
        try
        {
            // The comparison is by reference. The old font is disposed only when the dialog
            // returns OK with a different Font object.
            if (Df2.ShowDialog() == DialogResult.OK && Df2.Font != osdFont)
            {
                osdFont?.Dispose();
                osdFont = Df2.Font;
            }
        }
        finally
        {
            Df2.Dispose();
        }
        MainForm.IsHidden = false;
    }

    private void BtnResetFonts_Click(object sender, EventArgs e)
    {
        // The two questions are independent: the user can reset either font, both, or neither.
        if (
            MessageBox.Show(StringLookup.LookupString(-1523897236), StringLookup.LookupString(-1523897338),
                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
        {
            osdFont?.Dispose();
            // A null font makes SaveVisuals store a null family, and LoadVisuals then leaves the
            // field unchanged for an empty name.
            osdFont = null;

            MessageBox.Show(StringLookup.LookupString(-1523897300), StringLookup.LookupString(-1523897203),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        if (
            MessageBox.Show(StringLookup.LookupString(-1523897167), StringLookup.LookupString(-1523896502),
                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
        {
            osdSmallFont?.Dispose();
            osdSmallFont = null;

            MessageBox.Show(StringLookup.LookupString(-1523896461), StringLookup.LookupString(-1523897203),
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    private void BtnSmallFont_Click(object sender, EventArgs e)
    {
        MainForm.IsHidden = true;
        var Df2 = new FontDialog();
        Df2.ShowEffects = false;
        Df2.AllowScriptChange = false;
        Df2.AllowVerticalFonts = true;
        Df2.AllowSimulations = true;
        Df2.AllowVectorFonts = true;
        Df2.FontMustExist = true;
        // This follows the same steps as BtnFont_Click, but for osdSmallFont.
        Df2.Font = osdSmallFont;
        try
        {
            if (Df2.ShowDialog() == DialogResult.OK && Df2.Font != osdSmallFont)
            {
                osdSmallFont?.Dispose();
                osdSmallFont = Df2.Font;
            }
        }
        finally
        {
            Df2.Dispose();
        }
        MainForm.IsHidden = false;
    }

    private void BtnColors_Click(object sender, EventArgs e)
    {
        // Hotkeys are deactivated while the modal color dialog is open, and hooked again after it
        // is disposed.
        mainForm.Profiles.Deactivate();
        // The form receives this panel and so can reach the public OsdColors copy.
        var osdColors = new ColorSettingsForm(this);
        try
        {
            osdColors.ShowDialog();
            // This runs only when ShowDialog returns normally.
            mainForm.ShowDeviceHintOnce();
        }
        finally
        {
            osdColors.Dispose();
        }

        mainForm.Profiles.HookHotkeys();
    }

    internal void ClearTooltip()
    {
        // This does the same cleanup as the mouse-move else branch, for callers outside the panel.
        if (tooltipOwner != null && balloonTip != null)
            balloonTip.bji();
        tooltipOwner = null;
    }

    protected override void Dispose(bool disposing)
    {
        // components owns ToolTips, which the designer created with it as its container.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }
}
