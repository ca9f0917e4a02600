using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// Base of the particle systems. Particles live in a ring buffer on the CPU: AddParticle puts
    /// one at the end, Update retires those older than settings.Duration from the front, and Draw
    /// turns the rest into camera-facing textured quads. The look of each system comes from the
    /// settings its InitializeSettings fills in.
    /// </summary>
    public abstract class ParticleSystem : Microsoft.Xna.Framework.DrawableGameComponent
    {
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Time;
            public Color Color;
            public float StartSize;
            public float EndSize;
            public float RotateSpeed;
        }

        // Quads are indexed with shorts, so a system holds at most 65536 / 4 particles.
        const int MaxQuads = 16383;

        public ParticleSettings settings;

        ContentManager content;
        Texture2D texture;
        BasicEffect effect;

        // Addition may come from a generation thread while Update and Draw run.
        readonly object particleLock = new object();

        Particle[] particles;
        int firstActiveParticle;
        internal int activeParticleCount;

        // Seconds since the system was created; particle ages are measured against it.
        float currentTime;

        VertexPositionColorTexture[] vertices;
        short[] indices;

        Matrix view = Matrix.Identity;
        Matrix projection = Matrix.Identity;

        static Random random = new Random();

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;

            settings = new ParticleSettings();
            InitializeSettings(settings);

            CreateParticles();
        }

        /// <summary>
        /// Fills in the look of the system.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Empties the system. Content is loaded on the first call only.
        /// </summary>
        public override void Initialize()
        {
            CreateParticles();

            base.Initialize();
        }

        void CreateParticles()
        {
            int max = Math.Min(settings.MaxParticles, MaxQuads);

            lock (particleLock)
            {
                particles = new Particle[max];
                firstActiveParticle = 0;
                activeParticleCount = 0;

                vertices = new VertexPositionColorTexture[max * 4];
                indices = new short[max * 6];

                for (int i = 0; i < max; i++)
                {
                    indices[i * 6 + 0] = (short)(i * 4 + 0);
                    indices[i * 6 + 1] = (short)(i * 4 + 1);
                    indices[i * 6 + 2] = (short)(i * 4 + 2);
                    indices[i * 6 + 3] = (short)(i * 4 + 0);
                    indices[i * 6 + 4] = (short)(i * 4 + 2);
                    indices[i * 6 + 5] = (short)(i * 4 + 3);
                }
            }
        }

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>(settings.TextureName);

            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.LightingEnabled = false;
            effect.Texture = texture;

            base.LoadContent();
        }

        /// <summary>
        /// Adds a particle at position. It keeps part of the emitter's velocity
        /// (EmitterVelocitySensitivity) plus a random push. When the system is full the particle
        /// is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            lock (particleLock)
            {
                if (activeParticleCount >= particles.Length)
                    return;

                velocity *= settings.EmitterVelocitySensitivity;
                velocity += RandomDirection() *
                    MathHelper.Lerp(settings.MinRandomVelocity, settings.MaxRandomVelocity,
                                    (float)random.NextDouble());

                Particle p;
                p.Position = position;
                p.Velocity = velocity;
                p.Time = currentTime;
                p.Color = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());
                p.StartSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, (float)random.NextDouble());
                p.EndSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, (float)random.NextDouble());
                p.RotateSpeed = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, (float)random.NextDouble());

                particles[(firstActiveParticle + activeParticleCount) % particles.Length] = p;
                activeParticleCount++;
            }
        }

        static Vector3 RandomDirection()
        {
            float z = (float)random.NextDouble() * 2 - 1;
            float angle = (float)random.NextDouble() * MathHelper.TwoPi;
            float r = (float)Math.Sqrt(1 - z * z);

            return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Advances the clock and retires particles that have lived their Duration. Particles are
        /// added in time order, so the oldest is always at the front.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            lock (particleLock)
            {
                currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                float duration = (float)settings.Duration.TotalSeconds;

                while (activeParticleCount > 0 &&
                       currentTime - particles[firstActiveParticle].Time >= duration)
                {
                    firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
                    activeParticleCount--;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Builds a quad facing the camera for every live particle and draws them in one call.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            int count = BuildVertices();

            if (count > 0)
            {
                GraphicsDevice device = GraphicsDevice;

                device.BlendState = settings.BlendState;
                device.DepthStencilState = DepthStencilState.DepthRead;
                device.RasterizerState = RasterizerState.CullNone;

                effect.World = Matrix.Identity;
                effect.View = view;
                effect.Projection = projection;

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                        vertices, 0, count * 4, indices, 0, count * 2);
                }

                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;
                device.RasterizerState = RasterizerState.CullCounterClockwise;
            }

            base.Draw(gameTime);
        }

        int BuildVertices()
        {
            // The camera's right and up axes in world space are the first two columns of the view.
            Vector3 right = new Vector3(view.M11, view.M21, view.M31);
            Vector3 up = new Vector3(view.M12, view.M22, view.M32);

            lock (particleLock)
            {
                float duration = (float)settings.Duration.TotalSeconds;

                for (int i = 0; i < activeParticleCount; i++)
                {
                    Particle p = particles[(firstActiveParticle + i) % particles.Length];

                    float age = currentTime - p.Time;
                    float t = MathHelper.Clamp(age / duration, 0, 1);

                    // Speed changes linearly from the start velocity to EndVelocity times it, so
                    // the distance covered is the mean of the two speeds times the age.
                    Vector3 position = p.Position +
                        p.Velocity * age * (1 + (settings.EndVelocity - 1) * t / 2);

                    float halfSize = MathHelper.Lerp(p.StartSize, p.EndSize, t) / 2;

                    float rotation = p.RotateSpeed * age;
                    float c = (float)Math.Cos(rotation);
                    float s = (float)Math.Sin(rotation);
                    Vector3 r = (right * c + up * s) * halfSize;
                    Vector3 u = (up * c - right * s) * halfSize;

                    float alpha = 1;
                    if (settings.Fade)
                        alpha = Math.Min(1, t * 20) * (1 - t);

                    Color color = p.Color;
                    color.A = (byte)(p.Color.A * alpha);

                    int v = i * 4;
                    vertices[v + 0] = new VertexPositionColorTexture(position - r + u, color, new Vector2(0, 0));
                    vertices[v + 1] = new VertexPositionColorTexture(position + r + u, color, new Vector2(1, 0));
                    vertices[v + 2] = new VertexPositionColorTexture(position + r - u, color, new Vector2(1, 1));
                    vertices[v + 3] = new VertexPositionColorTexture(position - r - u, color, new Vector2(0, 1));
                }

                return activeParticleCount;
            }
        }
    }
}
