using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Graphics
{
    /// <summary>
    /// A model with grouped collision spheres and turret spots.
    /// </summary>
    public class ModelObject
    {
        public Model model;
        /// <summary>
        /// Starts at -1, outside any valid index, until set.
        /// </summary>
        public int materialIndex = -1;
        public bool isBoss = false;

        //Collision is a List of Lists in order to group them accordingly
        public List<List<CollisionObject>> collisionGroups;
        public List<Vector3> turretPositions;
        public string fileName;
    }
}
