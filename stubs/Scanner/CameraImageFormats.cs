// Stand-in for the scanner camera's own picture formats, PGD and DP, and their decoders. The real
// layouts are undocumented; this stand-in assumes:
//   PGD: a camera header of any length followed by one JPEG image, found at its SOI marker FF D8 FF.
//   DP:  raw pixels without header, rows top-down, 3 bytes per pixel (R, G, B), or 1 grey byte
//        per pixel when the slice holds width x height bytes only.
using System;
using System.IO;

namespace Alrinor.Scanning.Measurement
{
    internal sealed class PgdImageBlobSliceDecoder : IImageBlobSliceDecoder
    {
        private readonly Stream _stream;

        public PgdImageBlobSliceDecoder(Stream stream)
        {
            _stream = stream;
        }

        public Stream GetJPEGStream()
        {
            var data = new MemoryStream();
            _stream.CopyTo(data);
            var bytes = data.GetBuffer();
            for (int i = 0; i + 2 < data.Length; i++)
            {
                if (bytes[i] == 0xFF && bytes[i + 1] == 0xD8 && bytes[i + 2] == 0xFF)
                {
                    return new MemoryStream(bytes, i, (int)data.Length - i, false);
                }
            }

            throw new InvalidDataException("PGD picture holds no JPEG image");
        }

        public byte[] Decode(int width, int height)
        {
            throw new NotSupportedException("A PGD picture is read as JPEG");
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }

    internal sealed class DpImageBlobSliceDecoder : IImageBlobSliceDecoder
    {
        private readonly Stream _stream;

        public DpImageBlobSliceDecoder(Stream stream)
        {
            _stream = stream;
        }

        public Stream GetJPEGStream()
        {
            throw new NotSupportedException("A DP picture holds raw pixels");
        }

        public byte[] Decode(int width, int height)
        {
            var data = new MemoryStream();
            _stream.CopyTo(data);
            var pixels = data.GetBuffer();
            int bytesPerPixel;
            if (data.Length >= 3L * width * height)
            {
                bytesPerPixel = 3;
            }
            else if (data.Length >= (long)width * height)
            {
                bytesPerPixel = 1;
            }
            else
            {
                throw new InvalidDataException("DP picture is smaller than its size");
            }

            var bmp = new BitmapImage(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var p = (y * width + x) * bytesPerPixel;
                    var g = pixels[p + bytesPerPixel / 2];
                    // BMP rows run bottom-up, DP rows top-down.
                    bmp.DrawPixel(x, height - 1 - y, pixels[p], g, pixels[p + bytesPerPixel - 1]);
                }
            }

            return bmp.BitmapArray;
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
