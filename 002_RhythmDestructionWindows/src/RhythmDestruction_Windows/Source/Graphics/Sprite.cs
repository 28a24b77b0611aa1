/*
 * Wraps one Texture2D with a source rectangle and a scale, and draws it through a SpriteBatch. The
 * texture comes from the content pipeline, straight from a file, or from SetTexture, and it must
 * be set before any size query or draw. Most draw methods pass the position through
 * Program.game.Res.Convert2DPosition. Some of them also pass the scale through Convert2DScale. The
 * effect variants briefly swap the caller's open batch into additive mode and then reopen it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public class Sprite
    {
        /// <summary>
        /// Null until SetTexture or LoadContent runs; IsLoaded reports exactly this, and getWidth
        /// or getHeight on a null texture throws a NullReferenceException.
        /// </summary>
        private Texture2D mSpriteTexture;		// stores the picture for this image
        /// <summary>
        /// Starts as an all-zero rectangle. SetTexture leaves it unchanged, so after SetTexture
        /// alone DrawPartOfImage uses a 0x0 region until ChangeSourceRectangle is called.
        /// </summary>
        Rectangle m_SourceRectangle;			// stores the portion of the spritesheet to draw
        /// <summary>
        /// Used only by DrawPartOfImage, the DrawWholeImage overloads and DrawMenuBackground does
        /// not use it; the Draw overloads take their own scale.
        /// </summary>
        float m_fScale = 1.0f;

        public void Init()
        {

        }

        public Texture2D GetTexture()
        {
            return mSpriteTexture;
        }

        public void SetTexture(Texture2D image)
        {
            mSpriteTexture = image;
        }

        public void SetScale(float scale)
        {
            m_fScale = scale;
        }

        //gets the width of the entire image
        public int getWidth() { return mSpriteTexture.Width; }

        //gets the height of the entire image
        public int getHeight() { return mSpriteTexture.Height; }

        // loads the graphics for the sprite
        public void LoadContent(ContentManager content, string theAssetName)
        {
            mSpriteTexture = content.Load<Texture2D>(theAssetName);
            // Resets the source to the full texture, so a 256x64 image gives (0,0,256,64) and
            // DrawPartOfImage shows the whole picture until changed.
            ChangeSourceRectangle(0, 0, mSpriteTexture.Width, mSpriteTexture.Height);
        }

        // loads the graphics for the sprite
        public void LoadContent(string theAssetName)
        {
            // Loads the image straight from disk onto the game's GraphicsDevice, without the
            // content pipeline; backslashes become forward slashes, so "Art\\ship.png" is read as
            // "Art/ship.png".
            mSpriteTexture = Texture2D.FromFile(Program.game.GraphicsDevice, theAssetName.Replace('\\', '/'));
            ChangeSourceRectangle(0, 0, mSpriteTexture.Width, mSpriteTexture.Height);
        }

        public bool IsLoaded()
        {
            return (mSpriteTexture != null);
        }

        //Changes the sorce rectangle values
        public void ChangeSourceRectangle(int x, int y, int w, int h) {
            // Values are stored as given, with no check against the texture bounds.
            m_SourceRectangle.X = x;
            m_SourceRectangle.Y = y;
            m_SourceRectangle.Width = w;
            m_SourceRectangle.Height = h;
        }

        public void DrawPartOfImage(SpriteBatch theSpriteBatch, Vector2 Position)
        {
            // Draws only the stored source region, untinted, from its top-left corner, with the
            // sprite's own scale.
            theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), m_SourceRectangle, Color.White, 0.0f, Vector2.Zero, Program.game.Res.Convert2DScale(m_fScale), SpriteEffects.None, 0.0f);
        }

        public void DrawPartOfImageWithEffect(SpriteBatch theSpriteBatch, Vector2 Position, Color color, float rotation, float scale)
        {
            // Ends the batch the caller already began, so this must run inside an open Begin/End
            // pair; the restart in Immediate additive mode adds this one draw's colours onto what
            // is beneath.
            theSpriteBatch.End();
            theSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, transformMatrix: Program.game.Res.Scale);

            theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), m_SourceRectangle, color, rotation, Vector2.Zero, Program.game.Res.Convert2DScale(scale), SpriteEffects.None, 0.0f);

            theSpriteBatch.End();
            // Reopens the batch with BackToFront sorting and non-premultiplied blending, whatever
            // settings the caller had used, so later draws in the same pass get these settings.
            theSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
        }

        //Draws the whole picture to the screen
        public void DrawWholeImage(SpriteBatch theSpriteBatch, Vector2 Position) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), null, Color.White, 0.0f, Vector2.Zero, Program.game.Res.Convert2DScale(m_fScale), SpriteEffects.None, 0.0f); }

        public void DrawWholeImage(SpriteBatch theSpriteBatch, Vector2 Position, Color color) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), null, color, 0.0f, Vector2.Zero, Program.game.Res.Convert2DScale(m_fScale), SpriteEffects.None, 0.0f); }

        /// <summary>
        /// Rotates about the texture centre, found by integer division: a 65x33 texture gets origin
        /// (32,16).
        /// </summary>
        public void DrawWholeImage(SpriteBatch theSpriteBatch, Vector2 Position, float roation, Color color) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), null, color, roation, new Vector2(mSpriteTexture.Width / 2, mSpriteTexture.Height / 2), Program.game.Res.Convert2DScale(m_fScale), SpriteEffects.None, 0.0f); }

        public void DrawWholeImageToDestinationRect(SpriteBatch theSpriteBatch, Rectangle rect, Color color)
        {
            // Same as the full overload with no rotation and a zero origin.
            DrawWholeImageToDestinationRect(theSpriteBatch, rect, color, 0.0f, Vector2.Zero);
        }


        public void DrawWholeImageToDestinationRect(SpriteBatch theSpriteBatch, Rectangle rect, Color color, float rot, Vector2 origin)
        {
            // Only shifts the rectangle by the resolution offset, truncated to whole pixels, and
            // does not rescale its size: with an offset of (40,0), a rectangle at (10,10) is drawn
            // at (50,10).
            Vector2 offset = Program.game.Res.GetPosition2DOffset();
            rect.X += (int)offset.X;
            rect.Y += (int)offset.Y;

            theSpriteBatch.Draw(mSpriteTexture, rect, null, color, rot, origin, SpriteEffects.None, 0.0f);
        }

        //Draws the menu background
        public void DrawMenuBackground(SpriteBatch sb) { sb.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Vector2.Zero), null, Color.White, 0, Vector2.Zero, Program.game.Res.Convert2DScale(Program.game.Res.MenuSizeOffset), SpriteEffects.None, 0); }
        /// <summary>
        /// The Draw overloads convert the position but pass scale unchanged, unlike DrawWholeImage,
        /// which passes it through Convert2DScale.
        /// </summary>
        public void Draw(SpriteBatch theSpriteBatch, Vector2 Position, Color color, float rotation, Vector2 origin, Vector2 scale) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), null, color, rotation, origin, scale, SpriteEffects.None, 0.0f); }

        public void Draw(SpriteBatch theSpriteBatch, Vector2 Position, Color color, float rotation, Vector2 origin, float scale) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), null, color, rotation, origin, scale, SpriteEffects.None, 0.0f); }

        /// <summary>
        /// Takes an explicit source rectangle instead of the stored one.
        /// </summary>
        public void Draw(SpriteBatch theSpriteBatch, Rectangle source, Vector2 Position, Color color, float rotation, Vector2 origin, float scale) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), source, color, rotation, origin, scale, SpriteEffects.None, 0.0f); }

        public void Draw(SpriteBatch theSpriteBatch, Rectangle source, Vector2 Position, Color color, float rotation, Vector2 origin, Vector2 scale) { theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), source, color, rotation, origin, scale, SpriteEffects.None, 0.0f); }

        public void DrawNoResolutionDependence(SpriteBatch theSpriteBatch, Vector2 Position, Color color, float rotation, Vector2 origin, float scale)
        {
            // Neither position nor scale goes through Res here, so values are screen pixels as
            // given.
            theSpriteBatch.Draw(mSpriteTexture, Position, null, color, rotation, origin, scale, SpriteEffects.None, 0.0f);
        }

        public void DrawWithFadeEffects(SpriteBatch theSpriteBatch, Vector2 Position, Color color, float rotation, Vector2 origin, float scale)
        {
            // Same batch swap as DrawPartOfImageWithEffect, but it draws the whole texture with
            // the caller's origin.
            theSpriteBatch.End();
            theSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, transformMatrix: Program.game.Res.Scale);

            theSpriteBatch.Draw(mSpriteTexture, Program.game.Res.Convert2DPosition(Position), null, color, rotation, origin, Program.game.Res.Convert2DScale(scale), SpriteEffects.None, 0.0f);

            theSpriteBatch.End();
            theSpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
        }
    }
}
