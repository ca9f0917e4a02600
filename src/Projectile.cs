using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// A burning fragment thrown out of an explosion. It flies off in a random direction leaving a
    /// trail of particles, and after its lifespan bursts into fire and smoke.
    /// Game1.UpdateProjectiles drops it once Update returns false.
    /// </summary>
    public class Projectile
    {
        const float TrailParticlesPerSecond = 200;
        const int NumExplosionParticles = 30;
        const int NumExplosionSmokeParticles = 50;
        const float ProjectileLifespan = 1.5f;
        const float VelocityRange = 600;

        ParticleSystem explosionParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleSystem projectileTrailParticles;

        Vector3 position;
        Vector3 velocity;
        float age;
        // fraction of a trail particle carried over to the next frame
        float trailRemainder;

        static Random random = new Random();

        public Projectile(ParticleSystem explosionParticles, ParticleSystem explosionSmokeParticles,
                          ParticleSystem projectileTrailParticles, Vector3 position)
        {
            this.explosionParticles = explosionParticles;
            this.explosionSmokeParticles = explosionSmokeParticles;
            this.projectileTrailParticles = projectileTrailParticles;
            this.position = position;

            velocity.X = (float)(random.NextDouble() - 0.5) * 2 * VelocityRange;
            velocity.Y = (float)(random.NextDouble() - 0.5) * 2 * VelocityRange;
            velocity.Z = (float)(random.NextDouble() - 0.5) * 2 * VelocityRange;
        }

        /// <summary>
        /// Moves the projectile and lays its trail. Returns false once it has exploded.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector3 previousPosition = position;

            position += velocity * elapsedTime;
            age += elapsedTime;

            // trail particles spread evenly along the distance covered this frame
            float particles = trailRemainder + TrailParticlesPerSecond * elapsedTime;
            int count = (int)particles;
            trailRemainder = particles - count;
            for (int i = 1; i <= count; i++)
            {
                projectileTrailParticles.AddParticle(
                    Vector3.Lerp(previousPosition, position, (float)i / count), Vector3.Zero);
            }

            if (age > ProjectileLifespan)
            {
                for (int i = 0; i < NumExplosionParticles; i++)
                    explosionParticles.AddParticle(position, velocity);

                for (int i = 0; i < NumExplosionSmokeParticles; i++)
                    explosionSmokeParticles.AddParticle(position, velocity);

                return false;
            }

            return true;
        }
    }
}
