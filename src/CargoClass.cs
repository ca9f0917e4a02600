namespace SpacePirates
{
    /// <summary>
    /// Class of a cargo category, stored as an int in cargoCats.CargoClass.
    /// </summary>
    public enum CargoClass
    {
        cc_Low_Tech_Items,
        cc_Mid_Tech_Items,
        cc_Weapons,
        cc_Heavy_Weapons,
        cc_MissionCargo
    }
}
