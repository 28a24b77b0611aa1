using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Helper
{
    /// <summary>
    /// A font drawn from glyph images, described by an XML file:
    /// &lt;font&gt; holds &lt;bitmaps&gt; with &lt;bitmap id="0" name="image.png" size="WxH"/&gt; (name is
    /// relative to the XML's folder) and &lt;glyphs&gt; with
    /// &lt;glyph ch="A" bm="0" origin="x,y" size="WxH" aw="advance" lsb="bearing"/&gt;.
    /// A glyph's image is drawn with its top at the text's y, lsb pixels right of the pen, and the
    /// pen then moves aw pixels. Characters with no glyph are skipped.
    /// Text is drawn into the game's sprite batch, which must have been begun.
    /// </summary>
    public class BitmapFont
    {
        /// <summary>
        /// 0 draws text from x rightwards, 1 centres it on x.
        /// </summary>
        public int ALIGNMENT = UI.TextAlignment.LEFT;

        private string folder;
        private Dictionary<int, BitmapInfo> bitmaps = new Dictionary<int, BitmapInfo>();
        private Dictionary<char, GlyphInfo> glyphs = new Dictionary<char, GlyphInfo>();
        private Dictionary<int, Texture2D> textures = new Dictionary<int, Texture2D>();

        public BitmapFont(string xmlPath)
        {
            xmlPath = xmlPath.Replace('\\', Path.DirectorySeparatorChar);
            folder = Path.GetDirectoryName(xmlPath);

            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);

            foreach (XmlElement node in doc.SelectNodes("/font/bitmaps/bitmap"))
            {
                BitmapInfo bitmap = new BitmapInfo();
                bitmap.strFilename = node.GetAttribute("name");
                ParsePair(node.GetAttribute("size"), 'x', out bitmap.nX, out bitmap.nY);
                bitmaps[int.Parse(node.GetAttribute("id"))] = bitmap;
            }

            foreach (XmlElement node in doc.SelectNodes("/font/glyphs/glyph"))
            {
                GlyphInfo glyph = new GlyphInfo();
                glyph.nBitmapID = int.Parse(node.GetAttribute("bm"));
                ParsePair(node.GetAttribute("origin"), ',', out glyph.nOriginX, out glyph.nOriginY);
                ParsePair(node.GetAttribute("size"), 'x', out glyph.nWidth, out glyph.nHeight);
                glyph.nAdvanceWidth = int.Parse(node.GetAttribute("aw"));
                glyph.nLeftSideBearing = int.Parse(node.GetAttribute("lsb"));
                glyphs[node.GetAttribute("ch")[0]] = glyph;
            }
        }

        private static void ParsePair(string value, char separator, out int first, out int second)
        {
            string[] parts = value.Split(separator);
            first = int.Parse(parts[0]);
            second = int.Parse(parts[1]);
        }

        /// <summary>
        /// Loads the glyph images onto the device.
        /// </summary>
        public void Reset(GraphicsDevice device)
        {
            textures.Clear();
            foreach (KeyValuePair<int, BitmapInfo> bitmap in bitmaps)
            {
                string file = Path.Combine(folder, bitmap.Value.strFilename.Replace('\\', Path.DirectorySeparatorChar));
                textures[bitmap.Key] = Texture2D.FromFile(device, file);
            }
        }

        /// <summary>
        /// Width in pixels of the text: the sum of its glyphs' advances.
        /// </summary>
        public int MeasureString(string text)
        {
            int width = 0;
            foreach (char c in text)
            {
                GlyphInfo glyph;
                if (glyphs.TryGetValue(c, out glyph))
                    width += glyph.nAdvanceWidth;
            }
            return width;
        }

        public void DrawString(int x, int y, string text)
        {
            DrawString(x, y, Color.White, text);
        }

        public void DrawString(int x, int y, Color color, string text)
        {
            SpriteBatch sb = Program.game.SpriteBatch;
            int penX = ALIGNMENT == 1 ? x - MeasureString(text) / 2 : x;

            foreach (char c in text)
            {
                GlyphInfo glyph;
                if (!glyphs.TryGetValue(c, out glyph))
                    continue;

                Rectangle source = new Rectangle(glyph.nOriginX, glyph.nOriginY, glyph.nWidth, glyph.nHeight);
                sb.Draw(textures[glyph.nBitmapID], new Vector2(penX + glyph.nLeftSideBearing, y), source, color);
                penX += glyph.nAdvanceWidth;
            }
        }
    }
}
