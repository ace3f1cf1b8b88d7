/// <summary>
/// Snapshot of an endpoint's current volume step and step count, read once in the constructor; a
/// failing HRESULT becomes an exception, so no instance exists without both values. The getters
/// return the captured values, not live ones.
/// </summary>
public sealed class VolumeStepInfo
{
    private uint nStep;
    private uint nStepCount;

    internal VolumeStepInfo(ChannelVolumeApi api)
    {
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(api.GetVolumeStepInfo(out this.nStep, out this.nStepCount));
    }

    public uint GetCurrentStep()
    {
        return this.nStep;
    }

    public uint GetStepCount()
    {
        return this.nStepCount;
    }
}

/// <summary>
/// Same pattern for the decibel range: minimum, maximum and increment are captured at construction,
/// and a failing HRESULT throws instead.
/// </summary>
public sealed class VolumeRange
{
    private float flMinDb;
    private float flMaxDb;
    private float flIncrementDb;

    internal VolumeRange(ChannelVolumeApi api)
    {
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(api.GetVolumeRange(out this.flMinDb, out this.flMaxDb, out this.flIncrementDb));
    }

    public float GetMinDecibels()
    {
        return this.flMinDb;
    }

    public float GetMaxDecibels()
    {
        return this.flMaxDb;
    }

    public float GetIncrementDecibels()
    {
        return this.flIncrementDb;
    }
}
