/*
 * Keeps process-wide caches of loaded images, models and textured materials in three lists, and
 * the list position is the handle returned to callers. Each load method first searches by file
 * name and returns the index of an existing entry, so repeated loads share one entry. If no entry
 * matches, the method builds a new one. Images and models are stored in the first null slot left
 * by UnloadImage or UnLoadModel, so an index stays valid until it is unloaded and may later refer
 * to a different asset. Textures are always appended. A model refers to its texture through
 * materialIndex, and UnLoadModel clears that texture slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using RhythmDestruction_Windows.Source.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public sealed class MediaManager
    {
        /// <summary>
        /// The instance is created once when the class is initialised. The private constructor
        /// means Instance is the only way to reach it.
        /// </summary>
        private static readonly MediaManager m_MediaManagerInstance = new MediaManager();
        private List<Image> m_Content = new List<Image>();
        private List<ModelObject> m_Models = new List<ModelObject>();
        /// <summary>
        /// Holds RDTexture objects. Slots can be null after UnLoadModel, so readers check for null
        /// before casting.
        /// </summary>
        private ArrayList m_RDTextures = new ArrayList();

        private MediaManager()
        {

        }

        public static MediaManager Instance
        {
            get
            {
                return m_MediaManagerInstance;
            }
        }

        /// <summary>
        /// Returns the live list itself, so a caller that changes it changes the cache.
        /// </summary>
        public List<Image> ContentList
        {
            get
            {
                return m_Content;
            }
        }

        public List<ModelObject> ModelList
        {
            get
            {
                return m_Models;
            }
        }

        public ArrayList RDTextures
        {
            get
            {
                return m_RDTextures;
            }
        }

        public int LoadTexture2D(string fileName)
        {
            return LoadTexture2D(fileName, null);
        }

        public int LoadTexture2D(string fileName, string specularMapName)
        {
            // By default, specular power is 1 and specular intensity is 0.2.
            return LoadTexture2D(fileName, specularMapName, 1f, 0.2f);
        }

        public int LoadTexture2D(string fileName, string specularMapName, float specularPower, float specularIntensity)
        {
            // The lookup matches file name only. A later call with the same file but a different
            // specular map, power or intensity returns the first entry unchanged.
            for (int i = 0; i < m_RDTextures.Count; i++)
            {
                if (m_RDTextures[i] != null)
                {                   
                    RDTexture texture = (RDTexture)m_RDTextures[i];
                    if (texture.fileName == fileName)
                        return i;
                }
            }

            RDTexture rdTexture = new RDTexture();
            rdTexture.fileName = fileName;
            // The material is built from GameEngine's content manager, the game's graphics device
            // and Engine3D's lighting effect, so all three must be ready before the first texture
            // load.
            rdTexture.material = new Material(GameEngine.Instance.getContentManager(), Program.game.GraphicsDevice, Engine3D.Instance.lightingEffect);
            rdTexture.material.SetTexturedMaterial(Color.White, specularPower, specularIntensity, fileName, specularMapName, 1.0f, 1.0f);
            m_RDTextures.Add(rdTexture);

            // The new entry was appended, so its index is the last one.
            return m_RDTextures.Count - 1;
        }
        
        public int LoadImage(ContentManager content, string fileName)
        {
            // By default an image has one frame, a 1 by 1 frame size and a scale of 1.
            return LoadImage(content, fileName, 1, 1, 1, 1.0f);
        }

        public int LoadImage(ContentManager content, string fileName, int numFrames, int FrameWidth, int FrameHeight)
        {
            return LoadImage(content, fileName, numFrames, FrameWidth, FrameHeight, 1.0f);
        }

        public int LoadImage(ContentManager content, string fileName, int numFrames, int FrameWidth, int FrameHeight, float Scale)
        {
            // Images are matched by name only, so the frame and scale arguments of a repeated load
            // are ignored.
            for (int i = 0; i < m_Content.Count; i++)
            {
                if (m_Content[i] != null)
                {
                    Image image = m_Content[i];
                    if (image.name == fileName)
                        return i;
                }
            }
            Image newImage = new Image();
            newImage.spriteContainer = new Sprite();
            newImage.spriteContainer.Init();
            newImage.spriteContainer.SetScale(Scale);
            newImage.numFrames = numFrames;
            newImage.frameWidth = FrameWidth;
            newImage.frameHeight = FrameHeight;
            newImage.name = fileName;
            try
            {
                // A null content manager selects the Sprite overload that takes just the file
                // name.
                if (content != null)
                {
                    newImage.spriteContainer.LoadContent(content, fileName);
                }
                else
                {
                    newImage.spriteContainer.LoadContent(fileName);
                }
            }
            catch (Exception e)
            {
                // A load failure overwrites Error.txt with the exception message, and the image is
                // still cached under its name. Later loads of that name return the failed entry
                // and do not try again.
                File.WriteAllLines("Error.txt", new string[] {e.Message});
            }

            // The first slot freed by UnloadImage is reused before the list grows.
            for (int i = 0; i < m_Content.Count; i++)
            {
                if (m_Content[i] == null)
                {
                    m_Content[i] = newImage;
                    return i;
                }
            }
            m_Content.Add(newImage);

            return m_Content.Count - 1;
        }

        public void UnloadImage(int indexToRemove)
        {
            // This dereferences the slot without a check, so unloading the same index twice
            // throws, because the slot is already null.
            m_Content[indexToRemove].spriteContainer = null;
            m_Content[indexToRemove] = null;
        }

        public void UnLoadModel(int index)
        {
            // Unlike UnloadImage, a second unload of the same index does nothing.
            if(m_Models[index] != null)
            {
                // A materialIndex of −1 marks a model with no texture entry, so there is nothing
                // to clear.
                if(m_Models[index].materialIndex != -1)
                {
                    ((RDTexture)RDTextures[m_Models[index].materialIndex]).material.diffuseTexture = null;
                    ((RDTexture)RDTextures[m_Models[index].materialIndex]).material.specularTexture = null;
                    RDTextures[m_Models[index].materialIndex] = null;
                }
                 
                m_Models[index].collisionGroups.Clear();
                m_Models[index].model = null;
                m_Models[index] = null;
            }
        }
        public int LoadModel(ContentManager content, string fileName)
        {
            // An empty texture name means LoadModel skips texture loading for this model.
            return LoadModel(content, fileName, "", false);
        }

        public int LoadModel(ContentManager content, string fileName, string textureName)
        {
            return LoadModel(content, fileName, textureName, false);
        }

        public int LoadModel(ContentManager content, string fileName, string textureName, bool isCurrentBoss)
        {
            return LoadModel(content, fileName, textureName, false, null, 2.0f, 0.2f);
        }

        public int LoadModel(ContentManager content, string fileName, string textureName, bool isCurrentBoss, string specularName)
        {
            // By default, model textures use specular power 2 and specular intensity 0.2.
            return LoadModel(content, fileName, textureName, isCurrentBoss, specularName, 2.0f, 0.2f);
        }

        public int LoadModel(ContentManager content, string fileName, string textureName, bool isCurrentBoss, string specularName, float specularPower, float specularIntensity)
        {
            for (int i = 0; i < m_Models.Count; i++)
            {
                // A cached model matches only if the file name is the same and it either has no
                // texture or was loaded with this same texture name. The same mesh with another
                // texture gets a new entry.
                if (m_Models[i] != null && m_Models[i].fileName == fileName)
                {
                    if (m_Models[i].materialIndex == -1 || textureName == ((RDTexture)MediaManager.Instance.RDTextures[m_Models[i].materialIndex]).fileName)
                    {
                        return i;
                    }
                }
            }

            // The model is loaded before a slot is chosen, so a load exception leaves the list
            // unchanged.
            Model model = content.Load<Model>(fileName);
            
            int modelIndex = -1;
            for (int i = 0; i < m_Models.Count; i++)
            {
                if (m_Models[i] == null)
                {
                    modelIndex = i;
                    break;
                }
            }

            ModelObject modelObject = new ModelObject();
            modelObject.model = model;
            modelObject.collisionGroups = new List<List<CollisionObject>>();
            modelObject.turretPositions = new List<Vector3>();
            modelObject.fileName = fileName;
            if (modelIndex == -1)
            {
                m_Models.Add(modelObject);
                // A new slot is appended only when no freed slot was found.
                modelIndex = m_Models.Count - 1;
            }
            else
            {
                m_Models[modelIndex] = modelObject;
            }


            if (textureName != "")
            {
                // The texture index is stored only when a texture was named. Otherwise
                // materialIndex keeps whatever value ModelObject starts with.
                modelObject.materialIndex = LoadTexture2D(textureName, specularName, specularPower, specularIntensity);
            }

            // The first 14 characters are treated as a folder prefix. For "Models\Level1\ship",
            // the prefix is "Models\Level1\", temp is "ship" and the collision asset is
            // "Models\Level1\collision\ship_c". Names shorter than 14 characters throw.
            string temp = fileName.Substring(14, fileName.Length - 14);
            string collisionName = fileName.Substring(0, 14) + "collision\\" + temp + "_c";
            Model collisionModel = null;
            // The compiled .xnb file is checked on disk under the content root with the separators
            // converted to '/'. If the file is missing, the model keeps empty turret and collision
            // lists.
            if (File.Exists((content.RootDirectory + "\\" + collisionName + ".xnb").Replace('\\', '/')))
            {
                collisionModel = content.Load<Model>(collisionName);
                for (int count = 0; count < collisionModel.Meshes.Count; count++)
                {
                    // Turret Position
                    if (collisionModel.Meshes[count].Name[0] == 't')
                    {
                        // A mesh whose name begins with 't' adds a turret position at its
                        // bounding-sphere centre. Every other mesh becomes a collision sphere.
                        m_Models[modelIndex].turretPositions.Add(collisionModel.Meshes[count].BoundingSphere.Center);
                    }
                    else
                    {
                        // The first three characters are dropped. For a mesh named "col2_0",
                        // tempString is "2_0", which gives collision group 2 and detection type 0.
                        String tempString = collisionModel.Meshes[count].Name.Substring(3, collisionModel.Meshes[count].Name.Length - 3);

                        // A missing '_' part throws IndexOutOfRangeException, and a non-numeric
                        // part makes Convert.ToInt32 throw FormatException.
                        int index = Convert.ToInt32(tempString.Split('_')[0]), detectionType = Convert.ToInt32(tempString.Split('_')[1]);
                        if (index >= m_Models[modelIndex].collisionGroups.Count)
                        {
                            // The group list grows until it can hold the new index. With 1
                            // existing group and index 2, tempIndex is 2, so two lists are added
                            // and the count becomes 3.
                            int tempIndex = index - m_Models[modelIndex].collisionGroups.Count + 1;
                            for (int z = 0; z < tempIndex; z++)
                                m_Models[modelIndex].collisionGroups.Add(new List<CollisionObject>());
                        }

                        Matrix tempMatrix = Matrix.CreateTranslation(collisionModel.Meshes[count].BoundingSphere.Center);
                        float radius = collisionModel.Meshes[count].BoundingSphere.Radius;
                        CollisionObject newCollisionObject = new CollisionObject();
                        newCollisionObject.matrix = tempMatrix;
                        newCollisionObject.radius = radius;
                        // Spheres of detection type 0 go to the front of their group, and all
                        // other types are appended after them.
                        if (detectionType == 0)
                            m_Models[modelIndex].collisionGroups[index].Insert(0, newCollisionObject);
                        else
                            m_Models[modelIndex].collisionGroups[index].Add(newCollisionObject);
                    }
                }

                collisionModel = null;
            }

            // This returns the slot where the model was stored, which may be a reused index rather
            // than the end of the list.
            return modelIndex;
        }
    }
}
