using System.IO;

namespace Alrinor.Scanning.Mathematics
{
    public static class CRCCalculator
    {
        private static readonly uint[] Table = CreateTable();

        /// <summary>
        /// IEEE 802.3 CRC-32 (as in zip) of the whole stream. The stream position is left where
        /// it was, so the caller can still copy the stream afterwards.
        /// </summary>
        public static uint Crc32(Stream stream)
        {
            var position = stream.Position;
            stream.Position = 0;
            var crc = 0xFFFFFFFFu;
            var buffer = new byte[81920];
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    crc = Table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                }
            }

            stream.Position = position;
            return ~crc;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }

                table[i] = c;
            }

            return table;
        }
    }
}
