using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
    /// <summary>
    /// Paints the star field of the sky into a cube map once, at load time. The sky sphere samples
    /// TargetCube along its view directions.
    /// </summary>
    public class skyBoxRenderer
    {
        /// <summary>
        /// The rendered sky, one star field per face
        /// </summary>
        public RenderTargetCube TargetCube;

        /// <summary>
        /// Size of each cube face in pixels
        /// </summary>
        public int FaceSize = 1024;

        /// <summary>
        /// Stars painted on each face
        /// </summary>
        public int StarsPerFace = 900;

        /// <summary>
        /// Fixed seed, so the sky looks the same every game
        /// </summary>
        public int Seed = 1977;

        GraphicsDevice graphics;
        SpriteBatch spriteBatch;
        Texture2D starSprite;

        public void Initialize(ContentManager content, GraphicsDevice graf, SpriteBatch batch)
        {
            graphics = graf;
            spriteBatch = batch;
            starSprite = content.Load<Texture2D>("points");
            TargetCube = new RenderTargetCube(graphics, FaceSize, false, SurfaceFormat.Color, DepthFormat.None);
        }

        /// <summary>
        /// Draws the stars of all six faces: mostly faint small points, a few larger and brighter ones,
        /// tinted from blue-white to orange.
        /// </summary>
        public void Render()
        {
            Random rnd = new Random(Seed);
            Color[] tints = { Color.White, new Color(200, 215, 255), new Color(255, 240, 200), new Color(255, 200, 150) };

            foreach (CubeMapFace face in Enum.GetValues(typeof(CubeMapFace)))
            {
                graphics.SetRenderTarget(TargetCube, face);
                graphics.Clear(Color.Black);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                for (int i = 0; i < StarsPerFace; i++)
                {
                    float brightness = (float)Math.Pow(rnd.NextDouble(), 3);
                    int size = 1 + (int)(brightness * 4);
                    Rectangle dest = new Rectangle(rnd.Next(FaceSize), rnd.Next(FaceSize), size, size);
                    Color tint = tints[rnd.Next(tints.Length)] * (0.3f + 0.7f * brightness);
                    spriteBatch.Draw(starSprite, dest, tint);
                }
                spriteBatch.End();
            }
            graphics.SetRenderTarget(null);
        }
    }
}
