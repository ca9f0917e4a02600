namespace SpacePirates
{
    /// <summary>
    /// An entry of Game1.TrackedEnemies, which the game only allocates.
    /// </summary>
    public class trackedEnemy
    {
    }
}
