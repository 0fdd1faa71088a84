/*
 * Holds named animation entries, each a list of steps with timing settings, and looks one up by
 * name for the animator, falling back to the first entry when the name is unknown.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [System.Serializable]
    public class AnimationEntry
    {
        public string name;

        [ListDrawerSettings(ShowIndexLabels = false, Expanded = false)]
        public List<AnimationStep> steps;

        [HorizontalGroup(LabelWidth = 80), ValidateNotNegative]
        public float period;

        [HorizontalGroup(LabelWidth = 80), ValidatePositive]
        public float speed = 1;

        [HorizontalGroup(LabelWidth = 80)]
        public bool loop = true;
    }
    
    [System.Serializable]
    public class AnimationSetup
    {
        public List<AnimationEntry> entries;

        private Dictionary<string, AnimationEntry> _cachedEntries;

        [NotNull, Pure]
        public AnimationEntry GetAnimation([NotNull] string name)
        {
            if (_cachedEntries == null)
            {
                _cachedEntries = new Dictionary<string, AnimationEntry>();
                
                foreach (var entry in entries)
                {
                    _cachedEntries.Add(entry.name, entry);                    
                }
            }

            _cachedEntries.TryGetValue(name, out AnimationEntry result);
            return result ?? entries[0];
        }
    }
}
