using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZenLibrary.Rules.Tests
{
    /// <summary>
    /// Makes the music folders, MP3 files and pictures that the rule tests check.
    /// </summary>
    internal static class Media
    {
        private static readonly int[] bitRates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        private static readonly int[] sampleRates = { 44100, 48000, 32000 };

        public static DirectoryInfo NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// Writes ten MPEG-1 Layer III frames, each a 4-byte header and a zero payload, then lets
        /// setTags fill the file's tags through TagLib. A VBR file gets a Xing header in its first
        /// frame.
        /// </summary>
        public static FileInfo Mp3(int kbps = 160, int sampleRate = 44100, bool mono = false, bool vbr = false, Action<TagLib.Tag> setTags = null)
        {
            int frameLength = 144000 * kbps / sampleRate;
            byte[] data = new byte[frameLength * 10];
            for (int offset = 0; offset < data.Length; offset += frameLength)
            {
                data[offset] = 0xFF;
                data[offset + 1] = 0xFB;
                data[offset + 2] = (byte)(Array.IndexOf(bitRates, kbps) << 4 | Array.IndexOf(sampleRates, sampleRate) << 2);
                data[offset + 3] = (byte)(mono ? 0xC0 : 0x00);
            }
            if (vbr)
            {
                int xing = mono ? 21 : 36;
                new byte[] { (byte)'X', (byte)'i', (byte)'n', (byte)'g', 0, 0, 0, 3, 0, 0, 0, 10 }.CopyTo(data, xing);
                BitConverter.GetBytes(data.Length).CopyTo(data, xing + 12);
                Array.Reverse(data, xing + 12, 4);
            }
            string path = Path.Combine(NewFolder().FullName, "track.mp3");
            File.WriteAllBytes(path, data);
            if (setTags != null)
            {
                using (TagLib.File file = TagLib.File.Create(path))
                {
                    setTags(file.Tag);
                    file.Save();
                }
            }
            return new FileInfo(path);
        }

        public static byte[] Png(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
