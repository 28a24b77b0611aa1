using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// Used to display what specific buttons or regions do on a menu
    /// </summary>
    public class HelpManager
    {
        //used for scrim texture
        private int scrimIndex;

        //singleton instance of the helpManager
        private static readonly HelpManager helpManagerInstance = new HelpManager();
        /// <summary>
        /// -1 means the mouse is over no registered area and nothing is drawn.
        /// </summary>
        private int currentHelp = -1;
        private List<HelpText> helpText = new List<HelpText>();

        private class HelpText
        {
            public string label, text;
            public Rectangle rect;
        }

        // Explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        static HelpManager() { }
        
        //prevents other classes from instantiating
        private HelpManager() { }

        public static HelpManager Instance
        {
            get
            {
                return helpManagerInstance;
            }
        }

        public void LoadContent()
        {
            //load the help background image
            scrimIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems" + @"\help\" + "helpBG", 1, 25, 40, 1.0f);
        }

        /// <summary>
        /// Areas are checked in the order added, so when two overlap the earlier one wins.
        /// </summary>
        public void AddHelpText (string label, string txt,int x, int y, int width, int height)
        {
            HelpText h = new HelpText ();
            h.label = label;
            h.text = txt;
            h.rect = new Rectangle(x, y, width, height);

            helpText.Add(h);
        }
        public void ClearHelpText()
        {
            helpText.Clear();
        }

        //called to update the help log
        public void Update ()
        {
            // Reset each frame so the box goes away once the mouse leaves every area.
            currentHelp = -1;
            for (int i = 0; i < helpText.Count; i++)
            {
                // The mouse is tested as a 1 by 1 rectangle at its position.
                if(helpText[i].rect.Intersects(new Rectangle((int)Game1.mousePosition.X, (int)Game1.mousePosition.Y, 1,1)))
                {
                    currentHelp = i;
                    break;
                }
            }
        }

        //called to draw help
        public void Draw ()
        {
            if (currentHelp != -1)
            {
                Vector2 size = TextDrawer.VerySmallFont.MeasureString("    " + helpText[currentHelp].label + " : " + helpText[currentHelp].text);
                // Box width is text width plus 20 pixels padding, capped at 400.
                int width = (size.X + 20) > 400 ? 400 : (int)size.X + 20;
                // Estimates wrapped line count as text width over 400 times line height; 800 wide
                // text with 16 high lines gives about 32 plus 10.
                int height = ((int)((size.X + 10) / 400 * size.Y)) + 10; 
                //gets the scrim content
                Image scrim = MediaManager.Instance.ContentList[scrimIndex];

                //draws the scrim background for the help box
                scrim.spriteContainer.DrawWholeImageToDestinationRect(GameEngine.Instance.getMainSpriteBatch(),
                    new Rectangle((int)Game1.mousePosition.X, (int)Game1.mousePosition.Y, width, height + 10),
                    new Color(Color.Black, 0.75f));

                TextDrawer.DrawText(GameEngine.Instance.getMainSpriteBatch(), UI.Font.VerySmallFont, "    " + helpText[currentHelp].label + " : " + helpText[currentHelp].text, 
                    new Rectangle((int)Game1.mousePosition.X + 10, (int)(Game1.mousePosition.Y) + 5, width - 10, height),
                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
            }


        }
    }
}
