using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Graphics
{
    // This class is used for drawing the different types of worlds available in the game.
    public class WorldBackground
    {
        /// <summary>
        /// Only SPACE and OCEAN are handled. For LAND and VOLCANO every switch below falls through
        /// and does nothing.
        /// </summary>
        public enum BackgroundType
        {
            SPACE,
            OCEAN,
            LAND,
            VOLCANO,
        }

        // Private members:
        private BackgroundType backgroundType = BackgroundType.SPACE;

        /// <summary>
        /// Initialize creates only the member that matches the current type, and the other one
        /// stays null.
        /// </summary>
        private Water waterBackground = null;
        private SpaceBackground spaceBackground = null;
        /// <summary>
        /// Only the ocean Draw assigns this, through its ref parameter. For space it stays null, so
        /// GetTexture returns null.
        /// </summary>
        private Texture2D renderTarget = null;

        // Creates the actual world.
        public void Initialize()
        {
            // Call this after SetBackGroundType and before LoadContent, Reset, Update or Draw,
            // which all dereference the member built here. Calling them first, or changing the
            // type without calling Initialize again, throws NullReferenceException.
            switch (backgroundType)
            {
                case BackgroundType.SPACE:
                    {
                        spaceBackground = new SpaceBackground();
                        spaceBackground.Initialize();
                        // The shadow flag is global engine state chosen by world type. It only
                        // changes when Initialize runs again.
                        GameEngine.Instance.DrawShadows = false;
                        break;
                    }
                case BackgroundType.OCEAN:
                    {
                        waterBackground = new Water();
                        waterBackground.Initialize();
                        GameEngine.Instance.DrawShadows = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the type of the back ground.
        /// </summary>
        /// <param name="bgt">The BGT.</param>
        public void SetBackGroundType(BackgroundType bgt)
        {
            backgroundType = bgt;
        }

        /// <summary>
        /// Gets the type of the back ground.
        /// </summary>
        /// <returns></returns>
        public BackgroundType GetBackGroundType()
        {
            return backgroundType;
        }

        /// <summary>
        /// Loads the content for our background
        /// </summary>
        public void LoadContent()
        {
            switch (backgroundType)
            {
                case BackgroundType.SPACE:
                    {
                        spaceBackground.LoadContent();
                        break;
                    }
                case BackgroundType.OCEAN:
                    {
                        // The ocean has nothing to load here.
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets our world to the original state. I.E. The camera view is 0.
        /// </summary>
        public void Reset()
        {
            switch (backgroundType)
            {
                case BackgroundType.SPACE:
                    {
                        spaceBackground.ResetBackground();
                        break;
                    }
                case BackgroundType.OCEAN:
                    {
                        waterBackground.ResetBackground();
                        break;
                    }
            }
        }

        /// <summary>
        /// Gets the texture.
        /// </summary>
        /// <returns></returns>
        public Texture2D GetTexture()
        {
            return renderTarget;
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="cameraXPos"></param>
        public void Update(float cameraXPos)
        {
            switch (backgroundType)
            {
                case BackgroundType.SPACE:
                    {
                        spaceBackground.Update(GameEngine.gameTime, cameraXPos);
                        break;
                    }
                case BackgroundType.OCEAN:
                    {
                        waterBackground.Update(GameEngine.gameTime);
                        break;
                    }
            }
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw()
        {
            switch (backgroundType)
            {
                case BackgroundType.SPACE:
                    {
                        spaceBackground.Draw();

                        break;
                    }
                case BackgroundType.OCEAN:
                    {
                        // renderTarget is passed by ref so the water can replace it. GetTexture
                        // returns whatever the water assigned last.
                        waterBackground.Draw(GameEngine.gameTime, ref renderTarget);
                        break;
                    }
            }

        }

        /// <summary>
        /// Draws the layers that are part of space
        /// </summary>
        public void DrawGasLayeras()
        {
            // Gas layers are skipped below MEDIUM quality. The comparison depends on
            // GRAPHICS_QUALITY being declared from low to high.
            if (GameEngine.graphicsSettings < GameEngine.GRAPHICS_QUALITY.MEDIUM) return; // performance

            switch (backgroundType)
            {
                case BackgroundType.SPACE:
                    {
                        spaceBackground.DrawGasLayers();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
    }
}
