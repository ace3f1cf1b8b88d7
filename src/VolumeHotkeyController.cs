/*
 * Turns global hotkey presses and releases into audio actions: stepped or repeating master and
 * per-app volume changes, mute toggles, device switching, showing or toggling the OSD, preset
 * hotkeys that can also launch a file, and arrow-key navigation of the OSD session list.
 * HotkeyManager callbacks are marshalled onto the host's thread, where HkHk_Pressed dispatches
 * each press by hotkey Name and HkHk_PressedHelper2 handles each release. In Smooth or Hybrid
 * mode, a press applies one step at once through OnHotkeyDownHold and arms a one-shot timer. That
 * timer's Elapsed handler applies another step and re-arms itself until the release handler or a
 * Stop method sets the matching stop flag. There are three timer pairs: one for the master keys,
 * one for the selected session and one for the master slider during OSD navigation. HookHotkeys
 * must run after settings change so the current set is registered, and Restart performs that.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using MasterVolumeHotkeyController.Models;
using NAudio.CoreAudioApi;
using Timer = System.Timers.Timer;

public sealed class VolumeHotkeyController
{
    /// <summary>
    /// Created in the constructor with both callbacks attached; Unhook detaches and disposes it,
    /// and HookHotkeys repopulates and starts it.
    /// </summary>
    public HotkeyManager HotkeyListener;
    /// <summary>
    /// One-shot repeat timer for holding the master volume-increase hotkey; its Elapsed handler
    /// re-arms it while _holdTimerStop is false. _holdTimerDn is the matching decrease timer.
    /// </summary>
    private Timer _holdTimer;
    private Timer _holdTimerDn;
    /// <summary>
    /// Each stop flag is set before its timer is stopped, so an Elapsed callback already running at
    /// release sees the flag and does not re-arm. OnHotkeyDownHold clears the flag when a hold
    /// starts.
    /// </summary>
    private bool _holdTimerDnStop;
    private bool _holdTimerStop;
    /// <summary>
    /// Repeat timers that raise and lower the volume of the session selected in the OSD list; they
    /// are used while SelectedIndex is 0 or higher.
    /// </summary>
    private Timer _holdTimerSessDn;
    private Timer _holdTimerSessUp;
    private bool _holdTimerSessDnStop;
    private bool _holdTimerSessUpStop;
    /// <summary>
    /// Repeat timers for the master volume when it is adjusted through OSD navigation
    /// (SelectedIndex -1). They are kept apart from _holdTimer, so releasing an arrow key does not
    /// stop a held master hotkey, and the reverse.
    /// </summary>
    private Timer _holdTimerSessWDn;
    private Timer _holdTimerSessWUp;
    private bool _holdTimerSessWDnStop;
    private bool _holdTimerSessWUpStop;
    private readonly VolumeController _mVolManager;
    /// <summary>
    /// Holds the OSD last seen by a navigation key press. The session timers read its
    /// SelectedSession and the release handler reads its SelectedIndex, so it only follows host.Osd
    /// when a navigation key is pressed.
    /// </summary>
    private OsdController CurrentMWindow;
    /// <summary>
    /// Fixed arrow and Enter keys for OSD list navigation; HookHotkeys registers them only when key
    /// scrolling is allowed.
    /// </summary>
    public Hotkey ScrollDownHotkey;
    public Hotkey ScrollLeftHotkey;
    public Hotkey ScrollRightHotkey;
    public Hotkey ScrollUpHotkey;
    public Hotkey ConfirmHotkey;

    public VolumeHotkeyController(VolumeController mVolManager)
    {
        // Dispatch in HkHk_Pressed is by Name, so these keys are handled only where these names
        // equal the HotkeysConstants session-key names.
        ScrollUpHotkey = new Hotkey { Keys = new List<HotkeyKey> { new HotkeyKey { Key = Keys.Up } }, Name = "kSessionKeyUp" };
        ScrollDownHotkey = new Hotkey { Keys = new List<HotkeyKey> { new HotkeyKey { Key = Keys.Down } }, Name = "kSessionKeyDn" };
        ScrollLeftHotkey = new Hotkey { Keys = new List<HotkeyKey> { new HotkeyKey { Key = Keys.Left } }, Name = "kSessionKeyLt" };
        ScrollRightHotkey = new Hotkey { Keys = new List<HotkeyKey> { new HotkeyKey { Key = Keys.Right } }, Name = "kSessionKeyRt" };
        ConfirmHotkey = new Hotkey { Keys = new List<HotkeyKey> { new HotkeyKey { Key = Keys.Enter } }, Name = "kSessionKeyWKn" };

        // All six timers are one-shot (AutoReset false). Each tick does one step and its handler
        // decides whether to start again, which lets Hybrid change the interval after the first
        // repeat. No SynchronizingObject is set, so Elapsed runs on a thread-pool thread, not the
        // host's thread.
        _holdTimer = new Timer();
        _holdTimer.Elapsed += holdTimer_Elapsed;
        _holdTimer.AutoReset = false;
        _holdTimerDn = new Timer();
        _holdTimerDn.Elapsed += holdTimerDn_Elapsed;
        _holdTimerDn.AutoReset = false;

        _holdTimerSessUp = new Timer();
        _holdTimerSessUp.Elapsed += holdTimerSessUp_Elapsed;
        _holdTimerSessUp.AutoReset = false;
        _holdTimerSessDn = new Timer();
        _holdTimerSessDn.Elapsed += holdTimerSessDn_Elapsed;
        _holdTimerSessDn.AutoReset = false;
        _holdTimerSessWUp = new Timer();
        _holdTimerSessWUp.Elapsed += holdTimerSessWUp_Elapsed;
        _holdTimerSessWUp.AutoReset = false;
        _holdTimerSessWDn = new Timer();
        _holdTimerSessWDn.Elapsed += holdTimerSessWDn_Elapsed;
        _holdTimerSessWDn.AutoReset = false;

        _mVolManager = mVolManager;

        // Press and release callbacks go through helpers that Invoke onto the host's thread, so
        // all dispatch and OSD access from these handlers happens there.
        HotkeyListener = new HotkeyManager();
        HotkeyListener.AddPressedHandler(HkHk_PressedHelper);
        HotkeyListener.AddReleasedHandler(HkHk_PressedHelper3);
    }

    /// <summary>
    /// Applies one repeat step for a held master increase. Smooth keeps the interval that
    /// OnHotkeyDownHold set from NbVolumeSmoothInterval; Hybrid switches from the first-repeat
    /// interval to NbVolumeHybridInterval. Example: a first interval of 500 and an interval of 50
    /// give one step 500 ms after the press step, then one step every 50 ms. If the mode becomes
    /// Sharp during a hold, the chain ends because neither branch re-arms.
    /// </summary>
    private void holdTimer_Elapsed(object source, ElapsedEventArgs e)
    {
        _holdTimer.Stop();

        // Behaviour is re-read on every tick, so changes to settings or to the default device take
        // effect during a hold.
        VolumeBehaviourSettings cVb = GetVolumeBehaviour(null);
        if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
        {
            _mVolManager.IncreaseVolume(cVb.NbVolumeSmoothSteps, null, null, false, true);
            // The flag is checked after the step, so a release that arrives during the step still
            // prevents the next one.
            if (!_holdTimerStop)
            {
                _holdTimer.Start();
            }
        }
        else if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
        {
            _mVolManager.IncreaseVolume(cVb.NbVolumeHybridSteps, null, null, false, true);
            if (!_holdTimerStop)
            {
                _holdTimer.Interval = (double)cVb.NbVolumeHybridInterval;
                _holdTimer.Start();
            }
        }
    }

    /// <summary>
    /// Decrease counterpart of holdTimer_Elapsed, with the same Smooth and Hybrid interval
    /// handling; _holdTimerDnStop ends it.
    /// </summary>
    private void holdTimerDn_Elapsed(object source, ElapsedEventArgs e)
    {
        _holdTimerDn.Stop();

        VolumeBehaviourSettings cVb = GetVolumeBehaviour(null);
        if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
        {
            _mVolManager.DecreaseVolume(cVb.NbVolumeSmoothSteps, null, null, false, true);
            if (!_holdTimerDnStop)
            {
                _holdTimerDn.Start();
            }
        }
        else if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
        {
            _mVolManager.DecreaseVolume(cVb.NbVolumeHybridSteps, null, null, false, true);
            if (!_holdTimerDnStop)
            {
                _holdTimerDn.Interval = (double)cVb.NbVolumeHybridInterval;
                _holdTimerDn.Start();
            }
        }
    }

    /// <summary>
    /// Repeat step for the selected session. The session is read from CurrentMWindow on each tick,
    /// so moving the selection during a hold changes which session the next step affects; with no
    /// OSD a null session is passed.
    /// </summary>
    private void holdTimerSessUp_Elapsed(object source, ElapsedEventArgs e)
    {
        _holdTimerSessUp.Stop();

        VolumeBehaviourSettings cVb = GetVolumeBehaviour(null);
        if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
        {
            _mVolManager.IncreaseVolume(cVb.NbVolumeSmoothSteps, CurrentMWindow?.SelectedSession, null, false, true);
            if (!_holdTimerSessUpStop)
            {
                _holdTimerSessUp.Start();
            }
        }
        else if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
        {
            _mVolManager.IncreaseVolume(cVb.NbVolumeHybridSteps, CurrentMWindow?.SelectedSession, null, false, true);
            if (!_holdTimerSessUpStop)
            {
                _holdTimerSessUp.Interval = (double)cVb.NbVolumeHybridInterval;
                _holdTimerSessUp.Start();
            }
        }
    }

    /// <summary>
    /// Decrease counterpart of holdTimerSessUp_Elapsed; it reads the selection afresh on each tick
    /// and stops once _holdTimerSessDnStop is set.
    /// </summary>
    private void holdTimerSessDn_Elapsed(object source, ElapsedEventArgs e)
    {
        _holdTimerSessDn.Stop();

        VolumeBehaviourSettings cVb = GetVolumeBehaviour(null);
        if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
        {
            _mVolManager.DecreaseVolume(cVb.NbVolumeSmoothSteps, CurrentMWindow?.SelectedSession, null, false, true);
            if (!_holdTimerSessDnStop)
            {
                _holdTimerSessDn.Start();
            }
        }
        else if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
        {
            _mVolManager.DecreaseVolume(cVb.NbVolumeHybridSteps, CurrentMWindow?.SelectedSession, null, false, true);
            if (!_holdTimerSessDnStop)
            {
                _holdTimerSessDn.Interval = (double)cVb.NbVolumeHybridInterval;
                _holdTimerSessDn.Start();
            }
        }
    }

    public void Unhook()
    {
        if (HotkeyListener != null)
        {
            HotkeyListener.RemovePressedHandler(HkHk_PressedHelper);
            HotkeyListener.RemoveReleasedHandler(HkHk_PressedHelper3);
            HotkeyListener.Dispose();
        }
    }

    /// <summary>
    /// Rebuilds registration from current settings. The listener is stopped and cleared first, so
    /// hotkeys removed from settings stop firing. Then everything is registered and Start resumes
    /// listening.
    /// </summary>
    public void HookHotkeys()
    {
        if (HotkeyListener != null)
        {
            HotkeyListener.Stop();
            HotkeyListener.ClearHotkeys();

            HotkeyListener.RegisterHotkey(SettingsIO.HkVolumeIncrease);
            HotkeyListener.RegisterHotkey(SettingsIO.HkVolumeDecrease);
            HotkeyListener.RegisterHotkey(SettingsIO.HkVolumeMute);
            HotkeyListener.RegisterHotkey(SettingsIO.HkSwitchDevice);
            HotkeyListener.RegisterHotkey(SettingsIO.HkShowOSD);
            HotkeyListener.RegisterHotkey(SettingsIO.HkToggleOSD);
            HotkeyListener.RegisterHotkey(SettingsIO.HkWinVolumeMixer);

            // Arrow and Enter keys are registered only when OSD key scrolling is enabled;
            // HkHk_Pressed checks further conditions at press time.
            if (SettingsIO.OSDVolumeSettings.OSDVCkAppVolAllowKeyScroll)
            {
                HotkeyListener.RegisterHotkey(ScrollUpHotkey);
                HotkeyListener.RegisterHotkey(ScrollDownHotkey);
                HotkeyListener.RegisterHotkey(ScrollLeftHotkey);
                HotkeyListener.RegisterHotkey(ScrollRightHotkey);
                HotkeyListener.RegisterHotkey(ConfirmHotkey);
            }

            // Several special hotkeys can share one key combination. GroupBy keeps one per
            // distinct Hotkey, by its equality, so each combination is registered once;
            // HkHk_Pressed still runs every special whose Hotkey equals the pressed one.
            foreach (SpecialHotkey hek in SettingsIO.SpecialHotkeys.GroupBy(hk => hk.Hotkey).Select(grp => grp.FirstOrDefault()))
            {
                HotkeyListener.RegisterHotkey(hek.Hotkey);
            }

            HotkeyListener.Start();
        }
    }

    /// <summary>
    /// Runs on the host's thread for every registered key press. The sections are independent ifs
    /// checked in order, so one press can match several; only the first navigation press returns
    /// early. forceOsdShow records whether a device switch or an OSD key should show the OSD at the
    /// end.
    /// </summary>
    private void HkHk_Pressed(Hotkey keyPressed)
    {
        bool forceOsdShow = false;

        // Master Volume hotkeys

        if (keyPressed.Name == HotkeysConstants.KHkVolumeIncrease || keyPressed.Name == HotkeysConstants.KHkVolumeDecrease)
        {
            // maxVolCap is the current master level as a fraction (MasterVolume()/100, so 80
            // becomes 0.8). It stays 0 when no default device is known. OnHotkeyDownHold uses it
            // only to decide whether a repeat timer starts.
            decimal? maxVolCap = 0;
            if (_mVolManager.Devices.Count > 0 && !string.IsNullOrEmpty(_mVolManager.DefaultDeviceId) && _mVolManager.Devices.ContainsKey(_mVolManager.DefaultDeviceId))
            {
                maxVolCap = _mVolManager.MasterVolume() / 100;
            }
            // These are two calls with at most one flag true: the first handles increase and the
            // second decrease. A press of either key runs one branch, and the other call does
            // nothing.
            OnHotkeyDownHold(keyPressed.Name == HotkeysConstants.KHkVolumeIncrease, false, ref _holdTimer, ref _holdTimerDn, ref _holdTimerStop , ref _holdTimerDnStop, ref maxVolCap);
            OnHotkeyDownHold(false, keyPressed.Name == HotkeysConstants.KHkVolumeDecrease, ref _holdTimer, ref _holdTimerDn, ref _holdTimerStop, ref _holdTimerDnStop, ref maxVolCap);
        }

        if (keyPressed.Name == HotkeysConstants.KHkVolumeMute)
        {
            _mVolManager.ToggleMute();
        }

        // Session volume

        if (SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD && SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols && SettingsIO.OSDVolumeSettings.OSDVCkAppVolAllowKeyScroll &&
        (!SettingsIO.OSDVolumeSettings.OSDVCkAppVolKeysEnableOnFullscreen || (SettingsIO.OSDVolumeSettings.OSDVCkAppVolKeysEnableOnFullscreen  && WinApi.IsForegroundFullScreen())))
        {
            // Any of the five navigation keys can open the list; which key was pressed matters
            // only once scroll mode is active.
            if (keyPressed.Name == HotkeysConstants.KHkSessionKeyUp || keyPressed.Name == HotkeysConstants.KHkSessionKeyDn ||
                keyPressed.Name == HotkeysConstants.KHkSessionKeyLt || keyPressed.Name == HotkeysConstants.KHkSessionKeyRt || keyPressed.Name == HotkeysConstants.KHkSessionKeyWKn)
            {
                // Refreshed on each navigation press, so the timers and the release handler use
                // the current OSD.
                CurrentMWindow = _mVolManager.host.Osd;
                if (CurrentMWindow != null)
                {

                    // Session List Navigation

                    if (!CurrentMWindow.IsOsdHidden() && !CurrentMWindow.KeyScrollActive)
                    {
                        // Show session list

                        CurrentMWindow.KeyScrollActive = true;
                        // The first navigation key on a visible OSD only enters scroll mode and
                        // chooses the starting selection; it does not move the selection or change
                        // volume.
                        bool showNotif = false;

                        OsdVolumeSlider masterTrack = CurrentMWindow.MasterTrack;
                        // A locked master slider forces the selection back to master (-1), and the
                        // active-session search below is skipped.
                        if (masterTrack != null && masterTrack.GetLocked() && CurrentMWindow.SelectedIndex != -1)
                        {
                            CurrentMWindow.RefreshHotkeyState();
                            CurrentMWindow.SelectedIndex = -1;
                            CurrentMWindow.ScrollOffset = 0;
                            showNotif = true;
                        }

                        if (!showNotif)
                        {
                            // Otherwise the first active app track is selected. The loop finds the
                            // first active index with its session id, because selection is by
                            // index. Example: if that track is third, SelectedIndex and
                            // ScrollOffset both become 2. An existing matching selection is left
                            // unchanged.
                            OsdVolumeSlider match = CurrentMWindow.AppTracks.Values.FirstOrDefault(e => e.isActive);
                            if (match != null)
                            {
                                for (int i = 0; i < CurrentMWindow.AppTracks.Count; i++)
                                {
                                    KeyValuePair<string, OsdVolumeSlider> pair = CurrentMWindow.AppTracks.ElementAt(i);
                                    if (pair.Value.isActive && pair.Value.appSession.GetSessionId() == match.appSession.GetSessionId() && CurrentMWindow.SelectedIndex != i)
                                    {
                                        CurrentMWindow.RefreshHotkeyState();
                                        CurrentMWindow.SelectedIndex = i;
                                        CurrentMWindow.ScrollOffset = i;
                                        break;
                                    }
                                }
                            }
                        }

                        // Returns, so the opening key press has no other effect; the special, OSD
                        // and mixer checks below are skipped too.
                        MVControlSessionNavigationKeysHandled(ref CurrentMWindow);
                        return;

                    }
                    // With scroll mode active, Up and Down move the selection and then fall
                    // through to the selection checks. Left and Right adjust volume, and Enter
                    // toggles mute.
                    if (!CurrentMWindow.IsOsdHidden() && CurrentMWindow.KeyScrollActive) // Session list Nav already open
                    {
                        if (keyPressed.Name == HotkeysConstants.KHkSessionKeyUp)
                        {
                            // Any running hold is stopped before moving, so a held Left or Right
                            // does not carry on against the newly selected row.
                            StopAllTimers();
                            CurrentMWindow.MoveUp(true);
                        } 
                        else if  (keyPressed.Name == HotkeysConstants.KHkSessionKeyDn)
                        {
                            StopAllTimers();
                            CurrentMWindow.MoveDown(true);
                        }

                        // Index 0 and above is an app session, and -1 is the master slider; other
                        // negative values do nothing here.
                        if (CurrentMWindow.SelectedIndex >= 0) // Session/App selected
                        {
                            if (CurrentMWindow.SelectedSession != null && CurrentMWindow.SelectedSession.GetVolumeControl() != null)
                            {
                                // Session volume is a 0–1 scalar, so the hold check in
                                // OnHotkeyDownHold compares it with 1 for increase and with 0 for
                                // decrease. No max-volume cap applies, because a session is
                                // passed.
                                decimal? vol = (decimal)CurrentMWindow.SelectedSession.GetVolumeControl().Volume;

                                // Session slider change

                                OnHotkeyDownHold(keyPressed.Name == HotkeysConstants.KHkSessionKeyRt, false, ref _holdTimerSessUp, ref _holdTimerSessDn, ref _holdTimerSessUpStop, 
                                    ref _holdTimerSessDnStop, ref vol, CurrentMWindow.SelectedSession);
                                OnHotkeyDownHold(false, keyPressed.Name == HotkeysConstants.KHkSessionKeyLt, ref _holdTimerSessUp, ref _holdTimerSessDn, ref _holdTimerSessUpStop, 
                                    ref _holdTimerSessDnStop, ref vol, CurrentMWindow.SelectedSession);

                                // Mute session toggle

                                if (keyPressed.Name == HotkeysConstants.KHkSessionKeyWKn)
                                {
                                    // Mute is read from the session first, so the call inverts it.
                                    bool setMute = !(CurrentMWindow.SelectedSession.GetVolumeControl().Mute);
                                    _mVolManager.SetMute(setMute, true, CurrentMWindow.SelectedSession, null);
                                }
                            }
                        } 
                        else if (CurrentMWindow.SelectedIndex == -1) // Master Volume selected
                        {
                            // Master volume slider change

                            decimal? maxVolCap = 0;
                            // Master adjustment during navigation uses the SessW timers and passes
                            // no session, so the max-volume cap applies as it does for the master
                            // hotkeys.
                            if (_mVolManager.Devices.Count > 0 && !string.IsNullOrEmpty(_mVolManager.DefaultDeviceId) && _mVolManager.Devices.ContainsKey(_mVolManager.DefaultDeviceId))
                            {
                                maxVolCap = _mVolManager.MasterVolume() / 100;
                            }

                            // Right raises and Left lowers the level; for Enter, Up and Down both
                            // calls get false and do nothing.
                            OnHotkeyDownHold(keyPressed.Name == HotkeysConstants.KHkSessionKeyRt, false, ref _holdTimerSessWUp, ref _holdTimerSessWDn, 
                                ref _holdTimerSessWUpStop, ref _holdTimerSessWDnStop, ref maxVolCap);
                            OnHotkeyDownHold(false, keyPressed.Name == HotkeysConstants.KHkSessionKeyLt, ref _holdTimerSessWUp, ref _holdTimerSessWDn, 
                                ref _holdTimerSessWUpStop, ref _holdTimerSessWDnStop, ref maxVolCap);

                            // Master mute toggle

                            if (keyPressed.Name == HotkeysConstants.KHkSessionKeyWKn)
                            {
                                _mVolManager.ToggleMute();
                            }
                        }
                        // Keeps the scroll offset on the selected row after a move.
                        CurrentMWindow.ScrollOffset = CurrentMWindow.SelectedIndex;
                    }

                    // Rebuilds and reshows the OSD after any navigation key while scroll mode is
                    // active. When the OSD is hidden, the two branches above are skipped, but this
                    // still shows the OSD if scroll mode was left set.
                    MVControlSessionNavigationKeysHandled(ref CurrentMWindow);
                }
            }
        }

        // Special Hotkeys

        if (keyPressed.Name == StringLookup.LookupString(-1523885754))
        {
            forceOsdShow = false;
            // targetDevId starts as the default device and is replaced when a preset switches
            // device. Later specials in the same loop that do not switch then apply their settings
            // to the newly chosen device.
            string targetDevId = _mVolManager.DefaultDeviceId;
            // Runs every special whose Hotkey equals the pressed one, in settings order, even
            // though only one copy was registered.
            foreach (SpecialHotkey special in SettingsIO.SpecialHotkeys.Where(hk => hk.Hotkey.Equals(keyPressed)))
            {
                if (special.CkSpcRunPreset)
                {
                    // Without a device switch, the preset applies to targetDevId; when there is no
                    // default device id, nothing is applied.
                    if (special.Preset.CkSwitchDevice == false && !string.IsNullOrEmpty(targetDevId))
                    {
                        // Apply audio settings (master volume + master mute) to current device

                        if (special.Preset.CkChangeMasterVol)
                        {
                            // The preset level is a percentage: 50 becomes 0.5.
                            _mVolManager.SetVolumeLevel(PresetLevel(special.Preset) / 100, targetDevId);
                        }
                        if (special.Preset.CkChangeMasterMute)
                        {
                            _mVolManager.SetDeviceMute(special.Preset.RadMasterVolMute, targetDevId);
                        }
                    }
                    // For a device switch, the fade rule is refreshed, the device is made the
                    // default and the OSD is forced to show at the end.
                    if (special.Preset.CkSwitchDevice && !string.IsNullOrEmpty(special.Preset.SwitchToDeviceId))
                    {
                        // Switch to specific audio device + Apply audio settings 

                        UpdateOsdForeground();
                        _mVolManager.host.SetDefaultAudioDevice(special.Preset.SwitchToDeviceId, true);
                        forceOsdShow = true;

                        targetDevId = special.Preset.SwitchToDeviceId;
                        List<string> avDevIds = _mVolManager.GetActiveDevices().Select(d => d.ID).ToList();

                        // Settings are applied only to a device that is both known to the manager
                        // and currently active; otherwise only the switch happens.
                        if (_mVolManager.Devices.Count > 0 && _mVolManager.Devices.ContainsKey(special.Preset.SwitchToDeviceId) && avDevIds.Contains(special.Preset.SwitchToDeviceId))
                        {
                            // The cached master level is set from the device's scalar, scaled to
                            // percent (0.42 becomes 42), so a relative preset in PresetLevel
                            // starts from the new device's level.
                            _mVolManager.MasterVolume((decimal)(_mVolManager?.Devices[special.Preset.SwitchToDeviceId]?.AudioEndpointVolume?.MasterVolumeLevelScalar).Value * 100);

                            if (special.Preset.CkChangeMasterVol)
                            {
                                _mVolManager.SetVolumeLevel(PresetLevel(special.Preset) / 100, special.Preset.SwitchToDeviceId);
                            }
                            if (special.Preset.CkChangeMasterMute)
                            {
                                _mVolManager.SetDeviceMute(special.Preset.RadMasterVolMute, special.Preset.SwitchToDeviceId);
                            }
                        }
                    }
                }

                // The file launch runs after any preset of the same special.
                if (special.CkSpcRunFile)
                {
                    // Run an Application

                    try
                    {
                        // GetFullPath resolves a relative path against the process's current
                        // directory. A failed start or a bad path is logged, and the loop
                        // continues with the next special.
                        Process.Start(Path.GetFullPath(special.TbSpcFile));
                    }
                    catch (Exception ex)
                    {
                        AppLauncher.LogException(ex);
                    }
                }
            }
        }

        // Cycles to the next device, refreshing the fade rule first so it follows the current
        // full-screen setting.
        if (keyPressed.Name == HotkeysConstants.KHkSwitchDevice)
        {
            UpdateOsdForeground();
            _mVolManager.host.SetDefaultAudioDevice(_mVolManager.host.GetNextDeviceId(), false);
        }

        // Show OSD

        if (keyPressed.Name == HotkeysConstants.KHkToggleOSD || keyPressed.Name == HotkeysConstants.KHkShowOSD)
        {
            // OSD keys are ignored entirely while the OSD is disabled.
            if (SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD)
            {
                UpdateOsdForeground();

                OsdController mWindow = _mVolManager.host?.Osd;
                if (mWindow != null)
                {
                    // The OSD is shown unless hide-on-fullscreen is on and the foreground window
                    // is full screen; in that case the held-key flags are cleared instead.
                    if (!SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen || (SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen && !WinApi.IsForegroundFullScreen()))
                    {
                        forceOsdShow = true;

                        // Toggle re-enables the switch sound for this press. When app volumes or
                        // the switch sound are off, SwitchMasterVolApp is called here with true,
                        // in addition to the forced call below.
                        if (keyPressed.Name == HotkeysConstants.KHkToggleOSD)
                        {
                            if (mWindow.Overlay != null)
                            {
                                mWindow.Overlay.CkSkipSwitchSound = false;
                            }
                            if (!SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols || !SettingsIO.OSDVolumeSettings.OSDVCkEnableSwitchSound)
                            {
                                _mVolManager.host.SwitchMasterVolApp(ref mWindow, true);
                            }
                        }

                        // These flags stay set while the key is held; HkHk_PressedHelper2 clears
                        // them on release.
                        if (mWindow.Overlay != null)
                        {
                            // Dynamic hotkeys
                            if (keyPressed.Name ==   HotkeysConstants.KHkToggleOSD) mWindow.Overlay.IsPaused = true;
                            if (keyPressed.Name == HotkeysConstants.KHkShowOSD) mWindow.Overlay.IsSuspended = true;
                        }

                    }
                    else
                    {
                        if (mWindow.Overlay != null)
                        {
                            // Reset dynamic hotkeys
                            if (keyPressed.Name == HotkeysConstants.KHkToggleOSD) mWindow.Overlay.IsPaused = false;
                            if (keyPressed.Name == HotkeysConstants.KHkShowOSD) mWindow.Overlay.IsSuspended = false;
                        }
                    }
                }
            }
        }

        // Show OSD on specific condition

        if (forceOsdShow && SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD)
        {
            // Runs after all sections, so a press that both switches device and shows the OSD
            // leads to a single SwitchMasterVolApp call here.
            OsdController notifWindow = _mVolManager?.host?.Osd;
            if (notifWindow != null)
            {
                UpdateOsdForeground();

                _mVolManager?.host?.SwitchMasterVolApp(ref notifWindow);
            }
        }

        // Does not depend on any OSD setting.
        if (keyPressed.Name == HotkeysConstants.KHkWinVolumeMixer)
        {
            TrayUpdater.OpenVolumeMixer();
        }
    }

    /// <summary>
    /// The level a preset applies, in percent: its value, or the current level raised or lowered
    /// by it.
    /// </summary>
    private decimal PresetLevel(Preset preset)
    {
        // Example: with the current level at 30 and a preset of 20, Increase gives 50 and Decrease
        // gives 10; any other mode returns 20.
        if (preset.MasterVolumeMode == MasterVolumeMode.Increase)
            return _mVolManager.MasterVolume() + preset.MasterVolume;
        if (preset.MasterVolumeMode == MasterVolumeMode.Decrease)
            return _mVolManager.MasterVolume() - preset.MasterVolume;
        return preset.MasterVolume;
    }

    /// <summary>
    /// Fading is allowed unless hide-on-fullscreen is on and a full-screen window is in front. This
    /// runs before each path that may show the OSD.
    /// </summary>
    private void UpdateOsdForeground()
    {
        if (_mVolManager.host.Osd != null && _mVolManager.host.Osd.Overlay != null)
        {
            _mVolManager.host.Osd.Overlay.AllowFade = !SettingsIO.OSDVolumeSettings.OSDVCkHideOnOtherFullscreen || !WinApi.IsForegroundFullScreen();
        }
    }

    /// <summary>
    /// Invoke is synchronous, so the listener's callback waits until HkHk_Pressed finishes on the
    /// host's thread.
    /// </summary>
    private void HkHk_PressedHelper(Hotkey keyPressed)
    {
        _mVolManager.host.Invoke(new MethodInvoker(() => HkHk_Pressed(keyPressed)));
    }

    /// <summary>
    /// The press tick plays only when conditional ticks and the on-press option are both on; it is
    /// called at the start of each Smooth or Hybrid hold.
    /// </summary>
    private void UpdateForcedOsdTick()
    {
        if (SettingsIO.RadTickSoundOnCondition && SettingsIO.CkTickSoundOnPressed)
        {
            _mVolManager.TickSound?.PlayTick(null);
        }
    }

    /// <summary>
    /// Release counterpart, played when a Smooth or Hybrid hold ends.
    /// </summary>
    private void UpdateForcedOsdTickRelease()
    {
        if (SettingsIO.RadTickSoundOnCondition && SettingsIO.CkTickSoundOnRelease)
        {
            _mVolManager.TickSound?.PlayTick(null);
        }
    }

    /// <summary>
    /// The lookup key is the DefaultDevice title, unless a non-empty deviceId is given. Unknown
    /// keys fall back to the first entry. VolumeBehaviours must hold at least one entry, because
    /// callers use the result without a null check.
    /// </summary>
    public VolumeBehaviourSettings GetVolumeBehaviour(string deviceId)
    {
        VolumeBehaviourSettings volBe = null;

        // Every caller in this class passes null, so behaviour is chosen by the default device and
        // re-read on each step.
        string targetedId = _mVolManager?.host?.DefaultDevice?.GetTitle();
        if (!string.IsNullOrEmpty(deviceId))
        {
            targetedId = deviceId;
        }

        // targetedId is null when there is no host or default device; in that case the first entry
        // is used, as for an unknown key.
        if (targetedId != null && SettingsIO.VolumeBehaviours.ContainsKey(targetedId))
        {
            volBe = SettingsIO.VolumeBehaviours[targetedId];
        }
        else
        {
            volBe = SettingsIO.VolumeBehaviours.Values.FirstOrDefault();
        }

        return volBe;
    }

    /// <summary>
    /// Starts a volume change for one key press; upPressed wins if both flags are true. Sharp
    /// applies NbVolumeSharpSteps once and arms no timer. Smooth and Hybrid stop and flag the
    /// opposite timer, play the press tick, apply one step and arm the same-direction timer with
    /// the first interval. The ref timers and flags let this one method drive the master, session
    /// and navigation pairs.
    /// </summary>
    private void OnHotkeyDownHold(
        bool upPressed, 
        bool downPressed,
        ref Timer timerUp, 
        ref Timer timerDn, 
        ref bool stopTimerUp, 
        ref bool stopTimerDn, 
        ref decimal? maxVolCap,
        AudioSessionInfo currApp = null)
    {
        VolumeBehaviourSettings volBe = GetVolumeBehaviour(null);

        if (upPressed)
        {
            // maxVol is the upper limit for starting an increase hold. It is 1 (full scale), or
            // NbCapMaxVol/100 for master volume when capping is on; a cap of 75 gives 0.75.
            decimal maxVol = 1;
            if (volBe != null && volBe.CkCapMaxVol && currApp == null)
            {
                maxVol = volBe.NbCapMaxVol / 100;
            }
            if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Sharp)
            {
                _mVolManager.IncreaseVolume(volBe.NbVolumeSharpSteps, currApp, null, false, true);
            }
            else if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
            {
                // The flag is set before Stop, so an opposite-direction tick already in progress
                // does not re-arm.
                stopTimerDn = true;
                timerDn.Stop();

                UpdateForcedOsdTick();

                _mVolManager.IncreaseVolume(volBe.NbVolumeSmoothSteps, currApp, null, false, true);

                // The step above is always applied; only the repeat is skipped when the level read
                // before the step is at or above maxVol. Example: master at 80 (maxVolCap 0.8)
                // with a cap of 75 still steps once but starts no timer.
                if (maxVolCap.HasValue && maxVolCap.Value < maxVol)
                {
                    timerUp.Interval = (double)volBe.NbVolumeSmoothInterval;
                    stopTimerUp = false;
                    timerUp.Start();
                }

            } 
            else if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
            {
                stopTimerDn = true;
                timerDn.Stop();

                UpdateForcedOsdTick();

                // Hybrid's first step and first delay come from the First settings; the Elapsed
                // handlers then switch to the regular Hybrid step and interval.
                _mVolManager.IncreaseVolume(volBe.NbVolumeHybridFirstSteps, currApp, null, false, true);

                if (maxVolCap.HasValue && maxVolCap.Value < maxVol)
                {
                    timerUp.Interval = (double)volBe.NbVolumeHybridFirstInterval;
                    stopTimerUp = false;
                    timerUp.Start();
                }
            }

        }
        else if (downPressed)
        {
            // Decrease mirrors increase but has no max-volume cap; the lower limit for a hold is
            // 0.
            if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Sharp)
            {
                _mVolManager.DecreaseVolume(volBe.NbVolumeSharpSteps, currApp, null, false, true);
            }
            else if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
            {
                stopTimerUp = true;
                timerUp.Stop();

                UpdateForcedOsdTick();

                _mVolManager.DecreaseVolume(volBe.NbVolumeSmoothSteps, currApp, null, false, true);

                // A decrease hold starts only when the level read before the step is above 0. With
                // no default device maxVolCap is 0, so a master decrease then steps once without
                // repeating.
                if (maxVolCap.HasValue && maxVolCap.Value > 0)
                {
                    timerDn.Interval = (double)volBe.NbVolumeSmoothInterval;
                    stopTimerDn = false;
                    timerDn.Start();
                }

            }
            else if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
            {
                stopTimerUp = true;
                timerUp.Stop();

                UpdateForcedOsdTick();

                _mVolManager.DecreaseVolume(volBe.NbVolumeHybridFirstSteps, currApp, null, false, true);

                if (maxVolCap.HasValue && maxVolCap.Value > 0)
                {
                    timerDn.Interval = (double)volBe.NbVolumeHybridFirstInterval;
                    stopTimerDn = false;
                    timerDn.Start();
                }
            }
        }
    }

    /// <summary>
    /// Reshows the OSD only when scroll mode is active and RebuildTracks returns true; Show
    /// receives a tuple of the rounded master percent and the mute state.
    /// </summary>
    private void MVControlSessionNavigationKeysHandled(ref OsdController notifier)
    {
        if (notifier.KeyScrollActive && notifier.RebuildTracks())
        {
            notifier.Show((object)(WinApi.RoundToInt(_mVolManager.MasterVolume()), _mVolManager.IsMuted()), true, false, false);
        }
    }

    /// <summary>
    /// Master-volume repeat step during OSD navigation. It uses the same logic as holdTimer_Elapsed
    /// but is stopped by _holdTimerSessWUpStop, which the Right-key release sets.
    /// </summary>
    private void holdTimerSessWUp_Elapsed(object sender, ElapsedEventArgs e)
    {
        _holdTimerSessWUp.Stop();

        VolumeBehaviourSettings cVb = GetVolumeBehaviour(null);
        if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
        {
            _mVolManager.IncreaseVolume(cVb.NbVolumeSmoothSteps, null, null, false, true);
            if (!_holdTimerSessWUpStop)
            {
                _holdTimerSessWUp.Start();
            }
        }
        else if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
        {
            _mVolManager.IncreaseVolume(cVb.NbVolumeHybridSteps, null, null, false, true);
            if (!_holdTimerSessWUpStop)
            {
                _holdTimerSessWUp.Interval = (double)cVb.NbVolumeHybridInterval;
                _holdTimerSessWUp.Start();
            }
        }
    }

    /// <summary>
    /// Decrease counterpart, stopped by _holdTimerSessWDnStop when the Left key is released.
    /// </summary>
    private void holdTimerSessWDn_Elapsed(object sender, ElapsedEventArgs e)
    {
        _holdTimerSessWDn.Stop();

        VolumeBehaviourSettings cVb = GetVolumeBehaviour(null);
        if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Smooth)
        {
            _mVolManager.DecreaseVolume(cVb.NbVolumeSmoothSteps, null, null, false, true);
            if (!_holdTimerSessWDnStop)
            {
                _holdTimerSessWDn.Start();
            }
        }
        else if (cVb.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
        {
            _mVolManager.DecreaseVolume(cVb.NbVolumeHybridSteps, null, null, false, true);
            if (!_holdTimerSessWDnStop)
            {
                _holdTimerSessWDn.Interval = (double)cVb.NbVolumeHybridInterval;
                _holdTimerSessWDn.Start();
            }
        }
    }

    /// <summary>
    /// Release handler, run on the host's thread. A Smooth or Hybrid hold ends when its stop flag
    /// is set and its timer stopped, followed by the release tick. Sharp arms no timer, so these
    /// releases do nothing there. For Right and Left, the current selection decides which timer
    /// pair is stopped.
    /// </summary>
    private void HkHk_PressedHelper2(Hotkey keyPressed)
    {
        VolumeBehaviourSettings volBe = GetVolumeBehaviour(null);

        if (keyPressed.Name == HotkeysConstants.KHkVolumeIncrease)
        {
            if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Smooth || volBe.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
            {
                _holdTimerStop = true;
                _holdTimer.Stop();

                UpdateForcedOsdTickRelease();
            }
        }

        if (keyPressed.Name == HotkeysConstants.KHkVolumeDecrease)
        {
            if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Smooth || volBe.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
            {
                _holdTimerDnStop = true;
                _holdTimerDn.Stop();

                UpdateForcedOsdTickRelease();
            }
        }

        // When OSD Allow session navigation
        bool sessionVolOsdActive = CurrentMWindow != null && !CurrentMWindow.IsOsdHidden();
        // The fullscreen-only condition is not part of this check, so a release stops a navigation
        // hold even if the foreground window changed since the press.
        if (SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD && SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols && SettingsIO.OSDVolumeSettings.OSDVCkAppVolAllowKeyScroll)
        {
            // When OSD Allow session volume hold adjustment

            if (keyPressed.Name == HotkeysConstants.KHkSessionKeyRt)
            {
                if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Smooth || volBe.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
                {
                    if (CurrentMWindow != null)
                    {
                        // SelectedIndex chooses between the session timer and the master
                        // navigation timer, matching the pair the press started.
                        if (CurrentMWindow.SelectedIndex >= 0)
                        {
                            _holdTimerSessUpStop = true;
                            _holdTimerSessUp.Stop();

                            // The release tick plays only while the OSD is visible; the timer
                            // stops either way.
                            if (sessionVolOsdActive)
                            {
                                UpdateForcedOsdTickRelease();
                            }
                        }
                        else if (CurrentMWindow.SelectedIndex == -1)
                        {
                            _holdTimerSessWUpStop = true;
                            _holdTimerSessWUp.Stop();

                            if (sessionVolOsdActive)
                            {
                                UpdateForcedOsdTickRelease();
                            }
                        }
                    }
                }
            }
            if (keyPressed.Name == HotkeysConstants.KHkSessionKeyLt)
            {
                if (volBe.VolumeBehaviourMode == VolumeBehaviourMode.Smooth || volBe.VolumeBehaviourMode == VolumeBehaviourMode.Hybrid)
                {
                    if (CurrentMWindow != null)
                    {
                        if (CurrentMWindow.SelectedIndex >= 0)
                        {
                            _holdTimerSessDnStop = true;
                            _holdTimerSessDn.Stop();

                            if (sessionVolOsdActive)
                            {
                                UpdateForcedOsdTickRelease();
                            }
                        }
                        else if (CurrentMWindow.SelectedIndex == -1)
                        {
                            _holdTimerSessWDnStop = true;
                            _holdTimerSessWDn.Stop();

                            if (sessionVolOsdActive)
                            {
                                UpdateForcedOsdTickRelease();
                            }
                        }
                    }
                }
            }
        }

        // Clears the flags set on press; for Toggle, the switch sound is skipped again until the
        // next press. SetOsdData is then called with this controller as sender.
        if (keyPressed.Name == HotkeysConstants.KHkShowOSD || keyPressed.Name == HotkeysConstants.KHkToggleOSD)
        {
            if (SettingsIO.OSDVolumeSettings.OSDVCkEnableOSD)
            {
                OsdController notifier = _mVolManager.host?.Osd;
                if (notifier != null && notifier.Overlay != null)
                {
                    if (keyPressed.Name == HotkeysConstants.KHkToggleOSD)
                    {
                        notifier.Overlay.CkSkipSwitchSound = true;
                        notifier.Overlay.IsPaused = false;
                    }

                    if (keyPressed.Name == HotkeysConstants.KHkShowOSD)
                    {
                        notifier.Overlay.IsSuspended = false;
                    }

                    notifier.Overlay.SetOsdData(this, null);
                }
            }
        }
    }

    /// <summary>
    /// Release counterpart of HkHk_PressedHelper, marshalled onto the host's thread in the same
    /// way.
    /// </summary>
    private void HkHk_PressedHelper3(Hotkey keyPressed)
    {
        _mVolManager.host.Invoke(new MethodInvoker(() => HkHk_PressedHelper2(keyPressed)));
    }

    /// <summary>
    /// Stops every hold and flags each one; called when Up or Down moves the OSD selection.
    /// </summary>
    public void StopAllTimers()
    {
        _holdTimerDnStop = true;
        _holdTimerStop = true;
        _holdTimerDn.Stop();
        _holdTimer.Stop();
        _holdTimerSessDnStop = true;
        _holdTimerSessUpStop = true;
        _holdTimerSessDn.Stop();
        _holdTimerSessUp.Stop();
        _holdTimerSessWDnStop = true;
        _holdTimerSessWUpStop = true;
        _holdTimerSessWDn.Stop();
        _holdTimerSessWUp.Stop();
    }

    /// <summary>
    /// Each Stop method sets its flag before stopping its timer, so a tick already running will not
    /// restart it.
    /// </summary>
    public void StopVolumeUpTimer()
    {
        _holdTimerStop = true;
        _holdTimer.Stop();
    }
    public void StopAppVolumeUpTimer()
    {
        _holdTimerSessUpStop = true;
        _holdTimerSessUp.Stop();
    }
    public void StopVolumeDownTimer()
    {
        _holdTimerDnStop = true;
        _holdTimerDn.Stop();
    }
    public void StopAppVolumeDownTimer()
    {
        _holdTimerSessDnStop = true;
        _holdTimerSessDn.Stop();
    }
    public void StopSystemVolumeUpTimer()
    {
        _holdTimerSessWUpStop = true;
        _holdTimerSessWUp.Stop();
    }
    public void StopSystemVolumeDownTimer()
    {
        _holdTimerSessWDnStop = true;
        _holdTimerSessWDn.Stop();
    }
    public void StopSystemVolumeTimers()
    {
        _holdTimerSessWDnStop = true;
        _holdTimerSessWUpStop = true;
        _holdTimerSessWDn.Stop();
        _holdTimerSessWUp.Stop();
    }

    /// <summary>
    /// Reapplies settings: listening and the holds stop, then HookHotkeys re-registers from current
    /// settings and starts listening again.
    /// </summary>
    public void Restart()
    {
        Deactivate();
        HookHotkeys();
    }

    /// <summary>
    /// Stops the listener without clearing its hotkeys and resets the OSD state through
    /// CurrentMWindow if one was used. It then stops the master and session hold timers with their
    /// flags set.
    /// </summary>
    public void Deactivate()
    {
        if (HotkeyListener != null)
        {
            HotkeyListener.Stop();
        }

        if (CurrentMWindow != null)
        {
            CurrentMWindow.UpdateOsdState(false, true);
        }

        _holdTimerDnStop = true;
        _holdTimerStop = true;
        _holdTimerDn.Stop();
        _holdTimer.Stop();
        _holdTimerSessDnStop = true;
        _holdTimerSessUpStop = true;
        _holdTimerSessDn.Stop();
        _holdTimerSessUp.Stop();
    }

}
