/*
 * Draws the scrolling space backdrop: one of five large textures chosen by the loaded level, 15
 * twinkling stars, and a Starfield gas layer drawn through a separate call. Initialize must run
 * before LoadContent, since it creates the Starfield that LoadContent loads. Update moves the
 * backdrop down slowly and shifts it opposite to the camera's X position. Stars and the gas layer
 * are updated, and stars drawn, only at MEDIUM graphics quality or higher.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Menu;
using System;
using System.Collections.Generic;
#endregion
namespace RhythmDestruction_Windows.Source.Graphics
{
    class SpaceBackground
    {
        /// <summary>
        /// Each star stays idle until a random trigger starts a fade. An invisible star is moved to
        /// a new random place and fades in; a visible star fades out.
        /// </summary>
        private class TwinklingStar
        {
            /// <summary>
            /// position is the star's own location and drifts down over time; worldPos adds camera
            /// parallax and is what Draw uses.
            /// </summary>
            public Vector2 worldPos = Vector2.Zero,
                position;
            public float alpha,
                scale;

            public enum FadeState
            {
                IDLE,
                FADE_IN,
                FADE_OUT
            };

            public FadeState fadeState = FadeState.IDLE;

            /// <summary>
            /// At a speed offset of 1, a full fade from 0 to 1 takes about 67 updates (1 / 0.015).
            /// </summary>
            public static float FADE_SPEED = 0.015f;

            public TwinklingStar()
            {
                Reset();
            }
            private void Reset()
            {
                // The coordinates are unscaled screen units, because Draw applies the resolution
                // scale matrix. The larger scale also speeds the star's drift and parallax.
                position = new Vector2(Helper.Helper.RandomBetween(-100, 1350), Helper.Helper.RandomBetween(-20, 700));
                scale = Helper.Helper.RandomBetween(0.25f, 1);
            }

            public void Update()
            {
                if (fadeState == FadeState.IDLE)
                {
                    // There is a 5% chance per idle update. alpha starts at 0, so a new star's
                    // first fade is always a fade-in at a fresh position.
                    if (Helper.Helper.RandomBetween(0.0f, 1.0f) < 0.05f)
                    {
                        if (alpha <= 0)
                        {
                            Reset();
                            fadeState = FadeState.FADE_IN;
                        }else
                        {
                            fadeState = FadeState.FADE_OUT;
                        }
                    }
                }

                switch (fadeState)
                {
                    case FadeState.FADE_IN:
                        alpha += FADE_SPEED * GameEngine.GetSpeedOffset();
                        if (alpha >= 1)
                        {
                            alpha = 1;
                            fadeState = FadeState.IDLE;
                        }
                        break;
                    case FadeState.FADE_OUT:
                        alpha -= FADE_SPEED * GameEngine.GetSpeedOffset();
                        if (alpha <= 0)
                        {
                            alpha = 0;
                            fadeState = FadeState.IDLE;
                        }
                        break;
                }

                // The parallax grows with star size. Example: scale 0.5 with camera target X 10
                // gives an offset of 10 × -0.5 × 4 = -20.
                worldPos.X = position.X + Engine.Engine3D.Instance.GetCamera().Target.X * -scale * 4;
                // Stars do not wrap around the screen; only a later fade-in moves a star back into
                // range.
                position.Y += scale * 0.05f * GameEngine.GetSpeedOffset();
                worldPos.Y = position.Y;
                
            }
        }

        /// <summary>
        /// These hold indices into MediaManager.Instance.ContentList. LoadContent adds five, and
        /// Draw picks one by the level's bg value.
        /// </summary>
        private List<int> spaceImages = new List<int>();
        private List<TwinklingStar> stars = new List<TwinklingStar>();

        public void Initialize()
        {
            bgPos = new Vector2(0, 0);
            movement = 0;
            // With movement at 0, the starting position is (cos 0, sin 0) × 2048 = (2048, 0).
            starfield = new Starfield(Vector2.Multiply(new Vector2((float)Math.Cos(movement / starsParallaxPeriod), (float)Math.Sin(movement / starsParallaxPeriod)), starsParallaxAmplitude), GameEngine.Instance.getMainGraphicsDevice(), GameEngine.Instance.getContentManager());
            // The list is rebuilt, so calling Initialize again replaces all stars rather than
            // adding to them.
            stars = new List<TwinklingStar>();
            for(int i = 0; i < 15; i++)
            {
                stars.Add(new TwinklingStar());
            }
        }

        public void LoadContent()
        {
            starfield.LoadContent();
            for (int i = 1; i <= 5; i++)
            {
                spaceImages.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),"Textures/space" + i, 1, 1300, 1500, 1.0f));
            }
            // The texture's top starts far above the screen. Example: a screen height of 720 gives
            // Y = -7880, and Update then drifts it down. ResetBackground uses -1650 instead.
            bgPos = new Vector2(0, -8600 + Program.game.Res.ScreenHeight);
            starImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles/starTwinkle", 1, 1, 1, 1.0f);
        }

        public void ResetBackground()
        {
            bgPos = new Vector2(0, -1650 + Program.game.Res.ScreenHeight);
        }

        private const float starsParallaxPeriod = 100, starsParallaxAmplitude = 2048;
        private Starfield starfield;

        private double movement;
        private Vector2 starFieldPosition;
        private Vector2 bgPos = new Vector2(0, 0);


        private int starImage;

        public void Update(GameTime gameTime, float cameraXPos)
        {

            movement += gameTime.ElapsedGameTime.TotalSeconds;
            // This traces a circle of radius 2048 with a period of 2π × 100, about 628 seconds.
            starFieldPosition = Vector2.Multiply(new Vector2((float)Math.Cos(movement / starsParallaxPeriod), (float)Math.Sin(movement / starsParallaxPeriod)), starsParallaxAmplitude);

            // Drift is 0.05 per update, scaled by game speed. X is set anew each frame to five
            // times the camera offset in the opposite direction, minus 28.
            bgPos.Y += 0.05f * GameEngine.GetSpeedOffset();
            bgPos.X = -cameraXPos * 5 - 28;

            if (GameEngine.graphicsSettings >= GameEngine.GRAPHICS_QUALITY.MEDIUM)
            {
                for (int i = 0; i < stars.Count; i++)
                {
                    stars[i].Update();
                }
                starfield.UpdateGasLayer(cameraXPos);
            }
            
        }


        public void Draw()
        {

            // The background texture is drawn with non-premultiplied blending in its own batch.
            // Stars then use a second, additive batch, so they only brighten what lies behind
            // them.
            GameEngine.Instance.getMainSpriteBatch().Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            // The level's bg value must be 0 to 4 to index the five loaded textures.
            Image image = MediaManager.Instance.ContentList[spaceImages[LevelManager.Instance.loadedLevel.bg]];
            image.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), bgPos, Color.White, 0.0f, Vector2.Zero, 1.1f);

            GameEngine.Instance.getMainSpriteBatch().End();

            if (GameEngine.graphicsSettings >= GameEngine.GRAPHICS_QUALITY.MEDIUM)
            {
                GameEngine.Instance.getMainSpriteBatch().Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.Additive, transformMatrix: Program.game.Res.Scale);
                image = MediaManager.Instance.ContentList[starImage];
                for (int i = 0; i < stars.Count; i++)
                {
                    // The star's alpha becomes the colour's alpha, so an idle star at 0 is
                    // invisible.
                    image.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(), stars[i].worldPos, new Color(Color.White, stars[i].alpha), 0.0f, Vector2.Zero, stars[i].scale);
                }
                GameEngine.Instance.getMainSpriteBatch().End();
            }
        }

        public void DrawGasLayers()
        {
            starfield.DrawGasLayer();
        }

    }
}
