using System;

namespace SpacePirates
{
    /// <summary>
    /// One row of the trading screen, rebuilt by HeadsUp.Update from the market and the hold.
    /// </summary>
    public class MarketScreenRow
    {
        public string CommodName;
        public float MarketPrice;
        public float CargoValue;
        public int InStock;
        public int PlayerHas;
    }
}
