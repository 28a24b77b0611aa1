/*
 * Base behaviour for one menu screen: it keeps an ordered list of menu items, the index of the
 * highlighted item and the id of the menu to go back to, and subclasses override the virtual
 * hooks. Update moves the selection under the mouse and forwards clicks to MenuManager. ScrollUp
 * and ScrollDown step the selection and stop at the ends. Draw renders the items into a private
 * render target and then draws the background onto the bloom frame target.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using Microsoft.Xna.Framework.Media;
using RhythmDestruction_Windows.Source.Audio;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class MenuScreen
    {
        protected int spriteIdx;

        public static int EXPANDABLE_OPTION = 1234567;
        public static int MEDALS_EXPANDABLE_OPTION = 9999;

        protected List<MenuItem> menuItems;
        protected int curSelection;
        protected int previousMenuID;
        protected bool allowFog = true;
        public bool AllowFog
        {
            get { return allowFog; }
        }

        protected RenderTarget2D rTarg;
        public Texture2D menuItemsTextureTarget;

        /// <summary>
        /// bgIndex is kept as spriteIdx and is later used to index MediaManager.ContentList for the
        /// background. The protected parameterless constructor leaves menuItems and rTarg null, so
        /// a subclass that uses it must set them itself before Update, Draw or AddMenuItem run.
        /// </summary>
        public MenuScreen(int bgIndex)
        {
            // Each screen allocates its own 1280x720 colour target with mipmaps and no depth
            // buffer.
            rTarg = new RenderTarget2D(Program.game.GraphicsDevice, 1280, 720, true, SurfaceFormat.Color, DepthFormat.None);
            spriteIdx = bgIndex;
            menuItems = new List<MenuItem>();
            curSelection = 0;
            previousMenuID = MenuManager.INVALID_MENU_ID;
        }
        protected MenuScreen()
        {

        }

        public virtual void Initialize()
        {
        }

        public virtual void OnSelection() { }
        public virtual void OnScreenLoad() 
        {
            HelpManager.Instance.ClearHelpText();
        }
        public virtual void OnScreenExit() { }
        public virtual void Expand(int nextScreenId) { }
        public virtual void ResetMenuItemsPosition() { }

        public virtual bool GetIsInputEnabled(MenuManager.INPUT_ACTION inputAction)
        {
            return true;
        }

        public virtual bool HandleInput()
        {
            return false;

        }
        public virtual void Update()
        {
            // Mouse input is ignored while the friends-online display has focus.
            if (Game1.MOUSE_ENABLED && !MenuManager.Instance.friendsOnlineDisplay.hasFocus)
            {
                //00. mouse guidance
                for (int i = 0; i < menuItems.Count; ++i)
                {
                    // Every item is tested. If rectangles overlap, the last hit item takes the
                    // selection.
                    if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, menuItems[i].GetCollisionRect()))
                    {
                        //01. only play this if the mouse actually moved to new selection
                        if (Game1.MouseMoved && curSelection != i)
                        {
                            // The selection changes only when the mouse has moved, so a resting
                            // cursor does not undo a keyboard choice.
                            curSelection = i;
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                        }

                        //02. click confirm
                        if(GameEngine.leftMouseClicked)
                        {
                            // Confirms whatever curSelection holds at this point.
                            MenuManager.Instance.ConfirmButtonPressed();
                        }
                    }
                }
            }
        }
        public virtual bool ScrollLeft() { return false; }
        public virtual bool ScrollRight() { return false; }
        public virtual bool ScrollUp()
        {
            // The local copy shadows the field. Reading through the virtual getter means subclass
            // overrides apply.
            int curSelection = GetCurrentSelection();
            // With three items, selection 0 returns false and selection 1 moves to 0 and returns
            // true.
            if (curSelection != 0 && curSelection != MenuManager.INVALID_MENU_ID)
            {
                SetCurrentSelection(GetCurrentSelection()-1);
                return true;
            }
            else
                return false;
        }
        public virtual bool ScrollDown()
        {
            int curSelection = GetCurrentSelection();
            // With three items, the upper stop is index 2, because GetMaxSelections returns 3.
            if (curSelection != GetMaxSelections() - 1 && curSelection != MenuManager.INVALID_MENU_ID)
            {
                SetCurrentSelection(GetCurrentSelection() + 1);
                return true;
            }
            else
                return false;
        }
        public virtual int GetCurrentSelection()
        {
            return curSelection;
        }
        /// <summary>
        /// No bounds check is done, and GetNextScreenID indexes menuItems with this value, so
        /// callers must keep it in range.
        /// </summary>
        public void SetCurrentSelection(int newSelection)
        {
            curSelection = newSelection;
        }
        public int GetNextScreenID()
        {
            // With no items this returns INVALID_MENU_ID instead of indexing an empty list.
            if (menuItems.Count > 0)
                return menuItems[curSelection].GetNextScreenID();
            return MenuManager.INVALID_MENU_ID;
        }
        public int GetPreviousMenu()
        {
            return previousMenuID;
        }
        public void SetPreviousMenuID(int id)
        {
            previousMenuID = id;
        }
        public int GetMaxSelections()
        {
            return menuItems.Count;
        }
        public void AddMenuItem(Vector2 pos, int spriteIdx, int spriteHighlightedIdx, int nextScreenId)
        {
            // Items added through this overload are enabled.
            AddMenuItem(pos, spriteIdx, spriteHighlightedIdx, nextScreenId, true);
        }
        public void AddMenuItem(Vector2 pos, int spriteIdx, int spriteHighlightedIdx, int nextScreenId, bool enabled)
        {
            // The insertion order sets each item's selection index.
            MenuItem menuItem = new MenuItem(pos, spriteIdx, spriteHighlightedIdx, nextScreenId, enabled);
            menuItems.Add(menuItem);
        }

        public virtual void Draw(SpriteBatch sb)
        {
            Program.game.GraphicsDevice.SetRenderTarget(rTarg);
            // The target is cleared to fully transparent black, so only the items remain visible
            // in it.
            Program.game.GraphicsDevice.Clear(new Color(Color.Black, 0));

            for (int i = 0; i < menuItems.Count; ++i)
            {
                // Only the item at curSelection is drawn highlighted.
                bool highlighted = curSelection == i;
                menuItems[i].Draw(sb, highlighted);
            }

            // Ends the batch so the item draws are flushed into rTarg before the target switches.
            // This means a batch must already be running when Draw is called.
            Program.game.SpriteBatch.End();
            Program.game.GraphicsDevice.SetRenderTarget(Program.game.bloom.FrameTarget);

            if (rTarg != null)
            {
                // A RenderTarget2D is a Texture2D, so the rendered items are exposed for other
                // code to composite.
                menuItemsTextureTarget = rTarg;
            }

            // Reopens the batch in Immediate mode with the resolution scale and leaves it open for
            // the caller.
            Program.game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);

            //now draw the background
            Sprite s = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            // Only the background goes onto the frame target here. The items stay in rTarg.
            s.DrawMenuBackground(sb);
        }
    }
}
