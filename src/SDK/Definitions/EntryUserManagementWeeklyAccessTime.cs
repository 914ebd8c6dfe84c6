using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// Weekly access time.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:WeeklyAccessTime")]
    public class EntryUserManagementWeeklyAccessTime
    {
        /// <summary>
        /// Constructs a new <see cref="EntryUserManagementWeeklyAccessTime"/>.
        /// </summary>
        /// <param name="activeDays">A collection of the access days active.</param>
        /// <param name="startTimeInMinutes">The number of minutes from 00:00 after which access is permitted, e.g. 120 is 2:00 AM.</param>
        /// <param name="stopTimeInMinutes">The number of minutes from 00:00 until which access is permitted, e.g. 540 is 9:00 AM.</param>
        public EntryUserManagementWeeklyAccessTime(ICollection<DayOfWeek> activeDays, long startTimeInMinutes, long stopTimeInMinutes)
        {
            ActiveDays = activeDays;
            StartTimeInMinutes = startTimeInMinutes;
            StopTimeInMinutes = stopTimeInMinutes;
        }

        /// <summary>
        /// A collection of the access days active.
        /// </summary>
        [EntityProperty]
        public ICollection<DayOfWeek> ActiveDays { get; private set; }

        /// <summary>
        /// The number of minutes from 00:00 after which access is permitted, e.g. 120 is 2:00 AM.
        /// </summary>
        [EntityProperty]
        public long StartTimeInMinutes { get; private set; }

        /// <summary>
        /// The number of minutes from 00:00 until which access is permitted, e.g. 540 is 9:00 AM.
        /// </summary>
        [EntityProperty]
        public long StopTimeInMinutes { get; private set; }
    }
}
