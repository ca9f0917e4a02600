using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace SpacePirates
{
    /// <summary>
    /// A single star of the background starfield.
    /// </summary>
    public class StarPoint
    {
        /// <summary>
        ///XYZ position of the star 
        /// </summary>
        public Vector3 Position;
        
        /// <summary>
        /// How bright the star is, used for billboarding
        /// </summary>
        public float Magnitude;

        /// <summary>
        /// What colour it is, also used for billboarding
        /// </summary>
        public Color Colour;

        /// <summary>
        /// The mass of the star
        /// </summary>
        public float Mass;
    }
}
