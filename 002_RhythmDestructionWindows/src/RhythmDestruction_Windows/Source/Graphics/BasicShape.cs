/*
 * Builds a box as 36 textured, lit vertices on the CPU and draws part of it through a newly
 * created vertex buffer. The constructor only stores size and position. BuildForRender then fills
 * shapeVertices from them, and Render uploads that array to a new VertexBuffer on every call
 * before drawing. So BuildForRender must run first, and again after size or position change. Faces
 * are laid out six vertices apiece, two triangles each, in the order front, back, top, bottom,
 * left, right.
 */
namespace RhythmDestruction_Windows.Source.Graphics
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    class BasicShape
    {
        /// <summary>
        /// Half the box's extent on each axis: corners sit at position plus or minus this value, so
        /// a size of (2, 1, 1) gives a box four units wide and two units high and deep.
        /// </summary>
        public Vector3 shapeSize;
        public Vector3 shapePosition;
        /// <summary>
        /// Filled only by BuildShape and null until BuildForRender runs, so calling Render earlier
        /// fails when it reads Length.
        /// </summary>
        public VertexPositionNormalTexture[] shapeVertices;
        /// <summary>
        /// Triangle count of the whole box, set to 12 by BuildShape; NumPrimitives reports 6
        /// instead.
        /// </summary>
        public int shapeTriangles;
        /// <summary>
        /// Replaced by a new buffer on each Render call.
        /// </summary>
        public VertexBuffer shapeBuffer;
        public Texture2D[] textures = new Texture2D[6];
        public float yRot = 45;

        /// <summary>
        /// Stores the values only; no vertices exist until BuildForRender.
        /// </summary>
        public BasicShape(Vector3 size, Vector3 position)
        {
            this.shapeSize = size;
            this.shapePosition = position;
        }

        /// <summary>
        /// Construct the actual triangled shape.
        /// </summary>
        private void BuildShape()
        {
            // Six faces of two triangles each give 12 triangles, and with no index buffer every
            // triangle carries its own three vertices, hence 36.
            this.shapeTriangles = 12;
            this.shapeVertices = new VertexPositionNormalTexture[36];

            // Each corner multiplies a unit-cube sign vector component-wise by shapeSize; with
            // position (0,0,0) and size (1,2,1), topLeftFront is (-1, 2, -1).
            Vector3 topLeftFront = this.shapePosition + new Vector3(-1f, 1f, -1f) * this.shapeSize;
            Vector3 bottemLeftFront = this.shapePosition + new Vector3(-1f, -1f, -1f) * this.shapeSize;
            Vector3 topRightFront = this.shapePosition + new Vector3(1f, 1f, -1f) * this.shapeSize;
            Vector3 bottemRightFront = this.shapePosition + new Vector3(1f, -1f, -1f) * this.shapeSize;
            Vector3 topLeftBack = this.shapePosition + new Vector3(-1f, 1f, 1f) * this.shapeSize;
            Vector3 topRightBack = this.shapePosition + new Vector3(1f, 1f, 1f) * this.shapeSize;
            Vector3 bottemLeftBack = this.shapePosition + new Vector3(-1f, -1f, 1f) * this.shapeSize;
            Vector3 bottemRightBack = this.shapePosition + new Vector3(1f, -1f, 1f) * this.shapeSize;

            // Normals are scaled by shapeSize too, so they have unit length only when every size
            // component is 1; a size of (2,2,2) gives normals of length 2.
            Vector3 frontNormal = new Vector3(0f, 0f, 1f) * this.shapeSize;
            Vector3 backNormal = new Vector3(0f, 0f, -1f) * this.shapeSize;
            Vector3 topNormal = new Vector3(0f, 1f, 0f) * this.shapeSize;
            Vector3 bottemNormal = new Vector3(0f, -1f, 0f) * this.shapeSize;
            Vector3 leftNormal = new Vector3(-1f, 0f, 0f) * this.shapeSize;
            Vector3 rightNormal = new Vector3(1f, 0f, 0f) * this.shapeSize;

            // Texture coordinates put the origin at the image's top-left with v growing downward,
            // so (0,1) is the bottom-left corner.
            Vector2 topRight = new Vector2(1, 0);
            Vector2 topLeft = new Vector2(0, 0);
            Vector2 bottemLeft = new Vector2(0, 1);
            Vector2 bottemRight = new Vector2(1, 1);

            // Front face.
            this.shapeVertices[0] = new VertexPositionNormalTexture(topLeftFront, frontNormal, topRight);
            // Vertices 0 to 2 form the first triangle and 3 to 5 the second, the two sharing the
            // bottom-left-front and top-right-front corners.
            this.shapeVertices[1] = new VertexPositionNormalTexture(bottemLeftFront, frontNormal, bottemRight);
            this.shapeVertices[2] = new VertexPositionNormalTexture(topRightFront, frontNormal, topLeft);
            this.shapeVertices[3] = new VertexPositionNormalTexture(bottemLeftFront, frontNormal, bottemRight);
            this.shapeVertices[4] = new VertexPositionNormalTexture(bottemRightFront, frontNormal, bottemLeft);
            this.shapeVertices[5] = new VertexPositionNormalTexture(topRightFront, frontNormal, topLeft);

            // Back face.
            this.shapeVertices[6] = new VertexPositionNormalTexture(topLeftBack, backNormal, topLeft);
            this.shapeVertices[7] = new VertexPositionNormalTexture(topRightBack, backNormal, topRight);
            this.shapeVertices[8] = new VertexPositionNormalTexture(bottemLeftBack, backNormal, bottemLeft);
            this.shapeVertices[9] = new VertexPositionNormalTexture(bottemLeftBack, backNormal, bottemLeft);
            this.shapeVertices[10] = new VertexPositionNormalTexture(topRightBack, backNormal, topRight);
            this.shapeVertices[11] = new VertexPositionNormalTexture(bottemRightBack, backNormal, bottemRight);

            // Top face.
            this.shapeVertices[12] = new VertexPositionNormalTexture(topLeftFront, topNormal, bottemRight);
            this.shapeVertices[13] = new VertexPositionNormalTexture(topRightBack, topNormal, topLeft);
            this.shapeVertices[14] = new VertexPositionNormalTexture(topLeftBack, topNormal, topRight);
            this.shapeVertices[15] = new VertexPositionNormalTexture(topLeftFront, topNormal, bottemRight);
            this.shapeVertices[16] = new VertexPositionNormalTexture(topRightFront, topNormal, bottemLeft);
            this.shapeVertices[17] = new VertexPositionNormalTexture(topRightBack, topNormal, topLeft);

            // Bottom face.
            this.shapeVertices[18] = new VertexPositionNormalTexture(bottemLeftFront, bottemNormal, topRight);
            this.shapeVertices[19] = new VertexPositionNormalTexture(bottemLeftBack, bottemNormal, bottemRight);
            this.shapeVertices[20] = new VertexPositionNormalTexture(bottemRightBack, bottemNormal, bottemLeft);
            this.shapeVertices[21] = new VertexPositionNormalTexture(bottemLeftFront, bottemNormal, topRight);
            this.shapeVertices[22] = new VertexPositionNormalTexture(bottemRightBack, bottemNormal, bottemLeft);
            this.shapeVertices[23] = new VertexPositionNormalTexture(bottemRightFront, bottemNormal, topLeft);

            // Left face.
            this.shapeVertices[24] = new VertexPositionNormalTexture(topLeftFront, leftNormal, topLeft);
            this.shapeVertices[25] = new VertexPositionNormalTexture(bottemLeftBack, leftNormal, bottemRight);
            this.shapeVertices[26] = new VertexPositionNormalTexture(bottemLeftFront, leftNormal, bottemLeft);
            this.shapeVertices[27] = new VertexPositionNormalTexture(topLeftBack, leftNormal, topRight);
            this.shapeVertices[28] = new VertexPositionNormalTexture(bottemLeftBack, leftNormal, bottemRight);
            this.shapeVertices[29] = new VertexPositionNormalTexture(topLeftFront, leftNormal, topLeft);

            // Right face.
            this.shapeVertices[30] = new VertexPositionNormalTexture(topRightFront, rightNormal, topRight);
            this.shapeVertices[31] = new VertexPositionNormalTexture(bottemRightFront, rightNormal, bottemRight);
            this.shapeVertices[32] = new VertexPositionNormalTexture(bottemRightBack, rightNormal, bottemLeft);
            this.shapeVertices[33] = new VertexPositionNormalTexture(topRightBack, rightNormal, topLeft);
            this.shapeVertices[34] = new VertexPositionNormalTexture(topRightFront, rightNormal, topRight);
            this.shapeVertices[35] = new VertexPositionNormalTexture(bottemRightBack, rightNormal, bottemLeft);
        }

        /// <summary>
        /// Gets the number of faces.
        /// </summary>
        /// <returns></returns>
        public int NumPrimitives()
        {
            // Returns the face count, not the 12 triangles stored in shapeTriangles.
            return 6;
        }

        /// <summary>
        /// Constructs the shape for rendering
        /// </summary>
        /// <param name="device">Current game device</param>
        public void BuildForRender(GraphicsDevice device)
        {
            // The device argument is not used here; only the CPU-side array is filled.
            BuildShape();
        }

        /// <summary>
        /// Renders the shape
        /// </summary>
        /// <param name="device">Current game device</param>
        /// <param name="primitiveIndex">An index that is used to determine which face to draw</param>
        public void Render(GraphicsDevice device, int primitiveIndex)
        {
            // Uploads the whole 36-vertex array each time, so changes made to shapeVertices after
            // BuildForRender show up on the next draw.
            shapeBuffer = new VertexBuffer(device, VertexPositionNormalTexture.VertexDeclaration, this.shapeVertices.Length, BufferUsage.WriteOnly);
            shapeBuffer.SetData<VertexPositionNormalTexture>(shapeVertices);

            // The buffer is bound from vertex primitiveIndex times 4. Drawing then starts
            // primitiveIndex times 2 vertices further in, with a primitive count of primitiveIndex
            // times 2 plus 2. For primitiveIndex 1 that is offset 4, start vertex 2 and 4
            // triangles.
            device.SetVertexBuffer(shapeBuffer, primitiveIndex * 4);
            device.DrawPrimitives(PrimitiveType.TriangleList, primitiveIndex * 2, (primitiveIndex * 2) + 2);
        }
    }
}
