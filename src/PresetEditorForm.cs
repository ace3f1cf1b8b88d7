/*
 * Edits a clone of a preset in a dialog. The constructor fills the device combo from the main
 * form's audio devices, copies the preset's fields into the checkboxes, radio buttons and spinner,
 * then enables each group according to its checkbox. OK writes the control state back into
 * EditedPreset and closes with DialogResult.OK; any other close leaves the passed-in preset
 * untouched.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using MasterVolumeHotkeyController;
using Models = MasterVolumeHotkeyController.Models;
using Views = MasterVolumeHotkeyController.Views;

public sealed partial class PresetEditorForm : Form
{
    MainForm _MainForm;
    public Models.Preset EditedPreset;
    BindingList<Views.ListAppVolEntry> LstAppVolEntries = new BindingList<Views.ListAppVolEntry>();
    
    public PresetEditorForm(MainForm mainForm, Models.Preset preset)
    {
        InitializeComponent();

        // Raises the spinner's ceiling above the designer's 100; SetMaximum only lowers the value,
        // so nothing is clamped here.
        this.nupMasterVol.SetMaximum(int.MaxValue);

        _MainForm = mainForm;
        this.EditedPreset = preset.Clone(); //we dont save changes unless you click ok
        WinApi.EnableDoubleBuffering(this);
        

        bool populateComboWithCurrentDevices = true;
        // Live devices are listed only when audio is available, has devices and knows a default
        // device ID that is among them.
        if (_MainForm.Audio != null && 
           _MainForm.Audio.Devices.Count > 0
           && !string.IsNullOrEmpty(_MainForm.Audio.DefaultDeviceId)
           && _MainForm.Audio.Devices.ContainsKey(_MainForm.Audio.DefaultDeviceId))
        {
             var devs = _MainForm.Audio.GetSortedActiveDevices();
             for (int i = 0; i < devs.Count; i++)
             {
                 var dev = devs[i];
                 var item = new DDSoundOuputDeviceEntry(dev.ID,dev.FriendlyName);
                 this.cmbSwitchDevices.Items.Add(item);

                 if (this.cmbSwitchDevices.Items.IndexOf(item) == -1)
                     this.cmbSwitchDevices.Items.Add(item);

                 // With no stored target, the entry selected is the one whose ID equals the main
                 // form's DefaultDevice.GetTitle(); otherwise it is the entry whose ID equals the
                 // stored SwitchToDeviceId.
                 if ((string.IsNullOrEmpty(this.EditedPreset.SwitchToDeviceId) 
                     && _MainForm.DefaultDevice != null
                     && _MainForm.DefaultDevice.GetTitle() == dev.ID) 
                     || (!string.IsNullOrEmpty(this.EditedPreset.SwitchToDeviceId) 
                     && this.EditedPreset.SwitchToDeviceId  == dev.ID))
                 {
                     this.cmbSwitchDevices.SelectedIndex = i;
                     populateComboWithCurrentDevices = false;
                 }
             }
        }

        // A stored device not matched among the live ones still gets an entry, labelled by its
        // stored name, or by its ID when the name is empty, so the selection survives.
        if (populateComboWithCurrentDevices &&
           (!string.IsNullOrEmpty(this.EditedPreset.SwitchToDeviceId) && (this.EditedPreset.SwitchToDeviceName != null)))
        {
            var i = this.cmbSwitchDevices.Items.Add(new DDSoundOuputDeviceEntry(this.EditedPreset.SwitchToDeviceId,
                this.EditedPreset.SwitchToDeviceName.Length > 0 ? this.EditedPreset.SwitchToDeviceName : this.EditedPreset.SwitchToDeviceId));
            this.cmbSwitchDevices.SelectedIndex = i;
        }

        // temp items
        if (this.cmbSwitchDevices.Items.Count == 0)
        {
           // Placeholder with an empty ID; btnOk_Click skips empty IDs, so saving keeps the stored
           // device.
           this.cmbSwitchDevices.Items.Add(new DDSoundOuputDeviceEntry(string.Empty,Strings.LoadingDevices));
           this.cmbSwitchDevices.SelectedIndex = 0;
        }

     

        this.chkSwitchDevice.Checked = this.EditedPreset.CkSwitchDevice;
        this.chkSetMasterVol.Checked = this.EditedPreset.CkChangeMasterVol;
        this.chkSetMasterMute.Checked = this.EditedPreset.CkChangeMasterMute;

        // If the stored mode matches none of the three, none is checked, and OK then leaves
        // MasterVolumeMode as it was.
        this.radMasterVolModeSet.Checked = this.EditedPreset.MasterVolumeMode == Models.MasterVolumeMode.Set;

        this.radMasterVolModeIncrease.Checked = this.EditedPreset.MasterVolumeMode == Models.MasterVolumeMode.Increase;

        this.radMasterVolModeDecrease.Checked = this.EditedPreset.MasterVolumeMode == Models.MasterVolumeMode.Decrease;

        // Clamped to 0 through int.MaxValue and shown with the 4 decimal places set in the
        // designer.
        this.nupMasterVol.SetValue(this.EditedPreset.MasterVolume);

        this.radMasterVolMute.Checked = this.EditedPreset.RadMasterVolMute;

        this.radMasterVolUnmute.Checked = this.EditedPreset.RadMasterVolUnmute;

        // Defaults to Mute when the preset chose neither option.
        if (!this.radMasterVolMute.Checked && !this.radMasterVolUnmute.Checked)
        {
            this.radMasterVolMute.Checked = true;
        }

        setEnabled();
    }

    /// <summary>
    /// Runs on construction and on each click of the three checkboxes, keeping each group's enabled
    /// state in step with its checkbox.
    /// </summary>
    void setEnabled()
    {
        WinApi.SetEnabledExcept(this.groupBox2, this.chkSwitchDevice, this.chkSwitchDevice.Checked);
        WinApi.SetEnabledExcept(this.grpSetMasterVol, this.chkSetMasterVol, this.chkSetMasterVol.Checked);
        WinApi.SetEnabledExcept(this.groupBox3, this.chkSetMasterMute, this.chkSetMasterMute.Checked);
    }

    void btnOk_Click(object sender, EventArgs e)
    {
        this.EditedPreset.CkSwitchDevice = this.chkSwitchDevice.Checked;
        // Only an entry with a non-empty ID replaces the stored device; no selection or the
        // placeholder keeps the old one.
        if (!string.IsNullOrEmpty(((DDSoundOuputDeviceEntry)this.cmbSwitchDevices.SelectedItem)?.ID))
        {
            this.EditedPreset.SwitchToDeviceId = ((DDSoundOuputDeviceEntry)this.cmbSwitchDevices.SelectedItem)?.ID;
            this.EditedPreset.SwitchToDeviceName = ((DDSoundOuputDeviceEntry)this.cmbSwitchDevices.SelectedItem)?.DeviceName;
        }

        this.EditedPreset.CkChangeMasterVol = this.chkSetMasterVol.Checked;
       
        this.EditedPreset.CkChangeMasterMute = this.chkSetMasterMute.Checked;

        if (this.radMasterVolModeSet.Checked)
        {
            this.EditedPreset.MasterVolumeMode = Models.MasterVolumeMode.Set;
        }

        if (this.radMasterVolModeIncrease.Checked)
        {
            this.EditedPreset.MasterVolumeMode = Models.MasterVolumeMode.Increase;
        }

        if (this.radMasterVolModeDecrease.Checked)
        {
            this.EditedPreset.MasterVolumeMode = Models.MasterVolumeMode.Decrease;
        }

        // The spinner value was already parsed and clamped while typing, so it is saved even if
        // the box still shows unformatted text.
        this.EditedPreset.MasterVolume = this.nupMasterVol.GetCurrentValue();

        this.EditedPreset.RadMasterVolMute = this.radMasterVolMute.Checked;
        this.EditedPreset.RadMasterVolUnmute = this.radMasterVolUnmute.Checked;

        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    void chk_CheckedChanged(object sender, EventArgs e)
    {
        setEnabled();
    }
}
