/*
 * Configures and runs one enemy turret: its public fields describe the bullets and the firing
 * pattern, and Init turns them into a Gun whose sprite comes from turretType and whose kind comes
 * from gunType. Init reads these fields when it runs, so they need to be set before it is called.
 * While the turret is on screen and drawn, each Update can turn it toward the player and then
 * passes its ground-level position and Y rotation to every gun. Draw2D overlays a spinning,
 * fading-in warning sprite while the first gun reports a warning shot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Baddy.BulletManagement
{
    public class Turret : Wall
    {
        public enum GunType
        {
            SINGLE,
            BEAMCANNON,
            SURROUNDING,
        }

        public enum TurretType
        {
            MISSILE = 0,
            LAZER = 1,
            BULLET = 2,
            BEAM = 3,
            SHORT_ARROW = 4,
            CRESCENT = 5,
            SMALL_ARROW = 6,
            GREEN_ORB = 7,
            SPEAR = 8,
            FIRE_WHIRL = 9,
            JAVALIN = 10,
            LONG_ARROW = 11,
        }
       
        public bool canRotate = false;
        public int changeDirDelay;
        public int angleToChangeAfterDelay;
        public TurretType turretType = TurretType.BULLET;
        public int fireDelay = 1000;
        public float bulletSpeed = 3;
        public float degShotSpan = 360;
        public int angleChange = 0;
        public int bulletsPerShot = 1;
        public float bulletSpeedChange = 0;
        public int startingAngle = 0;
        public int numShotsBeforeAngleChange = 1;
        public int angleChangeSpan = 0;
        public bool oscillate = false;
        public int whenToSkip = -1;
        public int numToSkip = -1;
        public List<Gun> guns = new List<Gun>();
        public GunType gunType = GunType.SINGLE;
        public float colorR = 1, colorG = 1, colorB = 1;
        public int dir = 1;
        public bool isVisible = true;
        public int life = -1;
        public float bulletSize = 1.0f;
        public int maxShots = -1;
        public int numAngleChanges = -1;
        public List<int> msIntoToFire = new List<int>();
        public int stopAngleChangeAfterX = -1;
        public int resumeAngleChangeAfterX = -1;
        public bool invertAngleChanges = false;
        public List<int> msToStopFiring = new List<int>();

        public Turret()
        {
            rotationAxis = "_Y";
        }

        public void Init(GunType p_gunType)
        {
            gunType = p_gunType;
            // The sign of angleChange is split off here: for -15, useAngleChange becomes 15 and
            // dir becomes -1. Only the SURROUNDING gun receives these two values.
            int useAngleChange = angleChange;

            if (useAngleChange < 0)
            {
                useAngleChange *= -1;
                dir = -1;
            }
            
            // Every TurretType member has a case below, so this default sprite remains only when
            // an integer outside the enum is cast to TurretType.
            int toSet = BulletManager.Instance.NormalBulletSpriteIndex;

            switch (turretType)
            {
                case TurretType.MISSILE:
                    toSet = Bullet.longBulletBig;
                    break;
                case TurretType.LAZER: 
                    toSet = Bullet.longBullet;
                    break;
                case TurretType.BULLET:
                      toSet = Bullet.bulletImage;
                    break;
                case TurretType.BEAM:
                    toSet = Bullet.beam;
                    break;
                case TurretType.CRESCENT:
                    toSet = Bullet.crescent;
                    break;
                case TurretType.FIRE_WHIRL:
                     toSet = Bullet.fireWhirl;
                    break;
                case TurretType.GREEN_ORB:
                    toSet = Bullet.greenOrb;
                    break;
                case TurretType.JAVALIN:
                     toSet = Bullet.javalin;
                    break;
                case TurretType.LONG_ARROW:
                    toSet = Bullet.longArrow;
                    break;
                case TurretType.SHORT_ARROW:
                    toSet = Bullet.shortArrow;
                    break;
                case TurretType.SMALL_ARROW:
                    toSet = Bullet.smallArrow;
                    break;
                case TurretType.SPEAR:
                    toSet = Bullet.spear;
                    break;
            }
           
             
            Microsoft.Xna.Framework.Color setColor = new Microsoft.Xna.Framework.Color(colorR, colorG, colorB);

            Gun newGun;

            // BEAMCANNON has no case, so Init adds no gun for it, and Update and Draw2D then have
            // no gun to work with.
            switch (gunType)
            {
                case GunType.SINGLE:
                    newGun = new Gun(new Vector3(), toSet, turretType);
                    newGun.SetNormal(canRotate, rot.Y, maxShots, fireDelay, bulletSpeed, 0, setColor, msIntoToFire, bulletSize, msToStopFiring, life);
                    // Guns are appended, so each further call to Init adds another gun beside the
                    // existing ones.
                    guns.Add(newGun);
                    break;
                case GunType.SURROUNDING:
                    newGun = new Gun(new Vector3(0, 0, 0), toSet, turretType);
                    newGun.SetCircular(startingAngle, degShotSpan, useAngleChange, maxShots, bulletsPerShot, fireDelay, bulletSpeed, bulletSpeedChange, numShotsBeforeAngleChange, angleChangeSpan, oscillate, whenToSkip, numToSkip, setColor, dir, changeDirDelay, angleToChangeAfterDelay,life,bulletSize,numAngleChanges,msIntoToFire,stopAngleChangeAfterX,resumeAngleChangeAfterX,invertAngleChanges, msToStopFiring);
                    guns.Add(newGun);
                    break;
            }
        }
          /// <summary>
          /// The warning animation state carries over between frames. Alpha and scale stop at 1,
          /// while rotation keeps growing.
          /// </summary>
          float warningAlpha = 0, warningRot = 0, warningScale =0;
        public override void Update(bool onScreen)
        {
            // Guns advance only while the turret is on screen and drawn, but the base Wall update
            // runs on every call.
            if (onScreen && draw)
            {
                if (canRotate)
                {
                    Vector3 AimDirection = GameEngine.Instance.GetPlayersPosition() - matrix.Translation;
                    // Turns the turret toward the player in the XZ plane. A player straight along
                    // +X gives an Atan2 of 0 and a rot.Y of 90 degrees, and one along +Z gives a
                    // rot.Y of 0.
                    rot.Y = -(float)Math.Atan2(AimDirection.Z, AimDirection.X) + MathHelper.ToRadians(90);
                }

                // Y is set to zero so the guns work from the ground plane whatever the turret's
                // height.
                Vector3 turretPosition = new Vector3(matrix.Translation.X, 0, matrix.Translation.Z);
                 
                for (int i = 0; i < guns.Count; i++)
                {
                    guns[i].Update(turretPosition, rot.Y);
                }
            }

            base.Update(onScreen);
        }

        public void Draw2D()
        {
            // Only the first gun's warning flag controls the overlay.
            if (guns.Count > 0)
                if (guns[0].warningShotVisible == true)
                {
                    // Each step is multiplied by the speed offset. At an offset of 1, alpha and
                    // scale go from 0 to 1 in 20 calls.
                    warningRot +=.25f* GameEngine.GetSpeedOffset();
                    warningAlpha +=.05f * GameEngine.GetSpeedOffset();
                    warningAlpha = Math.Min(1,warningAlpha);
                    warningScale +=.05f* GameEngine.GetSpeedOffset();
                    warningScale = Math.Min(1,warningScale);
                    Sprite sprite = MediaManager.Instance.ContentList[BulletManager.bulletWarning].spriteContainer;

                    Vector3 warningPosition = matrix.Translation;
                    warningPosition.Y = 0;
                    // The warning is drawn at the turret's ground point projected to screen space,
                    // rotated and scaled about pixel (32,32) of the sprite.
                    sprite.Draw(Program.game.SpriteBatch,Engine.Engine3D.Instance.Point3DToScreen2D(warningPosition),new
                            Microsoft.Xna.Framework.Color(Microsoft.Xna.Framework.Color.White,warningAlpha),warningRot,
                            new Vector2(32,32), warningScale);
                }
        
        }
    }
}
