/*
 * Describes one point light whose position, colour, range and falloff are copied into a shader
 * structure by UpdateLight. The range fades in from zero: Update raises a private fade factor
 * toward 1 each frame, and UpdateLight multiplies the range by that factor, so a new light grows
 * to full reach instead of appearing at once.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RhythmDestruction_Windows.Source.Engine
{
    public class PointLight
    {
        // position of current point light
        private Vector4 positionValue;

        // accessor for current light position
        public Vector4 Position
        {
            get
            {
                return positionValue;
            }
            set
            {
                positionValue = value;
            }
        }

        /// <summary>
        /// Defaults to -1 until a caller assigns a wall id.
        /// </summary>
        private int wallID = -1;
        public int WallID
        {
            get { return wallID; }
            set { wallID = value; }
        }

        // diffuse color of the current light
        private Vector4 colorValue = new Vector4(1, 1, 1, 1);

        // accessor for diffuse light color.
        public Vector4 Color
        {
            get
            {
                return colorValue;
            }
            set
            {
                colorValue = value;
            }
        }

        // the distance the light spreads from its position.
        private float rangeValue = 10f;
        private float falloffValue= 1;
        // accessor for spread.
        public float Range
        {
            get
            {
                return rangeValue;
            }
            set
            {
                rangeValue = value;
            }
        }

        /// <summary>
        ///  The falloff used in light.
        /// </summary>
        public float Falloff
        {
            get
            {
                return falloffValue;
            }
            set
            {
                falloffValue = value;
            }
        }

        // Function to construct light.
        public PointLight(Vector4 initialPosition)
        {
            this.positionValue = initialPosition;
        }

        /// <summary>
        /// The effect parameter must be a structure with members named position, falloff, range and
        /// color; the range sent is scaled by the fade factor, so a range of 10 at fade 0.5 is sent
        /// as 5.
        /// </summary>
        public void UpdateLight(EffectParameter lightParameter)
        {
            lightParameter.StructureMembers["position"].SetValue(positionValue);
            lightParameter.StructureMembers["falloff"].SetValue(falloffValue);
            lightParameter.StructureMembers["range"].SetValue(rangeValue*fadeInValue);
            lightParameter.StructureMembers["color"].SetValue(colorValue);
        }

        /// <summary>
        /// Fade factor between 0 and 1; it starts at 0, so a new light adds no range until Update
        /// has run.
        /// </summary>
        float fadeInValue = 0f;
        public void Update()
        {
            if (fadeInValue != 1f)
            {
                // Steps by 0.05 scaled by the game speed offset, so at an offset of 1 full range
                // is reached after about 20 updates; the clamp below keeps the factor from passing
                // 1.
                fadeInValue += (.05f) * GameEngine.GetSpeedOffset();

                if(fadeInValue > 1f)
                    fadeInValue = 1f;
            }
        }
    }
}
