// Stand-in for TextMeshPro (TMPro.TMP_Dropdown), written from this game's calls: holds its options and the selected index, and tells onValueChanged's listeners when the index changes.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private readonly List<OptionData> _options = new List<OptionData>();
        private int _value;

        public List<OptionData> options => _options;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>
        /// The selected index, kept within the options; a change is sent to onValueChanged.
        /// </summary>
        public int value
        {
            get => _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }

        public void AddOptions(List<OptionData> options)
        {
            _options.AddRange(options);
        }

        private void Set(int input, bool sendCallback)
        {
            if (input > _options.Count - 1)
                input = _options.Count - 1;
            if (input < 0)
                input = 0;
            if (input == _value)
                return;

            _value = input;
            if (sendCallback)
                onValueChanged.Invoke(_value);
        }
    }
}
