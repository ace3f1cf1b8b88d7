/*
 * A dialog that edits a color theme and eight custom colors, each with an on/off flag, held in
 * Settings.OsdColors. The constructor builds the controls, then IgColorSet copies the current
 * values into the backing fields _c1.._c8, their swatch panels and the checkboxes. Each checkbox
 * enables its Choose button, and each Choose button calls ColorPick to edit one field and its
 * swatch. Nothing reaches Settings until the Apply button runs FormClosingW, which writes every
 * value back and closes the form. Closing the form any other way leaves Settings unchanged.
 */
using Cyotek.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using System;
using System.Drawing;
using System.Windows.Forms;
using static MasterVolumeHotkeyController.Models.ColorTheme;

public sealed class ColorSettingsForm : Form
{
	/// <summary>
	/// Must be set before IgColorSet runs, since every initial value is read from its OsdColors and
	/// the edits are written back there.
	/// </summary>
	public OsdSettingsPanel Settings;
	/// <summary>
	/// Working copies of the eight colors. Each field pairs with one swatch panel, one checkbox and
	/// one Choose button, and the control names don't match their roles. For example, _c8 holds
	/// ColIcons, shows in pnlInactSlidebar, is gated by chkAdvSetClApply and is picked through
	/// btnButton3.
	/// </summary>
	private Color _c1;
	private Color _c2;
	private Color _c3;
	private Color _c4;
	private Color _c5;
	private Color _c6;
	private Color _c7;
	private Color _c8;
	private System.ComponentModel.IContainer components;
	private Label label1;
	private FlatComboBox cmbAdvSetUITheme;
	private CheckOption chkAdvSetClIBg;
	private GroupBox groupBox1;
	private Panel pnlButton2;
	private FlatButton btnIBg;
	private Panel pnlMute;
	private FlatButton btnInactText;
	private FlatButton btnMute;
	private CheckOption chkAdvSetClTriangle;
	private FlatButton btnSelected;
	private CheckOption chkAdvSetClMute;
	private CheckOption chkAdvSetClSelected;
	private Panel pnlSlidebar;
	private Panel pnlInactSlidebar;
	private Panel pnlTriangle;
	private Panel pnlMute2;
	private CheckOption chkAdvSetClMute2;
	private Panel pnlButton3;
	private FlatButton btnInactSlidebar;
	private FlatButton btnButton3;
	private CheckOption chkAdvSetClButton3;
	private FlatButton btnButton2;
	private Panel pnlApply;
	private FlatButton btnApply;
	private CheckOption chkAdvSetClApply;
	private FlatButton btnIcons;
	private CheckOption chkAdvSetClIcons;

	/// <summary>
	/// The order matters: IgColorSet needs the controls created by InitializeComponent and reads
	/// from Settings, so both must be in place before it runs.
	/// </summary>
	public ColorSettingsForm(OsdSettingsPanel f)
	{
		InitializeComponent();
		Settings = f;
		IgColorSet();
	}

	private void IgColorSet()
	{
		cmbAdvSetUITheme.Items.Clear();
		// The boxed enum value itself is stored as the combo item, so IgWriteCurrentSetting can
		// cast SelectedItem straight back to ColorTheme.
		foreach (var name in Enum.GetValues(typeof(ColorTheme)))
		{
			int index = cmbAdvSetUITheme.Items.Add(name);
			if (Settings.OsdColors.ColorTheme == (ColorTheme)name)
				cmbAdvSetUITheme.SelectedIndex = index;
		}

		this._c1 = pnlApply.BackColor = Settings.OsdColors.ColBgWindow;
		chkAdvSetClIBg.Checked = Settings.OsdColors.CkColBgWindow;

		this._c2 = pnlButton2.BackColor = Settings.OsdColors.ColTxt;
		chkAdvSetClIcons.Checked = Settings.OsdColors.CkColTxt;

		this._c3 = pnlMute2.BackColor = Settings.OsdColors.ColBgTrack;
		chkAdvSetClTriangle.Checked = Settings.OsdColors.CkColBgTrack;

		this._c4 = pnlButton3.BackColor = Settings.OsdColors.ColFgTrack;
		chkAdvSetClMute2.Checked = Settings.OsdColors.CkColFgTrack;

		this._c5 = pnlTriangle.BackColor = Settings.OsdColors.ColTriangle;
		chkAdvSetClButton3.Checked = Settings.OsdColors.CkColTriangle;

		this._c6 = pnlSlidebar.BackColor = Settings.OsdColors.ColSelected;
		chkAdvSetClSelected.Checked = Settings.OsdColors.CkColSelected;

		this._c7 = pnlMute.BackColor = Settings.OsdColors.ColMuted;
		chkAdvSetClMute.Checked = Settings.OsdColors.CkColMuted;

		this._c8 = pnlInactSlidebar.BackColor = Settings.OsdColors.ColIcons;
		chkAdvSetClApply.Checked = Settings.OsdColors.CkColIcons;

		// Setting Checked raises CheckedChanged only when the value changes, so a flag that stays
		// false would leave its button enabled. Calling every handler directly makes each button's
		// Enabled state match its checkbox.
		chkAdvSetClIBg_CheckedChanged(this, null);
		chkAdvSetClIcons_CheckedChanged(this, null);
		chkAdvSetClTriangle_CheckedChanged(this, null);
		chkAdvSetClMute2_CheckedChanged(this, null);
		chkAdvSetClButton3_CheckedChanged(this, null);
		chkAdvSetClSelected_CheckedChanged(this, null);
		chkAdvSetClMute_CheckedChanged(this, null);
		chkAdvSetClApply_CheckedChanged(this, null);
	}

	private void FormClosingW(object sender, EventArgs e)
	{
		IgWriteCurrentSetting();
		Close();
	}

	/// <summary>
	/// Every color is written back even when its checkbox is unchecked, so a picked color survives
	/// while its flag is off.
	/// </summary>
	private void IgWriteCurrentSetting()
	{
		Settings.OsdColors.ColorTheme = (ColorTheme)cmbAdvSetUITheme.SelectedItem;

		Settings.OsdColors.ColBgWindow = _c1;
		Settings.OsdColors.CkColBgWindow = chkAdvSetClIBg.Checked;

		Settings.OsdColors.ColTxt = _c2;
		Settings.OsdColors.CkColTxt = chkAdvSetClIcons.Checked;

		Settings.OsdColors.ColBgTrack = _c3;
		Settings.OsdColors.CkColBgTrack = chkAdvSetClTriangle.Checked;

		Settings.OsdColors.ColFgTrack = _c4;
		Settings.OsdColors.CkColFgTrack = chkAdvSetClMute2.Checked;

		Settings.OsdColors.ColTriangle = _c5;
		Settings.OsdColors.CkColTriangle = chkAdvSetClButton3.Checked;

		Settings.OsdColors.ColSelected = _c6;
		Settings.OsdColors.CkColSelected = chkAdvSetClSelected.Checked;

		Settings.OsdColors.ColMuted = _c7;
		Settings.OsdColors.CkColMuted = chkAdvSetClMute.Checked;

		Settings.OsdColors.ColIcons = _c8;
		Settings.OsdColors.CkColIcons = chkAdvSetClApply.Checked;
	}

	private void BackColorSelectW1(object sender, EventArgs e)
	{
		ColorPick(ref _c1, ref pnlApply);
	}

	/// <summary>
	/// Only an OK result updates both the ref field and the swatch, and a cancel leaves them as
	/// they were. Alpha editing is offered for every color except _c1, because BackColorSelectW1
	/// leaves a at its default of false.
	/// </summary>
	private void ColorPick(ref Color c, ref Panel pnl, bool a = false)
	{
		using (var cd = new ColorPickerDialog { Color = c, ShowAlphaChannel = a })
		{
			if (cd.ShowDialog(this) == DialogResult.OK)
			{
				c = pnl.BackColor = cd.Color;
			}
		}
	}

	private void BackColorSelectW2(object sender, EventArgs e)
	{
		ColorPick(ref _c2, ref pnlButton2, true);
	}

	private void BackColorSelectW3(object sender, EventArgs e)
	{
		ColorPick(ref _c3, ref pnlMute2, true);
	}

	/// <summary>
	/// Each CheckedChanged handler gates exactly one Choose button, so a color can only be picked
	/// while its flag is checked.
	/// </summary>
	private void chkAdvSetClIBg_CheckedChanged(object sender, EventArgs e)
	{
		btnIBg.Enabled = chkAdvSetClIBg.Checked;
	}

	private void BackColorSelectW4(object sender, EventArgs e)
	{
		ColorPick(ref _c4, ref pnlButton3, true);
	}

	private void BackColorSelectW5(object sender, EventArgs e)
	{
		ColorPick(ref _c5, ref pnlTriangle, true);
	}

	private void BackColorSelectW6(object sender, EventArgs e)
	{
		ColorPick(ref _c6, ref pnlSlidebar, true);
	}

	private void BackColorSelectW7(object sender, EventArgs e)
	{
		ColorPick(ref _c7, ref pnlMute, true);
	}

	private void BackColorSelectW8(object sender, EventArgs e)
	{
		ColorPick(ref _c8, ref pnlInactSlidebar, true);
	}

	private void chkAdvSetClIcons_CheckedChanged(object sender, EventArgs e)
	{
		btnIcons.Enabled = chkAdvSetClIcons.Checked;
	}

	private void chkAdvSetClTriangle_CheckedChanged(object sender, EventArgs e)
	{
		btnSelected.Enabled = chkAdvSetClTriangle.Checked;
	}

	private void chkAdvSetClMute2_CheckedChanged(object sender, EventArgs e)
	{
		btnButton2.Enabled = chkAdvSetClMute2.Checked;
	}

	private void chkAdvSetClButton3_CheckedChanged(object sender, EventArgs e)
	{
		btnInactText.Enabled = chkAdvSetClButton3.Checked;
	}

	private void chkAdvSetClSelected_CheckedChanged(object sender, EventArgs e)
	{
		btnInactSlidebar.Enabled = chkAdvSetClSelected.Checked;
	}

	private void chkAdvSetClMute_CheckedChanged(object sender, EventArgs e)
	{
		btnMute.Enabled = chkAdvSetClMute.Checked;
	}

	private void chkAdvSetClApply_CheckedChanged(object sender, EventArgs e)
	{
		btnButton3.Enabled = chkAdvSetClApply.Checked;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Lays out one row per color: checkbox at x 15, Choose button at x 185 and swatch at x 256,
	/// with rows 26 pixels apart. Only btnApply.Click is wired to FormClosingW.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorSettingsForm));
		this.label1 = new System.Windows.Forms.Label();
		this.cmbAdvSetUITheme = new FlatComboBox();
		this.chkAdvSetClIBg = new CheckOption();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.pnlSlidebar = new System.Windows.Forms.Panel();
		this.btnIBg = new FlatButton();
		this.pnlInactSlidebar = new System.Windows.Forms.Panel();
		this.chkAdvSetClButton3 = new CheckOption();
		this.pnlTriangle = new System.Windows.Forms.Panel();
		this.chkAdvSetClSelected = new CheckOption();
		this.pnlMute = new System.Windows.Forms.Panel();
		this.btnInactText = new FlatButton();
		this.chkAdvSetClIcons = new CheckOption();
		this.btnInactSlidebar = new FlatButton();
		this.btnButton3 = new FlatButton();
		this.btnIcons = new FlatButton();
		this.chkAdvSetClMute2 = new CheckOption();
		this.btnButton2 = new FlatButton();
		this.pnlButton2 = new System.Windows.Forms.Panel();
		this.chkAdvSetClApply = new CheckOption();
		this.pnlApply = new System.Windows.Forms.Panel();
		this.pnlButton3 = new System.Windows.Forms.Panel();
		this.pnlMute2 = new System.Windows.Forms.Panel();
		this.chkAdvSetClMute = new CheckOption();
		this.btnMute = new FlatButton();
		this.chkAdvSetClTriangle = new CheckOption();
		this.btnSelected = new FlatButton();
		this.btnApply = new FlatButton();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(11, 17);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(73, 13);
		this.label1.TabIndex = 0;
		this.label1.Text = "Color Theme:";
		// 
		// cmbAdvSetUITheme
		// 
		this.cmbAdvSetUITheme.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
		this.cmbAdvSetUITheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbAdvSetUITheme.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.cmbAdvSetUITheme.FormattingEnabled = true;
		this.cmbAdvSetUITheme.Location = new System.Drawing.Point(89, 14);
		this.cmbAdvSetUITheme.Name = "cmbAdvSetUITheme";
		this.cmbAdvSetUITheme.Size = new System.Drawing.Size(219, 23);
		this.cmbAdvSetUITheme.TabIndex = 1;
		this.cmbAdvSetUITheme.TabStop = false;
		// 
		// chkAdvSetClIBg
		// 
		this.chkAdvSetClIBg.AutoSize = true;
		this.chkAdvSetClIBg.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClIBg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClIBg.Location = new System.Drawing.Point(15, 26);
		this.chkAdvSetClIBg.Name = "chkAdvSetClIBg";
		this.chkAdvSetClIBg.Size = new System.Drawing.Size(136, 17);
		this.chkAdvSetClIBg.TabIndex = 0;
		this.chkAdvSetClIBg.Text = "Background of Form";
		this.chkAdvSetClIBg.UseVisualStyleBackColor = true;
		this.chkAdvSetClIBg.CheckedChanged += new System.EventHandler(this.chkAdvSetClIBg_CheckedChanged);
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.pnlSlidebar);
		this.groupBox1.Controls.Add(this.chkAdvSetClIBg);
		this.groupBox1.Controls.Add(this.btnIBg);
		this.groupBox1.Controls.Add(this.pnlInactSlidebar);
		this.groupBox1.Controls.Add(this.chkAdvSetClButton3);
		this.groupBox1.Controls.Add(this.pnlTriangle);
		this.groupBox1.Controls.Add(this.chkAdvSetClSelected);
		this.groupBox1.Controls.Add(this.pnlMute);
		this.groupBox1.Controls.Add(this.btnInactText);
		this.groupBox1.Controls.Add(this.chkAdvSetClIcons);
		this.groupBox1.Controls.Add(this.btnInactSlidebar);
		this.groupBox1.Controls.Add(this.btnButton3);
		this.groupBox1.Controls.Add(this.btnIcons);
		this.groupBox1.Controls.Add(this.chkAdvSetClMute2);
		this.groupBox1.Controls.Add(this.btnButton2);
		this.groupBox1.Controls.Add(this.pnlButton2);
		this.groupBox1.Controls.Add(this.chkAdvSetClApply);
		this.groupBox1.Controls.Add(this.pnlApply);
		this.groupBox1.Controls.Add(this.pnlButton3);
		this.groupBox1.Controls.Add(this.pnlMute2);
		this.groupBox1.Controls.Add(this.chkAdvSetClMute);
		this.groupBox1.Controls.Add(this.btnMute);
		this.groupBox1.Controls.Add(this.chkAdvSetClTriangle);
		this.groupBox1.Controls.Add(this.btnSelected);
		this.groupBox1.Location = new System.Drawing.Point(14, 50);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(294, 245);
		this.groupBox1.TabIndex = 2;
		this.groupBox1.TabStop = false;
		this.groupBox1.Text = "Custom colors";
		// 
		// pnlSlidebar
		// 
		this.pnlSlidebar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlSlidebar.Location = new System.Drawing.Point(256, 179);
		this.pnlSlidebar.Name = "pnlSlidebar";
		this.pnlSlidebar.Size = new System.Drawing.Size(23, 23);
		this.pnlSlidebar.TabIndex = 20;
		// 
		// btnIBg
		// 
		this.btnIBg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnIBg.Location = new System.Drawing.Point(185, 23);
		this.btnIBg.Name = "btnIBg";
		this.btnIBg.Size = new System.Drawing.Size(67, 23);
		this.btnIBg.TabIndex = 1;
		this.btnIBg.TabStop = false;
		this.btnIBg.Text = "Choose";
		this.btnIBg.UseVisualStyleBackColor = true;
		this.btnIBg.Click += new System.EventHandler(this.BackColorSelectW1);
		// 
		// pnlInactSlidebar
		// 
		this.pnlInactSlidebar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlInactSlidebar.Location = new System.Drawing.Point(256, 49);
		this.pnlInactSlidebar.Name = "pnlInactSlidebar";
		this.pnlInactSlidebar.Size = new System.Drawing.Size(23, 23);
		this.pnlInactSlidebar.TabIndex = 5;
		// 
		// chkAdvSetClButton3
		// 
		this.chkAdvSetClButton3.AutoSize = true;
		this.chkAdvSetClButton3.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClButton3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClButton3.Location = new System.Drawing.Point(15, 208);
		this.chkAdvSetClButton3.Name = "chkAdvSetClButton3";
		this.chkAdvSetClButton3.Size = new System.Drawing.Size(66, 17);
		this.chkAdvSetClButton3.TabIndex = 21;
		this.chkAdvSetClButton3.Text = "Triangle";
		this.chkAdvSetClButton3.UseVisualStyleBackColor = true;
		this.chkAdvSetClButton3.CheckedChanged += new System.EventHandler(this.chkAdvSetClButton3_CheckedChanged);
		// 
		// pnlTriangle
		// 
		this.pnlTriangle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlTriangle.Location = new System.Drawing.Point(256, 205);
		this.pnlTriangle.Name = "pnlTriangle";
		this.pnlTriangle.Size = new System.Drawing.Size(23, 23);
		this.pnlTriangle.TabIndex = 23;
		// 
		// chkAdvSetClSelected
		// 
		this.chkAdvSetClSelected.AutoSize = true;
		this.chkAdvSetClSelected.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClSelected.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClSelected.Location = new System.Drawing.Point(15, 182);
		this.chkAdvSetClSelected.Name = "chkAdvSetClSelected";
		this.chkAdvSetClSelected.Size = new System.Drawing.Size(158, 17);
		this.chkAdvSetClSelected.TabIndex = 18;
		this.chkAdvSetClSelected.Text = "Application of Checkbox";
		this.chkAdvSetClSelected.UseVisualStyleBackColor = true;
		this.chkAdvSetClSelected.CheckedChanged += new System.EventHandler(this.chkAdvSetClSelected_CheckedChanged);
		// 
		// pnlMute
		// 
		this.pnlMute.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlMute.Location = new System.Drawing.Point(256, 75);
		this.pnlMute.Name = "pnlMute";
		this.pnlMute.Size = new System.Drawing.Size(23, 23);
		this.pnlMute.TabIndex = 8;
		// 
		// btnInactText
		// 
		this.btnInactText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnInactText.Location = new System.Drawing.Point(185, 205);
		this.btnInactText.Name = "btnInactText";
		this.btnInactText.Size = new System.Drawing.Size(67, 23);
		this.btnInactText.TabIndex = 22;
		this.btnInactText.TabStop = false;
		this.btnInactText.Text = "Choose";
		this.btnInactText.UseVisualStyleBackColor = true;
		this.btnInactText.Click += new System.EventHandler(this.BackColorSelectW5);
		// 
		// chkAdvSetClIcons
		// 
		this.chkAdvSetClIcons.AutoSize = true;
		this.chkAdvSetClIcons.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClIcons.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClIcons.Location = new System.Drawing.Point(15, 104);
		this.chkAdvSetClIcons.Name = "chkAdvSetClIcons";
		this.chkAdvSetClIcons.Size = new System.Drawing.Size(163, 17);
		this.chkAdvSetClIcons.TabIndex = 9;
		this.chkAdvSetClIcons.Text = "Inactive Icons";
		this.chkAdvSetClIcons.UseVisualStyleBackColor = true;
		this.chkAdvSetClIcons.CheckedChanged += new System.EventHandler(this.chkAdvSetClIcons_CheckedChanged);
		// 
		// btnInactSlidebar
		// 
		this.btnInactSlidebar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnInactSlidebar.Location = new System.Drawing.Point(185, 179);
		this.btnInactSlidebar.Name = "btnInactSlidebar";
		this.btnInactSlidebar.Size = new System.Drawing.Size(67, 23);
		this.btnInactSlidebar.TabIndex = 19;
		this.btnInactSlidebar.TabStop = false;
		this.btnInactSlidebar.Text = "Choose";
		this.btnInactSlidebar.UseVisualStyleBackColor = true;
		this.btnInactSlidebar.Click += new System.EventHandler(this.BackColorSelectW6);
		// 
		// btnButton3
		// 
		this.btnButton3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnButton3.Location = new System.Drawing.Point(185, 49);
		this.btnButton3.Name = "btnButton3";
		this.btnButton3.Size = new System.Drawing.Size(67, 23);
		this.btnButton3.TabIndex = 4;
		this.btnButton3.TabStop = false;
		this.btnButton3.Text = "Choose";
		this.btnButton3.UseVisualStyleBackColor = true;
		this.btnButton3.Click += new System.EventHandler(this.BackColorSelectW8);
		// 
		// btnIcons
		// 
		this.btnIcons.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnIcons.Location = new System.Drawing.Point(185, 101);
		this.btnIcons.Name = "btnIcons";
		this.btnIcons.Size = new System.Drawing.Size(67, 23);
		this.btnIcons.TabIndex = 10;
		this.btnIcons.TabStop = false;
		this.btnIcons.Text = "Choose";
		this.btnIcons.UseVisualStyleBackColor = true;
		this.btnIcons.Click += new System.EventHandler(this.BackColorSelectW2);
		// 
		// chkAdvSetClMute2
		// 
		this.chkAdvSetClMute2.AutoSize = true;
		this.chkAdvSetClMute2.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClMute2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClMute2.Location = new System.Drawing.Point(15, 156);
		this.chkAdvSetClMute2.Name = "chkAdvSetClMute2";
		this.chkAdvSetClMute2.Size = new System.Drawing.Size(131, 17);
		this.chkAdvSetClMute2.TabIndex = 15;
		this.chkAdvSetClMute2.Text = "Track Background";
		this.chkAdvSetClMute2.UseVisualStyleBackColor = true;
		this.chkAdvSetClMute2.CheckedChanged += new System.EventHandler(this.chkAdvSetClMute2_CheckedChanged);
		// 
		// btnButton2
		// 
		this.btnButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnButton2.Location = new System.Drawing.Point(185, 153);
		this.btnButton2.Name = "btnButton2";
		this.btnButton2.Size = new System.Drawing.Size(67, 23);
		this.btnButton2.TabIndex = 16;
		this.btnButton2.TabStop = false;
		this.btnButton2.Text = "Choose";
		this.btnButton2.UseVisualStyleBackColor = true;
		this.btnButton2.Click += new System.EventHandler(this.BackColorSelectW4);
		// 
		// pnlButton2
		// 
		this.pnlButton2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlButton2.Location = new System.Drawing.Point(256, 101);
		this.pnlButton2.Name = "pnlButton2";
		this.pnlButton2.Size = new System.Drawing.Size(23, 23);
		this.pnlButton2.TabIndex = 11;
		// 
		// chkAdvSetClApply
		// 
		this.chkAdvSetClApply.AutoSize = true;
		this.chkAdvSetClApply.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClApply.Location = new System.Drawing.Point(15, 52);
		this.chkAdvSetClApply.Name = "chkAdvSetClApply";
		this.chkAdvSetClApply.Size = new System.Drawing.Size(152, 17);
		this.chkAdvSetClApply.TabIndex = 3;
		this.chkAdvSetClApply.Text = "Inactive text of buttons";
		this.chkAdvSetClApply.UseVisualStyleBackColor = true;
		this.chkAdvSetClApply.CheckedChanged += new System.EventHandler(this.chkAdvSetClApply_CheckedChanged);
		// 
		// pnlApply
		// 
		this.pnlApply.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlApply.Location = new System.Drawing.Point(256, 23);
		this.pnlApply.Name = "pnlApply";
		this.pnlApply.Size = new System.Drawing.Size(23, 23);
		this.pnlApply.TabIndex = 2;
		// 
		// pnlButton3
		// 
		this.pnlButton3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlButton3.Location = new System.Drawing.Point(256, 153);
		this.pnlButton3.Name = "pnlButton3";
		this.pnlButton3.Size = new System.Drawing.Size(23, 23);
		this.pnlButton3.TabIndex = 17;
		// 
		// pnlMute2
		// 
		this.pnlMute2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.pnlMute2.Location = new System.Drawing.Point(256, 127);
		this.pnlMute2.Name = "pnlMute2";
		this.pnlMute2.Size = new System.Drawing.Size(23, 23);
		this.pnlMute2.TabIndex = 14;
		// 
		// chkAdvSetClMute
		// 
		this.chkAdvSetClMute.AutoSize = true;
		this.chkAdvSetClMute.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClMute.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClMute.Location = new System.Drawing.Point(15, 78);
		this.chkAdvSetClMute.Name = "chkAdvSetClMute";
		this.chkAdvSetClMute.Size = new System.Drawing.Size(105, 17);
		this.chkAdvSetClMute.TabIndex = 6;
		this.chkAdvSetClMute.Text = "Application of ";
		this.chkAdvSetClMute.UseVisualStyleBackColor = true;
		this.chkAdvSetClMute.CheckedChanged += new System.EventHandler(this.chkAdvSetClMute_CheckedChanged);
		// 
		// btnMute
		// 
		this.btnMute.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnMute.Location = new System.Drawing.Point(185, 75);
		this.btnMute.Name = "btnMute";
		this.btnMute.Size = new System.Drawing.Size(67, 23);
		this.btnMute.TabIndex = 7;
		this.btnMute.TabStop = false;
		this.btnMute.Text = "Choose";
		this.btnMute.UseVisualStyleBackColor = true;
		this.btnMute.Click += new System.EventHandler(this.BackColorSelectW7);
		// 
		// chkAdvSetClTriangle
		// 
		this.chkAdvSetClTriangle.AutoSize = true;
		this.chkAdvSetClTriangle.BackColor = System.Drawing.Color.White;
		this.chkAdvSetClTriangle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.chkAdvSetClTriangle.Location = new System.Drawing.Point(15, 130);
		this.chkAdvSetClTriangle.Name = "chkAdvSetClTriangle";
		this.chkAdvSetClTriangle.Size = new System.Drawing.Size(134, 17);
		this.chkAdvSetClTriangle.TabIndex = 12;
		this.chkAdvSetClTriangle.Text = "Slider Container Panel";
		this.chkAdvSetClTriangle.UseVisualStyleBackColor = true;
		this.chkAdvSetClTriangle.CheckedChanged += new System.EventHandler(this.chkAdvSetClTriangle_CheckedChanged);
		// 
		// btnSelected
		// 
		this.btnSelected.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnSelected.Location = new System.Drawing.Point(185, 127);
		this.btnSelected.Name = "btnSelected";
		this.btnSelected.Size = new System.Drawing.Size(67, 23);
		this.btnSelected.TabIndex = 13;
		this.btnSelected.TabStop = false;
		this.btnSelected.Text = "Choose";
		this.btnSelected.UseVisualStyleBackColor = true;
		this.btnSelected.Click += new System.EventHandler(this.BackColorSelectW3);
		// 
		// btnApply
		// 
		this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.btnApply.Image = ((System.Drawing.Image)(resources.GetObject("btnApply.Image")));
		this.btnApply.Location = new System.Drawing.Point(14, 308);
		this.btnApply.Margin = new System.Windows.Forms.Padding(0);
		this.btnApply.Name = "btnApply";
		this.btnApply.Size = new System.Drawing.Size(294, 28);
		this.btnApply.TabIndex = 3;
		this.btnApply.TabStop = false;
		this.btnApply.Text = "    Apply";
		this.btnApply.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.btnApply.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		this.btnApply.UseVisualStyleBackColor = true;
		this.btnApply.Click += new System.EventHandler(this.FormClosingW);
		// 
		// FormColorTheme
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.Color.White;
		this.ClientSize = new System.Drawing.Size(322, 350);
		this.Controls.Add(this.btnApply);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.cmbAdvSetUITheme);
		this.Controls.Add(this.groupBox1);
		this.DoubleBuffered = true;
		this.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FormColorTheme";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Custom Color Settings";
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
}
