using System;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    /// <summary>
    /// One body shown on the radar and scanner. Game1 fills in the first six fields every frame;
    /// Scanner.Update works out the rest. Class codes: 0 planet/sun, 1 ship, 2 racer/cargo,
    /// 3 checkpoint/missile, 4 tracked or mission ship/power-up, 5 station, 6 police, 7 asteroid.
    /// </summary>
    public class ScannerBody
    {
        public Vector3 RealPosition;
        public int Class;
        public string Name;
        public bool Flashing;
        public float Shields;
        public float MaxShields;

        /// <summary>
        /// Distance from the player.
        /// </summary>
        public float Range;
        /// <summary>
        /// Within the scanner's RadarRange, so shown on the radar.
        /// </summary>
        public bool InRange;
        /// <summary>
        /// Position on the radar display, -1..1 on each axis from its centre (x right, y down).
        /// </summary>
        public Vector2 RadarPosition;
        /// <summary>
        /// Position on the screen seen through the flight camera, in pixels.
        /// </summary>
        public Vector2 ScreenPosition;
        /// <summary>
        /// In front of the flight camera and inside the viewport.
        /// </summary>
        public bool OnScreen;
    }
}
