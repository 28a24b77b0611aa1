using System;
using Microsoft.Xna.Framework;

namespace DPSF
{
	/// <summary>
	/// The root of every particle: its age and lifetime.
	/// </summary>
	[Serializable]
	public class DPSFParticle
	{
		/// <summary>How long the particle lives, in seconds.</summary>
		public float Lifetime;
		/// <summary>How long the particle has been alive, in seconds.</summary>
		public float ElapsedTime;

		/// <summary>Age as a fraction of the lifetime: 0 at birth, 1 at death.</summary>
		public float NormalizedElapsedTime
		{
			get { return (Lifetime > 0) ? MathHelper.Clamp(ElapsedTime / Lifetime, 0, 1) : 1; }
		}

		public virtual void Reset()
		{
			Lifetime = 0;
			ElapsedTime = 0;
		}

		public virtual void CopyFrom(DPSFParticle ParticleToCopy)
		{
			Lifetime = ParticleToCopy.Lifetime;
			ElapsedTime = ParticleToCopy.ElapsedTime;
		}
	}

	/// <summary>
	/// The data every particle family shares: position, motion, size and colour.
	/// </summary>
	[Serializable]
	public class DefaultBaseParticle : DPSFParticle
	{
		public Vector3 Position;
		public Vector3 Velocity;
		public Vector3 Acceleration;
		/// <summary>Speed lost per second.</summary>
		public float Friction;
		public Color Color;
		public Color StartColor;
		public Color EndColor;
		public float StartSize;
		public float EndSize;
		private float mfSize;

		/// <summary>The drawn size, in world units.</summary>
		public virtual float Size
		{
			get { return mfSize; }
			set { mfSize = value; }
		}

		public override void Reset()
		{
			base.Reset();
			Position = Velocity = Acceleration = Vector3.Zero;
			Friction = 0;
			Color = StartColor = EndColor = Color.White;
			Size = StartSize = EndSize = 0;
		}

		public override void CopyFrom(DPSFParticle ParticleToCopy)
		{
			base.CopyFrom(ParticleToCopy);
			DefaultBaseParticle cOther = (DefaultBaseParticle)ParticleToCopy;
			Position = cOther.Position;
			Velocity = cOther.Velocity;
			Acceleration = cOther.Acceleration;
			Friction = cOther.Friction;
			Color = cOther.Color;
			StartColor = cOther.StartColor;
			EndColor = cOther.EndColor;
			StartSize = cOther.StartSize;
			EndSize = cOther.EndSize;
			Size = cOther.Size;
		}
	}

	/// <summary>
	/// A sprite that always faces the camera, turned by Rotation in the screen plane.
	/// </summary>
	[Serializable]
	public class DefaultPointSpriteParticle : DefaultBaseParticle
	{
		/// <summary>Rotation in the screen plane, in radians.</summary>
		public float Rotation;
		/// <summary>Radians per second.</summary>
		public float RotationalVelocity;

		public override void Reset()
		{
			base.Reset();
			Rotation = RotationalVelocity = 0;
		}

		public override void CopyFrom(DPSFParticle ParticleToCopy)
		{
			base.CopyFrom(ParticleToCopy);
			DefaultPointSpriteParticle cOther = (DefaultPointSpriteParticle)ParticleToCopy;
			Rotation = cOther.Rotation;
			RotationalVelocity = cOther.RotationalVelocity;
		}
	}

	/// <summary>
	/// A quad in world space; its local Z axis is its normal.
	/// </summary>
	[Serializable]
	public class DefaultTexturedQuadParticle : DefaultBaseParticle
	{
		public Quaternion Orientation;
		/// <summary>Radians per second about the quad's own axes.</summary>
		public Vector3 RotationalVelocity;
		public Vector3 RotationalAcceleration;
		public float Width;
		public float Height;

		/// <summary>Sets width and height together; reads the width.</summary>
		public override float Size
		{
			get { return Width; }
			set { Width = Height = value; }
		}

		/// <summary>
		/// The direction the quad faces. Setting it turns the quad the shortest way, so its spin
		/// about the old normal is kept.
		/// </summary>
		public Vector3 Normal
		{
			get { return Vector3.Transform(Vector3.Backward, Orientation); }
			set
			{
				Vector3 sFrom = Normal;
				Vector3 sTo = Vector3.Normalize(value);
				float fDot = MathHelper.Clamp(Vector3.Dot(sFrom, sTo), -1, 1);
				Vector3 sAxis = Vector3.Cross(sFrom, sTo);
				if (sAxis.LengthSquared() < 1e-10f)
				{
					if (fDot > 0)
						return;
					// Opposite directions: half a turn about the quad's own up axis
					sAxis = Vector3.Transform(Vector3.Up, Orientation);
				}
				Quaternion sTurn = Quaternion.CreateFromAxisAngle(Vector3.Normalize(sAxis), (float)Math.Acos(fDot));
				Orientation = Quaternion.Normalize(sTurn * Orientation);
			}
		}

		public override void Reset()
		{
			base.Reset();
			Orientation = Quaternion.Identity;
			RotationalVelocity = RotationalAcceleration = Vector3.Zero;
		}
	}

	/// <summary>
	/// A quad that shows only a rectangle of its system's texture.
	/// </summary>
	[Serializable]
	public class DefaultTextureQuadTextureCoordinatesParticle : DefaultTexturedQuadParticle
	{
		public Vector2 NormalizedTextureCoordinateLeftTop;
		public Vector2 NormalizedTextureCoordinateRightBottom;

		/// <summary>Sets the width and scales the height by the same factor.</summary>
		public void ScaleToWidth(float fWidth)
		{
			Height *= fWidth / Width;
			Width = fWidth;
		}

		/// <summary>Shows the given pixel rectangle of a texture of the given size.</summary>
		public void SetTextureCoordinates(Rectangle sTextureCoordinates, int iTextureWidth, int iTextureHeight)
		{
			NormalizedTextureCoordinateLeftTop = new Vector2((float)sTextureCoordinates.Left / iTextureWidth, (float)sTextureCoordinates.Top / iTextureHeight);
			NormalizedTextureCoordinateRightBottom = new Vector2((float)sTextureCoordinates.Right / iTextureWidth, (float)sTextureCoordinates.Bottom / iTextureHeight);
		}

		public override void Reset()
		{
			base.Reset();
			NormalizedTextureCoordinateLeftTop = Vector2.Zero;
			NormalizedTextureCoordinateRightBottom = Vector2.One;
		}
	}
}
