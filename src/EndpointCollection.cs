/// <summary>
/// Wraps a native endpoint collection: the count and each indexed item are fetched from it on every
/// access, failing HRESULTs become exceptions, and each indexer read creates a new device wrapper.
/// </summary>
public sealed class EndpointCollection
{
    private NativeEndpointCollection collection_;

    internal EndpointCollection(NativeEndpointCollection collection)
    {
        collection_ = collection;
    }

    public NativeDeviceWrapper this[int index]
    {
        get
        {
            IEndpointNative endpoint;
            System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(collection_.Item(index, out endpoint));
            return new NativeDeviceWrapper(endpoint);
        }
    }

    public int GetEndpointCount()
    {
        int count;
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(collection_.GetCount(out count));
        return count;
    }
}
