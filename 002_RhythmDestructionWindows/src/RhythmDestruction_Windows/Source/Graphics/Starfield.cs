using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Graphics
{
    /// <summary>
    /// The gas (nebula) layers in front of the space backdrop. Each layer is tiled across the
    /// screen, drifts slowly sideways and moves against the camera faster than the backdrop
    /// behind it, so nearer layers read as closer.
    /// </summary>
    class Starfield
    {
        private static readonly string[] gasLayerNames = { "Textures/gasLayer1", "Textures/gasLayer2" };
        // Camera parallax per layer; the backdrop moves 5 times the camera X.
        private static readonly float[] gasLayerParallax = { 6f, 8f };
        // Sideways drift per frame (at a speed offset of 1).
        private static readonly float[] gasLayerDrift = { 0.1f, 0.25f };

        private Vector2 position;
        private GraphicsDevice device;
        private ContentManager content;
        private Texture2D[] gasLayers;
        private float[] drift;
        private float[] gasLayerX;

        /// <summary>
        /// position is the layers' starting offset.
        /// </summary>
        public Starfield(Vector2 position, GraphicsDevice device, ContentManager content)
        {
            this.position = position;
            this.device = device;
            this.content = content;
            drift = new float[gasLayerNames.Length];
            gasLayerX = new float[gasLayerNames.Length];
            for (int i = 0; i < gasLayerX.Length; i++)
            {
                gasLayerX[i] = position.X;
            }
        }

        public void LoadContent()
        {
            gasLayers = new Texture2D[gasLayerNames.Length];
            for (int i = 0; i < gasLayers.Length; i++)
            {
                gasLayers[i] = content.Load<Texture2D>(gasLayerNames[i]);
            }
        }

        public void UpdateGasLayer(float cameraXPos)
        {
            for (int i = 0; i < gasLayerX.Length; i++)
            {
                drift[i] += gasLayerDrift[i] * GameEngine.GetSpeedOffset();
                gasLayerX[i] = position.X - cameraXPos * gasLayerParallax[i] - drift[i];
            }
        }

        /// <summary>
        /// Draws into the game's sprite batch, which the caller has already begun. Each layer is
        /// scaled to the screen height and repeated across its width.
        /// </summary>
        public void DrawGasLayer()
        {
            SpriteBatch sb = GameEngine.Instance.getMainSpriteBatch();
            int screenWidth = device.Viewport.Width;
            int screenHeight = device.Viewport.Height;
            for (int i = 0; i < gasLayers.Length; i++)
            {
                Texture2D texture = gasLayers[i];
                int tileWidth = System.Math.Max(1, texture.Width * screenHeight / texture.Height);
                // First tile starts at or left of the screen's left edge.
                float x = gasLayerX[i] % tileWidth;
                if (x > 0)
                {
                    x -= tileWidth;
                }
                for (; x < screenWidth; x += tileWidth)
                {
                    sb.Draw(texture, new Rectangle((int)x, 0, tileWidth, screenHeight), Color.White);
                }
            }
        }
    }
}
