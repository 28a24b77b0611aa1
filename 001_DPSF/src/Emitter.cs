using System;
using Microsoft.Xna.Framework;

namespace DPSF
{
	/// <summary>
	/// Where and how fast a particle system emits.
	/// </summary>
	[Serializable]
	public class ParticleEmitter
	{
		public PositionData PositionData = new PositionData();
		public OrientationData OrientationData = new OrientationData();
		/// <summary>The continuous rate, used while EmitParticlesAutomatically is on.</summary>
		public float ParticlesPerSecond = 100;
		public bool EmitParticlesAutomatically = true;
		/// <summary>Particles emitted all at once by the next Update, whatever EmitParticlesAutomatically says.</summary>
		public int BurstParticles = 0;
		/// <summary>The part of a particle owed by the rate, carried to the next frame.</summary>
		internal float mfParticlesOwed = 0;
	}

	[Serializable]
	public class PositionData
	{
		public Vector3 Position = Vector3.Zero;
	}

	[Serializable]
	public class OrientationData
	{
		public Quaternion Orientation = Quaternion.Identity;
	}

	/// <summary>
	/// The ranges new particles draw their properties from.
	/// </summary>
	[Serializable]
	public class ParticleInitialProperties
	{
		public float LifetimeMin = 1, LifetimeMax = 1;
		public Vector3 PositionMin, PositionMax;
		public Vector3 VelocityMin, VelocityMax;
		public Vector3 AccelerationMin, AccelerationMax;
		public float FrictionMin, FrictionMax;
		public float RotationMin, RotationMax;
		public float RotationalVelocityMin, RotationalVelocityMax;
		public float StartSizeMin = 1, StartSizeMax = 1, EndSizeMin = 1, EndSizeMax = 1;
		public Color StartColorMin = Color.White, StartColorMax = Color.White, EndColorMin = Color.White, EndColorMax = Color.White;
		/// <summary>True: one random blend of min and max. False: each colour channel is drawn by itself.</summary>
		public bool InterpolateBetweenMinAndMaxColors = false;
		public bool VelocityIsAffectedByEmittersOrientation = false;
		/// <summary>Adds the emitter's position once, when the particle is initialised.</summary>
		public bool PositionIsAffectedByEmittersPosition = true;
	}
}
