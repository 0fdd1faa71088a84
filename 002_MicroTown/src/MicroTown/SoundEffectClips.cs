/*
 * Maps each sound effect to one or more audio clips and a volume. Validation requires every
 * non-default effect to have exactly one entry with at least one clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/SoundEffectClips")]
    public class SoundEffectClips : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            [ValidateNotDefault]
            public SoundEffect effect;
            
            [ValidateNotNull]
            [ValidateSizeGreaterThan(0)]
            public List<AudioClip> clips;
            
            /// <summary>
            /// Limited to 0–3 in the inspector and defaults to 1.
            /// </summary>
            [Range(0, 3)]
            public float volume = 1;
        }
        
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(Entry.effect))]
        [ValidateAllValuesUnique(nameof(Entry.effect))]
        public List<Entry> entries;

        /// <summary>
        /// Returns the entry whose effect matches, and First throws if no entry does. Choosing
        /// among the entry's clips is left to the caller.
        /// </summary>
        [NotNull]
        public Entry GetEntry(SoundEffect soundEffect)
            => entries.First(e => e.effect == soundEffect);
    }
}
