// Stands in for Windows' audio endpoint service off Windows: the render devices and app sessions
// that NAudio.CoreAudioApi, the policy-config object and NativeEnumeratorClass report and change.
// They live in one plain text file (format at the top of audio-state.txt): the path is the
// environment variable AUDIOSTUB_STATE, read whenever an enumerator, PolicyConfigClient or
// NativeEnumeratorClass is created, else audio-state.txt beside the program. One state per path in
// a process. Every change the program makes is written to the file at once; an edit made to the file
// from outside (seen by a poll every 100 ms, applied once the content has stayed the same for one
// poll) raises what Windows raises, on a background thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

internal sealed class StandInDevice
{
    public string Id;
    public string Name;
    public float Volume;
    public bool Mute;
    public List<Role> Roles = new List<Role>();
    public DeviceState State;
    public readonly List<AudioEndpointVolume> Listeners = new List<AudioEndpointVolume>();
}

internal sealed class StandInSession
{
    public string DeviceId;
    public string PidText;
    public uint Pid;
    public string Name;
    public float Volume;
    public bool Mute;
    public readonly List<IAudioSessionEventsHandler> Listeners = new List<IAudioSessionEventsHandler>();

    public string Key
    {
        get { return DeviceId + "|" + PidText + "|" + Name; }
    }
}

internal sealed class AudioStandInState
{
    public const int E_NOTFOUND = unchecked((int)0x80070490);
    public const int E_NOTIMPL = unchecked((int)0x80004001);

    private static readonly Dictionary<string, AudioStandInState> states = new Dictionary<string, AudioStandInState>();
    private static readonly Role[] roles = { Role.Console, Role.Multimedia, Role.Communications };

    /// <summary>
    /// Taken around every read and change of the lists below.
    /// </summary>
    public readonly object Sync = new object();
    public readonly string FilePath;
    public List<StandInDevice> Devices;
    public List<StandInSession> Sessions;
    public readonly List<IMMNotificationClient> Clients = new List<IMMNotificationClient>();

    private string header;
    private string lastContent;
    private string pendingContent;
    private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();

    /// <summary>
    /// The state of the file AUDIOSTUB_STATE names now.
    /// </summary>
    public static AudioStandInState Current()
    {
        string path = Environment.GetEnvironmentVariable("AUDIOSTUB_STATE");
        if (string.IsNullOrEmpty(path))
            path = Path.Combine(Path.GetDirectoryName(typeof(AudioStandInState).Assembly.Location), "audio-state.txt");
        path = Path.GetFullPath(path);

        lock (states)
        {
            AudioStandInState state;
            if (!states.TryGetValue(path, out state))
            {
                state = new AudioStandInState(path);
                states.Add(path, state);
            }
            return state;
        }
    }

    private AudioStandInState(string path)
    {
        FilePath = path;
        lastContent = ReadFile() ?? "";
        Parse(lastContent, out Devices, out Sessions, out header);
        new Thread(Poll) { IsBackground = true, Name = "audio state poll" }.Start();
        new Thread(Dispatch) { IsBackground = true, Name = "audio notifications" }.Start();
    }

    public static COMException NotFound()
    {
        return new COMException("Element not found.", E_NOTFOUND);
    }

    public StandInDevice Find(string id)
    {
        return Devices.FirstOrDefault(d => d.Id == id);
    }

    /// <summary>
    /// The active device that has the role, else the first active device, as Windows always keeps a
    /// default while a device is active.
    /// </summary>
    public StandInDevice DefaultFor(Role role)
    {
        return Devices.FirstOrDefault(d => d.State == DeviceState.Active && d.Roles.Contains(role))
            ?? Devices.FirstOrDefault(d => d.State == DeviceState.Active);
    }

    /// <summary>
    /// Makes the device the default for the role (what IPolicyConfig::SetDefaultEndpoint does).
    /// </summary>
    public int SetDefault(string deviceId, Role role)
    {
        lock (Sync)
        {
            StandInDevice device = Find(deviceId);
            if (device == null)
                return E_NOTFOUND;
            StandInDevice before = DefaultFor(role);
            foreach (StandInDevice d in Devices)
                d.Roles.Remove(role);
            device.Roles.Add(role);
            Save();
            StandInDevice after = DefaultFor(role);
            if (after != before)
                NotifyClients(c => c.OnDefaultDeviceChanged(DataFlow.Render, role, after?.Id));
            return 0;
        }
    }

    /// <summary>
    /// Writes the state to the file. Called under <see cref="Sync"/> after every change the
    /// program makes.
    /// </summary>
    public void Save()
    {
        var text = new StringBuilder(header);
        foreach (StandInDevice d in Devices)
        {
            string roleText = d.Roles.Count == 0 ? "-" : string.Join(",", d.Roles.Select(r => r.ToString().ToLowerInvariant()));
            text.Append("device ").Append(string.Join(" | ", d.Id, d.Name, Number(d.Volume), d.Mute ? "true" : "false", roleText, d.State.ToString().ToLowerInvariant())).Append('\n');
        }
        foreach (StandInSession s in Sessions)
            text.Append("session ").Append(string.Join(" | ", s.DeviceId, s.PidText, s.Name, Number(s.Volume), s.Mute ? "true" : "false")).Append('\n');

        // Written beside and renamed over, so a reader never sees half a file.
        string temp = FilePath + ".tmp";
        File.WriteAllText(temp, text.ToString());
        if (File.Exists(FilePath))
            File.Replace(temp, FilePath, null);
        else
            File.Move(temp, FilePath);
        lastContent = text.ToString();
        pendingContent = null;
    }

    public void NotifyVolume(StandInDevice device)
    {
        var data = new AudioVolumeNotificationData(Guid.Empty, device.Mute, device.Volume, new[] { device.Volume, device.Volume }, Guid.Empty);
        foreach (AudioEndpointVolume listener in device.Listeners.ToArray())
            events.Add(() => listener.Notify(data));
    }

    public void NotifySession(StandInSession session, Action<IAudioSessionEventsHandler> call)
    {
        foreach (IAudioSessionEventsHandler listener in session.Listeners.ToArray())
            events.Add(() => call(listener));
    }

    private void NotifyClients(Action<IMMNotificationClient> call)
    {
        foreach (IMMNotificationClient client in Clients.ToArray())
            events.Add(() => call(client));
    }

    private void Dispatch()
    {
        foreach (Action call in events.GetConsumingEnumerable())
        {
            // An exception in a callback goes back to Windows as an HRESULT and stops nothing else.
            try
            {
                call();
            }
            catch { }
        }
    }

    private string ReadFile()
    {
        try
        {
            return File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
        }
        catch (IOException)
        {
            return null;
        }
    }

    private void Poll()
    {
        while (true)
        {
            Thread.Sleep(100);
            lock (Sync)
            {
                string text = ReadFile();
                if (text == null || text == lastContent)
                {
                    pendingContent = null;
                }
                else if (text != pendingContent)
                {
                    pendingContent = text;
                }
                else
                {
                    Apply(text);
                    lastContent = text;
                    pendingContent = null;
                }
            }
        }
    }

    /// <summary>
    /// Takes over an edit made from outside and raises what Windows raises for it. Devices and
    /// sessions that stay keep their objects, so registrations on them stay too.
    /// </summary>
    private void Apply(string text)
    {
        List<StandInDevice> newDevices;
        List<StandInSession> newSessions;
        Parse(text, out newDevices, out newSessions, out header);
        StandInDevice[] defaults = roles.Select(DefaultFor).ToArray();

        for (int i = 0; i < newDevices.Count; i++)
        {
            StandInDevice now = newDevices[i];
            StandInDevice old = Find(now.Id);
            if (old == null)
            {
                NotifyClients(c => c.OnDeviceAdded(now.Id));
                continue;
            }
            bool stateChanged = old.State != now.State;
            bool volumeChanged = old.Volume != now.Volume || old.Mute != now.Mute;
            old.Name = now.Name;
            old.Volume = now.Volume;
            old.Mute = now.Mute;
            old.Roles = now.Roles;
            old.State = now.State;
            newDevices[i] = old;
            DeviceState state = old.State;
            if (stateChanged)
                NotifyClients(c => c.OnDeviceStateChanged(old.Id, state));
            if (volumeChanged)
                NotifyVolume(old);
        }
        foreach (StandInDevice old in Devices.Where(d => !newDevices.Contains(d)))
            NotifyClients(c => c.OnDeviceRemoved(old.Id));
        Devices = newDevices;

        for (int i = 0; i < newSessions.Count; i++)
        {
            StandInSession now = newSessions[i];
            StandInSession old = Sessions.FirstOrDefault(s => s.Key == now.Key);
            if (old == null)
                continue;
            if (old.Volume != now.Volume || old.Mute != now.Mute)
            {
                old.Volume = now.Volume;
                old.Mute = now.Mute;
                NotifySession(old, h => h.OnVolumeChanged(now.Volume, now.Mute));
            }
            newSessions[i] = old;
        }
        // A session that is no longer listed has ended: its process released it.
        foreach (StandInSession old in Sessions.Where(s => !newSessions.Contains(s)))
            NotifySession(old, h => h.OnStateChanged(AudioSessionState.AudioSessionStateExpired));
        Sessions = newSessions;

        for (int i = 0; i < roles.Length; i++)
        {
            Role role = roles[i];
            StandInDevice now = DefaultFor(role);
            if (now != defaults[i])
                NotifyClients(c => c.OnDefaultDeviceChanged(DataFlow.Render, role, now?.Id));
        }
    }

    private static void Parse(string text, out List<StandInDevice> devices, out List<StandInSession> sessions, out string header)
    {
        devices = new List<StandInDevice>();
        sessions = new List<StandInSession>();
        var top = new StringBuilder();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line[0] == '#')
            {
                // The comment lines above the first entry are kept when the file is written.
                if (devices.Count == 0 && sessions.Count == 0)
                    top.Append(raw.TrimEnd('\r')).Append('\n');
                continue;
            }

            int space = line.IndexOf(' ');
            if (space < 0)
                continue;
            string[] f = line.Substring(space + 1).Split('|').Select(x => x.Trim()).ToArray();
            string kind = line.Substring(0, space);
            float volume;
            bool mute;
            if (kind == "device" && f.Length == 6 && TryNumber(f[2], out volume) && bool.TryParse(f[3], out mute))
            {
                var device = new StandInDevice { Id = f[0], Name = f[1], Volume = volume, Mute = mute };
                if (!Enum.TryParse(f[5], true, out device.State))
                    continue;
                foreach (string name in f[4].Split(','))
                {
                    Role role;
                    if (Enum.TryParse(name.Trim(), true, out role))
                        device.Roles.Add(role);
                }
                devices.Add(device);
            }
            else if (kind == "session" && f.Length == 5 && TryNumber(f[3], out volume) && bool.TryParse(f[4], out mute))
            {
                // "self" is the process that reads the file.
                uint pid;
                if (f[1] == "self")
                    pid = (uint)Process.GetCurrentProcess().Id;
                else if (!uint.TryParse(f[1], out pid))
                    continue;
                sessions.Add(new StandInSession { DeviceId = f[0], PidText = f[1], Pid = pid, Name = f[2], Volume = volume, Mute = mute });
            }
        }
        header = top.ToString();
    }

    private static bool TryNumber(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    private static string Number(float value)
    {
        return value.ToString("R", CultureInfo.InvariantCulture);
    }
}
