using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.AI
{
    /// <summary>
    /// Walks a parent through its nodes in order, then keeps the last heading for good once the
    /// final node is reached.
    /// </summary>
    public class AI_Path
    {
        public List<AI_Node> ai_nodes;
        public int currentNodeIdx;
        private bool active;
        private int shotTimer;
        private int numShotsFired;
        private int delayTimer;
        private bool updateRotation = true;
        private Vector3 unitForwardVector;
        private AI_Node curNode;
        private bool chasingPlayerOnX;
        private bool chasingPlayerOnY;

        /// <summary>
        /// Stays zero until the final node is reached; once non-zero, Update returns it on every
        /// later call and ignores the nodes.
        /// </summary>
        private Vector3 lastGoodVector = Vector3.Zero;

        public AI_Path()
        {
            ai_nodes = new List<AI_Node>();
            currentNodeIdx = 0;
            numShotsFired = 0;
            active = false;
            // -1 means "not waiting at a node"; any other value is the TickCount when the wait
            // began.
            delayTimer = -1;
            unitForwardVector = Vector3.Zero;
            updateRotation = true;
            chasingPlayerOnX = false;
            chasingPlayerOnY = false;
        }

        public bool Active
        {
            set
            {
                active = value;
            }
            get
            {
                return active;
            }
        }

        public void ActivateAI()
        {
            active = true;
            shotTimer = Environment.TickCount;
        }

        public void SetChasePlayer(bool val)
        {
            chasingPlayerOnX = val;
            chasingPlayerOnY = val;
        }

        /// <summary>
        /// currentNodeIdx is never moved past the last node by Update, so indexing is in range
        /// while the list is non-empty.
        /// </summary>
        public float GetNodeSpeed()
        {
            if (ai_nodes.Count == 0)
                return 0f;
            else return ai_nodes[currentNodeIdx].MaxSpeed;
        }
        /// <summary>
        /// Updates the movement along the path of the parent
        /// </summary>
        /// <returns>The status of the parent</returns>
        public Vector3 Update(Vector3 curPos, ref bool stopMoving, Vector3 lastPos)
        {
            Vector3 toReturn = Vector3.Zero;

            // Checked first so that reaching the final node locks the heading even if chase flags
            // change afterwards.
            if (lastGoodVector != Vector3.Zero) //we are on the last wall so stick with what we had
            {
                return lastGoodVector;
            }
            else
            {
                if (ai_nodes.Count != 0 && (!chasingPlayerOnX && !chasingPlayerOnY))
                {
                    //see if we have to wait a certain amount of time over this node - this is only for on-the-way delays
                    if (curNode != null && delayTimer != -1)
                    {
                        // TickCount is in milliseconds; with a delay of 500, the step onward
                        // happens on the first update more than 500 ms after arrival.
                        if (Environment.TickCount - delayTimer > curNode.DelayBetweenNodes)
                        {
                            //move onto the next node
                            if (ai_nodes[currentNodeIdx].AdvanceToNextNodeOnBeat) //this is if we are waiting to hit the next beat and then we update!
                            {
                                stopMoving = true;
                            }
                            else
                            {
                                stopMoving = false;
                            }
                            // The index is raised before the bounds check below, so the
                            // ChasePlayerOnNextNode read on the next line needs a node after the
                            // current one.
                            currentNodeIdx++;

                            if (ai_nodes[currentNodeIdx].ChasePlayerOnNextNode)//this node has a variable for if we are gonna start chasing the player on this node
                                chasingPlayerOnX = true;

                            delayTimer = -1;
                            numShotsFired = 0;
                            updateRotation = true;//shooting can begin
                            // Clamps to the last node so the lookup below stays in range.
                            if (currentNodeIdx >= ai_nodes.Count)
                                currentNodeIdx--;
                        }
                        else
                        {
                            stopMoving = true;
                        }

                    }   
                    
                    //get the next desired point
                    curNode = ai_nodes[currentNodeIdx];
                    unitForwardVector = curNode.Position - curPos;
                    // If curPos equals the node position this is a zero vector, and Normalize
                    // yields NaN components.
                    unitForwardVector.Normalize();
                    toReturn = unitForwardVector;

                    // 1.75 plus the wall's check distance is the arrival radius; delayTimer == -1
                    // keeps arrival from restarting a running wait.
                    if (Vector3.Distance(curPos, curNode.Position) < 1.75f + Wall.DISTANCE_CHECK && delayTimer == -1)
                    {
                        if (this.currentNodeIdx < this.ai_nodes.Count - 1)
                        {
                            // On an intermediate node this is still zero here, so the parent gets
                            // no heading while it waits.
                            toReturn = this.lastGoodVector;
                        }
                        else 
                        {
                            if (lastGoodVector == Vector3.Zero)
                            {
                                if (ai_nodes.Count > 1)
                                {
                                    // The final heading is the direction of the last path segment,
                                    // e.g. from (0,0,0) to (0,0,10) gives (0,0,1).
                                    lastGoodVector = ai_nodes[ai_nodes.Count - 1].Position - ai_nodes[ai_nodes.Count - 2].Position;
                                    lastGoodVector.Normalize();
                                }
                                else
                                {
                                    // With one node there is no segment, so the approach direction
                                    // is kept instead.
                                    lastGoodVector = unitForwardVector;
                                }
                            }
                            toReturn = lastGoodVector;
                        }

                        delayTimer = Environment.TickCount;
                    }
                } //end of default mode (delay timer for shooting and moving along a path)
                else if (chasingPlayerOnX && chasingPlayerOnY)
                {
                    toReturn = Vector3.Zero;
                }
                else //in case we have no more nodes etc etc, just stick with our last vector and keep goingm until the ShipAttacker gets near!
                {
                    toReturn = lastGoodVector;
                }
                return toReturn;
            }
        }

        public Vector3 UpdatePosition()
        {
            return unitForwardVector;
        }

        public bool GetChasePlayerOnX()
        {
            return chasingPlayerOnX;
        }

        public bool GetChasePlayerOnY()
        {
            return chasingPlayerOnY;
        }

        /// <summary>
        /// Returns true if the parent can attack based on it's current node
        /// </summary>
        public bool UpdateShootingInfo()
        {
            if (curNode != null)
            {
                if (curNode.FireDelay == -1)
                {
                    return false;
                }
            }
            return true;
        }

        public bool UpdateRotation()
        {
            if (updateRotation)
            {
                // Returns true once after each step to a new node, and once at start since the
                // flag begins true.
                updateRotation = false;//only update the rotation once per delay 
                return true;
            }
            else return false;
        }
    }
}
