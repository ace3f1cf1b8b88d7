/*
 * Holds two unrelated helpers. ForEachIndex steps an ArrayIndexIterator over an array of any rank
 * and calls the action with the array and the iterator's indices until AdvanceIndex returns false.
 * AudioDeviceEnumerator wraps a native device enumerator, refuses construction when the OS major
 * version is below 6, and turns failing HRESULTs from its three GetDevice lookups into exceptions.
 */
using System;

public static class ArrayExtensions
{
    public static void ForEachIndex(this Array array, Action<Array, int[]> action)
    {

        // Empty arrays return before the iterator is built; otherwise the do-while calls the
        // action at least once.
        if (array.LongLength == 0)
            return;
        ArrayIndexIterator walker = new ArrayIndexIterator(array);
        do action(array, walker.indices);
        while (walker.AdvanceIndex());
    }
}

public sealed class AudioDeviceEnumerator
{
    private NativeEnumerator comobj_ = new NativeEnumeratorClass() as NativeEnumerator;

    public AudioDeviceEnumerator()
    {
        if (Environment.OSVersion.Version.Major < 6)
        {
            throw new NotSupportedException("This functionality is not supported before Windows Vista.");
        }
    }

    public Device GetDevice(AudioStateInfo dataFlow, DeviceRole2 role)
    {
        NativeDevice device;
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(comobj_.GetDevice(dataFlow, role, out device));
        return new Device(device);
    }

    public ComServiceLocator GetDevice(AudioStateInfo dataFlow, AudioRole role)
    {
        NativeComHandle handle = null;
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(comobj_.GetDevice(dataFlow, role, out handle));
        return new ComServiceLocator(handle);
    }

    public ComServiceLocator GetDevice(string deviceId)
    {
        NativeComHandle handle = null;
        System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(comobj_.GetDevice(deviceId, out handle));
        return new ComServiceLocator(handle);
    }
}
