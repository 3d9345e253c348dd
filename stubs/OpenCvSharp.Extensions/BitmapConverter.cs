// Stand-in for OpenCvSharp4.Extensions, which the package registry does not serve.
// It holds the one call the program makes (MediaDisplayer.ToBitmapImage): an 8-bit,
// 3-channel BGR frame as VideoCapture delivers it, copied into a System.Drawing.Bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    internal static class BitmapConverter
    {
        public static Bitmap ToBitmap(Mat src)
        {
            if (src.Type() != MatType.CV_8UC3)
                throw new ArgumentException($"Only 8-bit BGR frames are converted, not {src.Type()}.", nameof(src));

            int width = src.Width, height = src.Height;
            var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try
            {
                // Format24bppRgb keeps its bytes in B, G, R order, as the frame does; only the row
                // padding differs, so each row is copied on its own with both strides.
                var row = new byte[width * 3];
                long srcStep = src.Step();
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(src.Data + (nint)(y * srcStep), row, 0, row.Length);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return bmp;
        }
    }
}
