/*
 * Applies screen-space ripple distortion through a single shared instance. AddWarpBubble queues a
 * bubble at a screen position, and Update grows and weakens every bubble, dropping it once its
 * strength falls below zero. Draw builds a displacement map from the live bubbles, then draws the
 * given scene texture through the WarpRender technique using that map. LoadContent has to run
 * before Draw, because it loads the Warp effect and creates both displacement targets at
 * back-buffer size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using System.Collections.Generic;

namespace RhythmDestruction_Windows.Source.Graphics
{
    class DisplacementEffect
    {
        Effect warpEffect;

        RenderTarget2D displacementBuffer;
        // A target can't be read while it is drawn into, so each bubble draws into the other one.
        RenderTarget2D displacementBuffer2;
        Texture2D warpDisplacementTexture;

        float animSpeed = 0.2f;

        /// <summary>
        /// The strength each bubble starts at, and the ceiling it is clamped to while it lives.
        /// </summary>
        const float MAXSTRENGTH = 2f;

        private struct WarpInstance
        {
            public float TimeElapse;
            public float WidthGrowth;
            public float Strength;
            public Vector2 Center;

            public WarpInstance(Vector2 center)
            {
                Center = center;
                TimeElapse = 0f;
                WidthGrowth = 0f;
                Strength = MAXSTRENGTH;
            }
        };

        LinkedList<WarpInstance> warpBubbles = new LinkedList<WarpInstance>();

        private static readonly DisplacementEffect instance;

        static DisplacementEffect() { instance = new DisplacementEffect(); }

        public static DisplacementEffect Instance { get { return instance; } }

        private DisplacementEffect() { }
        
        public void LoadContent()
        {
            warpEffect = GameEngine.Instance.getContentManager().Load<Effect>("Effects\\Warp");
            displacementBuffer = new RenderTarget2D(GameEngine.Instance.getMainGraphicsDevice(),
                GameEngine.Instance.getMainGraphicsDevice().PresentationParameters.BackBufferWidth,
                GameEngine.Instance.getMainGraphicsDevice().PresentationParameters.BackBufferHeight, false, SurfaceFormat.Vector2, DepthFormat.None);
            displacementBuffer2 = new RenderTarget2D(GameEngine.Instance.getMainGraphicsDevice(),
                displacementBuffer.Width, displacementBuffer.Height, false, SurfaceFormat.Vector2, DepthFormat.None);
        }

        public void UnloadContent()
        {
            if (warpDisplacementTexture != null)
            {
                warpDisplacementTexture.Dispose();
            }
        }

        public void AddWarpBubble(Vector2 warpPosition)
        {
            warpBubbles.AddLast(new WarpInstance(warpPosition));
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // With this factor and animSpeed 0.2, strength drops by 1.68 per second of game time,
            // so a bubble starting at 2 lasts about 1.19 seconds.
            dt *= 1.2f;

            LinkedListNode<WarpInstance> node = warpBubbles.First;
            while (node != null)
            {
                // Next is read before the current node can be removed, because a removed node no
                // longer links into the list.
                LinkedListNode<WarpInstance> next = node.Next;
                // WarpInstance is a struct, so this is a copy, and the changes only take effect
                // when written back into node.Value below.
                WarpInstance instance = node.Value;
                instance.TimeElapse += dt * animSpeed;
                // Width eases toward 0.25 by a tenth of the remaining gap per update, regardless
                // of dt: 0, then 0.025, then 0.0475, and so on.
                instance.WidthGrowth += (0.25f - instance.WidthGrowth) * 0.1f;
                instance.WidthGrowth = MathHelper.Clamp(instance.WidthGrowth, 0f, 0.25f);

                instance.Strength -= dt * 7f * animSpeed;
                if (instance.Strength < 0f)
                {
                    node.List.Remove(node);
                } else
                    instance.Strength = MathHelper.Clamp(instance.Strength, 0f, MAXSTRENGTH);

                node.Value = instance;
                node = next;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch sBatch, Texture2D renderTexture)
        {
            RenderDisplacement(sBatch);

            // RenderDisplacement left the bloom FrameTarget bound, so this clears that target
            // before the warped scene is drawn into it.
            GameEngine.Instance.getMainGraphicsDevice().Clear(Color.Black);
            warpEffect.CurrentTechnique = warpEffect.Techniques["WarpRender"];
            // After RenderDisplacement this is the last buffer written, or the cleared first
            // buffer when there are no bubbles.
            warpEffect.Parameters["warpMap"].SetValue(warpDisplacementTexture);
            EffectPass pass = warpEffect.CurrentTechnique.Passes[0];

            sBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, transformMatrix: Program.game.Res.Scale);
            pass.Apply();
            // Because the displacement map is generated at full-size, we need to scale it back down here.
            sBatch.Draw(renderTexture, new Rectangle(0, 0, Program.game.Res.ScreenWidth, Program.game.Res.ScreenHeight), Color.White);
            sBatch.End();
        }

        private void RenderDisplacement(SpriteBatch sBatch)
        {
            // Clearing displacementBuffer to black gives the first bubble an empty map to read.
            // Binding FrameTarget afterwards unbinds that buffer so it can be sampled.
            GameEngine.Instance.getMainGraphicsDevice().SetRenderTarget(displacementBuffer);
            GameEngine.Instance.getMainGraphicsDevice().Clear(Color.Black);
            GameEngine.Instance.getMainGraphicsDevice().SetRenderTarget(Program.game.bloom.FrameTarget);

            warpDisplacementTexture = displacementBuffer;

            // Each bubble reads the previous result as warpMap and redraws it into the other
            // buffer, so ripples accumulate in list order.
            foreach(WarpInstance instance in warpBubbles)
            {
                // Writes into whichever buffer is not being read. With three bubbles the writes go
                // to displacementBuffer2, then displacementBuffer, then displacementBuffer2, which
                // Draw then reads as warpMap.
                RenderTarget2D target = warpDisplacementTexture == displacementBuffer ? displacementBuffer2 : displacementBuffer;
                GameEngine.Instance.getMainGraphicsDevice().SetRenderTarget(target);
                warpEffect.CurrentTechnique = warpEffect.Techniques["WarpBuffer"];
                warpEffect.Parameters["growth"].SetValue(instance.WidthGrowth);
                warpEffect.Parameters["mag"].SetValue(instance.Strength);
                warpEffect.Parameters["center"].SetValue(instance.Center);
                warpEffect.Parameters["warpMap"].SetValue(warpDisplacementTexture);
                EffectPass pass = warpEffect.CurrentTechnique.Passes[0];

                sBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, transformMatrix: Program.game.Res.Scale);
                pass.Apply();
                sBatch.Draw(warpDisplacementTexture, Vector2.Zero, Color.White);
                sBatch.End();

                // Rebinding FrameTarget releases the target just drawn, so the next bubble, or
                // Draw, can sample it as a texture.
                GameEngine.Instance.getMainGraphicsDevice().SetRenderTarget(Program.game.bloom.FrameTarget);

                // The target just drawn is read by the next bubble, so it sees this bubble's output.
                warpDisplacementTexture = target;
            }
        }
    }
}
