namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// The type of a lock event.
    /// </summary>
    public enum LockEventType
    {
        /// <summary>The lock was locked.</summary>
        Locked,
        /// <summary>The lock was unlocked.</summary>
        Unlocked,
    }
}
