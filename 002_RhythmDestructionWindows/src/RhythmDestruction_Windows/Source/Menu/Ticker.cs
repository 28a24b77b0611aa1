/*
 * Runs a scrolling news strip: five tabs of text items fetched from the web server, shown one tab
 * at a time with a fade-in and a leftward scroll, beside a panel with the current profile's name,
 * title, level icon and challenge points. Update requests fresh news through FlagServerForNews,
 * which only sets flags on Game1 and marks a request pending. GetTickerNews fills newsTabs from
 * the server reply and clears the parsing and pending flags. BuildTickerNews lays out the current
 * tab and runs whenever currentTab changes. LoadContent must come first, because the tab hit areas
 * and Draw rely on its position and image indices.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class Ticker
    {
        /// <summary>
        /// One item of ticker text. Its classification is both its kind and the index of its tab,
        /// matching the order of the highlight images loaded in LoadContent; XPos and the widths
        /// are filled by BuildTickerNews.
        /// </summary>
        private class NewsItem
        {
            public static int NEWS = 0;
            public static int SCORES = 1;
            public static int RANKINGS = 2;
            public static int FRIENDS = 3;
            public static int OTHER = 4;
            public string newsTitle;
            public string newsItem;
            public float XPos;
            public float titleWidth;
            public float itemWidth;
            public int classification;
        };

        private class NewsTab
        {
            public List<NewsItem> newsItems;
            public int id;
            public float tickerLength;
            public Rectangle colRect;
        };


        private float tickerNewsX = -9000f;
        private static int MAX_TABS = 5;
        private int tickerBGIndex;
        private int tickerUserIndex;
        private int[] tabs;
        private int tickerWidth = 800;
        private Vector2 tickerPos;
        private int currentTab = 0;
        private bool readyToShow = false;
        private List<int> levelImages = new List<int>();
        private NewsTab[] newsTabs;

        private BitmapFont userNameFont;

        private bool gettingNews = false;
        private bool parsingNews = false;

        private float tickerAlpha = 1f;

        public void SetFilter(int depreciated)
        {

        }

        public int GetFilter()
        {
            return 0;
        }

        public void LoadContent()
        {
            tickerBGIndex = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\base", 1, 1280, 48, 1f);
            tickerUserIndex = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\usertab", 1, 242, 48, 1f);
            tabs = new int[MAX_TABS];

            tabs[0] = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\newshilite", 1, 1280, 48, 1f);
            tabs[1] = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\scoreshilite", 1, 1280, 48, 1f);
            tabs[2] = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\rankshilite", 1, 1280, 48, 1f);
            tabs[3] = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\friendshilite", 1, 1280, 48, 1f);
            tabs[4] = MediaManager.Instance.LoadImage( GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\otherhilite", 1, 1280, 48, 1f);

            // Index 0 holds -1, so challengeLevel n picks the image loaded from levels\n for n
            // from 1 to 20.
            levelImages.Add(-1);
            for ( int i = 1; i <= 20; ++i )
                levelImages.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\ticker\\levels" + '\\' + i, 1, 1, 1, 1f));
            
            tickerPos = new Vector2( 0, 1024 - 352 );
            userNameFont = new BitmapFont( "Content\\Fonts\\useralphabet.xml" );
            userNameFont.Reset( Program.game.GraphicsDevice );
            userNameFont.ALIGNMENT = TextAlignment.LEFT;
        }

        public void GetTickerNews()
        {
            try
            {
                parsingNews = true;
                readyToShow = false;

                // Tabs are recreated empty on every call, so when there is no connection or the
                // reply fails, the old items are dropped and not reused.
                newsTabs = new NewsTab[MAX_TABS];
                for ( int i = 0; i < MAX_TABS; ++i )
                {
                    newsTabs[i] = new NewsTab();
                    newsTabs[i].id = i;
                    newsTabs[i].newsItems = new List<NewsItem>();
                    newsTabs[i].tickerLength = 0;
                    // Hit areas are 220 wide but start only 200 apart, so neighbours overlap by 20
                    // pixels; tab 0 spans x 220 to 440 and tab 1 spans x 420 to 640. Update checks
                    // them in order, so the lower index wins in the overlap.
                    newsTabs[i].colRect = new Rectangle( ( int ) tickerPos.X + i * 200 + 220, ( int ) tickerPos.Y, 220, 225 );
                }

                if ( WebManager.Instance.IsConnected() )
                {
                    string url = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
                    url += "&password=" + ProfileManager.Instance.GetCurrentPassword();
                    url += "&functionToCall=getTickerNews";
                    String news = WebManager.Instance.HttpPost( url, Game1.WEBSERVER + "misc.php" );
                    // The reply is made of records separated by ';', each of the form
                    // title@items@tab, with items separated by '|'. For "Top@a|b@1;" the empty
                    // record after ';' is skipped, a and b go to tab 1, and after the reverse b
                    // comes first and carries the title.
                    String[] techNews = news.Split(';');

                    for ( int a = 0; a < techNews.Length; ++a )
                    {
                        if ( techNews[a].Length > 0 )
                        {
                            String[] parts = techNews[a].Split( '@' );
                            String[] newsItemStrings = parts[1].Split( '|' );

                            for ( int b = 0; b < newsItemStrings.Length; ++b )
                            {
                                if ( newsItemStrings[b] != "" )
                                {
                                    NewsItem news_i = new NewsItem();
                                    news_i.newsTitle = "";
                                    news_i.newsItem = newsItemStrings[b];
                                    news_i.classification = int.Parse( parts[2] );

                                    newsTabs[news_i.classification].newsItems.Add(news_i);
                                }
                            }

                            if ( newsItemStrings.Length > 0 )
                            {
                                // The reverse covers the whole list for that tab, including items
                                // added by earlier records with the same index.
                                newsTabs[int.Parse(parts[2])].newsItems.Reverse();
                                newsTabs[int.Parse(parts[2])].newsItems[0].newsTitle = parts[0];

                                // Only the friends tab is cut, and only down to six items; with
                                // nine items, RemoveRange(6, 3) leaves six.
                                if ( newsTabs[int.Parse(parts[2])].newsItems.Count > 5 && int.Parse(parts[2]) == NewsItem.FRIENDS )
                                    newsTabs[int.Parse(parts[2])].newsItems.RemoveRange(6, newsTabs[int.Parse(parts[2])].newsItems.Count - 6);
                            }
                        }
                    }

                    BuildTickerNews();
                }
            }
            catch { }

            // Any exception ends the parse silently: fewer than three parts, a non-numeric tab, a
            // tab above 4, or a record with no non-empty items. BuildTickerNews is then skipped
            // and readyToShow stays false, but both flags are cleared whatever happened.
            parsingNews = false;
            gettingNews = false;
        }

        /// <summary>
        /// Lays out only the current tab, starting each item where the previous one ended plus an
        /// 80-pixel gap. With a first title width of 100 and an item width of 300, the second item
        /// starts at 480, and tickerLength also counts the trailing gap. Resetting to x 270 and
        /// alpha 0 makes each tab fade in before it scrolls, and any exception leaves readyToShow
        /// as it was.
        /// </summary>
        public void BuildTickerNews()
        {
            try
            {
                if ( newsTabs == null || newsTabs.Length == 0 )
                    return;

                tickerNewsX = 270;
                tickerAlpha = 0;

                newsTabs[currentTab].tickerLength = 0;

                for ( int a = 0; a < newsTabs[currentTab].newsItems.Count; ++a )
                {
                    newsTabs[currentTab].newsItems[a].titleWidth = TextDrawer.ArialBlack14Font.MeasureString(newsTabs[currentTab].newsItems[a].newsTitle).X;
                    newsTabs[currentTab].newsItems[a].itemWidth = TextDrawer.HudFont.MeasureString( newsTabs[currentTab].newsItems[a].newsItem ).X;
                    newsTabs[currentTab].tickerLength += (newsTabs[currentTab].newsItems[a].titleWidth + newsTabs[currentTab].newsItems[a].itemWidth + 80);

                    if ( a == 0 )
                        newsTabs[currentTab].newsItems[a].XPos = 0;
                    else
                        newsTabs[currentTab].newsItems[a].XPos = newsTabs[currentTab].newsItems[a - 1].XPos + newsTabs[currentTab].newsItems[a - 1].titleWidth + newsTabs[currentTab].newsItems[a - 1].itemWidth + 80;
                }

                readyToShow = true;
            }
            catch { }
        }

        public void Update()
        {
            if ( newsTabs != null && !parsingNews )
            {
                for (int i = 0; i < MAX_TABS; ++i)
                {
                    // A click on a tab's hit area switches to that tab and returns at once,
                    // skipping this update's fade and scroll; clicks count only while
                    // Program.game.UPDATING is set.
                    if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, newsTabs[i].colRect))
                    {
                        if (GameEngine.leftMouseClicked && Program.game.UPDATING)
                        {
                            currentTab = i;
                            BuildTickerNews();
                            return;
                        }
                    }
                }

                // Fading and scrolling never happen in the same update. At a speed offset of 1,
                // the fade takes about 100 updates, and then the text moves 2.1 pixels per update.
                if ( tickerAlpha < 1f )
                    tickerAlpha += 0.01f * GameEngine.GetSpeedOffset();
                else
                    tickerNewsX -= 2.1f * GameEngine.GetSpeedOffset();

                // A tab ends when it is empty or its whole length has moved past x 0; with a
                // tickerLength of 1000, that takes about (270 + 1000) / 2.1, roughly 605 updates.
                // The tab advances only after a successful build, so an empty tab reached while
                // readyToShow is false is rebuilt once before moving on.
                if (currentTab < newsTabs.Length && (newsTabs[currentTab].newsItems.Count == 0 || tickerNewsX < -newsTabs[currentTab].tickerLength))
                {
                    if(readyToShow)
                        currentTab++;

                    // After the last tab, FlagServerForNews resets currentTab to 0, so the build
                    // below replays tab 0 while the new request is pending.
                    if (currentTab >= MAX_TABS)
                        FlagServerForNews();

                    BuildTickerNews();
                }
            }
            else if ( !gettingNews )
                FlagServerForNews();
        }

        /// <summary>
        /// Marking gettingNews keeps the fallback branch of Update from asking again until
        /// GetTickerNews clears it.
        /// </summary>
        public void FlagServerForNews()
        {
            currentTab = 0;
            Game1.PING_TICKER_NEWS = true;
            Game1.FORCE_PING = true;
            readyToShow = false;
            gettingNews = true;
        }

        public void Draw(SpriteBatch sb)
        {
            // Nothing is drawn until a parse has created newsTabs. The background is the current
            // tab's highlight image, which also shows which tab is active.
            if (newsTabs != null && currentTab < tabs.Length)
            {
                Sprite ticker_bg = MediaManager.Instance.ContentList[tabs[currentTab]].spriteContainer;
                ticker_bg.DrawWholeImage(sb, new Vector2( 0, tickerPos.Y));

                List<NewsItem> tNews = newsTabs[currentTab].newsItems;
                for (int a = 0; a < tNews.Count; a++)
                {
                    int XPos = (int)tNews[a].XPos + (int)tickerNewsX;
                    TextDrawer.DrawText(sb, Font.ArialBlack14, tNews[a].newsTitle.ToUpper(), new Rectangle(XPos, (int)tickerPos.Y + 22, 2500, 50), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(Color.White, tickerAlpha));
                    // The item text starts 10 pixels past the measured width of the uppercased
                    // title, and both lines share the tab's fade alpha.
                    TextDrawer.DrawText(sb, Font.HudFont, tNews[a].newsItem, new Rectangle(XPos + (int) TextDrawer.ArialBlack14Font.MeasureString(tNews[a].newsTitle.ToUpper()).X + 10, (int)tickerPos.Y + 27, 2500, 50), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE_LIGHT, tickerAlpha));
                }

                Sprite tickerUser = MediaManager.Instance.ContentList[tickerUserIndex].spriteContainer;
                tickerUser.DrawWholeImage(sb, new Vector2(tickerPos.X, tickerPos.Y ));

                string userName = ProfileManager.Instance.GetCurrentProfileName().ToUpper();
                userNameFont.DrawString((int)tickerPos.X + 47, (int)tickerPos.Y + 25, userName);

                string titleName = ProfileManager.Instance.currentTitle.ToUpper();
                userNameFont.DrawString((int)tickerPos.X + 47, (int)tickerPos.Y + 15, titleName);

                // challengeLevel indexes levelImages directly, so it must be from 1 to 20 to reach
                // a loaded image.
                Sprite img = MediaManager.Instance.ContentList[levelImages[ProfileManager.Instance.challengeLevel]].spriteContainer;
                img.DrawWholeImageToDestinationRect(sb, new Rectangle((int)tickerPos.X + 5, (int)tickerPos.Y + 5, 38, 38), Color.White);
                userNameFont.DrawString((int)tickerPos.X + 47, (int)tickerPos.Y + 34, "CP: " + ProfileManager.Instance.challengePoints );
            }
        }
    }
}
