/*
 * Maps a building's access layout, a kind of location at it, a slot count and a slot position to a
 * 2D offset, using entries filled in the editor. GetLocation builds a nested dictionary from
 * buildingLocationEntries on first use and answers every later lookup from it. Later changes to
 * the list are not seen while the cache exists. Unity does not serialize the private dictionary,
 * so it starts null after each load and is rebuilt on the next call.
 */
using System;
using System.Collections.Generic;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/BuildingLocations")]

    public class BuildingLocations : ScriptableObject
    {
        public enum Location
        {
            None = 0,
            Input = 1,
            Output = 2,
            Processing = 3,
            Waiting = 4
        }

        /// <summary>
        /// index and count are entered 1-based and validated to 1..3; index picks which of count
        /// positions the offset applies to.
        /// </summary>
        [Serializable]
        public class BuildingLocationEntry
        {
            [LabelText("Lay")]
            [HorizontalGroup(LabelWidth = 30, Width = 160)] 
            [ValidateNotDefault] 
            public BuildingDefinition.AccessLayout layout;
            [LabelText("Loc")]
            [HorizontalGroup(LabelWidth = 30, Width = 120)] 
            [ValidateNotDefault] 
            public Location location;
            [LabelText("Ind")]
            [HorizontalGroup(LabelWidth = 30, Width = 30), ValidatePositive, ValidateNotGreaterThan(3)] 
            public int index;
            [LabelText("Cou")]
            [HorizontalGroup(LabelWidth = 30, Width = 30), ValidatePositive, ValidateNotGreaterThan(3)] 
            public int count;
            
            [LabelText("Off")]
            [HideLabel][HorizontalGroup(LabelWidth = 30)] 
            public Vector2 offset;
        }

        public List<BuildingLocationEntry> buildingLocationEntries;

        /// <summary>
        /// These comparers check equality and compute hashes from the enum's integer value, for the
        /// outer two dictionary levels.
        /// </summary>
        private struct AccessLayoutComparer : IEqualityComparer<BuildingDefinition.AccessLayout>
        {
            public bool Equals(BuildingDefinition.AccessLayout x, BuildingDefinition.AccessLayout y)
            {
                return x == y;
            }

            public int GetHashCode(BuildingDefinition.AccessLayout obj)
            {
                return (int) obj;
            }
        }
        
        private struct LocationComparer : IEqualityComparer<Location>
        {
            public bool Equals(Location x, Location y)
            {
                return x == y;
            }

            public int GetHashCode(Location obj)
            {
                return (int) obj;
            }
        }

        /// <summary>
        /// Levels: layout, then location, then count, then zero-based index.
        /// </summary>
        private Dictionary<BuildingDefinition.AccessLayout, Dictionary<Location, Dictionary<int, Dictionary<int, Vector2>>>> _cachedOffsets;
        
        /// <summary>
        /// Expects a zero-based index. A combination with no entry makes the dictionary indexer
        /// throw KeyNotFoundException. E.g. an entry FrontEntrance, Input, index 2, count 3 is
        /// returned by GetLocation(FrontEntrance, Input, 1, 3).
        /// </summary>
        public Vector2 GetLocation(BuildingDefinition.AccessLayout layout, Location location, int index, int count)
        {
            if (_cachedOffsets == null)
                CacheOffsets();

            return _cachedOffsets[layout][location][count][index];
        }

        void CacheOffsets()
        {
            _cachedOffsets = new Dictionary<BuildingDefinition.AccessLayout, Dictionary<Location, Dictionary<int, Dictionary<int, Vector2>>>>(new AccessLayoutComparer());

            foreach (var buildingLocationEntry in buildingLocationEntries)
            {
                if (!_cachedOffsets.ContainsKey(buildingLocationEntry.layout))
                    _cachedOffsets.Add(buildingLocationEntry.layout, new Dictionary<Location, Dictionary<int, Dictionary<int, Vector2>>>(new LocationComparer()));
                
                var layoutDic = _cachedOffsets[buildingLocationEntry.layout];

                if (!layoutDic.ContainsKey(buildingLocationEntry.location))
                    layoutDic.Add(buildingLocationEntry.location, new Dictionary<int, Dictionary<int, Vector2>>());
                
                var locationDic = layoutDic[buildingLocationEntry.location];

                if (!locationDic.ContainsKey(buildingLocationEntry.count))
                    locationDic.Add(buildingLocationEntry.count, new Dictionary<int, Vector2>());
                
                // Converts the 1-based index to zero-based. Two entries with the same layout,
                // location, count and index make Add throw ArgumentException, leaving
                // _cachedOffsets partly filled and non-null.
                locationDic[buildingLocationEntry.count].Add(buildingLocationEntry.index - 1, buildingLocationEntry.offset);
            }
        }
    }
}
