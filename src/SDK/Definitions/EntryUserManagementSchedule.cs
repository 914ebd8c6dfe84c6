using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// A schedule.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:Schedule")]
    public class EntryUserManagementSchedule
    {
        /// <summary>
        /// Constructs a new <see cref="EntryUserManagementSchedule"/>.
        /// </summary>
        /// <param name="accessType">The access type.</param>
        /// <param name="weeklyAccessSchedule">The weekly access schedule.</param>
        /// <param name="timeInterval">The time interval.</param>
        public EntryUserManagementSchedule(EntryUserManagementAccessType accessType, EntryUserManagementWeeklyAccessTime weeklyAccessSchedule, EntryUserManagementTimeInterval timeInterval)
        {
            AccessType = accessType;
            WeeklyAccessSchedule = weeklyAccessSchedule;
            TimeInterval = timeInterval;
        }

        /// <summary>
        /// The access type.
        /// </summary>
        [EntityProperty]
        public EntryUserManagementAccessType AccessType { get; private set; }

        /// <summary>
        /// The weekly access schedule, for <see cref="EntryUserManagementAccessType.Unlimited"/> access.
        /// </summary>
        [EntityProperty]
        public EntryUserManagementWeeklyAccessTime WeeklyAccessSchedule { get; private set; }

        /// <summary>
        /// The time interval for <see cref="EntryUserManagementAccessType.ExpireAfterArrivalTime"/> and <see cref="EntryUserManagementAccessType.Scheduled"/> access.
        /// </summary>
        [EntityProperty]
        public EntryUserManagementTimeInterval TimeInterval { get; private set; }
    }
}
