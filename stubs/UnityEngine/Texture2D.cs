// Stands in for UnityEngine.Texture2D: a size without pixels; encodes as a transparent PNG of that size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        /// <summary>
        /// Every pixel comes out transparent black because no pixels are kept, where Unity encodes
        /// the texture's real pixels; a width or height of 0 is written as 1, since a PNG image
        /// cannot be empty.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(m_Width, 1);
            int h = Math.Max(m_Height, 1);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            _PutInt(header, 0, w);
            _PutInt(header, 4, h);
            header[8] = 8;
            header[9] = 6;
            _Chunk(png, "IHDR", header);
            MemoryStream data = new MemoryStream();
            using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + w * 4];
                for (int y = 0; y < h; ++y)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            _Chunk(png, "IDAT", data.ToArray());
            _Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void _PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void _Chunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            _PutInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + body.Length; ++i)
            {
                crc ^= i < 8 ? head[i] : body[i - 8];
                for (int k = 0; k < 8; ++k)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            crc ^= 0xFFFFFFFF;
            byte[] tail = new byte[4];
            _PutInt(tail, 0, (int)crc);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            s.Write(tail, 0, 4);
        }
    }
}
