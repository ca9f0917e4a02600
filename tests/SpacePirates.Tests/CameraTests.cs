using System;
using Microsoft.Xna.Framework;
using SpacePirates;
using Xunit;

namespace SpacePirates.Tests
{
    public class CameraTests
    {
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        static ChaseCamera MakeCamera()
        {
            ChaseCamera camera = new ChaseCamera();
            camera.DesiredPositionOffset = new Vector3(0, 200, 2500);
            camera.LookAtOffset = new Vector3(0, 250, -80000);
            camera.ChasePosition = Vector3.Zero;
            camera.ChaseDirection = Vector3.Forward;
            camera.Up = Vector3.Up;
            camera.Reset();
            return camera;
        }

        [Fact]
        public void ResetJumpsToTheOffsetInTheChasedObjectsSpace()
        {
            ChaseCamera camera = MakeCamera();
            // Facing +X with up +Y, the offset's +Z (behind) becomes -X.
            camera.ChasePosition = new Vector3(1000, 0, 0);
            camera.ChaseDirection = Vector3.Right;
            camera.Reset();

            Assert.True(Vector3.Distance(camera.Position, new Vector3(-1500, 200, 0)) < 0.01f);
            // The view looks from there towards the look-at point ahead, along +X.
            Vector3 ahead = Vector3.Transform(new Vector3(50000, 0, 0), camera.View);
            Assert.True(ahead.Z < 0);
        }

        [Fact]
        public void SpringConvergesOnTheMovedTarget()
        {
            ChaseCamera camera = MakeCamera();
            camera.ChasePosition = new Vector3(0, 0, -5000);

            camera.Update(Frame);
            Vector3 afterOneFrame = camera.Position;
            // One frame moves it only part of the way.
            Assert.True(Vector3.Distance(afterOneFrame, new Vector3(0, 200, -2500)) > 100);

            for (int i = 0; i < 600; i++)
                camera.Update(Frame);

            Assert.True(Vector3.Distance(camera.Position, new Vector3(0, 200, -2500)) < 1);
        }

        [Fact]
        public void ParticlesRetireAfterTheirDuration()
        {
            // The CPU side runs without a game or graphics device. Quarter-second steps add up
            // exactly.
            GameTime quarter = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));
            FireParticleSystem fire = new FireParticleSystem(null, null);
            fire.settings.Duration = TimeSpan.FromSeconds(1);

            fire.AddParticle(Vector3.Zero, Vector3.Zero);
            fire.Update(quarter);
            fire.Update(quarter);
            fire.AddParticle(Vector3.One, Vector3.Zero);
            Assert.Equal(2, fire.activeParticleCount);

            // At 1 s the first particle retires; the second is only half a second old.
            fire.Update(quarter);
            fire.Update(quarter);
            Assert.Equal(1, fire.activeParticleCount);

            fire.Update(quarter);
            fire.Update(quarter);
            Assert.Equal(0, fire.activeParticleCount);
        }

        [Fact]
        public void AFullSystemDropsNewParticles()
        {
            TeleParticleSystem tele = new TeleParticleSystem(null, null);
            for (int i = 0; i < tele.settings.MaxParticles + 10; i++)
                tele.AddParticle(Vector3.Zero, Vector3.Zero);

            Assert.Equal(tele.settings.MaxParticles, tele.activeParticleCount);
        }
    }
}
