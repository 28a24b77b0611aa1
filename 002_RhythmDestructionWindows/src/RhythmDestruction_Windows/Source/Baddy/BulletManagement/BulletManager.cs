/*
 * Keeps one shared list of live bullets and the textures and collision-sphere layouts the bullets
 * use. Initialize must run before anything else because it creates the bullet list and the
 * degree-to-radian table that the other methods read. LoadContent loads the bullet textures into
 * static fields on Bullet and on this class, and builds one sphere list per bullet kind. Each
 * frame, Update moves every bullet, removes finished ones and tests enemy bullets against the
 * player. Draw then renders whatever is left, and DestroyBullets empties the list and rebuilds the
 * table.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Player;


namespace RhythmDestruction_Windows.Source.Baddy.BulletManagement
{
    public class BulletManager
    {
        /// <summary>
        /// LoadContent assigns new lists to all of these fields, so the sphere layouts exist only
        /// after it has run.
        /// </summary>
        public List<CollisionObject> beamCol = new List<CollisionObject>();
        public List<CollisionObject> crescentCol = new List<CollisionObject>();
        public List<CollisionObject> fireWhirlCol = new List<CollisionObject>();
        public List<CollisionObject> greenOrbCol = new List<CollisionObject>();
        public List<CollisionObject> javalinCol = new List<CollisionObject>();
        public List<CollisionObject> shortArrowCol = new List<CollisionObject>();
        public List<CollisionObject> smallCol = new List<CollisionObject>();
        public List<CollisionObject> spearCol = new List<CollisionObject>();
        public List<CollisionObject> longBulletCol = new List<CollisionObject>();
		
        /// <summary>
        /// Created once by the static constructor and returned by Instance, so every caller works
        /// on the same bullet list.
        /// </summary>
        private static readonly BulletManager bulletManager;
		/// <summary>
		/// Holds 360 precomputed radian values indexed by whole degrees; it is empty until
		/// Initialize fills it.
		/// </summary>
		private List<float> degToRad;
        /// <summary>
        /// Static storage behind an instance property, so a value set through any reference is
        /// shared by all.
        /// </summary>
        private static int NormalBulletSpriteIdx;
		private static int MissileBulletSpriteIdx;
		public static Image BEAM_START;
		public static Image BEAM_MID;
		public static Image BEAM_END;
		/// <summary>
		/// Integers returned by MediaManager.LoadImage; LoadContent uses such values as indexes
		/// into MediaManager.ContentList.
		/// </summary>
		public static int beamCharge;
		public static int chargeCircle;
		/// <summary>
		/// Null until Initialize runs; Update, Draw and CheckForCollision all index into it.
		/// </summary>
		public List<Bullet> bullets;
		public static int bulletWarning;

		public int NormalBulletSpriteIndex
		{
			get { return NormalBulletSpriteIdx; }
			set { NormalBulletSpriteIdx = value; }
		}

		public int MissileBulletSpriteIndex
		{
			get { return MissileBulletSpriteIdx; }
			set { MissileBulletSpriteIdx = value; }
		}

		/// <summary>
		/// gets the radian instead of the degree.  indexed not by the angle of the tank
		/// but by it's graphical representation.  
		/// </summary>
		/// <param name="deg">the degree to get</param>
		/// <returns></returns>
		public float DegToRad(int deg)
		{
			// In C# the remainder keeps the sign of the dividend, so -30 % 360 gives -30, which
			// the next step turns into 330. A value of -720 gives 0 and stays 0.
			deg = deg%360;
			if(deg<0)
			{
				deg = 360 + deg;
			}				
			// Any wrapped value lands in 0 to 359, which matches the table filled by Initialize.
			return degToRad[deg];
		}

		/// <summary>
		/// Private, so the only instance is the one made by the static constructor.
		/// </summary>
		BulletManager()
      {         
      }

	  /// <summary>
	  /// Runs once, before the first use of any static member.
	  /// </summary>
	  static BulletManager()
	  {
		   bulletManager = new BulletManager();
	  }

      public static BulletManager Instance
      {
         get
         {
            return bulletManager;
         }
      }

	  public void Initialize()
	  {
		  // Replaces the existing list, so any bullets still in it are dropped.
		  this.bullets	= new List<Bullet>();

		  this.degToRad = new List<float>();
		  for (int i = 0; i < 360; i++)
		  {
			  // Entry i holds i·π/180; for example, entry 90 is about 1.5708.
			  this.degToRad.Add((float)(i * Math.PI / 180));
		  }
	  }

		public void LoadContent()
		{
			// The asset path is built from folder names joined with a backslash character; the
			// result is stored in a static field on Bullet.
			Bullet.beam = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "beam", 1, 1, 1, 1.0f);
			Bullet.crescent = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "crescent", 1, 1, 1, 1.0f);
			Bullet.fireWhirl = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "fireWhirl", 1, 1, 1, 1.0f);
			Bullet.greenOrb = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "greenOrb", 1, 1, 1, 1.0f);
			Bullet.javalin = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "javelin", 1, 1, 1, 1.0f);
			Bullet.longArrow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "longArrow", 1, 1, 1, 1.0f);
			Bullet.shortArrow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "shortArrow", 1, 1, 1, 1.0f);
			Bullet.smallArrow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "smallArrow", 1, 1, 1, 1.0f);
			Bullet.spear = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bullets" + '\\' + "spear", 1, 1, 1, 1.0f);

			// These two assets come from the Particles folder itself, not from its bullets
			// subfolder.
			Bullet.longBullet = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "longBullet", 1, 1, 1, 1.0f);
			Bullet.longBulletBig = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "longBulletBig", 1, 1, 1, 1.0f);
			
			
			
			BulletManager.beamCharge = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "beamCharge", 1, 1, 1, 1.0f);
			BulletManager.chargeCircle = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "chargeCircle", 1, 1, 1, 1.0f);

			BulletManager.bulletWarning = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles" + '\\' + "bulletWarning", 1, 1, 1, 1.0f);
			
			// Unlike the other assets, the beam pieces are looked up in ContentList right away, so
			// these fields hold the Image objects and not their indexes.
			int beamStart = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Textures" + '\\' + "beamStart", 1, 1, 1, 1.0f);
			BulletManager.BEAM_START = MediaManager.Instance.ContentList[beamStart];
			int beamMiddle = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Textures" + '\\' + "beamMiddle", 1, 1, 1, 1.0f);
			BulletManager.BEAM_MID = MediaManager.Instance.ContentList[beamMiddle];
			int beamEnd = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Textures" + '\\' + "beamEnd", 1, 1, 1, 1.0f);
			BulletManager.BEAM_END = MediaManager.Instance.ContentList[beamEnd];

			// Creating new lists here means that calling LoadContent again does not add a second
			// copy of the spheres to the old lists.
			this.beamCol = new List<CollisionObject>();
			this.crescentCol = new List<CollisionObject>();
			this.fireWhirlCol = new List<CollisionObject>();
			this.greenOrbCol = new List<CollisionObject>();
			this.javalinCol = new List<CollisionObject>();
			this.shortArrowCol = new List<CollisionObject>();
			this.smallCol = new List<CollisionObject>();
			this.spearCol = new List<CollisionObject>();
			this.longBulletCol = new List<CollisionObject>();

			//beam
			CollisionObject p = new CollisionObject();
			// In every list below, the first sphere sits at the origin; Update uses it only as the
			// broad circle test. The later spheres are offsets along the local Z axis and are
			// tested one by one.
			p.radius = 1.0f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0));
			beamCol.Add(p);
			p = new CollisionObject();
			// Three radius-0.175 spheres at Z = -0.3, 0 and 0.3 lie along the bullet's length.
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,-0.3f));
			beamCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0));
			beamCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0.3f));
			beamCol.Add(p);

			//crescent
			p = new CollisionObject();
			p.radius = 0.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0));
			crescentCol.Add(p);
			p = new CollisionObject();
			// Both crescent spheres are identical, so the detailed test checks the same circle
			// again, this time in 3D.
			p.radius = 0.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0));
			crescentCol.Add(p);

			//fireWhirl
			p = new CollisionObject();
			p.radius = 0.5f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0));
			fireWhirlCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.5f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0,0,0));
			fireWhirlCol.Add(p);

			//greenOrb
			p = new CollisionObject();
			p.radius = 0.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			greenOrbCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			greenOrbCol.Add(p);

			//javelin
			p = new CollisionObject();
			p.radius = 1.0f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			javalinCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.3f));
			javalinCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			javalinCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0.3f));
			javalinCol.Add(p);

			//shortArrow
			p = new CollisionObject();
			// A wide broad circle of 1.25, followed by three small spheres from Z = -0.5 to 0.1;
			// longBullet below uses the same layout.
			p.radius = 1.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			shortArrowCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.5f));
			shortArrowCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.2f));
			shortArrowCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0.1f));
			shortArrowCol.Add(p);

			//smallArrow
			p = new CollisionObject();
			p.radius = 0.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			smallCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			smallCol.Add(p);

			//spear
			p = new CollisionObject();
			// The spear has five spheres: a broad one of radius 1.5, then four with radii 0.2 to
			// 0.3 spread from Z = 0.6 to -0.7.
			p.radius = 1.5f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			spearCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.2f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0.6f));
			spearCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.3f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0.1f));
			spearCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.2f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.4f));
			spearCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.2f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.7f));
			spearCol.Add(p);

			
			//longBullet
			p = new CollisionObject();
			p.radius = 1.25f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0));
			longBulletCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.5f));
			longBulletCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, -0.2f));
			longBulletCol.Add(p);
			p = new CollisionObject();
			p.radius = 0.175f;
			p.matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0.1f));
			longBulletCol.Add(p);
		}


		/// <summary>
		///  Checks collision between a particle (smoke) and a possible bullet in the game. used for means of clearing 
		///  debris that get too close to the bullet.
		/// </summary>
		/// <param name="colPos">the position being checked for the bullet</param>
		/// <param name="size">the range in which to check for the bullet.</param>
		public void CheckForCollision(Vector3 colPos, float size)
		{
			// Only enemy bullets are removed. Each one within size of colPos, measured in 3D,
			// first gets a spark effect at its position.
			for (int i = 0; i < bullets.Count; i++)
			{
				if (bullets[i].IsPlayerBullet == false)
				{
					if (Vector3.Distance(bullets[i].Position, colPos) < size)
					{
						ParticleEngine.Instance.SmallSparkExplosion(bullets[i].Position);
						// Stepping i back makes the loop visit the same index again, which now
						// holds the next bullet; without it, that bullet would be skipped.
						bullets.RemoveAt(i--);
					}
				}
			}
		}

		/// <summary>
		/// destroys all existing bullets by removing them (Since we wont need them.)
		/// </summary>
		public void DestroyBullets()
		{
			// Initialize assigns a new bullet list and refills the table after both have been
			// emptied.
			bullets.Clear();
			degToRad.Clear();
			this.Initialize();
		}


		/// <summary>
		/// Updates the bullets... useful!
		/// </summary>
		public void Update()
		{
			// The ratio of the configured camera distance to the current one; for example, 20 / 40
			// gives 0.5 when the camera is twice as far.
			Bullet.CAM_SIZING =  Program.game.Res.CameraDistance / Engine3D.Instance.GetCamera().Distance;
			
			Vector3 playerPos = GameEngine.Instance.GetPlayer().GetCollisionPosition();
			// The broad test uses only X and Z, so it ignores height.
			Vector2 pc = new Vector2(playerPos.X, playerPos.Z);

			for (int i = 0; i < bullets.Count; i++)
			{
				// Enemy bullets are moved and then tested against the player; player bullets in
				// the else branch are only moved.
				if (!bullets[i].IsPlayerBullet)
				{

					//Update the bullet.  returns boolean value if it's out of view out of range.
					if (bullets[i].Update())//bullet out of sight.
					{
						//Bullet is "dead"
						bullets.RemoveAt(i--);
					}
					else if (bullets[i].IsCollidable)//Is collidable...
					{
						//Main circle check first, saving long complex procedures for an event that will prob rarely occur.
						Vector2 bullPos = new Vector2(bullets[i].Position.X, bullets[i].Position.Z)
									      + new Vector2(bullets[i].colSpheres[0].matrix.Translation.X, bullets[i].colSpheres[0].matrix.Translation.Z);

						// The broad test adds sphere 0's offset without applying rotation, then
						// compares the 2D distance with the sum of the sphere radius and the
						// player size. Only bullets that pass go on to the more costly per-sphere
						// loop.
						if (Vector2.Distance(bullPos, pc) < bullets[i].colSpheres[0].radius + PlayerContainer.SIZE)
						{//True, so check for the other vectors.
							// Starts at 1 because sphere 0 served only as the broad circle.
							for (int j = 1; j < bullets[i].colSpheres.Count; j++)
							{
								//translate, rotate, then add bullet position to find bullet sphere position.
								Matrix bullRot = Matrix.CreateScale(bullets[i].colSpheres[j].radius) * bullets[i].colSpheres[j].matrix * Matrix.CreateRotationY(-bullets[i].Rotation);
								bullRot.Translation += bullets[i].Position;
								Vector3 vec = Vector3.Transform(Vector3.Zero, bullRot);
								//reach the final position.

								if (Vector3.Distance(vec, playerPos) < bullets[i].colSpheres[j].radius + PlayerContainer.SIZE)
								{
									GameEngine.Instance.GetPlayer().DestroyPlayer();	
									// The bullet that hit is removed, and break stops the sphere
									// loop from reading the removed index; i-- lets the outer loop
									// continue at the next bullet.
									bullets.RemoveAt(i--);
									break;
								}
							}
						}
					}
				}
				else
				{
					//Update the bullet.  returns boolean value if it's out of view out of range.
					if (bullets[i].Update())//bullet out of sight.
					{
						//Bullet is "dead"
						bullets.RemoveAt(i--);
					}
				}
			}
		}



		/// <summary>
		///  Draws the existing bullets.  Nothing major, hopefully we wont need to use this much!
		/// </summary>
		/// <param name="sb">Spritebatch reference object so we can start drawing to it.</param>
		public void Draw(SpriteBatch sb)
		{
			// Draws player and enemy bullets alike, in list order, covering whatever Update left
			// in the list.
			for (int i = 0; i < bullets.Count; i++)
			{
				bullets[i].Draw(sb);
			}
		}
			
	}
}
