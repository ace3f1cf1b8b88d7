/// <summary>
/// User interface texts that are not behind StringLookup, in the form of a resource class.
/// </summary>
public static class Strings
{
    /// <summary>
    /// Text of the placeholder entry a device list shows while no device is known.
    /// </summary>
    public static string LoadingDevices
    {
        get { return "Loading devices..."; }
    }
}
