/*
 * Converts bitmaps to and from base64 text and makes a colour-inverted copy of an image.
 * Base64ToBitmap and BitmapToBase64 pair up, but saving re-encodes as JPEG, so a round trip is
 * lossy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace Cyrinia.SettingsDB.Helpers
{
    public class BitmapHelper
    {
        #region Public Methods

        public static Bitmap Base64ToBitmap(string base64String)
        {
            // Empty text yields null, matching what BitmapToBase64 returns for a null image.
            if (base64String.Length == 0) return null;

            var bytes = Convert.FromBase64String(base64String);
            var ms = new MemoryStream(bytes, 0, bytes.Length);
            var source = new Bitmap(ms);
            // Copying into a new Bitmap frees the result from the stream, which GDI+ otherwise
            // needs open for the bitmap's lifetime.
            var image = new Bitmap(source);
            source.Dispose();
            ms.Close();
            return image;
        }

        public static string BitmapToBase64(Bitmap image)
        {
            if (image == null) return "";
            var ms = new MemoryStream();
            // JPEG drops transparency and is lossy.
            image.Save(ms, ImageFormat.Jpeg);
            var imageBytes = ms.ToArray();
            ms.Close();
            var base64String = Convert.ToBase64String(imageBytes);

            return base64String;
        }

        public static Bitmap InvertBitmapColors(Image bmp)
        {
            Bitmap tmpBitmap = new Bitmap(bmp);
            Color clrPxl;
            for (int x = 0; x <= tmpBitmap.Width - 1; x++)
            {
                for (int y = 0; y <= tmpBitmap.Height - 1; y++)
                {
                    clrPxl = tmpBitmap.GetPixel(x, y);
                    // Alpha is forced opaque; for example, (10, 200, 255) becomes (245, 55, 0).
                    clrPxl = Color.FromArgb(255, 255 - clrPxl.R, 255 - clrPxl.G, 255 - clrPxl.B);
                    tmpBitmap.SetPixel(x, y, clrPxl);
                }
            }

            return tmpBitmap;
        }

        #endregion Public Methods
    }
}
