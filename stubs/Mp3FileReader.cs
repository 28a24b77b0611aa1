// Stands in for NAudio's Mp3FileReader (the NAudio.dll one, which decodes through the Windows-only ACM codec):
// NAudio.Core's Mp3FileReaderBase reads the MP3 frames and NLayer (managed) decodes them.
using System;
using NLayer;

namespace NAudio.Wave
{
    public class Mp3FileReader : Mp3FileReaderBase
    {
        // The game names its files with Windows separators; Linux needs them as '/'.
        public Mp3FileReader(string mp3FileName)
            : base(mp3FileName.Replace('\\', '/'), mp3Format => new NLayerFrameDecompressor(mp3Format))
        {
        }
    }

    /// <summary>
    /// Decodes NAudio's MP3 frames with NLayer, to 16-bit PCM as the ACM codec does (WaveOffsetStream takes only PCM).
    /// </summary>
    class NLayerFrameDecompressor : IMp3FrameDecompressor
    {
        MpegFrameDecoder decoder = new MpegFrameDecoder();
        FrameAdapter frame = new FrameAdapter();
        float[] samples = new float[1152 * 2];

        public NLayerFrameDecompressor(WaveFormat mp3Format)
        {
            OutputFormat = new WaveFormat(mp3Format.SampleRate, 16, mp3Format.Channels);
        }

        public WaveFormat OutputFormat { get; private set; }

        public int DecompressFrame(Mp3Frame mp3Frame, byte[] dest, int destOffset)
        {
            frame.Frame = mp3Frame;
            int count = decoder.DecodeFrame(frame, samples, 0);
            for (int i = 0; i < count; i++)
            {
                short sample = (short)(Math.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                dest[destOffset + 2 * i] = (byte)sample;
                dest[destOffset + 2 * i + 1] = (byte)(sample >> 8);
            }
            return count * 2;
        }

        public void Reset()
        {
            decoder.Reset();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Shows one NAudio Mp3Frame to NLayer: the header fields and a bit reader over the frame's data.
        /// </summary>
        class FrameAdapter : IMpegFrame
        {
            Mp3Frame f;
            int readOffset, bitsHeld;
            ulong bits;

            public Mp3Frame Frame
            {
                set { f = value; Reset(); }
            }

            public int SampleRate { get { return f.SampleRate; } }
            public int SampleRateIndex { get { return (f.RawData[2] >> 2) & 3; } }
            public int FrameLength { get { return f.FrameLength; } }
            public int BitRate { get { return f.BitRate; } }
            public NLayer.MpegVersion Version
            {
                get
                {
                    switch (f.MpegVersion)
                    {
                        case NAudio.Wave.MpegVersion.Version1: return NLayer.MpegVersion.Version1;
                        case NAudio.Wave.MpegVersion.Version2: return NLayer.MpegVersion.Version2;
                        case NAudio.Wave.MpegVersion.Version25: return NLayer.MpegVersion.Version25;
                        default: return NLayer.MpegVersion.Unknown;
                    }
                }
            }
            public NLayer.MpegLayer Layer
            {
                get
                {
                    switch (f.MpegLayer)
                    {
                        case NAudio.Wave.MpegLayer.Layer1: return NLayer.MpegLayer.LayerI;
                        case NAudio.Wave.MpegLayer.Layer2: return NLayer.MpegLayer.LayerII;
                        case NAudio.Wave.MpegLayer.Layer3: return NLayer.MpegLayer.LayerIII;
                        default: return NLayer.MpegLayer.Unknown;
                    }
                }
            }
            // Both enums number the modes as the header does: stereo, joint stereo, dual channel, mono.
            public MpegChannelMode ChannelMode { get { return (MpegChannelMode)(int)f.ChannelMode; } }
            public int ChannelModeExtension { get { return f.ChannelExtension; } }
            public int SampleCount { get { return f.SampleCount; } }
            public int BitRateIndex { get { return f.BitRateIndex; } }
            public bool IsCopyrighted { get { return f.Copyright; } }
            public bool HasCrc { get { return f.CrcPresent; } }
            public bool IsCorrupted { get { return false; } }

            // The side information starts after the 4-byte header and the CRC, if any.
            public void Reset()
            {
                readOffset = f.CrcPresent ? 6 : 4;
                bitsHeld = 0;
            }

            public int ReadBits(int bitCount)
            {
                while (bitsHeld < bitCount)
                {
                    if (readOffset >= f.FrameLength)
                        throw new System.IO.EndOfStreamException();
                    bits = (bits << 8) | f.RawData[readOffset++];
                    bitsHeld += 8;
                }
                bitsHeld -= bitCount;
                return (int)((bits >> bitsHeld) & ((1UL << bitCount) - 1));
            }
        }
    }
}
