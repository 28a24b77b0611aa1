/*
 * Base class for collectable map items: subclasses set the model index and placement matrix and
 * override Update, Draw2D and OnCollision, which here do nothing or return false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Map
{
    public class Powerup
    {
        public float scale = 1f;
        public float rot = 0;

        public bool visible = true;

        protected int modelIndex;
        public Matrix matrix;

        public bool collected = false;

        public Powerup()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw()
        {
            // Scale first, then spin about Z, then the placement matrix, so rot turns the model
            // about its own origin before it is placed.
            Matrix worldMatrix = Matrix.CreateScale(scale) *
                Matrix.CreateRotationZ(rot) * matrix;

            Engine3D.Instance.DrawModel(modelIndex, null, worldMatrix, Color.White);
        }

        public virtual void Draw2D()
        {
        }

        public virtual bool OnCollision()
        {
            return false;
        }
    }
}
