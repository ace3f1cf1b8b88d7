/*
 * Wraps Core Audio objects and input messages for a volume hotkey tool. TickSoundManager keeps one
 * mixer player per output device ID and plays the loaded tick waveform on a requested or default
 * device. AudioSessionInfo holds per-application session state and owns the disposable audio
 * wrappers it is handed. HotkeyMessageFilter turns key and mouse-button messages into Hotkey
 * notifications. SessionEventsHandler reacts to session volume changes and expiry by updating the
 * on-screen display, marshalling UI work to the form's thread with Invoke. AudioPeakMeter and
 * EndpointVolumeController turn failed HRESULTs into exceptions, and the endpoint controller
 * registers a callback when built that Dispose removes.
 */
using Cyotek.Windows.Forms;

using MasterVolumeHotkeyController.Models;

using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Plays a short tick sound through a per-device mixer player, chosen by Core Audio device ID with
/// a fallback to the form's default device.
/// </summary>
public sealed class TickSoundManager
{
    #region Public Fields

    /// <summary>
    /// Keyed by MMDevice.ID; PlayTick looks players up with the same key, so a device that was
    /// never added stays silent.
    /// </summary>
    public ConcurrentDictionary<string, AudioMixerPlayer> Devices = new ConcurrentDictionary<string, AudioMixerPlayer>();

    /// <summary>
    /// Null until LoadTickSound succeeds; PlayTick does nothing while it is null.
    /// </summary>
    public AudioWaveform TickSound;

    #endregion Public Fields

    #region Private Fields

    private readonly VolumeController pForm;

    #endregion Private Fields

    #region Public Constructors

    public TickSoundManager(VolumeController pForm)
    {
        this.pForm = pForm;
    }

    #endregion Public Constructors

    #region Public Methods

    /// <summary>
    /// Creates a 44100 Hz, 2-channel player for the device; a null device is ignored.
    /// </summary>
    public void AddDevice(MMDevice pDevice)
    {
        try
        {
            if (pDevice != null)
            {
                AudioMixerPlayer outIns = new AudioMixerPlayer(pDevice, 44100, 2, 50);
                // TryAdd keeps the player already stored for a repeated ID, so a second AddDevice
                // for the same device leaves the first player in place.
                Devices.TryAdd(pDevice.ID, outIns);
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Returns true only when the configured file exists and loads into a non-empty sample array.
    /// </summary>
    public bool LoadTickSound()
    {
        if (!string.IsNullOrEmpty(SettingsIO.TbTickSoundFilePath) && System.IO.File.Exists(SettingsIO.TbTickSoundFilePath))
        {
            // Cleared before the attempt, so a failed load leaves no tick sound rather than the
            // previous one.
            TickSound = null;

            try
            {
                // The volume setting is a percentage scaled to a factor: a setting of 75 gives
                // 0.75f.
                AudioWaveform sound = new AudioWaveform(SettingsIO.TbTickSoundFilePath, SettingsIO.TrackTickSoundVolume / 100f);

                if (sound != null && sound.GetSamples() != null && sound.GetSamples().Length > 0)
                {
                    TickSound = sound;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// A null or empty ID means the default device, read from the form at call time.
    /// </summary>
    public void PlayTick(string lCoreAudioDeviceId)
    {
        if (string.IsNullOrEmpty(lCoreAudioDeviceId))
        {
            lCoreAudioDeviceId = pForm.DefaultDeviceId;
        }

        // Plays only when ticks are enabled, a sound is loaded and a player exists for the
        // resolved ID; otherwise the call is a no-op.
        if (SettingsIO.CkTickSoundEnabled && TickSound != null && Devices.Count > 0 && !string.IsNullOrEmpty(lCoreAudioDeviceId) && Devices.ContainsKey(lCoreAudioDeviceId))
        {
            AudioMixerPlayer outIns = Devices[lCoreAudioDeviceId];

            if (outIns != null)
            {
                outIns.PlayStream(TickSound);
            }
        }
    }

    public void Cleanup()
    {
    }

    #endregion Public Methods
}

/// <summary>
/// Audio session information
/// </summary>
public sealed class AudioSessionInfo
{
    #region Private Fields

    /// <summary>
    /// SetIcon disposes the bitmap held here before storing a new one.
    /// </summary>
    private Bitmap _AudioSessionIcon;

    /// <summary>
    /// Returned by GetSessionId; SessionEventsHandler compares this value to find the matching
    /// slider and uses it as the key into AppTracks.
    /// </summary>
    private string _AudioSessionLowerProcName;

    private string _AudioSessionName;

    private bool _AudioSessionHighlighted;

    private string _AudioSessionPath;

    private long _AudioSessionPid;

    private bool _AudioSessionIsSystem;

    private AudioSessionControl SessionControl;

    private SessionEventsHandler SessionNotification;

    private SimpleAudioVolume SessionSimpleVolume;

    #endregion Private Fields

    #region Public Constructors

    public AudioSessionInfo()
    {
    }

    #endregion Public Constructors

    #region Public Methods

    public Bitmap GetIcon()
    {
        return _AudioSessionIcon;
    }

    /// <summary>
    /// Disposes the current bitmap first, so callers must not pass the bitmap already held, which
    /// would be stored after being disposed.
    /// </summary>
    public void SetIcon(Bitmap pValue)
    {
        _AudioSessionIcon?.Dispose();
        _AudioSessionIcon = pValue;
    }

    public string GetSessionId()
    {
        return _AudioSessionLowerProcName;
    }

    public void SetSessionId(string pValue)
    {
        _AudioSessionLowerProcName = pValue;
    }

    public string GetDisplayName()
    {
        return _AudioSessionName;
    }

    public void SetDisplayName(string pValue)
    {
        _AudioSessionName = pValue;
    }

    public bool GetIsHighlighted()
    {
        return _AudioSessionHighlighted;
    }

    public void SetIsHighlighted(bool pValue)
    {
        _AudioSessionHighlighted = pValue;
    }

    public string GetIconPath()
    {
        return _AudioSessionPath;
    }

    public void SetIconPath(string pValue)
    {
        _AudioSessionPath = pValue;
    }

    public long GetProcessId()
    {
        return _AudioSessionPid;
    }

    public void SetProcessId(long pValue)
    {
        _AudioSessionPid = pValue;
    }

    public bool GetIsSystem()
    {
        return _AudioSessionIsSystem;
    }

    public void SetIsSystem(bool pValue)
    {
        _AudioSessionIsSystem = pValue;
    }

    public SimpleAudioVolume GetVolumeControl()
    {
        return SessionSimpleVolume;
    }

    /// <summary>
    /// Disposes the previous volume wrapper; passing the instance already held disposes the one
    /// that stays stored.
    /// </summary>
    public void SetVolumeControl(SimpleAudioVolume pValue)
    {
        if (SessionSimpleVolume != null)
        {
            SessionSimpleVolume.Dispose();
        }
        SessionSimpleVolume = pValue;
    }

    public AudioSessionControl GetSessionControl()
    {
        return SessionControl;
    }

    /// <summary>
    /// Before disposing the old control, unregisters whatever GetEventsHandler returns at this
    /// moment, so replacing the handler with SetEventsHandler first leaves the old handler
    /// registered on the old control.
    /// </summary>
    public void SetSessionControl(AudioSessionControl pValue)
    {
        if (SessionControl != null)
        {
            if (GetEventsHandler() != null)
                SessionControl.UnRegisterEventClient(GetEventsHandler());

            SessionControl.Dispose();
        }
        SessionControl = pValue;
    }

    public SessionEventsHandler GetEventsHandler()
    {
        return SessionNotification;
    }

    public void SetEventsHandler(SessionEventsHandler pValue)
    {
        SessionNotification = pValue;
    }

    #endregion Public Methods
}

/// <summary>
/// Audio peak meter wrapper
/// </summary>
public sealed class AudioPeakMeter
{
	/// <summary>
	/// Underlying meter interface
	/// </summary>
	private readonly ComAudioMeter MsMeter;

	/// <summary>
	/// Hardware support flags of the meter
	/// </summary>
	private readonly HardwareSupport MsHardwareSupport;

	/// <summary>
	/// Per-channel meter values
	/// </summary>
	private readonly ComFloatBuffer MsChannels;

	/// <summary>
	/// Queries hardware support once and builds the channel buffer once; a failing HRESULT throws
	/// and the meter is not created.
	/// </summary>
	internal AudioPeakMeter(ComAudioMeter lMeter)
	{
		MsMeter = lMeter;
		Marshal.ThrowExceptionForHR(MsMeter.QueryHardwareSupport(out int support));
		MsHardwareSupport = (HardwareSupport)support;
		MsChannels = new ComFloatBuffer(MsMeter);
	}

	public ComFloatBuffer GetChannelMeters() => MsChannels;

	public HardwareSupport GetHardwareSupport() => MsHardwareSupport;

	/// <summary>
	/// Reads the peak afresh from the meter on every call, throwing if the query fails.
	/// </summary>
	public float GetPeakValue()
	{
		Marshal.ThrowExceptionForHR(MsMeter.GetPeakValue(out float peak));
		return peak;
	}
}

/// <summary>
/// Message filter that collects pressed keys and mouse buttons
/// </summary>
public sealed class HotkeyMessageFilter : IMessageFilter
{
    #region Private Constants

    private const int WM_KEYDOWN = 0x0100;
    private const int WM_KEYUP = 0x0101;
    private const int WM_SYSKEYDOWN = 0x0104;
    private const int WM_SYSKEYUP = 0x0105;
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_RBUTTONDOWN = 0x0204;
    private const int WM_MBUTTONDOWN = 0x0207;
    private const int WM_XBUTTONDOWN = 0x020B;

    #endregion Private Constants

    #region Public Fields

    /// <summary>
    /// When false, PreFilterMessage records nothing and raises no event, but still lets every
    /// message through.
    /// </summary>
    public bool IsEnabled = true;

    #endregion Public Fields

    #region Private Fields

    private HotkeyHandler Event;
    /// <summary>
    /// Entries are only ever set to true in this class, both for key-down and key-up messages, and
    /// the raised Hotkey lists every entry that is true.
    /// </summary>
    private Dictionary<Keys, bool> _MouseEvents = new Dictionary<Keys, bool>();

    #endregion Private Fields

    #region Public Constructors

    public HotkeyMessageFilter()
    {
    }

    #endregion Public Constructors

    #region Public Handler Methods

    /// <summary>
    /// Lock-free subscribe: combines the handler into a new delegate and swaps it in only if Event
    /// is still the value read; if another thread changed it meanwhile, the loop retries with the
    /// newer value.
    /// </summary>
    public void AddHandler(HotkeyHandler pHandler)
    {
        HotkeyHandler prevEvent = Event;
        HotkeyHandler currentEvent;
        do
        {
            currentEvent = prevEvent;
            HotkeyHandler newEvent = (HotkeyHandler)Delegate.Combine(currentEvent, pHandler);
            prevEvent = Interlocked.CompareExchange(ref Event, newEvent, currentEvent);
        } while (prevEvent != currentEvent);
    }

    /// <summary>
    /// Same compare-and-swap loop as AddHandler, using Delegate.Remove; removing a handler that is
    /// not subscribed leaves Event unchanged.
    /// </summary>
    public void RemoveHandler(HotkeyHandler pHandler)
    {
        HotkeyHandler prevEvent = Event;
        HotkeyHandler currentEvent;
        do
        {
            currentEvent = prevEvent;
            HotkeyHandler newEvent = (HotkeyHandler)Delegate.Remove(currentEvent, pHandler);
            prevEvent = Interlocked.CompareExchange(ref Event, newEvent, currentEvent);
        } while (prevEvent != currentEvent);
    }

    #endregion Public Handler Methods

    #region Public Methods

    /// <summary>
    /// Returns false for every message, so nothing is consumed and normal dispatch continues.
    /// </summary>
    public bool PreFilterMessage(ref Message message)
    {
        if (IsEnabled)
        {
            // Handle keyboard messages
            if (message.Msg == WM_KEYDOWN ||
                message.Msg == WM_SYSKEYDOWN ||
                message.Msg == WM_KEYUP ||
                message.Msg == WM_SYSKEYUP)
            {
                Keys daMouseKey = (Keys)message.WParam.ToInt32();
                // Modifier keys are normalized before they are stored, so variants that
                // NormalizeModifier maps to one value share one entry.
                daMouseKey = WinApi.NormalizeModifier(daMouseKey);
                _MouseEvents[daMouseKey] = true;
                EventRaiser();
            }

            // Handle mouse messages
            if (message.Msg == WM_LBUTTONDOWN)
            {
                _MouseEvents[Keys.LButton] = true;
                EventRaiser();
            }
            if (message.Msg == WM_MBUTTONDOWN)
            {
                _MouseEvents[Keys.MButton] = true;
                EventRaiser();
            }
            if (message.Msg == WM_RBUTTONDOWN)
            {
                _MouseEvents[Keys.RButton] = true;
                EventRaiser();
            }
            if (message.Msg == WM_XBUTTONDOWN)
            {
                // The X-button number comes from the message's WParam; any value other than 1 or 2
                // adds no key but still raises the event.
                ushort xButton = WinApi.Macros.GetXButtonWParam(message.WParam);
                if (xButton == 1)
                {
                    _MouseEvents[Keys.XButton1] = true;
                }
                else if (xButton == 2)
                {
                    _MouseEvents[Keys.XButton2] = true;
                }
                EventRaiser();
            }
        }
        return false;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Builds a Hotkey only when someone is subscribed, adding one HotkeyKey for each entry marked
    /// true, in the dictionary's enumeration order.
    /// </summary>
    private void EventRaiser()
    {
        if (Event != null)
        {
            Hotkey lMouse = new Hotkey();
            foreach (KeyValuePair<Keys, bool> evtKeyset in _MouseEvents.Where(keyValuePair => keyValuePair.Value))
            {
                lMouse.Keys.Add(new HotkeyKey { Key = evtKeyset.Key });
            }
            Event(lMouse);
        }
    }

    #endregion Private Methods

    #region Public Delegates

    public delegate void HotkeyHandler(Hotkey pNotify);

    #endregion Public Delegates
}

/// <summary>
/// Audio session event handler
/// </summary>
public sealed class SessionEventsHandler : IAudioSessionEventsHandler
{
    #region Public Fields

	public MainForm Form;

	public AudioSessionInfo Session;

	public OsdController Registry;

    #endregion Public Fields

    #region Public Constructors

	/// <summary>
	/// The ref parameters are only read; the fields hold copies of the references passed in.
	/// </summary>
	public SessionEventsHandler(ref OsdController registry, ref AudioSessionInfo session, MainForm form)
	{
		Session = session;
		Form = form;
		Registry = registry;
	}

    #endregion Public Constructors

    #region Public Methods

	public void OnChannelVolumeChanged(uint channelCount, IntPtr newVolumes, uint channelIndex)
	{

	}

	public void OnDisplayNameChanged(string displayName)
	{
	}

	public void OnGroupingParamChanged(ref Guid groupingId)
	{
	}
	public void OnIconPathChanged(string iconPath)
	{
	}

	public void OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason)
	{
	}

	/// <summary>
	/// Only the expired state is handled; the form must exist, not be disposed or closing, and have
	/// an OSD before the call is marshalled.
	/// </summary>
	public void OnStateChanged(AudioSessionState state)
	{
		if (state == AudioSessionState.AudioSessionStateExpired)
		{
			if (Session != null)
            {
				try
				{
                    if (Form != null)
                    {
                        if (!Form.IsDisposed && !Form.IsClosing && Form.Osd != null)
                        {
                            // Invoke blocks until HandleSessionExpired runs on the UI thread; an
                            // exception, such as the form being disposed after the checks, is
                            // swallowed by the catch below.
                            Form.Invoke(new MethodInvoker(HandleSessionExpired));
                        }
                    }

				}
				catch
				{

				}
			}
		}
	}

	private void HandleSessionExpired()
	{
		Form.Osd.AddAppSession(Session);
	}

    /// <summary>
    /// First moves the lock and highlight state to this session's slider, then refreshes the OSD
    /// unless that slider is being dragged.
    /// </summary>
    public void OnVolumeChanged(float volume, bool isMuted)
    {
        if (Registry != null && Registry.AppSessions != null && Registry.AppSessions.Count > 0 && Session != null)
        {
            OsdVolumeSlider sharedVol = Registry.MasterTrack;

            if (sharedVol != null)
            {
                // The master slider and every app slider are unlocked first, so after this pass
                // only the slider matching this session is locked.
                sharedVol.SetLocked(false);
            }

            // With "last modified on top" enabled, every session's highlight is cleared so only
            // this session ends up highlighted.
            if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolShowLastModifiedOnTop)
            {
                foreach (AudioSessionInfo lVol in Registry.AppSessions.Values)
                {
                    lVol.SetIsHighlighted(false);
                }
            }

            if (Registry.AppTracks != null)
            {
                foreach (OsdVolumeSlider lUi in Registry.AppTracks.Values)
                {
                    lUi.SetLocked(false);
                }
            }

            if (SettingsIO.OSDVolumeSettings.OSDVisuals.CkAppVolShowLastModifiedOnTop)
            {
                Session.SetIsHighlighted(true);
            }

            if (Registry.AppTracks != null)
            {
                // Matches sliders by session ID, so a session with no slider leaves every slider
                // unlocked.
                OsdVolumeSlider lSrUi = Registry.AppTracks.Values.FirstOrDefault(lTrack => lTrack.appSession.GetSessionId() == Session.GetSessionId());

                if (lSrUi != null)
                {
                    lSrUi.SetLocked(true);
                }
            }
        }

        try
        {
            // Stays true unless this session's slider is being dragged, which skips the refresh
            // that would re-show the OSD during the drag.
            bool sliderScrollingManVol = true;

            if (Registry != null && Session != null &&
                !string.IsNullOrEmpty(Session.GetSessionId()))
            {
                if (Registry.AppTracks?.Count > 0 &&
                    Registry.AppTracks.ContainsKey(Session.GetSessionId()))
                {
                    // The slider is read from Form.Osd.AppTracks using the key just checked in
                    // Registry.AppTracks.
                    OsdVolumeSlider uISessionControl = Form.Osd.AppTracks[Session.GetSessionId()];

                    if (uISessionControl != null)
                    {
                        if (uISessionControl.isDragging)
                        {
                            sliderScrollingManVol = false;
                        }
                    }
                }
            }

            if (sliderScrollingManVol)
            {
                if (Form != null)
                {
                    if (!Form.IsDisposed && !Form.IsClosing && Form.Osd != null)
                    {
                        Form.Invoke(new MethodInvoker(RefreshMasterVolume));
                    }
                }
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Runs on the UI thread and re-shows the OSD with the rounded master volume and mute state
    /// only when the OSD is already visible.
    /// </summary>
    private void RefreshMasterVolume()
    {
        if (!Form.Osd.IsOsdHidden())
        {
            Form.Osd.Show((WinApi.RoundToInt(Form.Audio.MasterVolume()), Form.Audio.IsMuted()), true, false, false);
        }
    }

    #endregion Public Methods
}

/// <summary>
/// CoreAudio Device Endpoint State Class
/// </summary>
public sealed class EndpointVolumeController : IDisposable
{
    #region Private Fields

    private readonly ChannelVolumeApi pDevice;

    private readonly ChannelCollection pendingEndpointVolume;

    private readonly VolumeStepInfo pEndpointVolume;

    private readonly VolumeRange pEndpointVolumeChannel;

    /// <summary>
    /// Read once in the constructor, so GetHardwareSupport returns the state at creation time.
    /// </summary>
    private readonly HardwareSupport EndpointStateRef;

    private SampleBufferReceiver pEndpointVolumeCb;

    private VolumeChangedHandler Event;

    #endregion Private Fields

    #region Internal Constructors

    /// <summary>
    /// Builds the channel, step and range wrappers, reads the endpoint state and registers the
    /// callback receiver; a failing HRESULT throws and the controller is not created.
    /// </summary>
    internal EndpointVolumeController(ChannelVolumeApi aToEndpoint)
    {
        pDevice = aToEndpoint;
        pendingEndpointVolume = new ChannelCollection(pDevice);
        pEndpointVolume = new VolumeStepInfo(pDevice);
        Marshal.ThrowExceptionForHR(pDevice.EndpointState(out uint state));
        EndpointStateRef = (HardwareSupport)state;
        pEndpointVolumeChannel = new VolumeRange(pDevice);
        // The receiver is given this controller so its notifications can reach RaiseVolumeChanged.
        pEndpointVolumeCb = new SampleBufferReceiver(this);
        Marshal.ThrowExceptionForHR(pDevice.EndpointRegisterControl(pEndpointVolumeCb));

    }

    #endregion Internal Constructors

    #region Public Handler Methods

    /// <summary>
    /// Lock-free subscribe: retries the compare-and-swap until no other thread has changed Event
    /// between the read and the swap.
    /// </summary>
    public void AddVolumeChanged(VolumeChangedHandler pHandler)
    {
        VolumeChangedHandler prevEvent = Event;
        VolumeChangedHandler currentEvent;
        do
        {
            currentEvent = prevEvent;
            VolumeChangedHandler newEvent = (VolumeChangedHandler)Delegate.Combine(currentEvent, pHandler);
            prevEvent = Interlocked.CompareExchange(ref Event, newEvent, currentEvent);
        } while (prevEvent != currentEvent);
    }

    /// <summary>
    /// Same retry loop as AddVolumeChanged, removing the handler; an unknown handler leaves Event
    /// unchanged.
    /// </summary>
    public void RemoveVolumeChanged(VolumeChangedHandler pHandler)
    {
        VolumeChangedHandler prevEvent = Event;
        VolumeChangedHandler currentEvent;
        do
        {
            currentEvent = prevEvent;
            VolumeChangedHandler newEvent = (VolumeChangedHandler)Delegate.Remove(currentEvent, pHandler);
            prevEvent = Interlocked.CompareExchange(ref Event, newEvent, currentEvent);
        } while (prevEvent != currentEvent);
    }

    #endregion Public Handler Methods

    #region Public Accessors

    public VolumeRange GetChannelLevels() => pEndpointVolumeChannel;

    public HardwareSupport GetHardwareSupport() => EndpointStateRef;

    public VolumeStepInfo GetStepInfo() => pEndpointVolume;

    public ChannelCollection GetChannels() => pendingEndpointVolume;

    #endregion Public Accessors

    #region Public Methods

    /// <summary>
    /// Each getter and setter below calls the interface directly and throws if the returned HRESULT
    /// reports failure.
    /// </summary>
    public float GetMasterVolumeLevel()
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointGetVolume(out float level));
        return level;
    }

    public void SetMasterVolumeLevel(float pLevel)
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointSetVolume(pLevel, Guid.Empty));
    }

    public float GetMasterVolumeScalar()
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointGetVolumeScalar(out float pLevel));
        return pLevel;
    }

    public void SetMasterVolumeScalar(float pLevel)
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointSetVolumeScalar(pLevel, Guid.Empty));
    }

    public bool GetMute()
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointMuted(out bool isMuted));
        return isMuted;
    }

    public void SetMute(bool bMute)
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointSetMuted(bMute, Guid.Empty));
    }

    public void VolumeStepDown()
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointVolumeStepDown(Guid.Empty));
    }

    public void VolumeStepUp()
    {
        Marshal.ThrowExceptionForHR(pDevice.EndpointVolumeStepUp(Guid.Empty));
    }

    #endregion Public Methods

    #region Internal Methods

    /// <summary>
    /// Copies Event to a local first, so a concurrent RemoveVolumeChanged cannot clear it between
    /// the null check and the call.
    /// </summary>
    internal void RaiseVolumeChanged(SpectrumFrame pVolNotify)
    {
        VolumeChangedHandler del = Event;
        del?.Invoke(pVolNotify);
    }

    #endregion Internal Methods

    #region Public Destructors

    /// <summary>
    /// Runs Dispose from the finalizer, so the callback is unregistered even when Dispose was never
    /// called.
    /// </summary>
    ~EndpointVolumeController()
    {
        Dispose();
    }

    /// <summary>
    /// Unregisters the callback once and clears the field, so repeated calls, including the one
    /// from the finalizer, do nothing further.
    /// </summary>
    public void Dispose()
    {
        // Clean up the COM callbacks to prevent memory leaks
        if (pEndpointVolumeCb != null)
        {
            Marshal.ThrowExceptionForHR(pDevice.EndpointUnregisterControl(pEndpointVolumeCb));
            pEndpointVolumeCb = null;
        }
    }

    #endregion Public Destructors
}
