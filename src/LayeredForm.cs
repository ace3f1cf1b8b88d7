/*
 * Borderless, topmost form kept off the taskbar, whose content is pushed as a 32-bit ARGB bitmap
 * through UpdateLayeredWindow instead of being painted. UpdateLayeredBitmap selects the bitmap
 * into a memory DC compatible with the screen. It then blends it at the form's current position
 * with per-pixel alpha and a constant opacity, and releases the GDI handles it took.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

public class LayeredForm : Form
{
    public LayeredForm()
    {
        this.FormBorderStyle = FormBorderStyle.None;
        this.ShowInTaskbar = false;
        this.TopMost = true;
    }

    public void UpdateLayeredBitmap(Bitmap bitmap, int opacity)
    {
        // Bitmaps without a 32bpp ARGB format are ignored silently, since per-pixel alpha needs an
        // alpha channel.
        if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
        {
            return;
        }

        IntPtr screenDc = NativeMethods.GetDC(IntPtr.Zero);
        IntPtr memDc = NativeMethods.CreateCompatibleDC(screenDc);
        IntPtr hBitmap = IntPtr.Zero;
        IntPtr oldBitmap = IntPtr.Zero;
        try
        {
            hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
            oldBitmap = NativeMethods.SelectObject(memDc, hBitmap);
            var size = new NativeMethods.Size(bitmap.Width, bitmap.Height);
            var sourcePoint = new NativeMethods.Point(0, 0);
            var topPos = new NativeMethods.Point(this.Left, this.Top);
            var blend = default(NativeMethods.BlendFunction);
            blend.BlendOp = 0;
            blend.BlendFlags = 0;
            // The cast keeps only the low byte, so opacity should be 0 to 255; 300 would become
            // 44.
            blend.SourceConstantAlpha = (byte)opacity;
            // AlphaFormat 1 (AC_SRC_ALPHA) and the final flag 2 (ULW_ALPHA) select blending with
            // the bitmap's own alpha channel.
            blend.AlphaFormat = 1;
            NativeMethods.UpdateLayeredWindow(this.Handle, screenDc, ref topPos, ref size, memDc, ref sourcePoint, 0, ref blend, 2);
        }
        finally
        {
            NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);
            if (hBitmap != IntPtr.Zero)
            {
                // The previous bitmap is selected back before DeleteObject, since a GDI bitmap
                // still selected into a DC cannot be deleted.
                NativeMethods.SelectObject(memDc, oldBitmap);
                NativeMethods.DeleteObject(hBitmap);
            }
            NativeMethods.DeleteDC(memDc);
        }
    }
}
