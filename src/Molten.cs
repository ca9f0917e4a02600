/*
 * Sets up a molten planet in two steps: the constructor records seed and type and calls BuildPerm,
 * then LoadContent loads shaders and palette, sets Nz to 200 and calls Generate with the device
 * the constructor stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpacePirates
{
	public class Molten : Planet
	{
		GraphicsDevice graphics;
		public Molten(GraphicsDevice graf, int seed)
		{
			Seed = seed;
			Type = PlanetType.Molten;
			BuildPerm(graf);
			graphics = graf;
		}

		public void LoadContent(ContentManager cont)
		{
			terrain = cont.Load<Effect>(@"Shaders//Molten");
			draw = cont.Load<Effect>(@"Shaders//ColorMap");
			Palette = cont.Load<Texture2D>(@"Textures//molten");
			atmosphere = cont.Load<Effect>(@"Shaders//SkyFromSpace");
			Nz = 200.0;
			Generate(graphics);
		}
	}
}
