/*
 * Emits bullet patterns for one turret gun. SetNormal, SetCannonBlast or SetCircular chooses the
 * pattern and its parameters. Update is called once per frame with the owner's position and
 * rotation; it decides whether a volley is due and adds new Bullet objects to
 * BulletManager.Instance.bullets. Firing is gated by the song position from RhythmEngine, checked
 * against lists of start and stop times, and paced by a frame counter advanced by
 * GameEngine.GetSpeedOffset. Circular patterns keep state between volleys to sweep, oscillate and
 * skip, and a Gun whose type is still INF never fires.
 */
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Rhythm;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;


namespace RhythmDestruction_Windows.Source.Baddy.BulletManagement
{
    public class Gun
    {
        /// <summary>
        /// Shared sentinel: as type it means no pattern is set, as totalShots it means unlimited
        /// volleys, and the pattern setters store it in fields their pattern ignores.
        /// </summary>
        public const int INF = -1;

        protected Vector3 position;
        protected Vector3 aimingVector;
        protected int shotsFireAtATime;
        protected int type;
        /// <summary>
        /// Counts circular volleys since the last group boundary and wraps at
        /// numShotsBeforeChangeAngle.
        /// </summary>
        private int currentShot = 0;
        /// <summary>
        /// Limit on the accumulated angle change before a reset or reversal; -1 means no limit.
        /// </summary>
        private int angleChangeSpan = 0;
        private int angleChangeTotal = 0;
        protected int fireDelayInFrames;
        /// <summary>
        /// Fractional because it advances by GameEngine.GetSpeedOffset rather than by one per
        /// frame.
        /// </summary>
        protected float curFrame;
        protected double fireAngleDeg;
        protected double fireSpanDeg;
        /// <summary>
        /// Angle of the bullet being spawned, while fireAngleDeg is the volley's base angle.
        /// </summary>
        protected double curfireAngle;
        /// <summary>
        /// fireStepDeg spaces the bullets within one volley, while initialFireStep moves the base
        /// angle between groups of volleys.
        /// </summary>
        protected double fireStepDeg;
        protected double initialFireStep;
        protected float speed;
        protected float speedChange;
        protected int framesBetweenShots;
        protected int numShotsPerCannonBlast;
        protected int numCannonShotsFired;
        protected bool fireBullet;
        protected int shotsFired;
        protected int totalShots;
        protected int bulletSprite;
        protected bool aimingAtPlayer;
        protected float depthPos;
        bool oscillate = false;
        protected int numShotsBeforeChangeAngle;
        private int startingAngle;
        /// <summary>
        /// whenToSkip and numToSkip of -1 disable volley skipping.
        /// </summary>
        private int whenToSkip = -1;
        private int numToSkip = -1;
        private int shotsFiredForSkip = 0;
        Color color;
        /// <summary>
        /// -1 means not in a skip phase; otherwise it counts groups inside the current skip phase.
        /// </summary>
        private int skippingCounter = -1;

        private Turret.TurretType turretType;

        int dir = 1;
        public int changeDirDelay = -1;
        public int angleToChangeAfterDelay = -1;
        public int life = -1;
        public float bulletSize = 1f;
        public int maxShots = -1;
        public int numAngleChanges = -1;
        /// <summary>
        /// Song times in ms at which firing starts, consumed in order; an empty list or the single
        /// value -1 means firing starts at once.
        /// </summary>
        public List<int> msIntoToFire = new List<int>();
        public int stopAngleChangeAfterX = -1;
        public int resumeAngleChangeAfterX = -1;
        public int angleChangeCounter = 0;
        public int angleChangeWaitCounter = 0;
        public bool invertAngleChanges = false;
        /// <summary>
        /// Song times in ms at which firing stops, consumed in order while the gun is firing.
        /// </summary>
        public List<int> msToStopFiring = new List<int>();
        private int curIntoIndex = 0;
        private int curStopIndex = 0;
        private bool allowedToFire = false;
        public int angleOffset = 0;
        /// <summary>
        /// Cleared at the first start time, so the warning only precedes that first start.
        /// </summary>
        private bool showWarningShot = true;
        public bool warningShotVisible = false;
        private bool autoRotateBullet;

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

        public float DepthPos
        {
            get
            {
                return depthPos;
            }

            set
            {
                depthPos = value;
            }
        }

        public Turret.TurretType TurretType
        {
            get => turretType;
            set => turretType = value;
        }

        public int BulletSprite
        {
            get
            {
                return bulletSprite;
            }
            set
            {
                bulletSprite = value;
            }
        }

        public bool AutoRotateBullet { get => autoRotateBullet; set => autoRotateBullet = value; }

        /// <summary>
        /// Leaves the gun unconfigured (type INF) and unable to fire until a pattern setter runs.
        /// curFrame starts at 9999 so the first permitted Update exceeds any smaller fire delay and
        /// fires at once.
        /// </summary>
        public Gun(Vector3 pos, int bulletImage, Turret.TurretType p_turretType)
        {
            position = pos;
            type = INF;
            shotsFireAtATime = 0;
            fireDelayInFrames = 0;
            curFrame = 9999;
            speed = 1;
            speedChange = 0;
            numShotsPerCannonBlast = -1;
            fireBullet = false;
            numCannonShotsFired = 0;
            shotsFired = 0;
            totalShots = 0;
            aimingAtPlayer = false;
            bulletSprite = bulletImage;
            // Set here because the pattern setters read TurretType to decide bullet auto-rotation.
            TurretType = p_turretType;
            AutoRotateBullet = false;
        }

        /// <summary>
        /// Copies the pattern parameters, resets the shot counters and enables firing at once.
        /// Fields it does not assign, such as sprite, colour, turret type, start and stop lists,
        /// and the circular skip and sweep settings, keep their initializer values.
        /// </summary>
        public Gun(Gun gun)
        {
            position = gun.Position;
            type = gun.type;
            shotsFireAtATime = gun.shotsFireAtATime;
            fireDelayInFrames = gun.fireDelayInFrames;
            curFrame = 9999;
            speed = gun.speed;
            speedChange = gun.speedChange;
            numShotsPerCannonBlast = gun.numShotsPerCannonBlast;
            fireBullet = false;
            numCannonShotsFired = gun.numCannonShotsFired;
            shotsFired = 0;
            totalShots = gun.totalShots;
            aimingAtPlayer = gun.aimingAtPlayer;
            curfireAngle = gun.curfireAngle;
            fireStepDeg = gun.fireStepDeg;
            fireSpanDeg = gun.fireSpanDeg;
            initialFireStep = gun.initialFireStep;
            curfireAngle = gun.curfireAngle;
            fireAngleDeg = gun.fireAngleDeg;
            allowedToFire = true;
            AutoRotateBullet = false;
        }

        /// <summary>
        /// Configures a rotating spread. Each volley fires bulletsPerShot bullets spaced over
        /// degShotSpan. Every numShotsBeforeAngleChange volleys, the base angle moves by
        /// changeInInitialAngle times p_dir, subject to the span, oscillation, pause and skip
        /// settings read in Update.
        /// </summary>
        public void SetCircular(double degShotAngle, double degShotSpan, double changeInInitialAngle, int numTotalShots, int bulletsPerShot, int delayBetweenShotsFrames, float bulletSpeed, float bulletSpeedChange, int numShotsBeforeAngleChange, int p_angleChangeSpan, bool p_oscillate, int p_whenToSkip, int p_numToSkip, Color p_color, int p_dir, int p_changeDirDelay, int p_angleToChangeAfterDelay, int p_life, float p_bulletSize, int p_numAngleChanges, List<int> p_msIntoToFire, int p_stopAngleChangeAfterX, int p_resumeAngleChangeAfterX, bool p_invertAngleChanges, List<int> p_msToStopFiring)
        {
            type = Bullet.CIRCULAR;
            fireDelayInFrames = delayBetweenShotsFrames;
            
            fireAngleDeg = degShotAngle;
            curfireAngle = fireAngleDeg;

            shotsFireAtATime = bulletsPerShot;
            fireSpanDeg = degShotSpan;
            // Example: a 360 degree span with 12 bullets gives a 30 degree step, so bullets leave
            // at 0, 30, ... 330 relative to the base angle.
            fireStepDeg = fireSpanDeg / shotsFireAtATime;
            initialFireStep = changeInInitialAngle;

            totalShots = numTotalShots;
            shotsFired = 0;
            speed = bulletSpeed;
            speedChange = bulletSpeedChange;
            numShotsBeforeChangeAngle = numShotsBeforeAngleChange;

            // Truncated base angle that resets and oscillation return to; 45.9 becomes 45.
            startingAngle = (int)curfireAngle;

            angleChangeSpan = p_angleChangeSpan;
            oscillate = p_oscillate;
            whenToSkip = p_whenToSkip;
            numToSkip = p_numToSkip;
            color = p_color;
            dir = p_dir;
            changeDirDelay = p_changeDirDelay;
            angleToChangeAfterDelay = p_angleToChangeAfterDelay;
            life = p_life;
            bulletSize = p_bulletSize;
            numAngleChanges = p_numAngleChanges;
            // The lists are stored by reference, not copied.
            msIntoToFire = p_msIntoToFire;
            stopAngleChangeAfterX = p_stopAngleChangeAfterX;
            resumeAngleChangeAfterX = p_resumeAngleChangeAfterX;
            invertAngleChanges = p_invertAngleChanges;
            msToStopFiring = p_msToStopFiring;
            // Firing starts immediately when there are no start times or only the sentinel -1;
            // otherwise Update waits for the first listed time.
            allowedToFire = (msIntoToFire.Count == 0);
            if (msIntoToFire.Count == 1 && msIntoToFire[0] == -1)
            {
                allowedToFire = true;
            }
            curIntoIndex = 0;
            curStopIndex = 0;
            numShotsPerCannonBlast = -1;
            framesBetweenShots = -1;
            // Reads TurretType, so the turret type must be set before this call; these three types
            // get auto-rotating bullets.
            if(TurretType == Turret.TurretType.GREEN_ORB || TurretType == Turret.TurretType.FIRE_WHIRL || TurretType == Turret.TurretType.CRESCENT)
            {
                AutoRotateBullet = true;
            }
            else
            {
                AutoRotateBullet = false;
            }
        }

        /// <summary>
        /// Configures bursts: after each fire delay, numShotsPerCannon single bullets leave
        /// numFramesBetweenShots frames apart. Each bullet is jittered off degShotAngle, and a
        /// whole burst counts as one of numTotalShots.
        /// </summary>
        public void SetCannonBlast(bool aimedAtPlayer, double degShotAngle, int numFramesBetweenShots, int numShotsPerCannon, int numTotalShots, int delayBetweenShotsFrames, float bulletSpeed, float bulletSpeedChange)
        {
            type = Bullet.CANNONBLAST;
            fireDelayInFrames = delayBetweenShotsFrames;
            fireAngleDeg = degShotAngle;
            framesBetweenShots = numFramesBetweenShots;
            numShotsPerCannonBlast = numShotsPerCannon;
            shotsFireAtATime = 1;
            numCannonShotsFired = 0;
            shotsFired = 0;
            totalShots = numTotalShots;
            speed = bulletSpeed;
            speedChange = bulletSpeedChange;
            aimingAtPlayer = aimedAtPlayer;

            curfireAngle = INF;
            fireSpanDeg = INF;
            fireStepDeg = INF;
            initialFireStep = INF;
            // No start or stop list is passed here, so this uses whatever lists the gun already
            // holds (empty for a fresh gun); startingAngle is not assigned either.
            allowedToFire = (msIntoToFire.Count == 0);
            if (msIntoToFire.Count == 1 && msIntoToFire[0] == -1)
            {
                allowedToFire = true;
            }
            curIntoIndex = 0;
            curStopIndex = 0;
            // Unlike the other setters, this one does not give CRESCENT turrets auto-rotation.
            if (TurretType == Turret.TurretType.GREEN_ORB || TurretType == Turret.TurretType.FIRE_WHIRL)
            {
                AutoRotateBullet = true;
            }
            else
            {
                AutoRotateBullet = false;
            }
        }

        /// <summary>
        /// Configures one bullet per fire delay, either at degShotAngle or, when aimedAtPlayer,
        /// toward the player.
        /// </summary>
        public void SetNormal(bool aimedAtPlayer, double degShotAngle, int numTotalShots, int delayBetweenShotsFrames, float bulletSpeed, float bulletSpeedChange, Color p_color, List<int> p_msIntoToFire, float p_bulletSize, List<int> p_msToStopFiring, int p_life)
        {
            type = Bullet.NORMAL;
            fireDelayInFrames = delayBetweenShotsFrames;
            fireAngleDeg = degShotAngle;
            shotsFired = 0;
            totalShots = numTotalShots;
            shotsFireAtATime = 1;
            speed = bulletSpeed;
            speedChange = bulletSpeedChange;
            aimingAtPlayer = aimedAtPlayer;
            color = p_color;
            bulletSize = p_bulletSize;
            msIntoToFire = p_msIntoToFire;
            msToStopFiring = p_msToStopFiring;
            life = p_life;
            startingAngle = (int)degShotAngle;
            allowedToFire = (msIntoToFire.Count == 0);
            if (msIntoToFire.Count == 1 && msIntoToFire[0] == -1)
            {
                allowedToFire = true;
            }
            curIntoIndex = 0;
            curStopIndex = 0;

            // Cannon and circular fields get the INF sentinel because this pattern ignores them.
            numCannonShotsFired = INF;
            numShotsPerCannonBlast = INF;
            framesBetweenShots = INF;
            curfireAngle = INF;
            fireSpanDeg = INF;
            fireStepDeg = INF;
            initialFireStep = INF;
            if (TurretType == Turret.TurretType.GREEN_ORB || TurretType == Turret.TurretType.FIRE_WHIRL || TurretType == Turret.TurretType.CRESCENT)
            {
                AutoRotateBullet = true;
            }
            else
            {
                AutoRotateBullet = false;
            }
        }

        /// <summary>
        /// Runs once per frame. It updates the start/stop gate from the song position, advances the
        /// frame counter and applies the pattern's per-volley state. It then spawns the volley
        /// around pos, rotated by rotation, which the math below treats as radians.
        /// </summary>
        public void Update(Vector3 pos, double rotation)
        {
            // Only one of the start and stop checks runs per call, so a stop time is not tested on
            // the frame firing starts.
            if(!allowedToFire && curIntoIndex < msIntoToFire.Count)
            {
                // Start times are compared strictly. For a time of 5000 ms, firing starts on the
                // first call after the song passes 5000, and the base angle and volley count
                // restart from scratch.
                if (RhythmEngine.Instance.getMSecIn() > msIntoToFire[curIntoIndex])
                {
                    fireAngleDeg = startingAngle;
                    warningShotVisible = false;
                    showWarningShot = false;
                    shotsFired = 0;
                    allowedToFire = true;
                    curIntoIndex++;
                }
                else if (showWarningShot && RhythmEngine.Instance.getMSecIn() > msIntoToFire[curIntoIndex] - 1000)
                {
                    // Raised during the last 1000 ms before the next start time, e.g. after 4000
                    // ms for a start at 5000 ms.
                    warningShotVisible = true;
                }
            }
            else if (allowedToFire && curStopIndex < msToStopFiring.Count)
            {
                // Stop times use >=, so a stop at 8000 ms takes effect at exactly 8000; a
                // remaining start time in msIntoToFire can later re-enable firing.
                if (RhythmEngine.Instance.getMSecIn() >= msToStopFiring[curStopIndex])
                {
                    allowedToFire = false;
                    curStopIndex++;
                }
            }

            // Nothing more happens while the gun is unconfigured or stopped, or once totalShots
            // volleys have been counted; a totalShots of INF never runs out.
            if (type == INF || (shotsFired >= totalShots && totalShots != INF) || !allowedToFire)
            {
                return;
            }

            // Example: with a speed offset of 1 and a fire delay of 10, curFrame goes 1, 2, ... 11
            // after a reset. Because the test is strict, a volley is due every 11 calls.
            curFrame += GameEngine.GetSpeedOffset();
            if (curFrame > fireDelayInFrames)
            {
                fireBullet = true;
                curFrame = 0;
            }

            // Despite its name, this flag decides whether bullets are spawned at all this volley;
            // only circular skipping clears it.
            bool playSound = true;

            if (fireBullet)
            {
                // Each normal volley is one bullet at the base angle and counts as one shot.
                if (type == Bullet.NORMAL)
                {
                    fireBullet = false;
                    numCannonShotsFired = 0;
                    curFrame = 0;
                    curfireAngle = fireAngleDeg;
                    shotsFired++;
                }
                else if (type == Bullet.CANNONBLAST)
                {
                    // fireBullet stays true across calls during a burst. Calls made before
                    // framesBetweenShots frames have accumulated return without spawning, which
                    // spaces the burst bullets.
                    if (curFrame >= framesBetweenShots)
                    {
                        // Each burst bullet gets a random offset between -11 and 11 degrees from
                        // the base angle.
                        curfireAngle = fireAngleDeg + Helper.Helper.RandomBetween(-11.0f, 11.0f);
                        curFrame = 0;
                        numCannonShotsFired++;
                    }
                    else
                    {
                        return;
                    }

                    // After numShotsPerCannonBlast bullets, the burst ends and counts as a single
                    // shot; e.g. 3 per burst and 4 total shots give 12 bullets.
                    if (numCannonShotsFired >= numShotsPerCannonBlast)
                    {
                        fireBullet = false;
                        numCannonShotsFired = 0;
                        curFrame = 0;
                        shotsFired++;
                    }
                }
                else if (type == Bullet.CIRCULAR)
                {
                    fireBullet = false;
                    curfireAngle = fireAngleDeg;

                    // During a skip phase, the volley still counts in shotsFired but spawns
                    // nothing.
                    playSound = (skippingCounter == -1);

                    // The logic below runs once per group of numShotsBeforeChangeAngle volleys,
                    // not once per volley.
                    if (++currentShot >= numShotsBeforeChangeAngle)
                    {
                        currentShot = 0;
                        // Example with whenToSkip 2, numToSkip 1 and groups of one volley: volleys
                        // go spawn, spawn, skip, spawn, spawn, skip. The volley that starts a skip
                        // phase still spawns.
                        if (skippingCounter == -1 && whenToSkip != -1)
                        {
                            if (++shotsFiredForSkip >= whenToSkip)
                            {
                                shotsFiredForSkip = 0;
                                skippingCounter = 0;
                                playSound = true;
                            }
                        }

                        if (skippingCounter >= 0)
                        {
                            if (++skippingCounter > numToSkip)
                            {
                                skippingCounter = -1;
                            }
                        }

                        // Example with stopAngleChangeAfterX 3 and resumeAngleChangeAfterX 2: the
                        // angle advances for three groups and holds for three, then the counters
                        // reset and the cycle repeats. With resume at -1, the hold lasts for good.
                        if (stopAngleChangeAfterX != -1)
                        {
                            angleChangeCounter++;
                            if(angleChangeCounter > stopAngleChangeAfterX)
                            {
                                if (resumeAngleChangeAfterX != -1)
                                {
                                    angleChangeWaitCounter++;
                                    if(angleChangeWaitCounter > resumeAngleChangeAfterX)
                                    {
                                        angleChangeWaitCounter = 0;
                                        angleChangeCounter = 0;
                                    }
                                }
                            }
                            else
                            {
                                // The angle moves by the step times dir, but the total adds only
                                // the truncated step without dir.
                                fireAngleDeg += initialFireStep * dir;
                                angleChangeTotal += (int)initialFireStep;
                            }
                        }
                        else
                        {
                            fireAngleDeg += initialFireStep * dir;
                            angleChangeTotal += (int)initialFireStep;
                        }

                        // The && binds first, so a negative total enters this branch even when no
                        // span is set.
                        if (angleChangeSpan != -1 && angleChangeTotal > angleChangeSpan || angleChangeTotal < 0)
                        {
                            if (!oscillate)
                            {
                                angleChangeTotal = 0;
                                fireAngleDeg = startingAngle;
                            }
                            else
                            {
                                // Example with start 0, step 10 and span 90: the total reaches
                                // 100, the step becomes -10 and the total drops to 80 while the
                                // angle stays at 100. The angle then sweeps back down; when the
                                // total falls below zero, the step turns positive and the angle
                                // resets to 0.
                                initialFireStep *= -1;

                                if (angleChangeTotal > angleChangeSpan)
                                {
                                    angleChangeTotal += (int)initialFireStep * 2;
                                }
                                else
                                {
                                    fireAngleDeg = startingAngle;
                                    angleChangeTotal = 0;
                                }
                            }
                        }
                    }

                    // 370 becomes 10, but any negative angle becomes 359 instead of wrapping, so
                    // -5 gives 359.
                    if (fireAngleDeg >= 360)
                    {
                        fireAngleDeg -= 360;
                    }
                    else if (fireAngleDeg < 0)
                    {
                        fireAngleDeg = 359;
                    }

                    // Counts the volley toward totalShots whether or not it spawned.
                    shotsFired++;
                }

                // This vector is recomputed by the first UpdateAimingVector call in the loop
                // before any bullet reads it.
                SetInitialAimingVector();

                // Speed ramps per bullet within a volley and is restored afterwards, so every
                // volley starts from the same speed.
                float tempSpeed = speed;
                if (playSound)
                {
                    for (int i = 0; i < shotsFireAtATime; i++)
                    {
                        Bullet bullet = new Bullet(false);

                        if(AutoRotateBullet)
                            bullet.AutoRotate = true;

                        // Read before UpdateAimingVector advances curfireAngle, so for circular
                        // patterns bullet i gets base + i*fireStepDeg, and the vector computed
                        // next matches it.
                        bullet.curAngle = curfireAngle + angleOffset;

                        UpdateAimingVector();
                        bullet.DepthPos = depthPos;

                        bullet.ScreenCoords = false;

                        // The gun position is an offset from the owner with its height dropped. It
                        // is rotated about the vertical axis by rotation and then added to pos;
                        // e.g. offset (1,0,0) with rotation pi/2 becomes (0,0,1).
                        bullet.Position = new Vector3(position.X, 0, position.Z);

                        double rot = rotation;

                        Vector3 npos = new Vector3();
                        npos.X = (float)((Math.Cos(rot) * bullet.Position.X) - (Math.Sin(rot) * bullet.Position.Z));
                        npos.Z = (float)((Math.Sin(rot) * bullet.Position.X) + (Math.Cos(rot) * bullet.Position.Z));
                        bullet.Position = npos + pos;

                        bullet.SpriteIdx = BulletSprite;

                        bullet.BulletType = type;

                        if (aimingAtPlayer)
                        {
                            bullet.ScreenCoords = true;

                            bullet.Position = new Vector3(bullet.Position.X, 0, bullet.Position.Z);

                            Vector3 target = GameEngine.Instance.GetPlayersPosition();

                            // Calculate a point to aim at based on the position of the bullet and the player position
                            float dist = Vector3.Distance(target, bullet.Position);
                            // The aim point is pulled back along the player's vector in proportion
                            // to distance: at distance 20 it moves 3 times that vector.
                            target -= GameEngine.Instance.GetPlayer().GetVector() * dist * 0.15f;

                            // If the turret that is firing has a very low delay, then it should have some randomness
                            if (fireDelayInFrames < 15)
                            {
                                // Adds up to one unit of random offset on X and Z.
                                target += new Vector3(Helper.Helper.RandomBetween(-1.0f, 1.0f), 0, Helper.Helper.RandomBetween(-1.0f, 1.0f));
                            }

                            Vector3 sh = GameEngine.Instance.GetPlayersVector(0);

                            Vector3 tv = target - bullet.Position;
                            tv.Normalize();

                            // Aimed bullets get only a direction; the life, size and angle-change
                            // settings below go only to unaimed bullets.
                            bullet.Vector = tv;
                        }
                        else
                        {
                            bullet.life = life;
                            bullet.bulletSize = bulletSize;
                            bullet.numAngleChanges = numAngleChanges;

                            bullet.changeDirDelay = changeDirDelay;
                            bullet.angleToChangeAfterDelay = angleToChangeAfterDelay;
                            bullet.invertAngleChanges = invertAngleChanges;

                            bullet.Vector = aimingVector;
                        }

                        // Example: speed 2 with change 0.5 over three bullets gives bullet speeds
                        // 0.3, 0.375 and 0.45.
                        bullet.Speed = speed * 0.15f;
                        speed += speedChange;

                        bullet.color = color;

                        // Collision spheres are picked by sprite; bulletImage shares the short
                        // arrow set and unlisted sprites fall back to the green orb set.
                        if (bulletSprite == Bullet.beam)
                        {
                            bullet.colSpheres = BulletManager.Instance.beamCol;
                        }
                        else if (bulletSprite == Bullet.crescent)
                        {
                            bullet.colSpheres = BulletManager.Instance.crescentCol;
                        }
                        else if (bulletSprite == Bullet.fireWhirl)
                        {
                            bullet.colSpheres = BulletManager.Instance.fireWhirlCol;
                        }
                        else if (bulletSprite == Bullet.greenOrb)
                        {
                            bullet.colSpheres = BulletManager.Instance.greenOrbCol;
                        }
                        else if (bulletSprite == Bullet.javalin)
                        {
                            bullet.colSpheres = BulletManager.Instance.javalinCol;
                        }
                        else if (bulletSprite == Bullet.shortArrow)
                        {
                            bullet.colSpheres = BulletManager.Instance.shortArrowCol;
                        }
                        else if (bulletSprite == Bullet.smallArrow)
                        {
                            bullet.colSpheres = BulletManager.Instance.smallCol;
                        }
                        else if (bulletSprite == Bullet.spear)
                        {
                            bullet.colSpheres = BulletManager.Instance.spearCol;
                        }
                        else if (bulletSprite == Bullet.longBullet)
                        {
                            bullet.colSpheres = BulletManager.Instance.longBulletCol;
                        }
                        else if (bulletSprite == Bullet.bulletImage)
                        {
                            bullet.colSpheres = BulletManager.Instance.shortArrowCol;
                        }
                        else
                        {
                            bullet.colSpheres = BulletManager.Instance.greenOrbCol;
                        }

                        BulletManager.Instance.bullets.Add(bullet);
                    }
                }

                speed = tempSpeed;

                // With no fire delay, Update calls itself so the remaining volleys fire in the
                // same frame until an early return ends it. An unlimited totalShots of INF is not
                // greater than 1, so it never recurses.
                if (fireDelayInFrames == 0 && totalShots > 1)
                {
                    Update(pos, rotation);
                }
            }
        }

        /// <summary>
        /// Sine goes to X and cosine to Z, so the angle is measured from the Z axis toward X; the
        /// angle plus offset is truncated to whole degrees first.
        /// </summary>
        public void SetInitialAimingVector()
        {
            aimingVector.X = (float)Math.Sin(BulletManager.Instance.DegToRad((int)curfireAngle + angleOffset));
            aimingVector.Z = (float)Math.Cos(BulletManager.Instance.DegToRad((int)curfireAngle + angleOffset));
        }

        /// <summary>
        /// Computes the same vector as SetInitialAimingVector. For circular types it then advances
        /// curfireAngle by fireStepDeg so the next bullet fans out; values of 360 or more wrap down
        /// once.
        /// </summary>
        public void UpdateAimingVector()
        {
            aimingVector.X = (float)Math.Sin(BulletManager.Instance.DegToRad((int)curfireAngle + angleOffset));
            aimingVector.Z = (float)Math.Cos(BulletManager.Instance.DegToRad((int)curfireAngle + angleOffset));

            // Increment the angle for subsequent shots
            if (type == Bullet.CIRCULAR_MAZE || 
                type == Bullet.CIRCULAR) 
            {
                curfireAngle = curfireAngle + fireStepDeg;
                if (curfireAngle >= 360)
                {
                    curfireAngle -= 360;
                }
            }
        }
    }
}
