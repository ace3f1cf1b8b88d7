/*
 * Receives Windows Core Audio endpoint notifications through NAudio's IMMNotificationClient and
 * forwards two kinds to subscribed delegates: default-device changes for render flow, and state
 * changes for any device. Subscribers are added and removed through lock-free compare-and-swap
 * loops on the two delegate fields, so registration can run at the same time as callbacks. Each
 * callback reads its field once into a local before the null check and call, so a concurrent
 * removal that empties the field cannot cause a call on null. Device-added, device-removed and
 * property-change notifications are accepted and ignored.
 */
using System;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System.Threading;

public sealed class AudioDeviceNotifier : IMMNotificationClient
{
    /// <summary>
    /// Notify if the default device has changed
    /// </summary>
    private DefaultDeviceChangedHandler defaultDeviceChanged;
    /// <summary>
    /// Notify if the state of a device has changed
    /// </summary>
    private DeviceStateChangedHandler deviceStateChanged;
    /// <summary>
    /// Construct a new default device notifier
    /// </summary>
    public AudioDeviceNotifier()
    {
    }
    /// <summary>
    /// The loop reads the current delegate and builds a combined one. It publishes the result only
    /// if the field still holds what was read; if another thread changed it in between,
    /// CompareExchange returns that newer value and the loop retries from it. Adding the same
    /// handler twice makes it run twice per notification.
    /// </summary>
    public void AddDefaultDeviceChangedHandler(DefaultDeviceChangedHandler client)
    {
        DefaultDeviceChangedHandler threadSafeHandler = this.defaultDeviceChanged;
        DefaultDeviceChangedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            DefaultDeviceChangedHandler prevHandler = (DefaultDeviceChangedHandler)Delegate.Combine(newHandler, client);
            threadSafeHandler = Interlocked.CompareExchange(ref this.defaultDeviceChanged, prevHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }
    /// <summary>
    /// Delegate.Remove drops the last occurrence of client from the invocation list. Removing a
    /// handler that is not subscribed leaves the field as it was, and removing the only one sets it
    /// to null.
    /// </summary>
    public void RemoveDefaultDeviceChangedHandler(DefaultDeviceChangedHandler client)
    {
        DefaultDeviceChangedHandler threadSafeHandler = this.defaultDeviceChanged;
        DefaultDeviceChangedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            DefaultDeviceChangedHandler prevHandler = (DefaultDeviceChangedHandler)Delegate.Remove(newHandler, client);
            threadSafeHandler = Interlocked.CompareExchange(ref this.defaultDeviceChanged, prevHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }
    public void AddDeviceStateChangedHandler(DeviceStateChangedHandler client)
    {
        DeviceStateChangedHandler threadSafeHandler = this.deviceStateChanged;
        DeviceStateChangedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            DeviceStateChangedHandler prevHandler = (DeviceStateChangedHandler)Delegate.Combine(newHandler, client);
            threadSafeHandler = Interlocked.CompareExchange(ref this.deviceStateChanged, prevHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }
    public void RemoveDeviceStateChangedHandler(DeviceStateChangedHandler client)
    {
        DeviceStateChangedHandler threadSafeHandler = this.deviceStateChanged;
        DeviceStateChangedHandler newHandler;
        do
        {
            newHandler = threadSafeHandler;
            DeviceStateChangedHandler prevHandler = (DeviceStateChangedHandler)Delegate.Remove(newHandler, client);
            threadSafeHandler = Interlocked.CompareExchange(ref this.deviceStateChanged, prevHandler, newHandler);
        } while (threadSafeHandler != newHandler);
    }
    /// <summary>
    /// <see cref="IMMNotificationClient.OnDefaultDeviceChanged"/>
    /// </summary>
    public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
    {
        // Capture-flow changes are dropped here. Role is passed through unfiltered, so handlers
        // see changes for each role separately and must filter on it themselves.
        if (flow == DataFlow.Render)
        {
            DefaultDeviceChangedHandler handler = this.defaultDeviceChanged;
            if (handler != null)
            {
                handler(defaultDeviceId, role);
            }
        }
    }
    /// <summary>
    /// <see cref="IMMNotificationClient.OnDeviceAdded"/>
    /// </summary>
    public void OnDeviceAdded(string pwstrDeviceId)
    {
    }
    /// <summary>
    /// <see cref="IMMNotificationClient.OnDeviceRemoved"/>
    /// </summary>
    public void OnDeviceRemoved(string deviceId)
    {
    }
    /// <summary>
    /// <see cref="IMMNotificationClient.OnDeviceStateChanged"/>
    /// </summary>
    public void OnDeviceStateChanged(string deviceId, DeviceState newState)
    {
        // No flow filter applies, so state changes of both render and capture devices reach
        // handlers.
        DeviceStateChangedHandler handler = this.deviceStateChanged;
        if (handler != null)
        {
            handler(deviceId, newState);
        }
    }
    /// <summary>
    /// <see cref="IMMNotificationClient.OnPropertyValueChanged"/>
    /// </summary>
    public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
    {
    }

    public delegate void DefaultDeviceChangedHandler(string deviceId, Role role);
    public delegate void DeviceStateChangedHandler(string deviceId, DeviceState newState);
}
