namespace SpacePirates
{
    /// <summary>
    /// Kind of a mission. Missions are saved, and XmlSerializer writes only named values, so value 0
    /// has a name: None, the type of a mission no generator has set. Courier, Taxi and Hit follow as
    /// 1, 2 and 3, the numbers GenBasicMission deals them under. Escort is the name Game1 gives the
    /// same cargo delivery when it loads, pays and expires it, so it is Courier's value.
    /// </summary>
    public enum MissionType
    {
        None = 0,
        Courier,
        Taxi,
        Hit,
        Pickup,
        Escort = Courier,
        FindAndKill = Pickup + 1,
        Harry,
        Heist,
        Kidnap
    }
}
