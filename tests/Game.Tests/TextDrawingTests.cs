using System;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Text as the game draws it: TextDrawer.DrawText with the game's SpriteFonts, and BitmapFont with a font XML of the
    /// game's. Each case is drawn into a render target with the game's sprite batch, and the drawn pixels' bounds are
    /// read back.
    /// </summary>
    [Collection("Game")]
    public class TextDrawingTests
    {
        private const int W = 400, H = 240;
        private readonly GameFixture fixture;

        public TextDrawingTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Draws into a blank target and returns the bounds of what was drawn.</summary>
        private Rectangle Ink(Action<SpriteBatch> draw)
        {
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            SpriteBatch sb = Program.game.SpriteBatch;
            using (RenderTarget2D target = new RenderTarget2D(device, W, H))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                sb.Begin();
                draw(sb);
                sb.End();
                device.SetRenderTarget(null);

                Color[] pixels = new Color[W * H];
                target.GetData(pixels);
                int left = W, top = H, right = -1, bottom = -1;
                for (int y = 0; y < H; y++)
                    for (int x = 0; x < W; x++)
                        if (pixels[y * W + x].A > 0)
                        {
                            left = Math.Min(left, x);
                            right = Math.Max(right, x + 1);
                            top = Math.Min(top, y);
                            bottom = Math.Max(bottom, y + 1);
                        }
                Assert.True(right > 0, "nothing drawn");
                return new Rectangle(left, top, right - left, bottom - top);
            }
        }

        [Fact]
        public void DrawTextAlignsALineInItsRectangle()
        {
            Rectangle rect = new Rectangle(40, 30, 300, 180);
            Rectangle right = Ink(sb => TextDrawer.DrawText(sb, Font.MediumFont, "Score 1200", rect,
                TextHorizontalAlignment.Right, TextVerticalAlignment.Bottom, Color.White));
            Rectangle center = Ink(sb => TextDrawer.DrawText(sb, Font.MediumFont, "Score 1200", rect,
                TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.White));

            // Glyph bearings and the line's descent leave a few pixels between the ink and the rectangle's edges.
            Assert.InRange(rect.Right - right.Right, 0, 4);
            Assert.InRange(rect.Bottom - right.Bottom, 0, TextDrawer.MediumFont.LineSpacing / 3);
            Assert.InRange(center.Center.X, rect.Center.X - 3, rect.Center.X + 3);
            Assert.InRange(center.Center.Y, rect.Center.Y - 6, rect.Center.Y + 6);
        }

        [Fact]
        public void DrawTextWrapsLongTextToTheWidthAndCentresTheBlock()
        {
            Rectangle rect = new Rectangle(120, 20, 150, 200);
            string text = "Destroy the walls on the beat to keep your multiplier";
            int lines = TextDrawer.TextToLines(text, TextDrawer.Arial12Font, rect.Width).Length;
            Rectangle ink = Ink(sb => TextDrawer.DrawText(sb, Font.Arial12, text, rect,
                TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.White));

            Assert.True(lines >= 3, lines + " lines");
            // (A glyph's ink may overhang its pen position by a pixel.)
            Assert.True(ink.Left >= rect.Left - 2 && ink.Right <= rect.Right + 2, "wrapped lines stay inside the width: " + ink);
            // All the lines are drawn one under the other, the block centred as a whole.
            int spacing = TextDrawer.Arial12Font.LineSpacing;
            Assert.InRange(ink.Height, (lines - 1) * spacing, lines * spacing);
            Assert.InRange(ink.Center.Y, rect.Center.Y - spacing / 2, rect.Center.Y + spacing / 2);
        }

        /// <summary>
        /// A copy of the game's hudScoreFont XML beside a glyph image on which only the glyph '1' is painted (the
        /// game's images are blank placeholders).
        /// </summary>
        private BitmapFont FontShowingOnlyTheOne()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bitmapfont-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string xml = Path.Combine(folder, "hudScoreFont.xml");
            File.Copy("Content/Fonts/hudScoreFont.xml", xml);

            XmlDocument doc = new XmlDocument();
            doc.Load(xml);
            XmlElement bitmap = (XmlElement)doc.SelectSingleNode("/font/bitmaps/bitmap");
            XmlElement one = (XmlElement)doc.SelectSingleNode("/font/glyphs/glyph[@ch='1']");
            string[] size = bitmap.GetAttribute("size").Split('x');
            string[] origin = one.GetAttribute("origin").Split(',');
            string[] glyphSize = one.GetAttribute("size").Split('x');
            int w = int.Parse(size[0]), ox = int.Parse(origin[0]), oy = int.Parse(origin[1]);
            Color[] pixels = new Color[w * int.Parse(size[1])];
            for (int y = 0; y < int.Parse(glyphSize[1]); y++)
                for (int x = 0; x < int.Parse(glyphSize[0]); x++)
                    pixels[(oy + y) * w + ox + x] = Color.White;
            using (Texture2D image = new Texture2D(fixture.Game.GraphicsDevice, w, pixels.Length / w))
            using (FileStream file = File.Create(Path.Combine(folder, bitmap.GetAttribute("name"))))
            {
                image.SetData(pixels);
                image.SaveAsPng(file, image.Width, image.Height);
            }

            BitmapFont font = new BitmapFont(xml.Replace('/', '\\'));
            font.Reset(fixture.Game.GraphicsDevice);
            return font;
        }

        [Fact]
        public void BitmapFontMeasuresAdvancesAndCentresOnX()
        {
            BitmapFont font = FontShowingOnlyTheOne();
            // hudScoreFont: digits advance 20 pixels, the space 10; a character the font lacks adds nothing.
            Assert.Equal(70, font.MeasureString("10 0"));
            Assert.Equal(40, font.MeasureString("1\u00e90"));

            font.ALIGNMENT = 0;
            Rectangle left = Ink(sb => font.DrawString(200, 40, "010"));
            font.ALIGNMENT = 1;
            Rectangle centred = Ink(sb => font.DrawString(200, 40, Color.Red, "010"));

            // The '1' is the second of three 20-pixel glyphs: from x on the left, from x - 30 when centred.
            Assert.Equal(new Rectangle(220, 40, 20, 32), left);
            Assert.Equal(new Rectangle(190, 40, 20, 32), centred);
        }
    }
}
