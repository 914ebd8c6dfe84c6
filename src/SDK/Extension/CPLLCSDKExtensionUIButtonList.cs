using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A list of at most `number` buttons, with ids from firstId on; each button stands for one mode,
    /// added as the modes come.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        public Action<string> onConsole;
        private readonly List<string> _buttons = new List<string>();

        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string type, int firstId, string item, int number)
        {
            Type = type;
            FirstId = firstId;
            Item = item;
            Number = number;
            if (owner.isTesting)
            {
                onConsole = global::Crestron.SimplSharp.CrestronConsole.PrintLine;
            }
        }

        public string Type { get; }
        public int FirstId { get; }
        public string Item { get; }
        public int Number { get; }
        public IReadOnlyList<string> Buttons => _buttons;

        /// <summary>
        /// The id of the mode's button, adding one while room is left; -1 when the list is full.
        /// </summary>
        protected int buttonId(string mode)
        {
            onConsole?.Invoke($"{Item}/buttonId/{mode}");
            lock (_buttons)
            {
                int index = _buttons.IndexOf(mode);
                if (index < 0 && _buttons.Count < Number)
                {
                    _buttons.Add(mode);
                    index = _buttons.Count - 1;
                }
                return index < 0 ? -1 : FirstId + index;
            }
        }
    }

    /// <summary>
    /// A button list that keeps one button active.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        private string _current = string.Empty;

        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string type, int firstId, string item, int number)
            : base(owner, type, firstId, item, number) { }

        /// <summary>The active mode, empty when none.</summary>
        public string Current => _current;

        /// <summary>
        /// Makes the mode's button the active one; a mode that finds no button leaves it as it is.
        /// </summary>
        public void setMode(string mode)
        {
            onConsole?.Invoke($"{Item}/setMode/{mode}");
            if (buttonId(mode) >= 0)
            {
                _current = mode;
            }
        }
    }
}
