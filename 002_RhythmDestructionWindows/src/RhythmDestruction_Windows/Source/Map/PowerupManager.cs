/*
 * A single shared registry of every powerup on the map, reached through Instance. Update ticks
 * each uncollected powerup and calls OnCollision when the living player comes within 2 units of
 * it. Draw and Draw2D also skip collected entries, so setting collected removes a powerup from
 * play without taking it out of the list. Token queries pick out TokenPowerup entries by type, and
 * Shutdown empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Map
{
    public class PowerupManager
    {
        private static readonly PowerupManager mPowerupManager;

        /// <summary>
        /// The static constructor builds the single instance before first use, and the private
        /// constructor blocks any others.
        /// </summary>
        static PowerupManager()
        {
            mPowerupManager = new PowerupManager();
        }

        private PowerupManager()
        {
        }
        public List<Powerup> powerups = new List<Powerup>();

        public static PowerupManager Instance
        {
            get { return mPowerupManager; }
        }

        public void Initialize()
        {
           
        }

        public void Shutdown()
        {
            // This empties the list without touching the powerups' particle systems or lights.
            powerups.RemoveRange(0,powerups.Count);
        }

        /// <summary>
        /// Returns the collected flag of the first TokenPowerup in list order, or false if the list
        /// holds none.
        /// </summary>
        public bool WasTokenCollected()
        {
            for (int i = 0; i < powerups.Count; i++)
            {
                // The as-cast yields null for other powerup types, so this test is true only for
                // TokenPowerup entries.
                if (powerups[i] as TokenPowerup is TokenPowerup)
                {
                    return ((TokenPowerup)powerups[i]).collected;
                }
            }
            return false;
        }
        /// <summary>
        /// Reveals every uncollected token; a token stays inert in Update, Draw and OnCollision
        /// until visible is true.
        /// </summary>
        public void ShowToken()
        {
            for (int i = 0; i < powerups.Count; i++)
            {
                if (powerups[i] as TokenPowerup is TokenPowerup)
                {
                    if (((TokenPowerup)powerups[i]).collected == false)
                    {
                        powerups[i].visible = true;
                    }
                }
            }
        }
        public void AddPowerup(Powerup pwrup)
        {
            powerups.Add(pwrup);
        }

        public void Update(GameTime gametime)
        {
            // update points powerups
           
            int num = 0;
            // OnCollision runs inside this foreach, so it must not add to or remove from powerups.
            foreach(Powerup pwr in powerups)
            {
                if (pwr.collected == false)
                {
                    pwr.Update(gametime);
                    
                    // Collision is a 2-unit radius around the player, tested only while the player
                    // is alive.
                    if (GameEngine.Instance.GetPlayer().GetIsAlive() && Vector3.Distance(pwr.matrix.Translation, GameEngine.Instance.GetPlayersPosition()) < 2.0f)
                    {
                        pwr.OnCollision();
                    }
                    
                }
                num++;
            }
        }

        public void Draw()
        {
            foreach (Powerup pwr in powerups)
            {
                if (pwr.collected == false)
                {
                    pwr.Draw();
                }
            }
        }

        public void Draw2D()
        {
            foreach (Powerup pwr in powerups)
            {
                if (pwr.collected == false)
                {
                    pwr.Draw2D();
                }
            }
        }
        
    }
}
