/*
 * Pairs an index with a handle; Reset sets both to zero.
 */
using System;
using System.Windows.Forms;

internal struct StateSnapshot
{
    public int Index;
    public IntPtr Handle;

    private void Reset()
    {
        this.Index = 0;
        this.Handle = IntPtr.Zero;
    }
}
