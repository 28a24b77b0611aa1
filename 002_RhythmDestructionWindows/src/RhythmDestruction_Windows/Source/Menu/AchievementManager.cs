/*
 * Holds the game's achievement list and shows a sliding banner for each newly unlocked one.
 * SetAchievements builds the list from delimited text, UnlockAchievement queues an entry and posts
 * it to the web server, and Draw pops banners off that queue one at a time. InitAchievements must
 * run before Draw, since it loads the banner images and the font Draw measures with. Draw works as
 * a small state machine spread over animEase, animHoldTime and animatingIn, advancing once per
 * call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Audio;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class AchievementManager
    {
        /// <summary>
        /// Created eagerly and reached only through Instance, since the constructor is private.
        /// </summary>
        private static readonly AchievementManager instance = new AchievementManager();
        private List<Achievement> achievements = new List<Achievement>();
        /// <summary>
        /// FIFO queue of banners to show; Draw only ever reads and removes element 0.
        /// </summary>
        private List<Achievement> newAchievementsToDisplay = new List<Achievement>();

        
        /// <summary>
        /// Media indices returned by MediaManager.LoadImage in InitAchievements, used as keys into
        /// ContentList when drawing the banner pieces.
        /// </summary>
        private int achievementBG;
        private int achievementLeft;
        private int achievementMid;
        private int achievementRight;

        private VectorEase animEase = null;
        /// <summary>
        /// Environment.TickCount at which the banner finished sliding in, or -1 when no hold is
        /// running.
        /// </summary>
        private int animHoldTime = -1;
        private bool animatingIn = true;

        private BitmapFont font;

        private AchievementManager()
        {
        }

        /// <summary>
        /// Replaces the whole list. Each entry splits on ']' into id, name, description,
        /// difficulty, unlocked title, category, short name and a visible flag where only "1" means
        /// true. The last array element is never parsed, and an entry that throws while parsing or
        /// loading its image is skipped.
        /// </summary>
        public void SetAchievements(string[] achievementString)
        {
            achievements = new List<Achievement>();
            for (int i = 0; i < achievementString.Length - 1; i++)
            {
                try
                {
                    string[] arrayString = achievementString[i].Split(']');
                    Achievement achiev = new Achievement();
                    achiev.id = (ACHIEVEMENTS)Convert.ToInt32(arrayString[0]);
                    achiev.name = arrayString[1];
                    achiev.description = arrayString[2];
                    achiev.difficulty = Convert.ToInt32(arrayString[3]);
                    achiev.unlockedTitle = arrayString[4];
                    achiev.category = arrayString[5];
                    achiev.shortname = arrayString[6];
                    // The icon is loaded from "Achievements\" plus the short name, and its media
                    // index is stored for Draw.
                    achiev.imageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Achievements\\" + achiev.shortname, 1, 1, 1, 1f);
                    achiev.isVisible = arrayString[7] == "1" ? true : false;
                    achievements.Add(achiev);
                }
                catch (Exception)
                {
                }
            }
        }

        public static AchievementManager Instance
        {
            get
            {
                return instance;
            }
        }

        public int GetNumAchievements()
        {
            return achievements.Count;
        }

        /// <summary>
        /// Indexes by list position, not by the id field parsed from the text.
        /// </summary>
        public Achievement GetAchievement(int id)
        {
            return achievements[id];
        }

        public void InitAchievements()
        {
            achievementBG = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalUnlock", 1, 256, 256, 1);
            achievementLeft = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalUnlockLeft", 1, 256, 256, 1);
            achievementMid = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalUnlockMiddle", 1, 256, 256, 1);
            achievementRight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalUnlockRight", 1, 256, 256, 1);
            font = new BitmapFont("Content\\Fonts\\useralphabet.xml");
            font.Reset(Program.game.GraphicsDevice);
            font.ALIGNMENT = TextAlignment.LEFT;
        }

        static public string FULLCOMBO = "FullCombo";
        static public string ALLSONGSONEASY = "AllSongsOnEasy";
        static public string ALLSONGSONMEDIUM = "AllSongsOnMedium";
        static public string ALLSONGSONHARD = "AllSongsOnHard";
        static public string PASSANYLEVEL = "PassAnyLevel";
        static public string UPLOADSCORE = "UploadScore";
        static public string BEATFRIENDSSCORE = "BeatFriendsScore";
        static public string FULLCOMBO2 = "FullCombo2";
        static public string PLAY100SONGS = "Play100Songs";
        static public string PASSED5SONGSINAROW = "5SongsInARow";
        static public string PASSED10SONGSINAROW = "10SongsInARow";
        static public string PASSED20SONGSINAROW = "20SongsInARow";
        static public string FULLCOMBO3 = "FullCombo3";
        static public string PASSANYSONG100TIMES = "PassAnySong100Times";
        static public string PLAY1000SONGS = "Play1000Songs";

        /// <summary>
        /// Also indexes by list position rather than by the id field.
        /// </summary>
        public void SetAchievementUnlocked(int id)
        {
            achievements[id].unlocked = true;
        }

        /// <summary>
        /// Does nothing while the profile is offline and still returns true. It returns false when
        /// the id is not below the list count or when the matching entry is already unlocked.
        /// </summary>
        public bool UnlockAchievement(ACHIEVEMENTS id)
        {
            if (ProfileManager.Instance.GetIsOnline())
            {
                if ((int)id >= achievements.Count)
                    return false;
                int i = 0;
                for (int index = 0; index < achievements.Count; ++index)
                {
                    if (achievements[index].id == id)
                    {
                        i = index;
                        if (achievements[index].unlocked)
                        {
                            //already unlocked, return false
                            return false;
                        }
                    }
                }
                // Queued for the banner before the server call, so the banner appears whether or
                // not the web connection is up.
                newAchievementsToDisplay.Add(achievements[i]);

                //save to server
                if (WebManager.Instance.IsConnected())
                {
                    string str = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
                    str += "&password=" + ProfileManager.Instance.GetCurrentPassword();
                    str += "&functionToCall=saveAchievement";
                    str += "&param1=" + (int)achievements[i].id;
                    string buffer = WebManager.Instance.HttpPost(str , Game1.WEBSERVER + "misc.php");
                    // The unlocked flag is set only on this connected path, after the post; the
                    // server reply in buffer is not read.
                    achievements[i].unlocked = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Banner cycle: with no ease, start a slide in from off-screen and play the unlock sound;
        /// when it stops, hold it in place for 2000 ms; then slide it out, and once that stops,
        /// dequeue it and reset for the next one.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            if (newAchievementsToDisplay.Count > 0)
            {
                // While the hold is under 2000 ms neither branch runs, so the ease is not updated
                // and the banner stays at its last position.
                if (animHoldTime != -1 && Environment.TickCount - animHoldTime > 2000)
                {
                    // The off-screen x is the upper-case name width plus 110, so a name measuring
                    // 200 starts the slide out toward x = -310.
                    int width = font.MeasureString(newAchievementsToDisplay[0].name.ToUpper()) + 110;
                    animHoldTime = -1;
                    animatingIn = false;
                    animEase = new VectorEase();
                    animEase.Start(new Vector3(10, 10, 0), new Vector3(-width, 10, 0), 1000, 1000, 1000);
                    animEase.easeType = SimpleEase.EASE_TYPE.QUADRIC_IN;
                }
                else if (animHoldTime == -1)
                {
                    if (animEase != null)
                    {
                        animEase.Update();
                        if (!animEase.IsRunning)
                        {
                            // animatingIn is false here only after a slide out, so the finished
                            // banner is removed and the next queued one starts from scratch on the
                            // following call.
                            if (!animatingIn)
                            {
                                newAchievementsToDisplay.RemoveAt(0);
                                animEase = null;
                                animatingIn = true;
                            }
                            else
                            {
                                animatingIn = false;
                                animHoldTime = Environment.TickCount;
                            }
                        }
                    }
                    else
                    {
                        // Same width rule as the slide out, so the banner enters and leaves at the
                        // same off-screen x.
                        int width = font.MeasureString(newAchievementsToDisplay[0].name.ToUpper()) + 110;
                        animEase = new VectorEase();
                        animEase.Start(new Vector3(-width, 10, 0), new Vector3(10, 10, 0), 1000, 1000, 1000);
                        animEase.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.ACHIEVEMENT_UNLOCK);
                    }
                }

                // Drawn on every call while an ease exists, including during the hold.
                if (animEase != null)
                {
                    Sprite spriteContainer = MediaManager.Instance.ContentList[achievementBG].spriteContainer;
                    spriteContainer.Draw(sb, new Vector2((int)animEase.CurrentLocation.X, (int)animEase.CurrentLocation.Y), Color.White, 0, Vector2.Zero, Vector2.One);

                    spriteContainer = MediaManager.Instance.ContentList[achievementLeft].spriteContainer;
                    spriteContainer.Draw(sb, new Vector2((int)animEase.CurrentLocation.X + 50, (int)animEase.CurrentLocation.Y), Color.White, 0, Vector2.Zero, Vector2.One);

                    // Middle strip is stretched to the name width plus 10. With x = 10 and a name
                    // measuring 200 it spans 75 to 285, and the right cap below is drawn at 285.
                    int width2 = font.MeasureString(newAchievementsToDisplay[0].name.ToUpper()) + 10;
                    spriteContainer = MediaManager.Instance.ContentList[achievementMid].spriteContainer;
                    spriteContainer.DrawWholeImageToDestinationRect(sb, new Rectangle((int)animEase.CurrentLocation.X + 65, (int)animEase.CurrentLocation.Y, width2, 47), Color.White);

                    spriteContainer = MediaManager.Instance.ContentList[achievementRight].spriteContainer;
                    spriteContainer.Draw(sb, new Vector2((int)animEase.CurrentLocation.X + 65 + width2, (int)animEase.CurrentLocation.Y), Color.White, 0, Vector2.Zero, Vector2.One);

                    font.DrawString((int)animEase.CurrentLocation.X + 70, (int)animEase.CurrentLocation.Y + 17, newAchievementsToDisplay[0].name);

                    //Achievement image
                                        Sprite temp = MediaManager.Instance.ContentList[newAchievementsToDisplay[0].imageIndex].spriteContainer;
                    // Medal icon drawn inside the left of the banner at 0.45 scale.
                    temp.Draw(sb, new Vector2((int)animEase.CurrentLocation.X + 8, (int)animEase.CurrentLocation.Y + 7), Color.White, 0, Vector2.Zero, .45f);
                }

            }
        }
    }
}
