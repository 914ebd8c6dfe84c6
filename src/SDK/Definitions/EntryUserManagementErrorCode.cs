namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// The error code of a user management result.
    /// </summary>
    public enum EntryUserManagementErrorCode
    {
        /// <summary>Success.</summary>
        None,
    }
}
