/*
 * Turns each line of the asset manifest into one placeholder content file. Write strips comments,
 * splits the line into words and dispatches on the first word. Textures go straight to
 * Xnb.WriteTexture. Models go through ParseMeshes into Xnb.WriteModel. Effects go through
 * ParseEffect, which uses ParseParam for each parameter, into Mgfx.Build, and Xnb.WriteEffect
 * wraps the resulting blob. A malformed line stops the run with an exception, so files for earlier
 * lines are already written and later lines are not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ContentGen
{
    /// <summary>
    /// Writes a blank placeholder .xnb for every asset in SOURCE/assets.txt, at OUTPUT/name.xnb ('\' read as '/'; case kept).
    /// One asset a line, '#' starts a comment:
    ///   texture NAME [WxH [bands=r,g,b;r,g,b...]]           transparent Color texture (default 4x4), or opaque colour bands
    ///   model NAME [MESH[:x,y,z,r] ...]                      one mesh per MESH name (default one mesh col0_0, radius 1)
    ///   effect NAME [vertex] technique=T ... [pass=P ...] [sampler=P] [param=NAME:TYPE[[N]] ...]
    ///     TYPE: float, float2, float4, float4x4, int, texture, or a struct {member:TYPE,...}
    /// </summary>
    static class Assets
    {
        public static void Write(string sourceDir, string outputDir)
        {
            string manifest = Path.Combine(sourceDir, "assets.txt");
            int count = 0;
            foreach (string rawLine in File.ReadAllLines(manifest))
            {
                string line = rawLine;
                // Everything from the first '#' onward is dropped, so a line that is only a
                // comment, or a blank line, ends up with no words and is skipped.
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                // A null separator array splits on any whitespace, and RemoveEmptyEntries
                // collapses runs of spaces or tabs, so "texture   Foo" gives exactly two words.
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words.Length < 2)
                    throw new InvalidDataException("assets.txt: no asset name in: " + rawLine);
                // Backslashes in the name become forward slashes before ".xnb" is appended, so
                // Sprites\ship is written as OUTPUT/Sprites/ship.xnb; Xnb.Write creates the
                // folders.
                string path = Path.Combine(outputDir, words[1].Replace('\\', '/') + ".xnb");
                switch (words[0])
                {
                    case "texture":
                        int width = 4, height = 4;
                        var bands = new List<byte[]>();
                        if (words.Length > 2)
                        {
                            // The size word must have the form WxH: "16x8" gives width 16 and
                            // height 8, while a word with no 'x' fails on size[1].
                            string[] size = words[2].Split('x');
                            width = int.Parse(size[0]);
                            height = int.Parse(size[1]);
                        }
                        // Bands are read only from the fourth word, and only if it starts with
                        // "bands=". Each ';'-separated group is parsed as bytes, so on a 4-row
                        // texture "bands=255,0,0;0,0,255" gives two red rows above two blue ones.
                        // A value above 255 throws.
                        if (words.Length > 3 && words[3].StartsWith("bands="))
                            foreach (string band in words[3].Substring(6).Split(';'))
                                bands.Add(Array.ConvertAll(band.Split(','), byte.Parse));
                        Xnb.WriteTexture(path, width, height, bands);
                        break;
                    case "model":
                        Xnb.WriteModel(path, ParseMeshes(words));
                        break;
                    case "effect":
                        // The asset name is passed along with the options because Mgfx.Build
                        // hashes it into the effect's key.
                        Xnb.WriteEffect(path, Mgfx.Build(words[1], ParseEffect(words)));
                        break;
                    default:
                        throw new InvalidDataException("assets.txt: unknown kind in: " + rawLine);
                }
                // Only lines that produced a file are counted; blank and comment lines are not.
                count++;
            }
            Console.WriteLine("ContentGen: wrote " + count + " placeholder assets to " + outputDir);
        }

        static List<Xnb.Mesh> ParseMeshes(string[] words)
        {
            var meshes = new List<Xnb.Mesh>();
            for (int i = 2; i < words.Length; i++)
            {
                // "hull:0,1,0,2" gives a mesh named hull centred at (0,1,0) with radius 2. A bare
                // "hull" keeps centre (0,0,0) and radius 1. Once a colon is present, all four
                // numbers are required.
                string[] parts = words[i].Split(':');
                var mesh = new Xnb.Mesh { Name = parts[0], Radius = 1 };
                if (parts.Length > 1)
                {
                    string[] sphere = parts[1].Split(',');
                    mesh.X = Float(sphere[0]);
                    mesh.Y = Float(sphere[1]);
                    mesh.Z = Float(sphere[2]);
                    mesh.Radius = Float(sphere[3]);
                }
                meshes.Add(mesh);
            }
            // With no mesh words the model still gets one mesh, so Xnb.WriteModel is never handed
            // an empty list.
            if (meshes.Count == 0)
                meshes.Add(new Xnb.Mesh { Name = "col0_0", Radius = 1 });
            return meshes;
        }

        static float Float(string text)
        {
            // The invariant culture makes "0.5" parse the same whatever decimal separator the
            // machine's locale uses.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static Mgfx.Spec ParseEffect(string[] words)
        {
            // Options may come in any order. Techniques and passes keep their order, and a later
            // sampler= replaces an earlier one.
            var spec = new Mgfx.Spec();
            for (int i = 2; i < words.Length; i++)
            {
                string word = words[i];
                if (word == "vertex")
                    spec.VertexShader = true;
                else if (word.StartsWith("technique="))
                    spec.Techniques.Add(word.Substring(10));
                else if (word.StartsWith("pass="))
                    spec.Passes.Add(word.Substring(5));
                else if (word.StartsWith("sampler="))
                    spec.Sampler = word.Substring(8);
                else if (word.StartsWith("param="))
                    spec.Params.Add(ParseParam(word.Substring(6)));
                else
                    throw new InvalidDataException("assets.txt: unknown effect option " + word);
            }
            return spec;
        }

        // NAME:TYPE or NAME:TYPE[N]; a struct TYPE is {member:TYPE,...}
        static Mgfx.Param ParseParam(string text)
        {
            // The name ends at the first colon, so colons inside a struct's member list stay in
            // the type. A text with no colon makes Substring throw.
            int colon = text.IndexOf(':');
            var param = new Mgfx.Param { Name = text.Substring(0, colon) };
            string type = text.Substring(colon + 1);
            // A trailing [N] is removed first, cut at the last '['. For example,
            // "bones:{m:float4x4,i:int}[4]" gives ArrayCount 4 and type {m:float4x4,i:int}, which
            // then becomes a struct with members m and i.
            if (type.EndsWith("]"))
            {
                int open = type.LastIndexOf('[');
                param.ArrayCount = int.Parse(type.Substring(open + 1, type.Length - open - 2));
                type = type.Substring(0, open);
            }
            // A type starting with '{' is a struct: its braces are stripped and each
            // comma-separated member is parsed again as NAME:TYPE. Any other text is stored as is,
            // and only Mgfx.WriteParam rejects an unknown name.
            if (type.StartsWith("{"))
            {
                param.Type = "struct";
                foreach (string member in type.Substring(1, type.Length - 2).Split(','))
                    param.Members.Add(ParseParam(member));
            }
            else
                param.Type = type;
            return param;
        }
    }
}
