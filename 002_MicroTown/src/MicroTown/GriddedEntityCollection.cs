/*
 * Indexes tiled entities by tile so each per-tile query is a single dictionary lookup, alongside
 * the base collection's list. Each key holds one entity, so GetAllAt yields zero or one item, and
 * the base range searches reuse that.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class GriddedEntityCollection<T> : EntityCollection<T> where T : TiledEntity
	{
        /// <summary>
        /// Tile (x, y) maps to key x * 500 + y; for example, (3, 7) gives 1507.
        /// </summary>
        private const int indexMultiplier = 500;
		[Save] private Dictionary<long, T> _map;

		protected GriddedEntityCollection(World owner) : base(owner)
		{
			_map = new Dictionary<long, T>();
		}

		[LoadConstructor]
		protected GriddedEntityCollection()
		{
		}

		protected override void AddEntity(T newEntity)
		{
			base.AddEntity(newEntity);

			// Dictionary.Add throws when the key already exists, so a tile can hold only one
			// entity at a time.
			_map.Add(newEntity.TileCoord.x * indexMultiplier + newEntity.TileCoord.y, newEntity);
		}

		protected override void RemoveEntity(T oldEntity)
		{
			base.RemoveEntity(oldEntity);
			
			// The key is computed from the entity's current TileCoord, so it must still match the
			// tile it had when it was added.
			_map.Remove(oldEntity.TileCoord.x * indexMultiplier + oldEntity.TileCoord.y);
		}

		public override T GetFirstAt(TileCoord coord, System.Func<T, bool> inclusionCheck = null)
		{
			var index = coord.x * indexMultiplier + coord.y;
			if (!_map.TryGetValue(index, out var entity))
			{
				return null;
			}
			// When the one entity on the tile fails the check, the result is null; there is no
			// other candidate to try.
			if (inclusionCheck == null || inclusionCheck(entity))
			{
				return entity;
			}
			return null;
		}

		/// <summary>
		/// Same lookup as the TileCoord overload, taking raw coordinates instead.
		/// </summary>
		public T GetFirstAt(int x, int y, System.Func<T, bool> inclusionCheck = null)
		{
			var index = x * indexMultiplier + y;
			if (!_map.TryGetValue(index, out var entity))
			{
				return null;
			}
			if (inclusionCheck == null || inclusionCheck(entity))
			{
				return entity;
			}
			return null;
		}

		public override bool AnyAt(TileCoord coord, System.Func<T, bool> inclusionCheck = null)
		{
			var index = coord.x * indexMultiplier + coord.y;
			if (!_map.TryGetValue(index, out var entity))
			{
				return false;
			}
            return inclusionCheck == null || inclusionCheck(entity);
        }

		public override IEnumerable<T> GetAllAt(TileCoord coord, System.Func<T, bool> inclusionCheck = null)
		{
			var entity = GetFirstAt(coord, inclusionCheck);
			if (entity != null)
			{
				yield return entity;
			}
		}
	}
}
