using System;
using Microsoft.Xna.Framework;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Falling gas. The particle engine keeps a field of this type and draws it when set, but
    /// never creates one, so it adds nothing to the base system.
    /// </summary>
    [Serializable]
    class GasFallParticleSystem : DefaultPointSpriteParticleSystem
    {
        public GasFallParticleSystem(Game cGame) : base(cGame) { }
    }
}
