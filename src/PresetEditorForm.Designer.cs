sealed partial class PresetEditorForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresetEditorForm));
        this.cmbSwitchDevices = new FlatComboBox();
        this.chkSwitchDevice = new CheckOption();
        this.chkSetMasterVol = new CheckOption();
        this.nupMasterVol = new DecimalSpinner();
        this.btnOk = new FlatButton();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.grpSetMasterVol = new System.Windows.Forms.GroupBox();
        this.radMasterVolModeSet = new FlatRadioButton();
        this.radMasterVolModeIncrease = new FlatRadioButton();
        this.radMasterVolModeDecrease = new FlatRadioButton();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.radMasterVolUnmute = new FlatRadioButton();
        this.radMasterVolMute = new FlatRadioButton();
        this.chkSetMasterMute = new CheckOption();
        this.groupBox2.SuspendLayout();
        this.grpSetMasterVol.SuspendLayout();
        this.groupBox3.SuspendLayout();
        this.SuspendLayout();
        // 
        // cmbSwitchDevices
        // 
        this.cmbSwitchDevices.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.cmbSwitchDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbSwitchDevices.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.cmbSwitchDevices.FormattingEnabled = true;
        this.cmbSwitchDevices.Location = new System.Drawing.Point(15, 27);
        this.cmbSwitchDevices.Margin = new System.Windows.Forms.Padding(0);
        this.cmbSwitchDevices.Name = "cmbSwitchDevices";
        this.cmbSwitchDevices.Size = new System.Drawing.Size(325, 23);
        this.cmbSwitchDevices.TabIndex = 1;
        this.cmbSwitchDevices.TabStop = false;
        // 
        // chkSwitchDevice
        // 
        this.chkSwitchDevice.AutoSize = true;
        this.chkSwitchDevice.BackColor = System.Drawing.Color.White;
        this.chkSwitchDevice.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.chkSwitchDevice.Location = new System.Drawing.Point(15, 0);
        this.chkSwitchDevice.Name = "chkSwitchDevice";
        this.chkSwitchDevice.Size = new System.Drawing.Size(184, 17);
        this.chkSwitchDevice.TabIndex = 0;
        this.chkSwitchDevice.Text = "Switch Default Playback Device";
        this.chkSwitchDevice.UseVisualStyleBackColor = true;
        this.chkSwitchDevice.Click += new System.EventHandler(this.chk_CheckedChanged);
        // 
        // chkSetMasterVol
        // 
        this.chkSetMasterVol.AutoSize = true;
        this.chkSetMasterVol.BackColor = System.Drawing.Color.White;
        this.chkSetMasterVol.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.chkSetMasterVol.Location = new System.Drawing.Point(15, 0);
        this.chkSetMasterVol.Name = "chkSetMasterVol";
        this.chkSetMasterVol.Size = new System.Drawing.Size(143, 17);
        this.chkSetMasterVol.TabIndex = 0;
        this.chkSetMasterVol.Text = "Set Master Volume To";
        this.chkSetMasterVol.UseVisualStyleBackColor = true;
        this.chkSetMasterVol.Click += new System.EventHandler(this.chk_CheckedChanged);
        // 
        // nupMasterVol
        // 
        this.nupMasterVol.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
        this.nupMasterVol.SetDecimalPlaces(4);
        this.nupMasterVol.SetStep(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.nupMasterVol.Location = new System.Drawing.Point(15, 94);
        this.nupMasterVol.Margin = new System.Windows.Forms.Padding(0);
        this.nupMasterVol.SetMaximum(new decimal(new int[] {
        100,
        0,
        0,
        0}));
        this.nupMasterVol.SetMinimum(new decimal(new int[] {
        0,
        0,
        0,
        0}));
        this.nupMasterVol.Name = "nupMasterVol";
        this.nupMasterVol.SetReadOnly(false);
        this.nupMasterVol.Size = new System.Drawing.Size(72, 22);
        this.nupMasterVol.TabIndex = 4;
        this.nupMasterVol.SetValue(new decimal(new int[] {
        0,
        0,
        0,
        0}));
        // 
        // btnOk
        // 
        this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.btnOk.Image = ((System.Drawing.Image)(resources.GetObject("btnOk.Image")));
        this.btnOk.Location = new System.Drawing.Point(14, 236);
        this.btnOk.Margin = new System.Windows.Forms.Padding(0);
        this.btnOk.Name = "btnOk";
        this.btnOk.Size = new System.Drawing.Size(355, 28);
        this.btnOk.TabIndex = 3;
        this.btnOk.TabStop = false;
        this.btnOk.Text = "OK";
        this.btnOk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.btnOk.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // groupBox2
        // 
        this.groupBox2.Controls.Add(this.cmbSwitchDevices);
        this.groupBox2.Controls.Add(this.chkSwitchDevice);
        this.groupBox2.Location = new System.Drawing.Point(14, 13);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(355, 66);
        this.groupBox2.TabIndex = 0;
        this.groupBox2.TabStop = false;
        // 
        // grpSetMasterVol
        // 
        this.grpSetMasterVol.Controls.Add(this.radMasterVolModeSet);
        this.grpSetMasterVol.Controls.Add(this.radMasterVolModeIncrease);
        this.grpSetMasterVol.Controls.Add(this.radMasterVolModeDecrease);
        this.grpSetMasterVol.Controls.Add(this.nupMasterVol);
        this.grpSetMasterVol.Controls.Add(this.chkSetMasterVol);
        this.grpSetMasterVol.Location = new System.Drawing.Point(14, 91);
        this.grpSetMasterVol.Name = "grpSetMasterVol";
        this.grpSetMasterVol.Size = new System.Drawing.Size(176, 132);
        this.grpSetMasterVol.TabIndex = 1;
        this.grpSetMasterVol.TabStop = false;
        // 
        // radMasterVolModeSet
        // 
        this.radMasterVolModeSet.AutoSize = true;
        this.radMasterVolModeSet.BackColor = System.Drawing.Color.White;
        this.radMasterVolModeSet.Location = new System.Drawing.Point(15, 27);
        this.radMasterVolModeSet.Margin = new System.Windows.Forms.Padding(0);
        this.radMasterVolModeSet.Name = "radMasterVolModeSet";
        this.radMasterVolModeSet.Size = new System.Drawing.Size(89, 17);
        this.radMasterVolModeSet.TabIndex = 1;
        this.radMasterVolModeSet.TabStop = true;
        this.radMasterVolModeSet.Text = "Set Volume";
        this.radMasterVolModeSet.UseVisualStyleBackColor = true;
        // 
        // radMasterVolModeIncrease
        // 
        this.radMasterVolModeIncrease.AutoSize = true;
        this.radMasterVolModeIncrease.BackColor = System.Drawing.Color.White;
        this.radMasterVolModeIncrease.Location = new System.Drawing.Point(15, 48);
        this.radMasterVolModeIncrease.Margin = new System.Windows.Forms.Padding(0);
        this.radMasterVolModeIncrease.Name = "radMasterVolModeIncrease";
        this.radMasterVolModeIncrease.Size = new System.Drawing.Size(116, 17);
        this.radMasterVolModeIncrease.TabIndex = 2;
        this.radMasterVolModeIncrease.TabStop = true;
        this.radMasterVolModeIncrease.Text = "Increase Volume";
        this.radMasterVolModeIncrease.UseVisualStyleBackColor = true;
        // 
        // radMasterVolModeDecrease
        // 
        this.radMasterVolModeDecrease.AutoSize = true;
        this.radMasterVolModeDecrease.BackColor = System.Drawing.Color.White;
        this.radMasterVolModeDecrease.Location = new System.Drawing.Point(15, 69);
        this.radMasterVolModeDecrease.Margin = new System.Windows.Forms.Padding(0);
        this.radMasterVolModeDecrease.Name = "radMasterVolModeDecrease";
        this.radMasterVolModeDecrease.Size = new System.Drawing.Size(120, 17);
        this.radMasterVolModeDecrease.TabIndex = 3;
        this.radMasterVolModeDecrease.TabStop = true;
        this.radMasterVolModeDecrease.Text = "Decrease Volume";
        this.radMasterVolModeDecrease.UseVisualStyleBackColor = true;
        // 
        // groupBox3
        // 
        this.groupBox3.Controls.Add(this.radMasterVolUnmute);
        this.groupBox3.Controls.Add(this.radMasterVolMute);
        this.groupBox3.Controls.Add(this.chkSetMasterMute);
        this.groupBox3.Location = new System.Drawing.Point(204, 91);
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.Size = new System.Drawing.Size(165, 132);
        this.groupBox3.TabIndex = 2;
        this.groupBox3.TabStop = false;
        // 
        // radMasterVolUnmute
        // 
        this.radMasterVolUnmute.AutoSize = true;
        this.radMasterVolUnmute.BackColor = System.Drawing.Color.White;
        this.radMasterVolUnmute.Location = new System.Drawing.Point(15, 48);
        this.radMasterVolUnmute.Margin = new System.Windows.Forms.Padding(0);
        this.radMasterVolUnmute.Name = "radMasterVolUnmute";
        this.radMasterVolUnmute.Size = new System.Drawing.Size(66, 17);
        this.radMasterVolUnmute.TabIndex = 2;
        this.radMasterVolUnmute.TabStop = true;
        this.radMasterVolUnmute.Text = "Unmute";
        this.radMasterVolUnmute.UseVisualStyleBackColor = true;
        // 
        // radMasterVolMute
        // 
        this.radMasterVolMute.AutoSize = true;
        this.radMasterVolMute.BackColor = System.Drawing.Color.White;
        this.radMasterVolMute.Location = new System.Drawing.Point(15, 27);
        this.radMasterVolMute.Margin = new System.Windows.Forms.Padding(0);
        this.radMasterVolMute.Name = "radMasterVolMute";
        this.radMasterVolMute.Size = new System.Drawing.Size(52, 17);
        this.radMasterVolMute.TabIndex = 1;
        this.radMasterVolMute.Text = "Mute It";
        this.radMasterVolMute.UseVisualStyleBackColor = true;
        // 
        // chkSetMasterMute
        // 
        this.chkSetMasterMute.AutoSize = true;
        this.chkSetMasterMute.BackColor = System.Drawing.Color.White;
        this.chkSetMasterMute.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.chkSetMasterMute.Location = new System.Drawing.Point(15, 0);
        this.chkSetMasterMute.Name = "chkSetMasterMute";
        this.chkSetMasterMute.Size = new System.Drawing.Size(132, 17);
        this.chkSetMasterMute.TabIndex = 0;
        this.chkSetMasterMute.Text = "Set Master Mute To";
        this.chkSetMasterMute.UseVisualStyleBackColor = true;
        this.chkSetMasterMute.Click += new System.EventHandler(this.chk_CheckedChanged);
        // 
        // PresetEditorForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(383, 278);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.grpSetMasterVol);
        this.Controls.Add(this.groupBox3);
        this.Controls.Add(this.groupBox2);
        this.DoubleBuffered = true;
        this.Font = new System.Drawing.Font("Lucida Console", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "DDSoundPresetEditor";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Change Volume";
        
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.grpSetMasterVol.ResumeLayout(false);
        this.grpSetMasterVol.PerformLayout();
        this.groupBox3.ResumeLayout(false);
        this.groupBox3.PerformLayout();
        this.ResumeLayout(false);
    }

    FlatComboBox cmbSwitchDevices;
    CheckOption chkSwitchDevice;
    DecimalSpinner nupMasterVol;
    CheckOption chkSetMasterVol;
    FlatButton btnOk;
    System.Windows.Forms.GroupBox groupBox2;
    System.Windows.Forms.GroupBox grpSetMasterVol;
    FlatRadioButton radMasterVolModeSet;
    FlatRadioButton radMasterVolModeIncrease;
    FlatRadioButton radMasterVolModeDecrease;
    System.Windows.Forms.GroupBox groupBox3;
    FlatRadioButton radMasterVolMute;
    FlatRadioButton radMasterVolUnmute;
    CheckOption chkSetMasterMute;
}
