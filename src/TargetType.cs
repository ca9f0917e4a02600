namespace SpacePirates
{
    /// <summary>
    /// What a lock or a ship's target refers to; TargetIndex says which one of that class.
    /// NONE is 0, the value of a fresh Ship.
    /// </summary>
    public enum TargetType
    {
        NONE,
        AI,
        AIEscort,
        Crate,
        LocalPlayer,
        Planet,
        Station
    }
}
