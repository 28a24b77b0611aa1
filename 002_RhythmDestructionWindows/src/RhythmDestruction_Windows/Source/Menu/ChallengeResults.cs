/*
 * Shows a popup with the result of one finished challenge, then animates the player's
 * challenge-point total toward its new value. LoadContent registers the popup images with
 * MediaManager and keeps their indices. Initlialize then takes a Challenge, locks input, queues
 * the network pings that mark it viewed and fetch the opponent's rank, and unlocks achievements.
 * Update runs a fade driven by alpha: in, then hold, then out once Escape is pressed. When the
 * fade-out ends it hands control to MenuManager for the next result popup. Draw renders every
 * element using the same alpha, so the whole panel fades as one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using System;

namespace RhythmDestruction_Windows.Source.Menu {
	public class ChallengeResults {
		/// <summary>
		/// Fade factor shared by every draw call. Initlialize starts it at -2 and Update steps it
		/// by 0.075, so the fade-in takes 40 updates ((1 - (-2)) / 0.075) before the panel holds at
		/// 1.
		/// </summary>
		private float alpha = 1f;

		private int bgIndex;

		private bool exiting = false;

		private bool isInitialized;

		/// <summary>
		/// Blocks the Escape check in Update while true. MarkAsViewed sets it, and nothing in this
		/// class clears it, so closing depends on outside code resetting it.
		/// </summary>
		public static bool inputLocked = false;

		private Challenge curChallenge;

		private int vsImageIndex;

		private int seperatorIndex;

		private int cpImageIndex;

		private int resultLabelIndex;

		private int cpAdjustLabelIndex;

		private int headerImageIndex;

		/// <summary>
		/// The CP value the counter starts from. It is the profile's points minus the amount still
		/// to be tallied.
		/// </summary>
		private int currentCP = 0;

		/// <summary>
		/// The CP value the counter eases toward: currentCP plus this challenge's CP for the local
		/// player.
		/// </summary>
		private int finalCP = 0;

		private SimpleEase cpCounter;

		private int closeImageIndex;

		private int yourScoreImageIndex;

		private int theirScoreImageIndex;

		private int stageImageIndex;

		/// <summary>
		/// Text shown as the opponent's rank. Initlialize empties it before requesting the rank, so
		/// the label stays blank until the field is filled. It is public and static so it can be
		/// set from outside.
		/// </summary>
		public static string opponentRank;

		/// <summary>
		/// Opacity of the animated CP total. It only starts rising once alpha has reached 1.
		/// </summary>
		private float cpFadeIn = 0f;

		/// <summary>
		/// Points already included in the profile's challengePoints that this popup should animate
		/// in. For example, 1200 points with 50 still to tally gives a starting value of 1150.
		/// </summary>
		public static int TOTAL_CP_TO_TALLY = 0;

		private string levelName = "";

		public bool IsInitialized {
			get {
				return isInitialized;
			}
		}

		public ChallengeResults() {
		}

		/// <summary>
		/// Must run before Draw, because Draw reads MediaManager.ContentList by these indices. It
		/// also clears isInitialized, so the popup counts as inactive until Initlialize is called.
		/// </summary>
		public void LoadContent() {
			isInitialized = false;

			bgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/challengepopupBG", 1, 1, 1, 1f);
			resultLabelIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/result", 1, 1, 1, 1f);
			cpAdjustLabelIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/cpadjustment", 1, 1, 1, 1f);
			headerImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/titles", 1, 1, 1, 1f);
			vsImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/vs", 1, 1, 1, 1f);
			cpImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/cp", 1, 1, 1, 1f);
			seperatorIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/div", 1, 1, 1, 1f);
			closeImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/close", 1, 1, 1, 1f);

			yourScoreImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/yourScore", 1, 1, 1, 1f);
			theirScoreImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/theirScore", 1, 1, 1, 1f);
			stageImageIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems/challengeResults/stage", 1, 1, 1, 1f);
		}

		/// <summary>
		/// Resets the fade, exit and counter state so one instance can show several challenges in
		/// turn. The order matters: curChallenge must be set before MarkAsViewed and
		/// GetOpponentRank, because both read it.
		/// </summary>
		public void Initlialize(Challenge challenge) {
			Game1.INPUT_LOCKED = true;

			alpha = -2f;
			curChallenge = challenge;
			MarkAsViewed();
			isInitialized = true;
			exiting = false;
			// For example, with 1200 points, TOTAL_CP_TO_TALLY of 50 and challengerCP of 30, the
			// counter runs from 1150 to 1180.
			currentCP = ProfileManager.Instance.challengePoints - TOTAL_CP_TO_TALLY;

			// The local player is either the challenger or the opponent, and each branch reads
			// that side's CP and scores. A score of -1 marks a side that never played. A win
			// against such a player unlocks the idle-opponent achievement.
			if(challenge.challenger == ProfileManager.Instance.GetCurrentProfileName()) {
				finalCP = currentCP + challenge.challengerCP;
				if(challenge.opponentScore == -1 && challenge.challengerScore >= 0) {
					AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.WIN_CHALLENGE_AGAINST_IDLE_OPPONENT);
				}
				if(challenge.opponent.ToLower() == "sample_rival_a" || challenge.opponent.ToLower() == "sample_rival_b") {
					if(challenge.winner == challenge.challenger) {
						AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.BETTER_THAN_RUU);
					}
				}
			}
			else {
				finalCP = currentCP + challenge.opponentCP;
				if(challenge.challengerScore == -1 && challenge.opponentScore >= 0) {
					AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.WIN_CHALLENGE_AGAINST_IDLE_OPPONENT);
				}
				if(challenge.challenger.ToLower() == "sample_rival_a" || challenge.challenger.ToLower() == "sample_rival_b") {
					if(challenge.winner == challenge.opponent) {
						AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.BETTER_THAN_RUU);
					}
				}
			}

			// int.Parse throws if vsLevel is not a whole number. For a player at level 25 facing
			// level 15, the difference is 10, which unlocks the ten-levels-lower achievement.
			// Facing level 30 gives 5 the other way, which unlocks the five-levels-higher one.
			int curChallengeLevel = int.Parse(challenge.vsLevel);
			if(challenge.winner == ProfileManager.Instance.GetCurrentProfileName()) {
				if(ProfileManager.Instance.challengeLevel - curChallengeLevel >= 10) {
					AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.WIN_A_CHALLENGE_AGAINST_PLAYERS_10_LEVELS_LOWER);
				}
				if(curChallengeLevel - ProfileManager.Instance.challengeLevel >= 5) {
					AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.DEFEAT_OPPONENT_5_LEVELS_HIGHER);
				}
			}

			opponentRank = "";
			GetOpponentRank();
			cpCounter = null;
			cpFadeIn = 0f;

			LevelObj lev = LevelManager.Instance.GetLevelFromSongShortName(curChallenge.songName);
			if(lev != null) {
				levelName = lev.levelTitle;
			}
		}

		/// <summary>
		/// Call once per frame. The fade, the counter start and the Escape check all advance here
		/// by fixed per-call steps.
		/// </summary>
		public void Update() {
			if(exiting) {
				// Starting from 1, alpha drops below 0 after 14 calls (1 - 14 × 0.075 = -0.05). At
				// that point input is released and the next result popup is requested.
				alpha -= 0.075f;
				if(alpha < 0) {
					Game1.INPUT_LOCKED = false;
					MenuManager.Instance.GoToNextChallengeResutsPop();
					isInitialized = false;
				}
			}
			else {
				// Float steps from -2 do not land exactly on 1, so the else branch pins alpha to
				// exactly 1. The Escape check below relies on that exact comparison.
				if(alpha < 1f) {
					alpha += 0.075f;
				}
				else {
					alpha = 1f;
					cpFadeIn += 0.075f;

					// The counter is created only once the panel is fully visible, so the CP tally
					// starts after the fade-in. Initlialize sets it back to null for each
					// challenge.
					if(cpCounter == null) {
						cpCounter = new SimpleEase();
						cpCounter.Start(currentCP, finalCP, 1000f);
					}
				}
			}

			if(cpCounter != null) {
				cpCounter.Update();
			}

			// Escape is accepted only at full opacity, which ignores it during both fades.
			if(!inputLocked && alpha == 1f && Input.KeyboardEscapeJustPressed) {
				exiting = true;
			}
		}

		/// <summary>
		/// Draws nothing until Initlialize has set a challenge. Names always appear challenger on
		/// the left and opponent on the right. Rank, level and the "your/their score" labels swap
		/// sides so the local player's values sit under their own name.
		/// </summary>
		public void Draw() {
			if(curChallenge != null) {
				Image container = MediaManager.Instance.ContentList[bgIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), Vector2.Zero, new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				container = MediaManager.Instance.ContentList[headerImageIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(455, 290), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				container = MediaManager.Instance.ContentList[vsImageIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(598, 242), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				if(curChallenge.challenger == ProfileManager.Instance.GetCurrentProfileName()) {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, ProfileManager.Instance.challengeRank.ToString(), new Rectangle(332, 304, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, ProfileManager.Instance.challengeLevel.ToString(), new Rectangle(332, 340, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));

					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, opponentRank, new Rectangle(627, 304, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, curChallenge.vsLevel, new Rectangle(627, 340, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));

					container = MediaManager.Instance.ContentList[theirScoreImageIndex];
					container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(758, 448), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

					container = MediaManager.Instance.ContentList[yourScoreImageIndex];
					container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(390, 448), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);
				}
				else {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, opponentRank, new Rectangle(332, 304, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, curChallenge.vsLevel, new Rectangle(332, 340, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));

					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, ProfileManager.Instance.challengeRank.ToString(), new Rectangle(627, 304, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, ProfileManager.Instance.challengeLevel.ToString(), new Rectangle(627, 340, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));

					container = MediaManager.Instance.ContentList[theirScoreImageIndex];
					container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(390, 448), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

					container = MediaManager.Instance.ContentList[yourScoreImageIndex];
					container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(762, 448), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);
				}

				TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "( " + curChallenge.vsWins + "W - " + curChallenge.vsLosses + "L )", new Rectangle(475, 310, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
				TextDrawer.DrawText(Program.game.SpriteBatch, Font.ArialBlack14, curChallenge.challenger, new Rectangle(325, 240, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Color.White, alpha));
				TextDrawer.DrawText(Program.game.SpriteBatch, Font.ArialBlack14, curChallenge.opponent, new Rectangle(640, 240, 300, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Color.White, alpha));

				container = MediaManager.Instance.ContentList[stageImageIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(390, 375), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				container = MediaManager.Instance.ContentList[resultLabelIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(390, 395), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				container = MediaManager.Instance.ContentList[cpAdjustLabelIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(390, 415), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				container = MediaManager.Instance.ContentList[seperatorIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(420, 365), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(420, 436), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);

				// The winner string is uppercased before the special values are checked, but those
				// checks compare the raw, case-sensitive field: "" means the opponent has not
				// played, and "both lose" and "Tie" get their own wording.
				string winner = curChallenge.winner.ToUpper() + " WON";
				if(curChallenge.winner == "") {
					winner = "WAITING ON OPPONENT";
				}
				else if(curChallenge.winner == "both lose") {
					winner = "BOTH FORFEIT";
				}
				else if(curChallenge.winner == "Tie") {
					winner = "TIE";
				}

				TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, levelName, new Rectangle(572, 371, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
				TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, winner, new Rectangle(572, 392, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));

				int resultCP = 0;
				if(curChallenge.challenger == ProfileManager.Instance.GetCurrentProfileName()) {
					resultCP = curChallenge.challengerCP;
				}
				else {
					resultCP = curChallenge.opponentCP;
				}

				// A positive result is drawn green with an explicit plus, a negative one gray (the
				// number carries its own minus), and zero as a white dash.
				if(resultCP > 0) {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "+" + resultCP, new Rectangle(545, 411, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_GREEN, alpha));
				}
				else if(resultCP < 0) {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "" + resultCP, new Rectangle(545, 411, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_GRAY, alpha));
				}
				else {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "-", new Rectangle(545, 411, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Color.White, alpha));
				}
				TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "CP", new Rectangle(572, 411, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));

				// Either value at -1 or below means that side has no score, so "N/A" is shown.
				// Otherwise the format "{0:#,###0}" groups thousands and always keeps one digit,
				// so 12345 gives "12,345" and 0 gives "0".
				if(curChallenge.challengerScorePoints <= -1 || curChallenge.challengerScore <= -1) {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "N/A", new Rectangle(392, 463, 300, 200), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
				}
				else {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, string.Format("{0:#,###0}", curChallenge.challengerScorePoints) + " (" + curChallenge.challengerScore + "%)", new Rectangle(392, 463, 300, 200), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
				}

				if(curChallenge.opponentScore <= -1 || curChallenge.opponentScorePoints <= -1) {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, "N/A", new Rectangle(572, 463, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
				}
				else {
					TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12, string.Format("{0:#,###0}", curChallenge.opponentScorePoints) + " (" + curChallenge.opponentScore + "%)", new Rectangle(572, 463, 300, 200), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, new Color(Game1.RHYTHM_BLUE, alpha));
				}

				if(cpCounter != null) {
					// Uses the smaller of cpFadeIn and alpha, so the tally fades in on its own but
					// still fades out with the panel on exit.
					float fadeIn = cpFadeIn < alpha ? cpFadeIn : alpha;
					string cpStr = string.Format("{0:#,###0}", (int)cpCounter.CurrentValue);
					Game1.hudScoreFont.ALIGNMENT = 1;
					Game1.hudScoreFont.DrawString(528, 455, new Color(Color.White, fadeIn), cpStr);
					int strLength = Game1.hudScoreFont.MeasureString(cpStr);
					container = MediaManager.Instance.ContentList[cpImageIndex];
					// The CP label is placed after the drawn number using integer division. For a
					// string 100 pixels wide it lands at x = 538 + 50 + 85 = 673.
					container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(538 + strLength / 2 + 85, 460), new Color(Color.White, fadeIn), 0f, Vector2.Zero, 1f);
				}

				container = MediaManager.Instance.ContentList[closeImageIndex];
				container.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), new Vector2(583, 516), new Color(Color.White, alpha), 0f, Vector2.Zero, 1f);
			}
		}

		/// <summary>
		/// Names the other player in Game1.USER_FOR_RANK and raises flags asking Game1 to ping for
		/// that player's rank. The answer is not read here.
		/// </summary>
		private void GetOpponentRank() {
			if(curChallenge.challenger == ProfileManager.Instance.GetCurrentProfileName()) {
				Game1.USER_FOR_RANK = curChallenge.opponent;
			}
			else {
				Game1.USER_FOR_RANK = curChallenge.challenger;
			}
			Game1.PING_GET_CHALLENGE_RANK = true;
			Game1.FORCE_PING = true;
		}

		/// <summary>
		/// Sets the static inputLocked and queues a forced ping that reports this challenge's id as
		/// viewed.
		/// </summary>
		private void MarkAsViewed() {
			inputLocked = true;
			Game1.CHALLENGED_VIEWED = curChallenge.id;
			Game1.PING_SET_CHALLENGE_RESULT_VIEWED = true;
			Game1.FORCE_PING = true;
		}
	}
}
