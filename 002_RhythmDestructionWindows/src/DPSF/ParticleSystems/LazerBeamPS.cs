/*
 * Draws a beam of particle sprites from the player's ship toward destinationPos. Update walks from
 * the ship's world position toward the destination in 0.25-unit steps. It projects each step to a
 * screen point in a fixed pool of 300 slots and records how many steps it took in numToDraw. Draw
 * then renders that many sprites additively, each with its own rotation. Update has to run before
 * Draw so the points match the current frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;
using System.Xml.Serialization;
using RhythmDestruction_Windows.Source.Engine;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Draws a beam of particles from the player's ship to a destination
    /// </summary>
    [Serializable]
    class LazerBeamPS
    {
        #region Private Members
        public Vector3 destinationPos;

        public Vector3 startingPosition = new Vector3(0);
        public Vector3 lastPos = new Vector3(0);

        public int ID = 0;
        private static int UNIQUE_ID = 0;

        List<Vector2> positions = new List<Vector2>();
        List<float> rots = new List<float>();
        #endregion

        #region Info
        public LazerBeamPS()
        {
            ID = UNIQUE_ID++;

            // The 300 slots cap the beam at 300 steps, about 75 units. If the destination is not
            // reached within them, numToDraw stays 0 and Draw shows nothing.
            for (int i = 0; i < 300; i++)
            {
                positions.Add(Vector2.Zero);
            }

            for (int i = 0; i < 300; i++)
            {
                rots.Add(MathHelper.ToRadians(Helper.RandomBetween(0, 359)));
            }
        }
        #endregion

        #region Update Methods

        int numToDraw = 0;
        public void Update()
        {
            lastPos = GameEngine.Instance.GetPlayer().shipWorldPos;
            numToDraw = 0;
            for (int i = 0; i < positions.Count; i++)
            {
                // The walk stops once it is within 0.3 units, which is more than one step, so it
                // never overshoots. For example, a distance of 1.0 goes to 0.75, then 0.5, then
                // 0.25, and stops with numToDraw = 3.
                if (Vector3.Distance(lastPos, destinationPos) < 0.3f)
                {
                    numToDraw = i;
                    break;
                }
                Vector3 step = (destinationPos - lastPos);
                step.Normalize();
                Vector3 pos = lastPos + step * 0.25f;
                positions[i] = Engine3D.Instance.Point3DToScreen2D(pos);

                lastPos = pos;
            }
        }
        #endregion

        #region Draw Methods

        public void Draw()
        {
            // Begin and End are paired inside this method, so the caller must not have this
            // SpriteBatch already open.
            RhythmDestruction_Windows.Program.game.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);
            for (int i = 0; i < numToDraw; i++)
            {
                ParticleEngine.Instance.specialParticle.Draw(RhythmDestruction_Windows.Program.game.SpriteBatch, positions[i], Color.LightBlue, rots[i], new Vector2(32, 32), 1.0f);
                if (Helper.RandomBetween(0, 10) > 8)
                {
                    rots[i] = MathHelper.ToRadians(Helper.RandomBetween(0, 359));
                }
            }
            RhythmDestruction_Windows.Program.game.SpriteBatch.End();
        }
        #endregion



    }
}
