using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework; //<-- in xna
using Microsoft.Xna.Framework.Graphics; //<-- in xna
using Microsoft.Xna.Framework.Content;

namespace RhythmDestruction_Windows.Source.UI
{
    /// <summary>
    /// Used to manage creation and drawing of text. Main class for text management should be the TextManager
    /// </summary>
    public class TextDrawer
    {
        /// <summary>
        /// Text that has to be drawn with all arguments
        /// </summary>
        private struct TextToDraw
        {
            public string text;
            public int x, y;
            public Color color;
        }
        
        public static SpriteFont LargeFont;
        public static SpriteFont MediumFont;
        public static SpriteFont SmallFont;
        public static SpriteFont ResultsScreenScore;
        public static SpriteFont HudFont;
        public static SpriteFont VerySmallFont;
        public static SpriteFont LevelSelectFont;
        public static SpriteFont ArialBlack12Font;
        public static SpriteFont ArialBlack14Font;
        public static SpriteFont Arial14Font;
        public static SpriteFont Arial8Font;
        public static SpriteFont Arial12Font;

        /// <summary>
        /// Must run before any of the static fonts are used; they stay null until then.
        /// </summary>
        public static void LoadFonts(ContentManager Content)
        {
            LargeFont = Content.Load<SpriteFont>("Fonts\\LargeFont");
            MediumFont = Content.Load<SpriteFont>("Fonts\\MediumFont");
            SmallFont = Content.Load<SpriteFont>("Fonts\\SmallFont");
            ResultsScreenScore = Content.Load<SpriteFont>("Fonts\\ResultsScreenScore");
            HudFont = Content.Load<SpriteFont>("Fonts\\HudFont");
            VerySmallFont = Content.Load<SpriteFont>("Fonts\\VerySmallFont");
            LevelSelectFont = Content.Load<SpriteFont>("Fonts\\LevelSelectFont");
            ArialBlack12Font = Content.Load<SpriteFont>("Fonts\\ArialBlack12");
            ArialBlack14Font = Content.Load<SpriteFont>("Fonts\\ArialBlack14");
            Arial14Font = Content.Load<SpriteFont>("Fonts\\Arial14");
            Arial8Font = Content.Load<SpriteFont>("Fonts\\Arial8");
            Arial12Font = Content.Load<SpriteFont>("Fonts\\Arial12");
        }

        /// <summary>
        /// Draws text inside the rectangle with a batch already begun. Text longer than the
        /// rectangle's width is wrapped into lines (a zero width keeps one line, placed against
        /// the rectangle's corner).
        /// </summary>
        public static void DrawText(SpriteBatch sb, Font font, string text, Rectangle rect,
            TextHorizontalAlignment horizontal, TextVerticalAlignment vertical, Color color)
        {
            SpriteFont spriteFont = GetSpriteFont(font);
            string[] lines = rect.Width > 0 ? TextToLines(text, spriteFont, rect.Width) : new string[] { text };
            int textHeight = lines.Length * spriteFont.LineSpacing;

            float y = rect.Y;
            if (vertical == TextVerticalAlignment.Center)
                y += (rect.Height - textHeight) / 2;
            else if (vertical == TextVerticalAlignment.Bottom)
                y += rect.Height - textHeight;

            for (int i = 0; i < lines.Length; i++)
            {
                float width = spriteFont.MeasureString(lines[i]).X;
                float x = rect.X;
                if (horizontal == TextHorizontalAlignment.Center)
                    x += (rect.Width - width) / 2;
                else if (horizontal == TextHorizontalAlignment.Right)
                    x += rect.Width - width;

                sb.DrawString(spriteFont, lines[i], new Vector2((int)x, (int)y), color);
                y += spriteFont.LineSpacing;
            }
        }

        private static SpriteFont GetSpriteFont(Font font)
        {
            switch (font)
            {
                case Font.LargeFont: return LargeFont;
                case Font.MediumFont: return MediumFont;
                case Font.SmallFont: return SmallFont;
                case Font.ResultsScreenScore: return ResultsScreenScore;
                case Font.HudFont: return HudFont;
                case Font.VerySmallFont: return VerySmallFont;
                case Font.LevelSelectFont: return LevelSelectFont;
                case Font.ArialBlack12: return ArialBlack12Font;
                case Font.ArialBlack14: return ArialBlack14Font;
                case Font.Arial14: return Arial14Font;
                case Font.Arial8: return Arial8Font;
                default: return Arial12Font;
            }
        }

        /// <summary>
        /// Given a string, return an array of strings that is appropriate to fit a certain 
        /// width, given the width in pixels. If a space doesn't exist, it ignores the width.
        /// It throws it on the same line
        /// </summary>
        public static string[] TextToLines(string text, SpriteFont spriteFont, int width)
        {
            string temp = "";

            List<string> toReturn = new List<string>();

            for (int i = 0; i < text.Length; i++)
            {
                temp += text[i];

                // The string is measured again on each added character, so the cost grows with the
                // square of the line length.
                if (spriteFont.MeasureString(temp).X > width)
                {
                    int offset = 0;
                    // Counts trailing characters after the last space so the partial word can move
                    // to the next line.
                    for (int j = temp.Length - 1; j >= 0; j--)
                    {
                        if (temp[j] == ' ')
                            break;
                        offset++;
                        // No space in the line: offset is reset so the over-wide line is kept
                        // whole rather than cut.
                        if (j == 0)
                            offset = 0;
                    }

                    // Steps the loop back so the removed characters are read again into the next
                    // line.
                    i -= offset;
                    
                    temp = temp.Substring(0, temp.Length - offset);

                    toReturn.Add(temp);

                    temp = "";
                }
            }
            // The remainder is always added, even when empty, e.g. when the text ends exactly at a
            // break.
            toReturn.Add(temp);

            string[] toRet = new string[toReturn.Count];

            for (int i = 0; i < toReturn.Count; i++)
                toRet[i] = toReturn[i];

            return toRet;

        }

        /// <summary>
        /// returns a sting array representing all the words
        /// </summary>
        public static string[] TextToWords(string text)
        {
            // Consecutive spaces give empty entries, since Split keeps them.
            return text.Split(' ');
        }
    }
}
