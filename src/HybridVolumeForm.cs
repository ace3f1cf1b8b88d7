/*
 * Edits the four hybrid-volume numbers of the output device that is selected in the main form's
 * device selector. The constructor copies that device's VolumeBehaviours entry into the spinners
 * and remembers the device ID. The Save button writes the spinners back into the same entry, asks
 * the main form to show the device again, and closes the dialog.
 */
using MasterVolumeHotkeyController;
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class HybridVolumeForm : Form
{
    private MainForm formOSDVol;
    private string bluetoothDelayDeviceID;
    private System.ComponentModel.IContainer components;
    private DecimalSpinner delayUpDown;
    private Label delayLabel;
    private FlatButton save;
    private DecimalSpinner firstStepsUpDown;
    private Label firstStepsLabel;
    private DecimalSpinner intervalUpDown;
    private Label intervalLabel;
    private DecimalSpinner stepsUpDown;
    private Label stepsLabel;
    /// <summary>
    /// Constructors
    /// </summary>
    /// <param name="oFormAppVolume"></param>
    public HybridVolumeForm(MainForm oFormAppVolume)
    {
        InitializeComponent();
        this.formOSDVol = oFormAppVolume;
        // InitializeComponent caps these two spinners at 10000, so the higher ceiling has to be
        // set after it runs or the designer value would replace it.
        this.intervalUpDown.SetMaximum(new decimal(int.MaxValue));
        this.delayUpDown.SetMaximum(new decimal(int.MaxValue));
        var bluetoothDevice = (DDSoundOuputDeviceEntry)this.formOSDVol.OutputDeviceSelector.SelectedItem;
        if(bluetoothDevice != null)
        {
            // Values load only when the device already has a behaviour entry; otherwise
            // bluetoothDelayDeviceID stays null and Save closes without writing.
            if (this.formOSDVol.VolumeBehaviours.ContainsKey(bluetoothDevice.ID))
            {
                this.bluetoothDelayDeviceID = bluetoothDevice.ID;
                this.stepsUpDown.SetValue(this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridSteps);
                this.firstStepsUpDown.SetValue(this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridFirstSteps);
                this.intervalUpDown.SetValue((decimal)this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridInterval);
                this.delayUpDown.SetValue((decimal)this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridFirstInterval);
            }
        }
    }
    /// <summary>
    /// Handles the Save button's Click. It checks the stored ID and its entry again, and if either
    /// is missing the dialog closes with nothing saved. The interval and delay spinners are cast to
    /// int, which drops any fractional part.
    /// </summary>
    private void CleanUpAndClose(object sender, EventArgs e)
    {
        if (this.bluetoothDelayDeviceID == null || !this.formOSDVol.VolumeBehaviours.ContainsKey(this.bluetoothDelayDeviceID))
        {
            this.Close();
            return;
        }
        this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridSteps = this.stepsUpDown.GetCurrentValue();
        this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridFirstSteps = this.firstStepsUpDown.GetCurrentValue();
        this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridInterval = (int)this.intervalUpDown.GetCurrentValue();
        this.formOSDVol.VolumeBehaviours[this.bluetoothDelayDeviceID].NbVolumeHybridFirstInterval = (int)this.delayUpDown.GetCurrentValue();
        // Refreshes the main form's view of this device before closing, so the new values show
        // there.
        this.formOSDVol.ShowDeviceBehaviour(this.bluetoothDelayDeviceID);
        this.Close();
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
    /// The two step spinners take 0–100 with four decimal places. The interval and delay spinners
    /// take whole numbers starting at 1.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HybridVolumeForm));
        this.delayUpDown = new DecimalSpinner();
        this.delayLabel = new System.Windows.Forms.Label();
        this.save = new FlatButton();
        this.firstStepsUpDown = new DecimalSpinner();
        this.firstStepsLabel = new System.Windows.Forms.Label();
        this.intervalUpDown = new DecimalSpinner();
        this.intervalLabel = new System.Windows.Forms.Label();
        this.stepsUpDown = new DecimalSpinner();
        this.stepsLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // delayUpDown
        // 
        this.delayUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
        this.delayUpDown.SetDecimalPlaces(0);
        this.delayUpDown.SetStep(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.delayUpDown.Location = new System.Drawing.Point(281, 38);
        this.delayUpDown.Margin = new System.Windows.Forms.Padding(0);
        this.delayUpDown.SetMaximum(new decimal(new int[] {
        10000,
        0,
        0,
        0}));
        this.delayUpDown.SetMinimum(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.delayUpDown.Name = "delayUpDown";
        this.delayUpDown.SetReadOnly(false);
        this.delayUpDown.Size = new System.Drawing.Size(71, 22);
        this.delayUpDown.TabIndex = 3;
        this.delayUpDown.SetValue(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        // 
        // delayLabel
        // 
        this.delayLabel.AutoSize = true;
        this.delayLabel.Location = new System.Drawing.Point(12, 42);
        this.delayLabel.Margin = new System.Windows.Forms.Padding(0);
        this.delayLabel.Name = "delayLabel";
        this.delayLabel.Size = new System.Drawing.Size(223, 13);
        this.delayLabel.TabIndex = 2;
        this.delayLabel.Text = "Delay after start pressing volume keys (ms):";
        // 
        // save
        // 
        this.save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.save.Image = ((System.Drawing.Image)(resources.GetObject("save.Image")));
        this.save.Location = new System.Drawing.Point(14, 122);
        this.save.Margin = new System.Windows.Forms.Padding(0);
        this.save.Name = "save";
        this.save.Size = new System.Drawing.Size(338, 28);
        this.save.TabIndex = 8;
        this.save.TabStop = false;
        this.save.Text = "&Save and close ";
        this.save.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.save.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.save.UseVisualStyleBackColor = true;
        this.save.Click += new System.EventHandler(this.CleanUpAndClose);
        // 
        // firstStepsUpDown
        // 
        this.firstStepsUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
        this.firstStepsUpDown.SetDecimalPlaces(4);
        this.firstStepsUpDown.SetStep(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.firstStepsUpDown.Location = new System.Drawing.Point(281, 14);
        this.firstStepsUpDown.Margin = new System.Windows.Forms.Padding(0);
        this.firstStepsUpDown.SetMaximum(new decimal(new int[] {
        100,
        0,
        0,
        0}));
        this.firstStepsUpDown.SetMinimum(new decimal(new int[] {
        0,
        0,
        0,
        0}));
        this.firstStepsUpDown.Name = "interval";
        this.firstStepsUpDown.SetReadOnly(false);
        this.firstStepsUpDown.Size = new System.Drawing.Size(71, 22);
        this.firstStepsUpDown.TabIndex = 1;
        this.firstStepsUpDown.SetValue(new decimal(new int[] {
        0,
        0,
        0,
        0}));
        // 
        // firstStepsLabel
        // 
        this.firstStepsLabel.AutoSize = true;
        this.firstStepsLabel.Location = new System.Drawing.Point(12, 18);
        this.firstStepsLabel.Margin = new System.Windows.Forms.Padding(0);
        this.firstStepsLabel.Name = "repeatLabel";
        this.firstStepsLabel.Size = new System.Drawing.Size(184, 13);
        this.firstStepsLabel.TabIndex = 0;
        this.firstStepsLabel.Text = "First specified input step (Default\'s right):";
        // 
        // intervalUpDown
        // 
        this.intervalUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
        this.intervalUpDown.SetDecimalPlaces(0);
        this.intervalUpDown.SetStep(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.intervalUpDown.Location = new System.Drawing.Point(281, 86);
        this.intervalUpDown.Margin = new System.Windows.Forms.Padding(0);
        this.intervalUpDown.SetMaximum(new decimal(new int[] {
        10000,
        0,
        0,
        0}));
        this.intervalUpDown.SetMinimum(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.intervalUpDown.Name = "steps";
        this.intervalUpDown.SetReadOnly(false);
        this.intervalUpDown.Size = new System.Drawing.Size(71, 22);
        this.intervalUpDown.TabIndex = 7;
        this.intervalUpDown.SetValue(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        // 
        // intervalLabel
        // 
        this.intervalLabel.AutoSize = true;
        this.intervalLabel.Location = new System.Drawing.Point(12, 90);
        this.intervalLabel.Margin = new System.Windows.Forms.Padding(0);
        this.intervalLabel.Name = "stepsLabel";
        this.intervalLabel.Size = new System.Drawing.Size(233, 13);
        this.intervalLabel.TabIndex = 6;
        this.intervalLabel.Text = "Hybrid steps for second input step (new line):";
        // 
        // stepsUpDown
        // 
        this.stepsUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
        this.stepsUpDown.SetDecimalPlaces(4);
        this.stepsUpDown.SetStep(new decimal(new int[] {
        1,
        0,
        0,
        0}));
        this.stepsUpDown.Location = new System.Drawing.Point(281, 62);
        this.stepsUpDown.Margin = new System.Windows.Forms.Padding(0);
        this.stepsUpDown.SetMaximum(new decimal(new int[] {
        100,
        0,
        0,
        0}));
        this.stepsUpDown.SetMinimum(new decimal(new int[] {
        0,
        0,
        0,
        0}));
        this.stepsUpDown.Name = "intervalUpDown";
        this.stepsUpDown.SetReadOnly(false);
        this.stepsUpDown.Size = new System.Drawing.Size(71, 22);
        this.stepsUpDown.TabIndex = 5;
        this.stepsUpDown.SetValue(new decimal(new int[] {
        0,
        0,
        0,
        0}));
        // 
        // stepsLabel
        // 
        this.stepsLabel.AutoSize = true;
        this.stepsLabel.Location = new System.Drawing.Point(12, 66);
        this.stepsLabel.Margin = new System.Windows.Forms.Padding(0);
        this.stepsLabel.Name = "intervalLabel";
        this.stepsLabel.Size = new System.Drawing.Size(234, 13);
        this.stepsLabel.TabIndex = 4;
        this.stepsLabel.Text = "First input step (Default\'s is 0.02 or 2%):";
        // 
        // HybridVolumeForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(366, 164);
        this.Controls.Add(this.intervalUpDown);
        this.Controls.Add(this.intervalLabel);
        this.Controls.Add(this.stepsUpDown);
        this.Controls.Add(this.stepsLabel);
        this.Controls.Add(this.delayUpDown);
        this.Controls.Add(this.delayLabel);
        this.Controls.Add(this.save);
        this.Controls.Add(this.firstStepsUpDown);
        this.Controls.Add(this.firstStepsLabel);
        this.DoubleBuffered = true;
        this.Font = new System.Drawing.Font("Georgia", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OSDForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Hybrid Volume Steps Configuration";
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
