// Stands in for NAudio's DirectSoundOut (Windows DirectSound, NAudio.Dmo): an IWavePlayer that plays its wave
// provider through MonoGame's DynamicSoundEffectInstance (OpenAL). The provider is read as the device consumes
// the sound, in half-latency buffers as DirectSound refills half its buffer, so the stream's position advances
// with the clock.
// The instance asks for data on the thread that runs FrameworkDispatcher.Update (the Game loop does, every frame).
using System;
using Microsoft.Xna.Framework.Audio;

namespace NAudio.Wave
{
    public class DirectSoundOut : IWavePlayer
    {
        // MonoGame keeps this many buffers queued on a playing instance.
        const int QueuedBuffers = 3;

        int desiredLatency;
        IWaveProvider source;
        DynamicSoundEffectInstance instance;
        byte[] buffer;
        float volume = 1f;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        /// <param name="latency">Milliseconds of sound queued ahead of the device.</param>
        public DirectSoundOut(int latency)
        {
            desiredLatency = latency;
        }

        public void Init(IWaveProvider waveProvider)
        {
            // The game hands a WaveChannel32 (IEEE float); the instance takes 16-bit PCM.
            source = waveProvider.ToSampleProvider().ToWaveProvider16();
            WaveFormat format = source.WaveFormat;
            instance = new DynamicSoundEffectInstance(format.SampleRate, format.Channels == 1 ? AudioChannels.Mono : AudioChannels.Stereo);
            instance.Volume = volume;
            instance.BufferNeeded += delegate { FillQueue(); };
            buffer = new byte[Math.Max(1, format.AverageBytesPerSecond * desiredLatency / 2000 / format.BlockAlign) * format.BlockAlign];
        }

        void FillQueue()
        {
            while (instance.PendingBufferCount < QueuedBuffers)
            {
                int read = source.Read(buffer);
                if (read <= 0)
                    return;
                instance.SubmitBuffer(buffer, 0, read);
            }
        }

        public void Play()
        {
            FillQueue();
            instance.Play();
        }

        public void Stop()
        {
            instance.Stop();
            PlaybackStopped?.Invoke(this, new StoppedEventArgs());
        }

        public void Pause()
        {
            instance.Pause();
        }

        public float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                if (instance != null)
                    instance.Volume = value;
            }
        }

        public PlaybackState PlaybackState
        {
            get
            {
                if (instance == null || instance.State == SoundState.Stopped)
                    return PlaybackState.Stopped;
                return instance.State == SoundState.Paused ? PlaybackState.Paused : PlaybackState.Playing;
            }
        }

        public WaveFormat OutputWaveFormat
        {
            get { return source.WaveFormat; }
        }

        public void Dispose()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }
    }
}
