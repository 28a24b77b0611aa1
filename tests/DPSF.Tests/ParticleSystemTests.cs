/*
 * Exercises the DPSF particle system through SparkSystem, a subclass that exposes its protected
 * events, initial properties, blend state and update helpers. Each test builds its own system,
 * sets the lifetime and emitter, drives it with Update calls of chosen time steps and then checks
 * the active particles. Between them the tests cover rate emission carried across frames, bursts,
 * removal when a lifetime ends, event ordering, initial properties drawn from ranges, the lerp and
 * fade helpers, and how SetRenderState reaches the blend state.
 */
using System.Collections.Generic;
using System.Linq;
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DPSF.Tests
{
	/// <summary>
	/// A point-sprite system set up the way the game's systems set themselves up: a preset that
	/// clears the events, registers its own and fills the initial properties.
	/// </summary>
	class SparkSystem : DefaultPointSpriteParticleSystem
	{
		public bool Additive;
		public List<string> Log = new List<string>();

		public SparkSystem() : base(null) { }

		/// <summary>
		/// Calls the base first so that the additive destination blend overwrites the value the
		/// base sets; the last test shows this value ending up in both the colour and the alpha
		/// destination blends of ParticleBlendState.
		/// </summary>
		protected override void SetRenderState(RenderState cRenderState)
		{
			base.SetRenderState(cRenderState);
			if (Additive)
				cRenderState.DestinationBlend = Blend.One;
		}

		/// <summary>
		/// Only the blend-state test calls this; the other tests drive Update and AddParticle on a
		/// system that was never initialised.
		/// </summary>
		public void Initialize() { InitializeParticleSystem(null, null, 1000, null); }
		public BlendState Blend_ { get { return ParticleBlendState; } }
		public ParticleInitialProperties Props { get { return InitialProperties; } }
		public ParticleEventList<DefaultPointSpriteParticle> Events { get { return ParticleEvents; } }

		/// <summary>
		/// Clears the events first, so a second call does not add a second movement event; setting
		/// min and max to the same value gives every particle exactly fLifetime.
		/// </summary>
		public void LoadEvents(float fLifetime)
		{
			ParticleEvents.RemoveAllEvents();
			ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
			InitialProperties.LifetimeMin = InitialProperties.LifetimeMax = fLifetime;
		}

		public void Lerp(DefaultPointSpriteParticle p, float dt) { UpdateParticleColorUsingLerp(p, dt); UpdateParticleSizeUsingLerp(p, dt); }
		public void FadeOut(DefaultPointSpriteParticle p, float dt) { UpdateParticleTransparencyToFadeOutUsingLerp(p, dt); }
		public void FadeInSlowOut(DefaultPointSpriteParticle p, float dt) { UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut(p, dt); }
		public void FadeInQuickOut(DefaultPointSpriteParticle p, float dt) { UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut(p, dt); }
	}

	public class ParticleSystemTests
	{
		[Fact]
		public void RateEmissionCarriesFractionsBetweenFrames()
		{
			var ps = new SparkSystem();
			ps.LoadEvents(100);
			ps.Emitter.ParticlesPerSecond = 25;
			// 25/s at 1/60 s owes 0.4167 a frame: nothing on the first two frames, one on the third
			ps.Update(1 / 60f);
			ps.Update(1 / 60f);
			Assert.Equal(0, ps.NumberOfActiveParticles);
			ps.Update(1 / 60f);
			Assert.Equal(1, ps.NumberOfActiveParticles);
			// Three frames plus these 57 make 60 frames, one second, at 25 per second: 25
			// particles, none expired because their lifetime is 100 s.
			for (int i = 0; i < 57; i++)
				ps.Update(1 / 60f);
			Assert.Equal(25, ps.NumberOfActiveParticles);

			// With automatic emission off, a whole second adds nothing, and the 100 s lifetime
			// keeps all 25 particles alive.
			ps.Emitter.EmitParticlesAutomatically = false;
			ps.Update(1f);
			Assert.Equal(25, ps.NumberOfActiveParticles);
		}

		[Fact]
		public void BurstIsEmittedInsideUpdateWithAutomaticEmissionOff()
		{
			var ps = new SparkSystem();
			ps.LoadEvents(1);
			ps.Emitter.EmitParticlesAutomatically = false;
			// The burst is spent inside the next Update and reset to 0, so the second Update adds
			// nothing; 1 s lifetimes outlive the 0.032 s elapsed.
			ps.Emitter.BurstParticles = 15;
			Assert.Empty(ps.ActiveParticles);
			ps.Update(0.016f);
			Assert.Equal(15, ps.ActiveParticles.Count);
			Assert.Equal(0, ps.Emitter.BurstParticles);
			ps.Update(0.016f);
			Assert.Equal(15, ps.ActiveParticles.Count);
		}

		[Fact]
		public void ParticlesAreRemovedExactlyWhenTheirLifetimeEnds()
		{
			var ps = new SparkSystem();
			ps.LoadEvents(1f);
			ps.Emitter.EmitParticlesAutomatically = false;
			// 0.5 + 0.25 is 0.75 of a 1 s lifetime; the third step reaches exactly 1.0, and the
			// particle is gone after that step.
			ps.AddParticle();
			ps.Update(0.5f);
			ps.Update(0.25f);
			Assert.Equal(1, ps.NumberOfActiveParticles);
			Assert.Equal(0.75f, ps.ActiveParticles.First.Value.NormalizedElapsedTime, 3);
			ps.Update(0.25f);
			Assert.Equal(0, ps.NumberOfActiveParticles);
		}

		[Fact]
		public void EventsRunByExecutionOrderThenByRegistration()
		{
			var ps = new SparkSystem();
			ps.Emitter.EmitParticlesAutomatically = false;
			// LoadEvents is not called here, so no movement event runs; only the four logging
			// events do.
			ps.Props.LifetimeMin = ps.Props.LifetimeMax = 10;
			// Events without an order value run before those with 100 and 200, and equal orders
			// run in registration order: a, b, fade, late.
			ps.Events.AddEveryTimeEvent((p, dt) => ps.Log.Add("fade"), 100);
			ps.Events.AddEveryTimeEvent((p, dt) => ps.Log.Add("a"));
			ps.Events.AddEveryTimeEvent((p, dt) => ps.Log.Add("late"), 200);
			ps.Events.AddEveryTimeEvent((p, dt) => ps.Log.Add("b"));
			ps.AddParticle();
			ps.Update(0.1f);
			Assert.Equal(new[] { "a", "b", "fade", "late" }, ps.Log);

			// After RemoveAllEvents the next Update logs nothing, so the log keeps only the four
			// entries from the first frame.
			ps.Events.RemoveAllEvents();
			ps.Update(0.1f);
			Assert.Equal(4, ps.Log.Count);
		}

		[Fact]
		public void InitialPropertiesDrawFromRangesAndAddTheEmitterOnce()
		{
			var ps = new SparkSystem();
			ps.LoadEvents(5);
			ps.Emitter.EmitParticlesAutomatically = false;
			// Emitter at x = 100 with a position range of -1..1 puts particles at 99..101; moving
			// the emitter to 500 afterwards must not shift particles already emitted.
			ps.Emitter.PositionData.Position = new Vector3(100, 0, 0);
			ps.Props.PositionMin = new Vector3(-1, 0, 0);
			ps.Props.PositionMax = new Vector3(1, 0, 0);
			ps.Props.VelocityMin = ps.Props.VelocityMax = new Vector3(0, 10, 0);
			ps.Props.StartSizeMin = 2; ps.Props.StartSizeMax = 3;
			ps.Props.StartColorMin = Color.Black;
			ps.Props.StartColorMax = Color.White;
			ps.Props.InterpolateBetweenMinAndMaxColors = false;
			ps.Emitter.BurstParticles = 200;
			ps.Update(0.01f);
			ps.Emitter.PositionData.Position = new Vector3(500, 0, 0);
			ps.Update(0.1f);

			foreach (var p in ps.ActiveParticles)
			{
				Assert.InRange(p.Position.X, 99f, 101f);
				// Y is exactly 1, 10 units/s over the 0.1 s step, so the burst particles had not
				// moved during the 0.01 s Update that emitted them.
				Assert.Equal(1f, p.Position.Y, 3);
				Assert.InRange(p.StartSize, 2f, 3f);
				// No size event is registered, so Size stays at the StartSize drawn for it.
				Assert.Equal(p.StartSize, p.Size);
			}
			// Channels drawn apart: grey (r == g == b) would be the rule if they were blended as one
			Assert.Contains(ps.ActiveParticles, p => p.StartColor.R != p.StartColor.G || p.StartColor.G != p.StartColor.B);

			// With interpolation on, one amount blends black to white for all channels, so every
			// colour comes out grey.
			ps.Props.InterpolateBetweenMinAndMaxColors = true;
			ps.RemoveAllParticles();
			ps.Emitter.BurstParticles = 50;
			ps.Update(0.01f);
			Assert.All(ps.ActiveParticles, p => Assert.True(p.StartColor.R == p.StartColor.G && p.StartColor.G == p.StartColor.B));

			// With the emitter's position ignored, X stays within the raw -1..1 range rather than
			// 99..101.
			ps.Props.PositionIsAffectedByEmittersPosition = false;
			ps.RemoveAllParticles();
			ps.AddParticle();
			Assert.InRange(ps.ActiveParticles.First.Value.Position.X, -1f, 1f);
		}

		[Fact]
		public void LerpAndFadeHelpersFollowTheParticlesAge()
		{
			var ps = new SparkSystem();
			var p = new DefaultPointSpriteParticle();
			p.Reset();
			p.Lifetime = 2;
			p.StartColor = new Color(0, 0, 0, 0);
			p.EndColor = new Color(200, 100, 50, 255);
			p.StartSize = 1; p.EndSize = 5;
			// Half of a 2 s lifetime: the colour halfway from (0,0,0,0) to (200,100,50,255) is
			// (100,50,25,127), and the size halfway from 1 to 5 is 3.
			p.ElapsedTime = 1;
			ps.Lerp(p, 0);
			Assert.Equal(new Color(100, 50, 25, 127), p.Color);
			Assert.Equal(3f, p.Size, 3);
			// At half life FadeOut gives alpha 127 and leaves the red channel as the lerp set it.
			ps.FadeOut(p, 0);
			Assert.Equal(127, p.Color.A);
			Assert.Equal(100, p.Color.R);

			p.ElapsedTime = 0.1f; // 5% of the lifetime
			// At 5% both fade helpers give alpha 127; at 55% quick-out gives full 255 while
			// slow-out still gives 127; at 95% quick-out is back to 127.
			ps.FadeInSlowOut(p, 0);
			Assert.Equal(127, p.Color.A);
			ps.FadeInQuickOut(p, 0);
			Assert.Equal(127, p.Color.A);
			p.ElapsedTime = 1.1f; // 55%
			ps.FadeInSlowOut(p, 0);
			Assert.Equal(127, p.Color.A);
			ps.FadeInQuickOut(p, 0);
			Assert.Equal(255, p.Color.A);
			p.ElapsedTime = 1.9f; // 95%
			ps.FadeInQuickOut(p, 0);
			Assert.Equal(127, p.Color.A);
		}

		[Fact]
		public void AdditiveSetRenderStateReachesTheBlendState()
		{
			// A plain system blends source alpha over inverse source alpha; the additive one keeps
			// the source factor and switches the destination to One.
			var normal = new SparkSystem();
			normal.Initialize();
			Assert.Equal(Blend.SourceAlpha, normal.Blend_.ColorSourceBlend);
			Assert.Equal(Blend.InverseSourceAlpha, normal.Blend_.ColorDestinationBlend);

			var additive = new SparkSystem { Additive = true };
			additive.Initialize();
			Assert.Equal(Blend.SourceAlpha, additive.Blend_.ColorSourceBlend);
			Assert.Equal(Blend.One, additive.Blend_.ColorDestinationBlend);
			Assert.Equal(Blend.One, additive.Blend_.AlphaDestinationBlend);
		}
	}
}
