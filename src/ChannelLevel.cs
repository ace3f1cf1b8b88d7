using System;
using System.Runtime.InteropServices;

/// <summary>
/// Levels of a single channel of an audio endpoint.
/// </summary>
public sealed class ChannelLevel
{
    private uint channel;
    private ChannelVolumeApi api;

    /// <summary>
    /// Both values are stored as given. A negative index turns into a large unsigned value.
    /// </summary>
    internal ChannelLevel(ChannelVolumeApi t, int channelIndex)
    {
        this.channel = (uint)channelIndex;
        this.api = t;
    }

    /// <summary>
    /// Gets the channel level.
    /// </summary>
    public float GetChannelLevel()
    {
        float num;
        // A failing HRESULT is thrown as an exception rather than returned; the setters behave the
        // same way.
        Marshal.ThrowExceptionForHR(this.api.aov(this.channel, out num));
        return num;
    }

    /// <summary>
    /// Sets the channel level.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetChannelLevel(float value)
    {
        Marshal.ThrowExceptionForHR(this.api.aov(this.channel, value, Guid.Empty));
    }

    /// <summary>
    /// Gets the alternate channel level.
    /// </summary>
    public float GetAltChannelLevel()
    {
        float num;
        Marshal.ThrowExceptionForHR(this.api.aow(this.channel, out num));
        return num;
    }

    /// <summary>
    /// Sets the alternate channel level.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetAltChannelLevel(float value)
    {
        Marshal.ThrowExceptionForHR(this.api.aow(this.channel, value, Guid.Empty));
    }
}
