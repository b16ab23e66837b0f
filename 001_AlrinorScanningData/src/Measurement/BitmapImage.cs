using System;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// A 24-bit BMP file in memory, black at first. Rows are stored bottom-up, so y = 0 is the
    /// lowest row, and each row is padded to a multiple of 4 bytes.
    /// </summary>
    public class BitmapImage
    {
        private const int HeaderSize = 54;
        private readonly int _stride;

        public BitmapImage(int width, int height)
        {
            _stride = (width * 3 + 3) & ~3;
            var imageSize = _stride * height;
            BitmapArray = new byte[HeaderSize + imageSize];

            // BITMAPFILEHEADER
            BitmapArray[0] = (byte)'B';
            BitmapArray[1] = (byte)'M';
            WriteInt(2, BitmapArray.Length);
            WriteInt(10, HeaderSize);
            // BITMAPINFOHEADER
            WriteInt(14, 40);
            WriteInt(18, width);
            WriteInt(22, height);
            BitmapArray[26] = 1; // planes
            BitmapArray[28] = 24; // bits per pixel
            WriteInt(34, imageSize);
            WriteInt(38, 2835); // 72 dpi
            WriteInt(42, 2835);
        }

        public byte[] BitmapArray { get; private set; }

        public int GetPixelOffset(int x, int y)
        {
            return HeaderSize + y * _stride + 3 * x;
        }

        public void DrawPixel(int x, int y, byte r, byte g, byte b)
        {
            DrawPixel(GetPixelOffset(x, y), r, g, b);
        }

        public void DrawPixel(int offset, byte r, byte g, byte b)
        {
            BitmapArray[offset] = b;
            BitmapArray[offset + 1] = g;
            BitmapArray[offset + 2] = r;
        }

        private void WriteInt(int offset, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, BitmapArray, offset, 4);
        }
    }
}
