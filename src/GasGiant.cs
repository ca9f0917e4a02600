/*
 * Sets up a gas giant planet. The constructor records the seed and graphics device, and
 * LoadContent then loads the shaders and palette, sets Nz and calls Generate with that stored
 * device, so the constructor must run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
	public class GasGiant : Planet
	{
		GraphicsDevice graphics;
		public GasGiant(GraphicsDevice graf, int seed)
		{
			Seed = seed;
			Type = PlanetType.GasGiant;
			BuildPerm(graf);
			graphics = graf;
		}

		public void LoadContent(ContentManager cont)
		{
			terrain = cont.Load<Effect>(@"Shaders//GasGiant");
			draw = cont.Load<Effect>(@"Shaders//ColorMap");
			Palette = cont.Load<Texture2D>(@"Textures//gas");
			atmosphere = cont.Load<Effect>(@"Shaders//SkyFromSpace");
			Nz = 16.0;
			Generate(graphics);
		}
	}
}
