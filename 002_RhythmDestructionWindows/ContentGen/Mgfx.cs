/*
 * Builds the binary MGFX blob that Xnb.WriteEffect wraps, from a Spec filled in by the manifest
 * parser. Build writes the header and key, then one pixel shader and, optionally, one vertex
 * shader. It then writes the parameter table through WriteParams and WriteParam, which call each
 * other to nest array elements and struct members, and finally the techniques with their passes.
 * Fields are written in the exact order they are read back, so adding, dropping or reordering a
 * write shifts every later field.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentGen
{
    /// <summary>
    /// Writes a MonoGame effect (MGFX version 10, OpenGL profile) with pass-through GLSL shaders: the pixel shader
    /// draws its sampler's texture tinted by the vertex colour, as SpriteBatch's own effect does. Without a vertex shader
    /// a pass keeps the one already set (SpriteBatch's); with one (for model meshes) positions pass through untransformed.
    /// The parameters are declared for the code to set; no shader reads them (there are no constant buffers).
    /// </summary>
    static class Mgfx
    {
        public class Param
        {
            public string Name;
            public string Type;          // float, float2, float4, float4x4, int, texture, struct
            public int ArrayCount;       // 0 = not an array
            public List<Param> Members = new List<Param>();
        }

        public class Spec
        {
            public bool VertexShader;
            public string Sampler = "Texture";
            public List<string> Techniques = new List<string>();
            public List<string> Passes = new List<string>();
            public List<Param> Params = new List<Param>();
        }

        /// <summary>
        /// The only sampler is ps_s0, which Build links to the sampler parameter. vFrontColor and
        /// vTexCoord0 are the varyings that whichever vertex stage runs must supply.
        /// </summary>
        const string PixelShader =
            "#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n" +
            "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

        /// <summary>
        /// Position comes from attribute vs_v0 with w forced to 1, texture coordinates come from
        /// vs_v1, and colour is fixed at white. The last lines adjust the position by the posFixup
        /// uniform and remap z from 0..w to -w..w; for example, z 0.5 with w 1 becomes 0.
        /// </summary>
        const string VertexShaderCode =
            "#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n" +
            "uniform vec4 posFixup;\nattribute vec4 vs_v0;\nattribute vec4 vs_v1;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_Position = vec4(vs_v0.xyz, 1.0);\n\tvFrontColor = vec4(1.0);\n\tvTexCoord0 = vs_v1;\n" +
            "\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
            "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n";

        public static byte[] Build(string effectName, Spec spec)
        {
            var parameters = new List<Param>(spec.Params);
            // The sampler parameter is found by name. If the manifest did not declare it, a
            // texture parameter of that name is appended, so the index is never negative: with
            // parameters a and b and the default sampler, Texture is added at index 2.
            int samplerParam = parameters.FindIndex(p => p.Name == spec.Sampler);
            if (samplerParam < 0)
            {
                parameters.Add(new Param { Name = spec.Sampler, Type = "texture" });
                samplerParam = parameters.Count - 1;
            }

            var stream = new MemoryStream();
            var w = new BinaryWriter(stream, Encoding.UTF8);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);
            w.Write((byte)0);
            w.Write(Key(effectName));

            w.Write(0);                                  // constant buffers
            w.Write(spec.VertexShader ? 2 : 1);          // shaders
            // The pixel shader comes first, so it is shader index 0, which every pass below points
            // to.
            w.Write(false);
            WriteBytes(w, PixelShader);
            // One sampler: type 0, texture slot 0, sampler slot 0, and no sampler state of its
            // own.
            w.Write((byte)1);
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write(false);
            w.Write("ps_s0");
            // Ties ps_s0 to the sampler parameter's position in the list written below; the
            // position is stored as a single byte.
            w.Write((byte)samplerParam);
            w.Write((byte)0);                            // constant buffer slots
            w.Write((byte)0);                            // attributes
            if (spec.VertexShader)
            {
                // The vertex shader is shader index 1, which passes use only when
                // spec.VertexShader is set. It has no samplers and no constant buffers, and it has
                // two attributes, each written as name, usage, usage index and location.
                w.Write(true);
                WriteBytes(w, VertexShaderCode);
                w.Write((byte)0);
                w.Write((byte)0);
                w.Write((byte)2);
                w.Write("vs_v0"); w.Write((byte)0); w.Write((byte)0); w.Write((short)0);   // POSITION0
                w.Write("vs_v1"); w.Write((byte)2); w.Write((byte)0); w.Write((short)1);   // TEXCOORD0
            }

            WriteParams(w, parameters);

            // With no pass= options every technique gets one pass named P0. With no technique=
            // options the blob declares zero techniques.
            List<string> passes = spec.Passes.Count > 0 ? spec.Passes : new List<string> { "P0" };
            w.Write(spec.Techniques.Count);
            foreach (string technique in spec.Techniques)
            {
                w.Write(technique);
                // Zero annotations for the technique, then its pass count; every technique gets
                // the same pass list.
                w.Write(0);
                w.Write(passes.Count);
                foreach (string pass in passes)
                {
                    w.Write(pass);
                    // Zero annotations, then the vertex shader index (1, or -1 when there is
                    // none), pixel shader index 0, and no blend, depth-stencil or rasterizer
                    // state.
                    w.Write(0);
                    w.Write(spec.VertexShader ? 1 : -1);
                    w.Write(0);
                    w.Write(false); w.Write(false); w.Write(false);
                }
            }
            // The blob ends with the same four bytes it starts with.
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();
            return stream.ToArray();
        }

        static void WriteBytes(BinaryWriter w, string code)
        {
            // Shader source is written as ASCII bytes behind an int length, not as a
            // length-prefixed .NET string.
            byte[] bytes = Encoding.ASCII.GetBytes(code);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        /// <summary>
        /// 32-bit FNV-1a over the name's UTF-16 chars: start from the offset basis, XOR in each
        /// char, then multiply by the prime. unchecked lets the cast and the product wrap instead
        /// of throwing, and the same name always yields the same key.
        /// </summary>
        static int Key(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>
        /// Every list is prefixed by its count, so an empty one writes just 0. WriteParam calls
        /// back here for elements and members, which allows any depth of nesting.
        /// </summary>
        static void WriteParams(BinaryWriter w, IList<Param> parameters)
        {
            w.Write(parameters.Count);
            foreach (Param p in parameters)
            {
                if (p.ArrayCount > 0)
                {
                    // An array is written as ArrayCount unnamed elements of the element type, all
                    // sharing one Param object. The array's own member list stays empty because
                    // the members belong to each element. For example, "lights:float4[2]" writes
                    // two float4 elements, each followed by four zero floats.
                    var element = new Param { Name = "", Type = p.Type, Members = p.Members };
                    var elements = new List<Param>();
                    for (int i = 0; i < p.ArrayCount; i++)
                        elements.Add(element);
                    WriteParam(w, p.Name, p.Type, elements, new List<Param>());
                }
                else
                    WriteParam(w, p.Name, p.Type, new List<Param>(), p.Members);
            }
        }

        static void WriteParam(BinaryWriter w, string name, string type, List<Param> elements, List<Param> members)
        {
            // EffectParameterClass: Scalar, Vector, Matrix, Object, Struct; EffectParameterType: Void, Bool, Int32, Single, .., Texture2D = 7
            int cls, ptype, rows, columns;
            // Maps the manifest type to parameter class, parameter type, rows and columns; for
            // example, float4x4 becomes a 4x4 Matrix of Single.
            switch (type)
            {
                case "float": cls = 0; ptype = 3; rows = 1; columns = 1; break;
                case "float2": cls = 1; ptype = 3; rows = 1; columns = 2; break;
                case "float4": cls = 1; ptype = 3; rows = 1; columns = 4; break;
                case "float4x4": cls = 2; ptype = 3; rows = 4; columns = 4; break;
                case "int": cls = 0; ptype = 2; rows = 1; columns = 1; break;
                case "texture": cls = 3; ptype = 7; rows = 0; columns = 0; break;
                case "struct": cls = 4; ptype = 0; rows = 0; columns = 0; break;
                default: throw new InvalidDataException("unknown effect parameter type " + type);
            }
            w.Write((byte)cls);
            w.Write((byte)ptype);
            w.Write(name);
            // Empty semantic and zero annotations.
            w.Write("");
            w.Write(0);
            w.Write((byte)rows);
            w.Write((byte)columns);
            WriteParams(w, elements);
            WriteParams(w, members);
            // Default values are written only for leaf parameters of Bool, Int32 or Single type:
            // rows*columns zero floats, which is 16 for a float4x4 and 1 for an int. Textures,
            // structs and array heads write none.
            if (elements.Count == 0 && members.Count == 0 && ptype >= 1 && ptype <= 3)
                for (int i = 0; i < rows * columns; i++)
                    w.Write(0f);
        }
    }
}
