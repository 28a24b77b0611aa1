/*
 * Makes solid-color textures by filling a width-by-height Color array and uploading it to a new
 * Texture2D; the two shorter overloads forward to the full one with a 1 by 1 size.
 */
namespace RhythmDestruction_Windows.Source.Helper
{
    using Microsoft.Xna.Framework.Graphics;

    public class ColorTexture
    {
        public static Texture2D Create(GraphicsDevice graphicsDevice)
        {
            return Create(graphicsDevice, 1, 1, new Microsoft.Xna.Framework.Color());
        }

        public static Texture2D Create(GraphicsDevice graphicsDevice, Microsoft.Xna.Framework.Color color)
        {
            return Create(graphicsDevice, 1, 1, color);
        }

        public static Texture2D Create(GraphicsDevice graphicsDevice, int width, int height, Microsoft.Xna.Framework.Color color)
        {
            Texture2D texture2D = new Texture2D(graphicsDevice, width, height, false, SurfaceFormat.Color);

            Microsoft.Xna.Framework.Color[] c = new Microsoft.Xna.Framework.Color[width * height];

            for (var i = 0; i < c.Length; i++)
            {
                // Rebuilding each pixel from ToVector3 drops the alpha, which the Vector3
                // constructor sets to fully opaque, so the default transparent-black Color yields
                // opaque black.
                c[i] = new Microsoft.Xna.Framework.Color(color.ToVector3());
            }

            texture2D.SetData(c);

            return texture2D;
        }
    }
}
