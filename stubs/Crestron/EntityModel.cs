// Stand-in for the control system's driver entity model: it stores what the driver hands it and
// does nothing else. Only the members the driver calls.
using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class EntityDataTypeAttribute : Attribute
    {
        public string Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropertyAttribute : Attribute { }
}

namespace Crestron.DeviceDrivers.EntityModel.Data
{
    public enum DriverEntityValueType { None, Boolean, Number, String, Object, Collection }

    public struct DriverEntityValue
    {
        public DriverEntityValue(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString();
    }

    public struct DriverEntityLocalizedString
    {
        public DriverEntityLocalizedString(string text) { Text = text; }
        public string Text { get; }
    }

    public class DriverEntityAvailableValue
    {
        public DriverEntityAvailableValue(string value, DriverEntityLocalizedString label, bool selectable = true)
        {
            Value = value;
            Label = label;
            Selectable = selectable;
        }
        public string Value { get; }
        public DriverEntityLocalizedString Label { get; }
        public bool Selectable { get; }
    }

    public class DriverEntityTypeDefinition
    {
        public DriverEntityTypeDefinition(DriverEntityValueType valueType, DriverEntityValueType itemType, string itemTypeReference, DriverEntityTypeDefinition itemTypeDefinition, string units,
            IList<DriverEntityAvailableValue> availableValues = null, IDictionary<string, DriverEntityPropertyDefinition> properties = null)
        {
            ValueType = valueType;
            ItemType = itemType;
            ItemTypeReference = itemTypeReference;
            ItemTypeDefinition = itemTypeDefinition;
            Units = units;
            AvailableValues = availableValues;
            Properties = properties;
        }
        public DriverEntityValueType ValueType { get; }
        public DriverEntityValueType ItemType { get; }
        public string ItemTypeReference { get; }
        public DriverEntityTypeDefinition ItemTypeDefinition { get; }
        public string Units { get; }
        public IList<DriverEntityAvailableValue> AvailableValues { get; }
        public IDictionary<string, DriverEntityPropertyDefinition> Properties { get; }
    }

    public class DriverEntityPropertyDefinition
    {
        public DriverEntityPropertyDefinition(DriverEntityLocalizedString label, string typeReference, DriverEntityTypeDefinition typeDefinition, string rangeProperty, string relativeRange, string units, string availableValuesProperty)
        {
            Label = label;
            TypeReference = typeReference;
            TypeDefinition = typeDefinition;
            RangeProperty = rangeProperty;
            RelativeRange = relativeRange;
            Units = units;
            AvailableValuesProperty = availableValuesProperty;
        }
        public DriverEntityLocalizedString Label { get; }
        public string TypeReference { get; }
        public DriverEntityTypeDefinition TypeDefinition { get; }
        public string RangeProperty { get; }
        public string RelativeRange { get; }
        public string Units { get; }
        public string AvailableValuesProperty { get; }
    }
}

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class EntityTypeInstance
    {
        public EntityTypeInstance(DriverEntityTypeDefinition definition) { Definition = definition; }
        public DriverEntityTypeDefinition Definition { get; }
    }

    public class DelegateCommandInstance { }

    /// <summary>The driver's entity: keeps the types registered with it by name.</summary>
    public class ReflectedAttributeDriverEntity
    {
        readonly Dictionary<string, EntityTypeInstance> types = new Dictionary<string, EntityTypeInstance>();

        public IReadOnlyDictionary<string, EntityTypeInstance> TypeReferences => types;

        public void AddTypeReference(string name, EntityTypeInstance type)
        {
            lock (types) types[name] = type;
        }

        public void RemoveTypeReference(string name)
        {
            lock (types) types.Remove(name);
        }
    }
}
