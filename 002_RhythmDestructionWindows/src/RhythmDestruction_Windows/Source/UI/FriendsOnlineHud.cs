/*
 * Runs a drop-down social panel that slides in from the top edge of the screen and shows either
 * the player's friends list or their mail, reading both lists from ProfileManager. Update moves
 * the panel, handles keyboard toggles and mouse clicks, and keeps the highlighted row scrolled
 * into view. Draw renders the panel from the same position and scroll offset, and also hit-tests
 * the accept and reject icons of pending friend requests. The confirm, cancel and arrow-key
 * methods are called from outside, and they chain MenuManager popups for issuing challenges.
 * Friend changes go out through Game1.ADD_FRIEND with Game1.FORCE_PING raised, and challenge
 * actions are posted to the web server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Net;

namespace RhythmDestruction_Windows.Source.UI
{
    /// <summary>
    /// Keeps all panel state in instance fields. LoadContent must run before Update or Draw,
    /// because the buttons and sprite ids it sets are used without null checks.
    /// </summary>
    public class FriendsOnlineHud
    {
        /// <summary>
        /// Panel size in pixels. The collapsed Y is -FRIENDS_LIST_HEIGHT +
        /// FRIENDS_LIST_SMALL_HEIGHT + 6 = -450 + 28 + 6 = -416, so only the bottom 34 pixels of
        /// the panel stay on screen when it is closed.
        /// </summary>
        private int FRIENDS_LIST_WIDTH = 510;
        private int FRIENDS_LIST_HEIGHT = 450;
        private int FRIENDS_LIST_SMALL_HEIGHT = 28;

        /// <summary>
        /// One highlight index shared by every list. In the friends view it indexes ProfileManager
        /// friends. In the mail view it indexes mailMessages, or challenges when mailIsHighlighted
        /// is false. DownPressed can leave it at -1 when the active list is empty.
        /// </summary>
        private int curFriendHighlighted = 0;

        /// <summary>
        /// Refreshed by each Update when the friends list exists. DownPressed uses numFriends as
        /// the limit in the friends view.
        /// </summary>
        private int numFriends = 0;
        private int numFriendsOnline = 0;

        private int NUM_FRIENDS_VISIBLE = 12;
        private int NUM_CHALLENGES_VISIBLE = 6;

        /// <summary>
        /// Caps the mail rows that are scrolled and drawn. SetupScrollbar sizes the scroll area for
        /// at most 49 messages, and DrawMessages stops before index 49. curMessagePage sets the
        /// first drawn index as a multiple of 50 and is reset to 0 on each Alt toggle.
        /// </summary>
        private int NUM_MESSAGES_VISIBLE = 50;
        private int curMessagePage = 0;

        private int smallHudBGId;
        private int smallHudMailBGId;

        /// <summary>
        /// friendsListPosition is a zero offset added to location for the list rows. location is
        /// the panel's top-left corner and is animated by Update.
        /// </summary>
        private Vector2 friendsListPosition;
        private Vector2 challengesPosition;
        private Vector2 location;

        /// <summary>
        /// True while the panel is open or opening. Every path in this class that can set it true
        /// also rebuilds the scrollbar in the same call, and Update relies on that when it reads
        /// the scrollbar without a null check.
        /// </summary>
        public bool hasFocus;

        private int onlineIconId;
        private int offlineIconId;

        private int highlightBarId;

        private int mailChallengeHiderId;

        /// <summary>
        /// Set whenever this class opens a MenuManager popup. It blocks list navigation and confirm
        /// actions. Only a ConfirmPressed call that finds no popup open clears it.
        /// </summary>
        private bool popupHasFocus = false;

        /// <summary>
        /// Level index used by the challenge popups. LeftPressed and RightPressed cycle it while
        /// levelSelect is true. It is reset to 0 when the confirm popup is accepted or cancelled.
        /// </summary>
        private int currentLevelSelected = 0;
        private bool levelSelect = false;

        private int mailIconId;
        /// <summary>
        /// In the mail view, true means curFriendHighlighted points into mailMessages and false
        /// means it points into challenges. It also decides whether SendMessageToPlayer addresses a
        /// mail sender or a friend.
        /// </summary>
        public bool mailIsHighlighted = true;

        private int seperatorId;

        /// <summary>
        /// Recomputed from scratch in Draw when ProfileManager.mailMessagesDirty is set.
        /// MessageAction decrements it when an unread message is opened.
        /// </summary>
        public int numUnreadMessages = 0;

        private BitmapFont curHighlightText;

        private BitmapFont arialBlack15White;

        private Scrollbar scrollbar;

        /// <summary>
        /// The positions set in LoadContent are overwritten every frame by DrawFriendsList.
        /// Update's HandleMouse therefore uses the positions from the previous Draw.
        /// </summary>
        private PopupButton addFriendBtn, removeFriendBtn;
        private int addFriendBGIndex;
        /// <summary>
        /// While true, Update sends input only to addFriendInputBox and Draw shows the add-friend
        /// overlay. CloseAddFriendPop clears it.
        /// </summary>
        private bool isAddingFriend = false;
        private InputBox addFriendInputBox;

        /// <summary>
        /// requestsPending holds an image id, not a count. Its badge is drawn when
        /// GetNumPendingFriends is above zero.
        /// </summary>
        private int requestsPending;
        /// <summary>
        /// Chooses between the friends view and the mail view for input, drawing and scrollbar
        /// sizing.
        /// </summary>
        private bool showingFriendsList = true;

        /// <summary>
        /// Starts the panel collapsed. X = 640 - 510 * 0.5 = 385 centres the panel on x = 640, and
        /// Y = -416 is the same collapsed position that Update settles at. Each LoadImage call
        /// returns an id into MediaManager.ContentList, which the draw methods look up later.
        /// </summary>
        public void LoadContent()
        {
            hasFocus = false;
            friendsListPosition = new Vector2(0, 0);
            location = new Vector2(640 - FRIENDS_LIST_WIDTH * .5f, -416);
            challengesPosition = new Vector2(0, FRIENDS_LIST_HEIGHT / 2);

            smallHudBGId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\friendBackground", 1, 1, 1, 1.0f);
            smallHudMailBGId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\mailBackground", 1, 1, 1, 1.0f);

            onlineIconId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\onlineIcon", 1, 1, 1, 1.0f);
            offlineIconId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\offlineIcon", 1, 1, 1, 1.0f);

            highlightBarId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\selectionHilight", 1, 1, 1, 1.0f);
            mailChallengeHiderId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\mailChallengeHider", 1, 1, 1, 1.0f);

            mailIconId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\mailIcon", 1, 1, 1, 1.0f);

            seperatorId = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\seperator", 1, 1, 1, 1.0f);

            addFriendBGIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\addFriendBG", 1, 1, 1, 1.0f);
            int addFriendBtnIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\addFriend", 1, 1, 1, 1.0f);
            int addFriendBtnHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\addFriendHilite", 1, 1, 1, 1.0f);
            int removeFriendBtnIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\removeFriend", 1, 1, 1, 1.0f);
            int removeFriendBtnHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\removeFriendHilite", 1, 1, 1, 1.0f);

            requestsPending = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\requestsPending", 1, 1, 1, 1.0f);

            // The callbacks are set here. removeFriendBtn reads curFriendHighlighted when it is
            // clicked, not when it is loaded.
            addFriendBtn = new PopupButton("");
            addFriendBtn.imgIndex = addFriendBtnIndex;
            addFriendBtn.imgHighlightIndex = addFriendBtnHighlightIndex;
            addFriendBtn.position = new Vector2(100, 595);
            addFriendBtn.width = 97;
            addFriendBtn.height = 15;
            addFriendBtn.callback = delegate { ShowAddFriendPop(); };

            removeFriendBtn = new PopupButton("");
            removeFriendBtn.imgIndex = removeFriendBtnIndex;
            removeFriendBtn.imgHighlightIndex = removeFriendBtnHighlightIndex;
            removeFriendBtn.position = new Vector2(400, 595);
            removeFriendBtn.width = 75;
            removeFriendBtn.height = 15;
            removeFriendBtn.callback = delegate { RemoveFriend(curFriendHighlighted); };

            curHighlightText = new BitmapFont("Content\\Fonts\\useralphabet.xml");
            curHighlightText.Reset(Program.game.GraphicsDevice);
            curHighlightText.ALIGNMENT = 1;

            arialBlack15White = new BitmapFont("Content\\Fonts\\arialBlack15White.xml");
            arialBlack15White.Reset(Program.game.GraphicsDevice);
            arialBlack15White.ALIGNMENT = TextAlignment.LEFT;
        }

        /// <summary>
        /// Opens the add-friend text entry with a new focused InputBox that holds up to 14
        /// characters, replacing any earlier box. Until ConfirmPressed or CancelPressed calls
        /// CloseAddFriendPop, Update sends input only to this box.
        /// </summary>
        private void ShowAddFriendPop()
        {
            isAddingFriend = true;

            addFriendInputBox = new InputBox();
            addFriendInputBox.position = new Vector2(490, 368);

            addFriendInputBox.hasFocus = true;
            addFriendInputBox.SIZEOFTEXT = 14;
        }

        /// <summary>
        /// Leaves add-friend mode and drops the input box. Update and Draw stop touching the box
        /// because both check isAddingFriend first.
        /// </summary>
        private void CloseAddFriendPop()
        {
            isAddingFriend = false;
            addFriendInputBox = null;
        }

        /// <summary>
        /// Returns without effect for a missing list or an out-of-range index. Otherwise it queues
        /// the removal through the same Game1.ADD_FRIEND field used for adding, prefixed with "!",
        /// forces a ping, and removes the entry locally at once so the row is gone on the next
        /// draw.
        /// </summary>
        private void RemoveFriend(int friendToRemove)
        {
            if (ProfileManager.Instance.friends == null || friendToRemove < 0 || friendToRemove >= ProfileManager.Instance.friends.Count)
                return;

            Game1.ADD_FRIEND = "!" + ProfileManager.Instance.friends[friendToRemove].username;
            Game1.FORCE_PING = true;

            // After RemoveAt, every later friend shifts up one index. DrawFriendsList breaks out
            // of its row loop after calling this method for that reason.
            ProfileManager.Instance.friends.RemoveAt(friendToRemove);
        }

        /// <summary>
        /// Builds a new scrollbar on each call, beside the panel's right edge and 450 - 100 = 350
        /// pixels tall. The scroll area is 29 pixels per row, the row height used throughout. For
        /// example, 20 friends give 580, and totalViewableArea becomes 580 - 350 = 230. Mail rows
        /// are capped at 49, so 100 messages give 49 * 29 = 1421. A short list gives a negative
        /// viewable area: 5 friends give 145 - 350 = -205.
        /// </summary>
        public void SetupScrollbar(bool friendsList)
        {
            scrollbar = new Scrollbar(new Vector2(location.X + FRIENDS_LIST_WIDTH - 8, location.Y + 55), FRIENDS_LIST_HEIGHT - 100, OnScrollBarScroll);

            if (friendsList)
            {
                if (ProfileManager.Instance.friends != null)
                    scrollbar.totalScrollArea = ProfileManager.Instance.friends.Count * 29;
                else
                    scrollbar.totalScrollArea = 0;
            }
            else
            {
                if (ProfileManager.Instance.mailMessages != null)
                    scrollbar.totalScrollArea = (int)MathHelper.Min(NUM_MESSAGES_VISIBLE - 1, ProfileManager.Instance.mailMessages.Count) * 29;
                else
                    scrollbar.totalScrollArea = 0;
            }

            scrollbar.totalViewableArea = scrollbar.totalScrollArea - scrollbar.height;
        }

        /// <summary>
        /// Scrolling reaches the rest of the class only through scrollbarPositionSectionOffset,
        /// which Update and the draw methods read every frame.
        /// </summary>
        public void OnScrollBarScroll(Scrollbar scrollBar, float amountScrolled)
        {

        }

        /// <summary>
        /// Called for a click on the header strip. It opens or closes the panel, always switches to
        /// the friends view with the first row highlighted, and rebuilds the scrollbar for that
        /// view.
        /// </summary>
        public void ToggleFriendsListWindow()
        {
            hasFocus = !hasFocus;

            showingFriendsList = true;
            mailIsHighlighted = false;

            curFriendHighlighted = 0;

            SetupScrollbar(showingFriendsList);
        }

        public void Update()
        {
            // Nothing moves or reacts while Program.game.UPDATING is false or while the loading
            // screen is current.
            if (!Program.game.UPDATING || MenuManager.Instance.CurrentScreenIdx == (int)MenuManager.SCREEN_IDS.LOADING_SCREEN_ID)
                return;

            if (scrollbar != null)
                scrollbar.Update();

            // The counts are cached only when the list exists. With no list they keep their last
            // values.
            if (ProfileManager.Instance.friends != null)
            {
                numFriends = ProfileManager.Instance.friends.Count;
                numFriendsOnline = ProfileManager.Instance.GetNumFriendsOnline();
            }

            // The keyboard toggles are ignored while the mail composer is visible or while a popup
            // holds focus.
            if (!Game1.mailUI.GetVisibility())
            {
                if (Helper.Input.KeyboardKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.LeftControl) && !popupHasFocus)
                {
                    curFriendHighlighted = 0;

                    // Ctrl opens or closes the panel when it is on the friends view or closed.
                    // When the panel is open on mail, Ctrl only switches to friends and the panel
                    // stays open.
                    if (showingFriendsList || (!showingFriendsList && !hasFocus))
                        hasFocus = !hasFocus;

                    showingFriendsList = true;
                    mailIsHighlighted = false;

                    SetupScrollbar(showingFriendsList);
                }
                else if (Helper.Input.KeyboardKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.LeftAlt) && !popupHasFocus)
                {
                    curFriendHighlighted = 0;

                    // Alt mirrors Ctrl for the mail view. Coming from the friends view, it marks
                    // mail as the highlighted list. When the panel is already in the mail view and
                    // open, Alt closes it and leaves mailIsHighlighted unchanged.
                    if (showingFriendsList)
                        mailIsHighlighted = true;

                    if (!showingFriendsList || (showingFriendsList && !hasFocus))
                        hasFocus = !hasFocus;

                    curMessagePage = 0;

                    showingFriendsList = false;

                    SetupScrollbar(showingFriendsList);
                }
            }

            // The 530-by-40 header strip sits 416 pixels below location.Y. Collapsed at Y = -416
            // it covers screen rows 0 to 40; open at Y = -20 it covers rows 396 to 436. The same
            // strip therefore opens and closes the panel.
            if (Game1.MOUSE_LEFT_JUST_CLICKED && Helper.SimpleCollision.Instance.PointInRect(Game1.mousePosition, 
                new Rectangle((int)location.X, (int)location.Y + 416, 530, 40)))
            {
                ToggleFriendsListWindow();
            }

            if (hasFocus)
            {
                // Slides down 10 pixels per frame, scaled by GetSpeedOffset, and snaps to -20 once
                // the next step would pass it. From -416 this takes about 40 unscaled frames.
                if (location.Y + 10 < -20)
                    location.Y += 10 * GameEngine.GetSpeedOffset();
                else
                    location.Y = -20;

                // While a friend name is being typed, list clicks and scroll corrections are
                // skipped.
                if (isAddingFriend)
                {
                    addFriendInputBox.Update();
                }
                else
                {
                    if (showingFriendsList)
                    {
                        int friendListLength = 0;

                        if (ProfileManager.Instance.friends != null)
                            friendListLength = ProfileManager.Instance.friends.Count;

                        // Rows are laid out from location, shifted up by the current scroll
                        // offset.
                        Vector2 _friendsListPosition = new Vector2(friendsListPosition.X, friendsListPosition.Y - scrollbar.scrollbarPositionSectionOffset) + location;

                        // When HandleMouse returns true, the button's callback is invoked here. At
                        // most one of the two buttons acts per frame.
                        if (addFriendBtn.HandleMouse())
                            addFriendBtn.callback();
                        else if (removeFriendBtn.HandleMouse())
                            removeFriendBtn.callback();

                        //go through our list and figure out which friend we clicked
                        for (int i = 0; i < friendListLength; i++)
                        {
                            // Uses the same 29-pixel row height as scroll sizing and drawing.
                            // Click rows start 58 pixels below the panel top.
                            var height = 29;
                            var position = new Vector2(_friendsListPosition.X, _friendsListPosition.Y + 58 + i * height);

                            // Keeps the highlight on screen. A row is visible when its top,
                            // -offset + 29 * i, lies between -3 and scrollbar.height - 26. With a
                            // height of 350 and an offset of 0, that is rows 0 to 11. If the
                            // highlighted row is outside this range, the list scrolls one row
                            // toward it. While the user drags the handle, the highlight moves one
                            // row toward the view instead.
                            if (i == curFriendHighlighted)
                            {
                                var offset = scrollbar.scrollbarPositionSectionOffset;

                                if (-offset + (height * i) < -3)
                                {
                                    if (!scrollbar.draggingHandle)
                                        scrollbar.ScrollContent(-height);
                                    else
                                        curFriendHighlighted++;
                                }
                                else if (-offset + (height * i) > scrollbar.height - height + 3)
                                {
                                    if (!scrollbar.draggingHandle)
                                        scrollbar.ScrollContent(height);
                                    else
                                        curFriendHighlighted--;
                                }
                            }

                            // Rows outside the visible window can't be clicked and are not drawn.
                            if (-scrollbar.scrollbarPositionSectionOffset + (height * i) < -3 || -scrollbar.scrollbarPositionSectionOffset + (height * i) > scrollbar.height - height + 3)
                                continue;

                            // The first click selects a row. A second click on the already
                            // selected row opens the message composer, unless that friend is still
                            // a pending request.
                            if (Game1.MOUSE_LEFT_JUST_CLICKED && Helper.SimpleCollision.Instance.PointInRect(Game1.mousePosition, 
                                new Rectangle((int)position.X, (int)position.Y, 500, height)))
                            {
                                if (curFriendHighlighted == i && !ProfileManager.Instance.friends[i].isPending)
                                    SendMessageToPlayer();
                                else
                                    curFriendHighlighted = i;

                                // Stops at the first hit, so one click changes the selection at
                                // most once.
                                break; //dont go any further
                            }
                        }
                    }
                    else
                    {
                        // The mail view uses the same scroll-following and click handling, but its
                        // rows start 50 pixels down and the hit box is shifted 6 pixels lower. A
                        // second click on the selected message opens it through MessageAction.
                        int msgListLength = 0;

                        if (ProfileManager.Instance.mailMessages != null)
                            msgListLength = ProfileManager.Instance.mailMessages.Count;

                        Vector2 _friendsListPosition = new Vector2(friendsListPosition.X, friendsListPosition.Y - scrollbar.scrollbarPositionSectionOffset) + location;

                        //go through our list and figure out which message we clicked
                        for (int i = 0; i < msgListLength; i++)
                        {
                            var height = 29;
                            var position = new Vector2(_friendsListPosition.X, _friendsListPosition.Y + 50 + i * height);

                            if (i == curFriendHighlighted)
                            {
                                var offset = scrollbar.scrollbarPositionSectionOffset;

                                if (-offset + (height * i) < -3)
                                {
                                    if (!scrollbar.draggingHandle)
                                        scrollbar.ScrollContent(-height);
                                    else
                                        curFriendHighlighted++;
                                }
                                else if (-offset + (height * i) > scrollbar.height - height + 3)
                                {
                                    if (!scrollbar.draggingHandle)
                                        scrollbar.ScrollContent(height);
                                    else
                                        curFriendHighlighted--;
                                }
                            }

                            if (-scrollbar.scrollbarPositionSectionOffset + (height * i) < -3 || -scrollbar.scrollbarPositionSectionOffset + (height * i) > scrollbar.height - height + 3)
                                continue;

                            if (Game1.MOUSE_LEFT_JUST_CLICKED && Helper.SimpleCollision.Instance.PointInRect(Game1.mousePosition, 
                                new Rectangle((int)position.X, (int)position.Y + 6, 500, height)))
                            {
                                if (curFriendHighlighted == i) // already selected
                                {
                                    MessageAction();
                                }
                                else
                                {
                                    curFriendHighlighted = i;   
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Collapsing mirrors opening: the panel moves up 10 pixels per scaled frame and
                // snaps to -450 + 28 + 6 = -416.
                if (location.Y - 10 > (-FRIENDS_LIST_HEIGHT + FRIENDS_LIST_SMALL_HEIGHT + 6))
                    location.Y -= 10 * GameEngine.GetSpeedOffset();
                else
                    location.Y = -FRIENDS_LIST_HEIGHT + FRIENDS_LIST_SMALL_HEIGHT + 6;
            }
        }

        /// <summary>
        /// Shows the final Confirm/Cancel popup for challenging the highlighted friend on
        /// currentLevelSelected. Both indexes are read again when Confirm is pressed, so they must
        /// still be valid then. Confirm posts an issueChallenge request to the server's misc.php
        /// with the current login, closes the popup and resets the level choice.
        /// </summary>
        public void ConfirmChallenge()
        {
            var buttons = new List<PopupButton>();

            PopupButton button = new PopupButton("Confirm");

            button.callback = delegate
            {
                // The form body is built by hand. Each user value goes through
                // Uri.EscapeDataString, so characters such as & or = in a name do not break the
                // field list. Level file names are sent in lower case.
                string guiPhpUrl = "loginName=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentProfileName());
                guiPhpUrl += "&password=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentPassword());
                guiPhpUrl += "&functionToCall=issueChallenge";
                guiPhpUrl += "&param1=" + Uri.EscapeDataString(ProfileManager.Instance.friends[curFriendHighlighted].username);
                guiPhpUrl += "&param2=" + Uri.EscapeDataString(LevelManager.Instance.GetLevelFromIndex(currentLevelSelected).fileName.ToLower());

                string result = WebManager.Instance.HttpPost(guiPhpUrl, Game1.WEBSERVER + "misc.php");

                MenuManager.Instance.ClosePopup();

                currentLevelSelected = 0;

                // Checks the reply for the "ERROR=" marker. Remove drops six characters, the
                // marker's length, so a reply that starts with the marker shows the rest as the
                // popup text. Only the "Ok" button is added to the error popup.
                if (result.Contains("ERROR="))
                {
                    string error = result.Remove(0, 6);

                    buttons = new List<PopupButton>();

                    button = new PopupButton("Yes");

                    button = new PopupButton("Ok");

                    button.callback = delegate
                    {
                        MenuManager.Instance.ClosePopup();
                    };

                    buttons.Add(button);

                    MenuManager.Instance.CreatePopup("There was an error", error, buttons);

                    // The error popup now takes input, so list navigation stays blocked until
                    // ConfirmPressed finds no popup open.
                    popupHasFocus = true;
                }
                else
                {
                    // On success only the local challenge count rises by one. The pending count is
                    // passed back unchanged.
                    ProfileManager.Instance.SetNumChallenges(ProfileManager.Instance.GetNumChallenges() + 1, ProfileManager.Instance.GetNumPendingChallenges());
                }
            };


            // Buttons are added in display order, Confirm then Cancel, and LeftPressed and
            // RightPressed step through them in that order.
            buttons.Add(button);

            button = new PopupButton("Cancel");

            button.callback = delegate
            {
                MenuManager.Instance.ClosePopup();
                currentLevelSelected = 0;
            };

            buttons.Add(button);

            // The title is looked up when the popup is created. The popup body shows only the
            // level title.
            string lvlName = LevelManager.Instance.GetLevelFromIndex(currentLevelSelected).levelTitle;

            MenuManager.Instance.CreatePopup("Issue Challenge to " + ProfileManager.Instance.friends[curFriendHighlighted].username + "?",
                lvlName, buttons);

            popupHasFocus = true;
        }

        /// <summary>
        /// Second step of the challenge flow: a one-button popup that shows the current level title
        /// between arrows. Setting levelSelect makes LeftPressed and RightPressed change the level
        /// instead of the selected button. Next clears levelSelect and moves on to
        /// ConfirmChallenge.
        /// </summary>
        public void SelectLevelToChallenge()
        {
            var buttons = new List<PopupButton>();

            var button = new PopupButton("Next");
            button.callback = delegate
            {
                MenuManager.Instance.ClosePopup();
                levelSelect = false;
                ConfirmChallenge();
            };
            buttons.Add(button);

            MenuManager.Instance.CreatePopup("Select Level To Challenge", "<< " + LevelManager.Instance.GetLevelFromIndex(currentLevelSelected).levelTitle + " >>",
                buttons);

            popupHasFocus = true;
            levelSelect = true;
        }

        /// <summary>
        /// First step of the flow for the highlighted friend. The popup offers to send a challenge,
        /// which continues to SelectLevelToChallenge, or to send a message through
        /// SendMessageToPlayer. Each choice closes this popup before opening the next one.
        /// </summary>
        public void IssueNewChallenge()
        {
            var buttons = new List<PopupButton>();

            var button = new PopupButton("Send Challenge");
            button.callback = delegate
            {
                MenuManager.Instance.ClosePopup();
                SelectLevelToChallenge();
            };
            buttons.Add(button);

            button = new PopupButton("Send Message");
            button.callback = delegate
            {
                MenuManager.Instance.ClosePopup();
                SendMessageToPlayer();
            };
            buttons.Add(button);

            MenuManager.Instance.CreatePopup(ProfileManager.Instance.friends[curFriendHighlighted].username, 
                                             "What would you like to do?", 
                                             buttons, 
                                             true);

            popupHasFocus = true;
        }

        /// <summary>
        /// Opens the mail composer addressed to a player. When mailIsHighlighted is true, the
        /// recipient is the sender of the highlighted mail. Otherwise it is the highlighted friend,
        /// and a missing list or invalid index returns without opening anything.
        /// </summary>
        public void SendMessageToPlayer()
        {
            string player = "";

            if (mailIsHighlighted)
            {
                player = ProfileManager.Instance.mailMessages[curFriendHighlighted].from;
            }
            else
            {
                if (ProfileManager.Instance.friends == null || curFriendHighlighted < 0 || curFriendHighlighted >= ProfileManager.Instance.friends.Count)
                    return;

                player = ProfileManager.Instance.friends[curFriendHighlighted].username;
            }

            Game1.mailUI.Initialize(true, player, false, "");
        }

        /// <summary>
        /// Answers the highlighted challenge, sending decision code 1 to accept and 2 to decline.
        /// The reply string is not inspected; the method relies on RePingServer to pick up the
        /// outcome.
        /// </summary>
        public void AcceptCurrentChallenge(bool accept)
        {
            Challenge curChallenge = ProfileManager.Instance.challenges[curFriendHighlighted];

            int dec = 2;
            if (accept)
                dec = 1;

            string guiPhpUrl = "loginName=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentProfileName());
            guiPhpUrl += "&password=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentPassword());
            guiPhpUrl += "&functionToCall=acceptChallenge";
            guiPhpUrl += "&param1=" + Uri.EscapeDataString(curChallenge.id.ToString());
            guiPhpUrl += "&param2=" + dec;

            string result = WebManager.Instance.HttpPost(guiPhpUrl, Game1.WEBSERVER + "misc.php");

            //rePing the server to update stuff
            Program.game.RePingServer();
        }

        /// <summary>
        /// Opens the highlighted mail and returns early for a missing list or an invalid index. The
        /// unread counter drops only when the message was still unread, so reopening it does not
        /// count twice. The message is marked read even when the composer is already visible, but
        /// then no viewer opens. A message with an empty body is marked read and nothing opens.
        /// </summary>
        private void MessageAction()
        {
            if (ProfileManager.Instance.mailMessages == null || curFriendHighlighted < 0 || curFriendHighlighted >= ProfileManager.Instance.mailMessages.Count)
                return;

            if (!ProfileManager.Instance.mailMessages[curFriendHighlighted].read)
                numUnreadMessages--;

            ProfileManager.Instance.mailMessages[curFriendHighlighted].read = true;

            if (Game1.mailUI.GetVisibility())
                return;

            if (ProfileManager.Instance.mailMessages[curFriendHighlighted].message != "")
            { 
                Game1.mailUI.Initialize(true, 
                                        ProfileManager.Instance.mailMessages[curFriendHighlighted].from,
                                        true,
                                        ProfileManager.Instance.mailMessages[curFriendHighlighted].message);
            }
        }

        /// <summary>
        /// Handles the confirm key. Without popup focus, it either submits the add-friend name or
        /// acts on the highlighted row: the friends view sends a message and the mail view opens
        /// the mail. While a popup has focus, it only checks whether MenuManager's popup has closed
        /// and, if so, releases focus. The first confirm after a popup closes therefore does
        /// nothing else.
        /// </summary>
        public void ConfirmPressed()
        {
            if (!popupHasFocus)
            {
                if (isAddingFriend)
                {
                    // The duplicate test compares usernames exactly, so a name that differs only
                    // in letter case counts as new.
                    bool canAdd = true;

                    if (ProfileManager.Instance.friends != null)
                    {
                        for (int i = 0; i < ProfileManager.Instance.friends.Count; i++)
                        {
                            if (ProfileManager.Instance.friends[i].username == addFriendInputBox.text)
                            {
                                canAdd = false;
                                break;
                            }
                        }
                    }

                    if (canAdd)
                    {
                        // The name goes out through Game1.ADD_FRIEND and FORCE_PING. The "Sent"
                        // notice appears at once and says nothing about whether the server
                        // accepted the name.
                        Game1.ADD_FRIEND = addFriendInputBox.text;
                        Game1.FORCE_PING = true;
                    }

                    CloseAddFriendPop();

                    // Both notices use the CreatePopup overload that takes 3000. This method does
                    // not set popupHasFocus, so list input stays available while they show.
                    if (!canAdd)
                        MenuManager.Instance.CreatePopup("User is already a friend", "User is already a friend", 3000);
                    else
                        MenuManager.Instance.CreatePopup("Sent", "Friend request sent", 3000);
                }
                else if (showingFriendsList)
                    SendMessageToPlayer();
                else
                    MessageAction();
            }
            else
            {
                if (MenuManager.Instance.GetPopup() == null)
                    popupHasFocus = false;
            }
        }

        /// <summary>
        /// Cancel closes the add-friend box first. Only when no box is open and no popup holds
        /// focus does it close the panel. It never clears popupHasFocus.
        /// </summary>
        public void CancelPressed()
        {
            if (isAddingFriend)
                CloseAddFriendPop();
            else if (!popupHasFocus)
                hasFocus = false;
        }

        /// <summary>
        /// Does nothing without a popup. With a popup open, Left either moves to the previous
        /// level, clamped at 0, and rewrites the popup text, or selects the previous button,
        /// clamped at 0.
        /// </summary>
        public void LeftPressed()
        {
            var popup = MenuManager.Instance.GetPopup();
            if (popup != null)
            {
                if (levelSelect)
                {
                    currentLevelSelected--;

                    if (currentLevelSelected < 0)
                    {
                        currentLevelSelected = 0;
                    }

                    MenuManager.Instance.GetPopup().msg = "<< " + LevelManager.Instance.GetLevelFromIndex(currentLevelSelected).levelTitle + " >>";
                }
                else
                {
                    popup.currentButton--;

                    if (popup.currentButton < 0)
                        popup.currentButton = 0;
                }
            }
        }

        /// <summary>
        /// Right mirrors Left. Levels are clamped to GetNumLevels() - 1 and buttons to the last
        /// index; with two buttons, currentButton stops at 1.
        /// </summary>
        public void RightPressed()
        {
            var popup = MenuManager.Instance.GetPopup();
            if (popup != null)
            {
                if (levelSelect)
                {
                    currentLevelSelected++;

                    if (currentLevelSelected >= LevelManager.Instance.GetNumLevels())
                    {
                        currentLevelSelected = LevelManager.Instance.GetNumLevels() - 1;
                    }

                    MenuManager.Instance.GetPopup().msg = "<< " + LevelManager.Instance.GetLevelFromIndex(currentLevelSelected).levelTitle + " >>";
                }
                else
                {
                    popup.currentButton++;

                    if (popup.currentButton >= popup.buttons.Count)
                        popup.currentButton = popup.buttons.Count - 1;
                }
            }
        }

        /// <summary>
        /// Moves the highlight up one row and stops at 0. It is blocked while a popup has focus or
        /// the mail composer is visible. Update scrolls the list afterwards if the row has left the
        /// view.
        /// </summary>
        public void UpPressed()
        {
            if (!popupHasFocus && !Game1.mailUI.GetVisibility())
            {
                curFriendHighlighted--;
                if (curFriendHighlighted < 0)
                    curFriendHighlighted = 0;
            }
        }

        /// <summary>
        /// Moves the highlight down, clamped to the active list. The friends view uses numFriends
        /// from the last Update. The mail view uses mailMessages, or the challenges array when
        /// mailIsHighlighted is false. With an empty list maxNum is 0, so the index becomes -1.
        /// </summary>
        public void DownPressed()
        {
            if (!popupHasFocus && !Game1.mailUI.GetVisibility())
            {
                curFriendHighlighted++;

                int maxNum = numFriends;

                if (!showingFriendsList)
                {
                    if (mailIsHighlighted)
                        maxNum = ProfileManager.Instance.mailMessages != null ? ProfileManager.Instance.mailMessages.Count : 0;
                    else
                        maxNum = ProfileManager.Instance.challenges.Length;
                }

                if (curFriendHighlighted >= maxNum)
                    curFriendHighlighted = maxNum - 1;
            }
        }

        /// <summary>
        /// Draws the background for the current view, then the counters on the bottom strip, then
        /// the list. The strip text sits at location.Y + 450 - 28, so at the collapsed Y of -416 it
        /// lands 6 pixels from the top of the screen and stays readable while the panel is hidden.
        /// </summary>
        public void Draw()
        {
            var spriteBatch = Program.game.SpriteBatch;

            int friendListLength = 0;

            int onlineFriendCount = 0;

            int numPendingFriends = 0;

            if (ProfileManager.Instance.friends != null)
            {
                friendListLength = ProfileManager.Instance.friends.Count;
                onlineFriendCount = ProfileManager.Instance.GetNumFriendsOnline();
                numPendingFriends = ProfileManager.Instance.GetNumPendingFriends();
            }

            Sprite hudBG;

            if (showingFriendsList)
                hudBG = MediaManager.Instance.ContentList[smallHudBGId].spriteContainer;
            else
                hudBG = MediaManager.Instance.ContentList[smallHudMailBGId].spriteContainer;

            hudBG.Draw(spriteBatch, location, Color.White, 0, Vector2.Zero, 1);

            // Shows online friends over total friends; 3 of 10 online shows "3/10".
            TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, (onlineFriendCount).ToString() + "/" + friendListLength.ToString(),
                                new Rectangle((int)location.X + 50, (int)location.Y + FRIENDS_LIST_HEIGHT - FRIENDS_LIST_SMALL_HEIGHT, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Left,
                                TextVerticalAlignment.Top, Color.White);

            // The pending-requests badge sits 30 pixels below the counters, so it also shows in
            // the collapsed strip.
            if (numPendingFriends > 0)
            {
                MediaManager.Instance.ContentList[requestsPending].spriteContainer.Draw(Program.game.SpriteBatch, new Vector2(location.X + 145, (int)location.Y + FRIENDS_LIST_HEIGHT - FRIENDS_LIST_SMALL_HEIGHT + 30), Color.White, 0, Vector2.Zero, 1);
            }

            // The unread count is rebuilt only when ProfileManager flags the mail as dirty, and
            // the flag is cleared here. Between rebuilds, MessageAction keeps the count current by
            // decrementing it.
            if (ProfileManager.Instance.mailMessagesDirty)
            {
                numUnreadMessages = 0;

                if (ProfileManager.Instance.mailMessages != null)
                {
                    for (int i = 0; i < ProfileManager.Instance.mailMessages.Count; i++)
                    {
                        if (!ProfileManager.Instance.mailMessages[i].read)
                            numUnreadMessages++;
                    }
                }

                ProfileManager.Instance.mailMessagesDirty = false;
            }

            TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, numUnreadMessages.ToString(),
                                new Rectangle((int)location.X - 24, (int)location.Y + FRIENDS_LIST_HEIGHT - FRIENDS_LIST_SMALL_HEIGHT, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Right,
                                TextVerticalAlignment.Top, Color.White);

            if (showingFriendsList)
            {
                DrawFriendsList();

                // The add-friend overlay is drawn at the screen origin after the list, so it
                // covers the panel. It appears only in the friends view.
                if (isAddingFriend)
                {
                    Sprite friendBGSprite = MediaManager.Instance.ContentList[addFriendBGIndex].spriteContainer;
                    friendBGSprite.Draw(spriteBatch, new Vector2(0, 0), Color.White, 0, Vector2.Zero, 1);

                    TextDrawer.DrawText(spriteBatch, Font.Arial12, "Enter friend's username", new Rectangle(550, 335, 200, 200),
                                        TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT_2);

                    addFriendInputBox.Draw(spriteBatch, Color.White, TextHorizontalAlignment.Left);
                }
            }
            else
            {
                DrawMessages();
            }
        }

        /// <summary>
        /// Draws the mail view. The scrollbar is moved to the panel's right edge every frame, so it
        /// stays attached while the panel slides.
        /// </summary>
        public void DrawMessages()
        {
            var spriteBatch = Program.game.SpriteBatch;

            Vector2 _friendsListPosition = friendsListPosition + location;

            if (scrollbar != null)
            {
                scrollbar.SetPosition(new Vector2(friendsListPosition.X + 502, friendsListPosition.Y + 62) + location);
                scrollbar.Draw();
            }

            // Collects the names of online friends so each mail row can show whether its sender is
            // online. Senders who are not on the friends list show as offline.
            List<string> onlineList = new List<string>();

            if (ProfileManager.Instance.friends != null)
            {
                for (int u = 0; u < ProfileManager.Instance.friends.Count; u++)
                {
                    if (ProfileManager.Instance.friends[u].online)
                        onlineList.Add(ProfileManager.Instance.friends[u].username);
                }
            }

            // Only mail rows can be highlighted here. When the challenge list is active, the
            // highlight is set to -1 so no row matches.
            int highlightedFriend = curFriendHighlighted;

            if (highlightedFriend != -1 && !mailIsHighlighted)
                highlightedFriend = -1;

            if (ProfileManager.Instance.mailMessages != null)
            {
                int drawPos = 0;

                int textOffset = 18;

                int draggerOffset = 0;
                int scrollHeight = 0;

                if (scrollbar != null)
                {
                    draggerOffset = scrollbar.scrollbarPositionSectionOffset;
                    scrollHeight = scrollbar.height;
                }

                Vector2 _msgListPosition = new Vector2(friendsListPosition.X, friendsListPosition.Y + 64 - draggerOffset) + location;

                // Rows run from NUM_MESSAGES_VISIBLE * curMessagePage up to the message count and
                // stop before index 49. The same window as in Update, from -3 to height - 26,
                // decides which rows are drawn.
                for (int r = NUM_MESSAGES_VISIBLE * curMessagePage; r < ProfileManager.Instance.mailMessages.Count && r < NUM_MESSAGES_VISIBLE - 1; r++)
                {
                    var height = 29;
                    var position = new Vector2(_msgListPosition.X, _msgListPosition.Y + r * height);

                    if (-draggerOffset + height * r < -3 || -draggerOffset + height * r > scrollHeight - height + 3)
                        continue;

                    MailMessage curMsg = ProfileManager.Instance.mailMessages[r];

                    // A highlighted row gets a translucent bar at 23 percent opacity. The text
                    // colour has full alpha in both cases.
                    Color textColor = new Color(Game1.RHYTHM_BLUE_LIGHT, 1.0f);

                    if (r == highlightedFriend)
                    {
                        MediaManager.Instance.ContentList[highlightBarId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 30, (int)position.Y - 3),
                                                                                               new Color(Color.White, .23f), 0, Vector2.Zero, 1);

                        textColor = new Color(textColor, 1.0f);
                    }

                    string str = curMsg.message;
                    
                    // Long bodies are cut to 25 characters plus "...", so a 40-character message
                    // becomes 28 characters.
                    if (str.Length > 25)
                    {
                        str = str.Remove(25, str.Length - 25);
                        str += "...";
                    }

                    TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, str, new Rectangle((int)position.X + 43, (int)position.Y, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Center,
                                        TextVerticalAlignment.Top, textColor);

                    // Unread messages get the mail icon, placed to the left of the timestamp.
                    if (!curMsg.read)
                        MediaManager.Instance.ContentList[mailIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + FRIENDS_LIST_WIDTH - 85, (int)position.Y + 3),
                                                            Color.White, 0, Vector2.Zero, 1);

                    TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, curMsg.timeStamp, new Rectangle((int)position.X + FRIENDS_LIST_WIDTH - 65, (int)position.Y, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Left,
                                        TextVerticalAlignment.Top, textColor);

                    //get player status icon (online/offline)
                    string curUname = curMsg.from;

                    if (onlineList.Contains(curUname))
                    {
                        MediaManager.Instance.ContentList[onlineIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 35, (int)position.Y + 1),
                                                            Color.White, 0, Vector2.Zero, 1);
                    }
                    else
                    {
                        MediaManager.Instance.ContentList[offlineIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 35, (int)position.Y + 1),
                                                            Color.White, 0, Vector2.Zero, 1);
                    }

                    TextDrawer.DrawText(spriteBatch, Font.Arial12, curMsg.from, new Rectangle((int)position.X + 55, (int)position.Y, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Left,
                                        TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT_2);

                    MediaManager.Instance.ContentList[seperatorId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 100, (int)position.Y - 6),
                                                           new Color(Color.White, 0.5f), 0, Vector2.Zero, 1);

                    drawPos++;
                }
            }
        }

        /// <summary>
        /// Draws the friends view: the scrollbar, the add and remove buttons, then one row per
        /// friend inside the visible window. The buttons are repositioned here every frame on the
        /// panel's top row, so their hit areas follow the slide, and Update uses these positions on
        /// the next frame.
        /// </summary>
        public void DrawFriendsList()
        {
            var spriteBatch = Program.game.SpriteBatch;

            if (scrollbar != null)
            {
                scrollbar.SetPosition(new Vector2(friendsListPosition.X + 502, friendsListPosition.Y + 62) + location);
                scrollbar.Draw();
            }

            int friendListLength = 0;

            int onlineFriendCount = 0;

            if (ProfileManager.Instance.friends != null)
            {
                friendListLength = ProfileManager.Instance.friends.Count;
                onlineFriendCount = ProfileManager.Instance.GetNumFriendsOnline();
            }

            int draggerOffset = 0;
            int scrollHeight = 0;

            if (scrollbar != null)
            {
                draggerOffset = scrollbar.scrollbarPositionSectionOffset;
                scrollHeight = scrollbar.height;
            }

            // Origin for the rows. Drawing offsets each row 58 to 65 pixels below it, while
            // Update's click rows start at 58.
            Vector2 _friendsListPosition = new Vector2(friendsListPosition.X, friendsListPosition.Y - draggerOffset) + location;

            addFriendBtn.position = new Vector2(location.X + 34, location.Y + 25);
            addFriendBtn.Draw(spriteBatch);

            removeFriendBtn.position = new Vector2(location.X + 424, location.Y + 25);
            removeFriendBtn.Draw(spriteBatch);

            //go through our list and if we need to draw them, do so
            for (int i = 0; i < friendListLength; i++)
            {
                Color textColor = Game1.RHYTHM_BLUE_LIGHT;

                var height = 29;
                var position = new Vector2(_friendsListPosition.X, _friendsListPosition.Y + i * height);

                // Same visibility window as in Update.
                if (-draggerOffset + height * i < -3 || -draggerOffset + height * i > scrollHeight - height + 3)
                    continue;

                if (i == curFriendHighlighted)
                {
                    MediaManager.Instance.ContentList[highlightBarId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 30, (int)position.Y + 62),
                                                                                           new Color(Color.White, .23f), 0, Vector2.Zero, 1);
                }

                // Pending incoming requests show check and cross icons. Each icon goes from 60
                // percent to full opacity while hovered, and clicks on them are handled here
                // rather than in Update.
                if (ProfileManager.Instance.friends[i].isPending)
                {
                    MediaManager.Instance.ContentList[offlineIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 35, (int)position.Y + 65),
                                        Color.White, 0, Vector2.Zero, 1);

                    TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, "Accept friend request?", new Rectangle((int)position.X - 65, (int)position.Y + 64, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Right,
                                        TextVerticalAlignment.Top, textColor);

                    //confirm friend request
                    Color makeChallIconColor = new Color(Color.White, .6f);

                    if (Helper.SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                        new Rectangle((int)position.X + 455, (int)position.Y + 69, 15, 15)))
                    {
                        if (Game1.MOUSE_LEFT_JUST_CLICKED)
                        {
                            // Accepting sends the requester's name through ADD_FRIEND with a
                            // forced ping. It then marks the entry confirmed and offline locally,
                            // with a placeholder status line.
                            Game1.ADD_FRIEND = ProfileManager.Instance.friends[i].username;
                            Game1.FORCE_PING = true;

                            ProfileManager.Instance.friends[i].isPending = false;
                            ProfileManager.Instance.friends[i].lastOnline = "Saving to friends list...";
                            ProfileManager.Instance.friends[i].confirmedFriend = true;
                            ProfileManager.Instance.friends[i].online = false;
                        }

                        makeChallIconColor = Color.White;
                    }

                    MediaManager.Instance.ContentList[ChallengeScreen.checkMarkImageIndex].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 455, (int)position.Y + 65), makeChallIconColor, 0, Vector2.Zero, 1);

                    //reject friend request
                    makeChallIconColor = new Color(Color.White, .6f);

                    if (Helper.SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                        new Rectangle((int)position.X + 475, (int)position.Y + 69, 15, 15)))
                    {
                        if (Game1.MOUSE_LEFT_JUST_CLICKED)
                        {
                            // Rejecting removes an entry from the list being iterated, so the loop
                            // stops at once rather than reading shifted indexes with the old
                            // length.
                            RemoveFriend(i);

                            break;
                        }

                        makeChallIconColor = Color.White;
                    }

                    MediaManager.Instance.ContentList[ChallengeScreen.xMarkImageIndex].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 475, (int)position.Y + 65), makeChallIconColor, 0, Vector2.Zero, 1);
                }
                else
                {
                    // A non-pending row shows one of three states: a sent request not yet
                    // confirmed, an online friend, or an offline friend with their lastOnline
                    // text.
                    if (!ProfileManager.Instance.friends[i].confirmedFriend)
                    {
                        MediaManager.Instance.ContentList[offlineIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 35, (int)position.Y + 65),
                                        Color.White, 0, Vector2.Zero, 1);

                        TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, "Awaiting Friend Response", new Rectangle((int)position.X - 20, (int)position.Y + 64, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Right,
                                            TextVerticalAlignment.Top, textColor);
                    }
                    else if (ProfileManager.Instance.friends[i].online)
                    {
                        MediaManager.Instance.ContentList[onlineIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 35, (int)position.Y + 65),
                                                            Color.White, 0, Vector2.Zero, 1);

                        TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, "ONLINE", new Rectangle((int)position.X - 20, (int)position.Y + 64, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Right,
                                            TextVerticalAlignment.Top, textColor);
                    }
                    else
                    {
                        MediaManager.Instance.ContentList[offlineIconId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 35, (int)position.Y + 65),
                                                            Color.White, 0, Vector2.Zero, 1);

                        TextDrawer.DrawText(spriteBatch, Font.VerySmallFont, ProfileManager.Instance.friends[i].lastOnline, new Rectangle((int)position.X - 20, (int)position.Y + 64, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Right,
                                            TextVerticalAlignment.Top, textColor);
                    }
                }

                // The username and separator are drawn on every visible row, pending or not.
                TextDrawer.DrawText(spriteBatch, Font.Arial12, ProfileManager.Instance.friends[i].username, new Rectangle((int)position.X + 55, (int)position.Y + 64, FRIENDS_LIST_WIDTH, 200), TextHorizontalAlignment.Left,
                                    TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT_2);

                MediaManager.Instance.ContentList[seperatorId].spriteContainer.Draw(spriteBatch, new Vector2((int)position.X + 100, (int)position.Y + 58),
                                                           new Color(Color.White, 0.5f), 0, Vector2.Zero, 1);
            }
        }
    }
}
