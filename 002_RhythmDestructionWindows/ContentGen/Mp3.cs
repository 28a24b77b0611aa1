using System;
using System.IO;

namespace ContentGen
{
    /// <summary>
    /// Silent MP3 placeholders: MPEG-1 Layer III frames, 48 kHz, 32 kbps, mono, no CRC. Each frame is
    /// 96 bytes (144 * 32000 / 48000, no padding) and holds 1152 samples (24 ms). Its side information
    /// is all zero (no main data, no Huffman bits), which decodes as silence.
    /// </summary>
    static class Mp3
    {
        const int FrameBytes = 96;
        const int SamplesPerFrame = 1152;
        const int SampleRate = 48000;

        public static void WriteSilence(string path, double seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * SampleRate / SamplesPerFrame));
            byte[] frame = new byte[FrameBytes];
            frame[0] = 0xFF; // sync
            frame[1] = 0xFB; // sync, MPEG-1, Layer III, no CRC
            frame[2] = 0x14; // 32 kbps, 48 kHz, no padding
            frame[3] = 0xC0; // mono
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                for (int i = 0; i < frames; i++)
                {
                    fs.Write(frame, 0, frame.Length);
                }
            }
        }
    }
}
