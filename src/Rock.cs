/*
 * Sets up a rock planet: the constructor stores the seed, type and device and calls BuildPerm;
 * LoadContent then loads the Rock shader and rock palette, sets Nz to 32 and runs Generate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
	public class Rock : Planet
	{
		GraphicsDevice graphics;
		public Rock(GraphicsDevice graf, int seed)
		{
			Seed = seed;
			Type = PlanetType.Rock;
			BuildPerm(graf);
			graphics = graf;
		}

		public void LoadContent(ContentManager cont)
		{
			terrain = cont.Load<Effect>(@"Shaders//Rock");
			draw = cont.Load<Effect>(@"Shaders//ColorMap");
			Palette = cont.Load<Texture2D>(@"Textures//rock");
			atmosphere = cont.Load<Effect>(@"Shaders//SkyFromSpace");
			Nz = 32.0;
			Generate(graphics);
		}
	}
}
