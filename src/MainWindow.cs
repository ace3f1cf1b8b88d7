/*
 * Builds the settings window around a master volume slider and keeps it in step with the audio
 * controller, the hotkey controller and the OSD. Settings are bound by reflection: AddSettings and
 * RadioGroup record one control per member name in settingControls and an owner getter per type in
 * settingOwners, and LoadSettings and ReadSettings copy values between those controls and the
 * settings objects by the same names. Edits stay in the controls, in editedHotkeys and in copied
 * special hotkeys until SaveSettings writes them back, saves, hooks the hotkeys again and rebuilds
 * the OSD. The constructor's order matters: the view exists before the audio controller, and the
 * behaviour controller is set before the device list is filled, because selecting a device loads
 * its behaviour through Profiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using NAudio.CoreAudioApi;

/// <summary>
/// The main window: it starts the audio, hotkey and OSD parts, shows the master volume slider and
/// holds the settings view. Every setting gets a control named after it.
/// </summary>
public class MainForm : Form
{
    public static bool IsHidden;
    public static string NoHotkeyText = StringLookup.LookupString(-1523885477);

    public VolumeController Audio;
    public OsdController Osd;
    /// <summary>
    /// Null until the constructor has created Audio and given it a behaviour controller, so callers
    /// use ?. or run after that point.
    /// </summary>
    public VolumeHotkeyController Profiles => Audio?.VolumeBehavior;
    public Dictionary<string, VolumeBehaviourSettings> VolumeBehaviours => SettingsIO.VolumeBehaviours;
    public List<DisplayState> DeviceEntries = new List<DisplayState>();
    public DisplayState DefaultDevice;
    public SliderControl VolumeSlider;
    public FlatComboBox OutputDeviceSelector;
    public CheckOption ClickableCheck, EnableAppVolsCheck, EnableSwitchSoundCheck;
    public bool IsClosing;
    public string LastModifiedAppName;
    public int PendingVolume;

    /// <summary>
    /// Keyed by the setting's member name (or mode name for the behaviour radios), which is how
    /// ControlsOf matches controls to a settings type.
    /// </summary>
    private readonly Dictionary<string, Control> settingControls = new Dictionary<string, Control>();
    private readonly Dictionary<string, FlatButton> hotkeyButtons = new Dictionary<string, FlatButton>();
    /// <summary>
    /// Recorded hotkeys by SettingsIO property name; they reach SettingsIO only in SaveSettings and
    /// are dropped by LoadSettingsView.
    /// </summary>
    private readonly Dictionary<string, Hotkey> editedHotkeys = new Dictionary<string, Hotkey>();
    private OsdSettingsPanel osdPanel;
    private ListBox specialList;
    private List<SpecialHotkey> editedSpecials;
    private HotkeyMessageFilter hotkeyRecorder;
    /// <summary>
    /// A recording ends 1500 ms after the last key change, since every change restarts this timer.
    /// </summary>
    private readonly Timer recordTimer = new Timer { Interval = 1500 };
    private Action<Hotkey> recordTarget;
    private bool deviceHintShown;
    private bool sliderUpdating;
    private FlowLayoutPanel page;

    public MainForm()
    {
        // Settings are loaded first because every later step reads them.
        SettingsIO.Load();
        Text = Application.ProductName;
        ClientSize = new Size(660, 520);
        Font = new Font(FontFamily.GenericSansSerif, 9f);
        BuildView();

        // BuildView ran first so the slider and device selector exist; a call back into
        // RebuildOutputDevices from this constructor returns early because Audio is still null.
        Audio = new VolumeController(this);
        // Must be set before RebuildOutputDevices: selecting a device there raises
        // SelectedIndexChanged, which loads the behaviour through Profiles.
        Audio.VolumeBehavior = new VolumeHotkeyController(Audio);
        RebuildOutputDevices(true);
        // VolumeController's first refresh set the slider's limit before any behaviour was known.
        VolumeSlider.SetLimit(GetMaxVolumeLimit());
        Audio.TickSound.LoadTickSound();
        Audio.AddVolumeChangedHandler(OnVolumeChanged);
        Audio.AddDeviceLostHandler(OnDeviceLost);
        BuildOsd();
        Profiles.HookHotkeys();
        // Runs last because it needs osdPanel, the hotkey buttons and a selected device.
        LoadSettingsView();

        recordTimer.Tick += (s, e) => StopRecording();
        // The update check waits until the window is shown, so a message box has a visible owner.
        Shown += async (s, e) => await CheckForUpdate();
        FormClosing += OnClosing;
    }

    #region Devices

    public void RebuildOutputDevices(bool selectDefault)
    {
        // Called by VolumeController's constructor too, before Audio is assigned.
        if (Audio == null || OutputDeviceSelector == null)
            return;

        // The current choice is taken before the list is cleared so it can be restored afterwards.
        string selected = (OutputDeviceSelector.SelectedItem as DDSoundOuputDeviceEntry)?.ID;
        // Old entries lose their images before the list is dropped.
        DeviceEntries.ForEach(d => d.SetImage(null));
        DeviceEntries.Clear();
        OutputDeviceSelector.Items.Clear();
        foreach (MMDevice device in Audio.GetSortedActiveDevices())
        {
            var entry = new DisplayState();
            entry.SetTitle(device.ID);
            entry.SetCaption(device.FriendlyName);
            entry.SetVisible(true);
            DeviceEntries.Add(entry);
            OutputDeviceSelector.Items.Add(new DDSoundOuputDeviceEntry(device.ID, device.FriendlyName));
            // Every active device gets a stored behaviour, so later lookups by device ID find one.
            if (!VolumeBehaviours.ContainsKey(device.ID))
                VolumeBehaviours.Add(device.ID, new VolumeBehaviourSettings());
        }
        RefreshDeviceIcons();
        SelectFirstDevice();

        // Example: with selectDefault false and device B selected, B is shown again if still
        // active; with nothing selected, the default device is shown.
        string show = selectDefault || selected == null ? Audio.DefaultDeviceId : selected;
        // A previously selected device that is gone gives way to the default device.
        var items = OutputDeviceSelector.Items.Cast<DDSoundOuputDeviceEntry>();
        var item = items.FirstOrDefault(d => d.ID == show) ?? items.FirstOrDefault(d => d.ID == Audio.DefaultDeviceId);
        if (item != null)
            OutputDeviceSelector.SelectedItem = item;
    }

    /// <summary>
    /// Points DefaultDevice at the entry of the default device, or the first entry.
    /// </summary>
    public void SelectFirstDevice()
    {
        DefaultDevice = DeviceEntries.FirstOrDefault(d => d.GetTitle() == Audio?.DefaultDeviceId) ?? DeviceEntries.FirstOrDefault();
    }

    public void RefreshDeviceIcons()
    {
        if (Audio == null)
            return;
        foreach (DisplayState entry in DeviceEntries)
        {
            // A device missing from Audio.Devices leaves device null, so a null icon path is
            // passed on.
            Audio.Devices.TryGetValue(entry.GetTitle(), out MMDevice device);
            entry.SetImage(WinApi.LoadIconBitmap(device?.IconPath));
            // Entries without an icon get no brush rather than a brush over a null image.
            entry.SetBrush(entry.GetImage() == null ? null : new TextureBrush(entry.GetImage()));
        }
    }

    /// <summary>
    /// The next active device after the default one, wrapping round.
    /// </summary>
    public string GetNextDeviceId()
    {
        List<string> ids = DeviceEntries.Select(d => d.GetTitle()).ToList();
        if (ids.Count == 0)
            return null;
        // IndexOf gives -1 when the default is not listed, so the result is the first device.
        // Example: ids A, B, C with default C gives (2 + 1) % 3 = 0, which is A.
        return ids[(ids.IndexOf(Audio.DefaultDeviceId) + 1) % ids.Count];
    }

    /// <summary>
    /// Makes the device Windows' default output for every role.
    /// </summary>
    public void SetDefaultAudioDevice(string deviceId, bool fromPreset)
    {
        if (string.IsNullOrEmpty(deviceId))
            return;
        var policy = (IPolicyConfig)new PolicyConfigClient();
        // The same device is set for all three roles, so every kind of output follows it.
        foreach (Role role in new[] { Role.Console, Role.Multimedia, Role.Communications })
            policy.SetDefaultEndpoint(deviceId, role);
    }

    public int GetMaxVolumeLimit()
    {
        // Before Profiles exists, the first stored behaviour is used instead.
        VolumeBehaviourSettings behaviour = Profiles?.GetVolumeBehaviour(null) ?? VolumeBehaviours.Values.First();
        // Example: CkCapMaxVol set with NbCapMaxVol 80.9 gives 80, since the cast drops the
        // fraction; without the cap the limit is 100.
        return behaviour.CkCapMaxVol ? (int)behaviour.NbCapMaxVol : 100;
    }

    private void OnDeviceLost()
    {
        VolumeSlider.SetValue(0);
    }

    #endregion

    #region OSD

    private void BuildOsd()
    {
        OSDVolumeSettings settings = SettingsIO.OSDVolumeSettings;
        Osd = new OsdController(this, ref settings);
    }

    private void ShowOsd(decimal volume, bool muted)
    {
        // Nothing is shown while the OSD is disabled in the settings.
        if (Osd == null || !SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD)
            return;
        // App sessions are refreshed only when the OSD is about to appear, not on every change
        // while it is already visible.
        if (SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols && Osd.IsOsdHidden())
            Audio.RefreshAudioSessions(ref Osd, ref Osd.AppSessions);
        Osd.Show((WinApi.RoundToInt(volume), muted), false, false, false);
    }

    private void OnVolumeChanged(decimal volume, bool muted, bool initial, bool notify)
    {
        // The slider always follows the device, while the OSD appears only when notify is set.
        SetSlider(WinApi.RoundToInt(volume));
        if (notify)
            ShowOsd(volume, muted);
    }

    /// <summary>
    /// Shows the OSD; with toggle, its selection first moves between the master row and the apps.
    /// </summary>
    public void SwitchMasterVolApp(ref OsdController osd, bool toggle = false)
    {
        // Without app rows there is nothing to move to, so the selection stays as it is.
        if (toggle && osd.AppTracks.Count > 0)
        {
            osd.KeyScrollActive = true;
            // Swaps between -1 (no app selected) and 0 (first app); any other index also goes to
            // -1.
            osd.SelectedIndex = osd.SelectedIndex == -1 ? 0 : -1;
            // Either way the list scrolls to its top, since -1 and 0 both give offset 0.
            osd.ScrollOffset = Math.Max(osd.SelectedIndex, 0);
            osd.RebuildTracks();
        }
        ShowOsd(Audio.MasterVolume(), Audio.IsMuted());
    }

    public void ReapplyOsdState(ref OsdController osd, bool show)
    {
        if (show)
            osd.Show((WinApi.RoundToInt(Audio.MasterVolume()), Audio.IsMuted()), true, false, false);
    }

    /// <summary>
    /// Shows the OSD once, so a first change of its look can be seen with the device it shows.
    /// </summary>
    public void ShowDeviceHintOnce()
    {
        if (deviceHintShown)
            return;
        // The flag is set even when ShowOsd shows nothing because the OSD is disabled, so the hint
        // is tried once per window.
        deviceHintShown = true;
        ShowOsd(Audio.MasterVolume(), Audio.IsMuted());
    }

    #endregion

    #region View

    private void SetSlider(int value)
    {
        // While the flag is set, the slider's ValueChanged handler in BuildView skips writing the
        // value back to the device.
        sliderUpdating = true;
        VolumeSlider.SetValue(value);
        sliderUpdating = false;
    }

    private void BuildView()
    {
        VolumeSlider = new SliderControl { Name = nameof(VolumeSlider), Dock = DockStyle.Top, Height = 28 };
        VolumeSlider.SetMaximum(100);
        VolumeSlider.SetLimit(100);
        VolumeSlider.AddValueChanged((s, e) =>
        {
            // The value is sent only when the user moved the slider and it differs from the
            // rounded device volume, which avoids a redundant SetVolume.
            if (!sliderUpdating && Audio != null && VolumeSlider.GetValue() != WinApi.RoundToInt(Audio.MasterVolume()))
                Audio.SetVolume(VolumeSlider.GetValue(), false, null, false, false, null, false, false);
        });

        var tabs = new TabControl { Dock = DockStyle.Fill };
        // The lambda reads osdPanel when it runs, so it can be wired before osdPanel is created
        // further down.
        tabs.SelectedIndexChanged += (s, e) => osdPanel.ClearTooltip();
        var save = new FlatButton { Name = "BtnSave", Text = "Save", Dock = DockStyle.Bottom, Height = 30 };
        save.Click += (s, e) => SaveSettings();
        // The Fill control is added first so WinForms docks it last, giving it the space left
        // between the Top slider and the Bottom save button.
        Controls.Add(tabs);
        Controls.Add(save);
        Controls.Add(VolumeSlider);

        // General: master volume, tick sound and the device role.
        page = NewPage(tabs, "General");
        // AddSettings and RadioGroup add to whatever page holds, so each section sets page first;
        // a null owner means static SettingsIO members.
        AddSettings(typeof(SettingsIO), null, "DeviceRole", "CkMuteVolumeOnZero", "CkUnmuteVolumeOnHotkeys", "CkTickSoundEnabled", "TbTickSoundFilePath", "TrackTickSoundVolume");
        page.Controls.Add(RadioGroup(typeof(SettingsIO), null, "RadTickSoundOnEachStep", "RadTickSoundOnCondition"));
        AddSettings(typeof(SettingsIO), null, "CkTickSoundOnPressed", "CkTickSoundOnRelease");
        ((FlatComboBox)settingControls["DeviceRole"]).Items.AddRange(new object[] { 0, 1, 2 });

        // OSD behaviour and position.
        page = NewPage(tabs, "OSD");
        // Every OSDVolumeSettings field except the nested visuals and position gets a control; the
        // visuals go to osdPanel and the position to the next lines.
        AddSettings(typeof(OSDVolumeSettings), () => SettingsIO.OSDVolumeSettings, typeof(OSDVolumeSettings).GetFields().Where(f => f.FieldType != typeof(OSDVisuals) && f.FieldType != typeof(OSDPosition)).Select(f => f.Name).ToArray());
        AddSettings(typeof(OSDPosition), () => SettingsIO.OSDVolumeSettings.OSDPos, "DDPos", "NbPosDistanceFromScreenEdge", "NbPosX", "NbPosY");
        page.Controls.Add(RadioGroup(typeof(OSDMonitor), () => SettingsIO.OSDVolumeSettings.OSDPos.DDMonitor, "PrimaryMonitor", "CursorMonitor"));
        AddSettings(typeof(OSDMonitor), () => SettingsIO.OSDVolumeSettings.OSDPos.DDMonitor, "Monitor");
        // These casts need the named fields to have been added as boolean settings above; a
        // missing name throws KeyNotFoundException.
        ClickableCheck = (CheckOption)settingControls["OSDVCkClickable"];
        EnableAppVolsCheck = (CheckOption)settingControls["OSDVCkEnableAppVols"];
        EnableSwitchSoundCheck = (CheckOption)settingControls["OSDVCkEnableSwitchSound"];

        // OSD look.
        var visuals = new TabPage("Visuals") { AutoScroll = true };
        osdPanel = new OsdSettingsPanel();
        osdPanel.SetController(this);
        visuals.Controls.Add(osdPanel);
        tabs.TabPages.Add(visuals);
        EnableAppVolsCheck.CheckedChanged += (s, e) => osdPanel.SetAppVolumeEnabled(EnableAppVolsCheck.Checked);
        EnableSwitchSoundCheck.CheckedChanged += (s, e) => osdPanel.SetSoundSwitchEnabled(EnableSwitchSoundCheck.Checked);
        ClickableCheck.CheckedChanged += (s, e) => osdPanel.SetAppNameOnHoverEnabled(ClickableCheck.Checked);

        // Volume behaviour of the device chosen in OutputDeviceSelector.
        page = NewPage(tabs, "Volume");
        OutputDeviceSelector = new FlatComboBox { Name = nameof(OutputDeviceSelector), Width = 300 };
        OutputDeviceSelector.SelectedIndexChanged += (s, e) => ShowDeviceBehaviour((OutputDeviceSelector.SelectedItem as DDSoundOuputDeviceEntry)?.ID);
        page.Controls.Add(OutputDeviceSelector);
        // SelectedBehaviour is passed as the owner getter, so loading and reading always act on
        // the behaviour of the device chosen at that moment.
        page.Controls.Add(RadioGroup(typeof(VolumeBehaviourSettings), SelectedBehaviour, "Sharp", "Smooth", "Hybrid"));
        AddSettings(typeof(VolumeBehaviourSettings), SelectedBehaviour, "NbVolumeSharpSteps", "NbVolumeSmoothSteps", "NbVolumeSmoothInterval", "CkCapMaxVol", "NbCapMaxVol");
        ((DecimalSpinner)settingControls["NbVolumeSharpSteps"]).SetDecimalPlaces(2);
        ((DecimalSpinner)settingControls["NbVolumeSmoothSteps"]).SetDecimalPlaces(2);
        var hybrid = new FlatButton { Name = "BtnHybrid", Text = "Hybrid", AutoSize = true };
        hybrid.Click += (s, e) =>
        {
            // The controls are written into the selected behaviour first, so the hybrid dialog
            // sees values not yet saved.
            ReadSettings(typeof(VolumeBehaviourSettings));
            using (var form = new HybridVolumeForm(this))
                form.ShowDialog(this);
        };
        page.Controls.Add(hybrid);

        // Hotkeys: the seven of SettingsIO, recorded from the keyboard, and the special ones.
        page = NewPage(tabs, "Hotkeys");
        // One button per Hotkey-typed SettingsIO property, keyed by the property name that
        // SaveSettings later uses to write it back.
        foreach (PropertyInfo property in typeof(SettingsIO).GetProperties().Where(p => p.PropertyType == typeof(Hotkey)))
        {
            string name = property.Name;
            page.Controls.Add(new Label { Text = name, AutoSize = true });
            var button = new FlatButton { Name = name, Width = 300 };
            // The recording keeps the stored hotkey's Name and only records into editedHotkeys;
            // each iteration captures its own property, name and button.
            button.Click += (s, e) => StartRecording(button, hk => { hk.Name = ((Hotkey)property.GetValue(null)).Name; editedHotkeys[name] = hk; button.Text = WinApi.HotkeyToString(hk); });
            hotkeyButtons[name] = button;
            page.Controls.Add(button);
            page.SetFlowBreak(button, true);
        }
        BuildSpecialHotkeys();
    }

    private FlowLayoutPanel NewPage(TabControl tabs, string title)
    {
        var tab = new TabPage(title);
        var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.LeftToRight };
        tab.Controls.Add(flow);
        tabs.TabPages.Add(tab);
        return flow;
    }

    private readonly Dictionary<Type, Func<object>> settingOwners = new Dictionary<Type, Func<object>>();

    private VolumeBehaviourSettings SelectedBehaviour()
    {
        return Profiles.GetVolumeBehaviour((OutputDeviceSelector.SelectedItem as DDSoundOuputDeviceEntry)?.ID);
    }

    /// <summary>
    /// One control per setting, of the kind its name and type give, with a label where the
    /// control shows none.
    /// </summary>
    private void AddSettings(Type type, Func<object> owner, params string[] names)
    {
        // One owner per type: a later call for the same type replaces it.
        settingOwners[type] = owner;
        foreach (string name in names)
        {
            Type valueType = SettingType(type, name);
            Control control;
            // Booleans are checked first, so a bool named with a Track prefix still becomes a
            // check box.
            if (valueType == typeof(bool))
                control = new CheckOption { Text = name };
            else if (name.StartsWith("Track"))
                control = new SliderControl { Width = 200, Height = 24 };
            else if (valueType == typeof(string))
                control = new TextBoxPanel { Width = 300 };
            else if (valueType.IsEnum || name.StartsWith("DD") || name == "DeviceRole")
            {
                var combo = new FlatComboBox { Width = 200 };
                if (valueType.IsEnum)
                    combo.Items.AddRange(Enum.GetValues(valueType).Cast<object>().ToArray());
                control = combo;
            }
            else
            {
                // Any other type gets a spinner limited to -100000..100000.
                var spinner = new DecimalSpinner { Width = 100 };
                spinner.SetMinimum(-100000);
                spinner.SetMaximum(100000);
                control = spinner;
            }
            control.Name = name;
            settingControls[name] = control;
            // Check boxes show their name as text, so only the other kinds get a separate label.
            if (!(control is CheckOption))
                page.Controls.Add(new Label { Text = name, AutoSize = true });
            page.Controls.Add(control);
            page.SetFlowBreak(control, true);
        }
    }

    private FlowLayoutPanel RadioGroup(Type type, Func<object> owner, params string[] names)
    {
        // The group is returned rather than added, so the caller places it on the page.
        settingOwners[type] = owner;
        var group = new FlowLayoutPanel { AutoSize = true };
        foreach (string name in names)
        {
            // The control name always starts with Rad once: RadTickSoundOnEachStep stays as it is,
            // while Sharp becomes RadSharp; settingControls keys on the raw name.
            var radio = new FlatRadioButton { Name = "Rad" + name.Replace("Rad", string.Empty), Text = name };
            settingControls[name] = radio;
            group.Controls.Add(radio);
        }
        page.SetFlowBreak(group, true);
        return group;
    }

    private static Type SettingType(Type type, string name)
    {
        // Names with neither a property nor a field, such as the mode radios, are treated as bool.
        return type.GetProperty(name)?.PropertyType ?? type.GetField(name)?.FieldType ?? typeof(bool);
    }

    private static object GetSetting(Type type, object owner, string name)
    {
        // A mode name such as Smooth reads as true only when it is the current
        // VolumeBehaviourMode.
        if (type == typeof(VolumeBehaviourSettings) && Enum.TryParse(name, out VolumeBehaviourMode mode))
            return ((VolumeBehaviourSettings)owner).VolumeBehaviourMode == mode;
        return type.GetProperty(name)?.GetValue(owner) ?? type.GetField(name)?.GetValue(owner);
    }

    private static void SetSetting(Type type, object owner, string name, object value)
    {
        if (type == typeof(VolumeBehaviourSettings) && Enum.TryParse(name, out VolumeBehaviourMode mode))
        {
            // Only the checked radio writes the mode; unchecked ones return unchanged, so the
            // order they are read in does not matter.
            if ((bool)value)
                ((VolumeBehaviourSettings)owner).VolumeBehaviourMode = mode;
            return;
        }
        Type valueType = SettingType(type, name);
        // Spinner values are decimals; for an int field, Convert.ChangeType rounds to even, so 2.5
        // becomes 2 and 3.5 becomes 4.
        if (value is decimal number && valueType != typeof(decimal))
            value = Convert.ChangeType(number, valueType);
        if (type.GetProperty(name) != null)
            type.GetProperty(name).SetValue(owner, value);
        else
            type.GetField(name).SetValue(owner, value);
    }

    /// <summary>
    /// The controls of the settings the type holds; the mode radios stand for VolumeBehaviourMode.
    /// </summary>
    private IEnumerable<KeyValuePair<string, Control>> ControlsOf(Type type)
    {
        // Controls are matched by any public member of the type with the same name, plus the mode
        // radios for VolumeBehaviourSettings.
        return settingControls.Where(p => type.GetMember(p.Key).Length > 0 || type == typeof(VolumeBehaviourSettings) && Enum.IsDefined(typeof(VolumeBehaviourMode), p.Key));
    }

    /// <summary>
    /// Shows the stored values of every setting of the type in its control.
    /// </summary>
    private void LoadSettings(Type type)
    {
        // A null owner getter gives a null owner, which reflection uses for static members.
        object owner = settingOwners[type]?.Invoke();
        foreach (KeyValuePair<string, Control> pair in ControlsOf(type))
        {
            object value = GetSetting(type, owner, pair.Key);
            // A control matching none of these kinds keeps its current value.
            switch (pair.Value)
            {
                case CheckBox check: check.Checked = (bool)value; break;
                case RadioButton radio: radio.Checked = (bool)value; break;
                case SliderControl slider: slider.SetValue(Convert.ToInt32(value)); break;
                case TextBoxPanel text: text.Text = (string)value ?? string.Empty; break;
                case FlatComboBox combo: combo.SelectedItem = value; break;
                case DecimalSpinner spinner: spinner.SetValue(Convert.ToDecimal(value)); break;
            }
        }
    }

    private void ReadSettings(Type type)
    {
        object owner = settingOwners[type]?.Invoke();
        foreach (KeyValuePair<string, Control> pair in ControlsOf(type))
        {
            object value = null;
            switch (pair.Value)
            {
                case CheckBox check: value = check.Checked; break;
                case RadioButton radio: value = radio.Checked; break;
                case SliderControl slider: value = slider.GetValue(); break;
                case TextBoxPanel text: value = text.Text; break;
                case FlatComboBox combo: value = combo.SelectedItem; break;
                case DecimalSpinner spinner: value = spinner.GetCurrentValue(); break;
            }
            // A null value, such as a combo box with nothing selected, leaves the stored setting
            // unchanged.
            if (value != null)
                SetSetting(type, owner, pair.Key, value);
        }
    }

    private static readonly Type[] SettingTypes = { typeof(SettingsIO), typeof(OSDVolumeSettings), typeof(OSDPosition), typeof(OSDMonitor), typeof(VolumeBehaviourSettings) };

    private void LoadSettingsView()
    {
        foreach (Type type in SettingTypes)
            LoadSettings(type);
        OSDVisuals visuals = SettingsIO.OSDVolumeSettings.OSDVisuals;
        osdPanel.LoadVisuals(ref visuals);
        // These run after LoadSettings so they use the check states just loaded.
        osdPanel.SetAppVolumeEnabled(EnableAppVolsCheck.Checked);
        osdPanel.SetSoundSwitchEnabled(EnableSwitchSoundCheck.Checked);
        // Recordings not yet saved are dropped, and the buttons show the stored hotkeys again.
        editedHotkeys.Clear();
        foreach (KeyValuePair<string, FlatButton> pair in hotkeyButtons)
            pair.Value.Text = WinApi.HotkeyToString((Hotkey)typeof(SettingsIO).GetProperty(pair.Key).GetValue(null));
        // The list is edited on copies, so SettingsIO's special hotkeys change only on save.
        editedSpecials = SettingsIO.SpecialHotkeys.Select(CloneSpecial).ToList();
        FillSpecialList();
    }

    public void ShowDeviceBehaviour(string deviceId)
    {
        var item = OutputDeviceSelector.Items.Cast<DDSoundOuputDeviceEntry>().FirstOrDefault(d => d.ID == deviceId);
        // Setting SelectedItem raises SelectedIndexChanged, which calls this method again; the
        // inequality check makes that second call stop here.
        if (item != null && OutputDeviceSelector.SelectedItem != item)
            OutputDeviceSelector.SelectedItem = item;
        LoadSettings(typeof(VolumeBehaviourSettings));
    }

    /// <summary>
    /// Writes every control back into the settings, saves them, hooks the hotkeys again and builds
    /// the OSD anew.
    /// </summary>
    public void SaveSettings()
    {
        foreach (Type type in SettingTypes)
            ReadSettings(type);
        // Called after ReadSettings, so the behaviour values land in the device shown in the
        // selector.
        osdPanel.SaveVisuals(ref SettingsIO.OSDVolumeSettings.OSDVisuals);
        foreach (KeyValuePair<string, Hotkey> pair in editedHotkeys)
            typeof(SettingsIO).GetProperty(pair.Key).SetValue(null, pair.Value);
        editedHotkeys.Clear();
        // Another copy is stored, so later list edits do not reach the saved list before the next
        // save.
        SettingsIO.SpecialHotkeys = editedSpecials.Select(CloneSpecial).ToList();
        SettingsIO.Save();

        Profiles.HookHotkeys();
        Audio.TickSound.LoadTickSound();
        // The old OSD is brought to its hidden state and released before a new one is built from
        // the saved settings.
        Osd.UpdateOsdState(false, true);
        Osd.ReleaseResources();
        BuildOsd();
        // The cap may have changed with the saved behaviour.
        VolumeSlider.SetLimit(GetMaxVolumeLimit());
    }

    #endregion

    #region Hotkey recording and special hotkeys

    /// <summary>
    /// Records keys and mouse buttons while the pointer stays on the button, until nothing is
    /// pressed for a moment; each change goes to the target. The hotkeys are off meanwhile, so
    /// recording a hotkey does not run it.
    /// </summary>
    private void StartRecording(Control button, Action<Hotkey> target)
    {
        // Only one recording runs at a time; any earlier filter is removed first.
        StopRecording();
        // Hotkeys stay off until StopRecording hooks them again.
        Profiles.Deactivate();
        recordTarget = target;
        var recorder = new HotkeyMessageFilter();
        hotkeyRecorder = recorder;
        recorder.AddHandler(hk =>
        {
            if (!button.RectangleToScreen(button.ClientRectangle).Contains(Cursor.Position))
            {
                // The filter list is being walked now, so the filter is taken out afterwards.
                recordTarget = null;
                // The identity check keeps this deferred call from stopping a newer recording
                // started in the meantime.
                BeginInvoke(new Action(() => { if (hotkeyRecorder == recorder) StopRecording(); }));
                return;
            }
            recordTarget?.Invoke(hk);
            // Restarting the timer extends the recording to 1500 ms after this change.
            recordTimer.Stop();
            recordTimer.Start();
        });
        Application.AddMessageFilter(hotkeyRecorder);
        recordTimer.Start();
    }

    private void StopRecording()
    {
        // The timer stops even when no recording is running, which makes this safe to call from
        // the constructor's timer and from closing.
        recordTimer.Stop();
        if (hotkeyRecorder == null)
            return;
        // Disabled before removal so it handles no further messages.
        hotkeyRecorder.IsEnabled = false;
        Application.RemoveMessageFilter(hotkeyRecorder);
        hotkeyRecorder = null;
        recordTarget = null;
        // Undoes the Deactivate from StartRecording.
        Profiles.HookHotkeys();
    }

    private static SpecialHotkey CloneSpecial(SpecialHotkey special)
    {
        // Keys and preset are copied too, so the copy and the original share no editable objects.
        return new SpecialHotkey
        {
            Hotkey = new Hotkey { Name = special.Hotkey.Name, Keys = special.Hotkey.Keys.Select(k => new HotkeyKey { Key = k.Key }).ToList() },
            CkSpcRunPreset = special.CkSpcRunPreset,
            Preset = special.Preset.Clone(),
            CkSpcRunFile = special.CkSpcRunFile,
            TbSpcFile = special.TbSpcFile
        };
    }

    /// <summary>
    /// Null while nothing in the list is selected.
    /// </summary>
    private SpecialHotkey SelectedSpecial => (specialList.SelectedItem as HotkeyListItem)?.Binding;

    private void BuildSpecialHotkeys()
    {
        specialList = new ListBox { Name = "LstSpecialHotkeys", Width = 300, Height = 100 };
        var add = new FlatButton { Name = "BtnAddSpecial", Text = "+", AutoSize = true };
        var remove = new FlatButton { Name = "BtnRemoveSpecial", Text = "-", AutoSize = true };
        var record = new FlatButton { Name = "BtnSpcHotkey", Text = "Hotkey", AutoSize = true };
        var runPreset = new CheckOption { Name = "CkSpcRunPreset", Text = "CkSpcRunPreset" };
        var editPreset = new FlatButton { Name = "BtnSpcPreset", Text = "Preset", AutoSize = true };
        var runFile = new CheckOption { Name = "CkSpcRunFile", Text = "CkSpcRunFile" };
        var file = new TextBoxPanel { Name = "TbSpcFile", Width = 300 };

        // Selecting the new last item raises SelectedIndexChanged, which loads its empty values
        // into the controls.
        add.Click += (s, e) => { editedSpecials.Add(new SpecialHotkey()); FillSpecialList(); specialList.SelectedIndex = specialList.Items.Count - 1; };
        remove.Click += (s, e) => { if (SelectedSpecial != null) { editedSpecials.Remove(SelectedSpecial); FillSpecialList(); } };
        record.Click += (s, e) =>
        {
            SpecialHotkey special = SelectedSpecial;
            if (special != null)
                StartRecording(record, hk => { special.Hotkey.Keys = hk.Keys; specialList.Items[specialList.Items.Cast<HotkeyListItem>().ToList().FindIndex(i => i.Binding == special)] = new HotkeyListItem { Binding = special }; });
        };
        editPreset.Click += (s, e) =>
        {
            SpecialHotkey special = SelectedSpecial;
            if (special == null)
                return;
            using (var form = new PresetEditorForm(this, special.Preset))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    special.Preset = form.EditedPreset;
            }
        };
        specialList.SelectedIndexChanged += (s, e) =>
        {
            // Setting these controls raises their change handlers, which write the same values
            // back into the selected item.
            runPreset.Checked = SelectedSpecial?.CkSpcRunPreset ?? false;
            runFile.Checked = SelectedSpecial?.CkSpcRunFile ?? false;
            file.Text = SelectedSpecial?.TbSpcFile ?? string.Empty;
        };
        runPreset.CheckedChanged += (s, e) => { if (SelectedSpecial != null) SelectedSpecial.CkSpcRunPreset = runPreset.Checked; };
        runFile.CheckedChanged += (s, e) => { if (SelectedSpecial != null) SelectedSpecial.CkSpcRunFile = runFile.Checked; };
        file.AddTextChangedHandler((s, e) => { if (SelectedSpecial != null) SelectedSpecial.TbSpcFile = file.Text; });

        page.Controls.AddRange(new Control[] { specialList, add, remove, record, runPreset, editPreset, runFile, file });
        // The list and the + and - buttons share a row; the editors start on the next one.
        page.SetFlowBreak(remove, true);
    }

    private void FillSpecialList()
    {
        // Clearing the items also clears the selection.
        specialList.Items.Clear();
        foreach (SpecialHotkey special in editedSpecials)
            specialList.Items.Add(new HotkeyListItem { Binding = special });
    }

    #endregion

    #region Update check and closing

    /// <summary>
    /// Tells the user of a newer version the update server knows of; no answer shows nothing.
    /// </summary>
    private async System.Threading.Tasks.Task CheckForUpdate()
    {
        UpdateInfo info = await ApiClient.QueryAsync(Application.ProductName);
        Version own = Assembly.GetExecutingAssembly().GetName().Version;
        decimal ownVersion = decimal.Parse(own.Major + "." + own.Minor + own.Build + own.Revision, CultureInfo.InvariantCulture);
        // No answer, an equal or older version, or a closing window ends the check silently.
        if (info == null || info.version <= ownVersion || IsClosing)
            return;
        // A missing log list is shown as no lines.
        string text = info.version.ToString(CultureInfo.InvariantCulture) + Environment.NewLine + string.Join(Environment.NewLine, info.Logs ?? new List<string>());
        // The link opens only on Yes and only when the server gave one.
        if (MessageBoxHelper.ShowMessage(this, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes && !string.IsNullOrEmpty(info.Url))
            Process.Start(info.Url);
    }

    private void OnClosing(object sender, FormClosingEventArgs e)
    {
        // Set first so a pending update check shows no message box.
        IsClosing = true;
        StopRecording();
        // StopRecording hooks the hotkeys again, so they are unhooked only after it.
        Profiles?.Unhook();
        Osd?.UpdateOsdState(false, true);
        // Saves the stored settings only; values changed in the controls but not yet saved are not
        // read back here.
        SettingsIO.Save();
    }

    #endregion
}
