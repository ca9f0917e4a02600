/*
 * Configures the shared particle base for drifting smoke. It reuses the trail's smoke texture but
 * lives three times as long, six seconds against two, with fewer particles and far larger sizes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// A slow, long-lived plume of grey smoke drifting from wreckage and hits.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures/smoke";

            settings.MaxParticles = 1200;

            settings.Duration = TimeSpan.FromSeconds(6);

            settings.EmitterVelocitySensitivity = 0.2f;
            settings.MinRandomVelocity = 20;
            settings.MaxRandomVelocity = 150;
            settings.EndVelocity = 0.5f;

            settings.MinColor = new Color(90, 90, 90, 140);
            settings.MaxColor = new Color(170, 170, 170, 180);

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 100;
            settings.MaxStartSize = 200;
            settings.MinEndSize = 800;
            // Sizes grow eightfold, from 100–200 to 800–1600, while rotation stays within −1 to 1,
            // so plumes spread wide but turn slowly.
            settings.MaxEndSize = 1600;

            // Non-premultiplied blending lets the alpha of 140 to 180 keep the grey smoke partly
            // see-through.
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
