using System;
using System.Collections.Generic;

namespace DPSF
{
	public delegate void UpdateParticleDelegate<T>(T cParticle, float fElapsedTimeInSeconds);
	public delegate void InitializeParticleDelegate<T>(T cParticle);
	public delegate void UpdateParticleSystemDelegate(float fElapsedTimeInSeconds);

	/// <summary>
	/// The functions run on every particle each Update, lowest execution order first; equal
	/// orders run in the order they were added.
	/// </summary>
	[Serializable]
	public class ParticleEventList<T>
	{
		private struct Entry
		{
			public UpdateParticleDelegate<T> Function;
			public int ExecutionOrder;
		}
		private readonly List<Entry> mcEvents = new List<Entry>();

		public void AddEveryTimeEvent(UpdateParticleDelegate<T> cFunction, int iExecutionOrder = 0)
		{
			int iIndex = mcEvents.Count;
			while (iIndex > 0 && mcEvents[iIndex - 1].ExecutionOrder > iExecutionOrder)
				iIndex--;
			mcEvents.Insert(iIndex, new Entry { Function = cFunction, ExecutionOrder = iExecutionOrder });
		}

		public void RemoveAllEvents()
		{
			mcEvents.Clear();
		}

		internal void Run(T cParticle, float fElapsedTimeInSeconds)
		{
			for (int i = 0; i < mcEvents.Count; i++)
				mcEvents[i].Function(cParticle, fElapsedTimeInSeconds);
		}
	}

	/// <summary>
	/// The clock of a whole particle system and the functions timed on it.
	/// </summary>
	[Serializable]
	public class ParticleSystemLifetimeData
	{
		public enum EndOfLifeOptions
		{
			/// <summary>The clock starts again from 0.</summary>
			Repeat,
			/// <summary>The clock stops at the end of its lifetime until it is changed.</summary>
			GoIntoHoldingModeWhenFinished
		}

		public EndOfLifeOptions EndOfLifeOption = EndOfLifeOptions.Repeat;
		/// <summary>Length of the clock in seconds; 0 means the timed events never run.</summary>
		public float Lifetime = 0;
		internal float ElapsedTime = 0;
	}

	/// <summary>
	/// Name kept for particle systems written against the older event API.
	/// </summary>
	public static class CParticleSystemEvents
	{
		public static class EParticleSystemEndOfLifeOptions
		{
			public const ParticleSystemLifetimeData.EndOfLifeOptions Repeat = ParticleSystemLifetimeData.EndOfLifeOptions.Repeat;
			public const ParticleSystemLifetimeData.EndOfLifeOptions GoIntoHoldingModeWhenFinished = ParticleSystemLifetimeData.EndOfLifeOptions.GoIntoHoldingModeWhenFinished;
		}
	}

	[Serializable]
	public class ParticleSystemEventList
	{
		private class TimedEvent
		{
			public float Time;
			public UpdateParticleSystemDelegate Function;
			public int ExecutionOrder;
			public int Group;
		}
		private readonly List<TimedEvent> mcEvents = new List<TimedEvent>();
		public ParticleSystemLifetimeData LifetimeData = new ParticleSystemLifetimeData();

		public void AddTimedEvent(float fTimeInSeconds, UpdateParticleSystemDelegate cFunction, int iExecutionOrder = 0, int iGroup = 0)
		{
			int iIndex = mcEvents.Count;
			while (iIndex > 0 && mcEvents[iIndex - 1].ExecutionOrder > iExecutionOrder)
				iIndex--;
			mcEvents.Insert(iIndex, new TimedEvent { Time = fTimeInSeconds, Function = cFunction, ExecutionOrder = iExecutionOrder, Group = iGroup });
		}

		public void RemoveAllEvents()
		{
			mcEvents.Clear();
		}

		public void RemoveAllEventsInGroup(int iGroup)
		{
			mcEvents.RemoveAll(e => e.Group == iGroup);
		}

		/// <summary>
		/// Advances the clock and runs the events whose time falls inside this step.
		/// </summary>
		internal void Update(float fElapsedTimeInSeconds)
		{
			ParticleSystemLifetimeData cData = LifetimeData;
			if (cData.Lifetime <= 0 || mcEvents.Count == 0)
				return;
			if (cData.EndOfLifeOption == ParticleSystemLifetimeData.EndOfLifeOptions.GoIntoHoldingModeWhenFinished && cData.ElapsedTime >= cData.Lifetime)
				return;

			float fStart = cData.ElapsedTime;
			float fEnd = fStart + fElapsedTimeInSeconds;
			foreach (TimedEvent cEvent in mcEvents.ToArray())
			{
				// Events at time 0 run on the first step of each pass of the clock
				if ((cEvent.Time > fStart || (cEvent.Time == 0 && fStart == 0)) && cEvent.Time <= fEnd)
					cEvent.Function(fElapsedTimeInSeconds);
			}

			if (fEnd < cData.Lifetime)
				cData.ElapsedTime = fEnd;
			else if (cData.EndOfLifeOption == ParticleSystemLifetimeData.EndOfLifeOptions.Repeat)
				cData.ElapsedTime = 0;
			else
				cData.ElapsedTime = cData.Lifetime;
		}
	}
}
