using System;
using System.Collections.Generic;

namespace DPSF
{
	/// <summary>
	/// The parameters of a particle system's drawing. "xColorBlendAmount" blends between the
	/// texture's own colour (0) and the texture tinted by the particle's colour (1).
	/// </summary>
	public class ParticleEffect
	{
		public readonly ParticleEffectParameterCollection Parameters = new ParticleEffectParameterCollection();

		public ParticleEffect()
		{
			Parameters["xColorBlendAmount"].SetValue(1f);
		}

		internal float ColorBlendAmount
		{
			get { return Parameters["xColorBlendAmount"].GetValueSingle(); }
		}
	}

	public class ParticleEffectParameterCollection
	{
		private readonly Dictionary<string, ParticleEffectParameter> mcParameters = new Dictionary<string, ParticleEffectParameter>();

		public ParticleEffectParameter this[string sName]
		{
			get
			{
				ParticleEffectParameter cParameter;
				if (!mcParameters.TryGetValue(sName, out cParameter))
					mcParameters[sName] = cParameter = new ParticleEffectParameter();
				return cParameter;
			}
		}
	}

	public class ParticleEffectParameter
	{
		private float mfValue;

		public void SetValue(float fValue) { mfValue = fValue; }

		public float GetValueSingle() { return mfValue; }
	}
}
