using Crestron.DeviceDrivers.EntityModel.Data;
using System;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// The entity value type of a type argument.
    /// </summary>
    public static class SOLNOTECGetType
    {
        /// <summary>
        /// T, or the type a nullable T wraps.
        /// </summary>
        public static Type getPropertyType<T>()
        {
            return Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        }

        /// <summary>
        /// The value type of propertyType; the owner's trace tells it while testing.
        /// </summary>
        public static DriverEntityValueType getDriverEntityValueType<T>(ICPLLCOwner owner, Type propertyType)
        {
            SOLNOTECEntityConvert.describe(propertyType, out DriverEntityValueType valueType, out _, out _, out _);
            if (owner?.isTesting ?? false)
            {
                global::Crestron.SimplSharp.CrestronConsole.PrintLine("SOLNOTECGetType: " + typeof(T).Name + " " + valueType);
            }
            return valueType;
        }
    }
}
