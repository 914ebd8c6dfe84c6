namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// The access type of a schedule.
    /// </summary>
    public enum EntryUserManagementAccessType
    {
        /// <summary>Access at any time of the weekly schedule.</summary>
        Unlimited,
        /// <summary>Access that expires after the arrival time.</summary>
        ExpireAfterArrivalTime,
        /// <summary>Access within the time interval.</summary>
        Scheduled,
    }
}
