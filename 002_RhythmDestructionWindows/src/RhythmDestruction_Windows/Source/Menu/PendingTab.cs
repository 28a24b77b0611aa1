using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// The Pending tab of the challenge screen: open challenges the player issued in the upper
    /// list, challenges sent to the player in the lower one, and the details of the selected one.
    /// A received challenge can be accepted or declined, and an accepted one played.
    /// </summary>
    public class PendingTab
    {
        public int activePositionOffset = 0;
        public int receivedPositionOffset = 0;
        public List<Challenge> activeChallenges;
        public List<Challenge> receivedChallenges;
        public Scrollbar activeListScrollbar;
        public Scrollbar receivedListScrollbar;

        /// <summary>
        /// One index over both lists: the active rows first, then the received ones.
        /// </summary>
        public int curChallengeIndex;

        private int bgIndex;
        SelectableButton acceptButton;
        SelectableButton declineButton;
        SelectableButton playButton;

        // List layout, shared by Update and Draw so clicks land on the rows drawn.
        private const int LIST_X = 78;
        private const int ACTIVE_LIST_Y = 185;
        private const int RECEIVED_LIST_Y = 440;
        private const int ROW_HEIGHT = 18;
        private const int ROW_WIDTH = 423;

        /// <summary>
        /// Rebuilds both lists from the profile's challenges in their stored order. Only issued
        /// and accepted challenges are open; the player's own go to activeChallenges, the rest to
        /// receivedChallenges. A null array leaves both lists empty.
        /// </summary>
        public void OnScreenLoad()
        {
            activeChallenges = new List<Challenge>();
            receivedChallenges = new List<Challenge>();
            if (ProfileManager.Instance.challenges != null)
            {
                for (int i = 0; i < ProfileManager.Instance.challenges.Length; i++)
                {
                    Challenge c = ProfileManager.Instance.challenges[i];
                    if (c.currentStatus != Challenge.Status.CHALLENGE_ISSUED && c.currentStatus != Challenge.Status.CHALLENGE_ACCEPTED)
                    {
                        continue;
                    }

                    if (c.challenger == ProfileManager.Instance.GetCurrentProfileName())
                    {
                        activeChallenges.Add(c);
                    }
                    else
                    {
                        receivedChallenges.Add(c);
                    }
                }
            }

            // The lists may have shrunk since the last load.
            if (curChallengeIndex >= activeChallenges.Count + receivedChallenges.Count)
            {
                curChallengeIndex = Math.Max(0, activeChallenges.Count + receivedChallenges.Count - 1);
            }
        }

        public void LoadContent()
        {
            bgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Pending\\pendingBG", 1, 1, 1, 1);
            acceptButton = new SelectableButton(new Vector2(553, 556), 123, 30);
            acceptButton.LoadContent("MenuItems\\challengeScreen\\Pending\\accept", "MenuItems\\challengeScreen\\Pending\\acceptHilight");
            declineButton = new SelectableButton(new Vector2(675, 556), 123, 30);
            declineButton.LoadContent("MenuItems\\challengeScreen\\Pending\\decline", "MenuItems\\challengeScreen\\Pending\\declineHilight");
            playButton = new SelectableButton(new Vector2(553, 589), 248, 45);
            playButton.LoadContent("MenuItems\\challengeScreen\\Pending\\playBtn", "MenuItems\\challengeScreen\\Pending\\playBtnHilight");
        }

        /// <summary>
        /// Handles the lists and the buttons of the selected challenge. A/Enter or the button
        /// accepts a received challenge or plays an accepted one; X/Space or the button declines.
        /// Call once per frame.
        /// </summary>
        public void Update()
        {
            // Input is ignored while the mail window is open.
            if (Game1.mailUI.GetVisibility())
            {
                return;
            }

            activeListScrollbar.Update();
            receivedListScrollbar.Update();

            int total = activeChallenges.Count + receivedChallenges.Count;
            if (GameEngine.Instance.IsUpPressed(true))
            {
                if (curChallengeIndex > 0)
                {
                    curChallengeIndex--;
                }
            }
            else if (GameEngine.Instance.IsDownPressed(true))
            {
                if (curChallengeIndex < total - 1)
                {
                    curChallengeIndex++;
                }
            }

            UpdateList(activeChallenges, activeListScrollbar, activePositionOffset, ACTIVE_LIST_Y, 0);
            UpdateList(receivedChallenges, receivedListScrollbar, receivedPositionOffset, RECEIVED_LIST_Y, activeChallenges.Count);

            Challenge c = GetSelectedChallenge();
            if (c == null)
            {
                return;
            }

            if (CanAnswer(c))
            {
                if (acceptButton.Update() || GameEngine.Instance.IsAPressed(true))
                {
                    AnswerChallenge(c, true);
                }
                else if (declineButton.Update() || GameEngine.Instance.IsXPressed(true))
                {
                    AnswerChallenge(c, false);
                }
            }
            else if (CanPlay(c))
            {
                if (playButton.Update() || GameEngine.Instance.IsAPressed(true))
                {
                    PlayChallenge(c);
                }
            }
        }

        /// <summary>
        /// Scrolls one list toward the selected row while it is off screen, as CompletedTab does,
        /// and selects a visible row on a click. firstIndex is the list's first row in
        /// curChallengeIndex.
        /// </summary>
        private void UpdateList(List<Challenge> list, Scrollbar scrollbar, int positionOffset, int top, int firstIndex)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int rowY = -positionOffset + ROW_HEIGHT * i;
                if (rowY < -3 || rowY > scrollbar.height - ROW_HEIGHT + 3)
                {
                    if (firstIndex + i == curChallengeIndex && !scrollbar.draggingHandle)
                    {
                        scrollbar.ScrollContent(rowY < -3 ? -2.62f : 2.62f);
                    }
                }
                else if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle(LIST_X, top + rowY, ROW_WIDTH, ROW_HEIGHT)))
                {
                    curChallengeIndex = firstIndex + i;
                    break;
                }
            }
        }

        private Challenge GetSelectedChallenge()
        {
            if (curChallengeIndex >= 0 && curChallengeIndex < activeChallenges.Count)
            {
                return activeChallenges[curChallengeIndex];
            }
            if (curChallengeIndex >= activeChallenges.Count && curChallengeIndex < activeChallenges.Count + receivedChallenges.Count)
            {
                return receivedChallenges[curChallengeIndex - activeChallenges.Count];
            }
            return null;
        }

        /// <summary>
        /// The player's own score on the challenge; below zero until it has been played.
        /// </summary>
        private int GetMyScore(Challenge c)
        {
            if (c.opponent == ProfileManager.Instance.GetCurrentProfileName())
            {
                return c.opponentScorePoints;
            }
            return c.challengerScorePoints;
        }

        /// <summary>
        /// Only a challenge sent to the player and not yet accepted can be answered.
        /// </summary>
        private bool CanAnswer(Challenge c)
        {
            return c.currentStatus == Challenge.Status.CHALLENGE_ISSUED && c.challenger != ProfileManager.Instance.GetCurrentProfileName();
        }

        /// <summary>
        /// The same test Game1 uses to count the challenges waiting on the player: accepted, and
        /// the player's score not yet in (-100 and -999 are recorded results).
        /// </summary>
        private bool CanPlay(Challenge c)
        {
            int myScore = GetMyScore(c);
            return c.currentStatus == Challenge.Status.CHALLENGE_ACCEPTED && myScore < 0 && myScore != -100 && myScore != -999;
        }

        /// <summary>
        /// Sends 1 to accept or 2 to decline, as FriendsOnlineHud.AcceptCurrentChallenge does, then
        /// re-pings so the lists reload from the server.
        /// </summary>
        public void AnswerChallenge(Challenge c, bool accept)
        {
            int dec = 2;
            if (accept)
                dec = 1;

            string post = "loginName=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentProfileName());
            post += "&password=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentPassword());
            post += "&functionToCall=acceptChallenge";
            post += "&param1=" + Uri.EscapeDataString(c.id.ToString());
            post += "&param2=" + dec;

            WebManager.Instance.HttpPost(post, Game1.WEBSERVER + "misc.php");

            //rePing the server to update stuff
            Program.game.RePingServer();
        }

        /// <summary>
        /// Makes the challenge the current one and goes to the versus screen, which loads and starts
        /// its level; the results screen then sends the score for it.
        /// </summary>
        private void PlayChallenge(Challenge c)
        {
            ProfileManager.Instance.CurrentChallenge = Array.IndexOf(ProfileManager.Instance.challenges, c);
            if (ProfileManager.Instance.CurrentChallenge == -1)
            {
                return;
            }
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.CHALLENGE_VS_SCREEN_ID);
        }

        private string GetStatusText(Challenge c)
        {
            if (CanAnswer(c))
            {
                return "NEW";
            }
            if (c.currentStatus == Challenge.Status.CHALLENGE_ISSUED)
            {
                return "WAITING";
            }
            if (CanPlay(c))
            {
                return "PLAY";
            }
            return "PLAYED";
        }

        /// <summary>
        /// Draws the background, both lists, the selected challenge's details and its buttons.
        /// </summary>
        public void Draw()
        {
            SpriteBatch sb = Program.game.SpriteBatch;
            Sprite spriteContainer = MediaManager.Instance.ContentList[bgIndex].spriteContainer;
            spriteContainer.Draw(sb, new Vector2(32, 32), Color.White, 0, Vector2.Zero, 1);

            activeListScrollbar.Draw();
            receivedListScrollbar.Draw();

            TextDrawer.DrawText(sb, Font.VerySmallFont, "CHALLENGES SENT", new Rectangle(LIST_X, ACTIVE_LIST_Y - 20, ROW_WIDTH, 20), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "CHALLENGES RECEIVED", new Rectangle(LIST_X, RECEIVED_LIST_Y - 20, ROW_WIDTH, 20), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

            DrawList(sb, activeChallenges, activeListScrollbar, activePositionOffset, ACTIVE_LIST_Y, 0);
            DrawList(sb, receivedChallenges, receivedListScrollbar, receivedPositionOffset, RECEIVED_LIST_Y, activeChallenges.Count);

            DrawChallengeDetails(sb);
        }

        /// <summary>
        /// Each row shows the other player, the level and the state; rows outside the list area
        /// are skipped with the same test as UpdateList.
        /// </summary>
        private void DrawList(SpriteBatch sb, List<Challenge> list, Scrollbar scrollbar, int positionOffset, int top, int firstIndex)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int rowY = -positionOffset + ROW_HEIGHT * i;
                if (rowY < -3 || rowY > scrollbar.height - ROW_HEIGHT + 3)
                {
                    continue;
                }

                if (firstIndex + i == curChallengeIndex)
                {
                    Sprite hilight = MediaManager.Instance.ContentList[ChallengeScreen.selectionHighlight].spriteContainer;
                    hilight.DrawWholeImageToDestinationRect(sb, new Rectangle(LIST_X - 3, top + rowY, ROW_WIDTH, 17), new Color(Color.White, (byte)(50)));
                }

                Challenge c = list[i];
                string other = c.challenger == ProfileManager.Instance.GetCurrentProfileName() ? c.opponent : c.challenger;
                string songName = LevelManager.Instance.GetFullLevelNameFromShort(c.songName);
                Color statusColor = (CanAnswer(c) || CanPlay(c)) ? Game1.RHYTHM_GREEN : Game1.RHYTHM_GRAY;

                TextDrawer.DrawText(sb, Font.VerySmallFont, other, new Rectangle(LIST_X, top + rowY, ROW_WIDTH, 20), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, songName, new Rectangle(LIST_X + 108, top + rowY, 250, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, GetStatusText(c), new Rectangle(LIST_X + 342, top + rowY, 80, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, statusColor);
            }
        }

        /// <summary>
        /// The details panel and buttons for the selected challenge, laid out like CompletedTab's
        /// report. Nothing is drawn with no selection or an unknown level.
        /// </summary>
        private void DrawChallengeDetails(SpriteBatch sb)
        {
            Challenge c = GetSelectedChallenge();
            if (c == null)
            {
                return;
            }

            LevelObj challengedLevel = LevelManager.Instance.GetLevelFromIndex(LevelManager.Instance.GetLevelIndexFromName(c.songName));
            if (challengedLevel == null)
            {
                return;
            }

            Vector2 pos = new Vector2(640, 165);
            int height = 18;

            TextDrawer.DrawText(sb, Font.VerySmallFont, challengedLevel.levelTitle, new Rectangle((int)pos.X, (int)pos.Y, 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            Sprite fullStar = MediaManager.Instance.ContentList[Game1.starImageIndex].spriteContainer;
            Sprite halfStar = MediaManager.Instance.ContentList[Game1.halfStarImageIndex].spriteContainer;
            int offset = 0;
            int diff = Int32.Parse(challengedLevel.levelDifficulty);
            for (int i = 0; i < diff / 2; i++)
            {
                fullStar.DrawWholeImage(sb, new Vector2(774 + offset, pos.Y + 20));
                offset -= 19;
            }
            if (diff % 2 == 1)
            {
                halfStar.DrawWholeImage(sb, new Vector2(774 + offset, pos.Y + 20));
            }

            string other = c.challenger == ProfileManager.Instance.GetCurrentProfileName() ? c.opponent : c.challenger;

            TextDrawer.DrawText(sb, Font.VerySmallFont, Challenge.challengeTypes[(int)c.goalType], new Rectangle((int)pos.X, (int)pos.Y + (height * 2), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.expireTimer, new Rectangle((int)pos.X, (int)pos.Y + (height * 3), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, GetStatusText(c), new Rectangle((int)pos.X, (int)pos.Y + (height * 4), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, other, new Rectangle((int)pos.X, (int)pos.Y + (height * 6), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsTotalCP, new Rectangle((int)pos.X, (int)pos.Y + (height * 7), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsLBRank, new Rectangle((int)pos.X, (int)pos.Y + (height * 8), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsLevel, new Rectangle((int)pos.X, (int)pos.Y + (height * 9), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsRecord, new Rectangle((int)pos.X, (int)pos.Y + (height * 10), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsHeadToHead, new Rectangle((int)pos.X, (int)pos.Y + (height * 11), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.message, new Rectangle((int)pos.X - 80, (int)pos.Y + (height * 15) + 2, 225, 20), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            if (CanAnswer(c))
            {
                acceptButton.Draw();
                declineButton.Draw();
                GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button, acceptButton.position + new Vector2(5, 3), 0.5f);
                GameEngine.Instance.DrawButtonIcon(GameEngine.X_Button, declineButton.position + new Vector2(5, 3), 0.5f);
            }
            else if (CanPlay(c))
            {
                playButton.Draw();
                GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button, playButton.position + new Vector2(20, 9), 0.5f);
            }
        }
    }
}
