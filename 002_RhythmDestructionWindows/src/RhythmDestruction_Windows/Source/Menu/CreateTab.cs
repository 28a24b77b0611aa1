/*
 * Runs the create-challenge tab: the player picks an opponent, then a level, a goal type and an
 * optional message, and the tab posts the challenge to the game's web server. It works as a
 * two-step state machine on selectingPlayerState. While that flag is true, Update handles the
 * friends list, the typed username and the random-opponent search radius. Once an opponent is
 * confirmed, Update handles the level list, the goal selector, the message box and the create
 * button instead. OnScreenLoad resets the selections and rebuilds the input boxes, LoadContent
 * fetches image indices, and Update and the draw methods share the selection fields; DrawLevelInfo
 * also takes clicks on the goal arrows. FinishCreatingChallenge makes two form posts, one to
 * resolve the opponent and one to issue the challenge, and on success returns the tab to the
 * opponent step.
 */
namespace RhythmDestruction_Windows.Source.Menu
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using RhythmDestruction_Windows.Source.Audio;
    using RhythmDestruction_Windows.Source.Engine;
    using RhythmDestruction_Windows.Source.Graphics;
    using RhythmDestruction_Windows.Source.Helper;
    using RhythmDestruction_Windows.Source.Net;
    using RhythmDestruction_Windows.Source.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CreateTab
    {
        //Select state
        public int levelSelectPositionOffset = 0;
        /// <summary>
        /// Every int image field in this class holds the index that MediaManager.LoadImage returned
        /// in LoadContent; the draw methods use it to look up the sprite in
        /// MediaManager.Instance.ContentList.
        /// </summary>
        public int bgIndex;
        /// <summary>
        /// Read in Update and DrawLevelInfo but not assigned in this class; its height sets which
        /// rows of the level list count as visible.
        /// </summary>
        public Scrollbar levelSelectScrollbar;
        /// <summary>
        /// Index into LevelManager's levels, or -1 after OnScreenLoad resets it, so no level row is
        /// highlighted until one is picked with the arrows or the mouse.
        /// </summary>
        public int curLevel;
        /// <summary>
        /// Optional challenge text; OnScreenLoad limits it to 128 characters and
        /// FinishCreatingChallenge sends it escaped as param3.
        /// </summary>
        public InputBox messageBox;
        /// <summary>
        /// Not assigned in this class; both lists draw their highlight bar with the ContentList
        /// entry at this index.
        /// </summary>
        public int selectionHilight;

        //Friends select stuff
        public Scrollbar friendsSelectScrollbar;
        /// <summary>
        /// Index into ProfileManager.Instance.friends for the highlighted row; -1 means the current
        /// choice came from the username box or the radius search, or nothing is chosen yet.
        /// </summary>
        public int curFriend;
        /// <summary>
        /// Holds a typed opponent name of at most 14 characters; it becomes the choice only when
        /// its add button is clicked.
        /// </summary>
        public InputBox enterUsername;
        /// <summary>
        /// Level range around the player's challenge level for a random opponent; read when the add
        /// button or X builds the label, and read again when the challenge is sent.
        /// </summary>
        public InputBox searchRadius;
        private int addButtonIndex;
        private string opponentUsername;
        /// <summary>
        /// Top-left corner of the add button beside the username box; Update and DrawFriendsInfo
        /// both hit-test a 60 by 21 rectangle from here.
        /// </summary>
        private Vector2 usernameAddPos = new Vector2(293, 423);
        /// <summary>
        /// Top-left corner of the add button beside the search radius box, hit-tested with the same
        /// 60 by 21 rectangle.
        /// </summary>
        private Vector2 searchRadiusAddPos = new Vector2(293, 506);
        /// <summary>
        /// The chosen opponent as shown to the player: a friend's username, a typed name, or a
        /// label starting with "Random user LV". FinishCreatingChallenge treats that prefix or an
        /// empty string as a request for a random opponent and sends any other value as the name to
        /// look up.
        /// </summary>
        public string selectedPlayerText = "";
        public int confirmSelectionButton;
        public int confirmSelectionHilightButton;
        /// <summary>
        /// Both buttons are hit-tested as 311 by 45 rectangles from these top-left corners, in
        /// Update and in the draw methods.
        /// </summary>
        public Vector2 confirmSelectionButtonPosition = new Vector2(78, 580);
        public Vector2 createChallengeButtonPosition = new Vector2(470, 580);
        /// <summary>
        /// Pixel scroll offset of the friends list; it is subtracted from the list origin at y 185
        /// and from each row's position. Read here but not changed in this class.
        /// </summary>
        public int friendsSelectPositionOffset = 0;

        //Challenge type context sensitive ui
        public int challengeGoalPointsImage;
        public int challengeGoalPercentImage;
        public int challengeGoalTotalImage;
        public int challengeGoalPointsFadedLeftImage;
        public int challengeGoalPercentFadedLeftImage;
        public int challengeGoalTotalFadedLeftImage;
        public int challengeGoalPointsFadedRightImage;
        public int challengeGoalPercentFadedRightImage;
        public int challengeGoalTotalFadedRightImage;
        /// <summary>
        /// Arrow images drawn beside the goal label; DrawLevelInfo draws them dimmed and brightens
        /// the one whose click area is under the mouse.
        /// </summary>
        public int goalChangeArrowLeft;
        public int goalChangeArrowRight;

        //Create Button
        public int createChallengeButton;
        public int createChallengeHilightButton;
        /// <summary>
        /// Semi-transparent overlays laid over whichever panel is inactive: the friends one after
        /// the opponent is confirmed, the levels one while still choosing an opponent.
        /// </summary>
        private int nonSelectedStateFriendsIndex;
        private int nonSelectedStateLevelsIndex;

        /// <summary>
        /// True while choosing an opponent; false while choosing level, goal and message. Update,
        /// the draw methods and the hit tests all branch on it, and within this class it returns to
        /// true only in OnScreenLoad and after a challenge is sent.
        /// </summary>
        public bool selectingPlayerState = true;
        /// <summary>
        /// Sent as its integer value in param4. Changed by X in Update and by the arrow clicks in
        /// DrawLevelInfo, and both wrap around at the ends of ChallengeGoalType.
        /// </summary>
        public ChallengeGoalType curSelectedGoal = ChallengeGoalType.POINTS;

        /// <summary>
        /// Gate for OnScreenLoad: while true, the next load resets every selection and rebuilds the
        /// input boxes. OnScreenLoad clears it and a sent challenge sets it again, so returning
        /// after sending starts fresh while other visits keep the earlier choices.
        /// </summary>
        public bool allowAutoReload = true;

        /// <summary>
        /// Sends the challenge built from the current selections. Every early return shows a popup
        /// and leaves the selections as they are, so the player can correct them and press create
        /// again.
        /// </summary>
        public void FinishCreatingChallenge()
        {
            //Generate a random user
            int minLevel = -1;
            int maxLevel = -1;
            // minLevel and maxLevel stay at -1 when a named player is chosen; only a
            // random-opponent choice, recognized by the label prefix or an empty selection, turns
            // them into a real level window.
            if (selectedPlayerText.IndexOf("Random user LV") != -1
                || selectedPlayerText == "")
            {
                // The window is rebuilt from the radius box as it is now, not parsed from the
                // label, so editing the radius after pressing add changes what is sent.
                int thisUserLevel = ProfileManager.Instance.challengeLevel;
                // An empty radius stops the send with a popup. The box is numbers-only with two
                // characters at most, so a filled radius runs from 0 to 99.
                int searchRadNum;
                if (!int.TryParse(searchRadius.text, out searchRadNum))
                {
                    MenuManager.Instance.CreatePopup("Please Wait", "Please enter a search radius.",
                                                    2500);
                    return;
                }
                // The lower bound never drops below 1 and the upper bound has no cap. Example:
                // level 10 with radius 5 gives 5 to 15; level 3 with radius 5 gives 1 to 8.
                minLevel = Math.Max(1, thisUserLevel - searchRadNum);
                maxLevel = thisUserLevel + searchRadNum;
            }

            // Compares the raw selection with the logged-in name, so a friend row or typed name
            // equal to it stops here; the server's reply is checked against the same name below.
            if (selectedPlayerText == ProfileManager.Instance.GetCurrentProfileName())
            {
                MenuManager.Instance.CreatePopup("Please Wait", "You cannot challenge yourself.",
                                                    2500);
                return;
            }

            //First, see if the user is valid.
            string content = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
            // content is a URL-encoded form body: the login name and password, the server function
            // to run, then numbered parameters.
            content += "&password=" + ProfileManager.Instance.GetCurrentPassword();
            content += "&functionToCall=getChallengeOpponent";
            // Only the selection is escaped with Uri.EscapeDataString; the two level bounds are
            // plain integers, -1 each for a named player.
            content += "&param1=" + Uri.EscapeDataString(selectedPlayerText);
            content += "&param2=" + minLevel;
            content += "&param3=" + maxLevel;
            string retVal = "";
            bool success = false;
            // Posts the lookup up to ten times and keeps the first reply that is not the player's
            // own name. If all ten replies equal that name, the send is dropped with the "Unable
            // to send challenge" popup.
            for (int i = 0; i < 10; i++)
            {
                // Each attempt is a blocking post to misc.php under Game1.WEBSERVER, so the whole
                // lookup runs inside the Update call that pressed create.
                retVal = WebManager.Instance.HttpPost(content, Game1.WEBSERVER + "misc.php");
                if (retVal != ProfileManager.Instance.GetCurrentProfileName())
                {
                    success = true;
                    break;
                }
            }
            if (!success)
            {
                MenuManager.Instance.CreatePopup("Please Wait", "Unable to send challenge",
                                                    2500);
                return;
            }
            // An empty reply, or one containing the "<b>Warning</b>" markup, counts as a failed
            // lookup. Any other reply is used as the opponent's name from here on, including in
            // the final popup.
            if (retVal == "" || retVal.Contains("<b>Warning</b>"))
            {
                MenuManager.Instance.CreatePopup("Please Wait", "That user does not exist.",
                                                    2500);
                return;
            }

            //Now issue the challenge
            content = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
            content += "&password=" + ProfileManager.Instance.GetCurrentPassword();
            content += "&functionToCall=issueChallenge";
            // param1 is the resolved name from the lookup, not selectedPlayerText, so a random
            // search sends to whoever the server returned.
            content += "&param1=" + Uri.EscapeDataString(retVal);
            // The level goes as its file name, lowercased; Update calls this method only after
            // GetLevelFromIndex(curLevel) returned non-null.
            content += "&param2=" + LevelManager.Instance.GetLevelFromIndex(curLevel).fileName.ToLower();
            content += "&param3=" + Uri.EscapeDataString(messageBox.text);
            content += "&param4=" + (int)curSelectedGoal;
            string result = WebManager.Instance.HttpPost(content, Game1.WEBSERVER + "misc.php");
            // A reply containing "ERROR=" is shown to the player after its first six characters,
            // the length of that prefix, are cut; any other reply counts as success.
            if (result.Contains("ERROR="))
            {
                result = result.Remove(0, 6);
                MenuManager.Instance.CreatePopup("Error", result, 3000);
                return;
            }

            // Raises the local challenge count by one and passes the pending count back unchanged.
            ProfileManager.Instance.SetNumChallenges(ProfileManager.Instance.GetNumChallenges() + 1,
                ProfileManager.Instance.GetNumPendingChallenges());
            //set it so the ping auto-occurs
            Game1.FORCE_PING = true;
            ChallengeScreen.reloadPage = true;
            // Lets the next OnScreenLoad wipe the selections and rebuild the input boxes.
            this.allowAutoReload = true;
            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.SEND_A_CHALLENGE);
            MenuManager.Instance.CreatePopup("Please Wait", "Challenge sent to " + retVal,
                                                    2500);
            // Clears the choice and returns to the opponent step; curLevel, the goal and the
            // message text stay as they are until the next OnScreenLoad.
            selectedPlayerText = "";
            selectingPlayerState = true;
        }

        /// <summary>
        /// Resets the tab only when allowAutoReload is set, so leaving and returning keeps an
        /// unfinished challenge. Within this class the three input boxes are created only here, and
        /// Update and both draw methods read them, so this has to have run before those are called.
        /// </summary>
        public void OnScreenLoad()
        {
            if (this.allowAutoReload)
            {
                this.allowAutoReload = false;
                this.selectingPlayerState = true;
                this.selectedPlayerText = "";
                // -1 selects no row in either list; the first Up or Down press clamps it to row 0.
                this.curLevel = -1;
                this.curFriend = -1;
                // The goal and radius defaults come from static fields on ChallengeScreen.
                this.curSelectedGoal = ChallengeScreen.defaultGoalType;

                //Setup the text box
                this.messageBox = new InputBox();
                this.messageBox.allowMultiline = true;
                this.messageBox.fnt = Font.VerySmallFont;
                this.messageBox.hasFocus = false;
                this.messageBox.text = "";
                this.messageBox.position = new Vector2(453, 431);
                this.messageBox.width = 325;
                // SIZEOFTEXT caps input length: 128 for the message, 14 for the username, 2 for
                // the radius.
                this.messageBox.SIZEOFTEXT = 128;

                //Setup the enter username text box
                this.enterUsername = new InputBox();
                this.enterUsername.allowMultiline = false;
                this.enterUsername.fnt = Font.VerySmallFont;
                this.enterUsername.hasFocus = false;
                this.enterUsername.text = "";
                this.enterUsername.position = new Vector2(120, 426);
                this.enterUsername.width = 200;
                this.enterUsername.SIZEOFTEXT = 14;
                //Setup the search radius text box
                this.searchRadius = new InputBox();
                this.searchRadius.allowMultiline = false;
                this.searchRadius.fnt = Font.VerySmallFont;
                this.searchRadius.hasFocus = false;
                this.searchRadius.text = ChallengeScreen.defaultSearchRadius.ToString();
                this.searchRadius.position = new Vector2(218, 508);
                this.searchRadius.width = 25;
                // The int.Parse calls in Update rely on this box holding only digits when it is
                // not empty.
                this.searchRadius.numbersOnly = true;
                this.searchRadius.SIZEOFTEXT = 2;
                this.allowAutoReload = false;
            }
        }

        /// <summary>
        /// Loads every image this tab draws and keeps only the returned indices; Draw indexes
        /// ContentList with these values, so it depends on this having run.
        /// </summary>
        public void LoadContent()
        {
            this.bgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\createChallengeBG");
            this.challengeGoalPercentImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\percentageTypeHilight");
            this.challengeGoalPercentFadedLeftImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\percentageFadeLeft");
            this.challengeGoalPercentFadedRightImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\percentageFadeRight");
            this.challengeGoalPointsImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\mostPointsTypeHilight");
            this.challengeGoalPointsFadedLeftImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\mostPointsFadeLeft");
            this.challengeGoalPointsFadedRightImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\mostPointsFadeRight");
            this.challengeGoalTotalImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\allAroundTypeHilight");
            this.challengeGoalTotalFadedLeftImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\allAroundFadeLeft");
            this.challengeGoalTotalFadedRightImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\allAroundFadeRight");
            this.goalChangeArrowLeft = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\typeSelectArrowLeft");
            this.goalChangeArrowRight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\typeSelectArrowRight");
            //Create Button
            this.createChallengeButton = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\createChallenge");
            this.createChallengeHilightButton = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\createChallengeHilight");
            this.confirmSelectionButton = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\confirm");
            this.confirmSelectionHilightButton = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\confirmHilight");
            this.addButtonIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\addButton");
            this.nonSelectedStateFriendsIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\selectOpponentAlpha");
            this.nonSelectedStateLevelsIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Create\\selectLevelAlpha");
        }

        /// <summary>
        /// Handles input for whichever step selectingPlayerState selects. Text boxes get keystrokes
        /// only while focused, and the arrow keys move list selections only while no box is
        /// focused, so typing does not move a list.
        /// </summary>
        public void Update()
        {
            if (this.selectingPlayerState)
            {
                //Opponent selected, hit the confirm button
                if (this.selectedPlayerText != ""
                    && this.selectedPlayerText != ProfileManager.Instance.GetCurrentProfileName()
                    && (GameEngine.Instance.IsAPressed(true)
                    || (Game1.MOUSE_LEFT_JUST_CLICKED
                    && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle((int)confirmSelectionButtonPosition.X,
                        (int)confirmSelectionButtonPosition.Y, 311, 45)))))
                {
                    // Confirming needs a non-empty choice that is not the player's own name, by A
                    // or a click on the confirm rectangle. The level step starts on the next
                    // Update, since the else branch is not reached in this call.
                    this.selectingPlayerState = false;
                }

                //Check for up and down and x
                if (!this.messageBox.hasFocus
                    && !this.enterUsername.hasFocus
                    && !this.searchRadius.hasFocus)
                {
                    // Skips the arrow keys when friends is null or empty, since the clamps below
                    // index the list.
                    if (ProfileManager.Instance.friends != null
                    && ProfileManager.Instance.friends.Count > 0)
                    {
                        if (GameEngine.Instance.IsUpPressed(true))
                        {
                            // From -1, Up gives -2 and Down gives 0, both landing on row 0 after
                            // clamping. Each move also makes that friend the choice, replacing a
                            // typed name or random label.
                            curFriend--;
                            if (curFriend < 0)
                                curFriend = 0;
                            selectedPlayerText = ProfileManager.Instance.friends[curFriend].username;
                        }
                        else if (GameEngine.Instance.IsDownPressed(true))
                        {
                            curFriend++;
                            if (curFriend > ProfileManager.Instance.friends.Count - 1)
                                curFriend = ProfileManager.Instance.friends.Count - 1;
                            selectedPlayerText = ProfileManager.Instance.friends[curFriend].username;
                        }
                    }
                }

                // The else-if passes keystrokes to at most one box per Update.
                if (this.enterUsername.hasFocus)
                {
                    this.enterUsername.Update();
                }
                else if(this.searchRadius.hasFocus)
                {
                    this.searchRadius.Update();
                }

                if (Game1.MOUSE_LEFT_JUST_CLICKED)
                {
                    // Any click first drops focus from both boxes and gives it back only if the
                    // click lands on one, so clicking elsewhere ends typing.
                    this.enterUsername.hasFocus = false;
                    this.searchRadius.hasFocus = false;
                    //See if we have a click on a text box
                    if (SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                            new Rectangle((int)this.enterUsername.position.X,
                            (int)this.enterUsername.position.Y, 172, 20)))
                    {
                        this.enterUsername.hasFocus = true;
                    }else if(SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                            new Rectangle((int)this.searchRadius.position.X,
                            (int)this.searchRadius.position.Y, 25, 20)))
                    {
                        this.searchRadius.hasFocus = true;
                    }
                    //See if we have a click on an add button
                    else if (SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                        new Rectangle((int)usernameAddPos.X,
                            (int)usernameAddPos.Y, 60, 21)))
                    {
                        if (this.enterUsername.text.Length > 0)
                        {
                            // A typed name replaces the choice without any check here;
                            // FinishCreatingChallenge looks it up on the server.
                            this.selectedPlayerText = this.enterUsername.text;
                            curFriend = -1;
                        }
                    }else if (SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                        new Rectangle((int)searchRadiusAddPos.X,
                            (int)searchRadiusAddPos.Y, 60, 21)))
                    {
                        if (this.searchRadius.text.Length > 0)
                        {
                            // Builds the random-opponent label. Example: challenge level 10 with
                            // radius 3 gives "Random user LV 7-13"; level 2 with radius 3 gives
                            // "Random user LV 1-5" because the lower bound is clamped to 1. The
                            // length check keeps int.Parse away from an empty box.
                            int thisUserLevel = ProfileManager.Instance.challengeLevel;
                            int searchRadNum = int.Parse(this.searchRadius.text);
                            int minLevelSearch = Math.Max(1, thisUserLevel - searchRadNum);
                            int maxLevelSearch = thisUserLevel + searchRadNum;
                            this.selectedPlayerText = "Random user LV " + minLevelSearch.ToString() + "-" + maxLevelSearch.ToString();
                            curFriend = -1;
                        }
                    }
                }

                // X builds the same label as the radius add button; unlike the arrow keys it is
                // not gated on text-box focus.
                if (GameEngine.Instance.IsXPressed(true)
                    && this.searchRadius.text.Length > 0)
                {
                    int thisUserLevel = ProfileManager.Instance.challengeLevel;
                    int searchRadNum = int.Parse(this.searchRadius.text);
                    int minLevelSearch = Math.Max(1, thisUserLevel - searchRadNum);
                    int maxLevelSearch = thisUserLevel + searchRadNum;
                    this.selectedPlayerText = "Random user LV " + minLevelSearch.ToString() + "-" + maxLevelSearch.ToString();
                    curFriend = -1;
                }

                this.friendsSelectScrollbar.Update();

                if (ProfileManager.Instance.friends != null)
                {
                    for (int i = 0; i < ProfileManager.Instance.friends.Count; i++)
                    {
                        // Rows are 18 pixels apart. A row counts as visible when its top, shifted
                        // by the scroll offset, lies from -3 to the scrollbar height minus 15.
                        // Example: offset 0 and height 180 show rows 0 to 9, since row 9 sits at
                        // 162 and row 10 at 180, past 165.
                        int friendsEntrySize = 18;

                        //Check for out of bounds
                        if (((-this.friendsSelectPositionOffset) + friendsEntrySize * i < -3)
                    || ((-this.friendsSelectPositionOffset) + friendsEntrySize * i >
                            this.friendsSelectScrollbar.height - friendsEntrySize + 3))
                        {
                            //See if we should scroll
                            if (i == curFriend)
                            {
                                // A selected row outside the view pulls the list toward it by 2.62
                                // on each Update until it is visible. While the handle is dragged,
                                // the selection instead steps one row toward the view per Update,
                                // so the visible area stays where the handle puts it.
                                if (((-this.friendsSelectPositionOffset) + friendsEntrySize * i < -3))
                                {
                                    //Scroll up
                                    if (!this.friendsSelectScrollbar.draggingHandle)
                                    {
                                        this.friendsSelectScrollbar.ScrollContent(-2.62f);
                                    }
                                    else
                                    {
                                        curFriend++;
                                    }
                                }
                                else if (((-this.friendsSelectPositionOffset) + friendsEntrySize * i >
                                    this.friendsSelectScrollbar.height - friendsEntrySize + 3))
                                {
                                    //Scroll down
                                    if (!this.friendsSelectScrollbar.draggingHandle)
                                    {
                                        this.friendsSelectScrollbar.ScrollContent(2.62f);
                                    }
                                    else
                                    {
                                        curFriend--;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Visible rows are clickable in a 313 by 18 rectangle at x 78 and y
                            // 185 minus the scroll offset plus 18 per row, matching the rows
                            // DrawFriendsInfo draws.
                            Vector2 friendsSelectPosition = new Vector2(51 + 27,
                        185 - this.friendsSelectPositionOffset);
                            int friendsEntryWidth = 313;
                            //if we hit a user do the following actions
                            if (Game1.MOUSE_LEFT_JUST_CLICKED
                                && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                                    new Rectangle((int)friendsSelectPosition.X,
                                        (int)friendsSelectPosition.Y + i * friendsEntrySize,
                                        friendsEntryWidth, friendsEntrySize)))
                            {
                                curFriend = i;
                                selectedPlayerText = ProfileManager.Instance.friends[i].username;
                                // Stops at the first row hit, so a click selects at most one
                                // friend.
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                //Check for up and down
                if (!this.messageBox.hasFocus && !this.enterUsername.hasFocus
                    && !this.searchRadius.hasFocus)
                {
                    if (GameEngine.Instance.IsUpPressed(true))
                    {
                        // curLevel is clamped to 0 through GetNumLevels() - 1; from -1 either key
                        // lands on 0, and with no levels Down leaves it at -1.
                        curLevel--;
                        if (curLevel < 0)
                        {
                            curLevel = 0;
                        }
                    }
                    else if (GameEngine.Instance.IsDownPressed(true))
                    {
                        curLevel++;
                        if (curLevel >= LevelManager.Instance.GetNumLevels())
                        {
                            curLevel = LevelManager.Instance.GetNumLevels() - 1;
                        }
                    }

                    if (GameEngine.Instance.IsXPressed(true))
                    {
                        // X steps the goal forward and wraps to POINTS once it reaches
                        // NUM_CHALLENGE_TYPES.
                        curSelectedGoal++;
                        if (curSelectedGoal >= ChallengeGoalType.NUM_CHALLENGE_TYPES)
                        {
                            curSelectedGoal = ChallengeGoalType.POINTS;
                        }
                    }
                }

                //Check for the create challenge button
                if (GameEngine.Instance.IsAPressed(true)
                    || (Game1.MOUSE_LEFT_JUST_CLICKED
                    && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                        new Rectangle((int)createChallengeButtonPosition.X,
                            (int)createChallengeButtonPosition.Y,
                        311, 45))))
                {
                    //If a level is selected, create the challenge
                    if (LevelManager.Instance.GetLevelFromIndex(curLevel) != null)
                    {
                        // This null check guards the level lookup, since FinishCreatingChallenge
                        // reads fileName from GetLevelFromIndex(curLevel) directly.
                        this.FinishCreatingChallenge();
                    }
                }

                //Message box
                if (this.messageBox.hasFocus)
                {
                    this.messageBox.Update();
                }
                //Check for selecting the text box
                if (Game1.MOUSE_LEFT_JUST_CLICKED)
                {
                    // Same focus rule as the opponent-step boxes: a click clears focus and
                    // restores it only inside the 343 by 60 message area.
                    this.messageBox.hasFocus = false;
                    if (SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                            new Rectangle((int)this.messageBox.position.X,
                            (int)this.messageBox.position.Y, 343, 60)))
                    {
                        this.messageBox.hasFocus = true;
                    }
                }

                // The level list uses the same visibility and scroll-into-view rules as the
                // friends list, with rows 349 wide starting at x 450.
                this.levelSelectScrollbar.Update();
                Vector2 levelsSelectPosition = new Vector2(450, 185 - this.levelSelectPositionOffset);
                int levelEntryWidth = 349;
                int levelEntrySize = 18;
                for (int i = 0; i < LevelManager.Instance.GetNumLevels(); i++)
                {
                    //Check for out of bounds
                    if (((-this.levelSelectPositionOffset) + levelEntrySize * i < -3)
                        || ((-this.levelSelectPositionOffset) + levelEntrySize * i >
                            this.levelSelectScrollbar.height - levelEntrySize + 3))
                    {
                        //See if we should scroll
                        if (i == curLevel)
                        {
                            if (((-this.levelSelectPositionOffset) + levelEntrySize * i < -3))
                            {
                                //Scroll up
                                if (!this.levelSelectScrollbar.draggingHandle)
                                {
                                    this.levelSelectScrollbar.ScrollContent(-2.62f);
                                }
                                else
                                {
                                    curLevel++;
                                }
                            }
                            else if (((-this.levelSelectPositionOffset) + levelEntrySize * i >
                                this.levelSelectScrollbar.height - levelEntrySize + 3))
                            {
                                //Scroll down
                                if (!this.levelSelectScrollbar.draggingHandle)
                                {
                                    this.levelSelectScrollbar.ScrollContent(2.62f);
                                }
                                else
                                {
                                    curLevel--;
                                }
                            }
                        }
                    }
                    else if (Game1.MOUSE_LEFT_JUST_CLICKED
                        && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                            new Rectangle((int)levelsSelectPosition.X,
                                (int)levelsSelectPosition.Y + i * levelEntrySize,
                                levelEntryWidth, levelEntrySize)))
                    {
                        // Clicking a level only changes curLevel; the choice is used when create
                        // is pressed.
                        curLevel = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the background, then the friends panel, then the level panel; each panel lays its
        /// inactive overlay last so it covers that panel's contents.
        /// </summary>
        public void Draw()
        {
            //Draw BG
            Sprite bgSprite = MediaManager.Instance.ContentList[this.bgIndex].spriteContainer;
            bgSprite.Draw(Program.game.SpriteBatch, new Vector2(32, 32), Color.White, 0, Vector2.Zero, 1);

            DrawFriendsInfo();

            DrawLevelInfo();
        }

        /// <summary>
        /// Draws the opponent step: scrollbar, both input boxes, their add buttons, the current
        /// choice, the confirm button and the visible friend rows laid out in columns.
        /// </summary>
        public void DrawFriendsInfo()
        {
            //Draw friends list
            SpriteBatch spriteBatch = Program.game.SpriteBatch;

            int numFriendsEntries = 0;
            int numFriendsOnline = 0;
            // A null friends list draws no rows.
            if (ProfileManager.Instance.friends != null)
            {
                numFriendsEntries = ProfileManager.Instance.friends.Count;
                numFriendsOnline = ProfileManager.Instance.GetNumFriendsOnline();
            }

            //Friends select scrollbar
            this.friendsSelectScrollbar.Draw();

            //Username select area
            enterUsername.Draw(Program.game.SpriteBatch, Game1.RHYTHM_BLUE_LIGHT,
                            TextHorizontalAlignment.Left);

            searchRadius.Draw(Program.game.SpriteBatch, Game1.RHYTHM_BLUE_LIGHT,
                            TextHorizontalAlignment.Left);

            Sprite addButton = MediaManager.Instance.
                ContentList[this.addButtonIndex].spriteContainer;

            // Each add button is tinted light gray while hovered during the opponent step and
            // drawn white otherwise.
            if (selectingPlayerState 
                && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle((int)this.usernameAddPos.X,
                        (int)this.usernameAddPos.Y, 60, 21)))
            {
                addButton.DrawWholeImage(spriteBatch, this.usernameAddPos,
                    Color.LightGray);
            }
            else
            {
                addButton.DrawWholeImage(spriteBatch, this.usernameAddPos,
                    Color.White);
            }

            if (selectingPlayerState
                && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle((int)this.searchRadiusAddPos.X,
                        (int)this.searchRadiusAddPos.Y, 60, 21)))
            {
                addButton.DrawWholeImage(spriteBatch, this.searchRadiusAddPos,
                    Color.LightGray);
            }
            else
            {
                addButton.DrawWholeImage(spriteBatch, this.searchRadiusAddPos,
                    Color.White);
            }

            //Draw the X button indicator
            if (this.selectingPlayerState)
            {
                // The X icon goes at 298, 463, offset from the radius box at half scale.
                GameEngine.Instance.DrawButtonIcon(GameEngine.X_Button,
                    this.searchRadius.position + new Vector2(80, -45),
                    0.5f);
            }

            //Draw the name of the selected user
            TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, this.selectedPlayerText,
                new Rectangle(246, 561, 400, 80),
                TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.Orange);

            //Draw the confirm button
            if (this.selectingPlayerState 
                && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle((int)this.confirmSelectionButtonPosition.X,
                        (int)this.confirmSelectionButtonPosition.Y,
                        311, 45)))
            { 
                // The highlighted confirm image is used only while the mouse is over the 311 by 45
                // rectangle during the opponent step.
                Sprite confirmHilight = MediaManager.Instance.ContentList[this.confirmSelectionHilightButton].spriteContainer;
                confirmHilight.DrawWholeImage(spriteBatch, this.confirmSelectionButtonPosition, Color.White);
            }else
            {
                Sprite selectButton = MediaManager.Instance.ContentList[this.confirmSelectionButton].spriteContainer;
                selectButton.DrawWholeImage(spriteBatch, this.confirmSelectionButtonPosition, Color.White);
            }

            //Draw the A button indicator
            if (this.selectingPlayerState)
            {
                // The A icon goes at 67, 590, just left of the confirm button.
                GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button,
                    this.confirmSelectionButtonPosition + new Vector2(-11, 10),
                    0.5f);
            }

            Vector2 friendsSelectPosition = new Vector2(51 + 27,
                                            185 - this.friendsSelectPositionOffset);

            //Draw the friends list
            int coloumOneOffset = 27 + 131;
            int coloumTwoOffset = 27 + 145;
            int coloumThreeOffset = 27 + 198;
            int friendsEntryWidth = 313;
            int friendsEntrySize = 18;
            Color textColor = Game1.RHYTHM_BLUE_LIGHT;
            for (int i = 0; i < numFriendsEntries; i++)
            {
                //Check for out of bounds
                if (((-this.friendsSelectPositionOffset) + friendsEntrySize * i < -3)
                    || ((-this.friendsSelectPositionOffset) + friendsEntrySize * i >
                            this.friendsSelectScrollbar.height - friendsEntrySize + 3))
                {
                    // Uses the same visibility test as Update, so only rows that can be clicked
                    // are drawn.
                    continue;
                }

                if (curFriend == i)
                {
                    // The highlight goes down before the row's text so the text stays on top; it
                    // is 17 tall and starts 3 pixels left of the row.
                    Sprite selectionHilight = MediaManager.Instance.ContentList[this.selectionHilight].spriteContainer;
                    selectionHilight.DrawWholeImageToDestinationRect(spriteBatch,
                        new Rectangle((int)friendsSelectPosition.X - 3,
                                      (int)friendsSelectPosition.Y + curFriend * friendsEntrySize,
                                      friendsEntryWidth, 17), Color.Gray);
                }

                //Draw Username
                TextDrawer.DrawText(spriteBatch, Font.VerySmallFont,
                    ProfileManager.Instance.friends[i].username, new Rectangle(
                        (int)friendsSelectPosition.X,
                            (int)(friendsSelectPosition.Y) + i * friendsEntrySize, 400, 80),
                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, textColor);

                //Draw Level
                Game1.challengeLevelFont.DrawString((int)friendsSelectPosition.X
                    + coloumOneOffset, (int)(friendsSelectPosition.Y) + 3 + i * friendsEntrySize,
                    ProfileManager.Instance.friends[i].challengeLevel.ToString());

                //Draw Points
                TextDrawer.DrawText(spriteBatch, Font.VerySmallFont,
                    ProfileManager.Instance.friends[i].challengePoints.ToString(),
                    new Rectangle(
                        (int)friendsSelectPosition.X + coloumTwoOffset,
                        (int)(friendsSelectPosition.Y) + i * friendsEntrySize, 50, 80),
                    TextHorizontalAlignment.Right, TextVerticalAlignment.Top, textColor);

                //Draw Wins  / Losses
                TextDrawer.DrawText(spriteBatch, Font.VerySmallFont,
                    ProfileManager.Instance.friends[i].challengeWins.ToString() + "-",
                    new Rectangle(
                        (int)friendsSelectPosition.X + coloumThreeOffset,
                        (int)(friendsSelectPosition.Y) + i * friendsEntrySize, 50, 80),
                    TextHorizontalAlignment.Right, TextVerticalAlignment.Top,
                    new Color(10, 219, 0));

                TextDrawer.DrawText(spriteBatch, Font.VerySmallFont,
                    ProfileManager.Instance.friends[i].challengeLosses.ToString(),
                    new Rectangle(
                        (int)friendsSelectPosition.X + coloumThreeOffset + 51,
                        (int)(friendsSelectPosition.Y) + i * friendsEntrySize, 100, 80),
                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top,
                    new Color(150, 150, 150));
            }

            if (!selectingPlayerState)
            {
                //Draw a box to cover the area
                Sprite covered = MediaManager.Instance.ContentList[this.nonSelectedStateFriendsIndex].spriteContainer;
                // While choosing a level, the friends panel gets the overlay at 51, 105 with alpha
                // 180 of 255, on top of everything drawn above.
                covered.DrawWholeImage(spriteBatch, new Vector2(51, 105), 
                    new Color(Color.White, 180));
            }
        }

        /// <summary>
        /// Draws the level step: scrollbar, message box, goal selector, create button and visible
        /// level rows. It also handles clicks on the goal arrows, so the goal changes during
        /// drawing, not in Update.
        /// </summary>
        public void DrawLevelInfo()
        {
            Color textColor = Game1.RHYTHM_BLUE_LIGHT;
            SpriteBatch spriteBatch = Program.game.SpriteBatch;

            this.levelSelectScrollbar.Draw();

            //Message box
            messageBox.Draw(Program.game.SpriteBatch, textColor,
                            TextHorizontalAlignment.Left);

            //Draw the challenge type information
            Vector2 goalChangeArrowsLeftPosition = new Vector2(455, 540);
            // The goal label sits at 545, 540 with the faded neighbours at 455 and 700. The arrow
            // sprites sit at 545 and 690 (545 + 110 + 35), while the click areas are 110 by 20
            // from 455 and from 680.
            Vector2 goalTypeImagePosition = new Vector2(545, 540);
            Vector2 goalChangeArrowsRightPosition = new Vector2(700, 540);
            Vector2 goalChangeArrowLeftPosition = new Vector2(goalTypeImagePosition.X,
                540);
            Vector2 goalChangeArrowRightPosition = new Vector2(goalTypeImagePosition.X + 110 + 35,
                540);
            // Both arrows start dimmed to 0.6 alpha, and the side under the mouse switches to full
            // white.
            Color goalChangeArrowColorLeft = new Color(Color.White, 0.6f);
            Color goalChangeArrowColorRight = new Color(Color.White, 0.6f);
            //Check for hilite
            if (!this.selectingPlayerState 
                && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle((int)goalChangeArrowsLeftPosition.X,
                        (int)goalChangeArrowsLeftPosition.Y, 110, 20)))
            {
                if (Game1.MOUSE_LEFT_JUST_CLICKED)
                {
                    // A left click steps back, wrapping from below 0 to PERCENT.
                    curSelectedGoal = curSelectedGoal - 1;
                    if ((int)curSelectedGoal < 0)
                    {
                        curSelectedGoal = ChallengeGoalType.PERCENT;
                    }
                }

                goalChangeArrowColorLeft = Color.White;
            }else if (!this.selectingPlayerState
                    && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                        new Rectangle((int)goalChangeArrowsRightPosition.X - 20,
                            (int)goalChangeArrowsRightPosition.Y, 110, 20)))
            {
                if (Game1.MOUSE_LEFT_JUST_CLICKED)
                {
                    // A right click steps forward and wraps to POINTS at NUM_CHALLENGE_TYPES, the
                    // same rule X uses in Update.
                    curSelectedGoal = curSelectedGoal + 1;
                    if (curSelectedGoal >= ChallengeGoalType.NUM_CHALLENGE_TYPES)
                    {
                        curSelectedGoal = ChallengeGoalType.POINTS;
                    }
                }

                goalChangeArrowColorRight = Color.White;
            }

            //Draw arrows for changing goal type
            Sprite changeArrow = MediaManager.Instance.
                ContentList[this.goalChangeArrowLeft].spriteContainer;
            changeArrow.DrawWholeImage(spriteBatch, goalChangeArrowLeftPosition,
                goalChangeArrowColorLeft);
            changeArrow = MediaManager.Instance.
                ContentList[this.goalChangeArrowRight].spriteContainer;
            changeArrow.DrawWholeImage(spriteBatch, goalChangeArrowRightPosition,
                goalChangeArrowColorRight);

            //Draw the create challenge button
            if (!this.selectingPlayerState
                && SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle((int)this.createChallengeButtonPosition.X,
                        (int)this.createChallengeButtonPosition.Y,
                        311, 45)))
            { 
                Sprite createHilight = MediaManager.Instance.ContentList[this.createChallengeHilightButton].spriteContainer;
                createHilight.DrawWholeImage(spriteBatch, this.createChallengeButtonPosition, Color.White);
            }
            else
            {
                Sprite createButton = MediaManager.Instance.ContentList[this.createChallengeButton].spriteContainer;
                createButton.DrawWholeImage(spriteBatch, this.createChallengeButtonPosition, Color.White);
            }

            Sprite goalTypeChangeTextSprite;
            // Each case draws the other goal's faded label on both sides with the current goal's
            // label in the middle. Only PERCENT and POINTS have cases; for any other value no goal
            // label is drawn.
            switch (curSelectedGoal)
            {
                case ChallengeGoalType.PERCENT:
                    goalTypeChangeTextSprite = MediaManager.Instance.
                        ContentList[this.challengeGoalPointsFadedLeftImage].spriteContainer;
                    goalTypeChangeTextSprite.DrawWholeImage(spriteBatch,
                        goalChangeArrowsLeftPosition, Color.White);

                    //Draw the middle text
                    goalTypeChangeTextSprite = MediaManager.Instance.
                        ContentList[this.challengeGoalPercentImage].spriteContainer;
                    goalTypeChangeTextSprite.DrawWholeImage(spriteBatch,
                        goalTypeImagePosition, Color.White);

                    //Draw the right text
                    goalTypeChangeTextSprite = MediaManager.Instance.
                        ContentList[this.challengeGoalPointsFadedRightImage].spriteContainer;
                    goalTypeChangeTextSprite.DrawWholeImage(spriteBatch,
                        goalChangeArrowsRightPosition, Color.White);
                                        break;
                case ChallengeGoalType.POINTS:
                    goalTypeChangeTextSprite = MediaManager.Instance.
                        ContentList[this.challengeGoalPercentFadedLeftImage].spriteContainer;
                    goalTypeChangeTextSprite.DrawWholeImage(spriteBatch,
                        goalChangeArrowsLeftPosition, Color.White);

                    //Draw the middle text
                    goalTypeChangeTextSprite = MediaManager.Instance.
                        ContentList[this.challengeGoalPointsImage].spriteContainer;
                    goalTypeChangeTextSprite.DrawWholeImage(spriteBatch,
                        goalTypeImagePosition, Color.White);

                    //Draw the right text
                    goalTypeChangeTextSprite = MediaManager.Instance.
                        ContentList[this.challengeGoalPercentFadedRightImage].spriteContainer;
                    goalTypeChangeTextSprite.DrawWholeImage(spriteBatch,
                        goalChangeArrowsRightPosition, Color.White);
                    break;
            }

            //Draw the X button indicator
            if (!this.selectingPlayerState)
            {
                // The X icon goes at 730, 504 and the A icon at 468, 590 beside the create button.
                GameEngine.Instance.DrawButtonIcon(GameEngine.X_Button,
                new Vector2(730, 504), 0.5f);
                GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button,
                    this.createChallengeButtonPosition + new Vector2(-2, 10),
                    0.5f);
            }

            //Levels list
            Vector2 levelsSelectPosition = new Vector2(450, 185 - this.levelSelectPositionOffset);
            // Level rows use the same 18-pixel spacing and visibility test as Update;
            // difficultyOffset 150 places the high score and starOffset 248 the stars.
            int levelEntryWidth = 349;
            int levelEntrySize = 18;
            int difficultyOffset = 150;
            int starOffset = 248;
            int levelEntryHeight = 20;
            for (int i = 0; i < LevelManager.Instance.GetNumLevels(); i++)
            {
                //Check for out of bounds
                if (((-this.levelSelectPositionOffset) + levelEntrySize * i < -3)
                    || ((-this.levelSelectPositionOffset) + levelEntrySize * i >
                            this.levelSelectScrollbar.height - levelEntrySize + 3))
                {
                    continue;
                }

                if (curLevel == i)
                {
                    Sprite selectionHilight = MediaManager.Instance.ContentList[this.selectionHilight].spriteContainer;
                    selectionHilight.DrawWholeImageToDestinationRect(spriteBatch, 
                        new Rectangle((int)levelsSelectPosition.X - 3, 
                                        (int)levelsSelectPosition.Y + curLevel * levelEntrySize, 
                                        levelEntryWidth, 17), Color.Gray);
                }

                LevelObj levelObj = LevelManager.Instance.GetLevelFromIndex(i);
                // Stats are looked up in the profile by level file name; without stats the name
                // and high score are skipped, though the highlight and stars still draw.
                LevelStatsObj levelStats = ProfileManager.Instance.GetLevelInfo(levelObj.fileName);
                string levelHighscorePoints;
                string levelHighscore;
                if (levelStats != null)
                {
                    levelHighscorePoints = levelStats.highScorePoints.ToString();
                    levelHighscore = levelStats.highScore.ToString();

                    //Draw the level name
                    TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, levelObj.levelTitle,
                        new Rectangle(
                            (int)levelsSelectPosition.X,
                            (int)levelsSelectPosition.Y + i * levelEntrySize,
                            levelEntryWidth, levelEntryHeight),
                        TextHorizontalAlignment.Left, TextVerticalAlignment.Top, textColor);

                    //Draw the high score
                    TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, levelHighscorePoints,
                    new Rectangle(
                        (int)levelsSelectPosition.X + difficultyOffset,
                        (int)levelsSelectPosition.Y + i * levelEntrySize,
                        levelEntryWidth, levelEntryHeight),
                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, textColor);
                    // The percent follows the points in a smaller font, placed at the points
                    // text's measured width plus 3 pixels, and 2 pixels lower.
                    TextDrawer.DrawText(spriteBatch, Font.Arial8, "(" + levelHighscore + "%)",
                    new Rectangle(
                        (int)levelsSelectPosition.X + difficultyOffset +
                            (int)TextDrawer.VerySmallFont.MeasureString(levelHighscorePoints).X + 3,
                        2 + (int)levelsSelectPosition.Y + i * levelEntrySize,
                        levelEntryWidth, levelEntryHeight),
                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top,
                        new Color(70, 152, 224));
                }
                
                //Draw the level difficutly
                Sprite starSprite = MediaManager.Instance.ContentList[Game1.starImageIndex].spriteContainer;
                Sprite halfStarSprite = MediaManager.Instance.ContentList[Game1.halfStarImageIndex].spriteContainer;

                int starsOffset = 0;
                // Difficulty is stored as text and parsed here; int.Parse throws if it is not an
                // integer. Each 2 points is a full star, 17 pixels apart, and an odd value adds a
                // half star after them. Example: 7 draws stars at offsets 0, 17 and 34 past x 698,
                // then a half star at 51.
                int difficulty = int.Parse(levelObj.levelDifficulty);
                for (int s = 0; s < difficulty / 2; s++)
                {
                    starSprite.DrawWholeImage(spriteBatch, new Vector2(levelsSelectPosition.X + starsOffset + starOffset, levelsSelectPosition.Y + 1 + (levelEntrySize * i)));
                    starsOffset += 17;
                }
                if ((difficulty % 2) == 1)
                {
                    //we have a half star
                    halfStarSprite.DrawWholeImage(spriteBatch, new Vector2(levelsSelectPosition.X + starsOffset + starOffset, levelsSelectPosition.Y + 1 + (levelEntrySize * i)));
                }
            }

            if (selectingPlayerState)
            {
                //Draw a box to cover the area
                Sprite covered = MediaManager.Instance.ContentList[this.nonSelectedStateLevelsIndex].spriteContainer;
                // While still choosing an opponent, the level panel gets the overlay at 424, 106
                // with alpha 180.
                covered.DrawWholeImage(spriteBatch, new Vector2(549 - 125, 106), new Color(Color.White, 180));
            }
        }
    }
}
