/*
 * A modal popup that draws a full-screen background, an upper-cased message, an optional multiline
 * input box and a row or vertical list of buttons, and turns pad, keyboard and mouse input into
 * one button callback per frame. Update is polled each frame and returns true once a callback has
 * fired. Draw lays out the horizontal row and stores each button's position, which Update's mouse
 * hit test then reads. currentButton is the selection shared by both: left and right move it, A
 * and Enter fire it, a mouse click sets it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Helper;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class Popup
    {
        /// <summary>
        /// Layout constants are static and writable, so every popup shares them; Draw derives all
        /// positions from them.
        /// </summary>
        public static int POPUP_LOC_X = 640;
        public static int POPUP_LOC_Y = 280;
        public static int POPUP_WIDTH = 538;
        public static int POPUP_HEIGHT = 156;

        public static int POPUP_BUTTON_WIDTH = 105;
        public static int POPUP_TOGGLE_BUTTON_WIDTH = 105;
        public static int POPUP_BUTTON_HEIGHT = 27;
        public String title;
        public String msg;
        public int imageIndex = MenuManager.popupBGIndex;
        /// <summary>
        /// Reset to -1 at the start of each Update and set only on the toggle or Enter and mouse
        /// paths; it stays -1 when A fires.
        /// </summary>
        public int selectedBtn = -1;
        /// <summary>
        /// Left and right clamp this to 0..Count-1. With no buttons, right sets it to -1 and left
        /// brings it back to 0; the bounds check before firing covers both.
        /// </summary>
        public int currentButton = 0;

        public bool isVerticalList = false;

        public List<PopupButton> buttons = new List<PopupButton>();

        public int messageOffsetY = 0;

        public InputBox inputBox = null;

        public Popup() { }

        /// <summary>
        /// With the default constants the box sits at (763, 358) and has focus at once. Draw shows
        /// it only in the horizontal layout and only when there is at least one button.
        /// </summary>
        public void MakeInputBox()
        {
            inputBox = new InputBox();
            inputBox.position = new Vector2(POPUP_LOC_X+123, POPUP_LOC_Y + POPUP_HEIGHT/2);
            inputBox.hasFocus = true;
            inputBox.SIZEOFTEXT = 512;
            inputBox.fnt = Font.VerySmallFont;
            inputBox.allowMultiline = true;
        }

        public bool Update()
        {
            if (inputBox != null)
            {
                inputBox.Update();
            }
            selectedBtn = -1;
            if (GameEngine.Instance.IsLeftPressed(true))
            {
                currentButton--;
                if (currentButton < 0)
                {
                    currentButton = 0;
                }
            }
            if (GameEngine.Instance.IsRightPressed(true))
            {
                currentButton++;
                if (currentButton >= buttons.Count)
                {
                    currentButton = buttons.Count - 1;
                }
            }



            // A fires the current button first and returns, so at most one callback runs per
            // frame.
            if (GameEngine.Instance.IsAPressed(true) && currentButton >= 0 && currentButton < buttons.Count)
            {
                buttons[currentButton].callback();
                return true;
            }
            // Toggle buttons read their own input, and the first one reporting a change wins.
            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i].IsToggle)
                {
                    if (buttons[i].HandleInput())
                    {
                        selectedBtn = i;
                        buttons[i].callback();
                        return true;
                    }
                }
                else
                {
                    // Enter is read inside the loop, so it fires at the first non-toggle button
                    // reached, and it calls buttons[currentButton], not buttons[i].
                    bool click = Helper.Input.KeyboardKeyJustPressed(Keys.Enter);
                    if (!click)
                    {
                        // Check mouse input
                        if (Game1.MOUSE_ENABLED)
                        {
                            // The hit area uses the position Draw stored last frame and the plain
                            // button width, even for toggle buttons.
                            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)buttons[i].position.X, (int)buttons[i].position.Y, POPUP_BUTTON_WIDTH, POPUP_BUTTON_HEIGHT)))
                            {
                                if (GameEngine.leftMouseClicked)
                                {
                                    currentButton = i;
                                    click = true;
                                }
                            }
                        }
                    }
                    if (click)
                    {
                        selectedBtn = currentButton;
                        buttons[currentButton].callback();
                        return true;
                    }
                }
            }
            return false;
        }

        public void Draw(SpriteBatch sb)
        {
            // Drawn at the origin as a whole image, so it forms the whole backdrop.
            Sprite sprite = MediaManager.Instance.ContentList[imageIndex].spriteContainer;
            sprite.DrawWholeImage(sb, new Vector2(0, 0));

            int offsetY = 0;
            if (buttons.Count > 0)
            {
                // When buttons exist, the message moves up 10 pixels to leave room for them.
                offsetY = -10;
                if (isVerticalList == true)
                {
                    // Rows are 20 pixels apart, starting 90 below POPUP_LOC_Y. The selected
                    // non-toggle entry is bracketed and blue. Positions are not updated here, so
                    // mouse hits use whatever Draw stored before.
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        if (i == currentButton && buttons[i].IsToggle==false)
                        {
                            TextDrawer.DrawText(sb, Font.HudFont, "[ " + buttons[i].btnText + " ]", new Rectangle(Popup.POPUP_LOC_X, 90 + Popup.POPUP_LOC_Y + i * 20, POPUP_WIDTH, POPUP_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE);
                        }
                        else
                        {
                            TextDrawer.DrawText(sb, Font.HudFont, buttons[i].btnText, new Rectangle(Popup.POPUP_LOC_X, 90 + Popup.POPUP_LOC_Y + i * 20, POPUP_WIDTH, POPUP_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Color.LightGray, 0.55f));
                        }
                    }
                }
                else
                {
                    if (inputBox != null)
                    {
                        inputBox.Draw(sb, Color.White, TextHorizontalAlignment.Center);
                    }
                    // Both widths are 105, so three buttons give 315.
                    int totalWidth = 0;
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        totalWidth += buttons[i].IsToggle?POPUP_TOGGLE_BUTTON_WIDTH:POPUP_BUTTON_WIDTH;
                    }
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        Sprite btnSprite = MediaManager.Instance.ContentList[buttons[i].imgIndex].spriteContainer;
                        int width = buttons[i].IsToggle ? POPUP_TOGGLE_BUTTON_WIDTH : POPUP_BUTTON_WIDTH;
                        // Spacing is the button's own width plus 5. With three buttons: 640 - 270
                        // + 269 - 157 = 482, then 592 and 702.
                        int x = POPUP_LOC_X - 270 + POPUP_WIDTH / 2 - totalWidth / 2 + i * (width + 5);
                        // With the defaults this is 280 - 10 + 156 - 54 = 372.
                        int y = POPUP_LOC_Y - 10 + POPUP_HEIGHT - POPUP_BUTTON_HEIGHT * 2;
                        buttons[i].position = new Vector2(x, y);

                        // Only an enabled, hovered button uses imgIndex; every other case uses
                        // imgHighlightIndex.
                        if (buttons[i].enabled == true && Game1.MOUSE_ENABLED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)buttons[i].position.X, (int)buttons[i].position.Y, POPUP_BUTTON_WIDTH, POPUP_BUTTON_HEIGHT)))
                        {
                            btnSprite.DrawWholeImage(sb, new Vector2(x, y), Color.White);
                        }
                        else
                        {
                            Sprite highlightSprite = MediaManager.Instance.ContentList[buttons[i].imgHighlightIndex].spriteContainer;
                            highlightSprite.DrawWholeImage(sb, new Vector2(x, y));
                        }
                        if (i == currentButton && buttons[i].IsToggle == false)
                        {
                            // A black copy 2 pixels right and 1 down gives the selected label a
                            // shadow.
                            TextDrawer.DrawText(sb, Font.SmallFont, buttons[i].btnText, new Rectangle(x + 2, y + 4, width, POPUP_BUTTON_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.Black);
                            TextDrawer.DrawText(sb, Font.SmallFont, buttons[i].btnText, new Rectangle(x, y + 3, width, POPUP_BUTTON_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);
                        }
                        else
                        {
                            TextDrawer.DrawText(sb, Font.SmallFont, buttons[i].btnText, new Rectangle(x, y + 3, width, POPUP_BUTTON_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);
                        }
                    }
                }
            }


            // Width is measured with ArialBlack14. Wider messages switch to Arial12, wrapped in a
            // 200-pixel box from x = 542, with a black copy one pixel lower as a shadow.
            if (TextDrawer.ArialBlack14Font.MeasureString(msg).X > 200f){
                TextDrawer.DrawText(sb, Font.Arial12, msg.ToUpper(), new Rectangle(POPUP_LOC_X + 2 - 100, POPUP_LOC_Y + 1 + offsetY, 200, Popup.POPUP_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.Black);
                TextDrawer.DrawText(sb, Font.Arial12, msg.ToUpper(), new Rectangle(POPUP_LOC_X + 2 - 100, POPUP_LOC_Y + offsetY, 200, Popup.POPUP_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Game1.PopupTextColor);
            }
            else
            {
                // Short messages sit 65 below POPUP_LOC_Y, centred in a POPUP_WIDTH box that spans
                // 371 to 909.
                TextDrawer.DrawText(sb, Font.ArialBlack14, msg.ToUpper(), new Rectangle(POPUP_LOC_X - POPUP_WIDTH / 2, POPUP_LOC_Y + 65 + offsetY, POPUP_WIDTH, Popup.POPUP_HEIGHT), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Game1.PopupTextColor);
            }
        }
    }
}
