using System;

namespace Alrinor.Scanning.Measurement
{
    /// <summary>
    /// Intensity palettes (index = ceil(255 · intensity)) and BMP canvas helpers.
    /// </summary>
    public static class ImageUtils
    {
        public static readonly byte[] IntensityMapRed = GreyRamp();
        public static readonly byte[] IntensityMapGreen = GreyRamp();
        public static readonly byte[] IntensityMapBlue = GreyRamp();

        // Rainbow ramp: blue for low intensities through cyan, green and yellow to red.
        public static readonly byte[] CycloneIntensityMapRed = RainbowRamp(0);
        public static readonly byte[] CycloneIntensityMapGreen = RainbowRamp(1);
        public static readonly byte[] CycloneIntensityMapBlue = RainbowRamp(2);

        /// <summary>
        /// Pastes a 24-bit BMP into a black canvas of canvasWidth x canvasHeight and returns the
        /// canvas as a BMP. x and y place the image's top-left corner, counted from the canvas's
        /// top-left. With wrapAround the canvas is a full turn: columns beyond either edge come
        /// in at the other. The result is widened by marginLeft and marginRight columns that, with
        /// wrapAround, repeat the canvas's opposite edge so a texture seam has overlap.
        /// </summary>
        public static byte[] MergeImageInCanvas(byte[] image, int x, int y, int canvasWidth, int canvasHeight, bool wrapAround, int marginLeft, int marginRight)
        {
            if (BitConverter.ToInt16(image, 28) != 24)
            {
                throw new ArgumentException("Only 24-bit bitmaps can be merged", "image");
            }

            var dataOffset = BitConverter.ToInt32(image, 10);
            var width = BitConverter.ToInt32(image, 18);
            var height = BitConverter.ToInt32(image, 22);
            var bottomUp = height > 0;
            height = Math.Abs(height);
            var srcStride = (width * 3 + 3) & ~3;

            var outWidth = marginLeft + canvasWidth + marginRight;
            var canvas = new BitmapImage(outWidth, canvasHeight);
            var dst = canvas.BitmapArray;

            for (int row = 0; row < height; row++)
            {
                var cy = y + row;
                if (cy < 0 || cy >= canvasHeight)
                {
                    continue;
                }

                var srcRow = dataOffset + (bottomUp ? height - 1 - row : row) * srcStride;
                for (int col = 0; col < width; col++)
                {
                    var cx = x + col;
                    if (wrapAround)
                    {
                        cx = Mod(cx, canvasWidth);
                    }
                    else if (cx < 0 || cx >= canvasWidth)
                    {
                        continue;
                    }

                    Array.Copy(image, srcRow + 3 * col, dst, canvas.GetPixelOffset(marginLeft + cx, canvasHeight - 1 - cy), 3);
                }
            }

            if (wrapAround)
            {
                for (int cy = 0; cy < canvasHeight; cy++)
                {
                    for (int ox = 0; ox < outWidth; ox++)
                    {
                        if (ox < marginLeft || ox >= marginLeft + canvasWidth)
                        {
                            var from = marginLeft + Mod(ox - marginLeft, canvasWidth);
                            Array.Copy(dst, canvas.GetPixelOffset(from, cy), dst, canvas.GetPixelOffset(ox, cy), 3);
                        }
                    }
                }
            }

            return dst;
        }

        private static int Mod(int value, int modulus)
        {
            var m = value % modulus;
            return m < 0 ? m + modulus : m;
        }

        private static byte[] GreyRamp()
        {
            var map = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                map[i] = (byte)i;
            }

            return map;
        }

        /// <summary>Channel 0 = red, 1 = green, 2 = blue of a hue running from 240° down to 0°.</summary>
        private static byte[] RainbowRamp(int channel)
        {
            var map = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                var hue = 4.0 * (255 - i) / 255; // 4 = blue, 3 = cyan, 2 = green, 1 = yellow, 0 = red
                var value = channel == 0 ? 2 - hue : channel == 1 ? Math.Min(hue, 4 - hue) : hue - 2;
                value = Math.Max(0, Math.Min(1, value));
                map[i] = (byte)Math.Round(255 * value);
            }

            return map;
        }
    }
}
