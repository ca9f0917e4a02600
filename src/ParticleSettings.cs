using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// The look of a particle system. Each system fills these in its InitializeSettings; each new
    /// particle picks its values at random between the Min and Max of each pair.
    /// </summary>
    public class ParticleSettings
    {
        // Texture drawn on every particle, tinted by its colour.
        public string TextureName = null;

        // Particles beyond this many are dropped until older ones retire.
        public int MaxParticles = 100;

        // How long each particle lives. Changing it also changes the life of particles already
        // alive.
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        // How much of the emitter's velocity a particle keeps (0 none, 1 all).
        public float EmitterVelocitySensitivity = 1;

        // Speed of the random push each particle gets, in a random direction.
        public float MinRandomVelocity = 0;
        public float MaxRandomVelocity = 0;

        // Speed at the end of a particle's life, as a multiple of its starting speed.
        public float EndVelocity = 1;

        // The tint is a random blend of these two.
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        // Spin in radians per second.
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        // Width of the billboard at birth and at the end of its life, in world units.
        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        // When true the particle fades in quickly and out over its life; otherwise it keeps its
        // tint until it retires.
        public bool Fade = true;

        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
