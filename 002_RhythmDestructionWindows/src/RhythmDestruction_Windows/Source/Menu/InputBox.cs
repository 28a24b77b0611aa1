/*
 * Provides a single-line text entry field for popup menus. While it has focus, Update passes the
 * text to the shared keyboard handler, keeps a change only if every character is in an allowed
 * set, trims non-numbers when numbersOnly is set, and cuts the text to SIZEOFTEXT. Update also
 * reports a left click inside the box area, but focus itself is set by the caller. Draw shows the
 * text as typed or as asterisks, adding a '|' caret while the box has focus.
 */
using System;
using System.Text.RegularExpressions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class InputBox
    {
        /// <summary>
        /// Maximum number of characters kept. It is applied after the character and number filters
        /// on every focused Update.
        /// </summary>
        public int SIZEOFTEXT = 18;
        public Vector2 position;
        /// <summary>
        /// The entered value. displayText is rebuilt from it on every non-password Draw.
        /// </summary>
        public string text = "";
        public string displayText = "";
        public bool hasFocus = false;
        public bool drawAsPassword = false;
        public Font fnt = Font.SmallFont;
        public bool allowMultiline = false;
        /// <summary>
        /// Used only for the width of the drawn text area. The click area in Update uses
        /// POPUP_BUTTON_WIDTH + 220 instead.
        /// </summary>
        public int width = Popup.POPUP_WIDTH;
        public bool numbersOnly = false;

        public InputBox()
        {
        }

        /// <summary>
        /// Returns true when the mouse is enabled, inside the box area and the left button was
        /// clicked this frame, whether or not the box has focus.
        /// </summary>
        public bool Update()
        {
            if (hasFocus)
            {
                string currentText = this.text;
                Input.HandleKeyboardInput(ref currentText);
                // Only a change in length is checked and accepted, so an edit that keeps the same
                // length is discarded.
                if (currentText.Length != this.text.Length)
                {
                    // The whole string must match, so one disallowed character rejects the entire
                    // edit and the old text stays. An empty string is accepted separately, because
                    // the pattern needs at least one character.
                    Regex reg = new Regex(@"^[0-9A-Za-z .,=+?@!$%&()#_:;-]+$");
                    if (reg.IsMatch(currentText) || currentText.Length == 0)
                        this.text = currentText;
                }

                // If Numbers only
                if (this.numbersOnly && this.text.Length > 0)
                {
                    int val = 0;
                    // TryParse accepts a leading sign and surrounding spaces, so "-5" is kept. For
                    // text like "12a", one character is removed per update, which gives "12".
                    if (!Int32.TryParse(this.text, out val))
                        // Remove last character
                        this.text = this.text.Remove(this.text.Length - 1);
                }

                // If this exceeds the count, then cut off extra bits
                if (this.text.Length > SIZEOFTEXT)
                    this.text = this.text.Remove(SIZEOFTEXT);
            }

            // Make it clickable to do callback
            if (Game1.MOUSE_ENABLED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)position.X, (int)position.Y, Popup.POPUP_BUTTON_WIDTH + 220, Popup.POPUP_BUTTON_HEIGHT)))
            {
                if (GameEngine.leftMouseClicked)
                {
                    return true;
                }
            }

            return false;
        }

        public void Draw(SpriteBatch sb, Color color, TextHorizontalAlignment align)
        {
            // The text area height is fixed by MenuManager.INPUT_BOX_HEIGHT.
            Rectangle dest = new Rectangle((int)position.X, (int)position.Y, this.width, MenuManager.INPUT_BOX_HEIGHT);

            if (this.drawAsPassword)
            {
                // Builds one asterisk per character, so the length shows but the content does not.
                int length = this.text.Length;
                string text = "";
                for (int joe = 0; joe < length; joe++)
                    text += "*";

                if (this.hasFocus)
                    text += "|";

                TextDrawer.DrawText(sb, this.fnt, text, dest, align, TextVerticalAlignment.Top, color);
            }
            else
            {
                // displayText is stored in the field and adds the caret only while focused, so
                // text itself never contains the caret.
                this.displayText = this.text; // Copy
                if (this.hasFocus)
                    this.displayText += "|";

                // If multi-line
                if (this.allowMultiline)
                {
                    // Multiline mode always uses VerySmallFont in place of fnt and returns early.
                    TextDrawer.DrawText(sb, Font.VerySmallFont, this.displayText, dest, align, TextVerticalAlignment.Top, color);
                    return;
                }

                TextDrawer.DrawText(sb, fnt, this.displayText, dest, align, TextVerticalAlignment.Top, color);
            }
        }

        /// <summary>
        /// Convenience overload that draws in black, left aligned.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            this.Draw(sb, Color.Black, TextHorizontalAlignment.Left);
        }
    }
}
