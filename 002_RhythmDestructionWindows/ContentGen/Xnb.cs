/*
 * Assembles .xnb containers for the three asset kinds. WriteTexture, WriteModel and WriteEffect
 * each build a body callback and pass it, together with their type-reader names, to Write. Write
 * buffers the reader table, the shared-resource count and the body in memory, then writes a header
 * that carries the final size, followed by the buffered content. Type indices written inside a
 * body are 1-based positions in its own reader array, with 0 meaning null, so each body must match
 * the order of that array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentGen
{
    /// <summary>
    /// Writes MonoGame .xnb files (format version 5, DesktopGL, uncompressed) for the readers of MonoGame 3.8.3:
    /// Texture2DReader, ModelReader (with its vertex/index buffer and BasicEffect shared resources) and EffectReader.
    /// </summary>
    static class Xnb
    {
        const string Graphics = ", Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
        const string Framework = ", Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";

        // SurfaceFormat.Color, VertexElementFormat.Vector2/Vector3, VertexElementUsage.Position/TextureCoordinate/Normal
        const int SurfaceFormatColor = 0;
        const int FormatVector2 = 1, FormatVector3 = 2;
        const int UsagePosition = 0, UsageTextureCoordinate = 2, UsageNormal = 3;

        /// <summary>
        /// Name and bounding sphere of one mesh, as filled in by Assets.ParseMeshes.
        /// </summary>
        public class Mesh
        {
            public string Name;
            public float X, Y, Z, Radius;
        }

        static void Write(string path, string[] readers, int sharedResources, Action<BinaryWriter> body)
        {
            // The content is buffered first because the header needs the total file size.
            // leaveOpen keeps the stream readable after the writer is disposed.
            var content = new MemoryStream();
            using (var w = new BinaryWriter(content, Encoding.UTF8, true))
            {
                w.Write7BitEncodedInt(readers.Length);
                foreach (string reader in readers)
                {
                    w.Write(reader);
                    // Each reader name is followed by its version, written as 0.
                    w.Write(0);
                }
                // Shared resources follow the primary object and are referenced from it by 1-based
                // number.
                w.Write7BitEncodedInt(sharedResources);
                body(w);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("XNBd"));
                w.Write((byte)5);
                // Version 5, then flag byte 0, meaning the content is not compressed.
                w.Write((byte)0);
                // The size covers the whole file: 10 header bytes (four magic bytes, version,
                // flags and this int) plus the content, so 200 content bytes give 210.
                w.Write((int)(10 + content.Length));
                w.Write(content.ToArray());
            }
        }

        /// <summary>A Color texture of one mip level: transparent, or opaque horizontal bands of equal height, top first.</summary>
        public static void WriteTexture(string path, int width, int height, IList<byte[]> bands)
        {
            // Four bytes per pixel in R, G, B, A order. Without bands every byte stays 0, so the
            // texture is fully transparent.
            byte[] pixels = new byte[width * height * 4];
            for (int i = 0; bands.Count > 0 && i < width * height; i++)
            {
                // Row i/width maps to band row*bands/height, clamped to the last band. With height
                // 3 and two bands, rows 0 and 1 take band 0 and row 2 takes band 1. Each band
                // needs at least three bytes, and only the first three are used.
                byte[] band = bands[Math.Min(i / width * bands.Count / height, bands.Count - 1)];
                pixels[4 * i] = band[0];
                pixels[4 * i + 1] = band[1];
                pixels[4 * i + 2] = band[2];
                pixels[4 * i + 3] = 255;
            }
            Write(path, new[] { "Microsoft.Xna.Framework.Content.Texture2DReader" + Graphics }, 0, w =>
            {
                // Type 1, Texture2DReader, for the primary object; then format, width, height, one
                // mip level, and the pixel data behind its byte length.
                w.Write7BitEncodedInt(1);
                w.Write(SurfaceFormatColor);
                w.Write(width);
                w.Write(height);
                w.Write(1);
                w.Write(pixels.Length);
                w.Write(pixels);
            });
        }

        /// <summary>
        /// A model of one root bone and one mesh per entry, each mesh one triangle around its centre with the given bounding
        /// sphere; every part shares one vertex buffer (position, normal, texture coordinate), one index buffer and one BasicEffect.
        /// </summary>
        public static void WriteModel(string path, IList<Mesh> meshes)
        {
            // The positions in this array, 1 to 6, are the type indices written below: 3 for the
            // vertex buffer, 5 for the index buffer and 6 for the effect.
            string[] readers =
            {
                "Microsoft.Xna.Framework.Content.ModelReader" + Graphics,
                "Microsoft.Xna.Framework.Content.StringReader" + Framework,
                "Microsoft.Xna.Framework.Content.VertexBufferReader" + Graphics,
                "Microsoft.Xna.Framework.Content.VertexDeclarationReader" + Graphics,
                "Microsoft.Xna.Framework.Content.IndexBufferReader" + Graphics,
                "Microsoft.Xna.Framework.Content.BasicEffectReader" + Graphics,
            };
            // Three shared resources, referenced as 1, 2 and 3: the vertex buffer, the index
            // buffer and the effect.
            Write(path, readers, 3, w =>
            {
                w.Write7BitEncodedInt(1);
                // bones: one root bone, no parent, no children
                w.Write(1u);
                // The bone name is an object of type 2, StringReader, followed by its identity
                // transform.
                w.Write7BitEncodedInt(2);
                w.Write("Root");
                float[] identity = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
                foreach (float f in identity)
                    w.Write(f);
                // Bone references are one byte holding index + 1, so 0 here means no parent and 1
                // below means the root bone.
                w.Write((byte)0);
                w.Write(0u);
                // meshes
                w.Write(meshes.Count);
                for (int i = 0; i < meshes.Count; i++)
                {
                    Mesh mesh = meshes[i];
                    w.Write7BitEncodedInt(2);
                    w.Write(mesh.Name);
                    w.Write((byte)1);
                    w.Write(mesh.X);
                    w.Write(mesh.Y);
                    w.Write(mesh.Z);
                    w.Write(mesh.Radius);
                    w.Write7BitEncodedInt(0);
                    // One part per mesh.
                    w.Write(1);
                    // Each part starts 3*i vertices into the shared buffer and reuses indices 0, 1
                    // and 2, so the part of mesh 2 draws vertices 6 to 8 with the same three-index
                    // buffer.
                    w.Write(3 * i);
                    w.Write(3);
                    w.Write(0);
                    // One triangle, with a null tag.
                    w.Write(1);
                    w.Write7BitEncodedInt(0);
                    // Vertex buffer, index buffer and effect, by shared-resource number.
                    w.Write7BitEncodedInt(1);
                    w.Write7BitEncodedInt(2);
                    w.Write7BitEncodedInt(3);
                }
                // The model's root bone reference is 1, and its tag is null.
                w.Write((byte)1);
                w.Write7BitEncodedInt(0);

                // shared resource 1: the vertex buffer
                w.Write7BitEncodedInt(3);
                // Type 3, VertexBufferReader, with the declaration inline: a 32-byte stride (12 +
                // 12 + 8) and three elements, each written as offset, format, usage and usage
                // index.
                w.Write(32);
                w.Write(3);
                w.Write(0); w.Write(FormatVector3); w.Write(UsagePosition); w.Write(0);
                w.Write(12); w.Write(FormatVector3); w.Write(UsageNormal); w.Write(0);
                w.Write(24); w.Write(FormatVector2); w.Write(UsageTextureCoordinate); w.Write(0);
                // Three vertices per mesh, each written as eight floats (32 bytes): position, a +Z
                // normal and a texture coordinate.
                w.Write((uint)(3 * meshes.Count));
                foreach (Mesh mesh in meshes)
                {
                    float r = mesh.Radius;
                    // Corners relative to the mesh centre: top (0, r) with uv (0.5, 0), bottom
                    // right (r, -r) with uv (1, 1), and bottom left (-r, -r) with uv (0, 1). With
                    // centre (0,1,0) and r 2, the top vertex lands at (0,3,0).
                    float[,] corners = { { 0, r, 0, 0.5f, 0 }, { r, -r, 0, 1, 1 }, { -r, -r, 0, 0, 1 } };
                    for (int v = 0; v < 3; v++)
                    {
                        w.Write(mesh.X + corners[v, 0]); w.Write(mesh.Y + corners[v, 1]); w.Write(mesh.Z + corners[v, 2]);
                        w.Write(0f); w.Write(0f); w.Write(1f);
                        w.Write(corners[v, 3]); w.Write(corners[v, 4]);
                    }
                }
                // shared resource 2: the index buffer (16-bit)
                w.Write7BitEncodedInt(5);
                // true selects 16-bit indices, and 6 is the byte length of the three shorts.
                w.Write(true);
                w.Write(6);
                w.Write((short)0); w.Write((short)1); w.Write((short)2);
                // shared resource 3: the BasicEffect (no texture, white, opaque)
                w.Write7BitEncodedInt(6);
                // Empty texture reference, white diffuse, black emissive and specular, specular
                // power 16, alpha 1, and vertex colours off.
                w.Write("");
                w.Write(1f); w.Write(1f); w.Write(1f);
                w.Write(0f); w.Write(0f); w.Write(0f);
                w.Write(0f); w.Write(0f); w.Write(0f);
                w.Write(16f);
                w.Write(1f);
                w.Write(false);
            });
        }

        /// <summary>An effect: the MGFX blob wrapped for EffectReader.</summary>
        public static void WriteEffect(string path, byte[] mgfx)
        {
            Write(path, new[] { "Microsoft.Xna.Framework.Content.EffectReader" + Graphics }, 0, w =>
            {
                // Type 1, EffectReader, then the MGFX blob behind its length.
                w.Write7BitEncodedInt(1);
                w.Write(mgfx.Length);
                w.Write(mgfx);
            });
        }
    }
}
