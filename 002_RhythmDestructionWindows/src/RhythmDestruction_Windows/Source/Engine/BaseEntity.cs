/*
 * Base entity type whose only member is a public PointLight reference.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RhythmDestruction_Windows.Source.Engine
{
    public class BaseEntity
    {
        public PointLight light;
    }
}
