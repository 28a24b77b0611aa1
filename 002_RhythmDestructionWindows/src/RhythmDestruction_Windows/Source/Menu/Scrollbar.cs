/*
 * Vertical scrollbar whose 50-pixel handle slides within a track of the given height. Update
 * starts a drag when the left button is clicked on the handle, moves the handle by the mouse's
 * vertical change since the previous frame, and ends the drag on release. ScrollContent clamps the
 * handle, turns its place into a fraction and a pixel offset, and reports the fraction through the
 * callback. Update and Draw do nothing until totalViewableArea is above zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class Scrollbar
    {
        int bgIndex;
        int arrowIndex;
        int handleIndex;
        int width;
        public int height;
        Vector2 position;

        float handleY;
        int handleWidth, handleHeight;

        public int totalScrollArea = -1;
        public int totalViewableArea = 0;

        public bool draggingHandle;
        int lastFrameMouseY;

        public float percentScrolled;
        public int scrollbarPositionSectionOffset;

        /// <summary>
        /// Receives the scrollbar and the scrolled fraction, from 0 to 1, after every ScrollContent
        /// call.
        /// </summary>
        public delegate void cb(Scrollbar scroll, float amountScrolled);
        cb callback;

        public Scrollbar(Vector2 p_position, int p_height, cb p_callback)
        {
            bgIndex = Game1.scrollbarBG;
            arrowIndex = Game1.scrollbarArrow;
            handleIndex = Game1.scrollbarHandle;

            draggingHandle = false;
            lastFrameMouseY = 0;
            percentScrolled = 0.0f;
            width = 10;
            height = p_height;
            position = p_position;

            handleY = 0.0f;
            handleHeight = 50;
            handleWidth = 10;

            callback = p_callback;

            scrollbarPositionSectionOffset = 0;
        }

        public void ScrollContent(float amount)
        {
            handleY += amount;

            if (handleY < 0)
            {
                handleY = 0;
            }
            else if (handleY + handleHeight > height)
            {
                handleY = height - handleHeight;
            }

            // A fraction of the free travel: height 250 and a 50-pixel handle leave 200 pixels, so
            // handleY 100 gives 0.5, and with totalViewableArea 400 the section offset becomes
            // 200.
            percentScrolled = handleY / (height - handleHeight);
            scrollbarPositionSectionOffset = (int)((float)totalViewableArea * percentScrolled);
            // Called every time, even on drag frames with no mouse movement or where clamping held
            // the handle in place.
            callback(this, percentScrolled);
        }

        public void Update()
        {
            if (totalViewableArea > 0)
            {

                // Release is checked before the click test, so a drag ends on the first frame the
                // button is up.
                if (Mouse.GetState().LeftButton == ButtonState.Released)
                {
                    draggingHandle = false;
                }

                if (Game1.MOUSE_LEFT_JUST_CLICKED)
                {
                    // The hit box is the handle's current rectangle: handleWidth by handleHeight
                    // at the track's x, moved down by handleY.
                    if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)position.X, (int)handleY + (int)position.Y, handleWidth, handleHeight)))
                    {
                        draggingHandle = true;
                    }
                }

                if (draggingHandle)
                {
                    int previousHandleY = (int)handleY;

                    int delta = (int)(Game1.mousePosition.Y - lastFrameMouseY);

                    ScrollContent(delta);
                }

                // Recorded on every active frame, so a drag's first delta is measured from the
                // previous frame rather than from an old value.
                lastFrameMouseY = (int)Game1.mousePosition.Y;
            }
        }

        public void SetPosition(Vector2 newPos)
        {
            position = newPos;
        }

        public void Draw()
        {
            if (totalViewableArea > 0)
            {
                SpriteBatch sb = Program.game.SpriteBatch;

                Sprite bgSprite = MediaManager.Instance.ContentList[bgIndex].spriteContainer;
                bgSprite.DrawWholeImageToDestinationRect(sb, new Rectangle((int)position.X, (int)position.Y, width, height), new Color(Color.White, 60));
                
                Sprite handleSprite = MediaManager.Instance.ContentList[handleIndex].spriteContainer;
                handleSprite.DrawWholeImageToDestinationRect(sb, new Rectangle((int)position.X, (int)position.Y + (int)handleY, width, handleHeight), Color.White);
            }
        }
    }
}
