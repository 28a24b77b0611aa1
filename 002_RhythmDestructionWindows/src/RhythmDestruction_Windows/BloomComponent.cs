#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
#endregion

namespace RhythmDestruction_Windows
{
    /// <summary>
    /// DrawableGameComponent implementing a postprocessing bloom effect.
    /// </summary>
    public class BloomComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;
        RenderTarget2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;
        
        BloomSettings settings = BloomSettings.PresetSettings[6];
        IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;
        /// <summary>
        /// Extra amount added to bloom intensity, saturation and blur width while a flash runs.
        /// Zero means no flash is active.
        /// </summary>
        float blurOffset = 0.0f;
        float blurChange = 0.4F;
        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the current bloom settings.
        /// </summary>
        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Gets or sets the currently visualized buffer.
        /// </summary>
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }

        /// <summary>
        /// Identifies the intermediate buffers available for visualization.
        /// </summary>
        public enum IntermediateBuffer
        {
            /// <summary>
            /// Values must stay in pass order, because DrawFullscreenQuad compares them with &gt;=
            /// to decide which passes apply their shader.
            /// </summary>
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }

        #endregion


        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public BloomComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            if (game == null)
                throw new ArgumentNullException("game");
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            bloomExtractEffect = GameEngine.Instance.getContentManager().Load<Effect>("Effects\\Blur\\BloomExtract");
            bloomCombineEffect = GameEngine.Instance.getContentManager().Load<Effect>("Effects\\Blur\\BloomCombine");
            gaussianBlurEffect = GameEngine.Instance.getContentManager().Load<Effect>("Effects\\Blur\\GaussianBlur");

            UpdateResolution();
        }

        /// <summary>
        /// Starts a flash. 0.01 is just above zero so that Draw's "&gt; 0" test runs the animation.
        /// A smaller starting rate during a boss gives a lower, shorter flash.
        /// </summary>
        public void FlashBlur()
        {
            if (GameEngine.Instance.BLOOM_ENABLED)
            {
                blurOffset = 0.01F;
                if (Source.Rhythm.RhythmEngine.Instance.bossActive)
                    blurChange = 0.325F;
                else
                    blurChange = 0.4F;
            }
        }


        /// <summary>
        /// Unloads graphics content used by the game.
        /// </summary>
        protected override void UnloadContent()
        {
            resolveTarget.Dispose();
            renderTarget1.Dispose();
            renderTarget2.Dispose();
        }

        /// <summary>
        /// Sizes come from the game's resolution, not the back buffer. The blur targets are half
        /// size, e.g. 1280x720 gives 640x360, and odd sizes round down.
        /// </summary>
        public void UpdateResolution()
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            int width = Program.game.Res.ScreenWidth;
            int height = Program.game.Res.ScreenHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            resolveTarget = new RenderTarget2D(GraphicsDevice, width, height, false, format, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.PreserveContents);

            width /= 2;
            height /= 2;

            renderTarget1 = new RenderTarget2D(GraphicsDevice, width, height, false, format, DepthFormat.None);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width, height, false, format, DepthFormat.None);
        }


        #endregion
        

        #region Draw


        /// <summary>
        /// Where the frame is drawn: the scene target from BeginDraw until Draw reads it while
        /// bloom is on, otherwise null (the back buffer).
        /// </summary>
        public RenderTarget2D FrameTarget { get; private set; }

        /// <summary>
        /// Called at the start of the game's Draw, so that the frame is drawn into the scene target.
        /// </summary>
        public void BeginDraw()
        {
            FrameTarget = GameEngine.Instance.BLOOM_ENABLED ? resolveTarget : null;
            GraphicsDevice.SetRenderTarget(FrameTarget);
        }

        public override void Draw(GameTime gameTime)
        {
            FrameTarget = null;
            // With bloom disabled this component draws nothing and the flash state stays where it
            // was.
            if (GameEngine.Instance.BLOOM_ENABLED)
            {
                if (blurOffset > 0.0F)
                {
                    // The offset grows by the current rate before the rate decays. With
                    // GetSpeedOffset() returning 1, the rate goes 0.4, 0.38 … 0 and the offset
                    // peaks near 4.21. The rate then turns negative, so the offset falls until it
                    // reaches zero.
                    blurOffset += GameEngine.GetSpeedOffset() * blurChange;
                    blurChange -= 0.02F * GameEngine.GetSpeedOffset();
                    // The floor keeps the fall rate bounded so the flash ends at a steady pace
                    // rather than snapping off.
                    if (blurChange < -0.07F)
                        blurChange = -0.07F;
                }
                else
                {
                    // The rate is zeroed as well, so only FlashBlur can start the next flash.
                    blurChange = 0.0F;
                    blurOffset = 0.0F;
                }
                //
                // Pass 1: draw the scene into rendertarget 1, using a
                // shader that extracts only the brightest parts of the image.
                //
                bloomExtractEffect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);

                DrawFullscreenQuad(resolveTarget, renderTarget1, bloomExtractEffect, IntermediateBuffer.PreBloom);

                //
                // Pass 2: draw from rendertarget 1 into rendertarget 2,
                // using a shader to apply a horizontal gaussian blur filter.
                //
                SetBlurEffectParameters(1.0f / (float)renderTarget1.Width, 0);

                DrawFullscreenQuad(renderTarget1, renderTarget2, gaussianBlurEffect, IntermediateBuffer.BlurredHorizontally);

                //
                // Pass 3: draw from rendertarget 2 back into rendertarget 1,
                // using a shader to apply a vertical gaussian blur filter.
                //
                SetBlurEffectParameters(0, 1.0f / (float)renderTarget1.Height);

                DrawFullscreenQuad(renderTarget2, renderTarget1, gaussianBlurEffect, IntermediateBuffer.BlurredBothWays);

                //
                // Pass 4: draw both rendertarget 1 and the original scene
                // image back into the main backbuffer, using a shader that
                // combines them to produce the final bloomed result.
                //
                GraphicsDevice.SetRenderTarget(null);

                EffectParameterCollection parameters = bloomCombineEffect.Parameters;

                // Caps keep a flash peak of about 4 from overdriving the image.
                parameters["BloomIntensity"].SetValue(Math.Min(Settings.BloomIntensity + blurOffset, 3f));
                parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
                parameters["BloomSaturation"].SetValue(Math.Min(Settings.BloomSaturation + blurOffset, 2f));
                parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

                // The combine shader reads the original scene from sampler 1, while SpriteBatch
                // feeds the blurred bloom through sampler 0.
                GraphicsDevice.Textures[1] = resolveTarget;

                Viewport viewport = GraphicsDevice.Viewport;

                DrawFullscreenQuad(renderTarget1, viewport.Width, viewport.Height, bloomCombineEffect, IntermediateBuffer.FinalResult);
            }
        }


        /// <summary>
        /// Helper for drawing a texture into a rendertarget, using
        /// a custom shader to apply postprocessing effects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect, IntermediateBuffer currentBuffer)
        {
            GraphicsDevice.SetRenderTarget(renderTarget);

            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect, currentBuffer);

            GraphicsDevice.SetRenderTarget(null);
        }


        /// <summary>
        /// Helper for drawing a texture into the current rendertarget,
        /// using a custom shader to apply postprocessing effects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect, IntermediateBuffer currentBuffer)
        {
            // Immediate mode applies SpriteBatch's render states at Begin, so the effect begun
            // after it supplies the pixel shader used by the draw.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);

            // Begin the custom effect, if it is currently enabled. If the user
            // has selected one of the show intermediate buffer options, we still
            // draw the quad to make sure the image will end up on the screen,
            // but might need to skip applying the custom pixel shader.
            if (showBuffer >= currentBuffer)
            {
                effect.CurrentTechnique.Passes[0].Apply();
            }

            // Draw the quad.
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }


        /// <summary>
        /// Computes sample weightings and texture coordinate offsets
        /// for the two separable gaussian blur passes.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Normalizing also cancels the 1/sqrt factor in ComputeGaussian, so only the
                // relative falloff between taps matters.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        float ComputeGaussian(float n)
        {
            // A flash widens the blur along with brightening it. For example, a BlurAmount of 4
            // with blurOffset 1 gives theta 6.
            float theta = Settings.BlurAmount + blurOffset * 2;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }


        #endregion
    }
}
