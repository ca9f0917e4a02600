namespace SpacePirates
{
    /// <summary>
    /// An AI ship's behaviour. ToPlanet is "on course to a destination"; NONE is a different mode.
    /// </summary>
    public enum ShipMode
    {
        ToPlanet = 0,
        NONE,
        AttackOtherAI,
        AttackPlayer,
        EscortShip,
        FreeRange,
        GrabCrate,
        ToHyperspace,
        ToStation,
        Trading,
        Wander
    }
}
