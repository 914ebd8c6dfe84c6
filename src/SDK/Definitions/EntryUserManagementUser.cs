using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// A user.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:User")]
    public class EntryUserManagementUser
    {
        /// <summary>
        /// Constructs a new <see cref="EntryUserManagementUser"/>.
        /// </summary>
        /// <param name="userId">The user ID.</param>
        /// <param name="name">The name.</param>
        /// <param name="enabled">Whether the profile is defined as enabled in the user management system.</param>
        /// <param name="accessSchedule">The access schedule.</param>
        public EntryUserManagementUser(string userId, string name, bool? enabled, EntryUserManagementSchedule accessSchedule)
        {
            UserId = userId;
            Name = name;
            // Enabled is nullable, so null means the state is not known rather than disabled.
            Enabled = enabled;
            AccessSchedule = accessSchedule;
        }

        /// <summary>
        /// The user ID.
        /// </summary>
        [EntityProperty]
        public string UserId { get; set; }

        /// <summary>
        /// The name of the user.
        /// </summary>
        [EntityProperty]
        public string Name { get; set; }

        /// <summary>
        /// Whether the profile is defined as enabled in the user management system.
        /// Note that this does not guarantee that the profile is actually in use in the door station facepad,
        /// e.g. if no facepad local users exist, the active facepad cache profile is a different user profile.
        /// </summary>
        [EntityProperty]
        public bool? Enabled { get; set; }

        /// <summary>
        /// The access schedule of the user.
        /// </summary>
        [EntityProperty]
        public EntryUserManagementSchedule AccessSchedule { get; set; }

        /// <summary>
        /// Kept internal and outside the entity properties, so it is never sent as part of the
        /// user.
        /// </summary>
        private string guid;
        internal string getGuid() { return guid; }
        internal void setGuid(string guid) { this.guid = guid; }
    }
}
