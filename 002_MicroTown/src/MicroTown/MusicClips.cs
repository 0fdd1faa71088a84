/*
 * Lists the music tracks, each with the purpose it serves, a unique designation and a playback
 * volume. GetEntry narrows the list to one purpose and hands the matches to GetRandom. Several
 * tracks can therefore share a purpose, as the seven gameplay designations do.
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
    [CreateAssetMenu(menuName = "Own/MusicClips")]
    public class MusicClips : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            [ValidateNotDefault]
            public Purpose purpose;
            
            [ValidateNotDefault]
            public Designation designation;
            
            [ValidateNotNull]
            public AudioClip clip;

            /// <summary>
            /// Limited to 0–3 in the inspector and defaults to 1.
            /// </summary>
            [Range(0, 3)]
            public float volume = 1;
        }

        public enum Designation
        {
            None = 0,
            MainMenu1 = 100,
            Gameplay1 = 200,
            Gameplay2 = 201,
            Gameplay3 = 202,
            Gameplay4 = 203,
            Gameplay5 = 204,
            Gameplay6 = 205,
            Gameplay7 = 206
        }

        public enum Purpose
        {
            None = 0,
            MainMenu = 1,
            Gameplay = 2,
        }
        
        /// <summary>
        /// Editor validation requires every non-None purpose to have at least one entry, and each
        /// designation to appear only once.
        /// </summary>
        [ValidateAllEnumValuesExceptDefaultUsed(nameof(Entry.purpose))]
        [ValidateAllValuesUnique(nameof(Entry.designation))]
        public List<Entry> entries;

        /// <summary>
        /// The filter runs again on every call, and choosing among the matching entries is left to
        /// the GetRandom extension.
        /// </summary>
        [NotNull]
        public Entry GetEntry(Purpose purpose)
            => entries.Where(e => e.purpose == purpose).GetRandom();
    }
}
