// Stand-in for Unity's Texture2D: keeps the bytes it was loaded from and reads a PNG's size from its IHDR;
// EncodeToPNG gives those PNG bytes, or a real blank (transparent) RGBA PNG of the texture's size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            // Only PNG is read here, whereas Unity's LoadImage also decodes JPG.
            if (!IsPng(bytes)) return false;
            width = BigEndian(bytes, 16);
            height = BigEndian(bytes, 20);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // Unity re-encodes the decoded pixels, so its bytes can differ from the loaded file;
            // this stub hands back the loaded file as it was.
            if (IsPng(data)) return (byte[])data.Clone();
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal))
                z.Write(new byte[(width * 4 + 1) * height]);
            var png = new MemoryStream();
            png.Write(Signature);
            var ihdr = new byte[13];
            Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static bool IsPng(byte[] b) => b != null && b.Length >= 24 && b.AsSpan(0, 8).SequenceEqual(Signature);
        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        static void Put(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var b = new byte[body.Length + 12];
            Put(b, 0, (uint)body.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            body.CopyTo(b, 8);
            Put(b, b.Length - 4, Crc(b, 4, body.Length + 4));
            s.Write(b);
        }

        static uint Crc(byte[] b, int start, int count)
        {
            uint c = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }
    }
}
