/*
 * Shows the player's finished challenges as a scrollable list, with a detailed report for the
 * selected one, and turns keys and mouse clicks into selection, add-friend, send-message and
 * rematch actions. OnScreenLoad filters the profile's challenges down to completed ones and
 * LoadContent fetches the images and the rematch button; Update and Draw then run every frame
 * against that list. Update and the draw methods share curChallengeIndex, challengesPositionOffset
 * and the same row geometry (x 78, top y 185, 18 px rows, 423 px wide), so hit tests and
 * visibility checks line up with what is drawn. Actions leave this class through static fields on
 * Game1 and ChallengeScreen, not through return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using NAudio;
using NAudio.Midi;
using NAudio.Wave;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class CompletedTab
    {
        /// <summary>
        /// Vertical scroll of the list in pixels; row i sits at screen y 185 -
        /// challengesPositionOffset + 18 * i, so an offset of 36 moves row 2 up to y 185.
        /// </summary>
        public int challengesPositionOffset = 0;
        /// <summary>
        /// Index into MediaManager.ContentList for the panel background, filled by LoadContent and
        /// used by DrawCompletedChallenges.
        /// </summary>
        private int bgIndex;
        /// <summary>
        /// ContentList index of the separator image that DrawCompletedChallenges moves onto the
        /// report row matching the selected challenge's goal type.
        /// </summary>
        public int goalTypeHighlightIndex;
        /// <summary>
        /// Completed challenges in the same order as ProfileManager's array; rebuilt from scratch
        /// by each OnScreenLoad call.
        /// </summary>
        public List<Challenge> completedChallenges;
        /// <summary>
        /// Its height sets the visible window for the rows, and its draggingHandle flag decides
        /// whether an off-screen selection scrolls the list or is pulled back into view; Update and
        /// Draw use it without a null check, so it has to be assigned before either runs.
        /// </summary>
        public Scrollbar challengeListScrollbar;
        /// <summary>
        /// Selected row; the keyboard keeps it within 0..Count-1, and both the list highlight and
        /// the report panels read the challenge at this index.
        /// </summary>
        public int curChallengeIndex;

        /// <summary>
        /// Used as a ContentList index to draw the translucent bar behind the selected row.
        /// </summary>
        public int selectionHilight;
        /// <summary>
        /// Created and loaded in LoadContent at (553, 589); Update polls it for clicks and
        /// DrawChallengeReport draws it.
        /// </summary>
        SelectableButton rematchButton;

        /// <summary>
        /// Rebuilds the list on every screen load so challenges that became complete since the last
        /// visit show up; curChallengeIndex is left as it was.
        /// </summary>
        public void OnScreenLoad()
        {
            completedChallenges = new List<Challenge>();
            // With no challenge array on the profile, the list simply stays empty and the draw
            // methods show no rows or report.
            if (ProfileManager.Instance.challenges != null)
            {
                for (int i = 0; i < ProfileManager.Instance.challenges.Length; i++)
                {
                    Challenge c = ProfileManager.Instance.challenges[i];
                    // Only CHALLENGE_COMPLETE entries are kept; pending or other statuses belong
                    // to other tabs.
                    if (c.currentStatus == Challenge.Status.CHALLENGE_COMPLETE)
                    {
                        completedChallenges.Add(c);

                    }
                }
            }
        }

        /// <summary>
        /// Loads the background and separator images and keeps their ContentList indices, then
        /// builds the 248x45 rematch button with its normal and highlighted textures; this has to
        /// run before the first Draw.
        /// </summary>
        public void LoadContent()
        {
            bgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Completed\\completedBG", 1, 1, 1, 1);
            goalTypeHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Completed\\breakdownSeperator", 1, 1, 1, 1);
            rematchButton = new SelectableButton(new Vector2(553, 589), 248, 45);
            rematchButton.LoadContent("MenuItems\\challengeScreen\\Completed\\rematchBtn", "MenuItems\\challengeScreen\\Completed\\rematchBtnHilight");
        }

        public void Update()
        {
            // While the mail window is open, all list, button and keyboard handling is skipped so
            // input goes only to the mail UI.
            if (Game1.mailUI.GetVisibility())
            {
                return;
            }

            // Same origin as itemPos in DrawCompletedChallenges; the click rectangles below depend
            // on these two staying identical.
            Vector2 pos = new Vector2(78, 185 - challengesPositionOffset);
            int w = 423;
            int curHeight = 18;

            //check scroll bars
            challengeListScrollbar.Update();

            //check for select
            if (GameEngine.Instance.IsUpPressed(true))
            {
                // Up and Down move one row per press and clamp at the first and last row instead
                // of wrapping.
                if (curChallengeIndex > 0)
                {
                    curChallengeIndex--;
                }
            }
            else if (GameEngine.Instance.IsDownPressed(true))
            {
                if (curChallengeIndex < completedChallenges.Count - 1)
                {
                    curChallengeIndex++;
                }
            }

            // Each row is checked against the visible window: a row is in view when its offset
            // from the list top, -challengesPositionOffset + 18 * i, is between -3 and scrollbar
            // height - 15. Example: height 200 and offset 36 put row 1 at -18 (hidden) and row 2
            // at 0 (visible).
            for (int i = 0; i < completedChallenges.Count; i++)
            {
                if (-challengesPositionOffset + curHeight * i < -3 || -challengesPositionOffset + curHeight * i > challengeListScrollbar.height - curHeight + 3)
                {
                    // An off-screen row only matters if it is the selected one, which happens
                    // right after Up/Down moves past the visible edge.
                    if (i == curChallengeIndex)
                    {
                        if (-challengesPositionOffset + curHeight * i < -3)
                        {
                            // When the user is not dragging the handle, the list is nudged a fixed
                            // step per frame toward the selection, so it keeps scrolling over
                            // several frames until the row is back in view.
                            if (!challengeListScrollbar.draggingHandle)
                            {
                                challengeListScrollbar.ScrollContent(-2.62f);
                            }
                            else
                            {
                                // While the handle is being dragged the scroll position wins: the
                                // selection steps down one row per frame instead, following the
                                // visible window.
                                curChallengeIndex++;
                            }
                        }
                        else if (-challengesPositionOffset + curHeight * i > challengeListScrollbar.height - curHeight + 3)
                        {
                            // Same rule for a selection below the window: scroll down unless
                            // dragging, in which case the selection moves up.
                            if (!challengeListScrollbar.draggingHandle)
                            {
                                challengeListScrollbar.ScrollContent(2.62f);
                            }
                            else
                            {
                                curChallengeIndex--;
                            }
                        }
                    }
                }
                else
                {
                    // Clicks are only tested on visible rows, using the same 18 px row rectangles
                    // as the drawing; the first hit selects that row and ends the loop.
                    if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)pos.X, (int)pos.Y + (i * curHeight), w, curHeight)))
                    {
                        curChallengeIndex = i;
                        break;
                    }
                }
            }

            //add friend or send message
            Vector2 replayButtonPos = new Vector2(640, 165);
            // The add-friend rectangle is offset from the report origin (640, 165); it reacts only
            // while Game1.ADD_FRIEND is empty, so once a name is queued there further clicks fall
            // through to the send-message check.
            if (Game1.ADD_FRIEND == "" && Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)replayButtonPos.X - 90, (int)replayButtonPos.Y + 391, 123, 30)))
            {
                // Guards the index because curChallengeIndex is not reset when the list is rebuilt
                // and could point past a shorter list.
                if (curChallengeIndex >= 0 && curChallengeIndex < completedChallenges.Count)
                {
                    //add friend
                    string opponent = ProfileManager.Instance.GetCurrentProfileName() == completedChallenges[curChallengeIndex].challenger ? completedChallenges[curChallengeIndex].opponent : completedChallenges[curChallengeIndex].challenger;

                    // Already-friends opponents are ignored; otherwise the name is handed to Game1
                    // via ADD_FRIEND and FORCE_PING, and a local Friend entry is added.
                    if (!ProfileManager.Instance.GetAreFriends(opponent))
                    {
                        Game1.ADD_FRIEND = opponent;
                        Game1.FORCE_PING = true;

                        // The new entry starts with confirmedFriend and isPending both false and
                        // carries only the username.
                        Friend readFriend = new Friend();
                        readFriend.confirmedFriend = false;
                        readFriend.isPending = false;
                        readFriend.username = opponent;

                        ProfileManager.Instance.friends.Add(readFriend);
                    }
                }
            }
            else if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)replayButtonPos.X + 35, (int)replayButtonPos.Y + 391, 123, 30)) && curChallengeIndex >= 0 && curChallengeIndex < completedChallenges.Count)
            {
                //send message
                string opponent = ProfileManager.Instance.GetCurrentProfileName() == completedChallenges[curChallengeIndex].challenger ? completedChallenges[curChallengeIndex].opponent : completedChallenges[curChallengeIndex].challenger;
                // Opens the mail window addressed to the other player; from the next frame Update
                // returns early because the mail UI is visible.
                Game1.mailUI.Initialize(true, opponent, false, "");
            }

            // The rematch button or the X button both trigger a rematch, but only with a valid
            // selection.
            if ((rematchButton.Update() || GameEngine.Instance.IsXPressed(true)) && curChallengeIndex >= 0 && curChallengeIndex < completedChallenges.Count)
            {
                // Nothing is started here: ChallengeScreen is told to reload and which user to
                // rematch, and acts on these static fields itself.
                ChallengeScreen.reloadPage = true;
                ChallengeScreen.rematchUser = ProfileManager.Instance.GetCurrentProfileName() == completedChallenges[curChallengeIndex].challenger ? completedChallenges[curChallengeIndex].opponent : completedChallenges[curChallengeIndex].challenger;
            }
        }

        /// <summary>
        /// Draws the background, scrollbar, visible list rows and the left-hand breakdown report
        /// comparing your numbers with your opponent's for the selected challenge.
        /// </summary>
        public void DrawCompletedChallenges()
        {
            SpriteBatch sb = Program.game.SpriteBatch;
            Sprite spriteContainer = MediaManager.Instance.ContentList[bgIndex].spriteContainer;
            spriteContainer.Draw(sb, new Vector2(32, 32), Color.White, 0, Vector2.Zero, 1);

            challengeListScrollbar.Draw();

            Vector2 itemPos = new Vector2(78, 185 - challengesPositionOffset);
            int winLoss = 151;
            int challenger = 278;
            int curTime = 342;
            int curHeight = 18;
            int w = 423;
            int h2 = 20;

            for (int i = 0; i < completedChallenges.Count; i++)
            {
                // Same visibility test as Update, so hidden rows are neither drawn nor clickable.
                if (-challengesPositionOffset + curHeight * i < -3 || -challengesPositionOffset + curHeight * i > challengeListScrollbar.height - curHeight + 3)
                {
                    continue;
                }

                if (curChallengeIndex == i)
                {
                    //draw hilight
                    spriteContainer = MediaManager.Instance.ContentList[selectionHilight].spriteContainer;
                    // Highlight bar is 17 px tall and drawn 3 px left of the row text at alpha 50,
                    // so the row text stays readable on top of it.
                    spriteContainer.DrawWholeImageToDestinationRect(sb, new Rectangle((int)itemPos.X - 3, (int)itemPos.Y + (curChallengeIndex * curHeight), w, 17), new Color(Color.White, (byte)(50)));
                }

                Challenge c = completedChallenges[i];
                string opponent;

                // Result label: "WIN" when the winner field equals the current profile name, "TIE"
                // when it is the literal "Tie", otherwise "LOSS"; colour is green only for a win,
                // so ties are grey.
                string winLossStr = c.winner == ProfileManager.Instance.GetCurrentProfileName() ? "WIN" : "LOSS";
                if (c.winner == "Tie")
                {
                    winLossStr = "TIE";
                }

                Color winLossColor = c.winner == ProfileManager.Instance.GetCurrentProfileName() ? Game1.RHYTHM_GREEN : Game1.RHYTHM_GRAY;

                // The change in CP is taken from your own side and appended with an explicit sign
                // for non-negative values, e.g. 12 gives "WIN(+12)", -5 gives "LOSS(-5)" and a tie
                // with 0 gives "TIE(+0)".
                if (c.opponent == ProfileManager.Instance.GetCurrentProfileName())
                {
                    opponent = c.challenger;
                    winLossStr += c.opponentCP >= 0 ? "(+" + c.opponentCP + ")" : "(" + c.opponentCP + ")";
                }
                else
                {
                    opponent = c.opponent;
                    winLossStr += c.challengerCP >= 0 ? "(+" + c.challengerCP + ")" : "(" + c.challengerCP + ")";
                }

                // The challenge stores a short song name; the list shows the full level name
                // looked up from it.
                string songName = LevelManager.Instance.GetFullLevelNameFromShort(c.songName);

                // Four columns per row: opponent at x 78, result at +151, right-aligned song name
                // ending at +358, and right-aligned completion time in an 80 px box at +342.
                TextDrawer.DrawText(sb, Font.VerySmallFont, opponent, new Rectangle((int)itemPos.X, (int)itemPos.Y + (i * curHeight), w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, winLossStr, new Rectangle((int)itemPos.X + winLoss, (int)itemPos.Y + (i * curHeight), w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, winLossColor);
                TextDrawer.DrawText(sb, Font.VerySmallFont, songName, new Rectangle((int)itemPos.X + challenger - 170, (int)itemPos.Y + (i * curHeight), 250, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, c.completedTimestamp, new Rectangle((int)itemPos.X + curTime, (int)itemPos.Y + (i * curHeight), 80, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            }

            // Breakdown rows step down by 20 px from y 456: Points at 476, Percent at 496, Hyper
            // Section at 516, Bonus Orbs at 536 and Deaths at 556.
            Vector2 reportPos = new Vector2(79, 456);
            int vsHeight = 20;
            int you = (int)reportPos.Y + vsHeight;
            int oppo = you + vsHeight;
            int goals = oppo + vsHeight;
            int ar = goals + vsHeight;
            int dt = ar + vsHeight;

            int youX = 157;
            int oppoX = 302;

            // Needs a selection and at least one challenge; unlike DrawChallengeReport it does not
            // check the upper bound of curChallengeIndex.
            if (curChallengeIndex >= 0 && completedChallenges.Count > 0)
            {
                Challenge cc = completedChallenges[curChallengeIndex];

                string winnerStr = cc.winner;
                // The stored winner text "both lose" is shown as "No Winner"; any other value,
                // including a player name or "Tie", is shown as stored.
                if (winnerStr == "both lose")
                {
                    winnerStr = "No Winner";
                }


                // All stats are read into "your" and "oppo" locals according to which side you
                // played, so the drawing and comparisons below need no further branching.
                int yourPoints = 0;
                float yourScore = 0;
                float yourAfScore = 0;
                int yourBonusOrbs = 0;
                int yourDeaths = 0;
                int yourAllAroundScore = 0;

                int oppoPoints = 0;
                float oppoScore = 0;
                float oppoAfScore = 0;
                int oppoBonusOrbs = 0;
                int oppoDeaths = 0;
                int oppoAllAroundScore = 0;

                if (cc.opponent == ProfileManager.Instance.GetCurrentProfileName()) //i'm the opponent
                {
                    yourPoints = cc.opponentScorePoints;
                    yourScore = cc.opponentScore;
                    yourAfScore = cc.opponentAFScore;
                    yourBonusOrbs = cc.opponentPickups;
                    yourDeaths = cc.opponentDeaths;
                    yourAllAroundScore = cc.opponentAllAroundScore;

                    oppoPoints = cc.challengerScorePoints;
                    oppoScore = cc.challengerScore;
                    oppoAfScore = cc.challengerAFScore;
                    oppoBonusOrbs = cc.challengerPickups;
                    oppoDeaths = cc.challengerDeaths;
                    oppoAllAroundScore = cc.challengerAllAroundScore;
                }
                else //i'm the challenger
                {
                    yourPoints = cc.challengerScorePoints;
                    yourScore = cc.challengerScore;
                    yourAfScore = cc.challengerAFScore;
                    yourBonusOrbs = cc.challengerPickups;
                    yourDeaths = cc.challengerDeaths;
                    yourAllAroundScore = cc.challengerAllAroundScore;

                    oppoPoints = cc.opponentScorePoints;
                    oppoScore = cc.opponentScore;
                    oppoAfScore = cc.opponentAFScore;
                    oppoBonusOrbs = cc.opponentPickups;
                    oppoDeaths = cc.opponentDeaths;
                    oppoAllAroundScore = cc.opponentAllAroundScore;
                }

                //highlight the goal type row
                spriteContainer = MediaManager.Instance.ContentList[goalTypeHighlightIndex].spriteContainer;
                int goalYOffset = 0;
                // Moves the separator onto the row of the goal type: PERCENT puts it at y 493 near
                // the Percent row, POINTS at 474 near the Points row, and any other goal type
                // leaves it at the report top, 456.
                switch (cc.goalType)
                {
                    case ChallengeGoalType.PERCENT:
                        goalYOffset = 37;
                        break;
                    case ChallengeGoalType.POINTS:
                        goalYOffset = 18;
                        break;
                }

                spriteContainer.DrawWholeImage(sb, new Vector2(reportPos.X, reportPos.Y + goalYOffset));

                //draw text
                TextDrawer.DrawText(sb, Font.VerySmallFont, "Points", new Rectangle((int)reportPos.X, you, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, "Percent", new Rectangle((int)reportPos.X, oppo, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, "Hyper Section", new Rectangle((int)reportPos.X, goals, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, "Bonus Orbs", new Rectangle((int)reportPos.X, ar, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, "Deaths", new Rectangle((int)reportPos.X, dt, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

                // Negative points on either side stop drawing here, so the labels show but values,
                // winner, CP and the check/x marks are all left out.
                if (yourPoints < 0 || oppoPoints < 0)
                {
                    return;
                }

                // Points are formatted with thousands separators ("{0:#,0}", e.g. 12345 as
                // 12,345); the other values use plain ToString.
                TextDrawer.DrawText(sb, Font.VerySmallFont, string.Format("{0:#,0}", yourPoints), new Rectangle((int)reportPos.X + youX, you, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                TextDrawer.DrawText(sb, Font.VerySmallFont, yourScore.ToString(), new Rectangle((int)reportPos.X + youX, oppo, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                TextDrawer.DrawText(sb, Font.VerySmallFont, yourAfScore.ToString(), new Rectangle((int)reportPos.X + youX, goals, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                TextDrawer.DrawText(sb, Font.VerySmallFont, yourBonusOrbs.ToString(), new Rectangle((int)reportPos.X + youX, ar, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                TextDrawer.DrawText(sb, Font.VerySmallFont, yourDeaths.ToString(), new Rectangle((int)reportPos.X + youX, dt, w, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

                // Your values are left-aligned at +157 in white; the opponent's are right-aligned
                // in an 80 px box at +302 in blue.
                TextDrawer.DrawText(sb, Font.VerySmallFont, string.Format("{0:#,0}", oppoPoints), new Rectangle((int)reportPos.X + oppoX, you, 80, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, oppoScore.ToString(), new Rectangle((int)reportPos.X + oppoX, oppo, 80, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, oppoAfScore.ToString(), new Rectangle((int)reportPos.X + oppoX, goals, 80, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, oppoBonusOrbs.ToString(), new Rectangle((int)reportPos.X + oppoX, ar, 80, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
                TextDrawer.DrawText(sb, Font.VerySmallFont, oppoDeaths.ToString(), new Rectangle((int)reportPos.X + oppoX, dt, 80, h2), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

                // Winner name and your CP change sit below the report at fixed screen y 600 and
                // 618.
                TextDrawer.DrawText(sb, Font.VerySmallFont, winnerStr, new Rectangle((int)reportPos.X + youX, 600, 150, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

                string cp2 = "";
                // Green only when you are the winner, grey for losses and ties alike.
                Color cptextcolor = cc.winner == ProfileManager.Instance.GetCurrentProfileName() ? Game1.RHYTHM_GREEN : Game1.RHYTHM_GRAY;

                // Same sign rule as the list rows: non-negative values get a "+", negatives keep
                // their own minus.
                if (cc.opponent == ProfileManager.Instance.GetCurrentProfileName()) //im the opponent
                {
                    if (cc.opponentCP >= 0)
                    {
                        cp2 = "+" + cc.opponentCP;
                    }
                    else
                    {
                        cp2 = "" + cc.opponentCP;
                    }
                }
                else
                {
                    if (cc.challengerCP >= 0)
                    {
                        cp2 = "+" + cc.challengerCP;
                    }
                    else
                    {
                        cp2 = "" + cc.challengerCP;
                    }
                }

                TextDrawer.DrawText(sb, Font.VerySmallFont, cp2, new Rectangle((int)reportPos.X + youX, 618, 150, h2), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, cptextcolor);

                // The check and x images are shared with ChallengeScreen through its static
                // ContentList indices.
                Sprite checkMark = MediaManager.Instance.ContentList[ChallengeScreen.checkMarkImageIndex].spriteContainer;
                Sprite xMark = MediaManager.Instance.ContentList[ChallengeScreen.xMarkImageIndex].spriteContainer;

                //draw the checkmarks and x's
                if (yourPoints > oppoPoints) //check
                {
                    checkMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, you), Color.White);
                }
                else if (yourPoints < oppoPoints) //x
                {
                    xMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, you), Color.White);
                }
                else
                {
                    //does not draw for tie
                }

                if (yourScore > oppoScore)
                {
                    checkMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, oppo), Color.White);
                }
                else if (yourScore < oppoScore)
                {
                    xMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, oppo), Color.White);
                }
                else
                {
                    //does not draw for tie
                }

                if (yourAfScore > oppoAfScore)
                {
                    checkMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, goals), Color.White);
                }
                else if (yourAfScore < oppoAfScore)
                {
                    xMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, goals), Color.White);
                }
                else
                {
                    //does not draw for tie
                }

                if (yourBonusOrbs > oppoBonusOrbs)
                {
                    checkMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, ar), Color.White);
                }
                else if (yourBonusOrbs < oppoBonusOrbs)
                {
                    xMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, ar), Color.White);
                }
                else
                {
                    //does not draw for tie
                }

                // Deaths are compared the other way round: fewer deaths than your opponent earns
                // the check.
                if (yourDeaths < oppoDeaths)
                {
                    checkMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, dt), Color.White);
                }
                else if (yourDeaths > oppoDeaths)
                {
                    xMark.DrawWholeImage(sb, new Vector2(reportPos.X + 395, dt), Color.White);
                }
                else
                {
                    //does not draw for tie
                }
            }
        }

        /// <summary>
        /// Draws the right-hand summary column for the selected challenge plus the add-friend,
        /// send-message and rematch buttons, all anchored at (640, 165).
        /// </summary>
        public void DrawChallengeReport()
        {
            SpriteBatch sb = Program.game.SpriteBatch;
            // With no completed challenges nothing is drawn, not even the buttons, so Update's
            // button checks have no visible target.
            if (completedChallenges.Count == 0)
            {
                return;
            }

            Challenge c = completedChallenges[curChallengeIndex];

            Vector2 pos = new Vector2(640, 165);
            int height = 18;

            // Resolves the short song name to a level object; if it is not found the method
            // returns before any text or buttons are drawn.
            LevelObj challengedLevel = LevelManager.Instance.GetLevelFromIndex(LevelManager.Instance.GetLevelIndexFromName(c.songName));

            if (challengedLevel == null)
            {
                return;
            }

            TextDrawer.DrawText(sb, Font.VerySmallFont, challengedLevel.levelTitle, new Rectangle((int)pos.X, (int)pos.Y, 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            Sprite fullStar = MediaManager.Instance.ContentList[Game1.starImageIndex].spriteContainer;
            Sprite halfStar = MediaManager.Instance.ContentList[Game1.halfStarImageIndex].spriteContainer;
            int offset = 0;

            // Difficulty is parsed from a string into half-star steps; Int32.Parse throws on
            // non-numeric text.
            int diff = Int32.Parse(challengedLevel.levelDifficulty);
            // Draws diff / 2 full stars from x 774 leftwards, 19 px apart, then a half star at the
            // next slot when diff is odd. Example: diff 7 gives full stars at 774, 755, 736 and a
            // half star at 717.
            for (int i = 0; i < diff / 2; i++) //draw all full stars
            {
                fullStar.DrawWholeImage(sb, new Vector2(774 + offset, pos.Y + 20));
                offset -= 19;
            }

            if (diff % 2 == 1)
            {
                halfStar.DrawWholeImage(sb, new Vector2(774 + offset, pos.Y + 20));
            }

            // Goal type text comes from the challengeTypes array indexed by the enum's integer
            // value, so the array order has to match the enum.
            string chal = Challenge.challengeTypes[(int)c.goalType];

            TextDrawer.DrawText(sb, Font.VerySmallFont, chal, new Rectangle((int)pos.X, (int)pos.Y + (height * 2), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.completedTimestamp, new Rectangle((int)pos.X, (int)pos.Y + (height * 3), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            // The status line is always "Complete" since this list holds only completed
            // challenges.
            TextDrawer.DrawText(sb, Font.VerySmallFont, "Complete", new Rectangle((int)pos.X, (int)pos.Y + (height * 4), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            string opponent;

            if (c.opponent == ProfileManager.Instance.GetCurrentProfileName())
            {
                opponent = c.challenger;
            }
            else
            {
                opponent = c.opponent;
            }

            // Rows 6 to 13 are spaced 18 px apart; the vs* fields are drawn as already-formatted
            // strings from the challenge.
            TextDrawer.DrawText(sb, Font.VerySmallFont, opponent, new Rectangle((int)pos.X, (int)pos.Y + (height * 6), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsTotalCP, new Rectangle((int)pos.X, (int)pos.Y + (height * 7), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsLBRank, new Rectangle((int)pos.X, (int)pos.Y + (height * 8), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsLevel, new Rectangle((int)pos.X, (int)pos.Y + (height * 9), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsRecord, new Rectangle((int)pos.X, (int)pos.Y + (height * 10), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsHeadToHead, new Rectangle((int)pos.X, (int)pos.Y + (height * 11), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            // The last line shows your stored high score for this song from the profile, next to
            // the personal best recorded on the challenge.
            LevelStatsObj stats = ProfileManager.Instance.GetLevelInfo(c.songName);
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.vsPersonalBestPoints + " (" + c.vsPersonalBestPercent + "%)", new Rectangle((int)pos.X, (int)pos.Y + (height * 12), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, stats.highScorePoints.ToString() + " (" + stats.highScore.ToString() + "%)", new Rectangle((int)pos.X, (int)pos.Y + (height * 13), 150, 20), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            // The challenge message is shifted 80 px left and drawn 225 px wide, two rows below
            // the stats.
            TextDrawer.DrawText(sb, Font.VerySmallFont, c.message, new Rectangle((int)pos.X - 80, (int)pos.Y + (height * 15) + 2, 225, 20), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            Sprite addFriendsBtn; //Add Friends Button
            // Already-friends shows the normal add-friend image tinted grey at alpha 150;
            // otherwise hovering swaps in the highlight image.
            if (ProfileManager.Instance.GetAreFriends(opponent))
            {
                addFriendsBtn = MediaManager.Instance.ContentList[ChallengeScreen.addFriendImageIndex].spriteContainer;
                addFriendsBtn.DrawWholeImage(sb, new Vector2(pos.X - 87, pos.Y + 391), new Color(Color.Gray, (byte)150));
            }
            else if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)pos.X - 87, (int)pos.Y + 391, 123, 30)))
            {
                addFriendsBtn = MediaManager.Instance.ContentList[ChallengeScreen.addFriendHighlightImageIndex].spriteContainer;
                addFriendsBtn.DrawWholeImage(sb, new Vector2(pos.X - 87, pos.Y + 391));
            }
            else
            {
                addFriendsBtn = MediaManager.Instance.ContentList[ChallengeScreen.addFriendImageIndex].spriteContainer;
                addFriendsBtn.DrawWholeImage(sb, new Vector2(pos.X - 87, pos.Y + 391));
            }

            Sprite sendMessageBtn; //Send Message Button
            // Send-message uses the same 123x30 rectangle that Update tests for clicks; it is
            // highlighted on hover.
            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)pos.X + 35, (int)pos.Y + 391, 123, 30)))
            {
                sendMessageBtn = MediaManager.Instance.ContentList[ChallengeScreen.sendMessageHighlightImageIndex].spriteContainer;
                sendMessageBtn.DrawWholeImage(sb, new Vector2(pos.X + 35, pos.Y + 391));
            }
            else
            {
                sendMessageBtn = MediaManager.Instance.ContentList[ChallengeScreen.sendMessageImageIndex].spriteContainer;
                sendMessageBtn.DrawWholeImage(sb, new Vector2(pos.X + 35, pos.Y + 391));
            }

            rematchButton.Draw();
            // The X-button icon over the rematch button matches the IsXPressed shortcut in Update.
            GameEngine.Instance.DrawButtonIcon(GameEngine.X_Button, rematchButton.position + new Vector2(20, 9), 0.5f);
        }

        /// <summary>
        /// The list and breakdown are drawn first, then the right-hand report; an early return in
        /// either method skips only the rest of that method.
        /// </summary>
        public void Draw()
        {
            DrawCompletedChallenges();
            DrawChallengeReport();
        }
    }
}
