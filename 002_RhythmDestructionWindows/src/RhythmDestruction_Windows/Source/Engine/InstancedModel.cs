/*
 * Groups draw instances that share a model index and texture index, keeping one transform and one
 * alpha per instance in two parallel lists that AddInstance keeps equal in length.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace RhythmDestruction_Windows.Source.Engine
{
    public class InstancedModel
    {
        public int modelIndex;
        public int textureIndex;
        public List<Matrix> mats = new List<Matrix>();
        public List<float> alphas = new List<float>();

        public InstancedModel(int p_modelIndex, int p_textureIndex)
        {
            modelIndex = p_modelIndex;
            textureIndex = p_textureIndex;
        }

        public void AddInstance(Matrix mat, float alpha)
        {
            mats.Add(mat);
            alphas.Add(alpha);
        }

        /// <summary>
        /// Afterwards both lists are null, so AddInstance must not be called again.
        /// </summary>
        public void Shutdown()
        {
            mats.Clear();
            mats = null;
            alphas.Clear();
            alphas = null;
        }
    }
}
