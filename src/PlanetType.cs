namespace SpacePirates
{
    /// <summary>
    /// Surface kind of a planet (Planet.Type), one for each planet class, in the order
    /// solarSystem.GeneratePlanet deals them (1 to 4, anything else water).
    /// </summary>
    public enum PlanetType
    {
        Ice,
        GasGiant,
        Molten,
        Rock,
        Water
    }
}
