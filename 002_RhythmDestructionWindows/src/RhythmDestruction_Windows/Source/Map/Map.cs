/*
 * Holds one stage's walls, turrets, beam cannons, stage lights and boss, and runs them each frame.
 * LoadContent loads the shared models and cube textures into MediaManager and Game1 once.
 * LoadEncryptedFile gets the level's XML text through Helper.DecryptData, and LoadLevel builds the
 * object lists from it, links notes to the objects they attack and hands boss pieces to
 * bossManager. Each frame, Update culls walls by camera Z, batches the visible ones into
 * instancedModels and tests them against the player and bullets. Draw must follow Update, because
 * it renders and discards that batch before it updates, draws and collides turrets and beam
 * cannons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using System.IO;
using RhythmDestruction_Windows.Source.Helper;
using System.Xml;
using RhythmDestruction_Windows.Source.AI;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Menu;

namespace RhythmDestruction_Windows.Source.Map
{
    /// <summary>
    /// A Map is meant to be used in this order: construct it, call LoadContent, call
    /// LoadEncryptedFile, call Update and Draw every frame, and call Shutdown at the end. Most of
    /// its lists stay null until LoadLevel creates them. Update, Draw and Shutdown do not check for
    /// null, so they all need a level to have been loaded first.
    /// </summary>
    public class Map
    {
        /// <summary>
        /// Receives the boss wall, the boss's extra models, and every turret or beam cannon whose
        /// id appears in some wall's turretIDs list. Update and Draw only call into it while its
        /// active flag is set.
        /// </summary>
        public BossManager bossManager = new BossManager();
        /// <summary>
        /// Each inner list is a note's own attackWallOnRhythm list, stored by reference. Update
        /// removes walls from these lists as their chainStart times pass. Inner lists are never
        /// taken out of the outer list, even after they become empty.
        /// </summary>
        public List<List<Wall>> wallsToDestroyInChainReaction = new List<List<Wall>>();

        public List<TileLocation> layer0;
        private int lowestMapWallIndex = 0;
        public int numRows = 0;
        public int numCollumns = 0;

        /// <summary>
        /// Every wall LoadLevel kept, sorted by descending Z when loading ends. All lookups by id
        /// search this list: lights, turret ownership, note targets and boss setup.
        /// </summary>
        public List<Wall> walls;
        /// <summary>
        /// A second list over the same Wall objects, in the same descending-Z order, which Update
        /// consumes from the front. A wall that falls far enough past the camera target is removed
        /// from here for good, while walls still holds it.
        /// </summary>
        public List<Wall> wallsToDraw;

        /// <summary>
        /// Walls read from the AttackSectionWalls element. Each carries an Msec time and can be
        /// linked to notes like an ordinary wall. This class never culls, draws or collides them
        /// itself.
        /// </summary>
        public List<Wall> attackSectionWalls;

        /// <summary>
        /// Turrets that no wall claims through turretIDs. Draw updates, draws and collides these.
        /// Turrets a wall claims go to bossManager instead and never enter this list.
        /// </summary>
        public List<Turret> turrets;
        /// <summary>
        /// Beam cannons that no wall claims. Draw updates them and removes destroyed ones. Claimed
        /// cannons, and the ones boss setup moves out, belong to bossManager.
        /// </summary>
        public List<BeamCannon> beamCannons;

        public Wall floor;

        /// <summary>
        /// Rebuilt from scratch by every Update, with one entry per distinct pair of model and
        /// texture index among the visible walls. Draw renders each entry, shuts it down and clears
        /// the list. A Draw without a fresh Update before it therefore renders no walls.
        /// </summary>
        private List<InstancedModel> instancedModels = new List<InstancedModel>();

        /// <summary>
        /// Shared by every Map. When it is false, Update skips all wall-versus-bullet checks but
        /// still tests walls against the player.
        /// </summary>
        public static bool bulletCollisionEnabled = true;

        /// <summary>
        /// Slot t holds a one-entry list with the MediaManager texture index of
        /// Textures\cube\cubeTexture(t+1). A cube texture value of 0 therefore means cubeTexture1,
        /// and valid values run from 0 to 90. LoadContent fills it once, and every Map shares it.
        /// </summary>
        static List<List<int>> cubeTextures;

        private List<WallPointLight> lightsForHyperSection = new List<WallPointLight>();
        /// <summary>
        /// Lights whose wall id is -1. Update adds them to the 3D engine as the camera target nears
        /// them. Once the target has passed, Update removes them from both the engine and this
        /// list.
        /// </summary>
        private List<WallPointLight> stageLights;
        /// <summary>
        /// The player's collision position, read again at the start of both Update and Draw so that
        /// each uses the current frame's value.
        /// </summary>
        private Vector3 playerPos;

        public static string DEBUG_MS_TODRAW = "";
        /// <summary>
        /// MediaManager index of the Sphere model. It is set only on the LoadContent call that
        /// fills the shared model list.
        /// </summary>
        public static int sphereModelIndex;

        /// <summary>
        /// Only layer0 is created here. walls, wallsToDraw, attackSectionWalls, turrets,
        /// beamCannons and stageLights stay null until LoadLevel runs.
        /// </summary>
        public Map()
        {
            layer0 = new List<TileLocation>();
        }

        ~Map()
        {
        }

        /// <summary>
        /// Clears and nulls the wall, attack-section, turret and beam-cannon lists, shutting each
        /// non-null beam cannon down before the list is cleared, and then shuts bossManager down.
        /// All four lists must exist, which a completed load guarantees. Afterwards the Map cannot
        /// be updated or drawn until another level is loaded.
        /// </summary>
        public void Shutdown()
        {
            this.turrets.Clear();
            turrets = null;

            this.walls.Clear();
            walls = null;

            this.attackSectionWalls.Clear();
            attackSectionWalls = null;

            for (int index = 0; index < beamCannons.Count; index++)
            {
                if (beamCannons[index] != null)
                {
                    beamCannons[index].Shutdown();
                }
            }
           
            beamCannons.Clear();
            beamCannons = null;
            bossManager.Shutdown();
        }

        /// <summary>
        /// Loads the shared assets once per process. The block runs only while Game1.extraModels is
        /// null or empty, so once the list is filled, later calls do nothing. Every load increments
        /// LoadingScreen.numModelsLoaded, which ends at 97: the Sphere, the Box, the turret base,
        /// the three gun models and 91 extra models. That total is saved as
        /// NUM_MODELS_LOADED_PERSTAGE for the loading screen.
        /// </summary>
        public void LoadContent(string levelName)
        {
            if (Game1.extraModels == null || Game1.extraModels.Count == 0)
            {
                LoadingScreen.numModelsLoaded = 0;
                GraphicsDeviceManager graphics = GameEngine.Instance.getMainGraphicsManager();
                cubeTextures = new List<List<int>>();

                // Loads cubeTexture1 through cubeTexture91 into slots 0 to 90. LoadLevel looks a
                // cube's texture up as cubeTextures[texture][0], so the texture value in a level
                // file is one less than the number in the file name.
                for (int textureIndex = 1; textureIndex <= 91; textureIndex++)
                {
                    cubeTextures.Add(new List<int>());
                    cubeTextures[textureIndex - 1].Add(MediaManager.Instance.LoadTexture2D("Textures\\cube\\cubeTexture" + textureIndex));
                }
                // The six models loaded before the extra list keep named slots. LoadLevel maps
                // object type 0 onto WALL_MODEL and types 2 to 4 onto GUN1 to GUN3, and Draw uses
                // GUN_BASE for every turret.
                sphereModelIndex = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\Sphere");
                LoadingScreen.numModelsLoaded++;

                Game1.WALL_MODEL = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\Box");
                LoadingScreen.numModelsLoaded++;

                Game1.GUN_BASE = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\turretBase", "Meshes\\Textures\\turretTexture");
                LoadingScreen.numModelsLoaded++;

                Game1.GUN1 = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\turretTop", "Meshes\\Textures\\turretTexture");
                LoadingScreen.numModelsLoaded++;
                Game1.GUN2 = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\gun2");
                LoadingScreen.numModelsLoaded++;
                Game1.GUN3 = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\gun3");
                LoadingScreen.numModelsLoaded++;

                ContentManager con = GameEngine.Instance.getContentManager();

                // The order of this list is part of the level format, because LoadLevel turns an
                // object type n of 6 or more into extraModels[n - 6]. For example, type 6 is
                // satellite, type 31 is diagBotLeft and type 59 is cube10Up. The list ends with 91
                // entries, so 96 is the highest type a level can use. Inserting, removing or
                // reordering an entry shifts every later type.
                List<int> extraModels = new List<int>();

                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\satellite"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\shell", "Meshes\\Textures\\shellTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\antenna", "Meshes\\Textures\\antennaTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\2HoleCircle", "Meshes\\Textures\\circleTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\4HoleCircle"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\5HoleCircle"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\crazyCircleInner"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\crazyCircleOuter", "Meshes\\Textures\\crazyCircleTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diagWallLeft", "Meshes\\Textures\\diagWallTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diagWallRight", "Meshes\\Textures\\diagWallTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diamond", "Meshes\\Textures\\diamondTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\iWall", "Meshes\\Textures\\longWallTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\longWall", "Meshes\\Textures\\longWallTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\octagon", "Meshes\\Textures\\octagonTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\rotatorCircle", "Meshes\\Textures\\rotatorCircleTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\rotatorOuterWall"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\trench1"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\trench2"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\trench3"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\blade", "Meshes\\Textures\\bladeTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube", "Meshes\\Textures\\cubeModelTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube2", "Meshes\\Textures\\cubeModelTexture2"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\crushWall", "Meshes\\Textures\\crushWallTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cross", "Meshes\\Textures\\crossTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cylinder", "Meshes\\Textures\\cylinderTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diagBotLeft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diagBotRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diagTopLeft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\diagTopRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\slantBottomleft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\slantBottomRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\slantTopDown"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\slantTopLeft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\slantTopRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\slantTopUp"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube20"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube15"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube10"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube8"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube5"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube3"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube3slantTopLeft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube3slantTopRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube5slantTopLeft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube5slantTopRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube10slantTopLeft"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube10slantTopRight"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\gears", "Meshes\\Textures\\iWallTexture2"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\mine", "Meshes\\Textures\\mineTextureWhite"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\wallExtrude5"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\wallExtrude10"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\wallExtrude15"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube5Up"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cube10Up"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\shell2", "Meshes\\Textures\\shellTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\drone", "Meshes\\Textures\\droneTextureWhite"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\platform", "Meshes\\Textures\\platformTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\triangle", "Meshes\\Textures\\triangleTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\rocket", "Meshes\\Textures\\rocketTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\mineBlack", "Meshes\\Textures\\mineTextureBlack"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\droneBlack", "Meshes\\Textures\\droneTextureBlack"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\pillar", "Meshes\\Textures\\pillarTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\drone2", "Meshes\\Textures\\drone2texture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\blockSet1_crush", "Meshes\\Textures\\blockCrushTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\cone"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\techSphere", "Meshes\\Textures\\techSphereTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\tripod", "Meshes\\Textures\\tripodTexture"));
                LoadingScreen.numModelsLoaded++;
                // The boss models take an extra flag that is true only when the lowercased
                // levelName matches that boss's stage; for example, dynamoBoss gets true when
                // levelName is Dynamo. Because the block runs only once, the flags follow the
                // levelName passed on that first call.
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\lotlBoss", "Meshes\\Textures\\lotlBossTexture", levelName.ToLower() == "landofthelost"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\wallMount", "Meshes\\Textures\\wallMountTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\wallGun", "Meshes\\Textures\\wallGunTexture"));
                LoadingScreen.numModelsLoaded++;

                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\supBoss", "Meshes\\Textures\\supBossTexture", levelName.ToLower() == "supremacy"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\supBossShell", "Meshes\\Textures\\supBossShellTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\dynamoBoss", "Meshes\\Textures\\dynamoBossTexture", levelName.ToLower() == "dynamo"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\esperanzaBoss", "Meshes\\Textures\\esperanzaBossTexture", levelName.ToLower() == "esperanza"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\tempoBoss", "Meshes\\Textures\\tempoBossTexture", levelName.ToLower() == "tempo"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\whoBoss", "Meshes\\Textures\\whoBossTexture", levelName.ToLower() == "who"));
                LoadingScreen.numModelsLoaded++;

                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\ybtrBoss", "Meshes\\Textures\\YBTRBossTexture", levelName.ToLower() == "youbringtherain"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\machineBoss", "Meshes\\Textures\\machineBossTexture", levelName.ToLower() == "machinerhythm", "Meshes\\Textures\\machineBossTextureSpec"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\ybtrBossArm", "Meshes\\Textures\\YBTRBossTexture", levelName.ToLower() == "youbringtherain"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\oasisBoss", "Meshes\\Textures\\oasisBossTexture", levelName.ToLower() == "oasis"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\machineBossHead", "Meshes\\Textures\\machineHeadTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\segment", "Meshes\\Textures\\segmentTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\segment4", "Meshes\\Textures\\segmentTexture"));
                LoadingScreen.numModelsLoaded++;

                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\messageBoss", "Meshes\\Textures\\messageBossTexture", levelName.ToLower() == "themessage", "Meshes\\Textures\\messageBossTextureSpec"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\wallGun2", "Meshes\\Textures\\wallGunTexture"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\mineAttackBlack", "Meshes\\Textures\\mineTextureAttackBlack"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\mineAttack", "Meshes\\Textures\\mineTextureAttackWhite"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\octagonPink", "Meshes\\Textures\\octagonTexturePink"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\octagonBlue", "Meshes\\Textures\\octagonTextureBlue"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\octagonPurple", "Meshes\\Textures\\octagonTexturePurple"));
                LoadingScreen.numModelsLoaded++;
                extraModels.Add(MediaManager.Instance.LoadModel(con, "Meshes\\Models\\octagonTeal", "Meshes\\Textures\\octagonTextureTeal"));
                LoadingScreen.numModelsLoaded++;



                // The list is published only after every load has succeeded. If a load throws
                // partway through, extraModels stays unset, and the next call runs the whole block
                // again.
                Game1.extraModels = extraModels;
                // In this class the touched-label list is created only here, alongside the models.
                // AddColLabel appends to it, so it has to exist before Update first finds a
                // labelled wall.
                GameEngine.Instance.wallLabelsWeTouched = new List<string>();

                // Records how many models the one-time load brought in: 97 with the list above.
                LoadingScreen.NUM_MODELS_LOADED_PERSTAGE = LoadingScreen.numModelsLoaded;
            }
        }

        /// <summary>
        /// Maps a cube texture value to whether that cube is transparent. Values 3 through 9, 12
        /// and 15 give true; any other value, such as 10 or 21, gives false.
        /// </summary>
        public bool GetIsCubeTransparent(int cubeTexture)
        {
            switch (cubeTexture)
            {
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 12:
                case 15:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Per-frame wall pass. It walks wallsToDraw, drops walls the camera target has passed,
        /// updates the rest while the rhythm engine runs, batches the visible ones into
        /// instancedModels, and tests collidable or labelled walls against the player and bullets.
        /// It then updates an active boss, carries out due chain-reaction destroys, and adds or
        /// removes stage lights by camera distance. It needs a loaded level, because it reads
        /// wallsToDraw and stageLights without null checks.
        /// </summary>
        public void Update()
        {
            playerPos = GameEngine.Instance.GetPlayer().GetCollisionPosition();
            // Collision uses half of the player's bounding-sphere radius. With a player sphere of
            // radius 2, a wall sphere touches the player when its centre lies within 1 unit plus
            // its own scaled radius.
            float playerRadius = GameEngine.Instance.GetPlayer().boundingSphere.Radius * 0.5f;

            bool rhythmRunning = false;
            if (RhythmEngine.Instance.IsRunning)
            {
                rhythmRunning = true;
            }

            // A new batch starts every frame. Draw renders the previous batch and then discards
            // it.
            instancedModels = new List<InstancedModel>();
            for (int i = 0; i < wallsToDraw.Count; i++)
            {
                if (i >= wallsToDraw.Count)
                {
                    break;
                }
                
                Wall wall = wallsToDraw[i];
                if (wall.draw)
                {
                    Vector3 wallPos = wall.matrix.Translation;
                    ModelObject modelObject = MediaManager.Instance.ModelList[wall.modelIndex];
                    Model wallMesh = modelObject.model;

                

                    bool dontDraw = true;
                    bool remove = false;


                    // Sets the cull window relative to the camera target. A wall with a movement
                    // path gets a wider margin on the passed side, 15 instead of 11.5. Take a
                    // static wall at Y 0 with scale 1, one mesh of radius 1, and a camera target
                    // at Z 100. The tests below treat it as in range once its Z reaches 86.5, and
                    // as passed and removable once its Z reaches 113.5.
                    float minDraw = wall.movementPath.Count == 0 ? -11.5f : -15f;
                    float maxDraw = 11.5f;

                    // Both limits move toward zero by half the wall's Y. For a wall at Y 4 they
                    // become -9.5 and 9.5, which narrows the window. A negative Y widens it
                    // instead.
                    minDraw += wall.matrix.Translation.Y * 0.5f;
                    maxDraw -= wall.matrix.Translation.Y * 0.5f;

                    // check ends true only if every mesh examined lies beyond the target in +Z by
                    // at least -minDraw plus its scaled diameter. Meshes after the first one found
                    // in range are never examined.
                    bool check = true;
                    for (int mc = 0; mc < wallMesh.Meshes.Count; mc++)
                    {
                        if (check)
                        {
                            if ((Engine3D.Instance.GetCamera().Target.Z - (wallPos.Z - (wallMesh.Meshes[mc].BoundingSphere.Radius * wall.scale * 2)) > minDraw))
                            {
                                check = false;
                            }
                        }

                        // The wall becomes drawable as soon as any mesh's far edge lies within
                        // maxDraw of the target, and the loop stops at that mesh.
                        if (!(Engine3D.Instance.GetCamera().Target.Z - (wallPos.Z + (wallMesh.Meshes[mc].BoundingSphere.Radius * wall.scale * 2)) > maxDraw))
                        {
                            dontDraw = false;
                            break;
                        }
                    }

                    // Removal waits for a positive scroll speed, so nothing is discarded while
                    // scrolling is stopped, and a removed wall also gives its light back to the
                    // engine. The index steps back so that the next wall, which has shifted into
                    // slot i, is not skipped.
                    if (check && RhythmEngine.Instance.currentScrollSpeed > 0)
                    {
                        if (wall.light != null)
                        {
                            Engine3D.Instance.RemoveLight(ref wall.light);
                        }
                        wallsToDraw.RemoveAt(i--);
                        remove = true;
                    }

                    // A wall removed this frame gets no Update call. If it is still in range, it
                    // is still batched and collided once more below.
                    if (rhythmRunning)
                    {
                        if (!remove)
                        {
                            wall.Update(!dontDraw);
                        }
                    }

                    // Walls out of range, and walls flagged isInvisible, skip both drawing and
                    // collision. Walls whose visible flag is false still go on to the collision
                    // tests, using an identity rotation.
                    if (dontDraw || wall.isInvisible)
                    {
                        
                        continue;
                    }

                    Matrix modelWallMatrix = Matrix.Identity;
                    // Only visible walls are batched. Cubes given texture 21 or 63 at load have
                    // visible set to false and an empty rdTexIndexs, and this guard keeps that
                    // empty list from being indexed.
                    if (wall.visible)
                    {
                        
                        // The wall is scaled, then rotated about Z, X and Y in that order, then
                        // translated. The collision spheres below use the same rotation.
                        modelWallMatrix = Matrix.CreateRotationZ(wall.rot.Z);
                        modelWallMatrix *= Matrix.CreateRotationX(wall.rot.X);
                        modelWallMatrix *= Matrix.CreateRotationY(wall.rot.Y);
                        Matrix scale = Matrix.CreateScale(wall.scale);

                        Matrix finalMatrix = scale * modelWallMatrix * Matrix.CreateTranslation(wallPos);

                        bool copy = true;
                        // curTexFrame is floored to pick the current animation frame, so a value
                        // of 1.7 selects rdTexIndexs[1].
                        int tIndex = wall.rdTexIndexs[((int)Math.Floor(wall.curTexFrame))];

                        // Walls that share both model and texture index join one InstancedModel,
                        // so any number of such walls costs a single DrawModel call in Draw. The
                        // search is linear in the number of distinct pairs seen so far this frame.
                        for (int m = 0; m < instancedModels.Count; m++)
                        {
                            if (wall.modelIndex == instancedModels[m].modelIndex &&
                                tIndex == instancedModels[m].textureIndex)
                            {
                                copy = false;
                                instancedModels[m].AddInstance(finalMatrix, 1f);
                                break;
                            }
                        }

                        if (copy)
                        {
                            InstancedModel instance = new InstancedModel(wall.modelIndex, tIndex);
                            instance.AddInstance(finalMatrix, 1);
                            instancedModels.Add(instance);
                        }
                    }

                    // No wall collision happens at all while the asteroid field is active.
                    // Otherwise, only walls that are collidable or still carry a label are tested.
                    if (!RhythmEngine.Instance.GetIsAsteroidFieldActive())
                    {
                        if (wall.collidable || wall.hasLabel)
                        {
                            // Entry 0 of each collision group is a bounding sphere. A group with a
                            // single entry is tested on that sphere alone. A larger group uses
                            // entry 0 as a coarse test and then checks its remaining spheres.
                            for (int group = 0; group < modelObject.collisionGroups.Count; group++)
                            {
                                Matrix collisionMatrix = modelObject.collisionGroups[group][0].matrix;
                                // Builds the sphere's transform: scale by the sphere radius, apply
                                // its model-space matrix, the wall rotation and the wall scale,
                                // then add the wall's position. Only the resulting translation is
                                // used, as the sphere's centre.
                                collisionMatrix = Matrix.CreateScale(modelObject.collisionGroups[group][0].radius) * collisionMatrix * modelWallMatrix * Matrix.CreateScale(wall.scale);
                                collisionMatrix.Translation += wall.matrix.Translation;
                                // Overlap test: the centre distance must be less than the player
                                // radius used here plus the sphere radius times the wall scale.
                                // With a player radius of 1, a sphere radius of 0.5 and a wall
                                // scale of 2, any centre within 2 units counts.
                                if (Vector3.Distance(playerPos, collisionMatrix.Translation) < playerRadius + (modelObject.collisionGroups[group][0].radius * wall.scale))
                                {

                                    if (modelObject.collisionGroups[group].Count == 1)
                                    {
                                        // Contact kills the player only when the wall is both
                                        // collidable and visible. Texture-63 cubes are collidable
                                        // but invisible, so they never kill here. A labelled wall
                                        // reports its label and clears hasLabel, so each such wall
                                        // adds its label at most once.
                                        if (wall.collidable && wall.visible)
                                        {
                                            GameEngine.Instance.DestroyPlayer();
                                        }
                                        if (wall.hasLabel)
                                        {
                                            wall.hasLabel = false;
                                            this.AddColLabel(wall.label);
                                        }
                                        
                                    }
                                    else
                                    {
                                        // The fine spheres start at index 1. The first one the
                                        // player touches decides the result, and the rest are
                                        // skipped.
                                        for (int index = 1; index < modelObject.collisionGroups[group].Count; index++)
                                        {
                                            Matrix collisionMatrix2 = Matrix.CreateScale(modelObject.collisionGroups[group][index].radius) *
                                                                      modelObject.collisionGroups[group][index].matrix * modelWallMatrix * Matrix.CreateScale(wall.scale);
                                            collisionMatrix2.Translation += wall.matrix.Translation;
                                            if (Vector3.Distance(playerPos, collisionMatrix2.Translation) < playerRadius + (modelObject.collisionGroups[group][index].radius * wall.scale))
                                            {
                                                if (wall.collidable && wall.visible)
                                                {
                                                    GameEngine.Instance.DestroyPlayer();
                                                }
                                                if (wall.hasLabel)
                                                {
                                                    wall.hasLabel = false;
                                                    this.AddColLabel(wall.label);
                                                }
                                                break;
                                            }
                                        }
                                    }

                                    
                                }

                                // Bullet checks run for every group of a tested wall, whether or
                                // not the player is near. Boss models and walls with
                                // canBulletsCollide set to false are left out. The radius handed
                                // to BulletManager is the group radius without the wall's scale
                                // applied.
                                if (Map.bulletCollisionEnabled && wall.canBulletsCollide)
                                {
                                    if (!modelObject.isBoss)
                                    {
                                        if (modelObject.collisionGroups[group].Count == 1)
                                        {
                                            BulletManager.Instance.CheckForCollision(collisionMatrix.Translation, modelObject.collisionGroups[group][0].radius);
                                        }
                                        else
                                        {
                                            for (int index = 1; index < modelObject.collisionGroups[group].Count; index++)
                                            {
                                                Matrix collisionMatrix2 = Matrix.CreateScale(modelObject.collisionGroups[group][index].radius) *
                                                                          modelObject.collisionGroups[group][index].matrix * modelWallMatrix * Matrix.CreateScale(wall.scale);
                                                collisionMatrix2.Translation += wall.matrix.Translation;
                                                BulletManager.Instance.CheckForCollision(collisionMatrix2.Translation, modelObject.collisionGroups[group][index].radius);
                                            }
                                        }
                                    }

                                }
                                
                            }
                        }
                    }
                }
            }

            // The boss is updated only while bossManager reports itself active.
            if (bossManager.active)
            {
                bossManager.Update();
            }

            // Chain reactions: a queued wall is destroyed once the song time passes its
            // chainStart. It is then removed from the list it was queued in, which is the note's
            // own list.
            foreach (List<Wall> wallsToDestroy in wallsToDestroyInChainReaction)
            {
                if (wallsToDestroy.Count > 0)
                {
                    for (int i = 0; i < wallsToDestroy.Count; i++)
                    {
                        if (RhythmEngine.Instance.getMSecIn() > wallsToDestroy[i].chainStart)
                        {
                            wallsToDestroy[i].Destroy(false);
                            wallsToDestroy.RemoveAt(i);
                        }
                    }
                }
            }


            // A stage light not yet added is registered once the camera target's Z minus the
            // light's Z drops below twice its range. An added light is unregistered, and dropped
            // from stageLights, once that difference drops below minus twice its range. For a
            // range of 5 and a light at Z 50, that means adding below camera Z 60 and removing
            // below 40.
            float camZ = Engine3D.Instance.GetCamera().Target.Z;
            for (int i = 0; i < stageLights.Count; i++)
            {
                float distBlwnZ = camZ - stageLights[i].Position.Z;
                // Any light not yet added always takes this first branch, because its distance
                // test is the weaker one. As a result, only added lights are ever removed, and a
                // failed AddLight is simply tried again next frame.
                if (!stageLights[i].addedToStage && distBlwnZ < stageLights[i].Range * 2)
                {
                    PointLight tempLight = stageLights[i];
                    if (Engine3D.Instance.AddLight(ref tempLight, false))
                    {
                        stageLights[i].addedToStage = true;
                    }
                }
                else if (distBlwnZ < stageLights[i].Range * -2)
                {
                    PointLight tempLight = stageLights[i];
                    Engine3D.Instance.RemoveLight(ref tempLight);
                    stageLights.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Runs the 2D pass for each listed turret whose draw flag is set and that has at least one
        /// gun. Turrets handed to bossManager are not in this list.
        /// </summary>
        public void Draw2D()
        {
            for (int i = 0; i < turrets.Count; i++)
            {
                if (turrets[i].draw)
                {
                    for (int t = 0; t < turrets[i].guns.Count; t++)
                    {
                        
                        turrets[i].Draw2D();
                    }
                }
            }
        }

        /// <summary>
        /// Renders the wall batch built by the latest Update and disposes of it, draws an active
        /// boss, then handles turrets and beam cannons. Turret and beam-cannon logic advances here
        /// rather than in Update, and only while the rhythm engine runs.
        /// </summary>
        public void Draw(SpriteBatch sb, SampleArcBallCamera camera)
        {
            bool rhythmRunning = false;
            if (RhythmEngine.Instance.IsRunning)
            {
                rhythmRunning = true;
            }


            playerPos = GameEngine.Instance.GetPlayer().GetCollisionPosition();
            float playerRadius = GameEngine.Instance.GetPlayer().boundingSphere.Radius * 0.5f;


            


            // Each InstancedModel is shut down right after it is drawn, so a batch can be drawn
            // only once. The list is then replaced with a new empty one.
            if (instancedModels != null)
            {
                for (int i = 0; i < instancedModels.Count; i++)
                {
                    Engine3D.Instance.DrawModel(instancedModels[i]);
                    instancedModels[i].Shutdown();
                }
                instancedModels.Clear();
                instancedModels = new List<InstancedModel>();
            }

            if (bossManager.active)
            {
                bossManager.Draw();
            }


            if (turrets != null)
            {
                for(int i = 0; i < turrets.Count; i++)
                {
                    if (turrets[i].draw)
                    {
                        Vector3 turretPos = turrets[i].matrix.Translation;
                        // The turret window is symmetric apart from one extra unit. While
                        // scrolling, with a limit of 16, a turret is handled when the camera
                        // target's Z minus the turret's Z lies between -16 and 17. With scrolling
                        // stopped, the limit is 19 and the range widens to -19 to 20.
                        float minDraw = RhythmEngine.Instance.currentScrollSpeed == 0 ? 19 : 16;

                        bool dontDraw = (Engine3D.Instance.GetCamera().Target.Z - turretPos.Z < -minDraw || Engine3D.Instance.GetCamera().Target.Z - turretPos.Z > minDraw + 1);

                        if (rhythmRunning)
                        {
                            // Turrets are updated every frame the rhythm engine runs, whether in
                            // range or not, with the in-range result passed in. Turrets out of
                            // range are then neither drawn nor collided.
                            turrets[i].Update(!dontDraw);
                        }
                        


                        if (dontDraw)
                        {
                            continue;
                        }

                        // The turret top's matrix is scaled and turned about Y, and then its
                        // translation is set back to the turret position. Without that step, the
                        // multiplications would scale and rotate the position along with the
                        // model.
                        Matrix tempMatrix = turrets[i].matrix * Matrix.CreateScale(turrets[i].scale) * Matrix.CreateRotationY(turrets[i].rot.Y);
                        tempMatrix.Translation = turretPos;
                        

                        Model turretModel = MediaManager.Instance.ModelList[turrets[i].modelIndex].model;
                        // The material comes from the turret's current texture frame, floored as
                        // for walls. GUN_BASE is drawn with the same material but with the
                        // turret's plain matrix, so the base is neither scaled nor turned.
                        RDTexture chosenFlagMat = (RDTexture)MediaManager.Instance.RDTextures[turrets[i].rdTexIndexs[(int)Math.Floor(turrets[i].curTexFrame)]];

                        if (turrets[i].isVisible)
                        {
                            Engine3D.Instance.DrawModel(turrets[i].modelIndex, chosenFlagMat.material, tempMatrix, 1f, false, false);
                            Engine3D.Instance.DrawModel(Game1.GUN_BASE, chosenFlagMat.material, turrets[i].matrix, 1f, false, false);

                            if (!RhythmEngine.Instance.m_AsteroidField.GetIsActive())
                            {
                                // Turret contact compares the turret centre against the player
                                // radius used here only, with no turret size added. It is skipped
                                // while the asteroid field is active.
                                if (Vector3.Distance(playerPos, tempMatrix.Translation) < playerRadius)
                                {
                                    GameEngine.Instance.DestroyPlayer();
                                }
                            }
                        }
                    }
                    
                }
            }

            if (beamCannons != null)
            {
                for (int i = 0; i < beamCannons.Count; i++)
                {
                    if (beamCannons[i].draw)
                    {
                        Vector3 turretPos = beamCannons[i].matrix.Translation;
                        float minDraw = RhythmEngine.Instance.currentScrollSpeed == 0 ? 19 : 16;
                        // Uses the same window as turrets. Both bounds hold when the camera
                        // target's Z minus the cannon's Z lies strictly between -limit and limit +
                        // 1.
                        bool aboveLowerBound = Engine3D.Instance.GetCamera().Target.Z - turretPos.Z > -minDraw;
                        bool belowUpperBound = Engine3D.Instance.GetCamera().Target.Z - turretPos.Z < minDraw + 1;
                        if (rhythmRunning)
                        {
                            // turnOff is set when the cannon is within the upper bound but at or
                            // beyond the lower one. Update receives true only when both bounds
                            // hold.
                            beamCannons[i].turnOff = belowUpperBound && !aboveLowerBound;
                            beamCannons[i].Update(!belowUpperBound ? false : aboveLowerBound);
                        }

                        // Destroyed cannons are shut down and removed, and the index steps back so
                        // the next cannon is not skipped. This method updates cannons but makes no
                        // draw call for them.
                        if (beamCannons[i].destroyed)
                        {
                            beamCannons[i].Shutdown();
                            beamCannons.RemoveAt(i--);
                        }

                    }

                }
            }
        }

        public void DrawBackground()
        {
            
        }

        /// <summary>
        /// Appends to the engine-wide list of touched labels, keeping duplicates. The list must
        /// already exist, which the first LoadContent call ensures.
        /// </summary>
        public void AddColLabel(string label)
        {
            GameEngine.Instance.wallLabelsWeTouched.Add(label);
        }

        public void LoadMap(string fileName, ContentManager content)
        {
        }


        /// <summary>
        /// Reads the level's XML text twice. The first reader jumps to the first Walls element and
        /// takes its first attribute as the wall count, used only as the loading-progress
        /// denominator. A second, fresh reader over the same text is then handed to LoadLevel,
        /// because an XmlReader reads forward only. Comments, processing instructions and
        /// whitespace are skipped, so every Read lands on an element, end element or text node.
        /// </summary>
        public void LoadEncryptedFile(string fileName, ContentManager content)
        {
            string xmlText = Helper.Helper.DecryptData(fileName);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmlText), settings);

            int numReads = 0;
            reader.ReadToFollowing("Walls");
            reader.MoveToFirstAttribute();
            numReads = reader.ReadContentAsInt();

            reader = XmlReader.Create(new System.IO.StringReader(xmlText), settings);

            LoadLevel(reader, content, numReads);
        }

        /// <summary>
        /// Parses the whole level in one forward pass, dispatching on element name. It then links
        /// notes to their targets, sets up the current level's boss, hands the notes to the rhythm
        /// engine and sorts the walls. Attributes are read by position, so their order in the file
        /// is fixed. Walls must come before any Light with a wall id and before Turrets. Walls and
        /// AttackSectionWalls must always be present, and Turrets too whenever a note lists
        /// targets, since the passes after the loop use those lists without null checks.
        /// </summary>
        private void LoadLevel(XmlReader textReader, ContentManager content, int numReads)
        {
            //Zero out tilelist
            layer0.Clear();
            
            ////////////////////////////////////////////////
            /////// READ SONG
            ////////////////////////////////////////////////
            List<Note> songNotes = new List<Note>();
            #region read song

            // stageLights is replaced on every load, so lights from a previous level do not carry
            // over into this list.
            stageLights = new List<WallPointLight>();

            bool lastRead = false;
            Vector2 temp;
            float posX = 0.0f;
            float posY = 0.0f;
            string lastItem = "";
            float posZ = 0.0f;
            float fTemp = 0.0f;

            int groupIndex = 0;
            int numInGroup = 0;
            int groupPowerup = 0;
            

            // Progress starts again from zero; the Walls loop below advances it.
            LoadingScreen.amountLoaded = 0;

            RhythmEngine.Instance.SongNotes.Initialize();
            

            bool isCasual = false;

            int currentNumLoaded = 0;
            // Each branch reads only the attributes of the element the reader stands on. Child
            // elements consumed inside a branch, such as Obj or path points, are never seen by
            // this loop.
            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "SongInfo")
                {
                    textReader.MoveToAttribute("ScrollSpeed");
                    string temposString = textReader.ReadContentAsString();

                    // The scroll-speed list is replaced, not appended to, each time a SongInfo
                    // element is read.
                    RhythmEngine.Instance.scrollSpeedChanges = new List<ScrollSpeedObject>();

                    // ScrollSpeed holds either a single value shorter than three characters, used
                    // from 0 ms, or pipe-separated speed:ms pairs whose last segment is ignored.
                    // For example, 8 gives one entry of speed 8 at 0 ms. 12:0|20:5000| gives speed
                    // 12 at 0 ms, then 20 at 5000 ms. A value of three or more characters without
                    // a pipe yields no entries.
                    if (temposString.Length < 3)
                    {
                        ScrollSpeedObject sObject = new ScrollSpeedObject();
                        sObject.speed = Convert.ToInt32(temposString);
                        sObject.msIn = 0;
                        RhythmEngine.Instance.scrollSpeedChanges.Add(sObject);
                    }
                    else
                    {
                        string[] tempos = temposString.Split('|');

                        for (int i = 0; i < tempos.Length - 1; i++)
                        {
                            string[] speedAndMs = tempos[i].Split(':');

                            int newSpeed = Convert.ToInt32(speedAndMs[0].Trim());
                            int newMs = Convert.ToInt32(speedAndMs[1].Trim());

                            ScrollSpeedObject sObject = new ScrollSpeedObject();
                            sObject.speed = newSpeed;
                            sObject.msIn = newMs;

                            RhythmEngine.Instance.scrollSpeedChanges.Add(sObject);
                        }
                    }

                    // IsCasual is optional and counts as false when absent.
                    if (textReader.MoveToAttribute("IsCasual"))
                    {
                        isCasual = textReader.ReadContentAsBoolean();
                    }
                    else
                    {
                        isCasual = false;
                    }

                    
                    if (isCasual && LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Normal)
                    {
                        int zero = 0;
                        float quotient = 33 / zero;
                    }

                }

                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "DangerousSection")
                {
                    // The start and end times are added as two consecutive entries, so the rhythm
                    // engine's list holds them in pairs in the order the elements appear.
                    textReader.MoveToFirstAttribute();
                    int startTime = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    int endTime = textReader.ReadContentAsInt();

                    RhythmEngine.Instance.SongNotes.addDangerousSection(startTime);
                    RhythmEngine.Instance.SongNotes.addDangerousSection(endTime);

                }
                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "Pwrup")
                {
                    // Attributes are positional: index, value, name, then x, y and z. The name
                    // picks the powerup, and x, y and z place it.
                    string powerupName = "";
                    textReader.MoveToFirstAttribute();
                    int index = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    int value = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    powerupName = textReader.ReadContentAsString();
                    textReader.MoveToNextAttribute();
                    posX = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    posY = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    posZ = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();

                    #region Powerup code

                    // The three Bonus names each add a PointsPowerup worth 1000, 3000 or 5000
                    // points at the read position, with no rotation and scale 1. Token and any
                    // unknown name add nothing.
                    switch (powerupName)
                    {
                        case "Bonus 1k":
                            
                            PointsPowerup pup = new PointsPowerup();

                            pup.matrix = Matrix.CreateTranslation(posX, posY, posZ);
                            pup.rot = 0;
                            pup.scale = 1;
                            pup.Points = 1000;
                            PowerupManager.Instance.AddPowerup(pup);
                            break;
                        case "Bonus 3k":

                            PointsPowerup pup2 = new PointsPowerup();

                            pup2.matrix = Matrix.CreateTranslation(posX, posY, posZ);
                            pup2.rot = 0;
                            pup2.scale = 1;
                            pup2.Points = 3000;
                            PowerupManager.Instance.AddPowerup(pup2);
                            break;
                        case "Bonus 5k":
                            PointsPowerup pup3 = new PointsPowerup();

                            pup3.matrix = Matrix.CreateTranslation(posX, posY, posZ);
                            pup3.rot = 0;
                            pup3.scale = 1;
                            pup3.Points = 5000;
                            PowerupManager.Instance.AddPowerup(pup3);
                            break;
                        case "Token":

                            break;
                        default:
                            break;
                    }
                    #endregion
                }
                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "Light")
                {
                    // Positional attributes: range, falloff, red, green, blue, x, y, z and wall
                    // id. The colour floats go through Color(float, float, float), which expects
                    // values from 0 to 1.
                    textReader.MoveToFirstAttribute();
                    float range = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float falloff = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float r = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float g = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float b = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float pX = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float pY = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    float pZ = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    int id = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();

                    WallPointLight light = new WallPointLight();
                    light.Position = new Vector4(pX, pY, pZ, 1);
                    light.Color = (new Microsoft.Xna.Framework.Color(r, g, b)).ToVector4();
                    light.Range = range;
                    light.Falloff = falloff;
                    light.WallID = id;


                    // A wall id other than -1 attaches this same light object to every
                    // already-loaded wall with that id, and such a light stays out of stageLights.
                    // An id of -1 makes it a stage light, which Update streams in and out by
                    // camera distance.
                    if (id != -1)
                    {
                        for (int i = 0; i < walls.Count; i++)
                        {
                            if (walls[i].id == id)
                            {
                                walls[i].light = light;
                            }
                        }
                    }
                    else
                    {
                        stageLights.Add(light);
                    }
                    

                }

                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "Walls")
                {
                    // The first attribute gives how many Obj elements to read. The loop skips
                    // forward to each Obj, passing over any other nodes in between.
                    textReader.MoveToFirstAttribute();
                    int numItems = textReader.ReadContentAsInt();

                    walls = new List<Wall>();

                    for (int num = 0; num < numItems; num++)
                    {
                        // Progress is walls read so far over the count found by LoadEncryptedFile,
                        // so the 50th of 200 walls shows 0.25, and a count of 0 shows 1. The
                        // one-millisecond sleep per wall means a level with 1000 walls spends at
                        // least a second in this loop.
                        System.Threading.Thread.Sleep(1);
                        LoadingScreen.amountLoaded = numReads == 0 ? 1 : (float)++currentNumLoaded / (float)numReads;

                        // Skips the end elements and nested nodes left from the previous wall
                        // until the reader reaches the next Obj.
                        while (textReader.NodeType != XmlNodeType.Element || textReader.Name != "Obj")
                        {
                            textReader.Read();
                        }

                        // Required attributes, in this order: type, texture, loop, id, x, y and z.
                        textReader.MoveToFirstAttribute();
                        int type = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int texture = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        bool loop = textReader.ReadContentAsBoolean();
                        textReader.MoveToNextAttribute();
                        int id = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        float x = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float y = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float z = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float scale = 1f;
                        float rot = 0f;
                        string rotAxis = "_Y";
                        int rotStop = -1;
                        int whenToRot = -1;
                        float rotSpeed = 0.0f;
                        bool isCol = true;
                        string label = "";
                        string turretIDs = "";
                        // Optional attributes follow, and they must keep this order: Scale, Rot
                        // (in degrees, converted to radians), RotSpeed, RotAxis, RotStopDelay,
                        // WhenToRot, Col, Lbl and Tur. Each name is checked only once, at the
                        // reader's current position. An attribute out of this order is left
                        // unread, and its default is kept.
                        if (textReader.Name == "Scale")
                        {
                            scale = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "Rot")
                        {
                            rot = MathHelper.ToRadians(textReader.ReadContentAsFloat());
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "RotSpeed")
                        {
                            rotSpeed = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "RotAxis")
                        {
                            rotAxis = textReader.ReadContentAsString();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "RotStopDelay")
                        {
                            rotStop = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "WhenToRot")
                        {
                            whenToRot = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "Col")
                        {
                            isCol = textReader.ReadContentAsBoolean();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "Lbl")
                        {
                            label = textReader.ReadContentAsString();
                            textReader.MoveToNextAttribute();
                        }

                        if (textReader.Name == "Tur")
                        {
                            turretIDs = textReader.ReadContentAsString();
                            textReader.MoveToNextAttribute();
                        }



                        #region Add Wall Appearance Positions (if any)
                        // The next element is either a starting condition, with type, param0 and
                        // param1, followed by the path element, or the path element itself. The
                        // path element's first attribute is the number of path points that follow
                        // it.
                        textReader.Read();

                        textReader.MoveToFirstAttribute();

                        Wall wall = new Wall();

                        // A starting condition is recognised only when its first attribute is
                        // named type. Otherwise the element is taken to be the path element.
                        if (textReader.Name == "type")
                        {
                            int type1 = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            int param0 = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            int param1 = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();

                            wall.startingCondition = new StartingCondition();
                            wall.startingCondition.type = type1;
                            wall.startingCondition.param0 = param0;
                            wall.startingCondition.param1 = param1;
                            textReader.Read();
                            textReader.MoveToFirstAttribute();
                        }

                        int numAppPos = textReader.ReadContentAsInt();
                        // Each path point carries speed, x, y, z and an optional pause. Speed is
                        // scaled by 0.2, so 10 becomes a MaxSpeed of 2, and wall path points never
                        // wait for a beat.
                        for (int i = 0; i < numAppPos; i++)
                        {
                            textReader.Read();

                            textReader.MoveToFirstAttribute();
                            int appPosSpeed = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            float appPosX = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            float appPosY = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            float appPosZ = textReader.ReadContentAsFloat();
                            int pause = 0;
                            if (textReader.AttributeCount > 4)
                            {
                                textReader.MoveToNextAttribute();
                                pause = textReader.ReadContentAsInt();
                            }


                            

                            AI_Node wallAppPos = new AI_Node();
                            wallAppPos.MaxSpeed = appPosSpeed * 0.2f;
                            wallAppPos.AdvanceToNextNodeOnBeat = false;
                            wallAppPos.DelayBetweenNodes = pause;
                            wallAppPos.Position = new Vector3(appPosX, appPosY, appPosZ);
                            wall.movementPath.Add(wallAppPos);
                        }
                        #endregion
                        // The object type picks the model. 0 is the plain Box cube, 1 and 5 take
                        // the large and small asteroid, 2 to 4 are the three gun models, and any
                        // other value indexes extraModels at type - 6. From here on, type holds a
                        // MediaManager model index.
                        switch (type)
                        {
                            case 0:
                                {
                                    wall.isCube = true;
                                    type = Game1.WALL_MODEL;
                                    break;
                                }
                            case 1:
                                {
                                    // Asteroid types take both model and texture from the asteroid
                                    // field, rotate on their own, and start at a random rotation
                                    // between 0 and 360.
                                    type = RhythmEngine.Instance.m_AsteroidField.GetAsteroidModel();
                                    wall.isAsteroid = true;
                                    wall.rotationAxis = "_X";
                                    rot = Helper.Helper.RandomBetween(0, 360);
                                    texture = RhythmEngine.Instance.m_AsteroidField.GetAsteroidTexture(0);
                                    wall.scale = 1f;
                                    wall.autoRotate = true;
                                    break;
                                }
                            case 2:
                                {
                                    type = Game1.GUN1;
                                    break;
                                }
                            case 3:
                                {
                                    type = Game1.GUN2;
                                    break;
                                }
                            case 4:
                                {
                                    type = Game1.GUN3;
                                    break;
                                }
                            case 5:
                                {
                                    type = RhythmEngine.Instance.m_AsteroidField.GetSmallAsteroidModel();
                                    wall.isAsteroid = true;
                                    rot = Helper.Helper.RandomBetween(0, 360);
                                    texture = RhythmEngine.Instance.m_AsteroidField.GetAsteroidTexture(1);
                                    wall.scale = 1f;
                                    wall.autoRotate = true;
                                    break;
                                }
                            default:
                                {
                                    // Types 31 to 59 map to extraModels entries 25 to 53,
                                    // diagBotLeft through cube10Up. They are treated as cubes, so
                                    // their texture value goes through cubeTextures.
                                    if (type >= 31 && type <= 59)
                                    {
                                        wall.isCube = true;
                                    }

                                    type = Game1.extraModels[type - 6];
                                    // Matched by the model's file name: drones, tripods and drone2
                                    // ignore bullets and leave a trail from a fixed offset, and
                                    // the two plain drones also turn toward their direction of
                                    // travel. The mines and the triangle only ignore bullets.
                                    if (MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\drone" ||
                                        MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\droneBlack")
                                    {
                                        wall.canBulletsCollide = false;
                                        wall.hasTrail = true;
                                        wall.rotateTowardsDirection = true;
                                        wall.trailPos = new Vector3(-1f, 0f, -1f);
                                    }
                                    else if (MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\tripod")
                                    {
                                        wall.canBulletsCollide = false;
                                        wall.hasTrail = true;
                                        wall.trailPos = new Vector3(-1f, 0f, -1.25f);
                                    }
                                    else if (MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\drone2")
                                    {
                                        wall.canBulletsCollide = false;
                                        wall.hasTrail = true;
                                        wall.trailPos = new Vector3(-1f, 0f, -0.5f);
                                    }
                                    else if (MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\mine" ||
                                             MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\mineBlack" ||
                                             MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\mineAttackBlack" ||
                                             MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\mineAttack" ||
                                             MediaManager.Instance.ModelList[type].fileName == "Meshes\\Models\\triangle")
                                    {
                                        wall.canBulletsCollide = false;
                                    }
                                    break;
                                }
                                
                        }

                        // A cube wall keeps its raw value in cubeTexture and translates it through
                        // cubeTextures. 21 makes the cube invisible and non-collidable, 63 makes
                        // it invisible but collidable, and both leave rdTexIndexs empty. Any other
                        // cube value must lie between 0 and 90. Other walls use the value directly
                        // as a MediaManager texture index.
                        List<int> tempInts = new List<int>();
                        if (wall.isCube)
                        {
                            wall.cubeTexture = texture;
                            if (texture == 21)
                            {
                                isCol = false;
                                wall.visible = false;
                            }
                            else if (texture == 63)
                            {
                                isCol = true;
                                wall.visible = false;
                            }
                            else
                            {
                                tempInts.Add(cubeTextures[texture][0]);
                            }
                        }
                        else
                        {
                            tempInts.Add(texture);
                        }
                        wall.id = id;
                        wall.modelIndex = type;
                        wall.rdTexIndexs = tempInts;
                        wall.loopAtEnd = loop;
                        wall.matrix = Matrix.CreateTranslation(x, y, z);
                        wall.rot = Vector3.Zero;
                        wall.scale = scale;
                        wall.rotationAxis = rotAxis;
                        wall.stopRotatingAfterDelay = rotStop;
                        wall.whenToStartRot = whenToRot;
                        wall.rotationSpeed = rotSpeed;
                        wall.startingZ = z;
                        wall.collidable = isCol;
                        wall.label = label;
                        // Tur lists, separated by commas, the ids of the turrets or beam cannons
                        // this wall owns. Entries that do not parse are skipped, and an empty
                        // value or -1 means none. The Turrets branch uses these lists to route
                        // owned guns to bossManager.
                        if (turretIDs != "" && turretIDs != "-1")
                        {
                            string[] ids = turretIDs.Split(',');
                            for (int item = 0; item < ids.Length; item++)
                            {
                                int result;

                                if (int.TryParse(ids[item], out result))
                                {
                                    wall.turretIDs.Add(result);
                                }
                            }
                        }

                        // Rot is applied only to the axis named by RotAxis. An unrecognised axis
                        // leaves all three rotations at zero.
                        switch (rotAxis)
                        {
                            case "_X":
                                wall.rot.X = rot;
                                break;
                            case "_Y":
                                wall.rot.Y = rot;
                                break;
                            case "_Z":
                                wall.rot.Z = rot;
                                break;
                        }

                        // A non-empty label makes Update record the label the first time the
                        // player touches this wall.
                        if (wall.label != "")
                        {
                            wall.hasLabel = true;
                        }
                        wall.Init();
                        // On graphics settings below HIGH, collidable walls at Y -1 or lower are left
                        // out. For example, a wall at Y = -2 with Col true is dropped at setting
                        // MEDIUM. Init has already run for it, and later Light, note and boss lookups
                        // will not find it.
                        if (GameEngine.graphicsSettings >= GameEngine.GRAPHICS_QUALITY.HIGH || wall.matrix.Translation.Y > -1 || !isCol)
                        {
                            walls.Add(wall);
                        }

                    }
                }

                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "AttackSectionWalls")
                {
                    // Works like Walls but reads less. Required: type, texture, id, x, y and z,
                    // with no loop flag. Then come optional Scale and Rot, then Msec, a song time
                    // in ms, then optional RotSpeed, RotAxis, RotStopDelay, WhenToRot and Col. No
                    // path, starting condition, label or owned turrets are read, and no
                    // graphics-quality filter applies.
                    textReader.MoveToFirstAttribute();
                    int numItems = textReader.ReadContentAsInt();

                    attackSectionWalls = new List<Wall>();
                    textReader.Read();

                    for (int num = 0; num < numItems; num++)
                    {
                        while (textReader.NodeType != XmlNodeType.Element || textReader.Name != "Obj")
                        {
                            textReader.Read();
                        }

                        textReader.MoveToFirstAttribute();
                        int type = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int texture = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int id = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        float x = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float y = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float z = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float scale = 1.0f;
                        float rot = 0.0f;
                        string rotAxis = "_Y";
                        int rotStop = -1;
                        int whenToRot = -1;
                        float rotSpeed = 0.0f;
                        bool isCol = true;

                        if (textReader.Name == "Scale")
                        {
                            scale = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "Rot")
                        {
                            rot = MathHelper.ToRadians(textReader.ReadContentAsFloat());
                            textReader.MoveToNextAttribute();
                        }
                        // Msec is read by name, and then the reader steps one attribute on from
                        // wherever it stood. This matches the file only when Msec sits right after
                        // the optional Scale and Rot. If Msec is missing, Int32.Parse below
                        // throws.
                        string timeMSec = textReader.GetAttribute("Msec");
                        
                        textReader.MoveToNextAttribute();

                        if (textReader.Name == "RotSpeed")
                        {
                            rotSpeed = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "RotAxis")
                        {
                            rotAxis = textReader.ReadContentAsString();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "RotStopDelay")
                        {
                            rotStop = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "WhenToRot")
                        {
                            whenToRot = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                        }
                        if (textReader.Name == "Col")
                        {
                            isCol = textReader.ReadContentAsBoolean();
                            textReader.MoveToNextAttribute();
                        }

                        Wall wall = new Wall();
                        switch (type)
                        {
                            case 0:
                                {
                                    wall.isCube = true;
                                    type = Game1.WALL_MODEL;
                                    break;
                                }
                            case 1:
                                {
                                    type = RhythmEngine.Instance.m_AsteroidField.GetAsteroidModel();
                                    wall.isAsteroid = true;
                                    rot = Helper.Helper.RandomBetween(0, 360);
                                    texture = RhythmEngine.Instance.m_AsteroidField.GetAsteroidTexture(0);
                                    wall.scale = 1f;
                                    wall.autoRotate = true;
                                    break;
                                }
                            case 2:
                                {
                                    type = Game1.GUN1;
                                    break;
                                }
                            case 3:
                                {
                                    type = Game1.GUN2;
                                    break;
                                }
                            case 4:
                                {
                                    type = Game1.GUN3;
                                    break;
                                }
                            case 5:
                                {
                                    type = RhythmEngine.Instance.m_AsteroidField.GetSmallAsteroidModel();
                                    wall.isAsteroid = true;
                                    rot = Helper.Helper.RandomBetween(0, 360);
                                    texture = RhythmEngine.Instance.m_AsteroidField.GetAsteroidTexture(1);
                                    wall.scale = 1f;
                                    wall.autoRotate = true;
                                    break;
                                }
                            default:
                                {
                                    if (type >= 31 && type <= 59)
                                    {
                                        wall.isCube = true;
                                    }
                                    type = Game1.extraModels[type - 6];
                                    break;
                                }
                        }

                        List<int> tempInts = new List<int>();
                        if (wall.isCube)
                        {
                            wall.cubeTexture = texture;
                            if (texture == 21)
                            {
                                isCol = false;
                                wall.visible = false;
                            }
                            else if (texture == 63)
                            {
                                isCol = true;
                                wall.visible = false;
                            }
                            else
                            {
                                tempInts.Add(cubeTextures[texture][0]);
                            }
                        }
                        else
                        {
                            tempInts.Add(texture);
                        }
                        // The type mapping and the texture rules above are the same as for Walls,
                        // except that the special trail and bullet flags for drones and mines are
                        // not applied here.
                        wall.matrix = Matrix.CreateTranslation(new Vector3(x, y, z));
                        wall.modelIndex = type;
                        wall.rdTexIndexs = tempInts;
                        wall.id = id;
                        wall.scale = scale;
                        wall.rot = Vector3.Zero;
                        wall.loopAtEnd = false;
                        wall.msecIn = Int32.Parse(timeMSec);
                        wall.rotationAxis = rotAxis;
                        wall.stopRotatingAfterDelay = rotStop;
                        wall.whenToStartRot = whenToRot;
                        wall.rotationSpeed = rotSpeed;
                        // startingZ is fixed at -1 for these walls, and they never loop.
                        wall.startingZ = -1;
                        wall.collidable = isCol;

                        switch (rotAxis)
                        {
                            case "_X":
                                wall.rot.X = rot;
                                break;
                            case "_Y":
                                wall.rot.Y = rot;
                                break;
                            case "_Z":
                                wall.rot.Z = rot;
                                break;
                        }
                        attackSectionWalls.Add(wall);
                    }
                }

                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "Turrets")
                {
                    // The first attribute gives how many Obj elements follow. Each becomes a
                    // BeamCannon when gunType equals BEAMCANNON and a Turret otherwise. Both lists
                    // are replaced on every Turrets element.
                    textReader.MoveToFirstAttribute();
                    int numItems = textReader.ReadContentAsInt();

                    turrets = new List<Turret>();
                    beamCannons = new List<BeamCannon>();
                    for (int num = 0; num < numItems; num++)
                    {
                        while (textReader.NodeType != XmlNodeType.Element || textReader.Name != "Obj")
                        {
                            textReader.Read();
                        }
                        textReader.MoveToFirstAttribute();
                        // Fourteen required attributes, in order: type, texture, loop, id, x, y,
                        // z, scale, Y rotation in degrees, canRotate, turret type, fire delay,
                        // speed and gun type.
                        int type = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int texture = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        bool loop = textReader.ReadContentAsBoolean();
                        textReader.MoveToNextAttribute();
                        int id = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        float x = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float y = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float z = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float scale = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        float rotY = MathHelper.ToRadians(textReader.ReadContentAsFloat());
                        textReader.MoveToNextAttribute();
                        bool canRotate = textReader.ReadContentAsBoolean();
                        textReader.MoveToNextAttribute();
                        Turret.TurretType turretType = (Turret.TurretType)textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int fireDelay = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int speed = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int gunType = textReader.ReadContentAsInt();

                        int anglePos = 0;
                        int angleSpan = 0;
                        int angleChange = 0;
                        int bulletsPerShot = 1;
                        float bulletSpeedChange = 0f;
                        int shotsBeforeAngleChange = 0;
                        int angleChangeSpan = 0;

                        bool oscillate = false;
                        int msecWhenToSkip = -1;
                        int numShotsToSkip = -1;
                        float colorR = 1f;
                        float colorG = 1f;
                        float colorB = 1f;
                        bool isVisible = true;
                        int bulletLifetime = -1;
                        float bulletSize = 1f;
                        int numShotsBeforeStopping = -1;
                        int numAngleChanges = -1;
                        int changeDirDelay = -1;
                        int angleChangeAfterDelay = -1;
                        int numAngleChangesBeforeStopChange = -1;
                        int numAngleChangesBeforeResumeChange = -1;
                        bool invertAngleChange = false;
                        string msecIntoToStopFiring = "";
                        string msecIntoToFire = "";
                        float msToStartFire = -1;
                        float msFireLengthTime = -1;
                        float msIntervalWaitTime = -1;
                        float angle = 0;
                        float beamLength = -1;
                        float beamWidth = -1;
                        float angleChangeTimer = -1;
                        float angleChangeSpeed = 0;
                        float angleChangeTotalAmount = 0;
                        bool oscillateBeam = false;
                        int beamType = 0;
                        float spread = 0.15f;

                        // Seven more required attributes bring the count to 21: angle position,
                        // angle change, angle span (in that order), bullets per shot, bullet speed
                        // change, shots before an angle change, and angle-change span.
                        textReader.MoveToNextAttribute();
                        anglePos = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        angleChange = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        angleSpan = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        bulletsPerShot = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        bulletSpeedChange = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        shotsBeforeAngleChange = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        angleChangeSpan = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        // Later fields are versioned by the element's total attribute count, and
                        // each block is read only when the count exceeds the total so far. More
                        // than 21 adds 13 firing and look fields, 34 in all. More than 34 adds the
                        // fire times, more than 35 adds three angle-change controls (38), and more
                        // than 38 adds the stop times (39). More than 39 adds eleven beam fields
                        // and an optional beamSpread. A 34-attribute element stops after the first
                        // block and keeps the defaults for everything after it.
                        if (textReader.AttributeCount > 21)
                        {
                            oscillate = textReader.ReadContentAsBoolean();
                            textReader.MoveToNextAttribute();
                            msecWhenToSkip = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            numShotsToSkip = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            colorR = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            colorG = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            colorB = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            isVisible = textReader.ReadContentAsBoolean();
                            textReader.MoveToNextAttribute();
                            bulletLifetime = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            bulletSize = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            numShotsBeforeStopping = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            numAngleChanges = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            changeDirDelay = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            angleChangeAfterDelay = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            if (textReader.AttributeCount > 34)
                            {
                                msecIntoToFire = textReader.ReadContentAsString();
                                textReader.MoveToNextAttribute();
                                if (textReader.AttributeCount > 35)
                                {
                                    numAngleChangesBeforeStopChange = textReader.ReadContentAsInt();
                                    textReader.MoveToNextAttribute();
                                    numAngleChangesBeforeResumeChange = textReader.ReadContentAsInt();
                                    textReader.MoveToNextAttribute();
                                    invertAngleChange = textReader.ReadContentAsBoolean();
                                    textReader.MoveToNextAttribute();

                                    if (textReader.AttributeCount > 38)
                                    {
                                        msecIntoToStopFiring = textReader.ReadContentAsString();
                                        textReader.MoveToNextAttribute();

                                        if (textReader.AttributeCount > 39)
                                        {
                                            msToStartFire = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            msFireLengthTime = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            msIntervalWaitTime = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            angle = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            beamLength = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            beamWidth = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            angleChangeTimer = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            angleChangeSpeed = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            angleChangeTotalAmount = textReader.ReadContentAsFloat();
                                            textReader.MoveToNextAttribute();
                                            oscillateBeam = textReader.ReadContentAsBoolean();
                                            textReader.MoveToNextAttribute();
                                            beamType = textReader.ReadContentAsInt();
                                            textReader.MoveToNextAttribute();
                                            if (textReader.Name == "beamSpread")
                                            {
                                                spread = textReader.ReadContentAsFloat();
                                                textReader.MoveToNextAttribute();
                                            }
                                        }


                                    }

                                }
                            }
                        }

 
                       
                        // Reads the turret's starting condition and path element in the same way
                        // as for walls.
                        textReader.Read();


                        textReader.MoveToFirstAttribute();
                        Wall turr;
                        // The object is created before its path is read, because the starting
                        // condition and the path points are stored on it directly.
                        if (gunType == (int)Turret.GunType.BEAMCANNON)
                        {
                            turr = new BeamCannon();
                        }
                        else
                        {
                            turr = new Turret();
                        }

                        if (textReader.Name == "type")
                        {
                            int type1 = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            int param0 = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            int param1 = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();

                            turr.startingCondition = new StartingCondition();
                            turr.startingCondition.type = type1;
                            turr.startingCondition.param0 = param0;
                            turr.startingCondition.param1 = param1;
                            textReader.Read();
                            textReader.MoveToFirstAttribute();
                        }

                        int numAppPos = textReader.ReadContentAsInt();
                        for (int i = 0; i < numAppPos; i++)
                        {
                            textReader.Read();

                            textReader.MoveToFirstAttribute();
                            int appPosSpeed = textReader.ReadContentAsInt();
                            textReader.MoveToNextAttribute();
                            float appPosX = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            float appPosY = textReader.ReadContentAsFloat();
                            textReader.MoveToNextAttribute();
                            float appPosZ = textReader.ReadContentAsFloat();
                            int pause = 0;
                            if (textReader.AttributeCount > 4)
                            {
                                textReader.MoveToNextAttribute();
                                pause = textReader.ReadContentAsInt();
                            }
                            AI_Node turrAppPos = new AI_Node();
                            turrAppPos.MaxSpeed = appPosSpeed * 0.2f;
                            turrAppPos.AdvanceToNextNodeOnBeat = false;
                            turrAppPos.DelayBetweenNodes = pause;
                            turrAppPos.Position = new Vector3(appPosX, appPosY, appPosZ);
                            turr.movementPath.Add(turrAppPos);
                        }

                        // Only the Y rotation is kept. Types 2 to 4 become the gun models, and any
                        // other type is used as a model index as it stands.
                        turr.scale = scale;
                        turr.rot = new Vector3(0, rotY, 0);
                        turr.startingZ = z;

                        switch (type)
                        {
                            case 2:
                                type = Game1.GUN1;
                                break;
                            case 3:
                                type = Game1.GUN2;
                                break;
                            case 4:
                                type = Game1.GUN3;
                                break;
                        }

                        turr.id = id;
                        turr.modelIndex = type;
                        turr.rdTexIndexs.Add(texture);
                        turr.loopAtEnd = loop;
                        turr.matrix = Matrix.CreateTranslation(x, y, z);

                        // Beam fields keep their -1 or zero defaults when the element has 39
                        // attributes or fewer. spread is 0.15 unless a beamSpread attribute is
                        // present.
                        if (gunType == (int)Turret.GunType.BEAMCANNON)
                        {
                            BeamCannon bc = (BeamCannon)turr;
                            bc.msToStartFire = msToStartFire;
                            bc.msFireLengthTime = msFireLengthTime;
                            bc.msIntervalWaitTime = msIntervalWaitTime;

                            bc.angle = angle;
                            bc.beamLength = beamLength;
                            bc.beamWidth = beamWidth;
                            bc.angleChangeTimer = angleChangeTimer;
                            bc.angleChangeSpeed = angleChangeSpeed;
                            bc.angleChangeTotalAmount = angleChangeTotalAmount;
                            bc.oscillate = oscillateBeam;
                            bc.beamType = (BeamCannon.BeamType)beamType;
                            bc.spread = spread;

                            // Ownership lookup: the first wall whose turretIDs contains this id
                            // gets the cannon through bossManager, with the id's position in that
                            // wall's list as the slot. If no wall lists it, the cannon stays in
                            // beamCannons for Draw to handle. This lookup is why Walls must be
                            // loaded before Turrets.
                            bool gotIt = true;
                            for (int wall = 0; wall < walls.Count; wall++)
                            {
                                for (int wID = 0; wID < walls[wall].turretIDs.Count; wID++)
                                {
                                    if (walls[wall].turretIDs[wID] == turr.id)
                                    {
                                        gotIt = false;
                                        this.bossManager.AddBeamCannon(bc, wID);
                                        break;
                                    }
                                }
                                if (!gotIt)
                                {
                                    break;
                                }
                            }

                            if (gotIt)
                            {
                                beamCannons.Add(bc);
                            }
                        }
                        else
                        {
                            Turret trt = (Turret)turr;
                            trt.turretType = turretType;
                            trt.fireDelay = fireDelay;
                            // Speed is stored in tenths, so 25 in the file gives a bullet speed of
                            // 2.5.
                            trt.bulletSpeed = speed * 0.1f;
                            trt.canRotate = canRotate;
                            trt.startingAngle = anglePos;
                            trt.degShotSpan = angleSpan;
                            trt.angleChange = angleChange;
                            trt.bulletsPerShot = bulletsPerShot;
                            trt.bulletSpeedChange = bulletSpeedChange;
                            trt.numShotsBeforeAngleChange = shotsBeforeAngleChange;
                            trt.angleChangeSpan = angleChangeSpan;
                            trt.oscillate = oscillate;
                            trt.numToSkip = numShotsToSkip;
                            trt.whenToSkip = msecWhenToSkip;
                            trt.colorR = colorR;
                            trt.colorG = colorG;
                            trt.colorB = colorB;
                            trt.isVisible = isVisible;
                            trt.life = bulletLifetime;
                            trt.bulletSize = bulletSize;
                            trt.maxShots = numShotsBeforeStopping;
                            trt.numAngleChanges = numAngleChanges;
                            trt.changeDirDelay = changeDirDelay;
                            trt.angleToChangeAfterDelay = angleChangeAfterDelay;

                            trt.stopAngleChangeAfterX = numAngleChangesBeforeStopChange;
                            trt.resumeAngleChangeAfterX = numAngleChangesBeforeResumeChange;
                            trt.invertAngleChanges = invertAngleChange;

                            // Fire and stop times are comma-separated ms values, and -1 or
                            // unparsable entries are dropped. An empty or absent attribute leaves
                            // its list empty, because splitting an empty string gives one entry
                            // that does not parse.
                            string[] ms = msecIntoToFire.Split(',');
                            for (int item = 0; item < ms.Length; item++)
                            {
                                int result;

                                if (int.TryParse(ms[item], out result))
                                {
                                    if (result != -1)
                                    {
                                        trt.msIntoToFire.Add(result);
                                    }
                                }
                            }

                            string[] mss = msecIntoToStopFiring.Split(',');
                            for (int item = 0; item < mss.Length; item++)
                            {
                                int result;

                                if (int.TryParse(mss[item], out result))
                                {
                                    if (result != -1)
                                    {
                                        trt.msToStopFiring.Add(result);
                                    }
                                }
                            }
                            // Init runs only after every field is set, and only for turrets. Beam
                            // cannons get no Init call here.
                            trt.Init((Turret.GunType)gunType);

                            // Turrets use the same ownership lookup as beam cannons, going to
                            // bossManager.AddTurret or else to turrets.
                            bool gotIt = true;
                            for (int wall = 0; wall < walls.Count; wall++)
                            {
                                for (int wID = 0; wID < walls[wall].turretIDs.Count; wID++)
                                {
                                    if (walls[wall].turretIDs[wID] == turr.id)
                                    {
                                        gotIt = false;
                                        this.bossManager.AddTurret(trt, wID);
                                        break;
                                    }
                                }
                                if (!gotIt)
                                {
                                    break;
                                }
                            }

                            if (gotIt)
                            {
                                turrets.Add(trt);
                            }
                        }

                        

                    }
                }

                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "NoteGroup")
                {
                    // Starts a new group. groupIndex counts groups from 1, numInGroup starts over,
                    // and the optional Powerup attribute, 0 when absent, applies to every
                    // following note until the next NoteGroup.
                    groupIndex++;
                    numInGroup = 0;

                    string pUpIndex = textReader.GetAttribute("Powerup");
                    if (pUpIndex != null)
                        groupPowerup = int.Parse(pUpIndex);
                    else
                        groupPowerup = 0;


                }

                else if (textReader.NodeType == XmlNodeType.Element && textReader.Name == "Note")
                {
                    // noteIndex is the note's position in load order. Ten positional attributes
                    // follow: spawn time, song time, enemy id, button, second button, hold length,
                    // colour, and x, y, z.
                    Note currentNote = new Note();
                    currentNote.noteIndex = songNotes.Count;
                    currentNote.groupIndex = groupIndex;
                    currentNote.powerupToDrop = groupPowerup;

                    textReader.MoveToFirstAttribute();
                    currentNote.MSToSpawn = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    currentNote.MSIntoSong = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    currentNote.BaddyID = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    currentNote.ButtonID = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    currentNote.SecondButtonId = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    currentNote.HoldLength = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    currentNote.NoteColor = textReader.ReadContentAsInt();
                    textReader.MoveToNextAttribute();
                    posX = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    posY = textReader.ReadContentAsFloat();
                    textReader.MoveToNextAttribute();
                    posZ = textReader.ReadContentAsFloat();

                    currentNote.Position = new Vector3(posX, posY, posZ);


                    // Two-button notes are normalised to the pairs 0-1 and 2-3, whatever second
                    // button the file gives. For example, button 3 with second button 7 becomes 2
                    // and 3. Button ids outside 0 to 3 are left as they are.
                    if (currentNote.SecondButtonId != -1)
                    {
                        switch (currentNote.ButtonID)
                        {
                            case 0:
                                currentNote.SecondButtonId = 1;
                                break;
                            case 1:
                                currentNote.ButtonID = 0;
                                currentNote.SecondButtonId = 1;
                                break;
                            case 2:
                                currentNote.SecondButtonId = 3;
                                break;
                            case 3:
                                currentNote.ButtonID = 2;
                                currentNote.SecondButtonId = 3;
                                break;
                        }
                    }


                    // An 11th attribute lists target ids, separated by commas; entries of -1 are
                    // dropped, and Int32.Parse throws on any other non-number. A 12th attribute
                    // sets chainDelay.
                    if (textReader.AttributeCount > 10)
                    {
                        textReader.MoveToNextAttribute();
                        string[] theIDs = textReader.ReadContentAsString().Split(',');
                        for (int i = 0; i < theIDs.Length; i++)
                        {
                            if (theIDs[i] != "-1")
                            {
                                currentNote.wallToAttackID.Add(Int32.Parse(theIDs[i]));
                            }
                        }
                    }

                    if (textReader.AttributeCount > 11)
                    {
                        textReader.MoveToNextAttribute();
                        currentNote.chainDelay = textReader.ReadContentAsInt();
                    }


                    // numInGroup counts from 1 within the current group.
                    currentNote.numInGroup = ++numInGroup;



                    // Enemies BADGUY1 to STEALTH and EXPLODYBITS get scale 1, and other ids keep the Note
                    // default.
                    switch (currentNote.BaddyID)
                    {
                        case BaddyManager.BADGUY1_ID:
                            currentNote.Scale = 1;
                            break;
                        case BaddyManager.CARRIER_ID:
                            currentNote.Scale = 1;
                            break;
                        case BaddyManager.EXPLODY_ID:
                            currentNote.Scale = 1;
                            break;
                        case BaddyManager.EXPLODYBITS_ID:
                            currentNote.Scale = 1;
                            break;
                        case BaddyManager.STEALTH_ID:
                            currentNote.Scale = 1;
                            break;
                        case BaddyManager.TWOHIT_ID:
                            currentNote.Scale = 1;
                            break;
                        case BaddyManager.HOLD_ID:
                            currentNote.Scale = 1;
                            break;
                    }

                    // read enemy path stuff
                    textReader.Read();

                    // The following element is the note's path. Its first attribute is the point
                    // count, and each point carries a beat-wait flag, pause, speed (times 0.2),
                    // and x, y, z.
                    textReader.MoveToFirstAttribute();
                    int numAppPos = textReader.ReadContentAsInt();
                    for (int i = 0; i < numAppPos; i++)
                    {
                        textReader.Read();

                        textReader.MoveToFirstAttribute();
                        bool attackRhythmPause = textReader.ReadContentAsBoolean();
                        textReader.MoveToNextAttribute();
                        int pause = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        int appPosSpeed = textReader.ReadContentAsInt();
                        textReader.MoveToNextAttribute();
                        posX = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        posY = textReader.ReadContentAsFloat();
                        textReader.MoveToNextAttribute();
                        posZ = textReader.ReadContentAsFloat();


                        AI_Node noteAppPos = new AI_Node();
                        noteAppPos.MaxSpeed = appPosSpeed * 0.2f;
                        noteAppPos.AdvanceToNextNodeOnBeat = attackRhythmPause;
                        noteAppPos.ChasePlayerOnNextNode = false;
                        noteAppPos.DelayBetweenNodes = pause;
                        noteAppPos.Position = new Vector3(posX, posY, posZ);
                        currentNote.AI_Path.ai_nodes.Add(noteAppPos);
                    }
                    // A note with no path points gets one default point 3 units further along Z,
                    // at MaxSpeed 2, so every note has at least one node.
                    if (numAppPos == 0)
                    {
                        numAppPos = 1;

                        AI_Node noteAppPos = new AI_Node();
                        noteAppPos.MaxSpeed = 2f;
                        noteAppPos.AdvanceToNextNodeOnBeat = false;
                        noteAppPos.ChasePlayerOnNextNode = false;
                        noteAppPos.DelayBetweenNodes = 0;
                        noteAppPos.Position = new Vector3(currentNote.Position.X, currentNote.Position.Y, currentNote.Position.Z + 3);
                        currentNote.AI_Path.ai_nodes.Add(noteAppPos);
                    }


                    // Initialize runs after the path and all attributes are set, and the note is
                    // stored in load order.
                    currentNote.Initialize();
                    songNotes.Add(currentNote);
                }

            }

            
            // Marks the last note of each run of equal groupIndex values. Group indexes 1, 1, 2
            // mark the second and third notes. Runs are judged by adjacency in load order.
            int currentGroup = songNotes.Count > 0 ? songNotes[0].groupIndex : 0;
            for (int con = 0; con < songNotes.Count; con++)
            {
                if (con == songNotes.Count - 1 || currentGroup != songNotes[con + 1].groupIndex)
                {
                    if (con < songNotes.Count - 1)
                        currentGroup = songNotes[con + 1].groupIndex;
                    songNotes[con].lastInGroup = true;
                }

                // Links each target id to objects, searching walls, attack-section walls, turrets
                // and beam cannons in that order. Within each list only the first match is taken,
                // but the same id can match in several lists. The first object linked moves the
                // note onto itself and hides the note. Every linked object takes the note's
                // chainDelay, so a later note that targets it overwrites the value.
                for (int IDs = 0; IDs < songNotes[con].wallToAttackID.Count; IDs++)
                {
                    if (songNotes[con].wallToAttackID[IDs] != -1)
                    {
                        for (int a = 0; a < walls.Count; a++)
                        {
                            if (walls[a].id == songNotes[con].wallToAttackID[IDs])
                            {
                                if (songNotes[con].attackWallOnRhythm.Count == 0)
                                {
                                    songNotes[con].Position = walls[a].matrix.Translation;
                                    songNotes[con].hiddenNote = true;
                                }
                                walls[a].chainDelay = songNotes[con].chainDelay;
                                songNotes[con].attackWallOnRhythm.Add(walls[a]);
                                break;
                            }
                        }
                        for (int b = 0; b < attackSectionWalls.Count; b++)
                        {
                            if (attackSectionWalls[b].id == songNotes[con].wallToAttackID[IDs])
                            {
                                if (songNotes[con].attackWallOnRhythm.Count == 0)
                                {
                                    songNotes[con].Position = attackSectionWalls[b].matrix.Translation;
                                    songNotes[con].hiddenNote = true;
                                }
                                attackSectionWalls[b].chainDelay = songNotes[con].chainDelay;
                                songNotes[con].attackWallOnRhythm.Add(attackSectionWalls[b]);
                                break;
                            }
                        }
                        for (int c = 0; c < turrets.Count; c++)
                        {
                            if (turrets[c].id == songNotes[con].wallToAttackID[IDs])
                            {
                                if (songNotes[con].attackWallOnRhythm.Count == 0)
                                {
                                    songNotes[con].Position = turrets[c].matrix.Translation;
                                    songNotes[con].hiddenNote = true;
                                }
                                turrets[c].chainDelay = songNotes[con].chainDelay;
                                songNotes[con].attackWallOnRhythm.Add(turrets[c]);
                                break;
                            }
                        }
                        for (int c = 0; c < beamCannons.Count; c++)
                        {
                            if (beamCannons[c].id == songNotes[con].wallToAttackID[IDs])
                            {
                                if (songNotes[con].attackWallOnRhythm.Count == 0)
                                {
                                    songNotes[con].Position = beamCannons[c].matrix.Translation;
                                    songNotes[con].hiddenNote = true;
                                }
                                beamCannons[c].chainDelay = songNotes[con].chainDelay;
                                songNotes[con].attackWallOnRhythm.Add(beamCannons[c]);
                                break;
                            }
                        }
                    }
                }
            }


            // Boss setup keyed on the loaded level's lowercased file name. In a matching level,
            // each wall that uses that level's boss model has its movement path emptied and is
            // handed to bossManager.SetBoss. Most cases also flag the shared ModelObject as a
            // boss, which makes Update skip bullet checks for every wall using that model. Any
            // extra models, turrets and beam cannons named in a case go to bossManager as well.
            for (int i = 0; i < walls.Count; i++)
            {
                switch (LevelManager.Instance.loadedLevel.fileName.ToLower())
                {
                    case "supremacy":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\supBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall supremacyBoss = walls[i];

                                supremacyBoss.movementPath.Clear();
                                supremacyBoss.movementPath = null;
                                supremacyBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref supremacyBoss);
                            }
                            break;
                        }

                    case "dynamo":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\dynamoBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall dynamoBoss = walls[i];

                                dynamoBoss.movementPath.Clear();
                                dynamoBoss.movementPath = null;
                                dynamoBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref dynamoBoss);
                            }
                            break;
                        }
                    case "esperanza":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\esperanzaBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall esperanzaBoss = walls[i];

                                esperanzaBoss.movementPath.Clear();
                                esperanzaBoss.movementPath = null;
                                esperanzaBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref esperanzaBoss);

                                // The tail model is loaded here, not in LoadContent, and
                                // registered with bossManager once.
                                bossManager.AddExtraModel(MediaManager.Instance.LoadModel(content, "Meshes\\Models\\esperanzaBossTail", "Meshes\\Textures\\esperanzaBossTexture", false));
                            }
                            break;
                        }
                    // This boss keeps its movement path, and its model is not flagged as a boss,
                    // so Update still checks bullets against it.
                    case "landofthelost":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\lotlBoss")
                            {
                                Wall lotlboss = walls[i];
                                bossManager.SetBoss(ref lotlboss);
                            }
                            break;
                        }
                    case "tempo":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\tempoBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall tempoBoss = walls[i];

                                tempoBoss.movementPath.Clear();
                                tempoBoss.movementPath = null;
                                tempoBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref tempoBoss);
                            }
                            break;
                        }
                    case "who":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\whoBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall whoBoss = walls[i];

                                whoBoss.movementPath.Clear();
                                whoBoss.movementPath = null;
                                whoBoss.movementPath = new List<AI_Node>();
                                // The boss is turned 90 degrees about Y before SetBoss.
                                whoBoss.rot.Y = MathHelper.ToRadians(90f);
                                bossManager.SetBoss(ref whoBoss);

                                // The arm model is loaded once and registered with bossManager
                                // twice.
                                int armModelIndex = MediaManager.Instance.LoadModel(content, "Meshes\\Models\\whoBossArm", "Meshes\\Textures\\whoBossTexture", false);
                                bossManager.AddExtraModel(armModelIndex);
                                bossManager.AddExtraModel(armModelIndex);

                                // Turrets with ids 9803, 9804 and 9805 leave the map's list for
                                // bossManager.extraTurrets. The index steps back after each
                                // removal so that no turret is skipped.
                                for (int tur = 0; tur < turrets.Count; tur++)
                                {
                                    if (turrets[tur].id == 9803 || turrets[tur].id == 9804 || turrets[tur].id == 9805)
                                    {
                                        bossManager.extraTurrets.Add(turrets[tur]);
                                        turrets.RemoveAt(tur--);
                                    }
                                }
                            }
                            break;
                        }
                    case "youbringtherain":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\ybtrBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall ybtrBoss = walls[i];

                                ybtrBoss.movementPath.Clear();
                                ybtrBoss.movementPath = null;
                                ybtrBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref ybtrBoss);

                                // The arm model is registered twice, and beam cannons 7320 and
                                // 7321 move into bossManager.extraBeamCannons.
                                int rightArmModelIndex = MediaManager.Instance.LoadModel(content, "Meshes\\Models\\ybtrBossArm", "Meshes\\Textures\\YBTRBossTexture");
                                bossManager.AddExtraModel(rightArmModelIndex);
                                bossManager.AddExtraModel(rightArmModelIndex);
                                for (int tur = 0; tur < beamCannons.Count; tur++)
                                {
                                    if (beamCannons[tur].id == 7320 || beamCannons[tur].id == 7321)
                                    {
                                        bossManager.extraBeamCannons.Add(beamCannons[tur]);
                                        beamCannons.RemoveAt(tur--);
                                    }
                                }
                            }
                            break;
                        }
                    case "oasis":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\oasisBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall oasisBoss = walls[i];

                                oasisBoss.movementPath.Clear();
                                oasisBoss.movementPath = null;
                                oasisBoss.movementPath = new List<AI_Node>();
                                // The boss is moved 20 up and 15 lower in Z and scaled to 1.25
                                // before SetBoss. Its thruster model is then registered twice.
                                oasisBoss.matrix.Translation += new Vector3(0, 20, -15);
                                oasisBoss.scale = 1.25f;
                                bossManager.SetBoss(ref oasisBoss);

                                int modelIndex = MediaManager.Instance.LoadModel(content, "Meshes\\Models\\oasisBossThruster", "Meshes\\Textures\\oasisBossTexture", false);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                            }
                            break;
                        }
                    case "themessage":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\messageBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall messageBoss = walls[i];

                                // Rotation speed is zeroed, along with the path, so this boss
                                // stays still unless bossManager moves it.
                                messageBoss.rotationSpeed = 0f;
                                messageBoss.movementPath.Clear();
                                messageBoss.movementPath = null;
                                messageBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref messageBoss);
                            }
                            break;
                        }
                    case "machinerhythm":
                        {
                            if (MediaManager.Instance.ModelList[walls[i].modelIndex].fileName == "Meshes\\Models\\machineBoss")
                            {
                                MediaManager.Instance.ModelList[walls[i].modelIndex].isBoss = true;

                                Wall machineBoss = walls[i];

                                machineBoss.movementPath.Clear();
                                machineBoss.movementPath = null;
                                machineBoss.movementPath = new List<AI_Node>();
                                bossManager.SetBoss(ref machineBoss);

                                // This case needs a wall with id 1918; without one, the pipe
                                // access below throws. That wall is hidden, its path is cleared,
                                // and its model becomes the first extra model, followed by twelve
                                // copies of the pipe model.
                                Wall pipe = null;

                                for (int wall = 0; wall < walls.Count; wall++)
                                {
                                    
                                    if (walls[wall].id == 1918)
                                    {
                                        pipe = walls[wall];
                                        break;
                                    }
                                }
                                pipe.movementPath.Clear();
                                pipe.draw = false;
                                pipe.visible = false;
                                bossManager.AddExtraModel(pipe.modelIndex);
                                int modelIndex = MediaManager.Instance.LoadModel(content, "Meshes\\Models\\machineBossPipe", "Meshes\\Textures\\machineBossTexture", false, "Meshes\\Textures\\machineBossTextureSpec");
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                bossManager.AddExtraModel(modelIndex);
                                // Beam cannon 2773, and turrets 2774 and 2775, move to
                                // bossManager's extra lists.
                                for (int item = 0; item < beamCannons.Count; item++)
                                {
                                    if (beamCannons[item].id == 2773)
                                    {
                                        bossManager.extraBeamCannons.Add(beamCannons[item]);
                                        beamCannons.RemoveAt(item--);
                                    }
                                }

                                for (int item = 0; item < turrets.Count; item++)
                                {
                                    if (turrets[item].id == 2774 || turrets[item].id == 2775)
                                    {
                                        bossManager.extraTurrets.Add(turrets[item]);
                                        turrets.RemoveAt(item--);
                                    }
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            lightsForHyperSection.Clear();
            lightsForHyperSection = new List<WallPointLight>();
            if (attackSectionWalls.Count > 0)
            {
                float biggZdis = attackSectionWalls[0].matrix.Translation.Z;
                float smallZdis = attackSectionWalls[attackSectionWalls.Count - 1].matrix.Translation.Z;
                for (int i = 0; i < attackSectionWalls.Count; i++)
                {
                    if (attackSectionWalls[i].matrix.Translation.Z > biggZdis)
                    {
                        biggZdis = attackSectionWalls[i].matrix.Translation.Z;
                    }
                    if (attackSectionWalls[i].matrix.Translation.Z < smallZdis)
                    {
                        smallZdis = attackSectionWalls[i].matrix.Translation.Z;
                    }
                }
            }

            #endregion

            // Progress is set to complete before the notes are handed over.
            LoadingScreen.amountLoaded = 1.0f;

            // The rhythm engine receives the notes in load order, already linked and with their
            // group ends marked.
            RhythmEngine.Instance.SongNotes.loadNotes(songNotes);

            textReader.Close();

            // Walls are sorted by descending Z and copied into a new list of the same Wall
            // objects. Update consumes that list from the front.
            walls.Sort(new Comparison<Wall>(this.SortWalls));
            wallsToDraw = new List<Wall>(walls.ToArray());
        }

        

        /// <summary>
        /// Removes the first beam cannon or turret with the given id from this map's own list. A
        /// beam cannon is shut down first; a turret is removed without a Shutdown call. An id that
        /// is not found is ignored, and objects held by bossManager are not touched.
        /// </summary>
        public void RemoveTurretFromList(int id, bool isBeamCannon)
        {
            if (isBeamCannon)
            {
                for (int i = 0; i < beamCannons.Count; i++)
                {
                    if (beamCannons[i].id == id)
                    {
                        beamCannons[i].Shutdown();
                        beamCannons[i] = null;
                        beamCannons.RemoveAt(i--);
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < turrets.Count; i++)
                {
                    if (turrets[i].id == id)
                    {
                        turrets[i] = null;
                        turrets.RemoveAt(i--);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Orders larger Z first, so walls at Z 10 and 5 sort as 10 then 5. Equal Z values compare
        /// as 0, so List.Sort may leave such walls in any order.
        /// </summary>
        private int SortWalls(Wall wall1, Wall wall2)
        {
            if (wall1.matrix.Translation.Z > wall2.matrix.Translation.Z)
            {
                return -1;
            }
            else if (wall1.matrix.Translation.Z < wall2.matrix.Translation.Z)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Queues a note's target list for the chain-reaction pass in Update. The list itself is
        /// stored, not copied, so Update's removals also empty the note's attackWallOnRhythm. Empty
        /// lists are not queued.
        /// </summary>
        public void QueueUpWallsToDestroy(List<Wall> attackWallOnRhythm)
        {
            if (attackWallOnRhythm.Count > 0)
            {
                wallsToDestroyInChainReaction.Add(attackWallOnRhythm);
            }
        }
    }
}
