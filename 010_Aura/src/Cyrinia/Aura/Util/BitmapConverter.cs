/*
 * Wraps a GDI+ Bitmap as a square WPF BitmapSource of the given size by creating a native GDI
 * bitmap handle, building the source from it, and then deleting the handle.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Cyrinia.Aura.Util
{
    public static class BitmapConverter
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(nint hObject);

        public static BitmapSource BitmapToBitmapSource(this Bitmap bitmap, int size)
        {
            nint hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    nint.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromWidthAndHeight(size, size)
                );
            }
            finally
            {
                // This runs even when creation throws, so the handle made by GetHbitmap is freed
                // on every path.
                DeleteObject(hBitmap);
            }
        }
    }
}
