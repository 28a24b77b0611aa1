/*
 * Builds a static registry of enemy types, where each NPC record holds a name, size, speed and the
 * indices of the 3D models loaded through MediaManager. A shared list of hold-indicator image
 * indices sits beside it. The single instance's LoadContent calls LoadBaddy once per type in a
 * fixed order, so each record's position in the list equals the matching *_ID constant, and
 * getEnemyFromList reads records back by that index. LoadBaddy fills a record, then
 * LoadModelsAndTextures picks its models by file name, and only after that is the record appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Baddy
{
    /// <summary>
    /// This will support multiple types of enemies where the enemy name will be read from a level file. 
    /// </summary>
    public class NPC
    {
        public int SpriteIdentifier;

        public string fileName;
        public int width;
        public int height;
        public string name;
        /// <summary>
        /// LoadBaddy sets this to 5 for every enemy type, whatever the name.
        /// </summary>
        public float speed;
        public int texture;
        public Engine.Material material;
        public List<BulletManagement.Gun> guns = new List<BulletManagement.Gun>();
        /// <summary>
        /// Holds model indices returned by MediaManager.LoadModel. It gets one entry for most types
        /// and four for "badguy", and stays empty for a name the switch in LoadModelsAndTextures
        /// does not list.
        /// </summary>
        public List<int> modelIndex = new List<int>();

        public void LoadContent() { }
        public void LoadTexture(Microsoft.Xna.Framework.Content.ContentManager content, String textureName, int w, int h) {
        }
    }
    /// <summary>
    /// A singleton: the private constructor and the eagerly initialised static field give exactly
    /// one instance, reached through Instance, while the data lives in static fields.
    /// </summary>
    public sealed class BaddyManager
    {
        /// <summary>
        /// Each ID is the list index where the matching LoadBaddy call in LoadContent lands, so
        /// these constants and that call order must change together.
        /// </summary>
        public const int BADGUY1_ID = 0;
        public const int HOLD_ID = 1;
        public const int TWOHIT_ID = 2;
        public const int EXPLODY_ID = 3;
        public const int CARRIER_ID = 4;
        public const int STEALTH_ID = 5;
        public const int SNAKE_ID = 6;
        public const int SNAKE_TAIL_ID = 7;

        public const int EXPLODYBITS_ID = 8;

        public const int NUM_HOLD_FRAMES = 16;

        /// <summary>
        /// Static and filled once with NUM_HOLD_FRAMES image indices, so callers can cycle through
        /// them as animation frames.
        /// </summary>
        public static List<int> holdIndicator;

        /// <summary>
        /// Shared by every caller; entries are only ever appended, never removed.
        /// </summary>
        private static List<NPC> baddies = new List<NPC>();
        private static readonly BaddyManager baddyInstance = new BaddyManager();

        // the list of what colors of eyes can be put on enemies
        public const int GREEN = 0;
        public const int RED = 1;
        public const int BLUE = 2;
        public const int PURPLE = 3;

        private BaddyManager() { }
        public static BaddyManager Instance
        {
            get
            {
                return baddyInstance;
            }
        }

        /// <summary>
        /// Plain list indexing, so an index outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public NPC getEnemyFromList(int index) { return baddies[index]; }
        /// <summary>
        /// Returns the same value as BADGUY1_ID.
        /// </summary>
        public int getDefaultBadGuyIdentifier() { return 0; } // 0 should point to baddie 1 (chosen randomly as the default?)
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Call order fixes the list indices: badguy 0, hold 1, twohit 2, explody 3, carrier 4,
            // stealth 5, snake 6, the second snake 7, explodybits 8.
            LoadBaddy("badguy", 104, 122);
            LoadBaddy("hold", 250, 150);
            LoadBaddy("twohit", 64, 64);
            LoadBaddy("explody", 64, 64);
            LoadBaddy("carrier", 64, 64);
            LoadBaddy("stealth", 128, 104);
            LoadBaddy("snake", 150, 150);
            // This second "snake" entry fills the SNAKE_TAIL_ID slot, so the tail gets the same
            // model as the snake head.
            LoadBaddy("snake", 150, 150);
            LoadBaddy("explodybits", 32,32);

            // Load the list of hold indicators so they can be cycled through
            if (holdIndicator == null)
            {
                // The null check above means the frames load only on the first call. baddies, by
                // contrast, gets nine more entries each time LoadContent runs, though the first
                // nine keep their indices.
                holdIndicator = new List<int>();
                for (int i = 0; i < NUM_HOLD_FRAMES; ++i)
                {
                    // Loads files holdIndicator0 through holdIndicator15 in order, so list
                    // position i is frame i.
                    holdIndicator.Add(MediaManager.Instance.LoadImage(content,
                        "Buttons\\holdIndicator\\holdIndicator" + i.ToString(), 1, 1, 1));
                }
            }
        }

        //Load in a badguy... Note there will be arbitrary names.   Just make up stuff :) 
        public void LoadBaddy(String enemyName, int width, int height)
        {
            // Name and fileName get the same string, and fileName is what LoadModelsAndTextures
            // switches on.
            NPC nuclearMicrowave;
            nuclearMicrowave = new NPC();
            nuclearMicrowave.name = enemyName;
            nuclearMicrowave.fileName = enemyName;
            nuclearMicrowave.speed = 5f;
            nuclearMicrowave.width = width;
            nuclearMicrowave.height = height;
            LoadModelsAndTextures(ref nuclearMicrowave);
            baddies.Add(nuclearMicrowave);


        }
        /// <summary>
        /// Uses the engine's content manager rather than the one passed to LoadContent. Carrier and
        /// snake load a model with no texture path.
        /// </summary>
        private void LoadModelsAndTextures(ref NPC npc)
        {
            switch (npc.fileName)
            {
                case "hold":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\holdShip", "Meshes\\Textures\\holdshiptexture"));
                    break;
                case "explody":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\breakShip", "Meshes\\Textures\\BreakShipTexture"));
                    break;
                case "explodybits":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\missile", "Meshes\\Textures\\missileTexture"));
                    break;
                case "twohit":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\2Hit", "Meshes\\Textures\\2HitTexture"));
                    break;
                // The four generic enemy models land at modelIndex 0 to 3 in this order.
                case "badguy":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\genericEnemy_01", "Meshes\\Textures\\enemy1Texture"));
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\genericEnemy_02", "Meshes\\Textures\\enemy2Texture"));
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\genericEnemy_03", "Meshes\\Textures\\enemy3Texture"));
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\genericEnemy_04", "Meshes\\Textures\\enemy4Texture"));
                    break;
                case "stealth":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\bomber", "Meshes\\Textures\\bomberTexture"));
                    break;
                case "carrier":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\carrier"));
                    break;
                case "snake":
                    npc.modelIndex.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(),
                        "Meshes\\Models\\genericEnemy_01"));
                    break;
            }
            npc.LoadContent();
        }
        public void Update() { }

        //Note - the draw is taken care of inside of map class so do not draw baddies here (: 
        public void Draw(SpriteBatch sb) { }
    }
}
