/*
 * Draws the in-game heads-up display through one shared instance. LoadContent registers every HUD
 * image with MediaManager and keeps the returned indices. Init resets the per-song animation
 * state, and Update advances the eased score and boss-bar positions and turns boss mode on and off
 * from the song's boss sections. Draw, DrawWarning and DrawHyperResults then render each frame
 * from that state. Other code triggers effects through ShowGrade, ShowBonusPoints, AnimateScore
 * and TurnOnDeathOverlay, which only set timers and alphas that later draw calls fade, scaled by
 * GameEngine.GetSpeedOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Menu;

namespace RhythmDestruction_Windows.Source.UI
{
    /// <summary>
    /// Holds only per-frame presentation state; the values it shows are read from RhythmEngine,
    /// GameEngine and MapManager on every call.
    /// </summary>
    class Hud
    {
        private const int SCORE_X = 30;
        private const int MULTIPLIER_X = 295;
        private const int LIVES_X = 445;
        private const int PICKUPS_X = 545;
        private const int COMBO_X = 545;
        private const int GRADE_X = 725;
        private const int SPRINT_X = 635;

        /// <summary>
        /// Created eagerly when the class is first used; with the constructor private, Instance is
        /// the only way to reach it.
        /// </summary>
        private static readonly Hud mInstance = new Hud();

        /// <summary>
        /// Each sprite field holds an index into MediaManager.Instance.ContentList as returned by
        /// LoadImage, and stays 0 until LoadContent has run.
        /// </summary>
        int percentSpriteIndex;
        int hugBGSpriteIndex;
        int scoreSpriteIndex;
        int livesSpriteIndex;
        int multiplierSpriteIndex;
        int pickupsSpriteIndex;
        int comboSpriteIndex;
        int boostSpriteIndex;
        int lifeSpriteIndex;
        int lifeSpaceSpriteIndex;
        int multiplier1xIndex;
        int multiplier2xIndex;
        int multiplier3xIndex;
        int multiplier4xIndex;
        int multiplier4_2xIndex;
        int multiplier6xIndex;
        int multiplier8xIndex;
        int boostEmpty;
        int boostFull;
        int phenomenalIndex;
        int acceptableIndex;
        int poorIndex;
        int atrociousIndex;
        /// <summary>
        /// curGrade picks the badge in DrawGrades (1 to 4, with -1 meaning none), and gradeShown is
        /// the Environment.TickCount at which ShowGrade was called.
        /// </summary>
        int curGrade;
        int gradeShown = 0;
        float gradeAlpha = 0f;
        int warningGraphic1;
        int warningGraphic2;
        int resultsGraphic1;
        int resultsGraphic2;
        int bossFrameGraphic;
        int bossEnergyFill;
        int bossEnergyFlash;
        int hudTest;

        /// <summary>
        /// Starting this far in the past puts the elapsed time, for any non-negative TickCount,
        /// beyond the 2400 ms popup window, so no bonus popup draws before the first
        /// ShowBonusPoints.
        /// </summary>
        int bonusPointsTimer = -99999;
        /// <summary>
        /// Bounce state for the bonus popup: bounceAmount climbs by bounceChange per frame unit up
        /// to bounceLimit, falls back to 0, and each landing halves both the speed and the limit.
        /// </summary>
        float bounceLimit = 20;
        float bounceAmount = 0;
        float bounceChange = 3;
        int bonusPointsAmount = 0;
        float bonusPointsAlpha = 1f;
        Vector2 bonusPointsPosition;
        /// <summary>
        /// Eases the displayed score toward RhythmEngine's real score so the number rolls instead
        /// of jumping.
        /// </summary>
        SimpleEase displayScore;

        /// <summary>
        /// The value is the boss frame's Y position: -85 parked, 10 on screen, -84 after the boss
        /// leaves. Because Update tests exact values, neither branch fires while the bar is moving.
        /// </summary>
        SimpleEase guardianHealthEase;
        /// <summary>
        /// Particle fire ids that Update keeps moving with the camera; they are killed and the list
        /// cleared when the boss section ends.
        /// </summary>
        List<int> guardianHealthFire;

        /// <summary>
        /// Animation state for DrawWarning; warning2Alpha keeps rising past 1 and also acts as the
        /// timer that starts the shrink.
        /// </summary>
        float warning1Alpha = 0f;
        float warning2Alpha = 0f;
        bool warningFadeIn = true;
        float warningFadeSpeed = 0.03f;
        float warningScale = 1;

        /// <summary>
        /// Same scheme for DrawHyperResults, with its own alphas, direction flag and scale.
        /// </summary>
        float results1Alpha = 0f;
        float results2Alpha = 0f;
        bool resultsFadeIn = true;
        float resultsFadeSpeed = 0.03f;
        float resultsScale = 1;

        /// <summary>
        /// The overlay flag is set by TurnOnDeathOverlay and cleared by Init; the two alphas only
        /// grow while DrawDeathOverlay runs.
        /// </summary>
        bool showDeathOverlay = false;
        int deathGraphicOverlay;
        int deathGraphicFill;
        float deathOverlayAlpha = 0f;
        float deathGameOverAlpha = 0f;

        private Hud()
        {
        }

        public static Hud Instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Records the badge and its start time at full alpha; DrawGrades holds it for 1500 ms and
        /// then fades it out.
        /// </summary>
        public void ShowGrade(int grade)
        {
            curGrade = grade;
            gradeShown = Environment.TickCount;
            gradeAlpha = 1f;
        }

        /// <summary>
        /// Must run before Update or Draw, because it creates the SimpleEase objects both of them
        /// read.
        /// </summary>
        public void Init()
        {
            // Setting curGrade to -1 hides any badge left over from a previous song.
            gradeShown = -1;
            curGrade = -1;
            gradeAlpha = 1;
            // The alignment is set on a shared static font, so it is restored here in case another
            // screen changed it.
            Game1.hudScoreFont.ALIGNMENT = TextAlignment.LEFT;

            warning1Alpha = 0f;
            warning2Alpha = 0;
            warningFadeIn = true;
            warningScale = 1;

            results1Alpha = 0f;
            results2Alpha = 0;
            resultsFadeIn = true;
            resultsFadeSpeed = 0.03f;
            resultsScale = 1;
            displayScore = new SimpleEase();
            // Starts the score ease at zero with no duration, so the first AnimateScore rolls up
            // from 0.
            displayScore.Start(0, 0, 0);
            guardianHealthEase = new SimpleEase();
            // Parks the boss bar at -85, the exact value Update's entry test waits for.
            guardianHealthEase.Start(-85, -85,0);
            guardianHealthFire = new List<int>();

            showDeathOverlay = false;
            deathOverlayAlpha = 0f;
            deathGameOverAlpha = 0f;
        }

        public void TurnOnDeathOverlay()
        {
            showDeathOverlay = true;
        }

        /// <summary>
        /// Each LoadImage call returns the index the draw methods look up later, so this must
        /// finish before any Draw.
        /// </summary>
        public void LoadContent()
        {
            proxSlider = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/proxSlider", 1, 1, 1, 1);
            proxScale = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/proxScale", 1, 1, 1, 1);
            proxTitle = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/proxTitle", 1, 1, 1, 1);

            percentSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/percenttitle", 1, 1, 1, 1);
            hudTest = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/hudTest", 1, 1, 1, 1);
            hugBGSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/hudbg", 1, 1, 1, 1);
            scoreSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/scoretitle", 1, 1, 1, 1);
            livesSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/livestitle", 1, 1, 1, 1);
            multiplierSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multipliertitle", 1, 1, 1, 1);
            pickupsSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/pickupstitle", 1, 1, 1, 1);
            comboSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/combotitle", 1, 1, 1, 1);
            boostSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/boosttitle", 1, 1, 1, 1);
            boostEmpty = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/boostEmpty", 1, 1, 1, 1);
            boostFull = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/boostFull", 1, 1, 1, 1);
            lifeSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/lifeIcon", 1, 1, 1, 1);
            lifeSpaceSpriteIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/lifeSpaceicon", 1, 1, 1, 1);
            multiplier1xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier1", 1, 1, 1, 1);
            multiplier2xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier2", 1, 1, 1, 1);
            multiplier3xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier3", 1, 1, 1, 1);
            multiplier4xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier4", 1, 1, 1, 1);
            multiplier4_2xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier4_2", 1, 1, 1, 1);
            multiplier6xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier6", 1, 1, 1, 1);
            multiplier8xIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/multiplier/multiplier8", 1, 1, 1, 1);
            phenomenalIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/phenomgrade", 1, 1, 1, 1);
            acceptableIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/acceptgrade", 1, 1, 1, 1);
            poorIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/poorgrade", 1, 1, 1, 1);
            atrociousIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/atrociousgrade", 1, 1, 1, 1);

            warningGraphic1 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/warning1", 1, 1, 1, 1);
            warningGraphic2 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/warning2", 1, 1, 1, 1);

            resultsGraphic1 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/report1", 1, 1, 1, 1);
            resultsGraphic2 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/report2", 1, 1, 1, 1);
            
            bossEnergyFlash = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/bossHealthFlash", 1, 1, 1, 1);
            bossFrameGraphic = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/bossHealth", 1, 1, 1, 1);
            bossEnergyFill = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/bossHealthBar", 1, 1, 1, 1);

            deathGraphicOverlay = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/deathRing", 1, 1, 1, 1);
            deathGraphicFill = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud/deathRingStretch", 1, 1, 1, 1);
        }

        /// <summary>
        /// Indices for the proximity gauge: the scale, its title and the moving slider, all loaded
        /// in LoadContent.
        /// </summary>
        int proxSlider = 0;
        int proxScale = 0;
        int proxTitle = 0;
        /// <summary>
        /// Runs once per frame: advances both eases, switches boss mode at the section boundaries
        /// and moves the boss fires.
        /// </summary>
        public void Update()
        {
            displayScore.Update();
            guardianHealthEase.Update();

            // bossSections[0] gives the boss start time and bossSections[1] its end time.
            if (RhythmEngine.Instance.SongNotes.bossSections.Count > 0)
            {
                // Fires 2000 ms before the first boss section, and only while the bar is parked.
                // For example, with a section at 60000 ms it fires once getMSecIn passes 58000. It
                // then activates the boss, turns off bullet collision, slides the bar from -85 to
                // 10 over 750 ms, sounds the siren and recomputes the multiplier, since the 4x
                // graphic depends on bossActive.
                if (RhythmEngine.Instance.getMSecIn() > RhythmEngine.Instance.SongNotes.bossSections[0].msIntoSong - 2000 && guardianHealthEase.CurrentValue == -85f)
                {
                    MapManager.Instance.GetCurrentBoss().active = true;
                    Map.Map.bulletCollisionEnabled = false;
                    RhythmEngine.Instance.bossActive = true;
                    guardianHealthEase.Start(guardianHealthEase.CurrentValue, 10, 750);
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.WARNING_SIREN);
                    RhythmEngine.Instance.UpdateMultiplier();
                }
                else if (guardianHealthEase.CurrentValue == 10 &&
                        RhythmEngine.Instance.getMSecIn() > RhythmEngine.Instance.SongNotes.bossSections[1].msIntoSong + 1500)
                {
                    Map.Map.bulletCollisionEnabled = true;
                    RhythmEngine.Instance.bossActive = false;
                    guardianHealthEase.Start(guardianHealthEase.CurrentValue, -84, 750);
                    // Kills each fire before clearing the list, so Update stops moving ids the
                    // particle engine has already removed.
                    for (int i = 0; i < guardianHealthFire.Count; i++)
                    {
                        ParticleEngine.Instance.KillFire(guardianHealthFire[i]);
                    }
                    guardianHealthFire.Clear();
                    RhythmEngine.Instance.UpdateMultiplier();
                }
            }

            // Every fire is placed at the same offset (0, 8, -12.5) from the camera target, so it
            // stays fixed on screen while the camera moves.
            if(guardianHealthFire.Count > 0){
                Vector3 screenAlignment = Engine3D.Instance.GetCamera().Target;
                for (int i = 0; i < guardianHealthFire.Count; i++)
                {
                    Vector3 position = screenAlignment + new Vector3(0f,8f,-12.5f);
                    ParticleEngine.Instance.UpdateFire(guardianHealthFire[i], position);
                }
            }
        }

        /// <summary>
        /// Restarts from the current displayed value rather than the old target, so a call during a
        /// roll continues smoothly toward the new score over 500 ms.
        /// </summary>
        public void AnimateScore()
        {
            displayScore.Start(displayScore.CurrentValue, RhythmEngine.Instance.CurrentScore, 500);
        }

        /// <summary>
        /// Both alphas rise until warning1Alpha reaches 1; after that warning1 fades out while
        /// warning2 keeps rising. At a speed offset of 1 and 0.03 per frame, warning1 peaks after
        /// 34 frames. warning2Alpha passes 4 after 134 frames, and the scale then loses 0.055 per
        /// frame, reaching 0 about 19 frames later.
        /// </summary>
        public void DrawWarning()
        {
            if (warningFadeIn)
            {
                warning1Alpha += warningFadeSpeed * GameEngine.GetSpeedOffset();
                warning2Alpha += warningFadeSpeed * GameEngine.GetSpeedOffset();
            }
            else
            {
                warning1Alpha -= warningFadeSpeed * GameEngine.GetSpeedOffset();
                warning2Alpha += warningFadeSpeed * GameEngine.GetSpeedOffset();
            }

            if (warning1Alpha >= 1 && warningFadeIn)
            {
                warningFadeIn = false;
            }

            if (warning2Alpha > 4)
            {
                warningScale -= 0.055f * GameEngine.GetSpeedOffset();
            }

            // Origin and position are both (640, 360), so shrinking the Y scale collapses the
            // image toward that point instead of toward the top edge.
            Image i = MediaManager.Instance.ContentList[warningGraphic2];
            
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                new Vector2(640, 360),
                new Color(Color.White, warning2Alpha),
                0f,
                new Vector2(640, 360),
                new Vector2(1, warningScale));
            
            // The first warning image is drawn last, unscaled from the top-left, so it sits over
            // the collapsing one.
            i = MediaManager.Instance.ContentList[warningGraphic1];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 Vector2.Zero,
                 new Color(Color.White,warning1Alpha),
                 0f,
                 Vector2.Zero,
                 1f);

        }

        /// <summary>
        /// Uses the same fade-in, fade-out and shrink sequence as DrawWarning, but the shrink
        /// starts once results2Alpha passes 5 and loses 0.05 per frame unit.
        /// </summary>
        public void DrawHyperResults()
        {
            if (resultsFadeIn)
            {
                results1Alpha += warningFadeSpeed * GameEngine.GetSpeedOffset();
                results2Alpha += warningFadeSpeed * GameEngine.GetSpeedOffset();
            }
            else
            {
                results1Alpha -= warningFadeSpeed * GameEngine.GetSpeedOffset();
                results2Alpha += warningFadeSpeed * GameEngine.GetSpeedOffset();
            }

            if (results1Alpha >= 1 && resultsFadeIn)
            {
                resultsFadeIn = false;
            }

            if (results2Alpha > 5)
            {
                resultsScale -= 0.05f * GameEngine.GetSpeedOffset();
            }

            Image i = MediaManager.Instance.ContentList[resultsGraphic2];

            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                new Vector2(640, 360),
                new Color(Color.White, results2Alpha),
                0f,
                new Vector2(640, 360),
                new Vector2(1, resultsScale));

            i = MediaManager.Instance.ContentList[resultsGraphic1];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 Vector2.Zero,
                 new Color(Color.White, results1Alpha),
                 0f,
                 Vector2.Zero,
                 1f);

            // The percentage text only shows while the scale is still exactly 1, that is, before
            // the shrink begins.
            if (resultsScale == 1)
            {
                // Rounds to two decimals with banker's rounding, so 87.456 is shown as 87.46%.
                float asteroidPercentage = (float)Math.Round(RhythmEngine.Instance.asteroidSectionGrade, 2, MidpointRounding.ToEven);
                Game1.hudPercentFont.DrawString(613, 282, new Color(Color.White, results2Alpha), asteroidPercentage.ToString() + "%");
            }
        }

        /// <summary>
        /// Draws the fixed HUD every frame. Titles and values share columns: percentage and score
        /// on the left, the multiplier at x 100, combo at 1080, and boost, lives, proximity and
        /// grade stacked at x 1140.
        /// </summary>
        public void Draw()
        {
            Image i = MediaManager.Instance.ContentList[percentSpriteIndex];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 new Vector2(10, 10),
                 Color.White,
                 0f,
                 Vector2.Zero,
                 1f);

            i = MediaManager.Instance.ContentList[scoreSpriteIndex];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 new Vector2(10, 41),
                 Color.White,
                 0f,
                 Vector2.Zero,
                 1f);

            i = MediaManager.Instance.ContentList[multiplierSpriteIndex];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 new Vector2(100, 10),
                 Color.White,
                 0f,
                 Vector2.Zero,
                 1f);

            i = MediaManager.Instance.ContentList[boostSpriteIndex];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 new Vector2(1140, 10),
                 Color.White,
                 0f,
                 Vector2.Zero,
                 1f);

            // Floors the sprint amount and takes a tenth of it, truncated to an int. For example,
            // 57.8 floors to 57, then becomes 5.7 and is truncated to 5 full pips.
            int boostCount = (int)((Math.Floor(GameEngine.Instance.GetPlayer().sprintAmount))*0.1f);

            // Ten pips spaced 12 px apart; pip u is full while u + 1 is at most boostCount.
            for (int u = 0; u < 10; u++)
            {
                if (u + 1 > boostCount)
                {
                    i = MediaManager.Instance.ContentList[boostEmpty];
                }
                else
                {
                    i = MediaManager.Instance.ContentList[boostFull];
                }

                i.spriteContainer.Draw(
                    GameEngine.Instance.getMainSpriteBatch(),
                     new Vector2(1140 + (12 * u), 20),
                     Color.White,
                     0f,
                     Vector2.Zero,
                     1f);
            }

            i = MediaManager.Instance.ContentList[comboSpriteIndex];
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 new Vector2(1080, 10),
                 Color.White,
                 0f,
                 Vector2.Zero,
                 1f);
            
             

            float scorePercentage = RhythmEngine.Instance.GetScorePercentage();
            int scoreNum = (int)displayScore.CurrentValue;

            // Negative percentages and scores are clamped to 0 before display.
            if (scorePercentage < 0)
            {
                scorePercentage = 0;
            }

            if (scoreNum < 0)
            {
                scoreNum = 0;
            }

            // Groups digits with the culture's separator, so 1234567 becomes "1,234,567"; the
            // trailing 0 in the pattern makes zero show as "0".
            string score = string.Format("{0:#,###0}", scoreNum);


            Game1.hudScoreFont.DrawString(10, 50, Color.White, score);

            Game1.hudPercentFont.DrawString(10, 19, Color.White, scorePercentage.ToString() + "%");

            // Picks the multiplier badge by value; at 4x a separate graphic is shown while a boss
            // or an asteroid field is active.
            switch (RhythmEngine.Instance.Multiplier)
            {
                case 1:
                    i = MediaManager.Instance.ContentList[multiplier1xIndex];
                    break;
                case 2:
                    i = MediaManager.Instance.ContentList[multiplier2xIndex];
                    break;
                case 3:
                    i = MediaManager.Instance.ContentList[multiplier3xIndex];
                    break;
                case 4:
                    i = MediaManager.Instance.ContentList[(RhythmEngine.Instance.bossActive || RhythmEngine.Instance.GetIsAsteroidFieldActive()) ? multiplier4_2xIndex : multiplier4xIndex];
                    break;
                case 6:
                    i = MediaManager.Instance.ContentList[multiplier6xIndex];
                    break;
                case 8:
                    i = MediaManager.Instance.ContentList[multiplier8xIndex];
                    break;
            }
            i.spriteContainer.Draw(
                GameEngine.Instance.getMainSpriteBatch(),
                 new Vector2(100, 20),
                 Color.White,
                 0f,
                 Vector2.Zero,
                 1f);

            // Shows one fewer icon than GetPlayerLives: with 3 lives, two icons are filled and the
            // third slot is empty.
            int playerLives = (GameEngine.Instance.GetPlayerLives())-1; ;

            bool isCasual = LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Casual;

            // In Casual mode the life icons are drawn at 35% alpha.
            Color lifeColor = new Color(Color.White, isCasual ? 0.35f : 1f);

            // Three slots, 28 px apart; slot u is filled while u is below playerLives.
            for (int u = 0; u < 3; u++)
            {
                if (u < playerLives)
                {
                    i = MediaManager.Instance.ContentList[lifeSpriteIndex];
                }
                else
                {
                    i = MediaManager.Instance.ContentList[lifeSpaceSpriteIndex];
                }

                i.spriteContainer.Draw(
                    GameEngine.Instance.getMainSpriteBatch(),
                     new Vector2(1140 + (u * 28), 32),
                     lifeColor,
                     0f,
                     Vector2.Zero,
                     1f);
            }

            string combo = string.Format("{0:#,###0}", RhythmEngine.Instance.Combo);

            Game1.hudScoreFont.DrawString(1080, 19, Color.White, combo);
            DrawGrades();

            Sprite proxSprite = MediaManager.Instance.ContentList[proxScale].spriteContainer;
            proxSprite.Draw(
                   Program.game.SpriteBatch,
                   new Vector2(1140 , 69),
                   Color.White,
                     0f,
                     Vector2.Zero,
                     1f);

            proxSprite = MediaManager.Instance.ContentList[proxTitle].spriteContainer;
            proxSprite.Draw(
                 Program.game.SpriteBatch,
                   new Vector2(1140, 55),
                   Color.White,
                   0f,
                   Vector2.Zero,
                   1f);

            proxSprite = MediaManager.Instance.ContentList[proxSlider].spriteContainer;

            // The bonus is capped at 25 and mapped onto 110 px, so a value of 10 puts the slider
            // at 1140 + 44 = 1184.
            int max = Math.Min(RhythmEngine.Instance.lastProximityBonus, 25);
            

            proxSprite.Draw(
                  Program.game.SpriteBatch,                
                  new Vector2(1140 + ((((float)max) / 25f) * 110), 66),
                  Color.White,
                  0f,
                  Vector2.Zero,
                  1f);

            // The popup lasts 2400 ms after ShowBonusPoints. It fades in at 0.1 per frame unit,
            // capped at 1, for the first 1500 ms, then fades out at 0.05, floored at 0, for the
            // last 900 ms.
            if (Environment.TickCount - bonusPointsTimer < 1500 + 900)
            {
                if (Environment.TickCount - bonusPointsTimer < 1500)
                {
                    bonusPointsAlpha += GameEngine.GetSpeedOffset() * 0.1f;
                    bonusPointsAlpha = Math.Min(bonusPointsAlpha, 1f);
                }
                else
                {
                    bonusPointsAlpha -= GameEngine.GetSpeedOffset() * 0.05f;
                    bonusPointsAlpha = Math.Max(bonusPointsAlpha, 0f);
                }

                // With ShowBonusPoints' start of 3 and limit 15, the speed goes 3, 1.5, 0.75,
                // 0.375 and the limit halves each time. After the fourth landing the speed is
                // 0.1875, below 0.25, so the bounce stops at rest.
                if (Math.Abs(bounceChange) > 0.25f)
                {
                    bounceAmount += bounceChange * GameEngine.GetSpeedOffset();

                    if (bounceAmount > bounceLimit)
                    {
                        bounceChange *= -1;
                        bounceAmount = bounceLimit;
                    }
                    else if (bounceAmount < 0)
                    {
                        bounceChange *= -0.5f;
                        bounceAmount = 0;
                        bounceLimit *= 0.5f;
                    }
                }

                Sprite bonusPointsSprite = null;

                // Only 1000, 3000, 5000 and 10000 have popup sprites; any other amount draws
                // nothing, although AnimateScore still ran.
                switch (bonusPointsAmount)
                {
                    case 1000:
                        bonusPointsSprite = MediaManager.Instance.ContentList[PointsPowerup.pointsText0].spriteContainer;
                        break;
                    case 3000:
                        bonusPointsSprite = MediaManager.Instance.ContentList[PointsPowerup.pointsText1].spriteContainer;
                        break;
                    case 5000:
                        bonusPointsSprite = MediaManager.Instance.ContentList[PointsPowerup.pointsText2].spriteContainer;
                        break;
                    case 10000:
                        bonusPointsSprite = MediaManager.Instance.ContentList[PointsPowerup.pointsTextBossBonus].spriteContainer;
                        break;
                }

                if (bonusPointsSprite != null)
                {
                    // bounceAmount is subtracted from Y, so the bounce lifts the popup upward on
                    // screen.
                    bonusPointsSprite.Draw(Program.game.SpriteBatch,
                            new Vector2(bonusPointsPosition.X, bonusPointsPosition.Y + -bounceAmount),
                            new Color(Color.White, bonusPointsAlpha),
                            0f,
                            new Vector2(0, 0),
                            1f);
                }
            }
            
            // The boss frame is only drawn after 5000 ms of song. Its Y is the eased value, so
            // while parked at -85 it sits 85 px above the top edge.
            if (RhythmEngine.Instance.getMSecIn() > 5000)
            {
                i = MediaManager.Instance.ContentList[bossFrameGraphic];
                i.spriteContainer.Draw(
                    GameEngine.Instance.getMainSpriteBatch(),
                     new Vector2(480, guardianHealthEase.CurrentValue),
                     Color.White,
                     0f,
                     Vector2.Zero,
                     1f);

                // Remaining health is 1 minus the destroyed parts' worth minus the per-shot
                // amount. For example, worth 0.1 with 3 parts destroyed and 20 shots at 0.01 gives
                // 1 - 0.3 - 0.2 = 0.5, a half-width bar.
                float percentage = 1 - (RhythmEngine.Instance.SongNotes.bossNotesWorth * RhythmEngine.Instance.bossPartsDestroyed) - (RhythmEngine.Instance.bossPartsShot * RhythmEngine.Instance.GetBossShotAmount());

                if (percentage > 0)
                {
                    i = MediaManager.Instance.ContentList[bossEnergyFill];
                }
                else
                {
                    // At zero or below, the flash graphic is drawn at full width instead of an
                    // empty bar.
                    percentage = 1;
                    i = MediaManager.Instance.ContentList[bossEnergyFlash];
                }

                // The fill sits 10 px below the frame's eased Y and scales horizontally from its
                // left edge, because the origin is zero.
                i.spriteContainer.Draw(
                    GameEngine.Instance.getMainSpriteBatch(),
                     new Vector2(626, 10 + guardianHealthEase.CurrentValue),
                     Color.White,
                     0f,
                     Vector2.Zero,
                     new Vector2(percentage, 1));
            }

            // The death overlay replaces the exit prompt. The prompt is only shown outside
            // tutorials, while Escape is held or the gamepad Start is pressed.
            if (showDeathOverlay)
            {
                DrawDeathOverlay();
            }
            else if (RhythmEngine.Instance.tutorial == null)
            {
                if (Helper.Input.Keyboard.IsKeyDown(Keys.Escape))
                {
                    // Each prompt is drawn twice, in black 1 px lower and then in white, to give a
                    // drop shadow centred on the 1280×720 rectangle.
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial14, "Continue Holding Escape To Exit", new Rectangle(0, 1, 1280, 720), TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.Black);
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial14, "Continue Holding Escape To Exit", new Rectangle(0, 0, 1280, 720), TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.White);
                }
                else if (Helper.Input.GamePadStartPressed)
                {
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial14, "Continue Holding Start To Exit", new Rectangle(0, 1, 1280, 720), TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.Black);
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial14, "Continue Holding Start To Exit", new Rectangle(0, 0, 1280, 720), TextHorizontalAlignment.Center, TextVerticalAlignment.Center, Color.White);
                }
            }
        }

        /// <summary>
        /// The overlay alpha rises by 0.02 per frame unit. At an offset of 1 it passes 1.5 after 76
        /// frames, and from then on deathGameOverAlpha also rises by 0.05 per frame unit.
        /// </summary>
        public void DrawDeathOverlay()
        {
            deathOverlayAlpha += GameEngine.GetSpeedOffset() * 0.02f;

            if (deathOverlayAlpha > 1.5f)
            {
                deathGameOverAlpha += GameEngine.GetSpeedOffset() * 0.05f;
            }

            Image i = MediaManager.Instance.ContentList[deathGraphicOverlay];
            i.spriteContainer.Draw(
                     GameEngine.Instance.getMainSpriteBatch(),
                      Vector2.Zero,
                      new Color(Color.White, deathOverlayAlpha),
                      0f,
                      Vector2.Zero,
                      1f);
        }

        /// <summary>
        /// Restarts the popup at the given screen position. It resets the timer, sets alpha to 0
        /// for the fade-in and starts a bounce of limit 15 and speed 3. It also calls AnimateScore
        /// so the score begins rolling toward the new total.
        /// </summary>
        public void ShowBonusPoints(Vector2 pos, int points)
        {
            bonusPointsPosition = pos;
            bonusPointsTimer = Environment.TickCount;
            bounceChange = 3;
            bounceAmount = 0;
            bounceLimit = 15;
            bonusPointsAmount = points;
            bonusPointsAlpha = 0f;
            AnimateScore();
        }

        /// <summary>
        /// Draws the grade badge until its alpha runs out; grades other than 1 to 4 draw nothing.
        /// </summary>
        private void DrawGrades()
        {
            Image i = null;

            if (curGrade != -1 && gradeAlpha > 0)
            {
                // The fade only starts 1500 ms after ShowGrade, and only while the engine is
                // running. It loses a fixed 0.05 per frame, not scaled by the speed offset, so it
                // vanishes in 20 frames.
                if (Environment.TickCount - gradeShown > 1500 && RhythmEngine.Instance.IsRunning)
                {
                    gradeAlpha -= 0.05f;
                }

                switch (curGrade)
                {
                    case 1:
                        i = MediaManager.Instance.ContentList[phenomenalIndex];
                        break;
                    case 2:
                        i = MediaManager.Instance.ContentList[acceptableIndex];
                        break;
                    case 3:
                        i = MediaManager.Instance.ContentList[poorIndex];
                        break;
                    case 4:
                        i = MediaManager.Instance.ContentList[atrociousIndex];
                        break;
                }

                if (i != null)
                {
                    i.spriteContainer.Draw(
                        GameEngine.Instance.getMainSpriteBatch(),
                         new Vector2(1140, 83),
                         new Color(Color.White, gradeAlpha),
                         0f,
                         Vector2.Zero,
                         1f);
                }
            }
        }
    }
}
