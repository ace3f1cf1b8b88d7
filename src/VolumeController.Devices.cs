using NAudio.CoreAudioApi;
using MasterVolumeHotkeyController.Models;

public sealed partial class VolumeController
{
    /// <summary>
    /// Handles a default device change on the form's thread.
    /// </summary>
    /// <param name="deviceId">The new default device id.</param>
    /// <param name="role">The role the device became the default for.</param>
    private void HandleDefaultDeviceChange(string deviceId, Role role)
    {
        // Only the role the program uses goes on: Windows notifies each role in turn, and a call
        // for another role would take the new id without reloading, so the matching call that
        // follows would be skipped as unchanged. The role passed on is the active one, so the
        // reload is unconditional, which DefaultRole.None asks for.
        if (role == WinApi.GetAudioRole())
            OnDefaultDeviceChanged(deviceId, DefaultRole.None);
    }

    /// <summary>
    /// Handles a device state change on the form's thread.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    /// <param name="state">The new state.</param>
    private void HandleDeviceStateChange(string deviceId, DeviceState state)
    {
        // A device that is no longer active is dropped with its tick player. Disposing the device
        // also ends its volume notification.
        if (state != DeviceState.Active)
        {
            MMDevice device;
            if (Devices.TryRemove(deviceId, out device) && device != null)
                device.Dispose();

            AudioMixerPlayer player;
            if (TickSound != null && TickSound.Devices.TryRemove(deviceId, out player) && player != null)
                player.Dispose();
        }

        // A null id and DefaultRole.None make OnDefaultDeviceChanged add new active devices, read
        // the default device again, reload the level and rebuild the device list.
        OnDefaultDeviceChanged(null, DefaultRole.None);
    }

    /// <summary>
    /// Sets the level of a device.
    /// </summary>
    /// <param name="level">The level, 0–1.</param>
    /// <param name="deviceId">The device id.</param>
    public void SetVolumeLevel(decimal level, string deviceId)
    {
        try
        {
            MMDevice device;
            if (!string.IsNullOrEmpty(deviceId) && Devices.TryGetValue(deviceId, out device) && device != null)
            {
                // The default device goes through ApplyDeviceVolume, so the cap, the cached level
                // and mute-on-zero hold. Another device only gets its scalar, kept within 0–1.
                if (deviceId == DefaultDeviceId)
                    ApplyDeviceVolume(device, level * 100, false);
                else
                    device.AudioEndpointVolume.MasterVolumeLevelScalar = (float)System.Math.Max(0, System.Math.Min(1, level));
            }
        }
        catch { }
    }

    /// <summary>
    /// Mutes or unmutes a device.
    /// </summary>
    /// <param name="mute">if set to <c>true</c> [mute].</param>
    /// <param name="deviceId">The device id.</param>
    public void SetDeviceMute(bool mute, string deviceId)
    {
        // SetMute acts on any known device id, the default one included, without a tick.
        SetMute(mute, false, null, deviceId);
    }
}
