/*
 * Runs the challenge menu screen, which shows one of four sub-tabs (pending, completed, create,
 * options) beside a leaderboard with three views. On screen load it registers a ping callback,
 * fetches all three ranking lists with one HTTP POST and opens the pending tab. The ping callback
 * and the bumper buttons only set the static reloadPage flag. Update consumes that flag on its
 * next pass by re-running the setup method of the chosen tab, then routes mouse clicks and hovers
 * to the tab buttons and leaderboard tabs and forwards the frame to the current sub-tab. Draw
 * paints the background, the current sub-tab, the tab buttons, the rankings and, until dismissed,
 * a full-screen tutorial image. Many fields are public statics, so outside code can read or set
 * tab state, image indices and tutorial flags.
 */
namespace RhythmDestruction_Windows.Source.Menu
{
    using System;
    using System.Collections.Generic;
    using Engine;
    using Graphics;
    using Helper;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Net;
    using Microsoft.Xna.Framework.Input;
    using UI;
    
    /// <summary>
    /// Initialize must run before OnScreenLoad, because OnScreenLoad calls PendingTabSelected,
    /// which uses the tab objects created in Initialize. OnScreenLoad must run before the first
    /// Draw, because the ranking lists Draw reads are only created in LoadLeaderboardData.
    /// </summary>
    internal class ChallengeScreen : MenuScreen
    {
        // Fields
        private CreateTab createTab;
        /// <summary>
        /// Indices into MediaManager.ContentList returned by LoadImage. For each tab button, the
        /// plain index is drawn when the tab is idle, and the _H index is drawn when the tab is
        /// current (full opacity) or under the mouse (0.85 alpha).
        /// </summary>
        private int createTabButtonIndex;
        private int createTabButtonIndex_H;
        /// <summary>
        /// Each sub-tab object is created and loaded once in Initialize and then reused across
        /// every visit to the screen.
        /// </summary>
        private CompletedTab completedTab;
        private int completedTabButtonIndex;
        private int completedTabButtonIndex_H;
        private PendingTab pendingTab;
        private int pendingTabButtonIndex;
        private int pendingTabButtonIndex_H;
        private OptionsTab optionsTab;
        private int optionsTabButtonIndex;
        private int optionsTabButtonIndex_H;
        /// <summary>
        /// Title image, drawn to the right of the four tab buttons.
        /// </summary>
        private int challengesTitlesIndex;
        /// <summary>
        /// The three leaderboard side tabs; each holds a normal image, a highlight image and a
        /// fixed top-left position that doubles as the origin of its mouse hit rectangle.
        /// </summary>
        private LeaderboardTab overallTab;
        private LeaderboardTab relativeTab;
        private LeaderboardTab friendsTab;
        /// <summary>
        /// Selects which ranking list Draw shows; reset to OVERALL on each screen load, and trigger
        /// cycling only ever lands on OVERALL, RELATIVE or FRIENDS.
        /// </summary>
        private LeaderboardState leaderboardState = LeaderboardState.OVERALL;
        /// <summary>
        /// Leaderboard tab under the mouse that is not already selected, or NONE; recomputed on
        /// each Update that reaches the mouse handling.
        /// </summary>
        private LeaderboardState highlightedTab = LeaderboardState.NONE;
        /// <summary>
        /// The three ranking lists are rebuilt from scratch by LoadLeaderboardData and stay null
        /// until it first runs.
        /// </summary>
        private List<ChallengeUser> overallRankings;
        private List<ChallengeUser> relativeRankings;
        private List<ChallengeUser> friendRankings;
        /// <summary>
        /// Set by the ping callback and by bumper tab cycling. Update re-runs the current tab's
        /// setup once when it sees the flag, then clears it, so several sets before one Update
        /// cause only a single reload.
        /// </summary>
        public static bool reloadPage = false;
        /// <summary>
        /// Active sub-tab. It is set directly by the *TabSelected methods, or stepped by the
        /// bumpers before the reload block applies it.
        /// </summary>
        public static ChallengeTab currentTab;
        /// <summary>
        /// Image indices loaded in Initialize and exposed as statics; selectionHighlight is also
        /// copied into createTab and completedTab.
        /// </summary>
        public static int selectionHighlight;
        public static int checkMarkImageIndex;
        public static int xMarkImageIndex;
        public static int addFriendImageIndex;
        public static int addFriendHighlightImageIndex;
        public static int sendMessageImageIndex;
        public static int sendMessageHighlightImageIndex;
        public static ChallengeGoalType defaultGoalType;
        public static ChallengeReceiveType defaultReceiveType;
        /// <summary>
        /// When non-empty at reload time, Update opens the create tab with this name already chosen
        /// as the opponent, then resets the field to an empty string.
        /// </summary>
        public static string rematchUser = "";
        public static int defaultSearchRadius = 5;
        /// <summary>
        /// While a tab's flag is false, Draw covers the screen with that tab's tutorial image;
        /// pressing Enter on that tab sets the flag.
        /// </summary>
        public static bool pendingTutorialViewed = false;
        public static bool createTutorialViewed = false;
        public static bool completedTutorialViewed = false;
        /// <summary>
        /// Id returned by AddPingCallback, kept so that OnScreenExit removes the same registration.
        /// </summary>
        private int pingCallbackID;
        /// <summary>
        /// Image indices of the full-screen tutorial overlays for the pending, create and completed
        /// tabs; the options tab has none.
        /// </summary>
        private int pendingTutorial;
        private int createTutorial;
        private int completedTutorial;
        /// <summary>
        /// True when Enter was already held as the screen loaded. It makes Update ignore Enter
        /// until the key has been released once, so a held press from the previous screen cannot
        /// dismiss a tutorial.
        /// </summary>
        private bool enterIsDownOnEnter = false;
        
        // Methods
        public ChallengeScreen()
        {
            // Starts with no menu items, so the menu-item loop in Draw draws nothing unless items
            // are added later.
            this.menuItems = new List<MenuItem>();
            this.curSelection = 0;
            // Backing out of this screen returns to the main menu screen.
            this.previousMenuID = (int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID;
            this.allowFog = false;
        }

        /// <summary>
        /// Builds and loads the four sub-tabs, then loads every image this screen draws and stores
        /// the returned indices in instance or static fields.
        /// </summary>
        public override void Initialize()
        {
            this.createTab = new CreateTab();
            this.createTab.LoadContent();
            this.completedTab = new CompletedTab();
            this.completedTab.LoadContent();
            this.pendingTab = new PendingTab();
            this.pendingTab.LoadContent();
            this.optionsTab = new OptionsTab();
            this.optionsTab.LoadContent();
            
            //Load images
            spriteIdx = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\BG", 1, 1, 1, 1f);
            // All three leaderboard tabs sit at x 830, stacked at y 126, 317 and 444; Update uses
            // these positions with widths of 27 for hover and click hit tests.
            this.overallTab = new LeaderboardTab();
            this.overallTab.image = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\top25ovrTab", 1, 1, 1, 1f);
            this.overallTab.imageHilight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\top25ovrTabHilight", 1, 1, 1, 1f);
            this.overallTab.position = new Vector2(830f, 126f);
            this.relativeTab = new LeaderboardTab();
            this.relativeTab.image = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\relativeTab", 1, 1, 1, 1f);
            this.relativeTab.imageHilight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\relativeTabHilight", 1, 1, 1, 1f);
            this.relativeTab.position = new Vector2(830f, 317f);
            this.friendsTab = new LeaderboardTab();
            this.friendsTab.image = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\top25FTab", 1, 1, 1, 1f);
            this.friendsTab.imageHilight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\top25FTabHilight", 1, 1, 1, 1f);
            this.friendsTab.position = new Vector2(830f, 444f);
            this.createTabButtonIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\create", 1, 1, 1, 1f);
            this.createTabButtonIndex_H = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\createHilight", 1, 1, 1, 1f);
            this.pendingTabButtonIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\viewPending", 1, 1, 1, 1f);
            this.pendingTabButtonIndex_H = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\viewPendingHilight", 1, 1, 1, 1f);
            this.completedTabButtonIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\completed", 1, 1, 1, 1f);
            this.completedTabButtonIndex_H = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\completedHilight", 1, 1, 1, 1f);
            this.optionsTabButtonIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\options", 1, 1, 1, 1f);
            this.optionsTabButtonIndex_H = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\optionsHilight", 1, 1, 1, 1f);
            this.challengesTitlesIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\challengesTitle", 1, 1, 1, 1f);
            selectionHighlight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\selectionHilight", 1, 1, 1, 1f);
            checkMarkImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\checkMark", 1, 1, 1, 1f);
            xMarkImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\xMark", 1, 1, 1, 1f);
            addFriendImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\addFriend", 1, 1, 1, 1f);
            addFriendHighlightImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\addFriendHilight", 1, 1, 1, 1f);
            sendMessageImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\sendMessage", 1, 1, 1, 1f);
            sendMessageHighlightImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\sendMessageHilight", 1, 1, 1, 1f);
            // Only the create and completed tabs receive the shared selection-highlight index
            // here.
            this.createTab.selectionHilight = selectionHighlight;
            this.completedTab.selectionHilight = selectionHighlight;

            // Tutorial overlays are loaded once and drawn full screen at the origin by Draw.
            this.createTutorial = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\createNewTutorial", 1, 1, 1, 1f);
            this.completedTutorial = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\completedTutorial", 1, 1, 1, 1f);
            this.pendingTutorial = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\viewPendingTutorial", 1, 1, 1, 1f);
        }

        public override void OnScreenLoad()
        {
            // Snapshot taken before anything else, so Enter held across the screen change is
            // recognised.
            this.enterIsDownOnEnter = Keyboard.GetState().IsKeyDown(Keys.Enter);
            // Registered on each load and paired with the RemovePingCallback call in OnScreenExit.
            this.pingCallbackID = Program.game.AddPingCallback(new Game1.pingCallback(this.PingCallback));
            // Network fetch repeated on each screen load, so the leaderboard shows data as of the
            // latest visit.
            this.LoadLeaderboardData();
            this.leaderboardState = LeaderboardState.OVERALL;
            // The screen always opens on the pending tab, whatever tab was current when it was
            // last left.
            this.PendingTabSelected();
        }

        public override void OnScreenExit()
        {
            // Uses the id saved in OnScreenLoad to remove this screen's ping callback.
            Program.game.RemovePingCallback(this.pingCallbackID);
        }

        /// <summary>
        /// Only raises the flag; the actual page reload happens on the next Update, inside the
        /// normal update flow.
        /// </summary>
        public void PingCallback()
        {
            reloadPage = true;
        }

        /// <summary>
        /// Shared callback handed to every Scrollbar created on this screen. It finds the bar by
        /// reference and turns the scrolled fraction into a pixel offset for that list. For
        /// example, totalViewableArea 180 with amountScrolled 0.5 gives an offset of 90; the int
        /// cast truncates fractions. A bar that matches none of the branches is ignored.
        /// </summary>
        public void OnScrollBarScroll(Scrollbar scrollBar, float amountScrolled)
        {
            if (scrollBar == this.createTab.levelSelectScrollbar)
            {
                this.createTab.levelSelectPositionOffset = (int)(this.createTab.levelSelectScrollbar .totalViewableArea * amountScrolled);
            }
            else if (scrollBar == this.createTab.friendsSelectScrollbar)
            {
                this.createTab.friendsSelectPositionOffset = (int)(this.createTab.friendsSelectScrollbar .totalViewableArea * amountScrolled);
            }
            else if (scrollBar == this.completedTab.challengeListScrollbar)
            {
                this.completedTab.challengesPositionOffset = (int)(this.completedTab.challengeListScrollbar .totalViewableArea * amountScrolled);
            }
            else if (scrollBar == this.pendingTab.activeListScrollbar)
            {
                this.pendingTab.activePositionOffset = (int)(this.pendingTab.activeListScrollbar .totalViewableArea * amountScrolled);
            }
            else if (scrollBar == this.pendingTab.receivedListScrollbar)
            {
                this.pendingTab.receivedPositionOffset = (int)(this.pendingTab.receivedListScrollbar .totalViewableArea * amountScrolled);
            }
        }

        /// <summary>
        /// Fetches all three leaderboards in one request. The reply holds sections split by ';' in
        /// the order overall, relative, friends; entries split by '|'; and fields split by ',' as
        /// rank, username, level, cp, wins, losses. An entry such as "1,userA,12,340,8,2" becomes
        /// rank 1, level 12, cp 340, 8 wins and 2 losses. The lists are recreated first, so a null
        /// reply leaves them empty rather than holding old data.
        /// </summary>
        private void LoadLeaderboardData()
        {
            this.overallRankings = new List<ChallengeUser>();
            this.relativeRankings = new List<ChallengeUser>();
            this.friendRankings = new List<ChallengeUser>();
            
            //Get rank data
            string post = "loginName="+ ProfileManager.Instance.GetCurrentProfileName();
            // The body is form-style key=value pairs joined with '&'; the values are appended as
            // they are.
            post = post + "&password=" + ProfileManager.Instance.GetCurrentPassword();
            
            post += "&functionToCall=grabChallengeLeaders";
                
            // On a null reply all three lists stay empty and challengeRank is left unchanged.
            string response = WebManager.Instance.HttpPost(post, Game1.WEBSERVER + "misc.php");

            if (response != null)
            {
                // Sections 0, 1 and 2 are indexed directly, so the reply has to contain at least
                // two ';' separators.
                string[] splitStr = response.Split(new char[] { ';' });

                // overall
                string[] overRankings = splitStr[0].Split(new char[] { '|' });
                // An entry with an empty username ends this section's loop, so entries after it
                // are not read.
                for (int i = 0; i < overRankings.Length; i++)
                {
                    string[] tempRanking = overRankings[i].Split(new char[] { ',' });

                    // No challenge entered. Break out
                    if (tempRanking[1] == "")
                        break;

                    ChallengeUser rankInfo = new ChallengeUser();
                    // Field positions are fixed; the numeric fields go through int.Parse and must
                    // hold integer text.
                    rankInfo.rank = int.Parse(tempRanking[0]);
                    rankInfo.username = tempRanking[1];
                    rankInfo.level = int.Parse(tempRanking[2]);
                    rankInfo.cp = int.Parse(tempRanking[3]);
                    rankInfo.wins = int.Parse(tempRanking[4]);
                    rankInfo.losses = int.Parse(tempRanking[5]);
                    this.overallRankings.Add(rankInfo);
                }

                // relative
                string[] relRankings = splitStr[1].Split(new char[] { '|' });
                // Parsed the same way as the overall section, but while reading it also records
                // the player's own rank.
                for (int i = 0; i < relRankings.Length; i++)
                {
                    string[] tempRanking = relRankings[i].Split(new char[] { ',' });

                    // No challenge entered. Break out
                    if (tempRanking[1] == "")
                        break;

                    ChallengeUser rankInfo = new ChallengeUser();
                    rankInfo.rank = int.Parse(tempRanking[0]);
                    rankInfo.username = tempRanking[1];
                    rankInfo.level = int.Parse(tempRanking[2]);
                    rankInfo.cp = int.Parse(tempRanking[3]);
                    rankInfo.wins = int.Parse(tempRanking[4]);
                    rankInfo.losses = int.Parse(tempRanking[5]);
                    this.relativeRankings.Add(rankInfo);

                    // store current profile rank
                    if (rankInfo.username == ProfileManager.Instance.GetCurrentProfileName())
                    {
                        // If the current profile is not in the relative section,
                        // ProfileManager.challengeRank keeps whatever value it had before.
                        ProfileManager.Instance.challengeRank = rankInfo.rank;
                    }
                }

                //friends
                string[] friRankings = splitStr[2].Split(new char[] { '|' });
                // An empty friends section splits into a single empty string; this check skips it,
                // so the friends list stays empty.
                if (friRankings[0] != "")
                {
                    for (int i = 0; i < friRankings.Length; i++)
                    {
                        string[] tempRanking = friRankings[i].Split(new char[] { ',' });

                        // No challenge entered. Break out
                        if (tempRanking[1] == "")
                            break;

                        ChallengeUser rankInfo = new ChallengeUser();
                        rankInfo.rank = int.Parse(tempRanking[0]);
                        rankInfo.username = tempRanking[1];
                        rankInfo.level = int.Parse(tempRanking[2]);
                        rankInfo.cp = int.Parse(tempRanking[3]);
                        rankInfo.wins = int.Parse(tempRanking[4]);
                        rankInfo.losses = int.Parse(tempRanking[5]);
                        this.friendRankings.Add(rankInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the menu-item cursor, which ScrollUp and ScrollDown move.
        /// </summary>
        public override int GetCurrentSelection()
        {
            return this.curSelection;
        }

        /// <summary>
        /// Moves the cursor up only while it is above 0, and returns whether it moved.
        /// </summary>
        public override bool ScrollUp()
        {
            if (this.curSelection > 0)
            {
                this.curSelection--;
                return true;
            }
            return false;
        }

        public override bool ScrollDown()
        {
            // Stops at GetMaxSelections() - 1 and returns false when already on the last item.
            if (this.curSelection < (this.GetMaxSelections() - 1))
            {
                this.curSelection++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes pending the current tab, reloads it, and sizes its two list scrollbars at 18
        /// pixels per row.
        /// </summary>
        private void PendingTabSelected()
        {
            currentTab = ChallengeTab.PENDING;
            // Runs before the sizing below, so the scroll areas are computed from activeChallenges
            // and receivedChallenges as this call leaves them.
            this.pendingTab.OnScreenLoad();

            if (this.pendingTab.activeListScrollbar == null)
            {
                // Scrollbars are created once and kept across reloads; only their areas are
                // recomputed.
                this.pendingTab.activeListScrollbar = new Scrollbar(new Vector2(504, 185), 180, new Scrollbar.cb(this.OnScrollBarScroll));
            }
            // With 25 active challenges, totalScrollArea is 25 * 18 = 450, and totalViewableArea
            // is that minus the bar's height. It becomes negative when the list is shorter than
            // the bar.
            this.pendingTab.activeListScrollbar.totalScrollArea = this.pendingTab.activeChallenges.Count * 18;
            this.pendingTab.activeListScrollbar.totalViewableArea = this.pendingTab.activeListScrollbar.totalScrollArea - this.pendingTab.activeListScrollbar.height;

            if (this.pendingTab.receivedListScrollbar == null)
            {
                this.pendingTab.receivedListScrollbar = new Scrollbar(new Vector2(504, 440), 180, new Scrollbar.cb(this.OnScrollBarScroll));
            }
            this.pendingTab.receivedListScrollbar.totalScrollArea = this.pendingTab.receivedChallenges.Count * 18;
            this.pendingTab.receivedListScrollbar.totalViewableArea = this.pendingTab.receivedListScrollbar.totalScrollArea - this.pendingTab.receivedListScrollbar.height;

            // Allow proper page reloading
            this.createTab.allowAutoReload = true;
        }

        /// <summary>
        /// Same pattern as PendingTabSelected, for the single completed-challenges list.
        /// </summary>
        private void CompletedTabSelected()
        {
            currentTab = ChallengeTab.COMPLETED;
            this.completedTab.OnScreenLoad();

            if (this.completedTab.challengeListScrollbar == null)
            {
                this.completedTab.challengeListScrollbar = new Scrollbar(new Vector2(504, 185), 180, new Scrollbar.cb(this.OnScrollBarScroll));
            }
            // 18 pixels per completed challenge, minus the bar height for the viewable span.
            this.completedTab.challengeListScrollbar.totalScrollArea = this.completedTab.completedChallenges.Count * 18;
            this.completedTab.challengeListScrollbar.totalViewableArea = this.completedTab.challengeListScrollbar.totalScrollArea - this.completedTab.challengeListScrollbar.height;

            // Allow proper page reloading
            this.createTab.allowAutoReload = true;
        }

        /// <summary>
        /// Sets up the create tab's level and friend scrollbars and reloads the tab. When
        /// allowAutoReload is false the whole method is skipped, including the change of
        /// currentTab, so clicking the create tab leaves the current tab as it is.
        /// </summary>
        private void CreateTabSelected()
        {
            // Only initilize if allow auto reload
            if (this.createTab.allowAutoReload)
            {
                currentTab = ChallengeTab.CREATE;

                if (this.createTab.levelSelectScrollbar == null)
                {
                    // The level list scrollbar is created once. Its area is recomputed from
                    // LevelManager's level count on each run.
                    this.createTab.levelSelectScrollbar = new Scrollbar(new Vector2(804, 185), 198, new Scrollbar.cb(this.OnScrollBarScroll));
                }
                this.createTab.levelSelectScrollbar.totalScrollArea = LevelManager.Instance.GetNumLevels() * 18;
                this.createTab.levelSelectScrollbar.totalViewableArea = this.createTab.levelSelectScrollbar.totalScrollArea - this.createTab.levelSelectScrollbar.height;

                // Unlike the level bar, the friends scrollbar is rebuilt on each run, so its
                // scroll state starts fresh each time the create tab is set up.
                this.createTab.friendsSelectScrollbar = new Scrollbar(new Vector2(396, 185), 198, new Scrollbar.cb(this.OnScrollBarScroll));

                // A null friends list is treated as zero rows instead of being dereferenced.
                if (ProfileManager.Instance.friends == null)
                {
                    this.createTab.friendsSelectScrollbar.totalScrollArea = 0;
                }
                else
                {
                    this.createTab.friendsSelectScrollbar.totalScrollArea = ProfileManager.Instance.friends.Count * 18;
                }
                this.createTab.friendsSelectScrollbar.totalViewableArea = this.createTab.friendsSelectScrollbar.totalScrollArea - this.createTab.friendsSelectScrollbar.height;
                // This method leaves the flag true itself, so the guard only skips setup while
                // other code has set allowAutoReload to false.
                this.createTab.allowAutoReload = true;

                this.createTab.OnScreenLoad();
            }
        }

        /// <summary>
        /// The options tab has no scrollbar; it is only reloaded, and the create tab is re-armed.
        /// </summary>
        private void OptionsTabSelected()
        {
            currentTab = ChallengeTab.OPTIONS;
            this.optionsTab.OnScreenLoad();
            this.createTab.allowAutoReload = true;
        }

        /// <summary>
        /// Update works in stages: bumpers step currentTab and request a reload, triggers step the
        /// leaderboard view, the reload block runs tab setup, Enter handling may consume the frame,
        /// and otherwise mouse handling and the current tab's Update run.
        /// </summary>
        public override void Update()
        {
            if (Input.GamePadLBJustPressed || GameEngine.Instance.playerControls.GetIsAttackLeftJustPressed())
            {
                ChallengeScreen.reloadPage = true;
                // Enum arithmetic: stepping back from PENDING (0) gives -1, which wraps to
                // OPTIONS. The new tab's setup is run by the reload block further down in this
                // same Update.
                currentTab--;
                if ((int)currentTab < 0)
                {
                    currentTab = ChallengeTab.OPTIONS;
                }
            }
            else if (Input.GamePadRBJustPressed || GameEngine.Instance.playerControls.GetIsAttackRightJustPressed())
            {
                ChallengeScreen.reloadPage = true;
                // Stepping forward from OPTIONS (3) gives NUM_TABS (4), which wraps to PENDING.
                currentTab++;
                if ((int)currentTab >= (int)ChallengeTab.NUM_TABS)
                {
                    currentTab = ChallengeTab.PENDING;
                }
            }

            if (Input.GamePadLeftTriggerJustPressed)
            {
                // Triggers cycle only the three real views: OVERALL minus one wraps to FRIENDS,
                // and FRIENDS plus one (NONE) wraps to OVERALL.
                this.leaderboardState--;
                if ((int)this.leaderboardState < 0)
                {
                    this.leaderboardState = LeaderboardState.FRIENDS;
                }
            }
            else if (Input.GamePadRightTriggerJustPressed)
            {
                this.leaderboardState++;
                if ((int)this.leaderboardState > (int)LeaderboardState.FRIENDS)
                {
                    this.leaderboardState = LeaderboardState.OVERALL;
                }
            }

            if (reloadPage)
            {
                // A pending rematch takes priority over the current tab and forces the create tab
                // open.
                if (rematchUser != "")
                {
                    this.CreateTabSelected();
                    // Pre-fills the opponent and leaves player-selection mode, so the create tab
                    // opens with the rematch user already chosen.
                    this.createTab.selectedPlayerText = rematchUser;
                    this.createTab.selectingPlayerState = false;
                    rematchUser = "";
                }
                else
                {
                    // Re-runs the setup of whichever tab is current, which also picks up a change
                    // made by the bumpers above.
                    switch (currentTab)
                    {
                        case ChallengeTab.CREATE:
                            this.CreateTabSelected();
                            break;

                        case ChallengeTab.COMPLETED:
                            this.CompletedTabSelected();
                            break;

                        case ChallengeTab.PENDING:
                            this.PendingTabSelected();
                            break;

                        case ChallengeTab.OPTIONS:
                            this.OptionsTabSelected();
                            break;
                    }
                }
                // Cleared after handling, so one request causes one reload, however many times it
                // was set.
                reloadPage = false;
            }

            // While the Enter held from the previous screen is still down, this branch only waits
            // for release, and the mouse handling and tab Update below are skipped for that frame.
            if (this.enterIsDownOnEnter)
            {
                if (Keyboard.GetState().IsKeyUp(Keys.Enter))
                {
                    this.enterIsDownOnEnter = false;
                }
            }
            else if (currentTab == ChallengeTab.PENDING && !pendingTutorialViewed && Keyboard.GetState().IsKeyDown(Keys.Enter))
            {
                pendingTutorialViewed = true;
                // The flag is set first and is followed by a call to the engine's
                // WriteOptionsToGameConfig; the same pair appears for the other two tutorials.
                GameEngine.Instance.WriteOptionsToGameConfig();
            }
            else if (currentTab == ChallengeTab.CREATE && !createTutorialViewed && Keyboard.GetState().IsKeyDown(Keys.Enter))
            {
                createTutorialViewed = true;
                GameEngine.Instance.WriteOptionsToGameConfig();
            }
            else if (currentTab == ChallengeTab.COMPLETED && !completedTutorialViewed && Keyboard.GetState().IsKeyDown(Keys.Enter))
            {
                completedTutorialViewed = true;
                GameEngine.Instance.WriteOptionsToGameConfig();
            }
            else
            {
                // The mouse position is read once so that every hit test in this frame uses the
                // same point.
                Vector2 mousePosCache = Game1.mousePosition;

                // Check if tab(s) is(are) highlighted
                Vector2 pendingTabDims = new Vector2(53, 50);
                Vector2 completedTabDims = new Vector2(pendingTabDims.X + 257, 50);
                Vector2 createTabDims = new Vector2(completedTabDims.X + 257, 50);
                Vector2 optionsTabDims = new Vector2(createTabDims.X + 257, 50);

                // Checked as an else-if chain, so a single click selects at most one tab.
                if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)pendingTabDims.X, (int)pendingTabDims.Y, 248, 45)))
                {
                    this.PendingTabSelected();
                }
                else if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)completedTabDims.X, (int)completedTabDims.Y, 248, 45)))
                {
                    this.CompletedTabSelected();
                }
                else if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)createTabDims.X, (int)createTabDims.Y, 248, 45)))
                {
                    this.CreateTabSelected();
                }
                else if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)optionsTabDims.X, (int)optionsTabDims.Y, 248, 45)))
                {
                    this.OptionsTabSelected();
                }

                // Check if place holder(s) is(are) highlighted
                if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)this.overallTab.position.X, (int)this.overallTab.position.Y, 27, 191)))
                {
                    this.highlightedTab = LeaderboardState.OVERALL;
                }
                else if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)this.relativeTab.position.X, (int)this.relativeTab.position.Y, 27, 128)))
                {
                    this.highlightedTab = LeaderboardState.RELATIVE;
                }
                else if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)this.friendsTab.position.X, (int)this.friendsTab.position.Y, 27, 191)))
                {
                    this.highlightedTab = LeaderboardState.FRIENDS;
                }
                else
                {
                    this.highlightedTab = LeaderboardState.NONE;
                }
                
                // A click on a hovered leaderboard tab makes it the displayed view.
                if (Game1.MOUSE_LEFT_JUST_CLICKED && this.highlightedTab != LeaderboardState.NONE)
                {
                    this.leaderboardState = this.highlightedTab;
                }

                // Hovering the already-selected view counts as no highlight, so Draw never grays
                // out the active tab.
                if (this.highlightedTab == this.leaderboardState)
                {
                    this.highlightedTab = LeaderboardState.NONE;
                }

                // Only the current sub-tab gets its Update; the others stay idle until selected.
                switch (currentTab)
                {
                    case ChallengeTab.CREATE:
                        this.createTab.Update();
                        break;

                    case ChallengeTab.COMPLETED:
                        this.completedTab.Update();
                        break;

                    case ChallengeTab.PENDING:
                        this.pendingTab.Update();
                        break;

                    case ChallengeTab.OPTIONS:
                        this.optionsTab.Update();
                        break;
                }

                // Base screen update runs only on frames that reach this branch, not on frames
                // consumed by the Enter handling.
                base.Update();
            }
        }

        public override void OnSelection()
        {
        }

        /// <summary>
        /// Draw order matters: background, sub-tab content, tab buttons and title, leaderboard,
        /// hover tint, menu items, then the tutorial overlay last so it covers everything.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            // Default text colour for ranking rows and the cp column.
            Color textWindowFontColor = new Color(32, 95, 151);

            Vector2 mousePosCache = Game1.mousePosition;

            // Background image drawn at the origin at scale 1, first, so everything else lands on
            // top.
            Sprite tempSpriteContainer2 = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            tempSpriteContainer2.Draw(sb, Vector2.Zero, Color.White, 0f, Vector2.Zero, 1f);

            switch (currentTab)
            {
                case ChallengeTab.CREATE:
                    this.createTab.Draw();
                    break;

                case ChallengeTab.COMPLETED:
                    this.completedTab.Draw();
                    break;

                case ChallengeTab.PENDING:
                    this.pendingTab.Draw();
                    break;

                case ChallengeTab.OPTIONS:
                    this.optionsTab.Draw();
                    break;
            }
            
            // Tab(s)
            Vector2 pendingTabDims = new Vector2(53, 50);
            Vector2 completedTabDims = new Vector2(pendingTabDims.X + 257, 50);
            Vector2 createTabDims = new Vector2(completedTabDims.X + 257, 50);
            Vector2 optionsTabDims = new Vector2(createTabDims.X + 257, 50);
            Vector2 titlePos = new Vector2(optionsTabDims.X + 145, 32);

            //Title
            Sprite tempSpriteContainer = MediaManager.Instance.ContentList[challengesTitlesIndex].spriteContainer;
            tempSpriteContainer.DrawWholeImage(sb, titlePos, Color.White);

            // Pending
            if (currentTab == ChallengeTab.PENDING)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[pendingTabButtonIndex_H].spriteContainer;
                tempSpriteContainer.DrawWholeImage(sb, pendingTabDims, Color.White);
            }
            else
            {
                if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)pendingTabDims.X, (int)pendingTabDims.Y, 248, 45)))
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[pendingTabButtonIndex_H].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, pendingTabDims, new Color(Color.White, 0.85f));
                }
                else
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[pendingTabButtonIndex].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, pendingTabDims, Color.White);
                }
            }

            // Completed
            if (currentTab == ChallengeTab.COMPLETED)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[completedTabButtonIndex_H].spriteContainer;
                tempSpriteContainer.DrawWholeImage(sb, completedTabDims, Color.White);
            }
            else
            {
                if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)completedTabDims.X, (int)completedTabDims.Y, 248, 45)))
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[completedTabButtonIndex_H].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, completedTabDims, new Color(Color.White, 0.85f));
                }
                else
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[completedTabButtonIndex].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, completedTabDims, Color.White);
                }
            }

            // Create
            if (currentTab == ChallengeTab.CREATE)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[createTabButtonIndex_H].spriteContainer;
                tempSpriteContainer.DrawWholeImage(sb, createTabDims, Color.White);
            }
            else
            {
                if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)createTabDims.X, (int)createTabDims.Y, 248, 45)))
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[createTabButtonIndex_H].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, createTabDims, new Color(Color.White, 0.85f));
                }
                else
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[createTabButtonIndex].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, createTabDims, Color.White);
                }
            }

            // Options
            if (currentTab == ChallengeTab.OPTIONS)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[optionsTabButtonIndex_H].spriteContainer;
                tempSpriteContainer.DrawWholeImage(sb, optionsTabDims, Color.White);
            }
            else
            {
                if (SimpleCollision.Instance.PointInRect(mousePosCache, new Rectangle((int)optionsTabDims.X, (int)optionsTabDims.Y, 248, 45)))
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[optionsTabButtonIndex_H].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, optionsTabDims, new Color(Color.White, 0.85f));
                }
                else
                {
                    tempSpriteContainer = MediaManager.Instance.ContentList[optionsTabButtonIndex].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, optionsTabDims, Color.White);
                }
            }

            // Draw the rankings
            Vector2 startPos = new Vector2(886, 185);
            int nameWidth = 263;
            int tabHeight = 18;
            int tabPartOffset = 162;
            int tabWinXOffset = 183;
            int tabLossXOffset = 235;
            int tabHeightOffset = 20;

            // The displayed view's tab uses its highlight image and the other two use their plain
            // image.
            switch (this.leaderboardState)
            {
                case LeaderboardState.OVERALL:
                    // Draw tabs
                    tempSpriteContainer = MediaManager.Instance.ContentList[this.overallTab.imageHilight].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.overallTab.position, Color.White);

                    tempSpriteContainer = MediaManager.Instance.ContentList[this.relativeTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.relativeTab.position, Color.White);

                    tempSpriteContainer = MediaManager.Instance.ContentList[this.friendsTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.friendsTab.position, Color.White);

                    // Draw tabs content
                    for (int i = 0; i < this.overallRankings.Count; i++)
                    {
                        Color textColor = textWindowFontColor;
                        if (this.overallRankings[i].username == ProfileManager.Instance.GetCurrentProfileName())
                        {
                            // The current player's row is white. The check below for the first row
                            // runs after this, so the top entry is orange even when it is the
                            // player.
                            textColor = Color.White;
                        }

                        // Highlight #1
                        if (i == 0)
                        {
                            textColor = Color.Orange;
                        }

                        // Text
                        TextDrawer.DrawText(sb, Font.VerySmallFont, (i + 1).ToString() + ". " + this.overallRankings[i].username, new Rectangle((int)startPos.X, (int)startPos.Y + (tabHeight * i), nameWidth, tabHeightOffset), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, textColor);
                        Game1.challengeLevelFont.DrawString((int)startPos.X + tabPartOffset, (int)startPos.Y + 3 + (tabHeight * i), this.overallRankings[i].level.ToString());
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.overallRankings[i].cp.ToString(), new Rectangle((int)startPos.X + tabWinXOffset, (int)startPos.Y + (tabHeight * i), 50, tabHeightOffset), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, textWindowFontColor);
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.overallRankings[i].wins.ToString() + "-", new Rectangle((int)startPos.X + tabLossXOffset, (int)startPos.Y + (tabHeight * i), 50, tabHeightOffset), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(10, 219, 0));
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.overallRankings[i].losses.ToString(), new Rectangle((int)startPos.X + tabLossXOffset + 51, (int)startPos.Y + (tabHeight * i), 100, tabHeightOffset), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(150, 150, 150));
                    }
                    break;

                case LeaderboardState.RELATIVE:
                    // Draw tabs
                    tempSpriteContainer = MediaManager.Instance.ContentList[this.overallTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.overallTab.position, Color.White);

                    tempSpriteContainer = MediaManager.Instance.ContentList[this.relativeTab.imageHilight].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.relativeTab.position, Color.White);

                    tempSpriteContainer = MediaManager.Instance.ContentList[this.friendsTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.friendsTab.position, Color.White);

                    // Draw tabs content
                    for (int i = 0; i < this.relativeRankings.Count; i++)
                    {
                        Color textColor = textWindowFontColor;
                        if (this.relativeRankings[i].username == ProfileManager.Instance.GetCurrentProfileName())
                        {
                            textColor = Color.White;
                        }

                        // Text
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.relativeRankings[i].rank.ToString() + ". " + this.relativeRankings[i].username, new Rectangle((int)startPos.X, (int)startPos.Y + (tabHeight * i), nameWidth, tabHeightOffset), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, textColor);
                        Game1.challengeLevelFont.DrawString((int)startPos.X + tabPartOffset, (int)startPos.Y + 3 + (tabHeight * i), this.relativeRankings[i].level.ToString());
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.relativeRankings[i].cp.ToString(), new Rectangle((int)startPos.X + tabWinXOffset, (int)startPos.Y + (tabHeight * i), 50, tabHeightOffset), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, textWindowFontColor);
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.relativeRankings[i].wins.ToString() + "-", new Rectangle((int)startPos.X + tabLossXOffset, (int)startPos.Y + (tabHeight * i), 50, tabHeightOffset), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(10, 219, 0));
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.relativeRankings[i].losses.ToString(), new Rectangle((int)startPos.X + tabLossXOffset + 51, (int)startPos.Y + (tabHeight * i), 100, tabHeightOffset), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(150, 150, 150));
                    }
                    break;

                case LeaderboardState.FRIENDS:
                    // Draw tabs
                    tempSpriteContainer = MediaManager.Instance.ContentList[this.overallTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.overallTab.position, Color.White);

                    tempSpriteContainer = MediaManager.Instance.ContentList[this.relativeTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.relativeTab.position, Color.White);

                    tempSpriteContainer = MediaManager.Instance.ContentList[this.friendsTab.imageHilight].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.friendsTab.position, Color.White);

                    // Draw tabs content
                    for (int i = 0; i < this.friendRankings.Count; i++)
                    {
                        Color textColor = textWindowFontColor;
                        if (this.friendRankings[i].username == ProfileManager.Instance.GetCurrentProfileName())
                        {
                            textColor = Color.White;
                        }

                        // Text
                        TextDrawer.DrawText(sb, Font.VerySmallFont, (i + 1).ToString() + ". " + this.friendRankings[i].username, new Rectangle((int)startPos.X, (int)startPos.Y + (tabHeight * i), nameWidth, tabHeightOffset), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, textColor);
                        Game1.challengeLevelFont.DrawString((int)startPos.X + tabPartOffset, (int)startPos.Y + 3 + (tabHeight * i), this.friendRankings[i].level.ToString());
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.friendRankings[i].cp.ToString(), new Rectangle((int)startPos.X + tabWinXOffset, (int)startPos.Y + (tabHeight * i), 50, tabHeightOffset), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, textWindowFontColor);
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.friendRankings[i].wins.ToString() + "-", new Rectangle((int)startPos.X + tabLossXOffset, (int)startPos.Y + (tabHeight * i), 50, tabHeightOffset), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(10, 219, 0));
                        TextDrawer.DrawText(sb, Font.VerySmallFont, this.friendRankings[i].losses.ToString(), new Rectangle((int)startPos.X + tabLossXOffset + 51, (int)startPos.Y + (tabHeight * i), 100, tabHeightOffset), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(150, 150, 150));
                    }
                    break;
            }

            // Highlight the tab
            switch (this.highlightedTab)
            {
                case LeaderboardState.OVERALL:
                    tempSpriteContainer = MediaManager.Instance.ContentList[this.overallTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.overallTab.position, Color.Gray);
                    break;

                case LeaderboardState.RELATIVE:
                    tempSpriteContainer = MediaManager.Instance.ContentList[this.relativeTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.relativeTab.position, Color.Gray);
                    break;

                case LeaderboardState.FRIENDS:
                    tempSpriteContainer = MediaManager.Instance.ContentList[this.friendsTab.image].spriteContainer;
                    tempSpriteContainer.DrawWholeImage(sb, this.friendsTab.position, Color.Gray);
                    break;
            }

            // Draws each menu item, passing whether it is at the cursor.
            for (int i = 0; i < this.menuItems.Count; i++)
            {
                bool isCur = this.curSelection == i;
                this.menuItems[i].Draw(sb, isCur);
                Color tempColor = Color.White;
                if (isCur)
                    tempColor = Color.Blue;
            }

            // Draw helper texts
            if (currentTab == ChallengeTab.PENDING && !pendingTutorialViewed)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[this.pendingTutorial].spriteContainer;
                tempSpriteContainer.Draw(sb, new Vector2(0, 0), Color.White, 0f, Vector2.Zero, 1f);
            }
            else if (currentTab == ChallengeTab.CREATE && !createTutorialViewed)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[this.createTutorial].spriteContainer;
                tempSpriteContainer.Draw(sb, new Vector2(0, 0), Color.White, 0f, Vector2.Zero, 1f);
            }
            else if (currentTab == ChallengeTab.COMPLETED && !completedTutorialViewed)
            {
                tempSpriteContainer = MediaManager.Instance.ContentList[this.completedTutorial].spriteContainer;
                tempSpriteContainer.Draw(sb, new Vector2(0, 0), Color.White, 0f, Vector2.Zero, 1f);
            }
        }

        // Nested Types
        private class LeaderboardTab
        {
            /// <summary>
            /// Image indices into MediaManager.ContentList, and the top-left corner used both for
            /// drawing and for the hit rectangle.
            /// </summary>
            public int image;
            public int imageHilight;
            public Vector2 position;
        }

        /// <summary>
        /// One parsed leaderboard row. The fields follow the order of the comma-separated values in
        /// the server reply.
        /// </summary>
        private class ChallengeUser
        {
            public int rank;
            public string username;
            public int level;
            public int cp;
            public int wins;
            public int losses;
        }

        /// <summary>
        /// The numeric order defines bumper cycling. NUM_TABS only marks the wrap point and is
        /// never made current.
        /// </summary>
        public enum ChallengeTab
        {
            PENDING = 0,
            COMPLETED = 1,
            CREATE = 2,
            OPTIONS = 3,
            NUM_TABS = 4
        }

        /// <summary>
        /// NONE marks no hovered tab. Trigger cycling never selects it because the wrap check stops
        /// at FRIENDS.
        /// </summary>
        private enum LeaderboardState
        {
            OVERALL = 0,
            RELATIVE = 1,
            FRIENDS = 2,
            NONE = 3
        }
    }
}
