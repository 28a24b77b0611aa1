/*
 * Holds the settings for one waypoint that AI_Path reads while steering an attacker: where to go,
 * how long to wait there, firing rules, speed, and what happens on arrival. Each property wraps a
 * field with a default, so a node from the empty constructor is usable as is.
 */
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.AI
{
    /// <summary>
    /// Rules to follow while following a path through the AI designations
    /// 
    /// Any attacker can have one or more paths
    /// </summary>
    public class AI_Node
    {
        /// <summary>
        /// Marker value meaning no limit; MaxShots starts with it.
        /// </summary>
        public static int INFINITE = -1;

        private Vector3 position;
        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        /// <summary>
        /// AI_Path treats -1 here as meaning this node may not shoot, so UpdateShootingInfo returns
        /// false; any other value lets it return true.
        /// </summary>
        private int fireDelay = 200;
        public int FireDelay
        {
            get
            {
                return fireDelay;
            }
            set
            {
                fireDelay = value;
            }
        }

        private int maxShots = INFINITE;
        public int MaxShots
        {
            get
            {
                return maxShots;
            }
            set
            {
                maxShots = value;
            }
        }

        /// <summary>
        /// AI_Path compares this against Environment.TickCount differences, so it is in
        /// milliseconds; with 0, the path advances as soon as any time has passed after arrival.
        /// </summary>
        private int delayTimerTillNextNode = 0;
        public int DelayBetweenNodes
        {
            get
            {
                return delayTimerTillNextNode;
            }
            set
            {
                delayTimerTillNextNode = value;
            }
        }

        /// <summary>
        /// The speed to which this node has to adjust to
        /// </summary>
        private float maxSpeed = Note.DEFAULT_UNIT_SPEED;
        public float MaxSpeed
        {
            get
            {
                return maxSpeed;
            }
            set
            {
                maxSpeed = value;
            }
        }

        private bool advanceToNextNodeOnBeat = false;
        public bool AdvanceToNextNodeOnBeat
        {
            get
            {
                return advanceToNextNodeOnBeat;
            }
            set
            {
                advanceToNextNodeOnBeat = value;
            }
        }

        /// <summary>
        /// AI_Path reads this on the node it has just advanced to; when true, it sets only
        /// chasingPlayerOnX, which skips node following from then on.
        /// </summary>
        private bool chasePlayerOnNextNode = false;
        public bool ChasePlayerOnNextNode
        {
            get
            {
                return chasePlayerOnNextNode;
            }
            set
            {
                chasePlayerOnNextNode = value;
            }
        }

        public AI_Node()
        {
        }
    }
}
