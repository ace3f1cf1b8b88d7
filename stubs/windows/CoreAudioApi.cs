// Stands in for NAudio.Wasapi's NAudio.CoreAudioApi (Windows Core Audio) off Windows: the public types
// and members the program calls, same names, over the stand-in audio state (AudioStandInState.cs).
// Like NAudio, every lookup returns new device objects; an endpoint volume registers for
// notifications when it is made and stops when it is disposed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NAudio.CoreAudioApi.Interfaces;

namespace NAudio.CoreAudioApi
{
    public enum DataFlow
    {
        Render,
        Capture,
        All
    }

    public enum Role
    {
        Console,
        Multimedia,
        Communications
    }

    [Flags]
    public enum DeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8,
        All = 15
    }

    public enum AudioClientShareMode
    {
        Shared,
        Exclusive
    }

    public struct PropertyKey
    {
        public Guid formatId;
        public int propertyId;
    }

    public class MMDeviceEnumerator
    {
        private readonly AudioStandInState state = AudioStandInState.Current();

        /// <summary>
        /// Render devices whose state is in the mask; there are no capture devices.
        /// </summary>
        public MMDeviceCollection EnumerateAudioEndPoints(DataFlow dataFlow, DeviceState dwStateMask)
        {
            lock (state.Sync)
            {
                var found = state.Devices.Where(d => dataFlow != DataFlow.Capture && (d.State & dwStateMask) != 0).ToList();
                return new MMDeviceCollection(state, found);
            }
        }

        /// <summary>
        /// Throws a COMException (element not found) when there is no default, as Windows does.
        /// </summary>
        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            lock (state.Sync)
            {
                // A Capture or All request always ends in the not-found exception here, since the
                // state holds only render devices; Windows returns the default capture device for
                // Capture.
                StandInDevice device = dataFlow == DataFlow.Render ? state.DefaultFor(role) : null;
                if (device == null)
                    throw AudioStandInState.NotFound();
                return new MMDevice(state, device);
            }
        }

        public MMDevice GetDevice(string id)
        {
            lock (state.Sync)
            {
                StandInDevice device = state.Find(id);
                if (device == null)
                    throw AudioStandInState.NotFound();
                return new MMDevice(state, device);
            }
        }

        public int RegisterEndpointNotificationCallback(IMMNotificationClient client)
        {
            lock (state.Sync)
                state.Clients.Add(client);
            return 0;
        }
    }

    public class MMDeviceCollection : IEnumerable<MMDevice>
    {
        private readonly AudioStandInState state;
        private readonly List<StandInDevice> devices;

        internal MMDeviceCollection(AudioStandInState state, List<StandInDevice> devices)
        {
            this.state = state;
            this.devices = devices;
        }

        public int Count
        {
            get { return devices.Count; }
        }

        public MMDevice this[int index]
        {
            get { return new MMDevice(state, devices[index]); }
        }

        public IEnumerator<MMDevice> GetEnumerator()
        {
            for (int i = 0; i < devices.Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class MMDevice : IDisposable
    {
        internal readonly AudioStandInState Owner;
        private readonly StandInDevice device;
        private AudioEndpointVolume endpointVolume;
        private AudioSessionManager sessionManager;

        internal MMDevice(AudioStandInState owner, StandInDevice device)
        {
            Owner = owner;
            this.device = device;
        }

        public string ID
        {
            get { return device.Id; }
        }

        public string FriendlyName
        {
            get { return device.Name; }
        }

        /// <summary>
        /// The state holds one name per device.
        /// </summary>
        public string DeviceFriendlyName
        {
            // Returns the same name as FriendlyName, whereas NAudio reads the device interface's
            // friendly name, which on Windows names the audio adapter rather than the endpoint.
            get { return device.Name; }
        }

        /// <summary>
        /// The state holds no icons.
        /// </summary>
        public string IconPath
        {
            get { return string.Empty; }
        }

        public DeviceState State
        {
            get { return device.State; }
        }

        public AudioEndpointVolume AudioEndpointVolume
        {
            get
            {
                if (endpointVolume == null)
                    endpointVolume = new AudioEndpointVolume(Owner, device);
                return endpointVolume;
            }
        }

        /// <summary>
        /// The sessions are those of the device when this is first read.
        /// </summary>
        public AudioSessionManager AudioSessionManager
        {
            get
            {
                if (sessionManager == null)
                    sessionManager = new AudioSessionManager(Owner, device.Id);
                return sessionManager;
            }
        }

        public void Dispose()
        {
            endpointVolume?.Dispose();
            endpointVolume = null;
        }
    }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioEndpointVolume : IDisposable
    {
        private readonly AudioStandInState state;
        private readonly StandInDevice device;

        internal AudioEndpointVolume(AudioStandInState state, StandInDevice device)
        {
            this.state = state;
            this.device = device;
            lock (state.Sync)
                device.Listeners.Add(this);
        }

        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification;

        public float MasterVolumeLevelScalar
        {
            get { return device.Volume; }
            set
            {
                lock (state.Sync)
                {
                    // Any float is stored and saved, including values outside 0 to 1, which
                    // Windows rejects and NAudio turns into an exception.
                    if (device.Volume == value)
                        return;
                    device.Volume = value;
                    state.Save();
                    state.NotifyVolume(device);
                }
            }
        }

        public bool Mute
        {
            get { return device.Mute; }
            set
            {
                lock (state.Sync)
                {
                    if (device.Mute == value)
                        return;
                    device.Mute = value;
                    state.Save();
                    state.NotifyVolume(device);
                }
            }
        }

        internal void Notify(AudioVolumeNotificationData data)
        {
            OnVolumeNotification?.Invoke(data);
        }

        public void Dispose()
        {
            lock (state.Sync)
                device.Listeners.Remove(this);
        }
    }

    public class AudioVolumeNotificationData
    {
        public AudioVolumeNotificationData(Guid eventContext, bool muted, float masterVolume, float[] channelVolume, Guid guid)
        {
            EventContext = eventContext;
            Muted = muted;
            MasterVolume = masterVolume;
            ChannelVolume = channelVolume;
            Guid = guid;
        }

        public Guid EventContext { get; }
        public bool Muted { get; }
        public float MasterVolume { get; }
        public float[] ChannelVolume { get; }
        public int Channels => ChannelVolume.Length;
        public Guid Guid { get; }
    }

    public class AudioSessionManager
    {
        internal AudioSessionManager(AudioStandInState state, string deviceId)
        {
            lock (state.Sync)
                Sessions = new SessionCollection(state, state.Sessions.Where(s => s.DeviceId == deviceId).ToList());
        }

        public SessionCollection Sessions { get; }
    }

    public class SessionCollection
    {
        private readonly AudioStandInState state;
        private readonly List<StandInSession> sessions;

        internal SessionCollection(AudioStandInState state, List<StandInSession> sessions)
        {
            this.state = state;
            this.sessions = sessions;
        }

        public int Count
        {
            get { return sessions.Count; }
        }

        public AudioSessionControl this[int index]
        {
            get { return new AudioSessionControl(state, sessions[index]); }
        }
    }

    public class AudioSessionControl : IDisposable
    {
        private readonly AudioStandInState state;
        private readonly StandInSession session;
        private IAudioSessionEventsHandler eventClient;

        internal AudioSessionControl(AudioStandInState state, StandInSession session)
        {
            this.state = state;
            this.session = session;
            SimpleAudioVolume = new SimpleAudioVolume(state, session);
        }

        public uint GetProcessID
        {
            get { return session.Pid; }
        }

        public string GetSessionIdentifier
        {
            // Built from the device id and display name, not the identifier string Windows forms,
            // so two sessions with the same name on one device share it here.
            get { return session.DeviceId + "|" + session.Name; }
        }

        /// <summary>
        /// As on Windows, the system sounds session is the one of process 0.
        /// </summary>
        public bool IsSystemSoundsSession
        {
            get { return session.Pid == 0; }
        }

        public string DisplayName
        {
            get { return session.Name; }
        }

        /// <summary>
        /// The state holds no icons.
        /// </summary>
        public string IconPath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Expired once the session is no longer in the state file.
        /// </summary>
        public AudioSessionState State
        {
            get
            {
                // Never reports AudioSessionStateInactive, which Windows gives for a session that
                // exists but is not playing; any session still listed counts as active.
                lock (state.Sync)
                    return state.Sessions.Contains(session) ? AudioSessionState.AudioSessionStateActive : AudioSessionState.AudioSessionStateExpired;
            }
        }

        public SimpleAudioVolume SimpleAudioVolume { get; }

        public void RegisterEventClient(IAudioSessionEventsHandler eventClient)
        {
            this.eventClient = eventClient;
            lock (state.Sync)
                session.Listeners.Add(eventClient);
        }

        public void UnRegisterEventClient(IAudioSessionEventsHandler eventClient)
        {
            lock (state.Sync)
                session.Listeners.Remove(eventClient);
            this.eventClient = null;
        }

        public void Dispose()
        {
            if (eventClient != null)
                UnRegisterEventClient(eventClient);
        }
    }

    public class SimpleAudioVolume : IDisposable
    {
        private readonly AudioStandInState state;
        private readonly StandInSession session;

        internal SimpleAudioVolume(AudioStandInState state, StandInSession session)
        {
            this.state = state;
            this.session = session;
        }

        public float Volume
        {
            get { return session.Volume; }
            set
            {
                lock (state.Sync)
                {
                    // Values outside 0 to 1 are stored and saved too, whereas NAudio's setter
                    // passes only values in that range on to Windows.
                    if (session.Volume == value)
                        return;
                    session.Volume = value;
                    Changed();
                }
            }
        }

        public bool Mute
        {
            get { return session.Mute; }
            set
            {
                lock (state.Sync)
                {
                    if (session.Mute == value)
                        return;
                    session.Mute = value;
                    Changed();
                }
            }
        }

        private void Changed()
        {
            float volume = session.Volume;
            bool mute = session.Mute;
            state.Save();
            // Notifications go to every registered handler, including one registered by the caller
            // that made the change, on the background dispatch thread.
            state.NotifySession(session, h => h.OnVolumeChanged(volume, mute));
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace NAudio.CoreAudioApi.Interfaces
{
    public enum AudioSessionState
    {
        AudioSessionStateInactive,
        AudioSessionStateActive,
        AudioSessionStateExpired
    }

    public enum AudioSessionDisconnectReason
    {
        DisconnectReasonDeviceRemoval,
        DisconnectReasonServerShutdown,
        DisconnectReasonFormatChanged,
        DisconnectReasonSessionLogoff,
        DisconnectReasonSessionDisconnected,
        DisconnectReasonExclusiveModeOverride
    }

    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged(string deviceId, DeviceState newState);
        void OnDeviceAdded(string pwstrDeviceId);
        void OnDeviceRemoved(string deviceId);
        void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId);
        void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key);
    }

    public interface IAudioSessionEventsHandler
    {
        void OnVolumeChanged(float volume, bool isMuted);
        void OnDisplayNameChanged(string displayName);
        void OnIconPathChanged(string iconPath);
        void OnChannelVolumeChanged(uint channelCount, IntPtr newVolumes, uint channelIndex);
        void OnGroupingParamChanged(ref Guid groupingId);
        void OnStateChanged(AudioSessionState state);
        void OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason);
    }
}
