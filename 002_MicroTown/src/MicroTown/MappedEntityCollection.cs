/*
 * Adds a tile-level spatial index to an entity collection, so the entities on a tile can be found
 * without scanning. Each entity's tile is packed into a long key. One dictionary maps keys to the
 * entities on that tile, and another maps each entity to its current key; both are kept current
 * through FullCoordChanged. Lists emptied when a tile is vacated go to a pool and are reused for
 * the next occupied tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using Sirenix.OdinInspector;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public abstract class MappedEntityCollection<T> : EntityCollection<T> where T : Entity
    {
        /// <summary>
        /// The list is static, so one result list is shared by every collection of the same T. Each
        /// filtered GetAllAt call overwrites the previous result.
        /// </summary>
        private static List<T> _entityList = new ();

        [Save] private List<List<T>> _emptyCacheLists;
        [Save] private Dictionary<long, List<T>> _locationCacheMap;
        [Save] private Dictionary<T, long> _entityCacheMap;

        protected MappedEntityCollection(World owner) : base(owner)
        {
            _emptyCacheLists = new List<List<T>>(64);
            // Starts the pool with 60 reusable lists.
            for (int i = 0; i < 60; i++)
            {
                _emptyCacheLists.Add(new List<T>());
            }
            _locationCacheMap = new Dictionary<long, List<T>>();
            _entityCacheMap = new Dictionary<T, long>();
        }

        [LoadConstructor]
        protected MappedEntityCollection()
        {
        }

        protected override void AddEntity(T newEntity)
        {
            var tileCoord = newEntity.Coord.ToTileCoord();
            // The key is x * 100000 + y, so tile (3, 7) gives 300007. Keys stay distinct only
            // while y is in 0..99999.
            var index = tileCoord.x * 100000L + tileCoord.y;
            // Dictionary.Add throws if the entity is already in the collection.
            _entityCacheMap.Add(newEntity, index);
            CacheEntityByIndex(newEntity, index);
            newEntity.FullCoordChanged += OnEntityCoordChanged;
            
            base.AddEntity(newEntity);
        }

        protected override void RemoveEntity(T oldEntity)
        {
            // The stored key is used, not the current coordinate, so the entity is removed from
            // the list it was actually put into.
            var index = _entityCacheMap[oldEntity];
            _entityCacheMap.Remove(oldEntity);
            DecacheEntityByIndex(oldEntity, index);
            oldEntity.FullCoordChanged -= OnEntityCoordChanged;
            
            base.RemoveEntity(oldEntity);
        }

        [Pure, CanBeNull, ItemNotNull]
        public override IEnumerable<T> GetAllAt(TileCoord coord, [CanBeNull] Func<T, bool> inclusionCheck = null)
        {
            var index = coord.x * 100000L + coord.y;
            if (!_locationCacheMap.TryGetValue(index, out var entities))
            {
                // Returns null, not an empty sequence, when nothing is on the tile.
                return null;
            }

            if (inclusionCheck != null)
            {
                _entityList.Clear();
                foreach (var entity in entities)
                {
                    if (inclusionCheck(entity))
                    {
                        _entityList.Add(entity);
                    }
                }
                return _entityList;
            }
            else
            {
                // This is the live internal list, so callers must not change it.
                return entities;
            }
        }

        [Pure, CanBeNull]
        public override T GetFirstAt(TileCoord coord, [CanBeNull] Func<T, bool> inclusionCheck = null)
        {
            var index = coord.x * 100000L + coord.y;
            if (!_locationCacheMap.TryGetValue(index, out var entities))
            {
                return null;
            }

            if (inclusionCheck != null)
            {
                return entities.FirstOrDefault(inclusionCheck);
            }
            else
            {
                // Indexing is safe because empty lists are removed from the map, so any list found
                // holds at least one entity.
                return entities[0];
            }
        }

        [Pure]
        public override bool AnyAt(TileCoord coord, [CanBeNull] Func<T, bool> inclusionCheck = null)
        {
            var index = coord.x * 100000L + coord.y;
            if (!_locationCacheMap.TryGetValue(index, out var entities))
            {
                return false;
            }

            if (inclusionCheck != null)
            {
                return entities.Any(inclusionCheck);
            }
            else
            {
                return true;
            }
        }

        private void OnEntityCoordChanged(Entity entityRaw)
        {
            var entity = (T)entityRaw;
            var oldIndex = _entityCacheMap[entity];
            var tileCoord = entity.Coord.ToTileCoord();
            var newIndex = tileCoord.x * 100000L + tileCoord.y;
            // The old entry is removed before the new one is added. If the tile is unchanged, the
            // entity just moves to the end of that tile's list.
            _entityCacheMap[entity] = newIndex;
            DecacheEntityByIndex(entity, oldIndex);
            CacheEntityByIndex(entity, newIndex);
        }

        private void CacheEntityByIndex(T entity, long index)
        {
            if (_locationCacheMap.ContainsKey(index))
            {
                _locationCacheMap[index].Add(entity);
            }
            else
            {
                var newList = GetListForCaching();
                _locationCacheMap.Add(index, newList);
                newList.Add(entity);
            }
        }

        private void DecacheEntityByIndex(T entity, long index)
        {
            var cachedList = _locationCacheMap[index];
            cachedList.Remove(entity);
            // Removing empty lists keeps every mapped list non-empty, which GetFirstAt and AnyAt
            // rely on.
            if (cachedList.Count == 0)
            {
                _locationCacheMap.Remove(index);
                _emptyCacheLists.Add(cachedList);
            }
        }

        private List<T> GetListForCaching()
        {
            List<T> newList;
            if (_emptyCacheLists.Count > 0)
            {
                // Takes from the end of the pool so the removal shifts no elements.
                newList = _emptyCacheLists[^1];
                _emptyCacheLists.RemoveAt(_emptyCacheLists.Count - 1);
            }
            else
            {
                newList = new List<T>();
            }

            return newList;
        }
    }
}
