using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// An add user result.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:AddUserResult")]
    public class EntryUserManagementAddUserResult
    {
        /// <summary>
        /// Constructs a new <see cref="EntryUserManagementAddUserResult"/>.
        /// </summary>
        /// <param name="userId">The user id of the added user.</param>
        /// <param name="errorCode">The resultant error code.</param>
        public EntryUserManagementAddUserResult(string userId, EntryUserManagementErrorCode errorCode)
        {
            UserId = userId;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// The user id of the added user.
        /// </summary>
        [EntityProperty]
        public string UserId { get; private set; }

        /// <summary>
        /// The resultant error code. <see cref="EntryUserManagementErrorCode.None"/> for success.
        /// </summary>
        [EntityProperty]
        public EntryUserManagementErrorCode ErrorCode { get; private set; }
    }
}
