using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// An entity type as registered with the driver entity, with the .NET type it describes.
    /// </summary>
    public class CPLLCSDKEntityTypeInstance : EntityTypeInstance
    {
        public CPLLCSDKEntityTypeInstance(DriverEntityTypeDefinition definition, Type subType)
            : base(definition)
        {
            SubType = subType;
        }

        /// <summary>The .NET type described, or null.</summary>
        public Type SubType { get; }
    }
}
