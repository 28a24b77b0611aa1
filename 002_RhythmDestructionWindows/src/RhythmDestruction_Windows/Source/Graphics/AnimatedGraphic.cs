/*
 * Plays an animation whose frames are separate images loaded through MediaManager, keeping only
 * their content ids. Play starts a run. Each Draw then renders the current frame and advances a
 * fractional frame cursor by speed times the engine's speed offset, so the caller's draw loop
 * drives the timing. At the end of a run it reverses direction when looping, and otherwise stops.
 * When a hold length is set, the last frame is held for that many milliseconds before wrapping to
 * the first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Graphics
{
    class AnimatedGraphic
    {
        public List<int> graphicIds = new List<int>();
        /// <summary>
        /// Fractional frame cursor that Draw truncates to an index. At speed 0.5 and an offset of
        /// 1, each frame shows for two draws.
        /// </summary>
        private float currentId = 0;
        private bool animate = false;

        private bool pauseOnLastFrame = false;
        private float speed = 1;
        private bool looping = false;

        private int increment = 1;
        /// <summary>
        /// A value of -1 means no hold on the last frame. Any other value is milliseconds, measured
        /// against Environment.TickCount.
        /// </summary>
        private int pauseOnLastFrameLength = -1;
        /// <summary>
        /// Holds 0 while no hold is running, and otherwise the tick count at which the hold began.
        /// </summary>
        private int pauseTimer = 0;
        private bool playing = false;

        public void AddGraphicToAnimation(ContentManager content, string str, int width, int height, float scale)
        {
            graphicIds.Add(MediaManager.Instance.LoadImage(content, str, 1, width, height, scale));
        }

        /// <summary>
        /// Copies ids only, so both objects share the same loaded images. Unloading either one
        /// nulls the shared entries.
        /// </summary>
        public void DuplicateAnimatedGraphic(AnimatedGraphic graphic)
        {
            for (int i = 0; i < graphic.graphicIds.Count; i++)
            {
                this.graphicIds.Add(graphic.graphicIds[i]);
            }
        }

        public void SetLooping(bool loop)
        {
            looping = loop;
        }

        public bool IsAnimating()
        {
            return animate;
        }

        public void SetSettings(bool p_pauseOnLastFrame, float p_speed)
        {
            SetSettings(p_pauseOnLastFrame, p_speed, -1);
        }

        public void SetSettings(bool p_pauseOnLastFrame, float p_speed, int p_pauseLength)
        {
            this.pauseOnLastFrame = p_pauseOnLastFrame;
            this.speed = p_speed;
            this.pauseOnLastFrameLength = p_pauseLength;

        }

        /// <summary>
        /// Draw must not be called afterwards, because it reads spriteContainer from the entries
        /// nulled here.
        /// </summary>
        public void UnloadAnimatedGraphic()
        {
            for (int i = 0; i < graphicIds.Count; i++)
            {
                MediaManager.Instance.ContentList[graphicIds[i]].spriteContainer = null;
                MediaManager.Instance.ContentList[graphicIds[i]] = null;
            }
        }

        public void Play()
        {
            Play(-1);
        }

        /// <summary>
        /// Calls made while already animating are ignored. Play() passes -1, which clears any hold
        /// length set by SetSettings. With a delay, playback starts on the last frame, holds it for
        /// the delay, then wraps to frame 0 and plays forward.
        /// </summary>
        public void Play(int delay)
        {
            if ( !animate )
            {
                animate = true;
                currentId = 0;
                pauseTimer = 0;
                increment = 1;

                // Setting this options goes in reverse.
                pauseOnLastFrameLength = delay;
                if (delay != -1)
                {
                    currentId = graphicIds.Count - 1;
                    pauseOnLastFrame = true;
                }
            }
        }

        public Vector2 origin = Vector2.Zero;
        public float rot = 0;
        bool rotByOrigin = false;
        public void RotByOrigin()
        {
            rotByOrigin = true;
        }

        public void Draw(SpriteBatch sb, Vector2 pos, float scale)
        {
            // Math.Min returns a float that is then truncated. With 4 frames and currentId 2.7,
            // the index is 2.
            int index = (int)Math.Min(graphicIds.Count-1, currentId);
            // The origin is reset on every draw, so it stays at the top-left unless RotByOrigin
            // was called.
            origin = Vector2.Zero;

            Sprite s = MediaManager.Instance.ContentList[graphicIds[index]].spriteContainer;
            if ( rotByOrigin )
            {
                origin = new Vector2(s.GetTexture().Width * 0.5f, s.GetTexture().Height * 0.5f);
            }
            
            s.Draw(sb, pos, Color.White, rot, origin, scale);
            
            // Pausing the last frame till the destination is determined
            if (pauseOnLastFrameLength != -1 && index == graphicIds.Count - 1)
            {
                // The first draw on the last frame only stamps the start time and returns without
                // advancing.
                if (pauseTimer == 0)
                {
                    pauseTimer = Environment.TickCount;
                    return;
                }
                else if (Environment.TickCount - pauseTimer > pauseOnLastFrameLength)
                {
                    pauseTimer = 0;
                    // Once the hold has elapsed, for example after 500 ms for a delay of 500, the
                    // cursor wraps to 0 and advances within this same draw.
                    currentId = index = 0;
                }
                else
                {
                    return;
                }
            }

            if (animate)
            {
                // End animation, wasn't set to loop, continue to next level
                if (increment > 0 && index + 1 >= graphicIds.Count)
                {
                    if (looping)
                    {
                        increment = -1;
                        currentId += (increment * speed * GameEngine.GetSpeedOffset());
                    }
                    else
                    {
                        animate = false;
                        // With pauseOnLastFrame the cursor stays on the last frame after stopping.
                        // Otherwise it rewinds to the first frame.
                        if (!pauseOnLastFrame)
                        {
                            currentId = 0;
                        }
                    }
                }
                // End animation
                else if (increment < 0 && index - 1 < 0)
                {
                    if (looping)
                    {
                        increment = 1;
                        currentId += (increment * speed * GameEngine.GetSpeedOffset());
                    }
                    else
                    {
                        animate = false;
                        if (!pauseOnLastFrame)
                        {
                            currentId = 0;
                        }
                    }
                }
                else
                {
                    currentId += (increment * speed * GameEngine.GetSpeedOffset());
                }
                
            }
        }
    }
}
