/*
 * Sets up an ice planet: the constructor stores the seed, type and device and calls BuildPerm,
 * then LoadContent loads the Ice shader and ice palette, sets Nz to 64 and calls Generate last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
	public class IcePlanet : Planet
	{
		GraphicsDevice graphics;
		public IcePlanet(GraphicsDevice graf, int seed)
		{
			Seed = seed;
			Type = PlanetType.Ice;
			BuildPerm(graf);
			graphics = graf;
		}

		public void LoadContent(ContentManager cont)
		{
			terrain = cont.Load<Effect>(@"Shaders//Ice");
			draw = cont.Load<Effect>(@"Shaders//ColorMap");
			Palette = cont.Load<Texture2D>(@"Textures//ice");
			atmosphere = cont.Load<Effect>(@"Shaders//SkyFromSpace");
			Nz = 64.0;
			Generate(graphics);
		}
	}
}
