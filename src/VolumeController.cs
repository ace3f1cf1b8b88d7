/*
 * Tracks the system's active audio render endpoints and applies master and per-application volume
 * and mute changes to them. The constructor registers an endpoint notification client, then runs
 * OnDefaultDeviceChanged once to fill Devices, resolve DefaultDeviceId and raise the initial
 * volume event; later default-device and device-state notifications are passed onto the host
 * form's thread through Invoke. A single masterVolume percentage (0–100) is shared by
 * IncreaseVolume, DecreaseVolume, SetVolume and ApplyDeviceVolume, which clamp it, cap it through
 * ClampToMaxVolume, write it to the endpoint as a 0–1 scalar and may mute at zero. When an
 * AudioSessionInfo is passed, the same methods act on that application session's SimpleAudioVolume
 * instead of the device. RefreshAudioSessions keeps a caller's dictionary of sessions in step with
 * the default device, and RemoveSessions releases their COM objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using MasterVolumeHotkeyController.Models;

public sealed partial class VolumeController
{
    /// <summary>
    /// Represents a method that handles volume changes of the <see cref="VolumeController"/>.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <param name="muted">If set to <c>true</c> [muted].</param>
    /// <param name="initial">If set to <c>true</c>, the change comes from the initial setting.</param>
    /// <param name="notify">An additional flag passed to the handler.</param>
    public delegate void VolumeChangedHandler(decimal volume, bool muted, bool initial = false, bool notify = true);

    /// <summary>
    /// Represents a method that handles the loss of the default device.
    /// </summary>
    public delegate void DeviceLostHandler();

    /// <summary>
    /// Created once in the constructor and used for every endpoint lookup; the notification
    /// callback is registered on this instance, so it must stay alive as long as notifications are
    /// wanted.
    /// </summary>
    public MMDeviceEnumerator DeviceEnumerator;
    /// <summary>
    /// Receives endpoint notifications and forwards default-device and state changes to
    /// OnDefaultDeviceNotification and OnDeviceStateNotification.
    /// </summary>
    private AudioDeviceNotifier notifier;
    /// <summary>
    /// The same notifier object seen through its IMMNotificationClient interface, the type
    /// RegisterEndpointNotificationCallback expects; keeping it in a field keeps the registered
    /// callback referenced.
    /// </summary>
    private IMMNotificationClient notificationClient;

    /// <summary>
    /// The form that owns this controller; its Invoke is used to run volume events and device
    /// handling on its thread, and its slider shows the master level.
    /// </summary>
    public MainForm host;
    public TickSoundManager TickSound;
    public VolumeHotkeyController VolumeBehavior;

    /// <summary>
    /// Endpoint ID of the current default render device for the configured role; null after a
    /// lookup finds no device, and the fallback target for every method given an empty deviceID.
    /// </summary>
    public string DefaultDeviceId;
    /// <summary>
    /// Multicast delegate replaced atomically by the Add/Remove methods below; callers read it once
    /// and invoke it, so a handler added mid-call may be missed for that one call.
    /// </summary>
    private VolumeChangedHandler volumeChanged;
    private DeviceLostHandler deviceLost;

    /// <summary>
    /// True while OnDefaultDeviceChanged is rebuilding devices and volumes; set back to false at
    /// its end.
    /// </summary>
    public bool IsRefreshing;
    private Task pendingTask;

    /// <summary>
    /// Active render devices keyed by endpoint ID; filled by OnDefaultDeviceChanged and never
    /// pruned there, so a device that goes inactive keeps its entry and its volume listener.
    /// </summary>
    public ConcurrentDictionary<string, MMDevice> Devices = new ConcurrentDictionary<string, MMDevice>();

    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeController"/> class.
    /// </summary>
    /// <param name="form">The main form.</param>
    public VolumeController(MainForm form)
    {
        // Created before the device scan so OnDefaultDeviceChanged, run at the end of the
        // constructor, can hand each active device to it.
        TickSound = new TickSoundManager(this);
        host = form;

        DeviceEnumerator = new MMDeviceEnumerator();

        notifier = new AudioDeviceNotifier();
        // Both handlers must be attached before the callback is registered so no early
        // notification finds an empty delegate.
        notifier.AddDefaultDeviceChangedHandler(new AudioDeviceNotifier.DefaultDeviceChangedHandler(OnDefaultDeviceNotification));
        notifier.AddDeviceStateChangedHandler(new AudioDeviceNotifier.DeviceStateChangedHandler(OnDeviceStateNotification));
        notificationClient = notifier;

        DeviceEnumerator.RegisterEndpointNotificationCallback(notificationClient);

        // A null device ID bypasses the unchanged-device early return, and DefaultRole.None makes
        // the role check pass, so the initial master volume is read and volumeChanged is raised
        // with initial set to true.
        OnDefaultDeviceChanged(null, DefaultRole.None);
    }

    /// <summary>
    /// Adds a volume changed handler.
    /// </summary>
    /// <param name="handlerToAdd">The handler.</param>
    public void AddVolumeChangedHandler(VolumeChangedHandler handlerToAdd)
    {
        // Lock-free add: read the current delegate, build a combined one, and publish it only if
        // no other thread replaced the field in between.
        VolumeChangedHandler handler = this.volumeChanged;
        VolumeChangedHandler expected;
        do
        {
            expected = handler;
            VolumeChangedHandler newHandler = (VolumeChangedHandler)Delegate.Combine(expected, handlerToAdd);
            // CompareExchange returns the value it found; if that differs from what was combined
            // into, another thread won the race and the loop retries with the fresh value.
            handler = Interlocked.CompareExchange(ref this.volumeChanged, newHandler, expected);
        } while (handler != expected);
    }

    /// <summary>
    /// Removes a volume changed handler.
    /// </summary>
    /// <param name="handlerToRemove">The handler.</param>
    public void RemoveVolumeChangedHandler(VolumeChangedHandler handlerToRemove)
    {
        // Same compare-and-swap loop as the add; removing a handler that is not present leaves the
        // delegate unchanged, and removing the last one leaves null.
        VolumeChangedHandler handler = this.volumeChanged;
        VolumeChangedHandler expected;
        do
        {
            expected = handler;
            VolumeChangedHandler newHandler = (VolumeChangedHandler)Delegate.Remove(expected, handlerToRemove);
            handler = Interlocked.CompareExchange(ref this.volumeChanged, newHandler, expected);
        } while (handler != expected);
    }

    /// <summary>
    /// Adds a handler that is called when no device is found.
    /// </summary>
    /// <param name="noDevice">The handler.</param>
    public void AddDeviceLostHandler(DeviceLostHandler noDevice)
    {
        // Compare-and-swap add for the device-lost delegate, retried until the field was not
        // changed concurrently.
        DeviceLostHandler handler = this.deviceLost;
        DeviceLostHandler expected;
        do
        {
            expected = handler;
            DeviceLostHandler newHandler = (DeviceLostHandler)Delegate.Combine(expected, noDevice);
            handler = Interlocked.CompareExchange(ref this.deviceLost, newHandler, expected);
        } while (handler != expected);
    }

    /// <summary>
    /// Removes a handler that is called when no device is found.
    /// </summary>
    /// <param name="noDevice">The handler.</param>
    public void RemoveDeviceLostHandler(DeviceLostHandler noDevice)
    {
        // Compare-and-swap removal for the device-lost delegate; the loop ends once the exchange
        // saw the value it started from.
        DeviceLostHandler handler = this.deviceLost;
        DeviceLostHandler expected;
        do
        {
            expected = handler;
            DeviceLostHandler newHandler = (DeviceLostHandler)Delegate.Remove(expected, noDevice);
            handler = Interlocked.CompareExchange(ref this.deviceLost, newHandler, expected);
        } while (handler != expected);
    }

    /// <summary>
    /// Gets the current master volume.
    /// </summary>
    /// <returns>A <see cref="System.Decimal"/> instance.</returns>
    private decimal GetCurrentVolume()
    {
        // Percentage 0–100 last set by this controller or read back from the endpoint; it is not
        // re-read from the device here.
        return masterVolume;
    }

    /// <summary>
    /// Sets the current master volume.
    /// </summary>
    /// <param name="value">The value.</param>
    private void SetCurrentVolume(decimal value)
    {
        masterVolume = value;
    }

    /// <summary>
    /// Gets the master volume.
    /// </summary>
    /// <value>The master volume.</value>
    public decimal MasterVolume()
    {
        // Overload pair acting as a get/set for the cached master percentage; the device is only
        // changed by ApplyDeviceVolume.
        return GetCurrentVolume();
    }

    /// <summary>
    /// Sets the master volume.
    /// </summary>
    /// <value>The master volume.</value>
    public void MasterVolume(decimal value)
    {
        SetCurrentVolume(value);
    }

    /// <summary>
    /// Gets the scalar volume of the default device.
    /// </summary>
    /// <returns>A <see cref="System.Single"/> value.</returns>
    public float GetVolumeScalar()
    {
        // Returns the default device's 0–1 level, or 0 when there is no default device, it is not
        // in Devices, or the COM read throws.
        try
        {
            // Each lookup is guarded separately so a missing or null ID falls through to the 0
            // result instead of throwing.
            if (Devices.Count > 0)
            {
            if (!string.IsNullOrEmpty(DefaultDeviceId) && Devices.ContainsKey(DefaultDeviceId))
            {
                MMDevice device = Devices[DefaultDeviceId];
                if (device != null)
                    {
                        return device.AudioEndpointVolume.MasterVolumeLevelScalar;
                    }
                }
            }
        }
        catch { }
        return 0.0f;
    }

    /// <summary>
    /// Master level in percent, 0–100 once passed through ApplyDeviceVolume; shared by all
    /// device-volume methods and the volume notification listener.
    /// </summary>
    private decimal masterVolume;

    private bool isBusy;

    /// <summary>
    /// Sets the level.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="volume">The volume.</param>
    /// <param name="skipMuting">if set to <c>true</c> [skip muting].</param>
    /// <returns>A <see cref="System.Boolean"/> value.</returns>
    private bool ApplyDeviceVolume(MMDevice device, decimal volume, bool skipMuting)
    {
        // Returns true only when the volume ended at zero and the mute-on-zero setting muted the
        // device, so callers know not to unmute afterwards.
        try
        {
            // Clamp into 0–100 before capping, e.g. 130 becomes 100 and, with a cap of 80, then
            // 80.
            if (volume < 0) { volume = 0; }
            if (volume > 100) { volume = 100; }

            volume = ClampToMaxVolume(volume);
            // The cached master value is updated even if the endpoint write below fails.
            SetCurrentVolume(volume);

            // Percent to endpoint scalar: 80 becomes 0.8.
            float val = (float)(volume / 100);
            try
            {
                // Writing only on change avoids a needless set; a failed read or write is
                // swallowed so muting below still runs.
                if (device.AudioEndpointVolume.MasterVolumeLevelScalar != val)
                {
                    device.AudioEndpointVolume.MasterVolumeLevelScalar = val;
                }
            }
            catch { }

            // Mute when the rounded level is below 1, e.g. 0.4; skipMuting lets callers suppress
            // this.
            if ((SettingsIO.CkMuteVolumeOnZero && WinApi.RoundToInt(volume) < 1) && !skipMuting)
            {
                SetMute(true, false, null, null);
                return true;
            }
        }
        catch { }
        return false;
    }

    /// <summary>
    /// Gets a value indicating whether the default device is muted.
    /// </summary>
    /// <value>
    ///   <c>true</c> if the default device is muted or missing; otherwise, <c>false</c>.
    /// </value>
    public bool IsMuted()
    {
        // Reports true when the default device cannot be found or the read fails, so a missing
        // device is shown as muted.
        try
        {
            if (Devices.Count > 0)
            {
            if (!string.IsNullOrEmpty(DefaultDeviceId) && Devices.ContainsKey(DefaultDeviceId))
            {
                MMDevice device = Devices[DefaultDeviceId];
                if (device != null)
                    {
                        return device.AudioEndpointVolume.Mute;
                    }
                }
            }
        }
        catch { }
        // Fallback for every path that did not reach a device.
        return true;
    }

    /// <summary>
    /// Checks the process ID.
    /// </summary>
    /// <param name="procID">The proc ID.</param>
    /// <returns>A <see cref="System.Boolean"/> instance.</returns>
    private bool IsProcessAlive(uint procID)
    {
        // GetProcessById throws when no process has that ID; the catch turns that, and any access
        // failure, into false.
        try
        {
            using (Process p = Process.GetProcessById((int)procID))
                return !p.HasExited;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Refreshes the audio sessions of the default device.
    /// </summary>
    /// <param name="osd">The overlay controller.</param>
    /// <param name="vols">The tracked sessions.</param>
    public void RefreshAudioSessions(ref OsdController osd, ref Dictionary<string, AudioSessionInfo> vols)
    {
        #region Current method vars
        // Keys of sessions seen in this pass; entries in vols not in this list are removed after
        // the loop.
        List<string> tempList;
        AudioSessionInfo volObj;
        AudioSessionControl session;
        Process process;
        string sessionKey;
        string exePath;
        string fileDescription;
        FileVersionInfo versionInfo;

        // Uses the same role as OnDefaultDeviceChanged, so sessions belong to the device
        // DefaultDeviceId refers to; the endpoint object is disposed in the finally.
        MMDevice sndDef = DeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, WinApi.GetAudioRole());
        AudioSessionManager manager = null;
        #endregion

        try
        {
            if (sndDef != null)
            {
                try
                {
                    #region Management

                    manager = sndDef.AudioSessionManager;
                    tempList = new List<string>();

                    #endregion

                for (int i = 0; i < manager.Sessions.Count; i++)
                {
                        #region Current volume-item vars
                        session = manager.Sessions[i];
                        #endregion

                    // System sounds are skipped only when the hide-system setting is on; expired
                    // sessions are always skipped.
                    if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolHideSysProc && session.IsSystemSoundsSession) { continue; }
                    if (session.State == AudioSessionState.AudioSessionStateExpired) { continue; }

                    // The system sounds session is kept regardless of its process ID; other
                    // sessions need a running owner process.
                    if (session.IsSystemSoundsSession || IsProcessAlive(session.GetProcessID))
                    {
                        // Compared with the session's owner so this program's own session can be
                        // hidden; the finally disposes it even when continue leaves the block.
                        process = Process.GetCurrentProcess();
                        try
                        {
                            if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolHideThisProc && (long)session.GetProcessID == process.Id)
                                continue;
                        }
                        finally
                        {
                            if (process != null) { process.Dispose(); }
                        }

                        #region Variable for tracking the session
                        // Key built from a looked-up format string with the session identifier and
                        // process ID as arguments; the same key is used in vols and tempList.
                        sessionKey = string.Format(StringLookup.LookupString(-1523883466), session.GetSessionIdentifier, session.GetProcessID);
                        tempList.Add(sessionKey);
                        #endregion

                        // Already tracked sessions are kept as they are, with their name, icon and
                        // event handler unchanged; only new ones are built below.
                        if (vols.ContainsKey(sessionKey))
                            continue;

                        Process procHandle = null;
                        try
                        {
                            procHandle = Process.GetProcessById(Convert.ToInt32(session.GetProcessID));
                        }
                        catch { }

                        // The process vanished between the liveness check and this lookup, so the
                        // key is taken off the seen list and any entry with it is released.
                        if (procHandle == null)
                        {
                            tempList.Remove(sessionKey);
                            RemoveSessions(ref vols, vols.Where(x => x.Key == sessionKey));
                            continue;
                        }

                        volObj = new AudioSessionInfo();
                        volObj.SetSessionId(sessionKey);
                        volObj.SetSessionControl(session);

                        volObj.SetVolumeControl(session.SimpleAudioVolume);
                        // The events handler gets the overlay, the session info and the form; it
                        // is stored on volObj so RemoveSessions can unregister it.
                        SessionEventsHandler evh = new SessionEventsHandler(ref osd, ref volObj, this.host);
                        session.RegisterEventClient(evh);
                        volObj.SetEventsHandler(evh);

                        // Executable path read with a 1024 buffer size; empty when it cannot be
                        // read, which skips version info and exe icon below.
                        exePath = WinApi.GetProcessPath(procHandle, 1024);
                        if (!string.IsNullOrEmpty(exePath))
                        {
                            try
                            {
                                // Display name preference: product name, then file description,
                                // then the session's own name, then the process name.
                                versionInfo = FileVersionInfo.GetVersionInfo(exePath);
                                string productName = versionInfo.ProductName;
                                fileDescription = versionInfo.FileDescription;
                                if (!string.IsNullOrEmpty(productName))
                                    volObj.SetDisplayName(productName);
                                if (string.IsNullOrEmpty(volObj.GetDisplayName()) && !string.IsNullOrEmpty(fileDescription))
                                    volObj.SetDisplayName(fileDescription);
                            }
                            catch { }
                        }
                        volObj.SetIconPath(exePath);

                        if (string.IsNullOrEmpty(volObj.GetDisplayName()))
                            volObj.SetDisplayName(!string.IsNullOrEmpty(session.DisplayName) ? session.DisplayName : procHandle.ProcessName);
                        // The system sounds session always gets a fixed looked-up name, overriding
                        // any name found above.
                        if (session.IsSystemSoundsSession)
                            volObj.SetDisplayName(StringLookup.LookupString(-1523883484));

                        // Icon taken from the executable first, then from the session's icon path
                        // if that gave none.
                        if (volObj.GetIcon() == null && !string.IsNullOrEmpty(exePath))
                            volObj.SetIcon(WinApi.LoadIconBitmap(exePath));
                        if (volObj.GetIcon() == null && !string.IsNullOrEmpty(session.IconPath))
                            volObj.SetIcon(WinApi.LoadIconBitmap(session.IconPath));

                        // Only the Process handle is released here; the session and its volume
                        // control stay owned by volObj.
                        procHandle.Dispose();

                        volObj.SetDisplayName(WinApi.CapitalizeFirst(volObj.GetDisplayName()));
                        volObj.SetIsSystem(session.IsSystemSoundsSession);
                        // Stores the current tick count through SetProcessId.
                        volObj.SetProcessId(DateTime.Now.Ticks);
                        vols.Add(volObj.GetSessionId(), volObj);
                    }
                }

                // Drops every tracked session not seen in this pass, e.g. sessions whose process
                // exited or whose device stopped being default.
                RemoveSessions(ref vols, vols.Where(x => !tempList.Contains(x.Key)));
            }
                    catch { RemoveSessions(ref host.Osd.AppSessions, host.Osd.AppSessions.AsEnumerable()); }
                // Returns right after handling; when no default endpoint exists nothing is
                // refreshed or removed.
                return;
            }
        }
        finally
        {
            // Releases the default endpoint looked up at the start, whether the refresh succeeded
            // or not.
            if (sndDef != null) { sndDef.Dispose(); }
        }
    }

    /// <summary>
    /// Releases and removes the selected sessions.
    /// </summary>
    /// <param name="vols">The vols.</param>
    /// <param name="sel">The sel.</param>
    public void RemoveSessions(ref Dictionary<string, AudioSessionInfo> vols, IEnumerable<KeyValuePair<string, AudioSessionInfo>> sel)
    {
        // Keys are gathered first and removed afterwards because sel is often a lazy Where over
        // vols itself, and removing while it is enumerated would throw.
        List<string> list = new List<string>();
        AudioSessionInfo item;

        foreach (var entry in sel)
        {
            item = entry.Value;
            // Volume control first, then the event client is unregistered before its session
            // control is disposed, then the icon.
            item.GetVolumeControl()?.Dispose();
            if (item.GetSessionControl() != null)
            {
                if (item.GetEventsHandler() != null)
                    item.GetSessionControl().UnRegisterEventClient(item.GetEventsHandler());

                item.GetSessionControl().Dispose();
            }

            item.GetIcon()?.Dispose();

            list.Add(item.GetSessionId());
        }

        foreach (string en in list)
        {
            vols.Remove(en);
        }
    }

    /// <summary>
    /// Updates the devices, the default device and the master volume.
    /// </summary>
    /// <param name="deviceId">The device identifier.</param>
    /// <param name="flow">The role to update for.</param>
    public void OnDefaultDeviceChanged(string deviceId, DefaultRole flow)
    {
        //Skip if the default device is unchanged
        if (!string.IsNullOrEmpty(DefaultDeviceId) && !string.IsNullOrEmpty(deviceId) && DefaultDeviceId == deviceId) { return; }

        // Set for the length of the rebuild below.
        IsRefreshing = true;

        MMDevice itm;
        // Only devices not yet in Devices get a listener, so repeated calls do not attach
        // duplicate volume handlers.
        foreach (var item in GetActiveDevices())
        {
            if (!Devices.ContainsKey(item.ID))
            {
                #region Volume changed listener
                itm = item;
                Devices.TryAdd(itm.ID, item);
                string idc = itm.ID;

                MethodInvoker volUpdate = delegate
                {
                    // idc, not itm, is this device's own: itm is shared by every loop pass.
                    if (idc == DefaultDeviceId)
                    {
                        // Endpoint scalar to percent, e.g. 0.42 becomes 42, then the slider shows
                        // the rounded value.
                        MasterVolume((decimal)Devices[idc].AudioEndpointVolume.MasterVolumeLevelScalar * 100);
                        host.VolumeSlider.SetValue(WinApi.RoundToInt(MasterVolume()));
                    }
                };
                // Volume notifications may arrive off the UI thread, so the update is sent through
                // the form's Invoke; it is skipped once the form is disposed or closing, and any
                // failure is ignored.
                itm.AudioEndpointVolume.OnVolumeNotification += delegate (AudioVolumeNotificationData data)
                {
                    try
                    {
                        if (host != null && !host.IsDisposed && !host.IsClosing)
                            host.Invoke(volUpdate);
                    }
                    catch { }
                };
                #endregion
            }

            // Each device is also offered to the tick-sound manager once, keyed by the same
            // endpoint ID.
            if (TickSound != null && !TickSound.Devices.ContainsKey(item.ID))
            {
                TickSound.AddDevice(item);
            }
        }

        bool isNoDevice = false;
        Role role = WinApi.GetAudioRole();
        try
        {
            // Throws when no render endpoint exists for the role; the catch then clears
            // DefaultDeviceId and marks the device as lost.
            MMDevice dev = DeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, role);
            if (dev != null)
            {
                DefaultDeviceId = dev.ID;
                // Only the ID is kept; the Devices entry holds the object used for later control.
                dev.Dispose();
            }
        }
        catch
        {
            DefaultDeviceId = null;
            isNoDevice = true;
            //Force update if no device found
            if (host.Osd != null) { host.Osd.UpdateOsdState(false, true); }
        }

        // Maps the configured role to DefaultRole so it can be compared with the role this
        // notification is for.
        var cDevice = DefaultRole.None;
        if (role == Role.Console)
            cDevice = DefaultRole.Console;
        if (role == Role.Multimedia)
            cDevice = DefaultRole.Multimedia;
        if (role == Role.Communications)
            cDevice = DefaultRole.Communications;

        #region Updates the volume
        #region Sets the current master level by device (hotkeys, scrolling)
        // Runs for the initial call (None) or when the notification's role matches the configured
        // one; notifications for other roles skip the master read and the initial event.
        if (flow == DefaultRole.None || cDevice == flow)
        {
            if (!string.IsNullOrEmpty(DefaultDeviceId) && Devices.Count > 0 && Devices.ContainsKey(DefaultDeviceId))
                MasterVolume((decimal)Devices[DefaultDeviceId]?.AudioEndpointVolume?.MasterVolumeLevelScalar * 100);

            #region Calls VolumeChanged event (initial setting)
            // Passes whether the resolved default equals the notified ID; on the constructor call
            // deviceId is null, so this is true only when no default device was found.
            host.RebuildOutputDevices(DefaultDeviceId == deviceId);
            if (volumeChanged != null && !string.IsNullOrEmpty(DefaultDeviceId))
                volumeChanged(MasterVolume(), Devices[DefaultDeviceId].AudioEndpointVolume.Mute, true);
            #endregion
        }
        #endregion

        #region Sets the float volume from master volume, sets session volumes
        // Re-applies the device's own level through ApplyDeviceVolume so the cap and mute-on-zero
        // rules hold for the new default device, e.g. a device at 90 with a cap of 80 is set to
        // 0.8.
        if (!string.IsNullOrEmpty(DefaultDeviceId) && Devices.Count > 0 && Devices.ContainsKey(DefaultDeviceId))
        {
            var vol = Devices[DefaultDeviceId];

            if (vol != null)
            {
                decimal mvol = (decimal)Devices[DefaultDeviceId]?.AudioEndpointVolume?.MasterVolumeLevelScalar * 100;
                ApplyDeviceVolume(vol, mvol, false);
                if (host != null)
                {
                    // The slider limit and value are refreshed from the form's limit and the level
                    // read from the device.
                    host.VolumeSlider.SetLimit(host.GetMaxVolumeLimit());
                    host.VolumeSlider.SetValue(WinApi.RoundToInt(mvol));
                }
            }
        }
        #endregion

        // Raised after the volume steps so handlers see DefaultDeviceId already cleared.
        if (isNoDevice && deviceLost != null) { deviceLost(); }
        #endregion

        IsRefreshing = false;
    }

    /// <summary>
    /// Gets the active rendering devices sorted by name.
    /// </summary>
    /// <returns>A list of <see cref="NAudio.CoreAudioApi.MMDevice"/>.</returns>
    public List<MMDevice> GetSortedActiveDevices()
    {
        try
        {
            // Same query as GetActiveDevices, ordered by friendly name; an enumeration failure or
            // missing enumerator yields an empty list.
            if (DeviceEnumerator != null)
                return DeviceEnumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active).OrderBy(x => x.DeviceFriendlyName).ToList();
        }
        catch { }
        return new List<MMDevice>();
    }

    /// <summary>
    /// Gets the active rendering devices.
    /// </summary>
    /// <returns>A list of <see cref="NAudio.CoreAudioApi.MMDevice"/>.</returns>
    public List<MMDevice> GetActiveDevices()
    {
        try
        {
            // Unsorted active render endpoints; any exception returns an empty list rather than
            // propagating.
            if (DeviceEnumerator != null)
                return DeviceEnumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active).ToList();
        }
        catch { }
        return new List<MMDevice>();
    }

    /// <summary>
    /// Defaults the device changed.
    /// </summary>
    /// <param name="newDefaultID">The new default ID.</param>
    /// <param name="role">The role.</param>
    private void OnDefaultDeviceNotification(string newDefaultID, Role role)
    {
        //Skip if the default device is unchanged
        if (!string.IsNullOrEmpty(DefaultDeviceId) && !string.IsNullOrEmpty(newDefaultID) && DefaultDeviceId == newDefaultID) { return; }

        // Invoke blocks until HandleDefaultDeviceChange has run on the form's thread; a disposed
        // or closing form drops the notification.
        try
        {
            if (host != null && !host.IsDisposed && !host.IsClosing)
                host.Invoke((MethodInvoker)delegate { HandleDefaultDeviceChange(newDefaultID, role); });
        }
        catch { }
    }

    /// <summary>
    /// Handles a device state change.
    /// </summary>
    /// <param name="pwstrDeviceId">The PWSTR device id.</param>
    /// <param name="newState">The new state.</param>
    private void OnDeviceStateNotification(string pwstrDeviceId, DeviceState newState)
    {
        // Device-state notifications take the same path, run on the form's thread through
        // HandleDeviceStateChange.
        try
        {
            if (host != null && !host.IsDisposed && !host.IsClosing)
                host.Invoke((MethodInvoker)delegate { HandleDeviceStateChange(pwstrDeviceId, newState); });
        }
        catch { }
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public void DoNothing()
    {

    }

    /// <summary>
    /// Mutes the session if its volume reached zero.
    /// </summary>
    /// <param name="volumeKeyStep">The session volume.</param>
    /// <param name="valsCurItem">The cur item.</param>
    /// <param name="skipMuting">if set to <c>true</c> [skip muting].</param>
    /// <returns>A <see cref="System.Boolean"/> instance.</returns>
    private bool CheckAppMuteOnZero(decimal volumeKeyStep, AudioSessionInfo valsCurItem, bool skipMuting)
    {
        #region Variables
        // Session level in rounded percent used to decide muting: absolute of master when absolute
        // values are shown, otherwise relative to the session's own scale.
        decimal delta;
        #endregion

        // volumeKeyStep here is the new session level as a 0–1 fraction; zero or below gives 0 and
        // so counts as silent.
        if (volumeKeyStep > 0)
        {
            // With absolute values on, 0.5 at master 40 gives 20, not muted; without, 0.005 gives
            // 0.5, which rounds below 1 and mutes.
            if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues)
                delta = WinApi.RoundToInt(volumeKeyStep * MasterVolume());
            else
                delta = WinApi.RoundToInt(volumeKeyStep * 100);
        }
        else
            delta = 0;

        // Mutes only when app volumes and mute-on-zero are both enabled; returns true so the
        // caller skips its unmute.
        if (SettingsIO.OSDVolumeSettings.OSDVCkEnableAppVols && SettingsIO.OSDVolumeSettings.CkMuteAppVolOnZero && delta < 1 && !skipMuting)
        {
            SetMute(true, false, valsCurItem, null);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Increases the volume.
    /// </summary>
    /// <param name="volumeKeyStep">The volume key step.</param>
    /// <param name="valsCurItem">The cur item.</param>
    /// <param name="deviceID">Optional device ID.</param>
    /// <param name="skipMuting">if set to <c>true</c> [skip muting].</param>
    /// <param name="playStepSound">if set to <c>true</c> [play step sound].</param>
    public void IncreaseVolume(decimal volumeKeyStep, AudioSessionInfo valsCurItem, string deviceID, bool skipMuting, bool playStepSound)
    {
        #region Variables for current method: use of closure possible
        MMDevice device;
        #endregion

        try
        {
            // An empty ID falls back to the default device, so tick sounds and mute calls target
            // it.
            if (string.IsNullOrEmpty(deviceID))
                deviceID = DefaultDeviceId;

            bool forceMute = false;

            #region Get control levels
            // maxVolume is the configured cap when enabled, otherwise 100.
            VolumeBehaviourSettings behaviourSettings = VolumeBehavior.GetVolumeBehaviour(null);

            decimal maxVolume = (behaviourSettings.CkCapMaxVol) ? behaviourSettings.NbCapMaxVol : 100;
            #endregion

            #region Calculation based on instance
            if (valsCurItem == null)
            {
                if (Devices.Count > 0 && !string.IsNullOrEmpty(deviceID) && Devices.ContainsKey(deviceID))
                {
                    device = Devices[deviceID];
                    if (device != null)
                    {
                        #region Play volume tick sound
                        // A tick plays on every step, or only in Sharp mode when the conditional
                        // option is chosen; it is suppressed once the cached level is above the
                        // cap.
                        if (SettingsIO.RadTickSoundOnEachStep || (SettingsIO.RadTickSoundOnCondition && VolumeBehavior.GetVolumeBehaviour(null).VolumeBehaviourMode == VolumeBehaviourMode.Sharp))
                        {
                            if (playStepSound && TickSound != null && GetCurrentVolume() <= maxVolume)
                                TickSound.PlayTick(deviceID);
                        }
                        #endregion

                        #region Run logic
                        decimal newVolume = volumeKeyStep;
                        // Step within the cap: 60 plus 5 becomes 65; past it, e.g. 95 plus 10 with
                        // a cap of 100, the level is set to the cap and the hold-to-repeat timers
                        // are stopped.
                        if ((GetCurrentVolume() + newVolume) <= maxVolume)
                        {
                            SetCurrentVolume(GetCurrentVolume() + newVolume);
                            forceMute = ApplyDeviceVolume(device, GetCurrentVolume(), skipMuting);
                        }
                        else
                        {
                            //If trying to exceed
                            SetCurrentVolume(maxVolume);
                            forceMute = ApplyDeviceVolume(device, GetCurrentVolume(), skipMuting);

                            if (VolumeBehavior != null)
                            {
                                VolumeBehavior.StopVolumeUpTimer();
                                VolumeBehavior.StopSystemVolumeUpTimer();
                            }
                        }
                        #endregion

                        try
                        {
                            // The volume event is raised on the form's thread with the cached
                            // percent and the device's current mute state.
                            if (host != null && !host.IsDisposed && !host.IsClosing)
                                host.Invoke((MethodInvoker)delegate
                                {
                                    if (volumeChanged != null)
                                        volumeChanged(GetCurrentVolume(), device.AudioEndpointVolume.Mute);
                                });
                        }
                        catch { }
                    }
                }
            }
            else
            {
                // Session levels are on a 0–1 scale, so 1 is the ceiling.
                float maxLevel = 1;

                #region Run logic
                if (valsCurItem.GetVolumeControl() != null)
                {
                    float curLevel = valsCurItem.GetVolumeControl().Volume;

                    #region Play volume tick sound
                    if (SettingsIO.RadTickSoundOnEachStep || (SettingsIO.RadTickSoundOnCondition && VolumeBehavior.GetVolumeBehaviour(null).VolumeBehaviourMode == VolumeBehaviourMode.Sharp))
                    {
                        if (playStepSound && TickSound != null && curLevel <= maxLevel)
                            TickSound.PlayTick(deviceID);
                    }
                    #endregion

                    // Step in percent to a 0–1 fraction: 5 becomes 0.05.
                    decimal increment = volumeKeyStep / 100;

                    // In absolute mode the step is divided by the master scalar so it moves the
                    // heard level by the step, e.g. 0.05 at master 0.5 becomes 0.1 of the session
                    // level.
                    if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues && Devices.Count > 0 && !string.IsNullOrEmpty(deviceID) && Devices.ContainsKey(deviceID))
                    {
                        MMDevice s1 = Devices[deviceID];
                        if (s1 != null && s1.AudioEndpointVolume.MasterVolumeLevelScalar > 0)
                            increment *= 1M / (decimal)s1.AudioEndpointVolume.MasterVolumeLevelScalar;
                    }

                    float incVol = (float)increment;
                    decimal newVolume = 0;
                    // Adding past 1 sets the session to exactly 1 and stops the app volume-up
                    // timer.
                    if ((curLevel + incVol) <= maxLevel)
                    {
                        //Volume augment
                        newVolume = (decimal)curLevel + increment;
                        valsCurItem.GetVolumeControl().Volume += incVol;
                    }
                    else
                    {
                        //If trying to exceed
                        newVolume = (decimal)maxLevel;
                        valsCurItem.GetVolumeControl().Volume = maxLevel;

                        if (VolumeBehavior != null)
                            VolumeBehavior.StopAppVolumeUpTimer();
                    }

                    // The new fraction is checked for mute-on-zero; an increase reaches zero only
                    // if the session was already near it.
                    forceMute = CheckAppMuteOnZero(newVolume, valsCurItem, skipMuting);
                }
                #endregion
            }
            #endregion

            #region Unmute on hotkeys
            // Hotkey changes unmute the target unless this call just muted it or muting changes
            // were suppressed.
            if (SettingsIO.CkUnmuteVolumeOnHotkeys && !forceMute && !skipMuting)
                SetMute(false, false, valsCurItem, deviceID);
            #endregion
        }
        catch { }
    }

    /// <summary>
    /// Decreases the volume.
    /// </summary>
    /// <param name="volumeKeyStep">The volume key step.</param>
    /// <param name="valsCurItem">The cur item.</param>
    /// <param name="deviceID">Optional device ID.</param>
    /// <param name="skipMuting">if set to <c>true</c> [skip muting].</param>
    /// <param name="playStepSound">if set to <c>true</c> [play step sound].</param>
    public void DecreaseVolume(decimal volumeKeyStep, AudioSessionInfo valsCurItem, string deviceID, bool skipMuting, bool playStepSound)
    {
        #region Variables for current method: use of closure possible
        MMDevice device;
        #endregion

        try
        {
            // Same fallback to the default device as the increase path.
            if (string.IsNullOrEmpty(deviceID))
                deviceID = DefaultDeviceId;

            bool forceMute = false;

            #region Calculation based on instance
            if (valsCurItem == null)
            {
                if (Devices.Count > 0 && !string.IsNullOrEmpty(deviceID) && Devices.ContainsKey(deviceID))
                {
                    device = Devices[deviceID];
                    if (device != null)
                    {
                        #region Play volume tick sound
                        if (SettingsIO.RadTickSoundOnEachStep || (SettingsIO.RadTickSoundOnCondition && VolumeBehavior.GetVolumeBehaviour(null).VolumeBehaviourMode == VolumeBehaviourMode.Sharp))
                        {
                            // No tick plays once the cached level is already 0.
                            if (playStepSound && TickSound != null && GetCurrentVolume() > 0.0M)
                                TickSound.PlayTick(deviceID);
                        }
                        #endregion

                        #region Run logic
                        decimal newVolume = volumeKeyStep;
                        // 30 minus 5 gives 25; 3 minus 5 would go below zero, so the level is set
                        // to 0, which may mute through ApplyDeviceVolume, and the down timers
                        // stop.
                        if ((GetCurrentVolume() - newVolume) >= 0.0M)
                        {
                            SetCurrentVolume(GetCurrentVolume() - newVolume);
                            forceMute = ApplyDeviceVolume(device, GetCurrentVolume(), skipMuting);
                        }
                        else
                        {
                            //If trying to decay
                            SetCurrentVolume(0.0M);
                            forceMute = ApplyDeviceVolume(device, GetCurrentVolume(), skipMuting);

                            if (VolumeBehavior != null)
                            {
                                VolumeBehavior.StopVolumeDownTimer();
                                VolumeBehavior.StopSystemVolumeDownTimer();
                            }
                        }
                        #endregion

                        try
                        {
                            // Raised on the form's thread so handlers can update controls
                            // directly.
                            if (host != null && !host.IsDisposed && !host.IsClosing)
                                host.Invoke((MethodInvoker)delegate
                                {
                                    if (volumeChanged != null)
                                        volumeChanged(MasterVolume(), device.AudioEndpointVolume.Mute);
                                });
                        }
                        catch { }
                    }
                }
            }
            else
            {
                if (valsCurItem.GetVolumeControl() != null)
                {
                    float curLevel = valsCurItem.GetVolumeControl().Volume;

                    #region Play volume tick sound
                    if (SettingsIO.RadTickSoundOnEachStep || (SettingsIO.RadTickSoundOnCondition && VolumeBehavior.GetVolumeBehaviour(null).VolumeBehaviourMode == VolumeBehaviourMode.Sharp))
                    {
                        // No tick once the session is already silent.
                        if (playStepSound && TickSound != null && curLevel > 0)
                            TickSound.PlayTick(deviceID);
                    }
                    #endregion

                    #region Run logic
                    // Same percent-to-fraction and absolute-mode scaling as the increase path,
                    // e.g. 5 at master 0.25 becomes 0.2.
                    decimal decrement = volumeKeyStep / 100;

                    if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolShowAbsValues && Devices.Count > 0 && !string.IsNullOrEmpty(deviceID) && Devices.ContainsKey(deviceID))
                    {
                        MMDevice s1 = Devices[deviceID];
                        if (s1 != null && s1.AudioEndpointVolume.MasterVolumeLevelScalar > 0)
                            decrement *= 1M / (decimal)s1.AudioEndpointVolume.MasterVolumeLevelScalar;
                    }

                    float decVol = (float)decrement;
                    decimal newVolume = 0.0M;
                    // A step that would go below zero sets the session to 0 and stops the app
                    // volume-down timer.
                    if ((curLevel - decVol) >= 0)
                    {
                        //Volume decrement
                        newVolume = (decimal)curLevel - decrement;
                        valsCurItem.GetVolumeControl().Volume -= decVol;
                    }
                    else
                    {
                        //If trying to decay
                        newVolume = 0.0M;
                        valsCurItem.GetVolumeControl().Volume = 0.0f;

                        if (VolumeBehavior != null)
                            VolumeBehavior.StopAppVolumeDownTimer();
                    }

                    // The resulting fraction decides mute-on-zero for the session.
                    forceMute = CheckAppMuteOnZero(newVolume, valsCurItem, skipMuting);
                    #endregion
                }
            }
            #endregion

            #region Unmute on hotkeys
            // Unmute is skipped when the decrease itself muted the target.
            if (SettingsIO.CkUnmuteVolumeOnHotkeys && !forceMute && !skipMuting)
                SetMute(false, false, valsCurItem, deviceID);
            #endregion
        }
        catch { }
    }

    /// <summary>
    /// Mutes the specified endpoint.
    /// </summary>
    /// <param name="muted">if set to <c>true</c> [muted].</param>
    /// <param name="playTickSound">if set to <c>true</c> [play tick sound].</param>
    /// <param name="valsCurItem">The cur item.</param>
    /// <param name="deviceID">The device ID.</param>
    public void SetMute(bool muted, bool playTickSound, AudioSessionInfo valsCurItem, string deviceID)
    {
        #region Variables for current method: use of closure possible
        MMDevice device;
        #endregion

        try
        {
            // An empty ID targets the default device; a device not in Devices is left untouched.
            if (string.IsNullOrEmpty(deviceID))
                deviceID = DefaultDeviceId;

            if (valsCurItem == null)
            {
                if (Devices.Count > 0 && !string.IsNullOrEmpty(deviceID) && Devices.ContainsKey(deviceID))
                {
                    device = Devices[deviceID];
                    if (device != null)
                    {
                        // The mute state is written only when it differs from the requested one.
                        if (device.AudioEndpointVolume.Mute != muted)
                            device.AudioEndpointVolume.Mute = muted;

                        // A tick plays only when unmuting, never when muting.
                        if (playTickSound && !muted && TickSound != null)
                            TickSound.PlayTick(deviceID);
                    }
                }
            }
            else
            {
                if (valsCurItem.GetVolumeControl() != null)
                {
                    // Session branch: same change-only write on the session's own mute flag.
                    if (valsCurItem.GetVolumeControl().Mute != muted)
                        valsCurItem.GetVolumeControl().Mute = muted;

                    if (playTickSound && !muted && TickSound != null)
                        TickSound.PlayTick(deviceID);
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Toggles mute
    /// </summary>
    public void ToggleMute()
    {
        try
        {
            if (Devices.Count > 0)
            {
                if (!string.IsNullOrEmpty(DefaultDeviceId) && Devices.ContainsKey(DefaultDeviceId))
                {
                    MMDevice device = Devices[DefaultDeviceId];
                    if (device != null)
                    {
                        // Reads the flag after toggling, so the tick plays only when the device
                        // became unmuted.
                        device.AudioEndpointVolume.Mute = !device.AudioEndpointVolume.Mute;

                        if (!device.AudioEndpointVolume.Mute && TickSound != null)
                            TickSound.PlayTick(null);
                    }
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Sets the volume of the device or of the application session.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <param name="playTickSound">if set to <c>true</c> [play tick sound].</param>
    /// <param name="valsCurItem">The cur item.</param>
    /// <param name="skipMuting">if set to <c>true</c> [skip muting].</param>
    /// <param name="playStepSound">if set to <c>true</c> [play step sound].</param>
    /// <param name="deviceID">The device ID.</param>
    /// <param name="limitReached">if set to <c>true</c> [limit reached].</param>
    /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
    public void SetVolume(decimal volume, bool playTickSound, AudioSessionInfo valsCurItem, bool skipMuting, bool playStepSound, string deviceID, bool limitReached, bool forceUpdate)
    {
        #region Variables for current method: use of closure possible
        MMDevice device;
        #endregion

        try
        {
            if (string.IsNullOrEmpty(deviceID))
                deviceID = DefaultDeviceId;

            bool forceMute = false;

            if (valsCurItem == null)
            {
                if (Devices.Count > 0 && !string.IsNullOrEmpty(deviceID) && Devices.ContainsKey(deviceID))
                {
                    device = Devices[deviceID];
                    if (device != null)
                    {
                        // forceUpdate is passed as skipMuting, so a forced set never mutes at zero
                        // and also skips the unmute below.
                        forceMute = ApplyDeviceVolume(device, volume, forceUpdate);

                        if (playTickSound && TickSound != null)
                            TickSound.PlayTick(deviceID);

                        try
                        {
                            if (host != null && !host.IsDisposed && !host.IsClosing)
                                host.Invoke((MethodInvoker)delegate
                                {
                                    // Reports the cached percent, already clamped and capped by
                                    // ApplyDeviceVolume.
                                    if (volumeChanged != null)
                                        volumeChanged(GetCurrentVolume(), device.AudioEndpointVolume.Mute, false);
                                });
                        }
                        catch { }
                    }
                }
            }
            else
            {
                if (valsCurItem.GetVolumeControl() != null)
                {
                    // Session volumes are clamped to 0–100 then scaled to 0–1, e.g. 30 becomes
                    // 0.3; the device cap is not applied to sessions.
                    if (volume < 0) { volume = 0; }
                    if (volume > 100) { volume = 100; }

                    float val = (float)(volume / 100);
                    if (valsCurItem.GetVolumeControl().Volume != val)
                        valsCurItem.GetVolumeControl().Volume = val;

                    // Passes the 0–1 fraction, so in absolute mode 0.3 at master 50 gives 15, not
                    // muted.
                    forceMute = CheckAppMuteOnZero(volume / 100, valsCurItem, forceUpdate);

                    if (playTickSound && TickSound != null)
                        TickSound.PlayTick(deviceID);
                }
            }

            // Same unmute rule as the step methods, suppressed for forced updates or when the set
            // just muted.
            if (SettingsIO.CkUnmuteVolumeOnHotkeys && !forceMute && !forceUpdate)
                SetMute(false, false, valsCurItem, deviceID);
        }
        catch { }
    }

    /// <summary>
    /// Checks if limit is hit and constrains it.
    /// </summary>
    /// <param name="vol">The vol.</param>
    /// <returns>A <see cref="System.Decimal"/> value.</returns>
    private decimal ClampToMaxVolume(decimal vol)
    {
        // Only lowers the value: with the cap on at 70, 95 becomes 70 and 50 stays 50; with no
        // behavior settings it is returned unchanged.
        decimal res = vol;

        {
            VolumeBehaviourSettings volumeBehavSettings = VolumeBehavior?.GetVolumeBehaviour(null);
            if (volumeBehavSettings != null)
            {
                if (volumeBehavSettings.CkCapMaxVol)
                    if (res > volumeBehavSettings.NbCapMaxVol)
                        res = volumeBehavSettings.NbCapMaxVol;
            }
        }

        return res;
    }

    /// <summary>
    /// Clears the busy flag.
    /// </summary>
    private void ResetBusy()
    {
        isBusy = false;
    }
}
