using System;
using Microsoft.Xna.Framework;

namespace DPSF
{
	/// <summary>
	/// A random number generator with float ranges.
	/// </summary>
	[Serializable]
	public class RandomNumbers : Random
	{
		/// <summary>A uniform float between fMin and fMax.</summary>
		public float Between(float fMin, float fMax)
		{
			return fMin + (float)NextDouble() * (fMax - fMin);
		}

		/// <summary>An int from iMin up to but not including iMax, as Next.</summary>
		public int Between(int iMin, int iMax)
		{
			return Next(iMin, iMax);
		}
	}

	public static class DPSFHelper
	{
		private static readonly RandomNumbers mcRandom = new RandomNumbers();

		/// <summary>The point at the given angle on the unit circle: (cos, sin).</summary>
		public static Vector2 PointOnCircle(float fAngleInRadians)
		{
			return new Vector2((float)Math.Cos(fAngleInRadians), (float)Math.Sin(fAngleInRadians));
		}

		public static float RandomNumberBetween(float fMin, float fMax)
		{
			return mcRandom.Between(fMin, fMax);
		}

		/// <summary>A unit vector in a uniformly random direction.</summary>
		public static Vector3 RandomNormalizedVector()
		{
			float fZ = mcRandom.Between(-1f, 1f);
			float fAngle = mcRandom.Between(0, MathHelper.TwoPi);
			float fRadius = (float)Math.Sqrt(1 - fZ * fZ);
			return new Vector3(fRadius * (float)Math.Cos(fAngle), fRadius * (float)Math.Sin(fAngle), fZ);
		}

		public static Color RandomColor()
		{
			return new Color(mcRandom.Next(256), mcRandom.Next(256), mcRandom.Next(256));
		}

		/// <summary>Each component drawn uniformly between the two vectors' components.</summary>
		public static Vector3 RandomVectorBetweenTwoVectors(Vector3 sMin, Vector3 sMax)
		{
			return new Vector3(mcRandom.Between(sMin.X, sMax.X), mcRandom.Between(sMin.Y, sMax.Y), mcRandom.Between(sMin.Z, sMax.Z));
		}
	}
}

namespace DPSF.ParticleInitializers { static class NamespaceMarker { } }
namespace DPSF.ParticleUpdaters { static class NamespaceMarker { } }
namespace DPSF.ParticleExtenders { static class NamespaceMarker { } }
