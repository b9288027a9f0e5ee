/*
 * Shows a 32bpp ARGB bitmap as a control's whole window content, keeping each pixel's alpha.
 * SetBitmap makes a memory DC compatible with the screen, selects a GDI copy of the bitmap into
 * it, ensures the window carries the extended style bit 524288, and then calls UpdateLayeredWindow
 * at the control's current position. The finally block releases the screen DC and deletes the
 * memory DC and GDI bitmap whether or not the update succeeds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Phosphor.Global4.GraphicsExtend
{
    public class PngAlphaForm
    {
        public void SetBitmap(Control form, Bitmap bitmap, byte opacity)
        {
            // Only this format is accepted, because the blend below reads alpha from each source
            // pixel.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                throw new ApplicationException("The bitmap must be 32ppp with alpha-channel.");

            IntPtr screenDc = Win32Api.GetDC(IntPtr.Zero);
            IntPtr memDc = Win32Api.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;
            try
            {
                // Fully transparent black is passed as the background colour for the GDI bitmap.
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                oldBitmap = Win32Api.SelectObject(memDc, hBitmap);
                Win32Api.Size size = new Win32Api.Size(bitmap.Width, bitmap.Height);
                Win32Api.Point pointSource = new Win32Api.Point(0, 0);
                // The window keeps its current screen position; only its content and size are
                // replaced.
                Win32Api.Point topPos = new Win32Api.Point(form.Left, form.Top);
                Win32Api.BLENDFUNCTION blend = new Win32Api.BLENDFUNCTION
                {
                    BlendOp = 0,
                    BlendFlags = 0,
                    SourceConstantAlpha = opacity,
                    AlphaFormat = 1
                };

                int exStyle = Win32Api.GetWindowLong(form.Handle, -20);
                // XOR can only set the bit here, because the test has just shown that it is clear.
                if ((exStyle & 524288) != 524288)
                    Win32Api.SetWindowLong(form.Handle, -20, exStyle ^ 524288);

                Win32Api.UpdateLayeredWindow(form.Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, 2);
            }
            finally
            {
                Win32Api.ReleaseDC(IntPtr.Zero, screenDc);
                // hBitmap is non-null only once GetHbitmap has succeeded. The DC's previous object is
                // selected back first, because a bitmap still selected into a DC should not be
                // deleted.
                if (hBitmap != IntPtr.Zero)
                {
                    Win32Api.SelectObject(memDc, oldBitmap);
                    Win32Api.DeleteObject(hBitmap);
                }
                Win32Api.DeleteDC(memDc);
            }
        }
    }
}
