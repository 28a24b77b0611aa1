using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Engine
{
    /// <summary>
    /// A textured surface drawn with the shared lighting effect. Engine3D drives a draw as
    /// BeginBatch(model), then per world matrix SetWorld, one DrawModel per light pass (after
    /// filling LightsParameter) and EndLightEffect, and EndBatch at the end.
    /// </summary>
    public class Material
    {
        public Texture2D diffuseTexture;
        public Texture2D specularTexture;

        private ContentManager content;
        private GraphicsDevice device;
        private Effect effect;
        private Model model;

        private Vector4 color = Vector4.One;
        private float specularPower;
        private float specularIntensity;
        private float uScale = 1f;
        private float vScale = 1f;

        public Material(ContentManager content, GraphicsDevice device, Effect effect)
        {
            this.content = content;
            this.device = device;
            this.effect = effect;
        }

        /// <summary>
        /// The effect's array of light structs (position, falloff, range, color), one element per
        /// light of a pass.
        /// </summary>
        public EffectParameter LightsParameter
        {
            get { return effect.Parameters["lights"]; }
        }

        /// <summary>
        /// Loads the diffuse texture, and the specular map when one is named.
        /// </summary>
        public void SetTexturedMaterial(Color color, float specularPower, float specularIntensity,
            string diffuseTex, string specularTex, float uScale, float vScale)
        {
            this.color = color.ToVector4();
            this.specularPower = specularPower;
            this.specularIntensity = specularIntensity;
            this.uScale = uScale;
            this.vScale = vScale;

            diffuseTexture = content.Load<Texture2D>(diffuseTex);
            specularTexture = string.IsNullOrEmpty(specularTex) ? null : content.Load<Texture2D>(specularTex);
        }

        /// <summary>
        /// Takes the model to draw and sets this material's values on the shared effect.
        /// </summary>
        public void BeginBatch(Model model)
        {
            this.model = model;

            effect.Parameters["materialColor"].SetValue(color);
            effect.Parameters["specularPower"].SetValue(specularPower);
            effect.Parameters["specularIntensity"].SetValue(specularIntensity);
            effect.Parameters["diffuseTexture"].SetValue(diffuseTexture);
            effect.Parameters["specularTexture"].SetValue(specularTexture);
            effect.Parameters["textureUScale"].SetValue(uScale);
            effect.Parameters["textureVScale"].SetValue(vScale);
        }

        public void SetWorld(ref Matrix world)
        {
            effect.Parameters["world"].SetValue(world);
        }

        /// <summary>
        /// Draws every part of the model once with each pass of the effect's technique.
        /// </summary>
        public void DrawModel()
        {
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        device.SetVertexBuffer(part.VertexBuffer);
                        device.Indices = part.IndexBuffer;
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the passes of one world matrix. Effects have no begin/end since XNA 4.0, so there
        /// is nothing left to close.
        /// </summary>
        public void EndLightEffect()
        {
        }

        public void EndBatch()
        {
            model = null;
        }
    }
}
