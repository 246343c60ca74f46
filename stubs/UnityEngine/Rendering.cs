// Stand-in for the Unity engine, which is not rebuilt: cameras and textures; the picture is blank, of the right size.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Camera, render target and texture types that keep only sizes: nothing is drawn or read back,
    /// and EncodeToPNG builds a PNG of the texture's size from zeroed pixel rows.
    /// </summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        // No renderer: nothing is drawn.
        public void Render()
        {
        }
    }

    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        // The target ReadPixels reads; null is the screen.
        public static RenderTexture active;
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture2D : Object
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = MakeCrcTable();

        public FilterMode filterMode;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        // No renderer: the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        // A valid PNG, all black, RGB 8-bit.
        public byte[] EncodeToPNG()
        {
            var raw = new byte[height * (1 + width * 3)];
            var header = new byte[13];
            PutInt(header, 0, (uint)width);
            PutInt(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 2;
            using (var png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", Zlib(raw));
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        /// <summary>
        /// This only checks for the PNG signature and takes the size from the header, without
        /// decoding pixels; Unity also loads JPG data and decodes the image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || !data.Take(8).SequenceEqual(Signature))
            {
                return false;
            }
            width = GetInt(data, 16);
            height = GetInt(data, 20);
            return true;
        }

        // A zlib stream: header, deflate data, big-endian Adler-32.
        static byte[] Zlib(byte[] raw)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x01);
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(raw, 0, raw.Length);
                }
                uint a = 1, b = 0;
                foreach (var value in raw)
                {
                    a = (a + value) % 65521;
                    b = (b + a) % 65521;
                }
                var adler = new byte[4];
                PutInt(adler, 0, (b << 16) | a);
                output.Write(adler, 0, 4);
                return output.ToArray();
            }
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var block = new byte[data.Length + 4];
            Encoding.ASCII.GetBytes(type, 0, 4, block, 0);
            data.CopyTo(block, 4);
            var number = new byte[4];
            PutInt(number, 0, (uint)data.Length);
            png.Write(number, 0, 4);
            png.Write(block, 0, block.Length);
            PutInt(number, 0, Crc(block));
            png.Write(number, 0, 4);
        }

        static uint Crc(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var value in data)
            {
                crc = CrcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        static void PutInt(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        static int GetInt(byte[] data, int offset) => (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect };
    }
}
