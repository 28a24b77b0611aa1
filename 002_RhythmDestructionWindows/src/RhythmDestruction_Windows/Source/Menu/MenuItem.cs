/*
 * A single selectable menu entry that holds a position, a normal and a highlighted sprite index,
 * and the id of the screen to open. Drawing and hit-testing both come from the position through
 * fixed offsets, recomputed whenever it changes. A disabled item reports the invalid screen id, so
 * selecting it leads nowhere.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Helper;
namespace RhythmDestruction_Windows.Source.Menu
{
    public class MenuItem
    {
        /// <summary>
        /// GetState() values of the expandable panels: WAITING is the open one.
        /// </summary>
        public static class ITEM_STATE
        {
            public const int WAITING = (int)MenuItemCategory.TabState.EXPANDED;
        }
        private Vector2 position;
        private Vector2 textPos;
        private int spriteIdx;
        private int spriteHighlightedIndex;
        private int nextScreenId;
        private Rectangle colRect;
        private bool showBorder = true;
        private bool enabled = false;

        public MenuItem(Vector2 pos, int sprite, int spriteHighlight, int nextScreen)
        {
            this.position = pos;
            // The sprite anchor sits 23 right of and 10 below the item position, and the collision
            // box starts 150 right and 18 down at 305 by 65 pixels; an item at (100,200) hits on
            // (250,218) to (555,283). Both constructors and SetPosition must use these same
            // offsets.
            this.textPos = new Vector2(position.X + 23, position.Y + 10);
            this.spriteIdx = sprite;
            this.spriteHighlightedIndex = spriteHighlight;
            this.nextScreenId = nextScreen;
            this.colRect = new Rectangle((int)position.X + 150, (int)position.Y + 18, 305, 65);
            // This constructor always enables the item; the second one takes the flag as an
            // argument.
            this.enabled = true;
        }

        public MenuItem(Vector2 pos, int sprite, int spriteHighlight, int nextScreen, bool isEnabled)
        {
            this.position = pos;
            this.textPos = new Vector2(position.X + 23, position.Y + 10);
            this.spriteIdx = sprite;
            this.spriteHighlightedIndex = spriteHighlight;
            this.nextScreenId = nextScreen;
            this.colRect = new Rectangle((int)position.X + 150, (int)position.Y + 18, 305, 65);
            this.enabled = isEnabled;
        }

        public Rectangle GetCollisionRect()
        {
            return colRect;
        }

        public void HideBorder()
        {
            this.showBorder = false;
        }

        public int GetNextScreenID()
        {
            // A disabled item returns MenuManager.INVALID_MENU_ID in place of its target.
            return this.enabled ? this.nextScreenId : MenuManager.INVALID_MENU_ID;
        }

        public Vector2 GetPosition()
        {
            return this.position;
        }

        public void SetPosition(Vector2 pos)
        {
            this.position = pos;
            this.textPos = new Vector2(position.X + 23, position.Y + 10);
            this.colRect = new Rectangle((int)position.X + 150, (int)position.Y + 18, 305, 65);
        }

        public void Draw(SpriteBatch sb, bool currentlyHighlighted)
        {
            // A sprite index of -1 means nothing is drawn at all.
            if (spriteIdx == -1)
                return;

            // Falls back to the normal sprite when no highlight sprite (-1) was given; both are
            // drawn at textPos, not at position.
            if (currentlyHighlighted && spriteHighlightedIndex != -1)
            {
                Sprite sprite = MediaManager.Instance.ContentList[spriteHighlightedIndex].spriteContainer;
                sprite.DrawWholeImage(sb, textPos);
            }
            else
            {
                Sprite sprite = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
                sprite.DrawWholeImage(sb, textPos);
            }
        }
    }
}
