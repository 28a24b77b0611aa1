using System;
using System.Collections.Generic;
using System.Linq;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Audio
{
    public class SoundEngine
    {
        class SoundFileContainer
        {
            public static int UNIQUE_ID = 0;
            public int ID = 0;
            public List<SoundFile> soundFiles = new List<SoundFile>();
            public int curIndex = 0;

            public SoundFileContainer()
            {
                ID = UNIQUE_ID++;
            }

            public SoundFile currentSoundFile
            {
                get
                {
                    return soundFiles[curIndex];
                }
            }

            /// <summary>
            /// Plays the sound effect at the sound effect volume.
            /// </summary>
            /// <param name="offset"></param>
            public void PlaySoundEffect(int offset)
            {
                PlaySound(offset, GameEngine.Instance.GetSoundFXVolume());
            }

            /// <summary>
            /// Plays the sound at the music volume.
            /// </summary>
            /// <param name="offset"></param>
            public void PlaySound(int offset)
            {
                PlaySound(offset, GameEngine.Instance.GetMusicVolume());
            }

            public void PlaySound(int offset, float volume)
            {
                // determine what the next sound index should be...
                curIndex++;

                if (curIndex >= soundFiles.Count)
                    curIndex = 0;

                currentSoundFile.PausePoint = SoundFile.PAUSE_DEFAULT_VAL;
                this.currentSoundFile.Position = 0;
                this.currentSoundFile.Offset = TimeSpan.FromMilliseconds(offset);
                this.currentSoundFile.mChannelStream.Volume = volume;
            }

            public void StopSound()
            {
                currentSoundFile.PausePoint = SoundFile.PAUSE_DEFAULT_VAL;
                this.currentSoundFile.Position = this.currentSoundFile.Length;
            }

            public string currentSoundFileName
            {
                get
                {
                    return soundFiles[curIndex].FileName;
                }
            }

            public void Dispose()
            {
                for (int i = 0; i < soundFiles.Count; i++)
                {
                    soundFiles[i].Dispose();
                }
                soundFiles.Clear();
                soundFiles = null;
            }
        }

        // singleton object.
        private static readonly SoundEngine mSoundEngine = new SoundEngine();

        // the sound list.
        private List<SoundFileContainer> mSoundList;

        // The sound engine
        private SoundEngine() { }

        /// <summary>
        /// The singleton instance
        /// </summary>
        public static SoundEngine Instance
        {
            get
            {
                return mSoundEngine;
            }
        }

        /// <summary>
        /// Initializes the sound engine
        /// </summary>
        public void Initialize()
        {
            mSoundList = new List<SoundFileContainer>();
        }

        /// <summary>
        /// Loads a sound
        /// </summary>
        public int LoadSound(string fileName, string fileLocation, int numToKeepInMemory)
        {
            // to prevent stuttering by loading a "new" sound file, preload all at once. We load a set number of sounds up front.

            // make sure it isn't already loaded.
            for (int i = 0; i < mSoundList.Count; i++)
            {
                if (fileName == mSoundList[i].currentSoundFileName)
                {
                    return i;
                }
            }

            // yay, we get a new sound to load. Figure out how many we should load up front, load them, and then add them to our sound engine list.
            SoundFileContainer container = new SoundFileContainer();

            // load as many as we need
            for (int i = 0; i < numToKeepInMemory; i++)
            {
                SoundFile newFile = new SoundFile();
                newFile.Init(fileName, fileLocation);
                container.soundFiles.Add(newFile);
            }

            // add to our list...
            mSoundList.Add(container);

            return container.ID;
        }

        /// <summary>
        /// Plays a specific sound at an offset
        /// </summary>
        public void PlaySound(int id, int offset)
        {
            // go ahead and search until we find the sound we want.
            SoundFileContainer container = GetSound(id);
            container.PlaySound(offset);
        }

        public void PlaySound(int id)
        {
            // go ahead and search until we find the sound we want.
            SoundFileContainer container = GetSound(id);
            if (container != null)
            {
                container.PlaySound(0);
            }
        }

        public void PlaySoundEffect(int id)
        {
            // go ahead and search until we find the sound we want.
            SoundFileContainer container = GetSound(id);

            if (container != null)
            {
                container.PlaySoundEffect(0);
            }
        }

        public void PlaySound(string fileName)
        {
            // go ahead and search until we find the sound we want.
            SoundFileContainer container = GetSound(fileName);
            container.PlaySound(0);
        }

        public void PlaySound(string fileName, bool loop)
        {
            // go ahead and search until we find the sound we want.
            SoundFileContainer container = GetSound(fileName);
            container.PlaySound(0);
        }

        public void PlaySound(string fileName, int offset)
        {
            SoundFileContainer container = GetSound(fileName);
            container.PlaySound(offset);
        }

        public void ModifyMusicVolume(string fileName, float volume)
        {
            SoundFileContainer container = GetSound(fileName);
            container.currentSoundFile.mChannelStream.Volume = GameEngine.Instance.GetMusicVolume() * volume;
        }

        public void StopSound(int id)
        {
            SoundFileContainer container = GetSound(id);
            container.StopSound();
        }

        public void StopSound(string fileName)
        {
            SoundFileContainer container = GetSound(fileName);
            container.StopSound();
        }

        public void PauseSound(string fileName)
        {
            SoundFile sound = GetSound(fileName).currentSoundFile;
            if (sound.PausePoint == SoundFile.PAUSE_DEFAULT_VAL)
            {
                sound.mPauseMillisecond = sound.CurrentOffsetInMilliseconds;
                sound.PausePoint = sound.Position;
                sound.Position = sound.Length;
            }
        }

        public double GetSoundOffset(int id)
        {
            SoundFile sound = GetSound(id).currentSoundFile;
            return sound.CurrentOffsetInMilliseconds;
        }

        public double GetSoundOffset(string fileName)
        {
            SoundFile sound = GetSound(fileName).currentSoundFile;
            return sound.CurrentOffsetInMilliseconds;
        }

        public void SetSoundOffset(string fileName, double offset)
        {
            SoundFile sound = GetSound(fileName).currentSoundFile;
            sound.Position += (int)offset;
        }

        public bool GetIsPaused(string fileName)
        {
            SoundFile sound = GetSound(fileName).currentSoundFile;
            return sound.PausePoint != SoundFile.PAUSE_DEFAULT_VAL;
        }

        public void ResumeSound(string fileName)
        {
            if (GetIsPaused(fileName))
            {
                SoundFile sound = GetSound(fileName).currentSoundFile;
                if (sound.PausePoint != SoundFile.PAUSE_DEFAULT_VAL)
                {
                    sound.Position = sound.PausePoint;
                    sound.PausePoint = SoundFile.PAUSE_DEFAULT_VAL;
                }
            }
        }

        /// <summary>
        /// Unloads the sound engine's content.
        /// </summary>
        public void UnloadContent()
        {
            for (int i = 0; i < mSoundList.Count; i++)
            {
                mSoundList[i].Dispose();
            }
        }

        /// <summary>
        /// Gets a sound with the specific ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private SoundFileContainer GetSound(int id)
        {
            for (int idx = 0; idx < mSoundList.Count; ++idx)
            {
                if (mSoundList[idx].ID == id)
                {
                    return mSoundList[idx];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a sound container with a specific filename
        /// </summary>
        private SoundFileContainer GetSound(string fileName)
        {
            for (int idx = 0; idx < mSoundList.Count; ++idx)
            {
                if (mSoundList[idx].currentSoundFileName == fileName)
                {
                    return mSoundList[idx];
                }
            }

            return null;
        }
    }
}
