/*
 * Represents a popup button that draws a normal or a highlight sprite depending on mouse hover. It
 * reports activation through return values: HandleMouse returns true on a left click inside its
 * bounds, and HandleInput returns true on Enter, Escape, or gamepad A or B. The stored callback is
 * not invoked here, so the caller runs it when a method returns true. After SetToToggle the button
 * becomes a 0–100 value stepped by 10 with the left and right controls, and its text shows the
 * current value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class PopupButton
    {
        /// <summary>
        /// Signature of the action a caller attaches to the button.
        /// </summary>
        public delegate void cb();

        public string btnText;
        /// <summary>
        /// Indices into MediaManager.Instance.ContentList, chosen by hover or highlight when
        /// drawing.
        /// </summary>
        public int imgIndex, imgHighlightIndex;
        public Vector2 position;
        /// <summary>
        /// Stored for the caller to invoke. Neither HandleMouse nor HandleInput calls it.
        /// </summary>
        public PopupButton.cb callback;

        // Toggles
        public bool IsToggle;
        /// <summary>
        /// Null until SetToToggle is called. HandleInput uses it only when IsToggle is true.
        /// </summary>
        public PopupToggleButton toggle;

        // Dimensions of the drawn-image
        public int width = 120;
        /// <summary>
        /// Used for the hover and click hit tests. DrawWholeImage draws the full sprite whatever
        /// these values are.
        /// </summary>
        public int height = 20;
        /// <summary>
        /// Applied only by the Draw overload that takes a highlight flag.
        /// </summary>
        public float alpha = 1.0f;

        public bool enabled = true;

        /// <summary>
        /// Starts as a plain button using the shared popup background and highlight images from
        /// MenuManager.
        /// </summary>
        public PopupButton(string txt)
        {
            this.IsToggle = false;
            this.btnText = txt;
            this.imgIndex = MenuManager.popupButtonBGIndex;
            this.imgHighlightIndex = MenuManager.popupButtonHighlightBGIndex;
        }

        // Call this to make it a toggle
        public void SetToToggle()
        {
            // The toggle starts at its maximum of 100, so the button text becomes "100". Only the
            // normal background changes, and the highlight image stays as it was.
            this.IsToggle = true;
            this.toggle = new PopupToggleButton();
            this.toggle.step = 10;
            this.toggle.minVal = 0;
            this.toggle.maxVal = 100;
            this.toggle.curVal = 100;

            this.btnText = this.toggle.curVal.ToString();

            this.imgIndex = MenuManager.popupToggleButtonBGIndex;
        }

        public bool GetIsMouseOver()
        {
            // Uses strict comparisons, so a point exactly on an edge does not count as hovering.
            // It does not check MOUSE_ENABLED.
            if (Game1.mousePosition.X > this.position.X && Game1.mousePosition.X < this.position.X + this.width)
            {
                if (Game1.mousePosition.Y > this.position.Y && Game1.mousePosition.Y < this.position.Y + this.height)
                {
                    return true;
                }
            }
            return false;
        }

        public void Draw(SpriteBatch sb)
        {
            // Draws at full opacity. The alpha field is ignored here.
            if (this.GetIsMouseOver() == false)
            {
                Sprite image = MediaManager.Instance.ContentList[this.imgIndex].spriteContainer;
                image.DrawWholeImage(sb, position);
            }
            else
            {
                Sprite image = MediaManager.Instance.ContentList[this.imgHighlightIndex].spriteContainer;
                image.DrawWholeImage(sb, position);
            }
        }

        public void Draw(SpriteBatch sb, bool highlight)
        {
            // The highlight flag lets the caller force the highlight sprite even when the mouse is
            // not over the button.
            if (this.GetIsMouseOver() || highlight)
            {
                Sprite image = MediaManager.Instance.ContentList[this.imgHighlightIndex].spriteContainer;
                image.DrawWholeImage(sb, position, new Color(Color.White, this.alpha));
            }
            else
            {
                Sprite image = MediaManager.Instance.ContentList[this.imgIndex].spriteContainer;
                image.DrawWholeImage(sb, position, new Color(Color.White, this.alpha));
            }
        }

        // Return true if callback triggered
        public bool HandleMouse()
        {
            // Checks the same rectangle as GetIsMouseOver, but through SimpleCollision and only
            // when the mouse is enabled.
            if (Game1.MOUSE_ENABLED)
            {
                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)this.position.X, (int)position.Y, this.width, this.height)))
                {
                    if (GameEngine.leftMouseClicked)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Return true if callback triggered
        public bool HandleInput()
        {
            // Confirm keys and cancel keys both return true, so the return value alone cannot tell
            // Enter from Escape or A from B.
            if (Input.KeyboardKeyJustPressed(Keys.Enter) || Input.KeyboardKeyJustPressed(Keys.Escape) || Input.GamePadAJustPressed || Input.GamePadBJustPressed)
            {
                // Call callback
                return true;
            }
            else
            {
                // Toggle adjustment happens only on frames with none of the four activation
                // inputs.
                if (this.IsToggle)
                {
                    bool left = GameEngine.Instance.IsLeftPressed(true);
                    if (left)
                    {
                        // The value is clamped at the bottom, for example 0 - 10 = -10 becomes 0.
                        this.toggle.curVal -= this.toggle.step;
                        if (this.toggle.curVal < this.toggle.minVal)
                            this.toggle.curVal = this.toggle.minVal;

                        this.btnText = this.toggle.curVal.ToString();
                    }

                    bool right = GameEngine.Instance.IsRightPressed(true);
                    if (right)
                    {
                        // The value is clamped at the top, for example 100 + 10 = 110 becomes 100.
                        this.toggle.curVal += this.toggle.step;
                        if (this.toggle.curVal > this.toggle.maxVal)
                            this.toggle.curVal = this.toggle.maxVal;

                        // The text is refreshed so the drawn label shows the new value.
                        this.btnText = this.toggle.curVal.ToString();
                    }
                }
            }

            return false;
        }
    }
}
