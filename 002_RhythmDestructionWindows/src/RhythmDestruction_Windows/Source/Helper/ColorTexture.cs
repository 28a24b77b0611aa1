namespace RhythmDestruction_Windows.Source.Helper
{
    using Microsoft.Xna.Framework.Graphics;

    public class ColorTexture
    {
        public static Texture2D Create(GraphicsDevice graphicsDevice)
        {
            return Create(graphicsDevice, 1, 1, new Microsoft.Xna.Framework.Graphics.Color());
        }

        public static Texture2D Create(GraphicsDevice graphicsDevice, Microsoft.Xna.Framework.Graphics.Color color)
        {
            return Create(graphicsDevice, 1, 1, color);
        }

        public static Texture2D Create(GraphicsDevice graphicsDevice, int width, int height, Microsoft.Xna.Framework.Graphics.Color color)
        {
            Texture2D texture2D = new Texture2D(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color);

            Color[] c = new Color[width * height];

            for (var i = 0; i < c.Length; i++)
            {
                c[i] = new Microsoft.Xna.Framework.Graphics.Color(color.ToVector3());
            }

            texture2D.SetData(c);

            return texture2D;
        }
    }
}
