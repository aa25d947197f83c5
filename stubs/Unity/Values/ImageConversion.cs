// Stand-in for Unity's UnityEngine.ImageConversion: EncodeToPNG writes the texture's pixels as a real PNG file image;
// LoadImage has no image decoder here: it reads a PNG's or JPEG's size and gives the texture that size, pixels blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (!TryReadSize(data, out var width, out var height)) return false;
            tex.Reinitialize(width, height);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var pixels = tex.GetPixels32();
            var raw = new MemoryStream();
            using (var zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                // PNG rows run top to bottom; Unity's pixel rows run bottom to top.
                for (var y = tex.height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    for (var x = 0; x < tex.width; x++)
                    {
                        var p = pixels[y * tex.width + x];
                        zlib.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4);
                    }
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, tex.width);
            BigEndian(header, 4, tex.height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24) return false;
            if (data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            // JPEG: walk the segments to the first start-of-frame marker.
            for (var i = 2; i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                var marker = data[i + 1];
                var length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        private static void WriteChunk(Stream png, string type, byte[] body)
        {
            var typed = new byte[4 + body.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
            Array.Copy(body, 0, typed, 4, body.Length);
            var length = new byte[4];
            BigEndian(length, 0, body.Length);
            var crc = new byte[4];
            BigEndian(crc, 0, (int)Crc32(typed));
            png.Write(length, 0, 4);
            png.Write(typed, 0, typed.Length);
            png.Write(crc, 0, 4);
        }

        private static void BigEndian(byte[] target, int offset, int value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }

        private static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
