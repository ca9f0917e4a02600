using Microsoft.Xna.Framework.Graphics;

namespace SpacePirates
{
    /// <summary>
    /// One commodity of the market: its texts, class, the station's price and stock, and its icon.
    /// Game1.CargoCatagory holds the 15 of them; a crate's CargoType is the index of its entry.
    /// </summary>
    public class cargoCats
    {
        public string Name;
        public string Description;
        public string ExporterInfo;
        public string ImporterInfo;
        /// <summary>
        /// (int) of a CargoClass member.
        /// </summary>
        public int CargoClass;
        public float Price;
        public int Stock;
        public bool LegalHere;
        public Texture2D Icon;
    }
}
