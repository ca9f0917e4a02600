namespace SpacePirates
{
    /// <summary>
    /// The music mode AudioControl plays in; ChangeMode picks the track for each.
    /// </summary>
    public enum SongMode
    {
        Docked,
        MainMenu,
        FreeSpace,
        Racing,
        BigAward,
        GameStart
    }
}
