using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// Shipyards in space satellites are graded according to tech levels. This is a simple
    /// class used to house name, description, price and nominal tech levels for the upgrades.
    /// </summary>
    public class shipYardUpgrades
    {
        /// <summary>
        /// Name of the upgrade
        /// </summary>
        public String Name;

        /// <summary>
        /// breif description of what it does and what it applies to
        /// </summary>
        public String Description;

        /// <summary>
        /// How much it costs
        /// </summary>
        public Single Price;

        /// <summary>
        /// In what shipyards around the galaxy are the items available - from new beginner level
        /// shipyard onward it is just a simple graded list.
        /// </summary>
        public Int32 MinimumTechLevel;

        /// <summary>
        /// Is it available or has it all been purchased or is it forbidden
        /// </summary>
        public bool IsAvailable;
        
        /// <summary>
        /// The basic icon for the upgrade
        /// </summary>
        public Texture2D Icon;
    }
}
