/*
 * Overlays a tagged value: a 16-bit VarEnum type code at offset 0, three padding shorts, and value
 * fields that all share offset 8. GetValue reads only the field that the type code selects.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[StructLayout(LayoutKind.Explicit)]
public struct VariantValue
{
    [FieldOffset(0)]
    short vt;
    [FieldOffset(2)]
    short iPad3;
    [FieldOffset(4)]
    short iPad2;
    [FieldOffset(6)]
    short iPad1;
    [FieldOffset(8)]
    sbyte cVal;
    [FieldOffset(8)]
    byte bVal;
    [FieldOffset(8)]
    short iVal;
    [FieldOffset(8)]
    ushort uiVal;
    [FieldOffset(8)]
    int lVal;
    [FieldOffset(8)]
    uint ulVal;
    [FieldOffset(8)]
    long hVal;
    [FieldOffset(8)]
    ulong uhVal;
    [FieldOffset(8)]
    float fltVal;
    [FieldOffset(8)]
    double dblVal;
    [FieldOffset(8)]
    StateSnapshot blob;
    [FieldOffset(8)]
    DateTime date;
    [FieldOffset(8)]
    bool boolVal;
    [FieldOffset(8)]
    int scode;
    [FieldOffset(8)]
    System.Runtime.InteropServices.ComTypes.FILETIME filetime;
    [FieldOffset(8)]
    IntPtr pwszVal;

    /// <summary>
    /// Copies blob.Index bytes one at a time starting at blob.Handle; a count of 0 yields an empty
    /// array.
    /// </summary>
    internal byte[] ReadBlobBytes()
    {
        var data = new byte[blob.Index];
        for (int i = 0; i < blob.Index; i++)
        {
            data[i] = Marshal.ReadByte((IntPtr)((long)blob.Handle + i));
        }
        return data;
    }

    public object GetValue()
    {
        switch ((VarEnum)vt)
        {
            case VarEnum.VT_I1: return this.cVal;
            case VarEnum.VT_I2: return this.iVal;
            case VarEnum.VT_I4: return this.lVal;
            case VarEnum.VT_I8: return this.hVal;
            case VarEnum.VT_INT: return this.lVal;
            case VarEnum.VT_UI4: return this.ulVal;
            // Reads a null-terminated UTF-16 string from the pointer; nothing here frees it.
            case VarEnum.VT_LPWSTR: return Marshal.PtrToStringUni(pwszVal);
            case VarEnum.VT_BLOB: return this.ReadBlobBytes();
        }
        // Any other type yields its name as text instead of a value, for example
        // "VarEnum.VT_BOOL".
        return "VarEnum." + ((VarEnum)vt).ToString();
    }
}
