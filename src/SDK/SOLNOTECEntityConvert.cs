using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// Maps .NET types and names to the entity model's value types and wire names.
    /// </summary>
    public static class SOLNOTECEntityConvert
    {
        /// <summary>
        /// "Expire After arrival" and "ExpireAfterArrival" both give "expireAfterArrival".
        /// </summary>
        public static string camelCase(string text)
        {
            StringBuilder result = new StringBuilder();
            bool upper = false;
            foreach (char letter in text ?? string.Empty)
            {
                if (!char.IsLetterOrDigit(letter))
                {
                    upper = result.Length > 0;
                    continue;
                }
                result.Append(result.Length == 0 ? char.ToLowerInvariant(letter) : upper ? char.ToUpperInvariant(letter) : letter);
                upper = false;
            }
            return result.ToString();
        }

        /// <summary>
        /// The member's declared wire value (EnumMember), else null.
        /// </summary>
        public static string wireValue(Type enumType, string name)
        {
            return enumType.GetField(name)?.GetCustomAttribute<EnumMemberAttribute>()?.Value;
        }

        /// <summary>
        /// Describes a .NET type: its value type, the item type of a collection, and the type
        /// reference of a class that carries EntityDataType (its Id).
        /// </summary>
        public static void describe(Type type, out DriverEntityValueType valueType, out DriverEntityValueType itemType, out string typeReference, out string itemTypeReference)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            itemType = DriverEntityValueType.None;
            itemTypeReference = null;
            typeReference = type.GetCustomAttribute<EntityDataTypeAttribute>()?.Id;

            if (type == typeof(bool))
            {
                valueType = DriverEntityValueType.Boolean;
            }
            else if (type == typeof(string) || type.IsEnum)
            {
                valueType = DriverEntityValueType.String;
            }
            else if (type.IsPrimitive || type == typeof(decimal))
            {
                valueType = DriverEntityValueType.Number;
            }
            else if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                valueType = DriverEntityValueType.Collection;
                Type element = type.IsArray ? type.GetElementType()
                             : type.GetInterfaces().Concat(new[] { type }).Where(p => p.IsGenericType && p.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>)).Select(p => p.GetGenericArguments()[0]).FirstOrDefault();
                if (element != null)
                {
                    describe(element, out itemType, out _, out itemTypeReference, out _);
                }
            }
            else
            {
                valueType = DriverEntityValueType.Object;
            }
        }
    }
}
