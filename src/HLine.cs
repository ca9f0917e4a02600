using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// One line of text in the HUD's event list (HeadsUp.HUDLines). Fade starts at 1 and drops by
    /// 0.001 per HUD update; the line is removed once it reaches 0.
    /// </summary>
    public class HLine
    {
        public string Text;
        public float Fade;
        public Vector3 BaseColour;

        /// <summary>
        /// The colour the line is drawn in: its base colour with Fade as alpha (for a
        /// non-premultiplied blend).
        /// </summary>
        public Color DrawColour
        {
            get { return new Color(BaseColour.X, BaseColour.Y, BaseColour.Z, MathHelper.Clamp(Fade, 0, 1)); }
        }
    }
}
