namespace SpacePirates
{
    /// <summary>
    /// A power-up held by a ship, rebuilt from the type 13 crates in its hold.
    /// Type 0 missile restock, 1 laser boost, 2 cargo teleport; CargoIndex is the crate's index in Hold.
    /// </summary>
    public class powerUp
    {
        public int Type;
        public int CargoIndex;
    }
}
