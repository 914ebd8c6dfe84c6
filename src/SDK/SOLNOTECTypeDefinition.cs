/*
 * Describes a driver entity type for T by collecting named properties and available values, then
 * registering the result under Name on the owner's entity. The owner constructor takes the entity
 * from the owner and creates both lists. The Add methods fill those lists. Create builds one type
 * definition from them, and Remove unregisters it by Name. The parameterless constructor leaves
 * the owner, entity and lists unset, so the owner constructor is the one Create depends on.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{

    public class SOLNOTECTypeDefinition<T> : ICPLLCTypeDefinition
    {
        /// <summary>
        /// With an owner, the delegate is returned only while the owner is testing. With no owner,
        /// "?? true" makes it always returned.
        /// </summary>
        public Action<string> onConsole { get { return (_owner?.isTesting ?? true) ? _onConsole : null; } set { _onConsole = value; } }
        private Action<string> _onConsole;
        public Action<string, Exception> onException;
        public Action<string, IDictionary<string, DriverEntityValue>> onExecuted;

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// The entity that Create adds to and Remove removes from.
        /// </summary>
        private ReflectedAttributeDriverEntity _driver;
        internal ReflectedAttributeDriverEntity sdkDriver()
        {
            return _driver;
        }
        internal void setSDKDriver(ReflectedAttributeDriverEntity value)
        {
            _driver = value;
        }
        ICPLLCOwner _owner;

        internal ICPLLCOwner sdkOwner()
        {
            return _owner;
        }

        internal void setSDKOwner(ICPLLCOwner value)
        {
            _owner = value;
        }
        private DelegateCommandInstance _execute;

        internal DelegateCommandInstance getExecute()
        {
            return _execute;
        }

        internal void setExecute(DelegateCommandInstance value)
        {
            _execute = value;
        }
        /// <summary>
        /// Passed to the type instance built in Create; null when the two-argument constructor is
        /// used.
        /// </summary>
        private Type _subType;

        internal Type getSubType()
        {
            return _subType;
        }

        internal void setSubType(Type value)
        {
            _subType = value;
        }
        /// <summary>
        /// A list rather than a dictionary keeps insertion order, so duplicate names are only
        /// caught when Create's ToDictionary throws ArgumentException.
        /// </summary>
        public List<KeyValuePair<string, DriverEntityPropertyDefinition>> _properties { get; set; }
        public List<DriverEntityAvailableValue> _availableValues { get; set; }

        public SOLNOTECTypeDefinition()
        {
        }

        public SOLNOTECTypeDefinition(ICPLLCOwner owner, string name)
            : this(owner, name, null)
        {
        }

        public SOLNOTECTypeDefinition(ICPLLCOwner owner, string name, Type type)
        {
            setSDKOwner(owner);
            Name = name;
            // The owner must be non-null here, since its Entity is read immediately.
            setSDKDriver(sdkOwner().Entity);
            setSubType(type);
            _properties = new List<KeyValuePair<string, DriverEntityPropertyDefinition>>();
            _availableValues = new List<DriverEntityAvailableValue>();
        }

        public override string ToString()
        {
            return "SOLNOTECTypeDefinition: " + Name + " ";
        }

        public void AddEnumAvailableValues<T1>()
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": AddEnumAvailableValues<T>");
            AddEnumAvailableValues(typeof(T1));
        }
        public void AddEnumAvailableValues(Type enumType)
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": AddEnumAvailableValues: enumType=" + enumType.Name);
            foreach (var name in Enum.GetNames(enumType))
            {
                // When the enum member has a wire value, that value serves as both ID and label.
                // Otherwise the name goes through AddAvailableValues and gets a camelCased ID with
                // the original name as label.
                string w = SOLNOTECEntityConvert.wireValue(enumType, name);
                if (w == null)
                {
                    AddAvailableValues(new List<string> { name });
                }
                else
                {
                    _availableValues.Add(new DriverEntityAvailableValue(w, new DriverEntityLocalizedString(w), false));
                }
            }
        }
        public void AddAvailableValues(List<string> availableValues)
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": AddAvailableValues: availableValues");
            foreach (var n in availableValues)
            {
                // The ID is the camelCased name and the label is the name unchanged.
                _availableValues.Add(new DriverEntityAvailableValue(SOLNOTECEntityConvert.camelCase(n), new DriverEntityLocalizedString(n)));
            }
        }

        public void AddProperty(string name, string typeRef)
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": AddProperty: name=" + name + ": typeRef=" + typeRef);
            if (_properties == null) { _properties = new List<KeyValuePair<string, DriverEntityPropertyDefinition>>(); }

            // A property given only by type reference, with no inline definition, range, units or
            // available values.
            var item = new DriverEntityPropertyDefinition(default(DriverEntityLocalizedString), typeRef, null, null, null, null, null);
            _properties.Add(new KeyValuePair<string, DriverEntityPropertyDefinition>(name, item));
        }

        public void AddProperty<T1>(string name,
                                    string typeRef = null,
                                    string itemTypeRef = null,
                                    string rangeProperty = null,
                                    string relativeRange = null,
                                    string availableValues = null,
                                    string units = null)
        {
            AddProperty(name, typeof(T1), typeRef, itemTypeRef, rangeProperty, relativeRange, availableValues, units);
        }
        public void AddProperty(string name,
                                Type type,
                                string typeRef = null,
                                string itemTypeRef = null,
                                string rangeProperty = null,
                                string relativeRange = null,
                                string availableValues = null,
                                string units = null)
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": AddProperty: name=" + name + ": type=" + type.Name);

            if (_properties == null) { _properties = new List<KeyValuePair<string, DriverEntityPropertyDefinition>>(); }

            // Derives the value type, item type and default references from the CLR type.
            SOLNOTECEntityConvert.describe(type,
                out DriverEntityValueType valueType,
                out DriverEntityValueType itemType,
                out string typeReference,
                out string itemTypeReference);

            // Explicit references passed by the caller win over the derived ones.
            typeRef = typeRef ?? typeReference;
            itemTypeRef = itemTypeRef ?? itemTypeReference;

            // An inline definition is built only when no type reference exists. For example,
            // passing typeRef "x:Y" leaves typeDefinition null and points the property at that
            // reference.
            var typeDefinition = typeRef == null ? new DriverEntityTypeDefinition(valueType, itemType, itemTypeRef, null, units) : null;
            var propertyDefinition = new DriverEntityPropertyDefinition(default(DriverEntityLocalizedString), typeRef, typeDefinition, rangeProperty, relativeRange, units, availableValues);
            _properties.Add(new KeyValuePair<string, DriverEntityPropertyDefinition>(name, propertyDefinition));
            onConsole?.Invoke(string.Format("SOLNOTECTypeDefinition:{0}: AddProperty: name={1} valueType={2} itemType={3} typeRef={4} itemTypeRef={5}", Name, name, valueType, itemType, typeRef, itemTypeRef));
        }

        // call once after adding associated typed properties.
        public void Create()
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": Create");
            // Empty lists become null so the definition carries no empty properties or values.
            var properties = _properties.Count > 0 ? _properties?.ToDictionary(x => x.Key, x => x.Value) : null;
            var available = _availableValues.Count > 0 ? _availableValues?.ToList() : null;

            // The entity value type comes from T, not from the collected properties; the item type
            // stays at its default.
            var propertyType = SOLNOTECGetType.getPropertyType<T>();
            var itemType = default(DriverEntityValueType);

            EntityTypeInstance type = new CPLLCSDKEntityTypeInstance(new DriverEntityTypeDefinition(SOLNOTECGetType.getDriverEntityValueType<T>(_owner, propertyType), itemType, null, null, null, available, properties), getSubType());
            // Registers under Name, the same key Remove uses to unregister it.
            sdkDriver().AddTypeReference(Name, type);
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": Create done");
        }

        // remove it again
        public void Remove()
        {
            onConsole?.Invoke("SOLNOTECTypeDefinition:" + Name + ": Remove");
            sdkDriver().RemoveTypeReference(Name);
        }
    }
}
