using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{ 
	#region Particles

	//An example of a custom particle that derives from the DefaultPointSpriteParticle.  This particle only adds two variables of its own
	//and they are used when rendering the SphereParticleSystem.
	[Serializable()]
	internal class SphereParticle : DefaultPointSpriteParticle
	{	
		//What we are calling the emitter independent position, this will hold the local position of the particle 
		//(since the actual position, Position, is always emitter relative only on the first run of the particle). 
		public Vector3 sEmitterIndependentPosition;
		//Keep track of the rotation velocity of the sphere - Value is in radians/sec
		public Vector3 sPivotRotationVelocity;

		#region Reset()

		/// <summary>
		/// Returns every field to its default so that a reused particle carries nothing over from
		/// its previous life. Both vectors added here go back to zero after the base fields are
		/// cleared. A new field in this class must be cleared here and copied in CopyFrom, or
		/// recycled and cloned particles will keep old values.
		/// </summary>
		public override void Reset()
		{
			//Reset our parent
			base.Reset();

			//Main Variables
			sEmitterIndependentPosition = Vector3.Zero;

			//Rotation Variables
			sPivotRotationVelocity = Vector3.Zero;
		}

		#endregion


		#region CopyFrom(DPSFParticle ParticleToCopy)

		//CopyFrom() is called by the ParticleEngine when we are cloning ParticleSystems and their Particles
		public override void CopyFrom(DPSFParticle ParticleToCopy)
		{
			//Call our parent's CopyFrom function
			base.CopyFrom(ParticleToCopy);
			//Cast the ParticleToCopy variable to type SphereParticle
			SphereParticle CopyFromParticle = (SphereParticle)ParticleToCopy;

			//Copy all variables

			//Position Variables
			sEmitterIndependentPosition = CopyFromParticle.sEmitterIndependentPosition;

			//Rotation/Orientation Variables
			sPivotRotationVelocity = CopyFromParticle.sPivotRotationVelocity;
		}

		#endregion

	}

	#endregion
}
