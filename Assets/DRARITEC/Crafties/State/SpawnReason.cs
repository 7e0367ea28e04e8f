namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// Why an object was spawned.
    /// </summary>
    public enum SpawnReason
    {
        User,
        Generator,
        Restore
    }

    /// <summary>
    /// Physics of a spawned object: off during the spawn tween and on after it (Disabled), off for
    /// good (DisableOnFinish), or left as it is (Enabled).
    /// </summary>
    public enum PhysicsSpawnState
    {
        Disabled,
        DisableOnFinish,
        Enabled
    }
}
