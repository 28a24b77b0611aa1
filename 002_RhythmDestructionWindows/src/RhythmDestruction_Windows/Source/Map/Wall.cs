using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using DPSF.ParticleSystems;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.AI;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Map
{
    /// <summary>
    /// This represents one wall in the level.
    /// </summary>
    public class Wall
    {
        public List<int> rdTexIndexs = new List<int>(); //If there are more then 1 textures then this object should animate through them.
        public bool loopAtEnd = false;
        public int modelIndex;
        public Matrix matrix;
        public Vector2 TwoDPos;
        public int id;
        public int msecIn;
        public float scale = 1.0f;
        public Vector3 rot = Vector3.Zero;
        public bool autoRotate = false;
        public bool draw = true;
        public bool isAsteroid = false;
        public int cubeTexture = -1;
        public int chainDelay = 0;
        public int chainStart = -1;
        public float startingZ = -1;
        public bool isInvisible = false;
        public float curTexFrame = 0.0f; //Currently used for magnets for telling the magnet if it should animate its texture
        public float rotationSpeed = 0; //How fast to rotate it.
        public string rotationAxis = "_Y";
        public int stopRotatingAfterDelay = -1;
        public int whenToStartRot = -1;
        public bool isCube = false;
        public bool collidable = true;
        public bool visible = true;
        public string label = "";
        public bool hasLabel = false;
        public PointLight light;
        bool lightAdded = false;
        public List<int> turretIDs = new List<int>();
        public float hyperSectionZ = 0;
        public bool hyperSectionInitialized = false;

        public bool rotateTowardsDirection = false;

        //Trail Settings:
        public bool hasTrail = false;
        public Vector3 trailPos = Vector3.Zero;

        public bool canBulletsCollide = true;

        int particleTrailID = -1;

        public StartingCondition startingCondition;

        #region Path Movement

        public List<AI_Node> movementPath = new List<AI_Node>(); //The path the wall moves.
        public bool active = false; //If the wall is active.

        public Vector3 noteBearing = Vector3.Zero; //Where the wall is going.
        public int currentNode = 0; //The node the wall is on.
        int delayStarted = -1; //If this starts a chain and has a delay.

        public static float DISTANCE_CHECK = 0.15f; //Since the wall moves by a certain speed, this is used for when the wall checks to see if it has reached a certain node. I think ~0.09 is the smallest that it can go before loops missing.

        float delayMovementBetweenNode = -1;
        int totalDelay = -1;

        public enum TriggerEvent
        {
            DISTANCE,
            OTHER,
            MSEC_IN,
            VER_POS,
            NOTE_X_DESTROYED,
            NOTE_X_PRESSED
        } //Used for when the wall gets activated, so the game knows what event is unlocked.

        public bool pathDone = false;

        #endregion//The wall needs information on how to move. So this has that information.

        /// <summary>
        /// Called when the wall is created.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Gets the insert z position
        /// </summary>
        /// <returns></returns>
        public float GetZLoc()
        {
            // -1 marks an unset cached Z, so a wall deliberately placed at Z = -1 is read from its
            // matrix instead.
            if (this.startingZ == -1)
                return matrix.Translation.Z; //Get it normally.
            else
                return startingZ; //Use the cached copy.
        }

        /// <summary>
        /// Returns the highest z, that this wall command expands to.
        /// </summary>
        /// <returns></returns>
        public float GetHighestZ()
        {
            return 0.0f;
        }

        /// <summary>
        /// Updates any avtice effects, and also checks for starting movement conditions.
        /// </summary>
        /// <param name="onScreen"></param>
        public virtual void Update(bool onScreen)
        {
            //This is only updated if the wall has more then one texture to animate through.
            //Now, since there may be more than one wall looking at THIS texture, we have to have ONE wall whoes in control of the animation.
            //Then we copy the curTextFrame to the other walls, that are using the same texture.
            if (rdTexIndexs.Count > 1)
            {
                curTexFrame += GameEngine.GetSpeedOffset() * 0.1f;

                // Frames advance at a tenth of the speed offset, so at offset 1.0 a two-texture
                // wall shows each frame for ten updates before wrapping back to 0.
                if (curTexFrame > rdTexIndexs.Count)
                    curTexFrame = 0;
            }

            if (!active)
            {
                //See if the wall should be started:

                if (startingCondition == null)
                {
                    active = true; //Makes it move all on its own.
                    CreateWallParticleTrail(); //Sets up the particle trail.
                }
                else if (startingCondition != null)
                {
                    //Do the stuff dependent on what the condition is:
                    switch (startingCondition.type)
                    {
                        case (int)StartingCondition.ConditionTypes.MSEC_IN: //Millisec into the song
                            if (RhythmEngine.Instance.getMSecIn() > startingCondition.param0)
                            {
                                this.TriggerMovement(TriggerEvent.MSEC_IN); //Trigger it.
                            }
                            // While waiting on a time, screen, distance or note condition, the
                            // rest of Update is skipped, so an inactive wall neither moves,
                            // rotates nor updates its light.
                            return;
                        case (int)StartingCondition.ConditionTypes.VERTICAL_POS: //Vertical y position.
                            Vector2 loc = Engine3D.Instance.Point3DToScreen2D(matrix.Translation); //Get 2D location
                            if (loc.Y > startingCondition.param0)
                            {
                                //Start it:
                                TriggerMovement(TriggerEvent.VER_POS);
                            }
                            return;
                        case (int)StartingCondition.ConditionTypes.DISTANCE: //Distance from player, or Z location.
                            if (startingCondition.param0 == 0) //Z location
                            {
                                if (GameEngine.Instance.GetPlayer().GetWorldPosition().Z < matrix.Translation.Z)
                                {
                                    TriggerMovement(TriggerEvent.DISTANCE); //Trigger it
                                }
                            }
                            else
                            {
                                //Distance From player
                                if (Vector3.Distance(GameEngine.Instance.GetPlayer().GetWorldPosition(), matrix.Translation) < startingCondition.param0)
                                {
                                    TriggerMovement(TriggerEvent.DISTANCE); //Trigger it
                                }
                            }

                            return;
                        case (int)StartingCondition.ConditionTypes.OTHER_NODE_ACTIVATED: //"Wall x, is activated"
                            // extra starts at -1 and caches the looked-up wall index, so the ID
                            // search runs only on the first frame.
                            if (startingCondition.extra == -1) //Better then searching the list each frame to find the wall :P
                            {
                                startingCondition.extra = MapManager.Instance.GetWallIndexFromID(startingCondition.param0);
                            }
                            if (MapManager.Instance.GetWallFromIndex(startingCondition.extra).active)
                            {
                                if (startingCondition.param1 <= 0)
                                {
                                    TriggerMovement(TriggerEvent.OTHER);
                                }
                                else
                                {
                                    // The delay starts on the first frame the other wall is seen
                                    // active and is measured in real milliseconds from
                                    // Environment.TickCount, not in song time.
                                    if (delayStarted == -1)
                                    {
                                        delayStarted = Environment.TickCount; //We just started it.
                                    }
                                    else
                                    {
                                        // With param1 = 500, this triggers on the first frame more
                                        // than half a second after the other wall activated.
                                        if (Environment.TickCount - delayStarted > startingCondition.param1)
                                        {
                                            TriggerMovement(TriggerEvent.OTHER); //Start it.
                                        }
                                    }
                                }
                            }
                            // Unlike the other conditions, this one falls through with break, so a
                            // wall waiting on another wall still runs the rotation and light code
                            // below.
                            break;
                        case (int)StartingCondition.ConditionTypes.NOTE_X_DESTROYED: //"Note x is destroyed"
                            Note n;
                            if ((n = RhythmEngine.Instance.SongNotes.getNotes(startingCondition.param0)) != null)
                            {
                                if (n.Destroyed)
                                {
                                    TriggerMovement(TriggerEvent.NOTE_X_DESTROYED);
                                }
                            }
                            return;
                        case (int)StartingCondition.ConditionTypes.NOTE_X_PRESSED: //"Note x is Pressed"
                            Note pressed = RhythmEngine.Instance.SongNotes.getNotes(startingCondition.param0);
                            if (pressed != null && pressed.Hit)
                            {
                                TriggerMovement(TriggerEvent.NOTE_X_PRESSED);
                            }
                            return;
                    }
                }
            }
            if (!isInvisible)
            {
                #region Movement Path:

                // This stays zero when the wall is not moving, so rotateTowardsDirection then
                // turns toward a fixed angle.
                Vector3 bearing = Vector3.Zero; //For roll PR


                if (active && movementPath.Count > 0 && currentNode < movementPath.Count) //Moving
                {
                    //Find which direction the wall should be going, and if it is reached its node...
                    Vector3 dir = movementPath[currentNode].Position - matrix.Translation; //Direction to the nodes.

                    // Normalizing a zero vector would give NaN, so a wall already on its node
                    // first steps to the next node.
                    if (dir == Vector3.Zero) //It's already there!
                    {
                        currentNode++; //Next Node or it loops.

                        if (currentNode >= movementPath.Count)
                        {
                            if (loopAtEnd)
                            {
                                currentNode = 0;
                            }
                            else
                            {
                                active = false;
                                return; //We're done!
                            }
                        }
                        // The direction is recomputed because the old one pointed at the node just
                        // reached.
                        dir = movementPath[currentNode].Position - matrix.Translation; //Get the new direction, using the new node.
                    }

                    // -1 means no pause is running; only then is a fresh heading computed.
                    if (delayMovementBetweenNode == -1)
                    {
                        //First get the direction the wall should be going, so we should create a vector pointing at the node. ~Normalize it.
                        bearing = Vector3.Normalize(dir);

                        // The step is the node's MaxSpeed × 0.03 × speed offset; MaxSpeed 10 at
                        // offset 1.0 moves 0.3 units per update.
                        noteBearing = bearing * movementPath[currentNode].MaxSpeed * 0.03f * GameEngine.GetSpeedOffset(); //now multiply by the speed and dt.
                    }
                    else
                    {
                        // The pause counts speed-offset units, so it stretches or shrinks with
                        // game speed like the movement.
                        delayMovementBetweenNode += (GameEngine.GetSpeedOffset());
                        if (delayMovementBetweenNode > totalDelay)
                        {
                            totalDelay = -1;
                            delayMovementBetweenNode = -1;
                        }
                    }

                    // The threshold must be at least about one step's length, or a fast wall can
                    // overshoot the node and never register reaching it.
                    if (Vector3.Distance(matrix.Translation, movementPath[currentNode].Position) < DISTANCE_CHECK) //We are at or past the node!
                    {
                        //Does this path have a delay?
                        if (movementPath[currentNode].DelayBetweenNodes > 0)
                        {
                            // The pause length comes from the node just reached, before
                            // currentNode advances.
                            totalDelay = movementPath[currentNode].DelayBetweenNodes;
                            delayMovementBetweenNode = 0;
                        }

                        currentNode++;

                        if (currentNode >= movementPath.Count)
                        {
                            // pathDone is set on every completed pass, including looping ones,
                            // before the loop or stop decision.
                            pathDone = true;

                            if (loopAtEnd)
                            {
                                currentNode = 0;
                            }
                            else
                            {
                                active = false;
                                return; //We're done!
                            }
                        }
                    }
                    // While paused, noteBearing still holds the last step, so the wall must not be
                    // translated here.
                    if(delayMovementBetweenNode == -1)
                        matrix.Translation += noteBearing; //Move it is the amount it needs to move.

                    // The trail is advanced and drawn here, inside the movement update, and only
                    // while the song is running.
                    if (wallParticleTrail != null && RhythmEngine.Instance.IsRunning)
                    {
                        //Now set the trail.
                        //Calc the offset:
                        float r = rot.Y;
                        Vector3 offset = Vector3.Zero;

                        if (hasTrail)
                        {
                            // trailPos sets the emitter's offset along the facing from rot.Y; at
                            // rot.Y = 0 only the Z part applies, giving Z × scale.
                            offset.X = (float)(Math.Sin(r) * (trailPos.X) * scale);
                            offset.Z = (float)(Math.Cos(r) * (trailPos.Z) * scale);
                        }
                        else
                        {
                            // The default trail sits 6.5 units, times scale, behind the wall along
                            // its Y rotation.
                            offset.X = (float)(Math.Sin(r) * (-6.5f) * scale);
                            offset.Z = (float)(Math.Cos(r) * (-6.5f) * scale);
                        }
                        //Set it:
                        wallParticleTrail.Emitter.PositionData.Position = matrix.Translation + offset;

                        //Update and Draw:
                        wallParticleTrail.Update((float)GameEngine.gameTime.ElapsedGameTime.TotalSeconds);
                        wallParticleTrail.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                        wallParticleTrail.Draw();
                    }
                }

                if (rotateTowardsDirection && delayMovementBetweenNode == -1) //If delayMovementBetweenNode is not -1 this means the wall is currently waiting, and so don't rotatate the wall in the direction its moving.
                {
                    Vector2 start = new Vector2(1, 0);

                    // Atan2(-Z, X) converts the heading to a Y rotation, and PiOver2 aligns it
                    // with the model's forward; moving along +X gives π/2.
                    double desiredAngle = Math.Atan2(-bearing.Z, bearing.X) - Math.Atan2(start.Y, start.X) + MathHelper.PiOver2;
                    // Each update turns 20% of the wrapped remaining angle (at offset 1.0), so the
                    // wall eases toward its heading and takes the short way round.
                    float angle = MathHelper.WrapAngle((float)desiredAngle - rot.Y) * (0.2f * GameEngine.GetSpeedOffset());
                    this.rot.Y += angle;
                }
                else //Allow it to animate rotate
                {
                    // Asteroids always tumble on X, ignoring the rotation settings below.
                    if (isAsteroid)
                        rot.X += 0.02f * GameEngine.GetSpeedOffset();
                    else
                        if ((stopRotatingAfterDelay == -1) || (RhythmEngine.Instance.getMSecIn() < stopRotatingAfterDelay))
                        {
                            if (autoRotate)
                            {
                                // autoRotate uses a fixed 0.02 per update, while rotationSpeed
                                // scales that rate; an unknown axis string leaves the wall still.
                                switch (rotationAxis)
                                {
                                    case "_X":
                                        rot.X += 0.02f * GameEngine.GetSpeedOffset();
                                        break;
                                    case "_Y":
                                        rot.Y += 0.02f * GameEngine.GetSpeedOffset();
                                        break;
                                    case "_Z":
                                        rot.Z += 0.02f * GameEngine.GetSpeedOffset();
                                        break;
                                }
                            }
                            else if (rotationSpeed != 0)
                            {
                                switch (rotationAxis)
                                {
                                    case "_X":
                                        rot.X += rotationSpeed * GameEngine.GetSpeedOffset() * (float)0.02;
                                        break;
                                    case "_Y":
                                        rot.Y += rotationSpeed * GameEngine.GetSpeedOffset() * (float)0.02;
                                        break;
                                    case "_Z":
                                        rot.Z += rotationSpeed * GameEngine.GetSpeedOffset() * (float)0.02;
                                        break;
                                }
                            }
                        }

                }

                //Special case for when the asteroid field and the walls intersect.
                if (onScreen) //If the wall is NOT on screen, there is no need for this calculation.
                {
                    // Both values use -1 as unset, so the check applies only when an asteroid
                    // section exists and this wall has a cached Z.
                    if (RhythmEngine.Instance.m_AsteroidField.ZPosAsteroidSectionStart != -1 && this.startingZ != -1)
                    {
                        // Walls within 35 units of the asteroid section's start drift forward 0.2
                        // per update to match it.
                        if (MathHelper.Distance(RhythmEngine.Instance.m_AsteroidField.ZPosAsteroidSectionStart, this.startingZ) < 35)
                        {
                            matrix.Translation += new Vector3(0, 0, 0.2f); //Simulate it being on the asteroid section.
                        }
                    }
                }

                #endregion
            }

            //if there is a light on this wall
            if (light != null) // doesn't have to move to work
            {
                // The light is registered only once, and retried on later frames while AddLight
                // returns false.
                if (!lightAdded)
                {
                    if (Engine3D.Instance.AddLight(ref light, false))
                        lightAdded = true;
                }

                // The light follows the wall each frame, sitting 2 units above it, even when the
                // wall is not moving.
                light.Position = new Vector4(matrix.Translation.X, matrix.Translation.Y + 2, matrix.Translation.Z, 1);
            }
        }

        //Called when the wall should start moving, cause a starting condition has been met.
        void TriggerMovement(TriggerEvent tevent)
        {
            active = true; //Makes it move

            // Clearing the condition keeps it from re-triggering; the null branch above then keeps
            // the wall active.
            startingCondition = null; //Clear its condition.

            // Goals are checked once per activation, with the event type that caused it.
            LevelGoalManager.Instance.CheckSpecialEvent(tevent, this); //Checks to see if any certain goal is creisfied by the wall being moved.

            // The trail is created only when the wall starts moving, never while it waits.
            CreateWallParticleTrail(); //Sets up the particle trail.
        }


        RocketTrailPS wallParticleTrail;
        private void CreateWallParticleTrail()
        {
            //Sets up the particle trail, time, per second, the rotation, and also type of specific trails:
            //Only if its the rocket should this happen:
            if (MediaManager.Instance.ModelList[modelIndex].fileName == "Meshes\\Models\\rocket" && !loopAtEnd)
            {
                this.wallParticleTrail = new DPSF.ParticleSystems.RocketTrailPS(Program.game);
                this.wallParticleTrail.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
                this.wallParticleTrail.Emitter.ParticlesPerSecond = 350;

                this.wallParticleTrail.SetParticleProperties(2, 3, 2.5f, 2.5f,
                    new Vector3(-1, 0, -1), new Vector3(1, 0, 1));//Size,time,start/end scale and the direction of the particle starting from the emitter location.

                //Calc the offset:
                float r = rot.Y;
                Vector3 offset = Vector3.Zero;

                offset.X = (float)(Math.Sin(r) * (-6.5f) * scale);
                offset.Z = (float)(Math.Cos(r) * (-6.5f) * scale);
                //Set it:
                this.wallParticleTrail.Emitter.PositionData.Position = matrix.Translation + offset;
            }

            //Enables Any other trails:
            if (hasTrail)
            {
                // A wall with hasTrail replaces any rocket trail made above, since only one trail
                // field exists.
                wallParticleTrail = new DPSF.ParticleSystems.RocketTrailPS(Program.game);
                wallParticleTrail.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
                wallParticleTrail.Emitter.ParticlesPerSecond = 150;

                wallParticleTrail.SetParticleProperties(1, 2, 0, 0,
                    Vector3.Zero, Vector3.Zero);//Size,time,start/end scale and the direction of the particle starting from the emitter location.

                wallParticleTrail.SetLifeProperties(0.025f, 0.15f);

                // Drones and tripods get a magenta trail; every other trailed model gets blue.
                if (MediaManager.Instance.ModelList[modelIndex].fileName == "Meshes\\Models\\drone" || MediaManager.Instance.ModelList[modelIndex].fileName == "Meshes\\Models\\tripod")
                {
                    wallParticleTrail.InitialProperties.StartColorMin = new Color(255, 0, 221);
                    wallParticleTrail.InitialProperties.StartColorMax = new Color(255, 0, 221);
                }
                else
                {
                    wallParticleTrail.InitialProperties.StartColorMin = new Color(0, 84, 255);
                    wallParticleTrail.InitialProperties.StartColorMax = new Color(0, 84, 255);
                }

                //Calc the offset:
                float r = rot.Y;
                Vector3 offset = Vector3.Zero;

                // The smaller trail sits 0.35 units behind the wall, times scale.
                offset.X = (float)(Math.Sin(r) * (-0.35) * scale);
                offset.Z = (float)(Math.Cos(r) * (-0.35f) * scale);
                //Set it:
                wallParticleTrail.Emitter.PositionData.Position = matrix.Translation + offset;
            }
        }

        /// <summary>
        /// Called when the wall is destroyed.
        /// </summary>
        public void Destroy(bool addLight)
        {
            //Explode:
            //Fix for explosion:
            Vector3 loc;
            if (RhythmEngine.Instance.GetIsAsteroidFieldActive())
            {
                // During the asteroid field, the explosion is moved forward by the distance notes
                // travel since the first dangerous section started: elapsed ms × BPM × NOTE_SPEED.
                loc = new Vector3(matrix.Translation.X, matrix.Translation.Y, matrix.Translation.Z + (float)(((RhythmEngine.Instance.getMSecIn() - RhythmEngine.Instance.SongNotes.dangerousSections[0].msIntoSong) * RhythmEngine.Instance.getBPM()) * RhythmEngine.NOTE_SPEED));
                // The camera target Z plus 6 is added so the explosion lines up with the view at
                // any camera distance.
                loc.Z += Engine3D.Instance.GetCamera().Target.Z + 6; // this makes it the correct regardless of cam distance
            }
            else
                loc = matrix.Translation;

            // The ripple point is taken from the adjusted location, so it matches where the
            // explosion appears.
            Vector2 pos2D = Engine3D.Instance.Point3DToScreen2D(loc, true);

            if (isAsteroid)
            {
                ParticleEngine.Instance.ExplodeWithDebris(loc, Color.White); //Standard debris
            }
            else
            {
                ModelObject m = MediaManager.Instance.ModelList[modelIndex];

                //We need to apply the explosion over all the different parts of the mesh too.
                //Model ID's, don't have multiple collision boxes, so there is no need to do this.
                if (m.collisionGroups.Count > 0)
                {
                    //First get the number of collison boxes.
                    float boxCount = 0;

                    // boxCount totals all collision boxes and is used to divide explosion
                    // strength.
                    for (int i = 0; i < m.collisionGroups.Count; i++)
                    {
                        for (int j = 0; j < m.collisionGroups[i].Count; j++)
                        {
                            boxCount += 1;
                        }
                    }

                    //Now apply it to all the collision boxes.
                    for (int i = 0; i < m.collisionGroups.Count; i++)
                    {
                        // Stepping by 2 gives one explosion for each pair of boxes; a group with 3
                        // boxes gets explosions at boxes 0 and 2.
                        for (int j = 0; j < m.collisionGroups[i].Count; j += 2) //Skip over collision boxes, we only need 1 explosion anchor point for each mesh and not each collision box.
                        {
                            //Get the collision box location and apply it to the mesh which is the ANCHOR POINT:
                            float r = rot.Y;

                            // Each box matrix is scaled, turned by rot.Y and then moved to the
                            // wall, the same order as a world transform, so the anchor lands on
                            // that part.
                            Matrix localCoordinates = m.collisionGroups[i][j].matrix * Matrix.CreateScale(scale) * Matrix.CreateRotationY(r) * Matrix.CreateTranslation(loc);

                            // Each explosion gets 1 / boxCount strength; with 4 boxes in total,
                            // each explosion gets 0.25.
                            ParticleEngine.Instance.WallExplosion(Vector3.Transform(Vector3.Zero, localCoordinates), addLight, (1 / boxCount)); //Standard wall explosion
                            // Only the first explosion may add a light.
                            addLight = false; //No more extra lights!
                        }
                    }
                }
                else
                    ParticleEngine.Instance.WallExplosion(loc, addLight); //Standard wall explosion
            }
            //Then ripple it:
            GameEngine.Instance.RippleThatBitch(pos2D);

            // The wall is hidden, not removed, so it keeps its place in the map's list.
            draw = false; //This means not to draw it.
        }
    }

    /// <summary>
    /// originPos and addedToStage are only fields here, with the base position set to the zero
    /// vector.
    /// </summary>
    public class WallPointLight : PointLight
    {
        public bool addedToStage = false;
        public Vector4 originPos = Vector4.Zero;
        public WallPointLight()
            : base(new Vector4())
        { }
    }
}
