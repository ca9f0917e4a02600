namespace SpacePirates
{
    /// <summary>
    /// An AI ship's behaviour. ToPlanet must stay 0: aiPlayer.Update tests (int)ShipBehaviour == 0
    /// for "on course to a destination", and NONE is a different mode.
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
