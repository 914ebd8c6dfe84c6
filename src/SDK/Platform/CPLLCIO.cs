using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// One configuration value as last applied, and whether that apply changed it.
    /// </summary>
    public class CPLLCIOValue
    {
        public string Value { get; set; } = string.Empty;
        public bool Changed { get; set; }
    }

    /// <summary>
    /// Builds the configuration steps and items the control system offers, and keeps the values it
    /// applies (IO, by item name) beside their defaults (Options, by item name).
    /// </summary>
    public class CPLLCIO
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        private readonly Dictionary<string, CPLLCIOValue> _io;
        private readonly Dictionary<string, string> _options;

        public CPLLCIO(Dictionary<string, CPLLCIOValue> io, Dictionary<string, string> options)
        {
            _io = io;
            _options = options;
        }

        /// <summary>The steps and items, handed to the configuration controller.</summary>
        public DataDrivenConfigurationArgs Args { get; } = new DataDrivenConfigurationArgs();

        public DataDrivenConfigurationController ConfigurationController { get; set; }

        public void addStep(string name)
        {
            onConsole?.Invoke("CPLLCIO.addStep " + name);
            Args.Definition.Steps.Add(new ConfigurationStep() { Id = name });
        }

        /// <summary>
        /// Adds the help link to the last step.
        /// </summary>
        public void addHelpLink(string url)
        {
            onConsole?.Invoke("CPLLCIO.addHelpLink " + url);
            ConfigurationStep step = Args.Definition.Steps.LastOrDefault();
            if (step != null)
            {
                step.HelpUrl = url;
            }
        }

        /// <summary>
        /// Adds a text item to the last step.
        /// </summary>
        public void addString(string name, string description, string label, string defaultValue, bool required, bool secret)
        {
            onConsole?.Invoke("CPLLCIO.addString " + name);
            Args.Definition.Items.Add(new ConfigurationItem() { Id = name, StepId = Args.Definition.Steps.LastOrDefault()?.Id, Label = label, Description = description, DefaultValue = defaultValue, Required = required, Secret = secret });
            lock (_options)
            {
                _options[name] = defaultValue ?? string.Empty;
            }
        }

        /// <summary>
        /// Gives an item without a label its name, and one without a description its label.
        /// </summary>
        public static void fillIn(List<ConfigurationItem> items)
        {
            foreach (ConfigurationItem item in items)
            {
                item.Label = string.IsNullOrEmpty(item.Label) ? item.Id : item.Label;
                item.Description = string.IsNullOrEmpty(item.Description) ? item.Label : item.Description;
            }
        }

        /// <summary>
        /// The value last applied, else the default, else empty.
        /// </summary>
        public string getString(string name)
        {
            onConsole?.Invoke("CPLLCIO.getString " + name);
            lock (_io)
            {
                if (_io.TryGetValue(name, out CPLLCIOValue value))
                {
                    return value.Value;
                }
            }
            lock (_options)
            {
                return _options.TryGetValue(name, out string option) ? option : string.Empty;
            }
        }

        /// <summary>
        /// Stores the values of one step; each is Changed when it differs from before. A required
        /// item of the step that is left empty is an error.
        /// </summary>
        public ConfigurationItemErrors apply(string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke("CPLLCIO.apply " + stepId);
            ConfigurationItemErrors errors = new ConfigurationItemErrors();
            try
            {
                lock (_io)
                {
                    foreach (CPLLCIOValue value in _io.Values)
                    {
                        value.Changed = false;
                    }
                    foreach (KeyValuePair<string, DriverEntityValue?> pair in values ?? new Dictionary<string, DriverEntityValue?>())
                    {
                        string text = pair.Value?.Value?.ToString() ?? string.Empty;
                        if (!_io.TryGetValue(pair.Key, out CPLLCIOValue value))
                        {
                            _io[pair.Key] = value = new CPLLCIOValue() { Value = null };
                        }
                        value.Changed = value.Value != text;
                        value.Value = text;
                    }
                }
                foreach (ConfigurationItem item in Args.Definition.Items.Where(p => p.Required && (p.StepId == null || p.StepId == stepId) && getString(p.Id) == string.Empty))
                {
                    errors[item.Id] = item.Label + " is required";
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke("CPLLCIO.apply", ex);
            }
            return errors;
        }
    }
}
