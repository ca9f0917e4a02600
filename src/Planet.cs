using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// A planet of the solar system. The kinds (WaterPlanet, IcePlanet, GasGiant, Molten, Rock)
    /// set the Seed and Type, build the permutation table from the seed, load their shaders and
    /// palette and then call Generate, which builds the surface texture and the sphere mesh.
    /// 
    /// Planets orbit the star at the origin in the X/Z plane; OrbitalDistance, OrbitalPeriod
    /// and RotationRate are set by solarSystem.GeneratePlanet.
    /// </summary>
    public class Planet
    {
        #region member variables
        /// <summary>
        /// RNG seed of the surface (the asteroidStart value of GeneratePlanet)
        /// </summary>
        public int Seed;

        /// <summary>
        /// What kind of planet this is
        /// </summary>
        public PlanetType Type;

        /// <summary>
        /// The planet's own surface layer shader (water, ice, gas bands, lava, rock), drawn at c_radius
        /// </summary>
        public Effect terrain;

        /// <summary>
        /// Draws the colour mapped planet body at p_radius
        /// </summary>
        public Effect draw;

        /// <summary>
        /// Atmosphere shell shader, drawn at a_radius
        /// </summary>
        public Effect atmosphere;

        /// <summary>
        /// Height to colour lookup of the kind, handed to the surface shader
        /// </summary>
        public Texture2D Palette;

        /// <summary>
        /// Depth of the noise slice the surface is cut from
        /// </summary>
        public double Nz;

        public float Mass;
        public float Radius;
        /// <summary>
        /// Planet (body), atmosphere and cloud/surface layer radii
        /// </summary>
        public float p_radius;
        public float a_radius;
        public float c_radius;

        public float OrbitalDistance;
        public float OrbitalPeriod;
        public float RotationRate;
        public string Name;

        public Vector3 Position;
        /// <summary>
        /// Current spin angle of the planet about its Y axis
        /// </summary>
        public float Rotation;

        /// <summary>
        /// The permutation table of the noise, 256 values repeated once
        /// </summary>
        public int[] Perm;
        /// <summary>
        /// The permutation table as a 256x1 texture, for the surface shader's noise
        /// </summary>
        public Texture2D PermTexture;
        /// <summary>
        /// The generated surface colours (longitude across, latitude down)
        /// </summary>
        public Texture2D Surface;
        /// <summary>
        /// The atmosphere tint of the kind
        /// </summary>
        public Texture2D SkyColour;

        protected GraphicsDevice device;
        VertexBuffer sphereVertices;
        IndexBuffer sphereIndices;
        int spherePrimitives;

        public const int SurfaceWidth = 256;
        public const int SurfaceHeight = 128;
        const int Slices = 48;
        const int Stacks = 24;
        #endregion

        public Planet()
        {
        }

        /// <summary>
        /// Builds the noise permutation table from Seed, so the same seed always gives the same surface.
        /// </summary>
        public void BuildPerm(GraphicsDevice graphics)
        {
            Random rnd = new Random(Seed);
            Perm = new int[512];
            for (int i = 0; i < 256; i++) Perm[i] = i;
            for (int i = 255; i > 0; i--)
            {
                int j = rnd.Next(i + 1);
                int t = Perm[i]; Perm[i] = Perm[j]; Perm[j] = t;
            }
            for (int i = 0; i < 256; i++) Perm[256 + i] = Perm[i];

            Color[] permColours = new Color[256];
            for (int i = 0; i < 256; i++) permColours[i] = new Color((byte)Perm[i], (byte)Perm[i], (byte)Perm[i], (byte)255);
            PermTexture = new Texture2D(graphics, 256, 1);
            PermTexture.SetData(permColours);
        }

        /// <summary>
        /// Generates the surface: a height field of fractal noise over the sphere, cut at depth Nz and
        /// coloured through the kind's colour ramp. Also builds the sphere mesh the layers are drawn on.
        /// </summary>
        public void Generate(GraphicsDevice graphics)
        {
            device = graphics;
            Color[] ramp = Ramp(Type);
            Color[] texels = new Color[SurfaceWidth * SurfaceHeight];
            for (int y = 0; y < SurfaceHeight; y++)
            {
                double lat = Math.PI * ((y + 0.5) / SurfaceHeight - 0.5);
                for (int x = 0; x < SurfaceWidth; x++)
                {
                    double lon = 2 * Math.PI * (x + 0.5) / SurfaceWidth;
                    float h = SurfaceHeight01(Math.Cos(lat) * Math.Cos(lon), Math.Sin(lat), Math.Cos(lat) * Math.Sin(lon));
                    texels[y * SurfaceWidth + x] = RampColour(ramp, h);
                }
            }
            Surface = new Texture2D(graphics, SurfaceWidth, SurfaceHeight);
            Surface.SetData(texels);

            Color sky = ramp[ramp.Length - 1];
            SkyColour = new Texture2D(graphics, 1, 1);
            SkyColour.SetData(new Color[] { new Color(sky.R / 6, sky.G / 6, sky.B / 6, 40) });

            BuildSphere(graphics);
        }

        /// <summary>
        /// Height of the surface at a point of the unit sphere, 0..1. Gas giants are banded by latitude.
        /// </summary>
        public float SurfaceHeight01(double x, double y, double z)
        {
            double f = 0, amp = 0.5, freq = 2.0;
            for (int o = 0; o < 5; o++)
            {
                f += amp * Noise(x * freq, y * freq, z * freq + Nz);
                amp *= 0.5;
                freq *= 2;
            }
            if (Type == PlanetType.GasGiant)
                f = 0.5 * Math.Sin(y * 14 + f * 4);
            float h = (float)(0.5 + f);
            return MathHelper.Clamp(h, 0, 1);
        }

        /// <summary>
        /// Ken Perlin's improved noise over the seeded permutation table, -1..1
        /// </summary>
        public double Noise(double x, double y, double z)
        {
            int X = (int)Math.Floor(x) & 255, Y = (int)Math.Floor(y) & 255, Z = (int)Math.Floor(z) & 255;
            x -= Math.Floor(x); y -= Math.Floor(y); z -= Math.Floor(z);
            double u = Fade(x), v = Fade(y), w = Fade(z);
            int A = Perm[X] + Y, AA = Perm[A] + Z, AB = Perm[A + 1] + Z;
            int B = Perm[X + 1] + Y, BA = Perm[B] + Z, BB = Perm[B + 1] + Z;
            return Lerp(w, Lerp(v, Lerp(u, Grad(Perm[AA], x, y, z), Grad(Perm[BA], x - 1, y, z)),
                                   Lerp(u, Grad(Perm[AB], x, y - 1, z), Grad(Perm[BB], x - 1, y - 1, z))),
                           Lerp(v, Lerp(u, Grad(Perm[AA + 1], x, y, z - 1), Grad(Perm[BA + 1], x - 1, y, z - 1)),
                                   Lerp(u, Grad(Perm[AB + 1], x, y - 1, z - 1), Grad(Perm[BB + 1], x - 1, y - 1, z - 1))));
        }

        static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }
        static double Lerp(double t, double a, double b) { return a + t * (b - a); }
        static double Grad(int hash, double x, double y, double z)
        {
            int h = hash & 15;
            double u = h < 8 ? x : y, v = h < 4 ? y : h == 12 || h == 14 ? x : z;
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }

        /// <summary>
        /// Colour ramp of each kind, from the lowest to the highest ground
        /// </summary>
        public static Color[] Ramp(PlanetType type)
        {
            switch (type)
            {
                case PlanetType.Ice: return new Color[] { new Color(90, 130, 170), new Color(170, 200, 225), new Color(235, 245, 255), Color.White };
                case PlanetType.GasGiant: return new Color[] { new Color(150, 90, 50), new Color(210, 160, 110), new Color(240, 220, 180), new Color(200, 170, 140) };
                case PlanetType.Molten: return new Color[] { new Color(255, 220, 60), new Color(230, 80, 10), new Color(60, 20, 10), new Color(30, 25, 25) };
                case PlanetType.Rock: return new Color[] { new Color(60, 50, 45), new Color(120, 100, 80), new Color(170, 150, 120), new Color(210, 200, 190) };
                default: return new Color[] { new Color(10, 30, 110), new Color(20, 70, 160), new Color(40, 120, 40), new Color(130, 110, 80), Color.White };
            }
        }

        static Color RampColour(Color[] ramp, float h)
        {
            float p = h * (ramp.Length - 1);
            int i = Math.Min((int)p, ramp.Length - 2);
            return Color.Lerp(ramp[i], ramp[i + 1], p - i);
        }

        /// <summary>
        /// A unit sphere, wound counter-clockwise seen from outside (the world pass culls clockwise faces),
        /// with texture coordinates matching the surface texture.
        /// </summary>
        void BuildSphere(GraphicsDevice graphics)
        {
            VertexPositionNormalTexture[] verts = new VertexPositionNormalTexture[(Slices + 1) * (Stacks + 1)];
            for (int s = 0; s <= Stacks; s++)
            {
                double lat = Math.PI * ((double)s / Stacks - 0.5);
                for (int l = 0; l <= Slices; l++)
                {
                    double lon = 2 * Math.PI * l / Slices;
                    Vector3 n = new Vector3((float)(Math.Cos(lat) * Math.Cos(lon)), (float)Math.Sin(lat), (float)(Math.Cos(lat) * Math.Sin(lon)));
                    verts[s * (Slices + 1) + l] = new VertexPositionNormalTexture(n, n, new Vector2((float)l / Slices, (float)s / Stacks));
                }
            }
            short[] idx = new short[Slices * Stacks * 6];
            int k = 0;
            for (int s = 0; s < Stacks; s++)
            {
                for (int l = 0; l < Slices; l++)
                {
                    short a = (short)(s * (Slices + 1) + l), b = (short)(a + 1);
                    short c = (short)(a + Slices + 1), d = (short)(c + 1);
                    idx[k++] = a; idx[k++] = c; idx[k++] = b;
                    idx[k++] = b; idx[k++] = c; idx[k++] = d;
                }
            }
            sphereVertices = new VertexBuffer(graphics, typeof(VertexPositionNormalTexture), verts.Length, BufferUsage.WriteOnly);
            sphereVertices.SetData(verts);
            sphereIndices = new IndexBuffer(graphics, IndexElementSize.SixteenBits, idx.Length, BufferUsage.WriteOnly);
            sphereIndices.SetData(idx);
            spherePrimitives = idx.Length / 3;
        }

        /// <summary>
        /// Moves the planet round its orbit and spins it. elapsed is the game's running clock
        /// (Game1.Elapsed); each planet starts at its own angle, taken from its seed.
        /// </summary>
        public void Update(GameTime gameTime, float elapsed)
        {
            double angle = Seed + (double)elapsed / (OrbitalPeriod * 100);
            Position = new Vector3((float)Math.Cos(angle) * OrbitalDistance, 0, (float)Math.Sin(angle) * OrbitalDistance);
            Rotation = elapsed * RotationRate;
        }

        /// <summary>
        /// Draws the body, the surface layer and the atmosphere shell. The star is at the origin,
        /// so the light comes from there.
        /// </summary>
        public void Draw(Matrix view, Matrix projection)
        {
            Vector3 light = Vector3.Normalize(-Position);
            Vector3 eye = Matrix.Invert(view).Translation;
            Matrix spin = Matrix.CreateRotationY(Rotation) * Matrix.CreateTranslation(Position);

            BlendState oldBlend = device.BlendState;
            DepthStencilState oldDepth = device.DepthStencilState;

            Matrix world = Matrix.CreateScale(p_radius) * spin;
            draw.Parameters["WorldViewProj"].SetValue(world * view * projection);
            draw.Parameters["World"].SetValue(world);
            draw.Parameters["ColorMap"].SetValue(Surface);
            draw.Parameters["LightDirection"].SetValue(light);
            DrawSphere(draw);

            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.DepthRead;
            world = Matrix.CreateScale(c_radius) * spin;
            terrain.Parameters["WorldViewProj"].SetValue(world * view * projection);
            terrain.Parameters["World"].SetValue(world);
            terrain.Parameters["SurfaceMap"].SetValue(Surface);
            terrain.Parameters["Palette"].SetValue(Palette);
            terrain.Parameters["PermTexture"].SetValue(PermTexture);
            terrain.Parameters["LightDirection"].SetValue(light);
            DrawSphere(terrain);

            device.BlendState = BlendState.Additive;
            world = Matrix.CreateScale(a_radius) * Matrix.CreateTranslation(Position);
            atmosphere.Parameters["WorldViewProj"].SetValue(world * view * projection);
            atmosphere.Parameters["World"].SetValue(world);
            atmosphere.Parameters["SkyColour"].SetValue(SkyColour);
            atmosphere.Parameters["LightDirection"].SetValue(light);
            atmosphere.Parameters["CameraPosition"].SetValue(eye);
            atmosphere.Parameters["InnerRadius"].SetValue(p_radius);
            atmosphere.Parameters["OuterRadius"].SetValue(a_radius);
            DrawSphere(atmosphere);

            device.BlendState = oldBlend;
            device.DepthStencilState = oldDepth;
        }

        void DrawSphere(Effect effect)
        {
            device.SetVertexBuffer(sphereVertices);
            device.Indices = sphereIndices;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, spherePrimitives);
            }
        }
    }
}
