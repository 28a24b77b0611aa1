/*
 * Keeps a single current level and forwards game-loop calls and queries to its map. LoadLevel
 * drops any previous level and builds a new Map from stage content and a level file. Update, Draw,
 * DrawMapBG and QueueUpWallsToDestroy do nothing while no level exists. The getters and
 * ShutdownCurrentMap read curLevel.map directly, so they need LoadLevel to have run since
 * Initialize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhythmDestruction_Windows.Source.Map
{
    class MapManager
    {
        Level curLevel = null;

        #region Singleton Declaration

        // singleton
        private static readonly MapManager m_MapManagerInstance = new MapManager();

        /// <summary>
        /// The private constructor makes Instance the only way to obtain a manager.
        /// </summary>
        private MapManager()
        {

        }

        public static MapManager Instance
        {
            get
            {
                return m_MapManagerInstance;
            }
        }

        #endregion

        #region Main Methods
        public void Initialize()
        {
            curLevel = null;
        }

        public Map GetCurrentLevel()
        {
            return curLevel.map;
        }

        /// <summary>
        /// Nulling the old map here does not call its Shutdown; that only happens through
        /// ShutdownCurrentMap.
        /// </summary>
        public void LoadLevel(string fileToLoad, ContentManager content, string stageName)
        {
            // Unload current map
            if (curLevel != null)
            {
                if (curLevel.map != null)
                {
                    curLevel.map = null;
                }
                
                curLevel = null;
            }

            // Create the new level
            curLevel = new Level();
            Map tileMap = new Map();
            tileMap.LoadContent(stageName);
            // The ".rd" extension is appended here, so fileToLoad is passed without it. For
            // example, "level1" reads "level1.rd". The map is attached to the level only after
            // both loads.
            tileMap.LoadEncryptedFile(fileToLoad+".rd", content);
            curLevel.map = tileMap;
            
        }

        public void ShutdownCurrentMap()
        {
            curLevel.map.Shutdown();
        }

        public void Update()
        {
            if (curLevel != null)
            {
                curLevel.map.Update();
            }
        }

        public void Draw(SpriteBatch sb, SampleArcBallCamera camera)
        {
            if (curLevel != null)
            {
                curLevel.map.Draw(sb, camera);
            }
        }

        /// <summary>
        /// This must be called after drawing the particle engine to ensure that the bg translucent layer shows
        /// infront of the glows
        /// </summary>
        public void DrawMapBG()
        {
            if ( curLevel != null )
            {
                curLevel.map.DrawBackground();
                curLevel.map.Draw2D();
            }
        }

        /// <summary>
        /// This is a linear search that returns the first wall with a matching id, or -1.
        /// GetWallFromIndex turns -1 or an out-of-range index into null.
        /// </summary>
        public int GetWallIndexFromID(int id)
        {
            for (int i = 0; i < curLevel.map.walls.Count; i++)
            {
                if (curLevel.map.walls[i].id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public Wall GetWallFromIndex(int index)
        {
            if (index >= 0 && curLevel.map.walls != null && index < curLevel.map.walls.Count)
            {
                return curLevel.map.walls[index];
            }

            return null;
        }

        public BossManager GetCurrentBoss()
        {
            return curLevel.map.bossManager;
        }

        public List<TileLocation> GetMapTileLocations()
        {
            return curLevel.map.layer0;
        }

        /// <summary>
        /// X holds the column count and Y the row count.
        /// </summary>
        public Vector2 GetNumRowsColumns()
        {
            return new Vector2(curLevel.map.numCollumns, curLevel.map.numRows);
        }

        public void QueueUpWallsToDestroy(List<Wall> attackWallOnRhythm)
        {
            if (curLevel != null)
            {
                curLevel.map.QueueUpWallsToDestroy(attackWallOnRhythm);
            }
        }

        #endregion
    }
}
