using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Graphics
{
    /// <summary>
    /// The ocean background: a sea colour with two layers of the wave texture scrolling in
    /// opposite directions, drawn into a texture of the screen's size.
    /// </summary>
    class Water
    {
        private static readonly Color seaColor = new Color(8, 40, 80);
        // Wave scroll speeds in pixels per second.
        private const float waveSpeed1 = 24f, waveSpeed2 = -15f;

        private Texture2D waveTexture;
        private RenderTarget2D target;
        private float waveOffset;

        public void Initialize()
        {
            waveTexture = GameEngine.Instance.getContentManager().Load<Texture2D>("Textures/water");
            target = new RenderTarget2D(GameEngine.Instance.getMainGraphicsDevice(), Program.game.Res.ScreenWidth, Program.game.Res.ScreenHeight);
            waveOffset = 0;
        }

        public void ResetBackground()
        {
            waveOffset = 0;
        }

        public void Update(GameTime gameTime)
        {
            waveOffset += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Draws the sea into its own target, restores the caller's targets and hands the texture
        /// back through renderTarget.
        /// </summary>
        public void Draw(GameTime gameTime, ref Texture2D renderTarget)
        {
            GraphicsDevice device = GameEngine.Instance.getMainGraphicsDevice();
            SpriteBatch sb = GameEngine.Instance.getMainSpriteBatch();
            RenderTargetBinding[] previous = device.GetRenderTargets();
            device.SetRenderTarget(target);
            device.Clear(seaColor);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            DrawWaves(sb, waveOffset * waveSpeed1);
            DrawWaves(sb, waveOffset * waveSpeed2);
            sb.End();
            device.SetRenderTargets(previous);
            renderTarget = target;
        }

        /// <summary>
        /// Draws the wave texture in tiles of half the target's width and its full height,
        /// shifted sideways by offset.
        /// </summary>
        private void DrawWaves(SpriteBatch sb, float offset)
        {
            int tileWidth = target.Width / 2;
            float x = offset % tileWidth;
            if (x > 0)
            {
                x -= tileWidth;
            }
            for (; x < target.Width; x += tileWidth)
            {
                sb.Draw(waveTexture, new Rectangle((int)x, 0, tileWidth, target.Height), Color.White);
            }
        }
    }
}
