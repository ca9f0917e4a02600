/*
 * Configures a Planet as a water world. The constructor stores the seed, the type and the device,
 * and calls BuildPerm. LoadContent loads the water, colour-map and atmosphere effects and the
 * palette, sets Nz to 128, and then calls Generate with the stored device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
	public class WaterPlanet : Planet
	{
		GraphicsDevice graphics;
		public WaterPlanet(GraphicsDevice graf, int seed)
		{
			Seed = seed;
			Type = PlanetType.Water;
			BuildPerm(graf);
			graphics = graf;
		}

		public void LoadContent(ContentManager cont)
		{
			terrain = cont.Load<Effect>(@"Shaders//Water");
			draw = cont.Load<Effect>(@"Shaders//ColorMap");
			Palette = cont.Load<Texture2D>(@"Textures//water");
			atmosphere = cont.Load<Effect>(@"Shaders//SkyFromSpace");
			Nz = 128.0;
			Generate(graphics);
		}
		
	}
}
