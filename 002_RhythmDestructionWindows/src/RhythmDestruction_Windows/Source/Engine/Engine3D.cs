/*
 * Engine3D is a single shared instance that owns the 3D camera, the lighting shader and its cached
 * parameters, and the list of point lights, and draws models lit by those lights. Initialize sets
 * the camera and must run before LoadContent, which reads the camera and graphics manager to build
 * the projection, load the effect and create the sun light. Each frame, Update eases the camera
 * distance toward a target that depends on the song scroll speed or the exit sequence and pushes
 * the camera position to the shader. Draw then sets the view and device states and hands drawing
 * to the map manager, which can call the DrawModel overloads. The DrawModel overloads render each
 * model in repeated passes over the light list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Engine
{
    public sealed class Engine3D
    {
        /// <summary>
        /// Created once by the static initializer; with the constructor private, Instance is the
        /// only way to reach it.
        /// </summary>
        private static Engine3D engine = new Engine3D();

        // Graphics Vars
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Created in Initialize, so LoadContent, Update and Draw all depend on Initialize having
        /// run first.
        /// </summary>
        private SampleArcBallCamera camera;
        /// <summary>
        /// Accumulated orbit amounts of the exit sequence, capped in Update and reset to 0 by
        /// Initialize so a new exit sequence starts from the camera's normal view.
        /// </summary>
        private float orbitUp = 0;
        private float orbitRight = 0;
        /// <summary>
        /// Top-left point inset 10% into the viewport, computed in LoadContent.
        /// </summary>
        private Vector2 safeBounds;
        private Vector2 debugTextHeight;
        private SpriteBatch spriteBatch;

        // Input Handling
        GamePadState lastGpState;
        KeyboardState lastKbState;

        //Shadow Mapping Variables
        Effect pointLightMeshEffect;
        public bool showingExitSequence = false;
        
        Matrix projection;

        /// <summary>
        /// Running seconds and frame count of the frame-rate window kept by Draw.
        /// </summary>
        float totalTime;
        float numFrames;

        //FPS COunt
        public float fps;

        string shaderVersionString = string.Empty;

        // Mesh Rotation
        Matrix meshRotation;

        // Random
        Random random = new Random();

        // Floor
        Material floorMaterial;
        Matrix floorWorld;

        // Point Lights
        public List<PointLight> lights;
        Model pointLightMesh;
        int maxLights; //Maximum lights one user can have.
        /// <summary>
        /// How many lights the shader takes in one pass; DrawModel divides by it, so it must be set
        /// by LoadContent before any draw.
        /// </summary>
        int numLightsPerPass;
        int maxLightsPerPass; //Fallback Limit
        bool forcePSTwo = false;
        /// <summary>
        /// A 0.2 scale matrix set in Initialize; DrawLights overwrites only its translation row, so
        /// the scale survives every light.
        /// </summary>
        Matrix lightMeshWorld;

        public float StartingPosition;

        // Fog
        float fogStart;
        float fogEnd;

        // Effects
        EffectParameter viewParameter;
        /// <summary>
        /// Handles looked up once in LoadContent so per-frame updates avoid a name lookup on the
        /// effect.
        /// </summary>
        EffectParameter projectionParameter;
        EffectParameter cameraPositionParameter;

        // Device states of the 3D draws: depth test LessEqual, and One/One additive blending
        DepthStencilState lessEqualDepth = new DepthStencilState { DepthBufferFunction = CompareFunction.LessEqual };
        BlendState oneOneBlend = new BlendState { ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.One, AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One };

        // Runtime Controlled Vars
        int materialRotation = 0;
        public Effect lightingEffect;
        public PointLight sunLight;

        // Instantiation Functions
        private Engine3D() { }

        public static Engine3D Instance
        {
            get { return engine; }
        }

        public Matrix Projection
        {
            get { return projection; }
        }

        // For manipulation in console input
        public int GetNumLights() { return lights.Count; }
        public int GetMaxLights() { return maxLights; }
        public int GetNumLightsPerPass() { return numLightsPerPass; }
        public int GetMaxLightsPerPass() { return maxLightsPerPass; }

        #region Initialization Functions
        /// <summary>
        /// Resets the camera, fog range and exit-sequence state; it can run again after
        /// LoadContent, in which case it also resets the ambient light colour.
        /// </summary>
        public void Initialize()
        {
            graphics = GameEngine.Instance.getMainGraphicsManager();

            // Add Camera Controller
            meshRotation = Matrix.Identity;
            this.camera = new SampleArcBallCamera(SampleArcBallCameraMode.RollConstrained);

            // The camera starts at the resolution's base distance; Update later eases it toward a
            // zoomed-out or closer distance.
            this.camera.Distance = Program.game.Res.CameraDistance;

            this.camera.Position = new Vector3(0, this.camera.Distance, 1);
            this.camera.MoveCamera(new Vector3(0, 0, -1));
            materialRotation = 2;
            lightMeshWorld = Matrix.CreateScale(0.2f);
            // Fog range is tied to camera distance: with a distance of 20 it begins at 23 and ends
            // at 30.
            fogStart = Program.game.Res.CameraDistance + 3;
            fogEnd = Program.game.Res.CameraDistance + 10;
            showingExitSequence = false;
            this.orbitRight = 0;
            this.orbitUp = 0;

            // The effect only exists once LoadContent has run, so the first call skips this step.
            if (lightingEffect != null)
            {
                // With lights disabled, ambient is full white so models are not left dark;
                // otherwise 0.8 leaves room for point lights to add brightness.
                if (!GameEngine.Instance.LIGHTS_ENABLED)
                    lightingEffect.Parameters["ambientLightColor"].SetValue(new Vector4(1f, 1f, 1f, 1f));
                else
                    lightingEffect.Parameters["ambientLightColor"].SetValue(new Vector4(0.8f, 0.8f, 0.8f, 1f));
            }
        }

        public void ShowExitSequence()
        {
            showingExitSequence = true;
        }

        public SampleArcBallCamera GetCamera()
        {
            return camera;
        }


        /// <summary>
        /// Loads the contents
        /// </summary>
        public void LoadContent()
        {
            // Needs graphics and camera from Initialize, so Initialize must be called first.
            spriteBatch = GameEngine.Instance.getMainSpriteBatch();

            // ContentManager for creating effects and models
            ContentManager contentManager = GameEngine.Instance.getContentManager();



            // Set Lighting Limitations
            maxLights = 300;
            // Any lights added earlier are dropped because the list is replaced here.
            lights = new List<PointLight>();
            lightingEffect = contentManager.Load<Effect>(@"Effects\Lighting\MaterialShader20");
            // The Shader Model 2.0 effect is driven with one light per pass.
            maxLightsPerPass = 1;
            numLightsPerPass = 1;
            shaderVersionString = @"Using Shader Model 2.0";

            viewParameter = lightingEffect.Parameters["view"];
            projectionParameter = lightingEffect.Parameters["projection"];
            cameraPositionParameter = lightingEffect.Parameters["cameraPosition"];

            // Calculate projection
            float aspectRatio = (float)Program.game.Res.ScreenWidth / (float)Program.game.Res.ScreenHeight;

            float fieldOfView = MathHelper.ToRadians(45);
            // 45 degree vertical field of view with near and far planes 0.1 and 1000; at 1280 by
            // 720 the aspect ratio is about 1.78.
            this.projection = Matrix.CreatePerspectiveFieldOfView(
                fieldOfView, // FOV
                aspectRatio, // Aspect Ratio
                0.1f, 1000);

            // Set global effect parameters
            projectionParameter.SetValue(this.projection);

            // The camera gets the same field of view as the projection so its own calculations
            // agree with what is drawn.
            this.camera.FieldOfView = fieldOfView;

            // For a 1280 by 720 viewport at the origin this gives (128, 72).
            this.safeBounds = new Vector2(
                graphics.GraphicsDevice.Viewport.X + (graphics.GraphicsDevice.Viewport.Width * 0.1f),
                graphics.GraphicsDevice.Viewport.Y + (graphics.GraphicsDevice.Viewport.Height * 0.1f));

            // This 0.6 ambient holds only until Initialize runs again and replaces it with 1.0 or
            // 0.8.
            lightingEffect.Parameters["ambientLightColor"].SetValue(new Vector4(0.6f, 0.6f, 0.6f, 1f));
            
            //Shader Values for Each pass
            lightingEffect.Parameters["numLightsPerPass"].SetValue(this.numLightsPerPass);

            // SUN LIGHT
            sunLight = new PointLight(new Vector4(0f,0,0,0));
            // The sun light starts black; Update moves it to the camera position every frame.
            sunLight.Range = 80.0f;
            sunLight.Falloff = 0.5f;
            sunLight.Color = new Vector4(0, 0, 0, 0);
        }

        public void SetLightingValues(Vector4 lightingValues)
        {
        }

        /// <summary>
        /// Add a point light to engine
        /// </summary>
        public bool AddLight(ref PointLight light)
        {
            // Lights added this way are critical, so the 16-light check is bypassed.
            return AddLight(ref light, true);
        }

        /// <summary>
        /// Add a point light to engine
        /// </summary>
        public bool AddLight(ref PointLight light, bool critical)
        {
            
            // When lights are disabled nothing is ever added and every call returns false.
            if (GameEngine.Instance.LIGHTS_ENABLED)
            {
                // Non-critical lights are refused once the list holds 16; critical lights are
                // added regardless of the count.
                if (critical || lights.Count < 16)
                {
                    lights.Add(light);
                    return true;
                }
                else
                    return false;
            }
            else //Dont Add Lights
                return false;
        }

        /// <summary>
        /// Remove a point light from engine
        /// </summary>
        public void RemoveLight(ref PointLight light)
        {
            // List.Remove drops the first matching entry and does nothing if the light is not in
            // the list.
            lights.Remove(light);
        }

        /// <summary>
        /// Clear all the points light in the engine
        /// </summary>
        public void ClearLights()
        {
            lights.Clear();
        }
        #endregion
        #region Update Functions

        // Update Functions

        /// <summary>
        /// Update the game objects
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Pad and keyboard states are read and kept as last states at the end.
            GamePadState gpState = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One);
            KeyboardState kbState = Keyboard.GetState();

            // The exit sequence takes priority over the scroll-speed zoom while it is shown.
            if (showingExitSequence)
            {
                // The camera closes in by 0.075 per update and is clamped exactly to 23 units
                // inside the base distance so it never passes it.
                if (this.camera.Distance > Program.game.Res.CameraDistance - 23)
                {
                    this.camera.Distance -= 0.075f;
                }
                else
                {
                    this.camera.Distance = Program.game.Res.CameraDistance - 23;
                }
                const float theta = 0.01f;
                float spdMod = GameEngine.GetSpeedOffset();
                // Each orbit stops once its total reaches its cap; at a speed offset of 1, the
                // upward orbit reaches 0.85 after 85 updates and the sideways orbit, five times
                // faster, reaches 6 after 120.
                if (orbitUp < 0.85f)
                {
                    orbitUp += theta * spdMod;
                    this.camera.OrbitUp(-theta * spdMod);
                }
                if (orbitRight < 6)
                {
                    orbitRight += (theta * spdMod) * 5;
                    this.camera.OrbitRight(((theta * spdMod)) * 5);
                }
            }
            else
            {
                // A scroll speed of zero makes the camera drift out to the zoomed-out distance at
                // 0.05 per update; any other speed draws it back to the base distance, snapping
                // once it arrives.
                if (RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.currentScrollSpeed == 0)
                {
                    if (this.camera.Distance < Program.game.Res.CameraDistanceZoomedOut)
                    {
                        this.camera.Distance += 0.05f;
                    }
                    else
                    {
                        this.camera.Distance = Program.game.Res.CameraDistanceZoomedOut;
                    }
                }
                else
                {
                    if (this.camera.Distance > Program.game.Res.CameraDistance)
                    {
                        this.camera.Distance -= 0.05f;
                    }
                    else
                    {
                        this.camera.Distance = Program.game.Res.CameraDistance;
                    }
                }
            }

            // Every light advances once per update before the shader parameters are set.
            for (int l = 0; l < lights.Count; l++)
            {
                lights[l].Update();
            }

            // The sun light follows the camera, with W set to 1.
            cameraPositionParameter.SetValue(this.camera.Position);
            sunLight.Position = new Vector4(this.camera.Position, 1);

            // The frustum is rebuilt from the current view and projection and stored on the
            // camera.
            this.camera.frustum = new BoundingFrustum(camera.ViewMatrix * projection);
            lastGpState = gpState;
            lastKbState = kbState;
        }

        #endregion

        #region Draw Functions
        public void Draw(GameTime gameTime)
        {
            // View and camera position are pushed to the shared effect before anything in the
            // frame is drawn.
            viewParameter.SetValue(this.camera.ViewMatrix);
            cameraPositionParameter.SetValue(camera.Position);

            // Opaque blending, LessEqual depth and no culling are the base states; DrawModel keeps
            // Opaque if it finds it here.
            graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            graphics.GraphicsDevice.DepthStencilState = lessEqualDepth;
            graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

           
           // All scene drawing goes through the map manager, which receives the camera.
           RhythmDestruction_Windows.Source.Map.MapManager.Instance.Draw(spriteBatch, camera);

            // FPS is frames divided by elapsed seconds over a window of about one second.
            totalTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            numFrames++;
            fps = numFrames / totalTime;
            if (totalTime > 1.0f)
            {
                // Once past one second, the window is shortened by one second and the frame count
                // scaled by the leftover fraction: at 1.02 seconds and 61 frames it becomes 0.02
                // seconds and about 1.22 frames.
                numFrames *= 1.0f * (totalTime - 1);
                totalTime -= 1;
            }
        }
        
        public void RemoveLights()
        {
            if (lights.Count > 0)
            {
                lights.RemoveRange(0, (lights.Count - 1));
            }
        }

       public void DrawModel(InstancedModel instancedModel)
        {
            // The model entry's own material wins; only when it is -1 is the instance's texture
            // material used.
            int midx = RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.ModelList[instancedModel.modelIndex].materialIndex;

            Material mat;
            if (midx != -1)
                mat = ((RDTexture)RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.RDTextures[midx]).material;
            else
            {
                mat = ((RDTexture)RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.RDTextures[instancedModel.textureIndex]).material;
            }

            // One batch covers every world matrix of this instance, ended once by EndBatch after
            // the loop.
            mat.BeginBatch(RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.ModelList[instancedModel.modelIndex].model);

            // Each world matrix is one copy of the model, drawn with the full lighting pass loop.
            for (int mtx = 0; mtx < instancedModel.mats.Count; mtx++) // Maximum Matrix we can populate
            {
                Matrix _mat = instancedModel.mats[mtx];
                mat.SetWorld(ref _mat);

                // Set when the lights run out partway through a pass, so the outer loop stops
                // after drawing that pass.
                bool breakParent = false;
                // Number of passes is the light count divided by lights per pass, rounded up. With
                // 5 lights and 2 per pass this gives (4 / 2) + 1 = 3 passes. With no lights at
                // least one pass still runs, so the model is still drawn once.
                for (int mem = 0; mem < Math.Max(1, (lights.Count - 1) / numLightsPerPass + 1); ++mem)
                {
                    for (int l = 0; l < numLightsPerPass; ++l)
                    {

                        int lid = mem * numLightsPerPass + l;//light id
                        // The light's data goes into slot l of the material's light array, as slot
                        // numbering restarts at 0 each pass.
                        if (lid < lights.Count)
                        {
                            lights[lid].UpdateLight(mat.LightsParameter.Elements[l]);

                        }
                        else
                        {
                            // The shader's light count drops to the number of slots filled in this
                            // pass; with no lights at all that count is 0 and the model is drawn
                            // once.
                            lightingEffect.Parameters["numLightsPerPass"].SetValue(l);
                            breakParent = true;
                            break;
                        }

                    }

                    // A draw runs for every pass, including the one where the lights ran out.
                    mat.DrawModel();

                    if (breakParent)
                        break;
                }

                // The light effect ends once per world matrix, after all its passes.
                mat.EndLightEffect();
            }
            mat.EndBatch();
        }

        public void DrawModel(
            int modelIndex,
            Material material,
            Matrix modelMatrix,
            float alpha,
            bool textureIsTransparent,
            bool isCube)
        {
            GraphicsDeviceManager gdm = GameEngine.Instance.getMainGraphicsManager();

            // One/One blending applies only where the caller left blending on.
            gdm.GraphicsDevice.BlendState = gdm.GraphicsDevice.BlendState == BlendState.Opaque ? BlendState.Opaque : oneOneBlend;
            // LessEqual depth and no culling are set here whatever state the caller left.
            gdm.GraphicsDevice.DepthStencilState = lessEqualDepth;

            gdm.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            int midx = RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.ModelList[modelIndex].materialIndex;

            // A model with its own material index replaces the material passed in.
            if(midx != -1)
                material = ((RDTexture) RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.RDTextures
                [midx]).material;

            // Draw the model
            material.BeginBatch(RhythmDestruction_Windows.Source.Graphics.MediaManager.Instance.ModelList[modelIndex].model);
            // Only one world matrix, so the pass loop below runs once per call.
            material.SetWorld(ref modelMatrix);

            bool breakParent = false;
            // Same pass count as the instanced overload: with 3 lights and one per pass, (2 / 1) +
            // 1 = 3 passes.
            for(int mem = 0; mem < Math.Max(1, (lights.Count - 1) / numLightsPerPass + 1); ++mem)
            {
                for (int l = 0; l < numLightsPerPass; ++l)
                {

                    int lid = mem * numLightsPerPass + l;//light id
                    if (lid < lights.Count)
                    {
                        lights[lid].UpdateLight(material.LightsParameter.Elements[l]);

                    }
                    else
                    {
                        // Running out of lights lowers the shader count to the filled slots and
                        // ends the loop after this draw.
                        lightingEffect.Parameters["numLightsPerPass"].SetValue(l);
                        breakParent = true;
                        break;
                    }

                }

                material.DrawModel();

                if (breakParent)
                    break;
            }

            material.EndLightEffect();
            material.EndBatch();

        }

        public void DrawModel(int modelIndex, Texture2D texture, Matrix modelMatrix, bool worldCoord)
        {
        
        }

        public void DrawModel(int modelIndex, Texture2D texture, Matrix modelMatrix, Color color)
        {
        }
      

        public void DrawModel(int modelIndex, Texture2D texture, Matrix modelMatrix, Color color, bool worldCoord, float alpha)
        {
        }

        /// <summary>
        /// Draw debug information
        /// </summary>
        public void DrawDebugText(SpriteBatch sb)
        {
            // Shows timing statistics of graded notes plus frame, light and input values at fixed
            // screen positions.
            Vector2 drawPos = new Vector2((float)Math.Floor((double) this.safeBounds.X), (float)Math.Floor((double) this.safeBounds.Y));
            
            int count = 0;

            double avgMsOff = 0;
            int numEarly = 0, numLate = 0, numExact=0;
            // Notes are walked from the last one backward, so the listed offsets start with the
            // most recent notes.
            for (int i = RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.SongNotes.GetNotesCount() - 1; i >= 0; i--)
            {
                RhythmDestruction_Windows.Source.Rhythm.Note note = RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.SongNotes.getNotes(i);

                // An ungraded note (NO_GRADE) is skipped here. Every other note counts toward the
                // timing stats.
                if (note.getGrade() != RhythmDestruction_Windows.Source.Rhythm.Note.NO_GRADE)
                {
                    // Offsets within 10 ms either way, inclusive, count as exact; 12 counts as
                    // early, -10 as exact and -11 as late.
                    if (note.MSecOffRelative <= 10 && note.MSecOffRelative >= -10)
                        numExact++;
                    else if (note.MSecOffRelative > 10)
                        numEarly++;
                    else
                        numLate++;
                    avgMsOff += note.MSecOffRelative;

                    // The post-increment makes the first row land at count 1, so rows begin at y
                    // 138 and step by 18; only 14 rows are shown, though every graded note feeds
                    // the totals.
                    if (count++ < 14)
                    {
                        drawPos = new Vector2(1160, 120);
                        TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "MSOff: " + ((int)note.MSecOffRelative), new Rectangle((int)drawPos.X, (int)drawPos.Y + count * 18, 300, 100),
                                                TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                    }

                }
            }
            // The guard keeps the average from dividing by zero when no note has a grade; the
            // result is truncated to whole milliseconds.
            if(count > 0)
            {
                drawPos = new Vector2(1100, 110);
                TextDrawer.DrawText(sb, Source.UI.Font.Arial12, "AVG. MSOFF : " + ((int)(avgMsOff / count)), new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100),
                                                        TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

            }
            // Exact, early and late counts sit on rows 18 pixels apart.
            drawPos = new Vector2(1040, 138);
            TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Exact #: " + numExact,                            new Rectangle((int)drawPos.X, (int)drawPos.Y    , 300, 100), 
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
            TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Early  #: " + numEarly,                           new Rectangle((int)drawPos.X, (int)drawPos.Y+18, 300, 100),
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
            TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Late   #: " + numLate,                            new Rectangle((int)drawPos.X, (int)drawPos.Y+36, 300, 100),
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);


           drawPos = new Vector2(1150, 680);
		   TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "FPS: " + fps, new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100), 
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

           drawPos = new Vector2(1050, 660);
           TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Cur Song Offset: " + RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.getMSecIn(), new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100), 
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
            
           drawPos = new Vector2(1050, 640);
           TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Num Lights: " + this.lights.Count, new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100), 
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

           drawPos = new Vector2(1050, 620);
           TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Proximity Bons: " + RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.lastProximityBonus, new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100), 
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

           drawPos = new Vector2(1050, 580);
           TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Joystick X = " + Math.Round(Source.Helper.Input.GamePad.ThumbSticks.Left.X, 2) + "   Joystick Y = " +
                                                                                                  Math.Round(Source.Helper.Input.GamePad.ThumbSticks.Left.Y, 2), new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100), 
                                    TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
           drawPos = new Vector2(1050, 600);
           // The previous note's offset is shown only once at least one note has passed, so index
           // 0 is never followed by -1.
           if (RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.currentNoteIndex - 1 >= 0)
           {
               String s = RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.SongNotes.getNotes(RhythmDestruction_Windows.Source.Rhythm.RhythmEngine.Instance.currentNoteIndex - 1).MSecOff.ToString();
               TextDrawer.DrawText(sb, Source.UI.Font.VerySmallFont, "Last MS Off: " + s, new Rectangle((int)drawPos.X, (int)drawPos.Y, 300, 100),
                                       TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
            }
        }

        /// <summary>
        /// Draw lights in scene
        /// </summary>
        protected void DrawLights()
        {
            // Get the model's mesh and mesh part
            ModelMesh mesh = this.pointLightMesh.Meshes[0];
            // Only the first mesh part is drawn, with its buffers bound once for all lights.
            ModelMeshPart meshPart = mesh.MeshParts[0];

            // Set the vertex source to the mesh's vertex buffer
            graphics.GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer);

            graphics.GraphicsDevice.Indices = meshPart.IndexBuffer;

            // Draw all the light meshes
            for (int i = 0; i < lights.Count; i++)
            {
                // Translation row of the world matrix set to the light position, leaving the 0.2
                // scale intact.
                lightMeshWorld.M41 = lights[i].Position.X;
                lightMeshWorld.M42 = lights[i].Position.Y;
                lightMeshWorld.M43 = lights[i].Position.Z;

                pointLightMeshEffect.Parameters["world"].SetValue(lightMeshWorld);
                pointLightMeshEffect.Parameters["lightColor"].SetValue(lights[i].Color);
                // The pass is applied after the parameter changes so that each light mesh is drawn
                // with its own world matrix and colour.
                pointLightMeshEffect.CurrentTechnique.Passes[0].Apply();

                // The same part is drawn again for every light in the list.
                graphics.GraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    meshPart.VertexOffset,
                    0,
                    meshPart.NumVertices,
                    meshPart.StartIndex,
                    meshPart.PrimitiveCount);
            }
        }
        #endregion
        /// <summary>
        /// Treats the point as world coordinates by default.
        /// </summary>
        public Vector2 Point3DToScreen2D(Vector3 point3D)
        {
            return Point3DToScreen2D(point3D, true);
        }

        public Vector2 Point3DToScreen2D(Vector3 point3D, bool worldCoord)
        {
            // The point is projected with an identity world matrix, so it must already be in world
            // space, and the result is shifted by the resolution's 2D offset.
            if (worldCoord)
            {
                Vector3 projVect = Program.game.GraphicsDeviceManager.GraphicsDevice.Viewport.Project(
                point3D, this.Projection, this.camera.ViewMatrix, Matrix.Identity);

                return new Vector2(projVect.X, projVect.Y) - Program.game.Res.GetPosition2DOffset();
            }
            else
            {
                // Projects as if the camera target had Z of 0, then puts back the saved target so
                // the camera is unchanged for later frames.
                Vector3 target = camera.Target;
                camera.Target = new Vector3(camera.Target.X, camera.Target.Y, 0);
                Vector3 projVect = Program.game.GraphicsDeviceManager.GraphicsDevice.Viewport.Project(
                    point3D, this.Projection, this.camera.ViewMatrix, Matrix.Identity);

                camera.Target = target;

                return new Vector2(projVect.X, projVect.Y) - Program.game.Res.GetPosition2DOffset();
            }
        }
    }
}
