using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// A race or tutorial checkpoint: where it is and how visible it is drawn (0 hidden, 1 full).
    /// </summary>
    public class CheckPoint
    {
        public Vector3 Position;
        public float Alpha;
    }
}
