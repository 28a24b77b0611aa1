using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
	/// <summary>
	/// The core every particle system family shares: emission, per-particle events, ageing and
	/// drawing each particle as a textured quad with a BasicEffect shared per GraphicsDevice.
	/// </summary>
	[Serializable]
	public abstract class DPSFParticleSystem<TParticle> where TParticle : DefaultBaseParticle, new()
	{
		private static int miNextID = 0;
		private static BasicEffect mcSharedEffect;

		private readonly int miID = miNextID++;
		private readonly Stack<TParticle> mcInactiveParticles = new Stack<TParticle>();
		private int miMaxParticles = 1000;
		private Matrix msWorld = Matrix.Identity, msView = Matrix.Identity, msProjection = Matrix.Identity;
		[NonSerialized] private VertexPositionColorTexture[] mcVertices = new VertexPositionColorTexture[0];
		[NonSerialized] private short[] miIndices = new short[0];
		[NonSerialized] private BlendState mcBlendState;
		[NonSerialized] private DepthStencilState mcDepthStencilState;
		[NonSerialized] private RasterizerState mcRasterizerState;
		private RenderState mcRenderState = new RenderState();
		private GraphicsDevice mcGraphicsDevice;

		protected DPSFParticleSystem(Game cGame)
		{
			ActiveParticles = new LinkedList<TParticle>();
			Emitter = new ParticleEmitter();
			InitialProperties = new ParticleInitialProperties();
			ParticleEvents = new ParticleEventList<TParticle>();
			ParticleSystemEvents = new ParticleSystemEventList();
			Effect = new ParticleEffect();
			RandomNumber = new RandomNumbers();
		}

		/// <summary>Unique per system, never negative.</summary>
		public int ID { get { return miID; } }
		public LinkedList<TParticle> ActiveParticles { get; private set; }
		public int NumberOfActiveParticles { get { return ActiveParticles.Count; } }
		public ParticleEmitter Emitter { get; private set; }
		public ParticleInitialProperties InitialProperties { get; private set; }
		/// <summary>The camera's position, for particles that face it.</summary>
		public Vector3 CameraPosition { get; set; }
		public Texture2D Texture { get; set; }
		public ParticleEffect Effect { get; private set; }
		public RandomNumbers RandomNumber { get; private set; }
		protected InitializeParticleDelegate<TParticle> ParticleInitializationFunction;
		protected ParticleEventList<TParticle> ParticleEvents { get; private set; }
		protected ParticleSystemEventList ParticleSystemEvents { get; private set; }

		/// <summary>The blend state Draw sets, built from SetRenderState.</summary>
		protected BlendState ParticleBlendState { get { return mcBlendState; } }

		/// <summary>
		/// Readies the system for use; systems override it to run their own setup.
		/// </summary>
		public virtual void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
		{
			InitializeParticleSystem(cGraphicsDevice, cContentManager, miMaxParticles, null);
		}

		/// <summary>
		/// Keeps the device, sets how many particles may live at once, loads the
		/// texture when a name is given and builds the render states. Needs no device itself.
		/// </summary>
		protected void InitializeParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, int iMaxParticles, string sTextureAssetName)
		{
			mcGraphicsDevice = cGraphicsDevice;
			miMaxParticles = iMaxParticles;
			if (cContentManager != null && sTextureAssetName != null)
				Texture = cContentManager.Load<Texture2D>(sTextureAssetName);

			SetRenderState(mcRenderState);
			mcBlendState = mcRenderState.ToBlendState();
			mcDepthStencilState = mcRenderState.ToDepthStencilState();
			mcRasterizerState = mcRenderState.ToRasterizerState();
		}

		/// <summary>
		/// Ages the particles and removes those whose lifetime is over, runs the events on the
		/// others, then emits the burst and what the rate owes.
		/// </summary>
		public void Update(float fElapsedTimeInSeconds)
		{
			LinkedListNode<TParticle> cNode = ActiveParticles.First;
			while (cNode != null)
			{
				LinkedListNode<TParticle> cNext = cNode.Next;
				TParticle cParticle = cNode.Value;
				cParticle.ElapsedTime += fElapsedTimeInSeconds;
				if (cParticle.ElapsedTime >= cParticle.Lifetime)
				{
					ActiveParticles.Remove(cNode);
					mcInactiveParticles.Push(cParticle);
				}
				else
				{
					ParticleEvents.Run(cParticle, fElapsedTimeInSeconds);
				}
				cNode = cNext;
			}

			ParticleSystemEvents.Update(fElapsedTimeInSeconds);

			int iToEmit = Emitter.BurstParticles;
			Emitter.BurstParticles = 0;
			if (Emitter.EmitParticlesAutomatically)
			{
				Emitter.mfParticlesOwed += Emitter.ParticlesPerSecond * fElapsedTimeInSeconds;
				int iOwed = (int)Emitter.mfParticlesOwed;
				Emitter.mfParticlesOwed -= iOwed;
				iToEmit += iOwed;
			}
			for (int i = 0; i < iToEmit; i++)
				AddParticle();
		}

		/// <summary>
		/// Emits one particle now; false when the system already holds its maximum.
		/// </summary>
		public bool AddParticle()
		{
			if (ActiveParticles.Count >= miMaxParticles)
				return false;
			TParticle cParticle = (mcInactiveParticles.Count > 0) ? mcInactiveParticles.Pop() : new TParticle();
			cParticle.Reset();
			if (ParticleInitializationFunction != null)
				ParticleInitializationFunction(cParticle);
			else
				InitializeParticleUsingInitialProperties(cParticle);
			ActiveParticles.AddLast(cParticle);
			return true;
		}

		public void RemoveAllParticles()
		{
			foreach (TParticle cParticle in ActiveParticles)
				mcInactiveParticles.Push(cParticle);
			ActiveParticles.Clear();
		}

		/// <summary>
		/// Lets go of the particles, events and texture. The system holds no GPU resource of its own.
		/// </summary>
		public void Destroy()
		{
			ActiveParticles.Clear();
			mcInactiveParticles.Clear();
			ParticleEvents.RemoveAllEvents();
			ParticleSystemEvents.RemoveAllEvents();
			Texture = null;
		}

		/// <summary>
		/// Sets the particle's properties from InitialProperties, each drawn between its min and max.
		/// </summary>
		protected void InitializeParticleUsingInitialProperties(TParticle cParticle)
		{
			ParticleInitialProperties cProps = InitialProperties;
			cParticle.ElapsedTime = 0;
			cParticle.Lifetime = RandomNumber.Between(cProps.LifetimeMin, cProps.LifetimeMax);
			cParticle.Position = DPSFHelper.RandomVectorBetweenTwoVectors(cProps.PositionMin, cProps.PositionMax);
			if (cProps.PositionIsAffectedByEmittersPosition)
				cParticle.Position += Emitter.PositionData.Position;
			cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(cProps.VelocityMin, cProps.VelocityMax);
			if (cProps.VelocityIsAffectedByEmittersOrientation)
				cParticle.Velocity = Vector3.Transform(cParticle.Velocity, Emitter.OrientationData.Orientation);
			cParticle.Acceleration = DPSFHelper.RandomVectorBetweenTwoVectors(cProps.AccelerationMin, cProps.AccelerationMax);
			cParticle.Friction = RandomNumber.Between(cProps.FrictionMin, cProps.FrictionMax);
			cParticle.StartSize = RandomNumber.Between(cProps.StartSizeMin, cProps.StartSizeMax);
			cParticle.EndSize = RandomNumber.Between(cProps.EndSizeMin, cProps.EndSizeMax);
			cParticle.Size = cParticle.StartSize;
			cParticle.StartColor = RandomColorBetween(cProps.StartColorMin, cProps.StartColorMax, cProps.InterpolateBetweenMinAndMaxColors);
			cParticle.EndColor = RandomColorBetween(cProps.EndColorMin, cProps.EndColorMax, cProps.InterpolateBetweenMinAndMaxColors);
			cParticle.Color = cParticle.StartColor;

			DefaultPointSpriteParticle cSprite = cParticle as DefaultPointSpriteParticle;
			if (cSprite != null)
			{
				cSprite.Rotation = RandomNumber.Between(cProps.RotationMin, cProps.RotationMax);
				cSprite.RotationalVelocity = RandomNumber.Between(cProps.RotationalVelocityMin, cProps.RotationalVelocityMax);
			}
		}

		private Color RandomColorBetween(Color sMin, Color sMax, bool bInterpolate)
		{
			if (bInterpolate)
				return Color.Lerp(sMin, sMax, (float)RandomNumber.NextDouble());
			return new Color(RandomByteBetween(sMin.R, sMax.R), RandomByteBetween(sMin.G, sMax.G),
				RandomByteBetween(sMin.B, sMax.B), RandomByteBetween(sMin.A, sMax.A));
		}

		private int RandomByteBetween(byte bA, byte bB)
		{
			return RandomNumber.Next(Math.Min(bA, bB), Math.Max(bA, bB) + 1);
		}

		#region Particle update functions

		protected void UpdateParticlePositionUsingVelocity(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
		}

		protected void UpdateParticlePositionAndVelocityUsingAcceleration(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			cParticle.Velocity += cParticle.Acceleration * fElapsedTimeInSeconds;
			cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
		}

		/// <summary>Takes Friction units of speed per second off, never turning the particle back.</summary>
		protected void UpdateParticleVelocityUsingFriction(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			float fSpeed = cParticle.Velocity.Length();
			if (fSpeed <= 0 || cParticle.Friction <= 0)
				return;
			float fNewSpeed = Math.Max(0, fSpeed - cParticle.Friction * fElapsedTimeInSeconds);
			cParticle.Velocity *= fNewSpeed / fSpeed;
		}

		/// <summary>Colour, alpha included, from StartColor to EndColor over the lifetime.</summary>
		protected void UpdateParticleColorUsingLerp(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			cParticle.Color = Color.Lerp(cParticle.StartColor, cParticle.EndColor, cParticle.NormalizedElapsedTime);
		}

		protected void UpdateParticleSizeUsingLerp(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			cParticle.Size = MathHelper.Lerp(cParticle.StartSize, cParticle.EndSize, cParticle.NormalizedElapsedTime);
		}

		/// <summary>Opaque at birth, transparent at death.</summary>
		protected void UpdateParticleTransparencyToFadeOutUsingLerp(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			SetAlpha(cParticle, 1 - cParticle.NormalizedElapsedTime);
		}

		/// <summary>Fades in over the first 10% of the lifetime, out over the other 90%.</summary>
		protected void UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			float fT = cParticle.NormalizedElapsedTime;
			SetAlpha(cParticle, (fT < 0.1f) ? fT / 0.1f : (1 - fT) / 0.9f);
		}

		/// <summary>Fades in over the first 10% of the lifetime and out over the last 10%.</summary>
		protected void UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut(DefaultBaseParticle cParticle, float fElapsedTimeInSeconds)
		{
			float fT = cParticle.NormalizedElapsedTime;
			SetAlpha(cParticle, (fT < 0.1f) ? fT / 0.1f : (fT > 0.9f) ? (1 - fT) / 0.1f : 1);
		}

		private static void SetAlpha(DefaultBaseParticle cParticle, float fAlpha)
		{
			cParticle.Color.A = (byte)(MathHelper.Clamp(fAlpha, 0, 1) * 255);
		}

		protected void UpdateParticleSystemEmitParticlesAutomaticallyOn(float fElapsedTimeInSeconds)
		{
			Emitter.EmitParticlesAutomatically = true;
		}

		protected void UpdateParticleSystemEmitParticlesAutomaticallyOff(float fElapsedTimeInSeconds)
		{
			Emitter.EmitParticlesAutomatically = false;
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Alpha blending, depth test on, depth write off, back faces culled. Systems change the
		/// fields after calling the base.
		/// </summary>
		protected virtual void SetRenderState(RenderState cRenderState)
		{
			cRenderState.AlphaBlendEnable = true;
			cRenderState.SourceBlend = Blend.SourceAlpha;
			cRenderState.DestinationBlend = Blend.InverseSourceAlpha;
			cRenderState.BlendFunction = BlendFunction.Add;
			cRenderState.DepthBufferEnable = true;
			cRenderState.DepthBufferWriteEnable = false;
			cRenderState.CullMode = CullMode.CullCounterClockwiseFace;
		}

		/// <summary>
		/// Called after each Draw. The device states Draw replaced are put back by the library.
		/// </summary>
		protected virtual void ResetRenderState(RenderState cRenderState)
		{
		}

		/// <summary>Called before each Draw to set the Effect's parameters.</summary>
		protected virtual void SetEffectParameters()
		{
		}

		public void SetWorldViewProjectionMatrices(Matrix sWorld, Matrix sView, Matrix sProjection)
		{
			msWorld = sWorld;
			msView = sView;
			msProjection = sProjection;
		}

		/// <summary>
		/// Gives the half extents of a particle's quad along its right and up directions, and its
		/// texture rectangle. sCameraRight and sCameraUp span the view plane.
		/// </summary>
		internal abstract void GetQuad(TParticle cParticle, Vector3 sCameraRight, Vector3 sCameraUp,
			out Vector3 sHalfRight, out Vector3 sHalfUp, out Vector2 sTexLeftTop, out Vector2 sTexRightBottom);

		/// <summary>
		/// Draws every active particle. Sets the device states it needs and restores the previous
		/// ones; never begins or ends a SpriteBatch.
		/// </summary>
		public void Draw()
		{
			GraphicsDevice cDevice = mcGraphicsDevice;
			if (cDevice == null || Texture == null || ActiveParticles.Count == 0)
				return;

			SetEffectParameters();
			int iCount = Math.Min(ActiveParticles.Count, short.MaxValue / 4);
			if (mcVertices == null || mcVertices.Length < iCount * 4)
			{
				mcVertices = new VertexPositionColorTexture[iCount * 4];
				miIndices = new short[iCount * 6];
				for (int i = 0; i < iCount; i++)
				{
					miIndices[i * 6 + 0] = (short)(i * 4 + 0);
					miIndices[i * 6 + 1] = (short)(i * 4 + 1);
					miIndices[i * 6 + 2] = (short)(i * 4 + 2);
					miIndices[i * 6 + 3] = (short)(i * 4 + 0);
					miIndices[i * 6 + 4] = (short)(i * 4 + 2);
					miIndices[i * 6 + 5] = (short)(i * 4 + 3);
				}
			}

			Matrix sCamera = Matrix.Invert(msView);
			float fBlend = Effect.ColorBlendAmount;
			int iParticle = 0;
			foreach (TParticle cParticle in ActiveParticles)
			{
				if (iParticle >= iCount)
					break;
				Vector3 sRight, sUp;
				Vector2 sLeftTop, sRightBottom;
				GetQuad(cParticle, sCamera.Right, sCamera.Up, out sRight, out sUp, out sLeftTop, out sRightBottom);
				// The colour blend amount moves the tint from white (texture colour) to the particle colour
				Color sColor = Color.Lerp(Color.White, cParticle.Color, fBlend);
				sColor.A = cParticle.Color.A;
				int v = iParticle * 4;
				mcVertices[v + 0] = new VertexPositionColorTexture(cParticle.Position - sRight + sUp, sColor, sLeftTop);
				mcVertices[v + 1] = new VertexPositionColorTexture(cParticle.Position + sRight + sUp, sColor, new Vector2(sRightBottom.X, sLeftTop.Y));
				mcVertices[v + 2] = new VertexPositionColorTexture(cParticle.Position + sRight - sUp, sColor, sRightBottom);
				mcVertices[v + 3] = new VertexPositionColorTexture(cParticle.Position - sRight - sUp, sColor, new Vector2(sLeftTop.X, sRightBottom.Y));
				iParticle++;
			}

			if (mcSharedEffect == null || mcSharedEffect.IsDisposed || mcSharedEffect.GraphicsDevice != cDevice)
				mcSharedEffect = new BasicEffect(cDevice) { TextureEnabled = true, VertexColorEnabled = true, LightingEnabled = false };
			BasicEffect cEffect = mcSharedEffect;
			cEffect.World = msWorld;
			cEffect.View = msView;
			cEffect.Projection = msProjection;
			cEffect.Texture = Texture;

			BlendState cOldBlend = cDevice.BlendState;
			DepthStencilState cOldDepth = cDevice.DepthStencilState;
			RasterizerState cOldRasterizer = cDevice.RasterizerState;
			SamplerState cOldSampler = cDevice.SamplerStates[0];
			cDevice.BlendState = mcBlendState;
			cDevice.DepthStencilState = mcDepthStencilState;
			cDevice.RasterizerState = mcRasterizerState;
			cDevice.SamplerStates[0] = SamplerState.LinearClamp;

			cEffect.CurrentTechnique.Passes[0].Apply();
			cDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, mcVertices, 0, iParticle * 4, miIndices, 0, iParticle * 2);

			cDevice.BlendState = cOldBlend;
			cDevice.DepthStencilState = cOldDepth;
			cDevice.RasterizerState = cOldRasterizer;
			cDevice.SamplerStates[0] = cOldSampler;
			ResetRenderState(mcRenderState);
		}

		#endregion
	}

	/// <summary>
	/// Particles drawn as sprites that face the camera, sized in world units.
	/// </summary>
	[Serializable]
	public class DefaultPointSpriteParticleSystem : DPSFParticleSystem<DefaultPointSpriteParticle>
	{
		public DefaultPointSpriteParticleSystem(Game cGame) : base(cGame) { }

		/// <summary>Sprites face the camera, so none are culled.</summary>
		protected override void SetRenderState(RenderState cRenderState)
		{
			base.SetRenderState(cRenderState);
			cRenderState.CullMode = CullMode.None;
		}

		protected void UpdateParticleRotationUsingRotationalVelocity(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
		{
			cParticle.Rotation += cParticle.RotationalVelocity * fElapsedTimeInSeconds;
		}

		internal override void GetQuad(DefaultPointSpriteParticle cParticle, Vector3 sCameraRight, Vector3 sCameraUp,
			out Vector3 sHalfRight, out Vector3 sHalfUp, out Vector2 sTexLeftTop, out Vector2 sTexRightBottom)
		{
			float fCos = (float)Math.Cos(cParticle.Rotation), fSin = (float)Math.Sin(cParticle.Rotation);
			float fHalf = cParticle.Size / 2;
			sHalfRight = (sCameraRight * fCos + sCameraUp * fSin) * fHalf;
			sHalfUp = (sCameraUp * fCos - sCameraRight * fSin) * fHalf;
			sTexLeftTop = Vector2.Zero;
			sTexRightBottom = Vector2.One;
		}
	}

	/// <summary>
	/// The quad families' shared rotation functions and geometry.
	/// </summary>
	[Serializable]
	public abstract class DefaultQuadParticleSystem<TParticle> : DPSFParticleSystem<TParticle> where TParticle : DefaultTexturedQuadParticle, new()
	{
		protected DefaultQuadParticleSystem(Game cGame) : base(cGame) { }

		/// <summary>Turns the quad by RotationalVelocity (radians per second about its own axes).</summary>
		protected void UpdateParticleRotationUsingRotationalVelocity(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
		{
			Vector3 sTurn = cParticle.RotationalVelocity * fElapsedTimeInSeconds;
			if (sTurn == Vector3.Zero)
				return;
			cParticle.Orientation = Quaternion.Normalize(cParticle.Orientation * Quaternion.CreateFromYawPitchRoll(sTurn.Y, sTurn.X, sTurn.Z));
		}

		protected void UpdateParticleRotationAndRotationalVelocityUsingRotationalAcceleration(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
		{
			cParticle.RotationalVelocity += cParticle.RotationalAcceleration * fElapsedTimeInSeconds;
			UpdateParticleRotationUsingRotationalVelocity(cParticle, fElapsedTimeInSeconds);
		}

		/// <summary>Turns the quad's normal toward CameraPosition, keeping its spin about the normal.</summary>
		protected void UpdateParticleToFaceTheCamera(DefaultTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
		{
			Vector3 sToCamera = CameraPosition - cParticle.Position;
			if (sToCamera != Vector3.Zero)
				cParticle.Normal = sToCamera;
		}

		internal override void GetQuad(TParticle cParticle, Vector3 sCameraRight, Vector3 sCameraUp,
			out Vector3 sHalfRight, out Vector3 sHalfUp, out Vector2 sTexLeftTop, out Vector2 sTexRightBottom)
		{
			sHalfRight = Vector3.Transform(Vector3.Right, cParticle.Orientation) * (cParticle.Width / 2);
			sHalfUp = Vector3.Transform(Vector3.Up, cParticle.Orientation) * (cParticle.Height / 2);
			DefaultTextureQuadTextureCoordinatesParticle cTextured = cParticle as DefaultTextureQuadTextureCoordinatesParticle;
			sTexLeftTop = (cTextured != null) ? cTextured.NormalizedTextureCoordinateLeftTop : Vector2.Zero;
			sTexRightBottom = (cTextured != null) ? cTextured.NormalizedTextureCoordinateRightBottom : Vector2.One;
		}
	}

	[Serializable]
	public class DefaultTexturedQuadParticleSystem : DefaultQuadParticleSystem<DefaultTexturedQuadParticle>
	{
		public DefaultTexturedQuadParticleSystem(Game cGame) : base(cGame) { }
	}

	[Serializable]
	public class DefaultTexturedQuadTextureCoordinatesParticleSystem : DefaultQuadParticleSystem<DefaultTextureQuadTextureCoordinatesParticle>
	{
		public DefaultTexturedQuadTextureCoordinatesParticleSystem(Game cGame) : base(cGame) { }
	}
}
