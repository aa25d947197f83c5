// Stand-in for the PsdParser library used by the game's PSD import tools: reads the header, the layer records and the
// 8-bit RGB channel data (raw or RLE) of a Photoshop .psd file; other files fail with a clear error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PsdParser
{
    public interface IPSD
    {
    }

    public enum BoundaryType
    {
        Normal,
        OpenFolder,
        ClosedFolder,
        Divider
    }

    public class PSDRect
    {
        public int left;
        public int top;
        public int width;
        public int height;
    }

    public class PSDChannel
    {
        public short id;
        public byte[] data;
    }

    public class PSDHeaderInfo
    {
        public int width;
        public int height;
    }

    public class PSDLayerInfo
    {
        public PSDLayer[] layers;
    }

    public class PSDLayer
    {
        public string name;
        public PSDRect area;
        public PSDChannel[] channels;
        public BoundaryType groupStatus;

        public bool groupStarted => groupStatus == BoundaryType.OpenFolder || groupStatus == BoundaryType.ClosedFolder;
        public int pitch => area.width * channels.Length;

        // Pixels row by row from the top, each as B, G, R (and A when the layer has alpha).
        public byte[] mergeChannels()
        {
            var order = new short[] { 2, 1, 0, -1 }.Where(id => channels.Any(c => c.id == id)).Select(id => channels.First(c => c.id == id).data).ToArray();
            var pixels = area.width * area.height;
            var bytes = new byte[pixels * order.Length];
            for (var p = 0; p < pixels; p++)
            {
                for (var c = 0; c < order.Length; c++)
                {
                    bytes[p * order.Length + c] = order[c][p];
                }
            }
            return bytes;
        }
    }

    public class PSD
    {
        public string fileName;
        public PSDHeaderInfo headerInfo;
        public PSDLayerInfo layerInfo;
        private Reader reader;

        public void loadHeader(string file)
        {
            fileName = file;
            reader = new Reader(File.ReadAllBytes(file));
            if (reader.Length < 26 || Encoding.ASCII.GetString(reader.Bytes(4)) != "8BPS")
            {
                throw new InvalidDataException(file + ": not a PSD file");
            }
            var version = reader.U16();
            reader.Skip(8); // reserved bytes, channel count
            var height = (int)reader.U32();
            var width = (int)reader.U32();
            var depth = reader.U16();
            var mode = reader.U16();
            if (version != 1 || depth != 8 || mode != 3)
            {
                throw new InvalidDataException(file + ": only 8-bit RGB PSD files are supported");
            }
            headerInfo = new PSDHeaderInfo { width = width, height = height };
        }

        public void loadData()
        {
            if (reader == null)
            {
                throw new InvalidOperationException("loadHeader must come first");
            }
            reader.Skip((int)reader.U32()); // color mode data
            reader.Skip((int)reader.U32()); // image resources
            var layers = new List<PSDLayer>();
            if (reader.U32() > 0 && reader.U32() > 0)
            {
                var count = Math.Abs(reader.I16());
                var lengths = new List<(short id, int length)[]>();
                for (var i = 0; i < count; i++)
                {
                    layers.Add(ReadRecord(out var channels));
                    lengths.Add(channels);
                }
                for (var i = 0; i < count; i++)
                {
                    var layer = layers[i];
                    var kept = new List<PSDChannel>();
                    foreach (var (id, length) in lengths[i])
                    {
                        var end = reader.Position + length;
                        if (id >= -1 && id <= 2)
                        {
                            kept.Add(new PSDChannel { id = id, data = ReadChannel(layer.area.width, layer.area.height) });
                        }
                        reader.Position = end;
                    }
                    layer.channels = kept.ToArray();
                }
            }
            layerInfo = new PSDLayerInfo { layers = layers.ToArray() };
        }

        private PSDLayer ReadRecord(out (short id, int length)[] channels)
        {
            int top = reader.I32(), left = reader.I32(), bottom = reader.I32(), right = reader.I32();
            var layer = new PSDLayer { area = new PSDRect { left = left, top = top, width = right - left, height = bottom - top } };
            channels = new (short, int)[reader.U16()];
            for (var c = 0; c < channels.Length; c++)
            {
                channels[c] = (reader.I16(), (int)reader.U32());
            }
            reader.Skip(12); // blend mode, opacity, clipping, flags
            var extraEnd = (int)reader.U32() + reader.Position;
            reader.Skip((int)reader.U32()); // mask data
            reader.Skip((int)reader.U32()); // blending ranges
            var nameLength = reader.Bytes(1)[0];
            layer.name = Encoding.Latin1.GetString(reader.Bytes(nameLength));
            reader.Skip((4 - (nameLength + 1) % 4) % 4);
            while (reader.Position + 12 <= extraEnd)
            {
                reader.Skip(4);
                var key = Encoding.ASCII.GetString(reader.Bytes(4));
                var length = (int)reader.U32();
                var next = reader.Position + length;
                if (key == "luni")
                {
                    layer.name = Encoding.BigEndianUnicode.GetString(reader.Bytes((int)reader.U32() * 2)).TrimEnd('\0');
                }
                else if (key == "lsct" || key == "lsdk")
                {
                    layer.groupStatus = (BoundaryType)reader.U32();
                }
                reader.Position = next;
            }
            reader.Position = extraEnd;
            return layer;
        }

        private byte[] ReadChannel(int width, int height)
        {
            var compression = reader.U16();
            if (compression == 0)
            {
                return reader.Bytes(width * height);
            }
            if (compression != 1)
            {
                throw new InvalidDataException(fileName + ": unsupported channel compression " + compression);
            }
            var rowLengths = Enumerable.Range(0, height).Select(_ => reader.U16()).ToArray();
            var data = new byte[width * height];
            var at = 0;
            foreach (var rowLength in rowLengths)
            {
                var rowEnd = reader.Position + rowLength;
                while (reader.Position < rowEnd)
                {
                    var n = (sbyte)reader.Bytes(1)[0];
                    if (n >= 0)
                    {
                        var literal = reader.Bytes(n + 1);
                        Array.Copy(literal, 0, data, at, literal.Length);
                        at += literal.Length;
                    }
                    else if (n != -128)
                    {
                        var value = reader.Bytes(1)[0];
                        for (var k = 0; k < 1 - n; k++)
                        {
                            data[at++] = value;
                        }
                    }
                }
            }
            return data;
        }

        private class Reader
        {
            private readonly byte[] bytes;
            public int Position;

            public Reader(byte[] bytes)
            {
                this.bytes = bytes;
            }

            public int Length => bytes.Length;

            public byte[] Bytes(int count)
            {
                if (count < 0 || Position + count > bytes.Length)
                {
                    throw new InvalidDataException("PSD file ends too early");
                }
                var result = new byte[count];
                Array.Copy(bytes, Position, result, 0, count);
                Position += count;
                return result;
            }

            public void Skip(int count) => Bytes(count);
            public ushort U16() => (ushort)(Bytes(1)[0] << 8 | Bytes(1)[0]);
            public short I16() => (short)U16();
            public uint U32() => (uint)U16() << 16 | U16();
            public int I32() => (int)U32();
        }
    }

    public static class ImageUtil
    {
        // Width and height of a PNG file, from its IHDR chunk.
        public static (int width, int height) GetDimensions(string path)
        {
            var bytes = File.ReadAllBytes(path);
            if (bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G')
            {
                throw new InvalidDataException(path + ": not a PNG file");
            }
            return (bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19], bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]);
        }
    }
}
