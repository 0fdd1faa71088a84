// Stand-in for TextMeshPro (TMPro.TMP_Dropdown), written from this game's calls: holds its options and the selected index.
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
        /// The selected index, kept within the options.
        /// </summary>
        public int value
        {
            get => _value;
            // Setting value never raises onValueChanged in this stub, unlike TextMeshPro, which
            // invokes it whenever the selected index changes.
            set => Set(value);
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input);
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

        private void Set(int input)
        {
            if (input > _options.Count - 1)
                input = _options.Count - 1;
            if (input < 0)
                input = 0;
            _value = input;
        }
    }
}
