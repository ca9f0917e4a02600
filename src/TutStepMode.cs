namespace SpacePirates
{
    /// <summary>
    /// The action a flight tutorial step performs (TutStep.Action).
    /// </summary>
    public enum TutStepMode
    {
        Sound,
        Slide,
        CreateCheckPoint,
        CreateEnemy,
        WaitForLock,
        ChangeEnemyMode,
        WaitForKill,
        CargoGrab,
        OpenUpSystem
    }
}
