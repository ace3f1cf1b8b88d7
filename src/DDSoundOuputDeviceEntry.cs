/// <summary>
/// One output device as an item of a device combo box: the device id and the name shown.
/// </summary>
public sealed class DDSoundOuputDeviceEntry
{
    public DDSoundOuputDeviceEntry(string id, string name)
    {
        ID = id;
        DeviceName = name;
    }

    public string ID { get; }

    public string DeviceName { get; }

    /// <summary>
    /// The combo box shows this text for the item.
    /// </summary>
    public override string ToString()
    {
        return DeviceName;
    }
}
