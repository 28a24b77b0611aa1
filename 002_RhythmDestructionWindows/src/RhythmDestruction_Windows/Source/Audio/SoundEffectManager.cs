/*
 * Keeps integer handles for the game's sound effects, obtained by loading audio files through the
 * shared SoundEngine and exposed as read-only static properties. A single instance is built in the
 * static constructor and reached through Instance. LoadContent must run before the properties hold
 * handles returned by the engine; until then each reads as the int default of 0. A handle read
 * from a property such as PICKUP is passed to PlaySoundEffect, which hands it straight to
 * SoundEngine.
 */
using System.Linq;

namespace RhythmDestruction_Windows.Source.Audio
{
    /// <summary>
    /// Singleton: the private constructor and the static constructor together leave one instance,
    /// while the sound handles themselves live in static fields shared by every caller.
    /// </summary>
    class SoundEffectManager
    {
        //---------Singleton---------
        private static readonly SoundEffectManager instance;

        /// <summary>
        /// Handles returned by SoundEngine.LoadSound; being static, they are shared process-wide
        /// even though the instance method LoadContent writes them.
        /// </summary>
        private static int playerShoot;
        private static int playerShoot2;
        private static int explosionSmall;
        private static int holdExplosion;
        private static int combo2x;
        private static int combo4x;
        private static int combo6x;
        private static int combo8x;
        private static int combo10x;
        private static int bossWarning;
        private static int deathVoice;
        private static int fullComboVoice;
        private static int hyperWarning;
        private static int points1k;
        private static int points3k;
        private static int points5k;
        private static int voiceGameOver;
        private static int warning;
        private static int gainCombo;
        private static int gameOver;
        private static int loseCombo;
        private static int pickup;
        private static int playerDeath;
        private static int playerDeathGameOver;
        private static int playerJump;
        private static int useBoost;
        private static int warningSiren;
        private static int achievementUnlock;
        private static int confirmLevel;
        private static int switchLevel;
        private static int optionChange;
        private static int confirmSelection;
        private static int cancelSelection;
        private static int metronome;

        /// <summary>
        /// Each property below only returns its backing field and has no setter, so callers cannot
        /// change a handle, and a value read before LoadContent is 0 rather than an engine handle.
        /// </summary>
        public static int PLAYER_SHOOT
        {
            get { return playerShoot; }
        }

        public static int PLAYER_SHOOT2
        {
            get { return playerShoot2; }
        }

        public static int EXPLOSION_SMALL
        {
            get { return explosionSmall; }
        }

        public static int HOLD_EXPLOSION
        {
            get { return holdExplosion; }
        }

        public static int COMBO_2X
        {
            get { return combo2x; }
        }

        public static int COMBO_4X
        {
            get { return combo4x; }
        }

        public static int COMBO_6X
        {
            get { return combo6x; }
        }

        public static int COMBO_8X
        {
            get { return combo8x; }
        }

        public static int COMBO_10X
        {
            get { return combo10x; }
        }

        public static int BOSS_WARNING
        {
            get { return bossWarning; }
        }

        public static int DEATH_VOICE
        {
            get { return deathVoice; }
        }

        public static int FULL_COMBO_VOICE
        {
            get { return fullComboVoice; }
        }

        public static int HYPER_WARNING
        {
            get { return hyperWarning; }
        }

        public static int POINTS_1K
        {
            get { return points1k; }
        }

        public static int POINTS_3K
        {
            get { return points3k; }
        }

        public static int POINTS_5K
        {
            get { return points5k; }
        }

        public static int VOICE_GAME_OVER
        {
            get { return voiceGameOver; }
        }

        public static int WARNING
        {
            get { return warning; }
        }

        public static int GAIN_COMBO
        {
            get { return gainCombo; }
        }

        public static int GAME_OVER
        {
            get { return gameOver; }
        }

        public static int LOSE_COMBO
        {
            get { return loseCombo; }
        }

        public static int PICKUP
        {
            get { return pickup; }
        }

        public static int PLAYER_DEATH
        {
            get { return playerDeath; }
        }

        public static int PLAYER_DEATH_GAME_OVER
        {
            get { return playerDeathGameOver; }
        }

        public static int PLAYER_JUMP
        {
            get { return playerJump; }
        }

        public static int USE_BOOST
        {
            get { return useBoost; }
        }

        public static int WARNING_SIREN
        {
            get { return warningSiren; }
        }

        public static int ACHIEVEMENT_UNLOCK
        {
            get { return achievementUnlock; }
        }

        public static int CONFIRM_LEVEL
        {
            get { return confirmLevel; }
        }

        public static int SWITCH_LEVEL
        {
            get { return switchLevel; }
        }

        public static int OPTION_CHANGE
        {
            get { return optionChange; }
        }

        public static int CONFIRM_SELECTION
        {
            get { return confirmSelection; }
        }

        public static int CANCEL_SELECTION
        {
            get { return cancelSelection; }
        }

        public static int METRONOME
        {
            get { return metronome; }
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so Instance is ready before any
        /// caller reads it.
        /// </summary>
        static SoundEffectManager()
        {
            instance = new SoundEffectManager();
        }

        /// <summary>
        /// Private so no code outside the class can create a second instance.
        /// </summary>
        private SoundEffectManager()
        {
        }

        /// <summary>
        /// The one shared instance, needed to reach LoadContent and PlaySoundEffect, which are
        /// instance methods.
        /// </summary>
        public static SoundEffectManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Call this from game.content.load
        /// </summary>
        public void LoadContent()
        {
            // Each call passes a lookup name, a relative file path and a number, and stores the
            // returned int as that effect's handle. Calling LoadContent again calls LoadSound
            // again for every file and overwrites the stored handles.
            pickup = SoundEngine.Instance.LoadSound("pickup", "Content\\Audio\\InGame\\pickup.mp3", 1);
            playerDeath = SoundEngine.Instance.LoadSound("playerDeath", "Content\\Audio\\InGame\\playerDeath.mp3", 1);
            playerDeathGameOver = SoundEngine.Instance.LoadSound("playerDeathGameOver", "Content\\Audio\\InGame\\playerDeathGameOver.mp3", 1);
            playerJump = SoundEngine.Instance.LoadSound("playerJump", "Content\\Audio\\InGame\\playerJump.mp3", 1);
            useBoost = SoundEngine.Instance.LoadSound("useBoost", "Content\\Audio\\InGame\\useBoost.mp3", 5);
            warningSiren = SoundEngine.Instance.LoadSound("warningSiren", "Content\\Audio\\InGame\\warningSiren.mp3", 1);
            confirmLevel = SoundEngine.Instance.LoadSound("confirmLevel", "Content\\Audio\\Menu\\confirmLevel.mp3", 1);
            switchLevel = SoundEngine.Instance.LoadSound("switchLevel", "Content\\Audio\\Menu\\optionChange.mp3", 4);
            optionChange = SoundEngine.Instance.LoadSound("optionChange", "Content\\Audio\\Menu\\optionChange.mp3", 4);
            confirmSelection = SoundEngine.Instance.LoadSound("confirmSelection", "Content\\Audio\\Menu\\confirmSelection.mp3", 1);
            cancelSelection = SoundEngine.Instance.LoadSound("cancelSelection", "Content\\Audio\\Menu\\cancelSelection.mp3", 1);
            achievementUnlock = SoundEngine.Instance.LoadSound("medalUnlock", "Content\\Audio\\Menu\\medalUnlock.mp3", 1);
            // The metronome field takes the sound registered under the name audioOffset.
            metronome = SoundEngine.Instance.LoadSound("audioOffset", "Content\\Audio\\Menu\\audioOffset.mp3", 1);
        }

        /// <summary>
        /// Plays one of the loaded sounds
        /// </summary>
        /// <param name="soundID"></param>
        public void PlaySoundEffect(int soundID)
        {
            // Passes the handle on unchanged with no check here, so it should come from one of the
            // properties after LoadContent has run.
            SoundEngine.Instance.PlaySoundEffect(soundID);
        }
    }
}
