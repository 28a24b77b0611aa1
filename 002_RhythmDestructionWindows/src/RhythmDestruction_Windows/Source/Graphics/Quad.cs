using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Graphics
{
    /// <summary>
    /// A textured rectangle in 3D: four vertices and two triangles, centred on the origin,
    /// facing along the normal, with the texture's top edge along the up vector.
    /// </summary>
    public class Quad
    {
        public VertexPositionNormalTexture[] Vertices;
        public short[] Indexes;

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            Vector3 left = Vector3.Cross(normal, up);
            Vector3 upperCenter = origin + (up * height / 2);
            Vector3 upperLeft = upperCenter + (left * width / 2);
            Vector3 upperRight = upperCenter - (left * width / 2);
            Vector3 lowerLeft = upperLeft - (up * height);
            Vector3 lowerRight = upperRight - (up * height);

            Vertices = new VertexPositionNormalTexture[4];
            Vertices[0] = new VertexPositionNormalTexture(lowerLeft, normal, new Vector2(0f, 1f));
            Vertices[1] = new VertexPositionNormalTexture(upperLeft, normal, new Vector2(0f, 0f));
            Vertices[2] = new VertexPositionNormalTexture(lowerRight, normal, new Vector2(1f, 1f));
            Vertices[3] = new VertexPositionNormalTexture(upperRight, normal, new Vector2(1f, 0f));

            // Clockwise seen from the front, so the default cull mode keeps the face.
            Indexes = new short[] { 0, 1, 2, 2, 1, 3 };
        }
    }
}
