/*
 * Supplies the ParticleSettings for flames through the InitializeSettings override of
 * ParticleSystem. Particles live 1.5 seconds and move slowly, at 30 to 200. They grow only from
 * 50–150 to 150–400, so each flame stays small and short-lived next to the explosion effects.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// Short flickering flames on burning ships and wreckage.
    /// </summary>
    public class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/fire";

            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            settings.EmitterVelocitySensitivity = 0.8f;
            settings.MinRandomVelocity = 30;
            settings.MaxRandomVelocity = 200;
            settings.EndVelocity = 1;

            settings.MinColor = new Color(255, 80, 10, 120);
            settings.MaxColor = new Color(255, 180, 60, 200);

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.MinStartSize = 50;
            settings.MaxStartSize = 150;
            settings.MinEndSize = 150;
            settings.MaxEndSize = 400;

            // Additive blending weights each colour by its alpha, so the 120 to 200 alpha keeps a
            // single flame fainter than the fully opaque fireball particles.
            settings.BlendState = BlendState.Additive;
        }
    }
}
