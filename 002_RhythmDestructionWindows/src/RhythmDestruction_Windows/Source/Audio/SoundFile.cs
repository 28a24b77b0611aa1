/*
 * Wraps an MP3 file as a WaveStream that starts playing through DirectSound as soon as Init runs.
 * Reads, position, length and format pass straight to a 32-bit channel stream, while an offset
 * stream over the same reader supplies the song offset and length. Init must be called before
 * other members, since most of them dereference those streams. Playback time is extrapolated from
 * the system tick count while the decoder position stalls.
 */
using System;
using System.Runtime.ExceptionServices;
using NAudio.Wave;

namespace RhythmDestruction_Windows.Source.Audio
{
	public class SoundFile : WaveStream
	{
		//variables
		int mId;
		string mFileName;
		string mLocation;
		public static long PAUSE_DEFAULT_VAL = -1;
		long mPausePoint = PAUSE_DEFAULT_VAL;
		public double mPauseMillisecond=-1;
		double lastGoodMS = -1;

		private double m_curSongOffset = 0;
		private double m_iMilliSecondsSinceStart = 0;

		WaveOffsetStream mOffsetStream;

		public WaveChannel32 mChannelStream;
		public DirectSoundOut mWaveOut;

		static int uniqueID = 0;

		public SoundFile()
		{
			mId = -1;
			mFileName = "";
			mLocation = "";
		}

		public void Init(string fileName, string location)
		{
			mFileName = fileName;
			mLocation = location;

			
			//Init mp3 file streams
			Mp3FileReader mp = new Mp3FileReader(location);

			mChannelStream = new WaveChannel32(mp);

			mOffsetStream = new WaveOffsetStream(mp);

			Position = Length;

			// The argument is the desired output latency in milliseconds.
			mWaveOut = new DirectSoundOut(50);

			mWaveOut.Init(mChannelStream);

			mWaveOut.Play();


			// IDs come from a static counter in Init order, so an object keeps -1 until Init runs.
			mId = uniqueID++;
		}

		public override long Length
		{
            get { return mChannelStream.Length; }
		}

		public int ID
		{
			get { return mId; }
		}
		public string FileName

		{
			get { return mFileName; }
		}
		public IWavePlayer WaveOut { 
			get { return mWaveOut; } 
		}

		public TimeSpan Offset
		{
			get { return mOffsetStream.SourceOffset; }
			set { mOffsetStream.SourceOffset = value; }
		}

		public double CurrentOffsetInMilliseconds
		{
			get
			{
				double previousOffset = m_curSongOffset;
				m_curSongOffset = CurrentTime.TotalMilliseconds;

				// If the reported time is nonzero and unchanged since the last read, this adds the
				// milliseconds elapsed since it last changed: stuck at 1000 ms with 30 ticks gone,
				// it returns 1030.
				if (m_curSongOffset != 0 && previousOffset == m_curSongOffset)
				{
					m_iMilliSecondsSinceStart = m_curSongOffset + (Environment.TickCount - lastGoodMS);
				}
				else
				{
					lastGoodMS = Environment.TickCount;
					m_iMilliSecondsSinceStart = m_curSongOffset;
				}
				return m_iMilliSecondsSinceStart;
			}
		}
		public double LengthInMilliseconds
		{
			get { return mOffsetStream.SourceLength.TotalMilliseconds; }
		}
		public long PausePoint
		{
			get { return mPausePoint; }
			set { mPausePoint = value; }
		}

		public bool GetIsPlaying()
		{
			// Counts as playing while the current time plus the offset is still before the total
			// time.
			return CurrentTime + Offset < TotalTime;
		}

		#region OVERRIDE WaveStream

		public override int BlockAlign
		{
			get { return mChannelStream.BlockAlign; }
		}
		public override WaveFormat WaveFormat
		{
			get { return mChannelStream.WaveFormat; }
		}
		public override long Position
		{
			get { return mChannelStream.Position; }
			set { mChannelStream.Position = value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (mOffsetStream != null)
			{
				mOffsetStream.Dispose();
				mOffsetStream = null;
			}
			if (mChannelStream != null)
			{
				mChannelStream.Dispose();
				mChannelStream = null;
			}
			if (mWaveOut != null)
			{
				mWaveOut.Dispose();
			}

			base.Dispose(disposing);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return mChannelStream.Read(buffer, offset, count);
		}

		#endregion //OVERRIDE WaveStream
	}
}
