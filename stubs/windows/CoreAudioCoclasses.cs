// Stands in for two Windows COM objects off Windows, as managed classes over the stand-in audio state
// (AudioStandInState.cs): CPolicyConfigClient (IPolicyConfig, which sets the default device) and
// MMDeviceEnumerator as the project's own NativeEnumeratorClass (NativeEnumerator). Slots nobody
// calls answer E_NOTIMPL.
using System;
using NAudio.CoreAudioApi;

public class PolicyConfigClient : IPolicyConfig
{
    private readonly AudioStandInState state = AudioStandInState.Current();

    /// <summary>
    /// Moves the role to the device, writes the state and raises OnDefaultDeviceChanged when the
    /// default for the role changed.
    /// </summary>
    public int SetDefaultEndpoint(string deviceId, Role role)
    {
        return state.SetDefault(deviceId, role);
    }

    public int GetMixFormat(string deviceId, IntPtr format) => AudioStandInState.E_NOTIMPL;
    public int GetDeviceFormat(string deviceId, bool getDefault, IntPtr format) => AudioStandInState.E_NOTIMPL;
    public int ResetDeviceFormat(string deviceId) => AudioStandInState.E_NOTIMPL;
    public int SetDeviceFormat(string deviceId, IntPtr endpointFormat, IntPtr mixFormat) => AudioStandInState.E_NOTIMPL;
    public int GetProcessingPeriod(string deviceId, bool getDefault, IntPtr defaultPeriod, IntPtr minimumPeriod) => AudioStandInState.E_NOTIMPL;
    public int SetProcessingPeriod(string deviceId, IntPtr period) => AudioStandInState.E_NOTIMPL;
    public int GetShareMode(string deviceId, IntPtr mode) => AudioStandInState.E_NOTIMPL;
    public int SetShareMode(string deviceId, IntPtr mode) => AudioStandInState.E_NOTIMPL;
    public int GetPropertyValue(string deviceId, bool fxStore, IntPtr key, IntPtr value) => AudioStandInState.E_NOTIMPL;
    public int SetPropertyValue(string deviceId, bool fxStore, IntPtr key, IntPtr value) => AudioStandInState.E_NOTIMPL;
    public int SetEndpointVisibility(string deviceId, bool visible) => AudioStandInState.E_NOTIMPL;
}

public class NativeEnumeratorClass : NativeEnumerator
{
    private readonly AudioStandInState state = AudioStandInState.Current();

    public int EnumAudioEndpoints(AudioStateInfo dataFlow, uint stateMask, out NativeEndpointCollection devices)
    {
        devices = null;
        return AudioStandInState.E_NOTIMPL;
    }

    /// <summary>
    /// GetDefaultAudioEndpoint: E_NOTFOUND when there is no default.
    /// </summary>
    public int GetDevice(AudioStateInfo dataFlow, AudioRole role, out NativeComHandle endpoint)
    {
        lock (state.Sync)
        {
            StandInDevice device = dataFlow == AudioStateInfo.Render ? state.DefaultFor((Role)role) : null;
            endpoint = device == null ? null : new StandInEndpoint(device.Id);
            return device == null ? AudioStandInState.E_NOTFOUND : 0;
        }
    }

    public int GetDevice(string id, out NativeComHandle device)
    {
        lock (state.Sync)
        {
            device = state.Find(id) == null ? null : new StandInEndpoint(id);
            return device == null ? AudioStandInState.E_NOTFOUND : 0;
        }
    }
}

/// <summary>
/// An endpoint (IMMDevice) of the stand-in state, under each name the project gives IMMDevice.
/// </summary>
internal sealed class StandInEndpoint : NativeDevice, NativeComHandle, IEndpointNative
{
    public readonly string Id;

    public StandInEndpoint(string id)
    {
        Id = id;
    }
}
