/*
 * Tests four support pieces: range blob slices written by line and read back through
 * ScanBlobDecoderCache, the BMP bytes of BitmapImage, the agreement of Euler, matrix and
 * quaternion rotations, and the checksum of LwpoBlobSlice. Tests that write files use a
 * per-instance temporary folder, which Dispose removes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Alrinor.Scanning.Data;
using Alrinor.Scanning.Mathematics;
using Alrinor.Scanning.Measurement;
using Xunit;

namespace Alrinor.Scanning.Tests
{
    public class SupportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sup_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        private static byte[] Line(int i)
        {
            return Enumerable.Range(0, 20 + 7 * i).Select(k => (byte)(k * 31 + i)).ToArray();
        }

        private string WriteSlice(string name, params int[] lines)
        {
            var slice = new P20RangeBlobSlice(_folder, "S", name, 0, 0, 0, Guid.NewGuid(), 10, 4, 1);
            foreach (var i in lines)
            {
                var data = Line(i);
                slice.WriteBinaryData(new BinaryData { LineNumber = i, Size = data.Length, Data = new MemoryStream(data) });
            }
            slice.Close();
            return Path.Combine(_folder, "S", name);
        }

        [Fact]
        public void RangeSliceLinesAreReadBackThroughTheDecoderCache()
        {
            var first = WriteSlice("S_0_0.raw", 2, 0, 1);
            var second = WriteSlice("S_1_0.raw", 3, 4);

            using (var cache = new ScanBlobDecoderCache())
            {
                foreach (var file in new[] { first, second })
                {
                    cache.Add(BlobSliceDecoderFactory.Create<IRangeBlobSliceDecoder>(new FileStream(file, FileMode.Open, FileAccess.Read), BinaryType.RangePassRawXYZAmp));
                }

                // Lines are requested out of order and across both files; -1 and 5 lie outside
                // both, so no decoder is found.
                foreach (var i in new[] { 4, 0, 3, 2, 1 })
                {
                    var decoder = cache.FindBlobSliceDecoder(i);
                    Assert.Equal(BinaryType.RangePassRawXYZAmp, decoder.BlobBinaryType);
                    var read = new MemoryStream();
                    decoder.GetLineStream(i).CopyTo(read);
                    Assert.Equal(Line(i), read.ToArray());
                }
                Assert.Null(cache.FindBlobSliceDecoder(-1));
                Assert.Null(cache.FindBlobSliceDecoder(5));
            }
        }

        [Fact]
        public void BitmapImageIsABmpWithThePixelsDrawn()
        {
            // Width 5 pads each row from 15 to 16 bytes; y = 0 is the bottom row.
            var image = new BitmapImage(5, 3);
            // Row y = 0 is Bitmap's bottom row, numbered 2 of 3 because Bitmap counts rows from
            // the top, and y = 2 is Bitmap row 0; undrawn pixels read as black.
            image.DrawPixel(1, 0, 255, 0, 0);
            image.DrawPixel(image.GetPixelOffset(4, 2), 0, 0, 255);

            using (var bitmap = new Bitmap(new MemoryStream(image.BitmapArray)))
            {
                Assert.Equal(new Size(5, 3), bitmap.Size);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, 2).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(4, 0).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
            }
        }

        [Theory]
        [InlineData(0.3, -0.2, 1.1)]
        [InlineData(3.0, 0.1, -0.2)]
        [InlineData(0.1, 3.0, 0.2)]
        [InlineData(0.2, 0.1, 3.0)]
        public void RotationConversionsAgree(double x, double y, double z)
        {
            // The Euler-to-matrix-to-quaternion round trip must agree to 12 decimal places; each
            // case after the first puts a 3.0 radian angle on a different axis.
            var euler = Matrix.RotationMatrixFromEulerAngles(Vector.FromValues(new[] { x, y, z }));
            var back = Matrix.RotationMatrixFromQuaternion(Quaternion.FromRotationMatrix(euler));
            // A rotation about z alone is the quaternion (cos z/2, 0, 0, sin z/2).
            var aboutZ = Matrix.RotationMatrixFromEulerAngles(Vector.FromValues(new[] { 0, 0, z }));
            var quatZ = Matrix.RotationMatrixFromQuaternion(new Quaternion(new[] { Math.Cos(z / 2), 0, 0, Math.Sin(z / 2) }));

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Assert.Equal(euler[i, j], back[i, j], 12);
                    Assert.Equal(aboutZ[i, j], quatZ[i, j], 12);
                }
            }
        }

        [Fact]
        public void LwpoSliceChecksumLeavesTheDataToBeStored()
        {
            var data = Encoding.ASCII.GetBytes("123456789");
            var slice = new LwpoBlobSlice(_folder, "L", "calib.lwpo", LwpoType.Calib, Guid.NewGuid());
            slice.WriteBinaryData(new BinaryData { Size = data.Length, Data = new MemoryStream(data) });
            slice.Close();

            // The checksum is taken over the written bytes, and the file must still hold them
            // unchanged.
            Assert.Equal(0xCBF43926u, slice.Crc32);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_folder, "L", "calib.lwpo")));
        }
    }
}
