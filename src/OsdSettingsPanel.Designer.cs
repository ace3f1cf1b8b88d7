using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;

public sealed partial class OsdSettingsPanel : UserControl
{
    private Control tooltipOwner;
    private BalloonTip balloonTip;
    private MainForm mainForm;
    private Font osdFont;
    private Font osdSmallFont;
    public OSDColors OsdColors;
    private IContainer components;
    private Label LblWidth;
    private Label LblOpacity;
    private Label LblBgOpacity;
    private Label LblHeight;
    public DecimalSpinner NbOpacity;
    public DecimalSpinner NbBgOpacity;
    public DecimalSpinner NbHeight;
    public DecimalSpinner NbWidth;
    private GroupBox GroupAnimation;
    private Label LblHideIn;
    public DecimalSpinner NbFadeOutDuration;
    public FlatRadioButton RadFadeOutAnimation;
    public FlatRadioButton RadNoAnimation;
    public DecimalSpinner NbHideIn;
    private Label LblSpacing;
    public DecimalSpinner NbSpacing;
    private Label LblSpacing2;
    private DecimalSpinner NbSpacing2;
    private Label LblTrackHeight;
    private CheckOption CkHideIcon;
    private DecimalSpinner NbTrackHeight;
    private CheckOption CkHideText;
    private GroupBox GroupAppVolume;
    private DecimalSpinner NbAppVolNumOfApps;
    private Label LblAppVolNumOfApps;
    private Label LblAppVolVPadding;
    private DecimalSpinner NbAppVolVPadding;
    private CheckOption CkAppVolShowAbsValues;
    private CheckOption CkAppVolShowNameInTrackbar;
    private CheckOption CkAppVolHideSysProc;
    private CheckOption CkAppVolShowLastModifiedOnTop;
    private GroupBox GroupSoundSwitch;
    private DecimalSpinner NbSoundSwitchHeight;
    private Label LblSoundSwitchHeight;
    private Label LblSoundSwitchTriangleSize;
    private DecimalSpinner NbSoundSwitchTriangleSize;
    private Label LblAppVolTriangleSize;
    private DecimalSpinner NbAppVolTriangleSize;
    private Label LblBorderRadius;
    public DecimalSpinner NbBorderRadius;
    private CheckOption CkAppVolHideThisProc;
    public CheckOption CkAppVolShowNameOnHover;
    private FlatButton BtnFont;
    private CheckOption CkBorderRounded;
    private FlatButton BtnSmallFont;
    private FlatButton BtnResetFonts;
    private ToolTip ToolTips;
    private CheckOption CkFontAlignCenter;
    private CheckOption CkHideVolTextLTNN;
    private Label LblIconSize;
    private DecimalSpinner NbIconSize;
    private FlatButton BtnColors;
    private void InitializeComponent()
    {
        components = new Container();
        LblWidth = new Label();
        LblOpacity = new Label();
        LblBgOpacity = new Label();
        LblHeight = new Label();
        GroupAnimation = new GroupBox();
        NbFadeOutDuration = new DecimalSpinner();
        RadFadeOutAnimation = new FlatRadioButton();
        RadNoAnimation = new FlatRadioButton();
        LblHideIn = new Label();
        LblSpacing = new Label();
        LblSpacing2 = new Label();
        LblTrackHeight = new Label();
        GroupAppVolume = new GroupBox();
        CkAppVolHideThisProc = new CheckOption();
        LblAppVolTriangleSize = new Label();
        CkAppVolShowLastModifiedOnTop = new CheckOption();
        NbAppVolTriangleSize = new DecimalSpinner();
        CkAppVolShowAbsValues = new CheckOption();
        CkAppVolHideSysProc = new CheckOption();
        CkAppVolShowNameOnHover = new CheckOption();
        NbAppVolNumOfApps = new DecimalSpinner();
        CkAppVolShowNameInTrackbar = new CheckOption();
        LblAppVolNumOfApps = new Label();
        LblAppVolVPadding = new Label();
        NbAppVolVPadding = new DecimalSpinner();
        GroupSoundSwitch = new GroupBox();
        LblSoundSwitchTriangleSize = new Label();
        NbSoundSwitchTriangleSize = new DecimalSpinner();
        LblSoundSwitchHeight = new Label();
        NbSoundSwitchHeight = new DecimalSpinner();
        LblBorderRadius = new Label();
        ToolTips = new ToolTip(components);
        BtnFont = new FlatButton();
        BtnSmallFont = new FlatButton();
        BtnResetFonts = new FlatButton();
        LblIconSize = new Label();
        BtnColors = new FlatButton();
        CkHideText = new CheckOption();
        CkHideIcon = new CheckOption();
        CkHideVolTextLTNN = new CheckOption();
        NbIconSize = new DecimalSpinner();
        CkFontAlignCenter = new CheckOption();
        CkBorderRounded = new CheckOption();
        NbBorderRadius = new DecimalSpinner();
        NbTrackHeight = new DecimalSpinner();
        NbSpacing2 = new DecimalSpinner();
        NbSpacing = new DecimalSpinner();
        NbHideIn = new DecimalSpinner();
        NbOpacity = new DecimalSpinner();
        NbBgOpacity = new DecimalSpinner();
        NbHeight = new DecimalSpinner();
        NbWidth = new DecimalSpinner();
        GroupAnimation.SuspendLayout();
        GroupAppVolume.SuspendLayout();
        GroupSoundSwitch.SuspendLayout();
        SuspendLayout();
        // 
        // LblWidth
        // 
        LblWidth.AutoSize = true;
        LblWidth.Location = new Point(8, 18);
        LblWidth.Margin = new Padding(0);
        LblWidth.Name = StringLookup.LookupString(-1523896365);
        LblWidth.Size = new Size(76, 13);
        LblWidth.TabIndex = 0;
        LblWidth.Text = StringLookup.LookupString(-1523896383);
        // 
        // LblOpacity
        // 
        LblOpacity.AutoSize = true;
        LblOpacity.Location = new Point(8, 90);
        LblOpacity.Margin = new Padding(0);
        LblOpacity.Name = StringLookup.LookupString(-1523889333);
        LblOpacity.Size = new Size(105, 13);
        LblOpacity.TabIndex = 7;
        LblOpacity.Text = StringLookup.LookupString(-1523896332);
        // 
        // LblBgOpacity
        // 
        LblBgOpacity.AutoSize = true;
        LblBgOpacity.Location = new Point(8, 114);
        LblBgOpacity.Margin = new Padding(0);
        LblBgOpacity.Name = StringLookup.LookupString(-1523896432);
        LblBgOpacity.Size = new Size(144, 13);
        LblBgOpacity.TabIndex = 9;
        LblBgOpacity.Text = StringLookup.LookupString(-1523896434);
        // 
        // LblHeight
        // 
        LblHeight.AutoSize = true;
        LblHeight.Location = new Point(8, 42);
        LblHeight.Margin = new Padding(0);
        LblHeight.Name = StringLookup.LookupString(-1523896415);
        LblHeight.Size = new Size(79, 13);
        LblHeight.TabIndex = 2;
        LblHeight.Text = StringLookup.LookupString(-1523896737);
        // 
        // GroupAnimation
        // 
        GroupAnimation.Controls.Add(NbFadeOutDuration);
        GroupAnimation.Controls.Add(RadFadeOutAnimation);
        GroupAnimation.Controls.Add(RadNoAnimation);
        GroupAnimation.Location = new Point(11, 165);
        GroupAnimation.Margin = new Padding(0);
        GroupAnimation.Name = StringLookup.LookupString(-1523890147);
        GroupAnimation.Size = new Size(271, 74);
        GroupAnimation.TabIndex = 13;
        GroupAnimation.TabStop = false;
        GroupAnimation.Text = StringLookup.LookupString(-1523896763);
        // 
        // NbFadeOutDuration
        // 
        NbFadeOutDuration.SetDecimalPlaces(0);
        NbFadeOutDuration.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbFadeOutDuration.Location = new Point(196, 38);
        NbFadeOutDuration.Margin = new Padding(0);
        NbFadeOutDuration.SetMaximum(new decimal(new int[4] { 10000, 0, 0, 0 }));
        NbFadeOutDuration.SetMinimum(new decimal(new int[4] { 100, 0, 0, 0 }));
        NbFadeOutDuration.Name = StringLookup.LookupString(-1523896718);
        NbFadeOutDuration.SetReadOnly(false);
        NbFadeOutDuration.Size = new Size(62, 19);
        NbFadeOutDuration.TabIndex = 2;
        NbFadeOutDuration.SetValue(new decimal(new int[4] { 100, 0, 0, 0 }));
        // 
        // RadFadeOutAnimation
        // 
        RadFadeOutAnimation.AutoSize = true;
        RadFadeOutAnimation.BackColor = Color.White;
        RadFadeOutAnimation.Location = new Point(12, 40);
        RadFadeOutAnimation.Margin = new Padding(0);
        RadFadeOutAnimation.Name = StringLookup.LookupString(-1523896806);
        RadFadeOutAnimation.Size = new Size(177, 17);
        RadFadeOutAnimation.TabIndex = 1;
        RadFadeOutAnimation.TabStop = true;
        RadFadeOutAnimation.Text = StringLookup.LookupString(-1523896828);
        RadFadeOutAnimation.UseVisualStyleBackColor = true;
        RadFadeOutAnimation.CheckedChanged += OnFadeOutAnimationChanged;
        // 
        // RadNoAnimation
        // 
        RadNoAnimation.AutoSize = true;
        RadNoAnimation.BackColor = Color.White;
        RadNoAnimation.Location = new Point(12, 21);
        RadNoAnimation.Margin = new Padding(0);
        RadNoAnimation.Name = StringLookup.LookupString(-1523896613);
        RadNoAnimation.Size = new Size(95, 17);
        RadNoAnimation.TabIndex = 0;
        RadNoAnimation.TabStop = true;
        RadNoAnimation.Text = StringLookup.LookupString(-1523896626);
        RadNoAnimation.UseVisualStyleBackColor = true;
        // 
        // LblHideIn
        // 
        LblHideIn.AutoSize = true;
        LblHideIn.Location = new Point(8, 138);
        LblHideIn.Margin = new Padding(0);
        LblHideIn.Name = StringLookup.LookupString(-1523896589);
        LblHideIn.Size = new Size(83, 13);
        LblHideIn.TabIndex = 11;
        LblHideIn.Text = StringLookup.LookupString(-1523896607);
        // 
        // LblSpacing
        // 
        LblSpacing.AutoSize = true;
        LblSpacing.Location = new Point(8, 304);
        LblSpacing.Margin = new Padding(0);
        LblSpacing.Name = StringLookup.LookupString(-1523877632);
        LblSpacing.Size = new Size(141, 13);
        LblSpacing.TabIndex = 18;
        LblSpacing.Text = StringLookup.LookupString(-1523896682);
        // 
        // LblSpacing2
        // 
        LblSpacing2.AutoSize = true;
        LblSpacing2.Location = new Point(8, 328);
        LblSpacing2.Margin = new Padding(0);
        LblSpacing2.Name = StringLookup.LookupString(-1523877513);
        LblSpacing2.Size = new Size(203, 13);
        LblSpacing2.TabIndex = 20;
        LblSpacing2.Text = StringLookup.LookupString(-1523896664);
        // 
        // LblTrackHeight
        // 
        LblTrackHeight.AutoSize = true;
        LblTrackHeight.Location = new Point(8, 280);
        LblTrackHeight.Margin = new Padding(0);
        LblTrackHeight.Name = StringLookup.LookupString(-1523890123);
        LblTrackHeight.Size = new Size(164, 13);
        LblTrackHeight.TabIndex = 16;
        LblTrackHeight.Text = StringLookup.LookupString(-1523898041);
        // 
        // GroupAppVolume
        // 
        GroupAppVolume.Controls.Add(CkAppVolHideThisProc);
        GroupAppVolume.Controls.Add(LblAppVolTriangleSize);
        GroupAppVolume.Controls.Add(CkAppVolShowLastModifiedOnTop);
        GroupAppVolume.Controls.Add(NbAppVolTriangleSize);
        GroupAppVolume.Controls.Add(CkAppVolShowAbsValues);
        GroupAppVolume.Controls.Add(CkAppVolHideSysProc);
        GroupAppVolume.Controls.Add(CkAppVolShowNameOnHover);
        GroupAppVolume.Controls.Add(NbAppVolNumOfApps);
        GroupAppVolume.Controls.Add(CkAppVolShowNameInTrackbar);
        GroupAppVolume.Controls.Add(LblAppVolNumOfApps);
        GroupAppVolume.Controls.Add(LblAppVolVPadding);
        GroupAppVolume.Controls.Add(NbAppVolVPadding);
        GroupAppVolume.Location = new Point(296, 83);
        GroupAppVolume.Margin = new Padding(0);
        GroupAppVolume.Name = StringLookup.LookupString(-1523898083);
        GroupAppVolume.Size = new Size(287, 233);
        GroupAppVolume.TabIndex = 30;
        GroupAppVolume.TabStop = false;
        GroupAppVolume.Text = StringLookup.LookupString(-1523898098);
        // 
        // CkAppVolHideThisProc
        // 
        CkAppVolHideThisProc.AutoSize = true;
        CkAppVolHideThisProc.BackColor = Color.White;
        CkAppVolHideThisProc.FlatStyle = FlatStyle.Flat;
        CkAppVolHideThisProc.Location = new Point(13, 142);
        CkAppVolHideThisProc.Margin = new Padding(0);
        CkAppVolHideThisProc.Name = StringLookup.LookupString(-1523898073);
        CkAppVolHideThisProc.Size = new Size(186, 17);
        CkAppVolHideThisProc.TabIndex = 8;
        CkAppVolHideThisProc.Text = StringLookup.LookupString(-1523897920);
        CkAppVolHideThisProc.UseVisualStyleBackColor = true;
        // 
        // LblAppVolTriangleSize
        // 
        LblAppVolTriangleSize.AutoSize = true;
        LblAppVolTriangleSize.Location = new Point(11, 75);
        LblAppVolTriangleSize.Margin = new Padding(0);
        LblAppVolTriangleSize.Name = StringLookup.LookupString(-1523879536);
        LblAppVolTriangleSize.Size = new Size(145, 13);
        LblAppVolTriangleSize.TabIndex = 4;
        LblAppVolTriangleSize.Text = StringLookup.LookupString(-1523897959);
        // 
        // CkAppVolShowLastModifiedOnTop
        // 
        CkAppVolShowLastModifiedOnTop.AutoSize = true;
        CkAppVolShowLastModifiedOnTop.BackColor = Color.White;
        CkAppVolShowLastModifiedOnTop.FlatStyle = FlatStyle.Flat;
        CkAppVolShowLastModifiedOnTop.Location = new Point(13, 202);
        CkAppVolShowLastModifiedOnTop.Margin = new Padding(0);
        CkAppVolShowLastModifiedOnTop.Name = StringLookup.LookupString(-1523897923);
        CkAppVolShowLastModifiedOnTop.Size = new Size(223, 17);
        CkAppVolShowLastModifiedOnTop.TabIndex = 11;
        CkAppVolShowLastModifiedOnTop.Text = StringLookup.LookupString(-1523898287);
        CkAppVolShowLastModifiedOnTop.UseVisualStyleBackColor = true;
        // 
        // NbAppVolTriangleSize
        // 
        NbAppVolTriangleSize.SetDecimalPlaces(0);
        NbAppVolTriangleSize.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbAppVolTriangleSize.Location = new Point(207, 71);
        NbAppVolTriangleSize.Margin = new Padding(0);
        NbAppVolTriangleSize.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbAppVolTriangleSize.SetMinimum(new decimal(new int[4] { 0, 0, 0, 0 }));
        NbAppVolTriangleSize.Name = StringLookup.LookupString(-1523898262);
        NbAppVolTriangleSize.SetReadOnly(false);
        NbAppVolTriangleSize.Size = new Size(67, 19);
        NbAppVolTriangleSize.TabIndex = 5;
        NbAppVolTriangleSize.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // CkAppVolShowAbsValues
        // 
        CkAppVolShowAbsValues.AutoSize = true;
        CkAppVolShowAbsValues.BackColor = Color.White;
        CkAppVolShowAbsValues.FlatStyle = FlatStyle.Flat;
        CkAppVolShowAbsValues.Location = new Point(13, 102);
        CkAppVolShowAbsValues.Margin = new Padding(0);
        CkAppVolShowAbsValues.Name = StringLookup.LookupString(-1523898345);
        CkAppVolShowAbsValues.Size = new Size(175, 17);
        CkAppVolShowAbsValues.TabIndex = 6;
        CkAppVolShowAbsValues.Text = StringLookup.LookupString(-1523898317);
        CkAppVolShowAbsValues.UseVisualStyleBackColor = true;
        // 
        // CkAppVolHideSysProc
        // 
        CkAppVolHideSysProc.AutoSize = true;
        CkAppVolHideSysProc.BackColor = Color.White;
        CkAppVolHideSysProc.FlatStyle = FlatStyle.Flat;
        CkAppVolHideSysProc.Location = new Point(13, 122);
        CkAppVolHideSysProc.Margin = new Padding(0);
        CkAppVolHideSysProc.Name = StringLookup.LookupString(-1523898155);
        CkAppVolHideSysProc.Size = new Size(137, 17);
        CkAppVolHideSysProc.TabIndex = 7;
        CkAppVolHideSysProc.Text = StringLookup.LookupString(-1523898113);
        CkAppVolHideSysProc.UseVisualStyleBackColor = true;
        // 
        // CkAppVolShowNameOnHover
        // 
        CkAppVolShowNameOnHover.AutoSize = true;
        CkAppVolShowNameOnHover.BackColor = Color.White;
        CkAppVolShowNameOnHover.FlatStyle = FlatStyle.Flat;
        CkAppVolShowNameOnHover.Location = new Point(13, 162);
        CkAppVolShowNameOnHover.Margin = new Padding(0);
        CkAppVolShowNameOnHover.Name = StringLookup.LookupString(-1523898213);
        CkAppVolShowNameOnHover.Size = new Size(248, 17);
        CkAppVolShowNameOnHover.TabIndex = 9;
        CkAppVolShowNameOnHover.Text = StringLookup.LookupString(-1523898183);
        CkAppVolShowNameOnHover.UseVisualStyleBackColor = true;
        // 
        // NbAppVolNumOfApps
        // 
        NbAppVolNumOfApps.SetDecimalPlaces(0);
        NbAppVolNumOfApps.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbAppVolNumOfApps.Location = new Point(207, 23);
        NbAppVolNumOfApps.Margin = new Padding(0);
        NbAppVolNumOfApps.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbAppVolNumOfApps.SetMinimum(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbAppVolNumOfApps.Name = StringLookup.LookupString(-1523897516);
        NbAppVolNumOfApps.SetReadOnly(false);
        NbAppVolNumOfApps.Size = new Size(67, 19);
        NbAppVolNumOfApps.TabIndex = 1;
        NbAppVolNumOfApps.SetValue(new decimal(new int[4] { 1, 0, 0, 0 }));
        // 
        // CkAppVolShowNameInTrackbar
        // 
        CkAppVolShowNameInTrackbar.AutoSize = true;
        CkAppVolShowNameInTrackbar.BackColor = Color.White;
        CkAppVolShowNameInTrackbar.FlatStyle = FlatStyle.Flat;
        CkAppVolShowNameInTrackbar.Location = new Point(13, 182);
        CkAppVolShowNameInTrackbar.Margin = new Padding(0);
        CkAppVolShowNameInTrackbar.Name = StringLookup.LookupString(-1523897476);
        CkAppVolShowNameInTrackbar.Size = new Size(106, 17);
        CkAppVolShowNameInTrackbar.TabIndex = 10;
        CkAppVolShowNameInTrackbar.Text = StringLookup.LookupString(-1523897569);
        CkAppVolShowNameInTrackbar.UseVisualStyleBackColor = true;
        // 
        // LblAppVolNumOfApps
        // 
        LblAppVolNumOfApps.AutoSize = true;
        LblAppVolNumOfApps.Location = new Point(10, 27);
        LblAppVolNumOfApps.Margin = new Padding(0);
        LblAppVolNumOfApps.Name = StringLookup.LookupString(-1523877681);
        LblAppVolNumOfApps.Size = new Size(175, 13);
        LblAppVolNumOfApps.TabIndex = 0;
        LblAppVolNumOfApps.Text = StringLookup.LookupString(-1523897597);
        // 
        // LblAppVolVPadding
        // 
        LblAppVolVPadding.AutoSize = true;
        LblAppVolVPadding.Location = new Point(11, 51);
        LblAppVolVPadding.Margin = new Padding(0);
        LblAppVolVPadding.Name = StringLookup.LookupString(-1523890608);
        LblAppVolVPadding.Size = new Size(156, 13);
        LblAppVolVPadding.TabIndex = 2;
        LblAppVolVPadding.Text = StringLookup.LookupString(-1523897562);
        // 
        // NbAppVolVPadding
        // 
        NbAppVolVPadding.SetDecimalPlaces(0);
        NbAppVolVPadding.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbAppVolVPadding.Location = new Point(207, 47);
        NbAppVolVPadding.Margin = new Padding(0);
        NbAppVolVPadding.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbAppVolVPadding.SetMinimum(new decimal(new int[4] { 99999, 0, 0, int.MinValue }));
        NbAppVolVPadding.Name = StringLookup.LookupString(-1523897348);
        NbAppVolVPadding.SetReadOnly(false);
        NbAppVolVPadding.Size = new Size(67, 19);
        NbAppVolVPadding.TabIndex = 3;
        NbAppVolVPadding.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // GroupSoundSwitch
        // 
        GroupSoundSwitch.Controls.Add(LblSoundSwitchTriangleSize);
        GroupSoundSwitch.Controls.Add(NbSoundSwitchTriangleSize);
        GroupSoundSwitch.Controls.Add(LblSoundSwitchHeight);
        GroupSoundSwitch.Controls.Add(NbSoundSwitchHeight);
        GroupSoundSwitch.Location = new Point(296, 327);
        GroupSoundSwitch.Margin = new Padding(0);
        GroupSoundSwitch.Name = StringLookup.LookupString(-1523897371);
        GroupSoundSwitch.Size = new Size(287, 83);
        GroupSoundSwitch.TabIndex = 30;
        GroupSoundSwitch.TabStop = false;
        GroupSoundSwitch.Text = StringLookup.LookupString(-1523897462);
        // 
        // LblSoundSwitchTriangleSize
        // 
        LblSoundSwitchTriangleSize.AutoSize = true;
        LblSoundSwitchTriangleSize.Location = new Point(10, 51);
        LblSoundSwitchTriangleSize.Margin = new Padding(0);
        LblSoundSwitchTriangleSize.Name = StringLookup.LookupString(-1523890476);
        LblSoundSwitchTriangleSize.Size = new Size(145, 13);
        LblSoundSwitchTriangleSize.TabIndex = 2;
        LblSoundSwitchTriangleSize.Text = StringLookup.LookupString(-1523897959);
        // 
        // NbSoundSwitchTriangleSize
        // 
        NbSoundSwitchTriangleSize.SetDecimalPlaces(0);
        NbSoundSwitchTriangleSize.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbSoundSwitchTriangleSize.Location = new Point(207, 47);
        NbSoundSwitchTriangleSize.Margin = new Padding(0);
        NbSoundSwitchTriangleSize.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbSoundSwitchTriangleSize.SetMinimum(new decimal(new int[4] { 0, 0, 0, 0 }));
        NbSoundSwitchTriangleSize.Name = StringLookup.LookupString(-1523897440);
        NbSoundSwitchTriangleSize.SetReadOnly(false);
        NbSoundSwitchTriangleSize.Size = new Size(67, 19);
        NbSoundSwitchTriangleSize.TabIndex = 3;
        NbSoundSwitchTriangleSize.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // LblSoundSwitchHeight
        // 
        LblSoundSwitchHeight.AutoSize = true;
        LblSoundSwitchHeight.Location = new Point(10, 27);
        LblSoundSwitchHeight.Margin = new Padding(0);
        LblSoundSwitchHeight.Name = StringLookup.LookupString(-1523890306);
        LblSoundSwitchHeight.Size = new Size(156, 13);
        LblSoundSwitchHeight.TabIndex = 0;
        LblSoundSwitchHeight.Text = StringLookup.LookupString(-1523897562);
        // 
        // NbSoundSwitchHeight
        // 
        NbSoundSwitchHeight.SetDecimalPlaces(0);
        NbSoundSwitchHeight.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbSoundSwitchHeight.Location = new Point(207, 23);
        NbSoundSwitchHeight.Margin = new Padding(0);
        NbSoundSwitchHeight.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbSoundSwitchHeight.SetMinimum(new decimal(new int[4] { 99999, 0, 0, int.MinValue }));
        NbSoundSwitchHeight.Name = StringLookup.LookupString(-1523897792);
        NbSoundSwitchHeight.SetReadOnly(false);
        NbSoundSwitchHeight.Size = new Size(67, 19);
        NbSoundSwitchHeight.TabIndex = 1;
        NbSoundSwitchHeight.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // LblBorderRadius
        // 
        LblBorderRadius.AutoSize = true;
        LblBorderRadius.Location = new Point(8, 66);
        LblBorderRadius.Margin = new Padding(0);
        LblBorderRadius.Name = StringLookup.LookupString(-1523891174);
        LblBorderRadius.Size = new Size(101, 13);
        LblBorderRadius.TabIndex = 4;
        LblBorderRadius.Text = StringLookup.LookupString(-1523897750);
        // 
        // BtnFont
        // 
        BtnFont.FlatStyle = FlatStyle.Flat;
        BtnFont.Location = new Point(11, 360);
        BtnFont.Name = StringLookup.LookupString(-1523897833);
        BtnFont.Size = new Size(90, 23);
        BtnFont.TabIndex = 22;
        BtnFont.TabStop = false;
        BtnFont.Text = StringLookup.LookupString(-1523897849);
        ToolTips.SetToolTip(BtnFont, StringLookup.LookupString(-1523897813));
        BtnFont.UseVisualStyleBackColor = true;
        BtnFont.Click += BtnFont_Click;
        // 
        // BtnSmallFont
        // 
        BtnSmallFont.FlatStyle = FlatStyle.Flat;
        BtnSmallFont.Location = new Point(105, 360);
        BtnSmallFont.Name = StringLookup.LookupString(-1523897654);
        BtnSmallFont.Size = new Size(94, 23);
        BtnSmallFont.TabIndex = 23;
        BtnSmallFont.TabStop = false;
        BtnSmallFont.Text = StringLookup.LookupString(-1523897604);
        ToolTips.SetToolTip(BtnSmallFont, StringLookup.LookupString(-1523897629));
        BtnSmallFont.UseVisualStyleBackColor = true;
        BtnSmallFont.Click += BtnSmallFont_Click;
        // 
        // BtnResetFonts
        // 
        BtnResetFonts.FlatStyle = FlatStyle.Flat;
        BtnResetFonts.Location = new Point(202, 360);
        BtnResetFonts.Name = StringLookup.LookupString(-1523897673);
        BtnResetFonts.Size = new Size(80, 23);
        BtnResetFonts.TabIndex = 24;
        BtnResetFonts.TabStop = false;
        BtnResetFonts.Text = StringLookup.LookupString(-1523899047);
        ToolTips.SetToolTip(BtnResetFonts, StringLookup.LookupString(-1523899061));
        BtnResetFonts.UseVisualStyleBackColor = true;
        BtnResetFonts.Click += BtnResetFonts_Click;
        // 
        // LblIconSize
        // 
        LblIconSize.AutoSize = true;
        LblIconSize.Location = new Point(8, 256);
        LblIconSize.Margin = new Padding(0);
        LblIconSize.Name = StringLookup.LookupString(-1523887228);
        LblIconSize.Size = new Size(88, 13);
        LblIconSize.TabIndex = 14;
        LblIconSize.Text = StringLookup.LookupString(-1523899128);
        // 
        // BtnColors
        // 
        BtnColors.FlatStyle = FlatStyle.Flat;
        BtnColors.Location = new Point(11, 386);
        BtnColors.Name = StringLookup.LookupString(-1523899085);
        BtnColors.Size = new Size(271, 23);
        BtnColors.TabIndex = 25;
        BtnColors.TabStop = false;
        BtnColors.Text = StringLookup.LookupString(-1523899099);
        BtnColors.UseVisualStyleBackColor = true;
        BtnColors.Click += BtnColors_Click;
        // 
        // CkHideText
        // 
        CkHideText.AutoSize = true;
        CkHideText.BackColor = Color.White;
        CkHideText.FlatStyle = FlatStyle.Flat;
        CkHideText.Location = new Point(403, 13);
        CkHideText.Margin = new Padding(0);
        CkHideText.Name = StringLookup.LookupString(-1523898930);
        CkHideText.Size = new Size(128, 17);
        CkHideText.TabIndex = 27;
        CkHideText.Text = StringLookup.LookupString(-1523898895);
        CkHideText.UseVisualStyleBackColor = true;
        // 
        // CkHideIcon
        // 
        CkHideIcon.AutoSize = true;
        CkHideIcon.BackColor = Color.White;
        CkHideIcon.FlatStyle = FlatStyle.Flat;
        CkHideIcon.Location = new Point(296, 13);
        CkHideIcon.Margin = new Padding(0);
        CkHideIcon.Name = StringLookup.LookupString(-1523898982);
        CkHideIcon.Size = new Size(83, 17);
        CkHideIcon.TabIndex = 26;
        CkHideIcon.Text = StringLookup.LookupString(-1523898995);
        CkHideIcon.UseVisualStyleBackColor = true;
        // 
        // CkHideVolTextLTNN
        // 
        CkHideVolTextLTNN.AutoSize = true;
        CkHideVolTextLTNN.BackColor = Color.White;
        CkHideVolTextLTNN.FlatStyle = FlatStyle.Flat;
        CkHideVolTextLTNN.Location = new Point(296, 53);
        CkHideVolTextLTNN.Margin = new Padding(0);
        CkHideVolTextLTNN.Name = StringLookup.LookupString(-1523898946);
        CkHideVolTextLTNN.Size = new Size(250, 17);
        CkHideVolTextLTNN.TabIndex = 29;
        CkHideVolTextLTNN.Text = StringLookup.LookupString(-1523898970);
        CkHideVolTextLTNN.UseVisualStyleBackColor = true;
        // 
        // NbIconSize
        // 
        NbIconSize.SetDecimalPlaces(0);
        NbIconSize.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbIconSize.Location = new Point(220, 252);
        NbIconSize.Margin = new Padding(0);
        NbIconSize.SetMaximum(new decimal(new int[4] { 256, 0, 0, 0 }));
        NbIconSize.SetMinimum(new decimal(new int[4] { 16, 0, 0, 0 }));
        NbIconSize.Name = StringLookup.LookupString(-1523899287);
        NbIconSize.SetReadOnly(false);
        NbIconSize.Size = new Size(62, 22);
        NbIconSize.TabIndex = 15;
        NbIconSize.SetValue(new decimal(new int[4] { 16, 0, 0, 0 }));
        // 
        // CkFontAlignCenter
        // 
        CkFontAlignCenter.AutoSize = true;
        CkFontAlignCenter.BackColor = Color.White;
        CkFontAlignCenter.FlatStyle = FlatStyle.Flat;
        CkFontAlignCenter.Location = new Point(296, 33);
        CkFontAlignCenter.Margin = new Padding(0);
        CkFontAlignCenter.Name = StringLookup.LookupString(-1523899368);
        CkFontAlignCenter.Size = new Size(202, 17);
        CkFontAlignCenter.TabIndex = 28;
        CkFontAlignCenter.Text = StringLookup.LookupString(-1523899392);
        CkFontAlignCenter.UseVisualStyleBackColor = true;
        // 
        // CkBorderRounded
        // 
        CkBorderRounded.AutoSize = true;
        CkBorderRounded.BackColor = Color.White;
        CkBorderRounded.FlatStyle = FlatStyle.Flat;
        CkBorderRounded.Location = new Point(127, 64);
        CkBorderRounded.Margin = new Padding(0);
        CkBorderRounded.Name = StringLookup.LookupString(-1523899174);
        CkBorderRounded.Size = new Size(71, 17);
        CkBorderRounded.TabIndex = 5;
        CkBorderRounded.Text = StringLookup.LookupString(-1523899200);
        CkBorderRounded.UseVisualStyleBackColor = true;
        // 
        // NbBorderRadius
        // 
        NbBorderRadius.SetDecimalPlaces(0);
        NbBorderRadius.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbBorderRadius.Location = new Point(220, 62);
        NbBorderRadius.Margin = new Padding(0);
        NbBorderRadius.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbBorderRadius.SetMinimum(new decimal(new int[4] { 0, 0, 0, 0 }));
        NbBorderRadius.Name = StringLookup.LookupString(-1523899138);
        NbBorderRadius.SetReadOnly(false);
        NbBorderRadius.Size = new Size(62, 19);
        NbBorderRadius.TabIndex = 6;
        NbBorderRadius.SetValue(new decimal(new int[4] { 1, 0, 0, 0 }));
        // 
        // NbTrackHeight
        // 
        NbTrackHeight.SetDecimalPlaces(0);
        NbTrackHeight.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbTrackHeight.Location = new Point(220, 276);
        NbTrackHeight.Margin = new Padding(0);
        NbTrackHeight.SetMaximum(new decimal(new int[4] { 9999, 0, 0, 0 }));
        NbTrackHeight.SetMinimum(new decimal(new int[4] { 0, 0, 0, 0 }));
        NbTrackHeight.Name = StringLookup.LookupString(-1523899163);
        NbTrackHeight.SetReadOnly(false);
        NbTrackHeight.Size = new Size(62, 22);
        NbTrackHeight.TabIndex = 17;
        NbTrackHeight.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // NbSpacing2
        // 
        NbSpacing2.SetDecimalPlaces(0);
        NbSpacing2.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbSpacing2.Location = new Point(220, 324);
        NbSpacing2.Margin = new Padding(0);
        NbSpacing2.SetMaximum(new decimal(new int[4] { 9999, 0, 0, 0 }));
        NbSpacing2.SetMinimum(new decimal(new int[4] { 99999, 0, 0, int.MinValue }));
        NbSpacing2.Name = StringLookup.LookupString(-1523899251);
        NbSpacing2.SetReadOnly(false);
        NbSpacing2.Size = new Size(62, 22);
        NbSpacing2.TabIndex = 21;
        NbSpacing2.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // NbSpacing
        // 
        NbSpacing.SetDecimalPlaces(0);
        NbSpacing.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbSpacing.Location = new Point(220, 300);
        NbSpacing.Margin = new Padding(0);
        NbSpacing.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbSpacing.SetMinimum(new decimal(new int[4] { 99999, 0, 0, int.MinValue }));
        NbSpacing.Name = StringLookup.LookupString(-1523899204);
        NbSpacing.SetReadOnly(false);
        NbSpacing.Size = new Size(62, 22);
        NbSpacing.TabIndex = 19;
        NbSpacing.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // NbHideIn
        // 
        NbHideIn.SetDecimalPlaces(0);
        NbHideIn.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbHideIn.Location = new Point(220, 134);
        NbHideIn.Margin = new Padding(0);
        NbHideIn.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbHideIn.SetMinimum(new decimal(new int[4] { 50, 0, 0, 0 }));
        NbHideIn.Name = StringLookup.LookupString(-1523899220);
        NbHideIn.SetReadOnly(false);
        NbHideIn.Size = new Size(62, 19);
        NbHideIn.TabIndex = 12;
        NbHideIn.SetValue(new decimal(new int[4] { 50, 0, 0, 0 }));
        // 
        // NbOpacity
        // 
        NbOpacity.SetDecimalPlaces(0);
        NbOpacity.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbOpacity.Location = new Point(220, 86);
        NbOpacity.Margin = new Padding(0);
        NbOpacity.SetMaximum(new decimal(new int[4] { 100, 0, 0, 0 }));
        NbOpacity.SetMinimum(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbOpacity.Name = StringLookup.LookupString(-1523898531);
        NbOpacity.SetReadOnly(false);
        NbOpacity.Size = new Size(62, 19);
        NbOpacity.TabIndex = 8;
        NbOpacity.SetValue(new decimal(new int[4] { 1, 0, 0, 0 }));
        // 
        // NbBgOpacity
        // 
        NbBgOpacity.SetDecimalPlaces(0);
        NbBgOpacity.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbBgOpacity.Location = new Point(220, 110);
        NbBgOpacity.Margin = new Padding(0);
        NbBgOpacity.SetMaximum(new decimal(new int[4] { 100, 0, 0, 0 }));
        NbBgOpacity.SetMinimum(new decimal(new int[4] { 0, 0, 0, 0 }));
        NbBgOpacity.Name = StringLookup.LookupString(-1523898547);
        NbBgOpacity.SetReadOnly(false);
        NbBgOpacity.Size = new Size(62, 19);
        NbBgOpacity.TabIndex = 10;
        NbBgOpacity.SetValue(new decimal(new int[4] { 0, 0, 0, 0 }));
        // 
        // NbHeight
        // 
        NbHeight.SetDecimalPlaces(0);
        NbHeight.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbHeight.Location = new Point(220, 38);
        NbHeight.Margin = new Padding(0);
        NbHeight.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbHeight.SetMinimum(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbHeight.Name = StringLookup.LookupString(-1523887462);
        NbHeight.SetReadOnly(false);
        NbHeight.Size = new Size(62, 19);
        NbHeight.TabIndex = 3;
        NbHeight.SetValue(new decimal(new int[4] { 1, 0, 0, 0 }));
        // 
        // NbWidth
        // 
        NbWidth.SetDecimalPlaces(0);
        NbWidth.SetStep(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbWidth.Location = new Point(220, 14);
        NbWidth.Margin = new Padding(0);
        NbWidth.SetMaximum(new decimal(new int[4] { 99999, 0, 0, 0 }));
        NbWidth.SetMinimum(new decimal(new int[4] { 1, 0, 0, 0 }));
        NbWidth.Name = StringLookup.LookupString(-1523898497);
        NbWidth.SetReadOnly(false);
        NbWidth.Size = new Size(62, 19);
        NbWidth.TabIndex = 1;
        NbWidth.SetValue(new decimal(new int[4] { 1, 0, 0, 0 }));
        // 
        // OsdSettingsPanel
        // 
        AutoScaleMode = AutoScaleMode.Inherit;
        BackColor = Color.White;
        Controls.Add(BtnFont);
        Controls.Add(BtnColors);
        Controls.Add(BtnSmallFont);
        Controls.Add(BtnResetFonts);
        Controls.Add(CkHideText);
        Controls.Add(LblIconSize);
        Controls.Add(CkHideIcon);
        Controls.Add(CkHideVolTextLTNN);
        Controls.Add(NbIconSize);
        Controls.Add(CkFontAlignCenter);
        Controls.Add(CkBorderRounded);
        Controls.Add(LblBorderRadius);
        Controls.Add(NbBorderRadius);
        Controls.Add(GroupSoundSwitch);
        Controls.Add(GroupAppVolume);
        Controls.Add(LblTrackHeight);
        Controls.Add(NbTrackHeight);
        Controls.Add(NbSpacing2);
        Controls.Add(LblSpacing);
        Controls.Add(NbSpacing);
        Controls.Add(GroupAnimation);
        Controls.Add(LblHideIn);
        Controls.Add(NbHideIn);
        Controls.Add(LblWidth);
        Controls.Add(NbOpacity);
        Controls.Add(NbBgOpacity);
        Controls.Add(LblOpacity);
        Controls.Add(LblBgOpacity);
        Controls.Add(LblHeight);
        Controls.Add(NbHeight);
        Controls.Add(NbWidth);
        Controls.Add(LblSpacing2);
        Font = new Font(StringLookup.LookupString(-1523877341), 11f, FontStyle.Regular, GraphicsUnit.Pixel);
        Margin = new Padding(0);
        Name = StringLookup.LookupString(-1523898515);
        Size = new Size(596, 415);
        MouseMove += OnPanelMouseMove;
        GroupAnimation.ResumeLayout(false);
        GroupAnimation.PerformLayout();
        GroupAppVolume.ResumeLayout(false);
        GroupAppVolume.PerformLayout();
        GroupSoundSwitch.ResumeLayout(false);
        GroupSoundSwitch.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
