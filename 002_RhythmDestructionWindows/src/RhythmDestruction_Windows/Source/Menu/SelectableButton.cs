/*
 * Provides a mouse-only image button. Update sets the highlighted flag from hover and returns true
 * on a left click inside its rectangle. Draw picks a gray-tinted normal image when the button is
 * not selectable, the highlight image when hovered, and the normal image otherwise. LoadContent
 * must run before Draw, because both image indices start at 0 and would draw content entry 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class SelectableButton
    {
        public int imageIdx, imageHighlightIdx;

        public Vector2 position;
        public int width, height;
        /// <summary>
        /// Affects only Draw. Update still returns true on a click when this is false.
        /// </summary>
        public bool selectable = true;
        public bool highlighted = false;

        public SelectableButton(Vector2 pos, int w, int h)
        {
            this.position = pos;
            this.width = w;
            this.height = h;
        }

        public void LoadContent(string image, string highlightImage)
        {
            // Each image is loaded through MediaManager, and the returned index is kept for Draw.
            this.imageIdx = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), image, 1, 1, 1, 1.0f);
            this.imageHighlightIdx = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), highlightImage, 1, 1, 1, 1.0f);
        }

        public bool Update()
        {
            // Unlike the popup controls, this does not check MOUSE_ENABLED, and it uses
            // Game1.MOUSE_LEFT_JUST_CLICKED.
            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)position.X, (int)position.Y, width, height)))
            {
                highlighted = true;
                if (Game1.MOUSE_LEFT_JUST_CLICKED)
                {
                    return true;
                }
            }
            else
            {
                highlighted = false;
                

            }
            return false;
        }

        public void Draw()
        {
            // Draws with the game's shared SpriteBatch instead of one passed in.
            SpriteBatch sb = Program.game.SpriteBatch;
            if (!selectable)
            {
                Sprite image = MediaManager.Instance.ContentList[imageIdx].spriteContainer;
                // An alpha of 185 out of 255, about 73% opacity, with a gray tint marks the button
                // as unavailable.
                image.DrawWholeImage(sb, position, new Color(Color.Gray, 185));
            }
            else if (highlighted)
            {
                Sprite image = MediaManager.Instance.ContentList[imageHighlightIdx].spriteContainer;
                image.DrawWholeImage(sb, position);
            }
            else
            {
                Sprite image = MediaManager.Instance.ContentList[imageIdx].spriteContainer;
                image.DrawWholeImage(sb, position);
            }
        }
    }
}
