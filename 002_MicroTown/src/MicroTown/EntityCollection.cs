/*
 * Base for collections of entities that adds area searches on top of per-tile lookups. Subclasses
 * decide what lives on a tile by implementing GetFirstAt, AnyAt and GetAllAt. Each range query
 * here scans a square of tiles around the centre, one tile wider than the range on every side. It
 * asks GetAllAt for each tile and then keeps only entities that pass an exact distance test and
 * the optional inclusionCheck. The base also holds the list of all entities and a read-only view
 * of it, which Initialize rebuilds after loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public abstract class EntityCollection<T> where T : Entity
	{
		/// <summary>
		/// The only saved store of members; subclasses that keep extra indexes must go through
		/// AddEntity and RemoveEntity so both stay in step.
		/// </summary>
		[Save] private List<T>				_ourEntities;
		/// <summary>
		/// Reads through Entities, so it only works once Initialize has run.
		/// </summary>
		public	 int			Count					=> Entities.Count;
		public   ReadOnlyCollection<T> Entities 		{ get; private set; }
		[Pure] [CanBeNull] public abstract T GetFirstAt(TileCoord coord, Func<T, bool> inclusionCheck = null);
		[Pure] public abstract bool AnyAt(TileCoord coord, Func<T, bool> inclusionCheck = null);
		[Pure] [CanBeNull] [ItemNotNull] public abstract IEnumerable<T> GetAllAt(TileCoord coord, Func<T, bool> inclusionCheck = null);
		[Save] protected World Owner { get; private set; }

		protected EntityCollection(World owner)
		{
			Owner		= owner;
			_ourEntities = new List<T>();
			
			// Both construction and loading end in Initialize, which gives Entities a live wrapper
			// over _ourEntities.
			Initialize();
		}

		[LoadConstructor]
		protected EntityCollection()
		{
		}
		
		[OnLoaded]
		private void Initialize()
		{
			// ReadOnlyCollection wraps the list without copying, so later adds and removes show
			// through Entities.
			Entities = new ReadOnlyCollection<T>(_ourEntities);
		}

		protected virtual void AddEntity([NotNull] T newEntity)
		{
			_ourEntities.Add(newEntity);
		}

		protected virtual void RemoveEntity([NotNull] T oldEntity)
		{
			// Removes the first equal item; if the entity is absent, nothing happens.
			_ourEntities.Remove(oldEntity);
		}

        [CanBeNull]
        [Pure]
		public T GetClosestEntityInHexTileRange(Coord coord, int maxDistance, Func<T, bool> inclusionCheck = null)
		{
			// Searches by tile distance from the coord's tile, then ranks by exact distance from
			// the unrounded coord. OrderBy is stable, so among equal distances the entity found
			// first in the scan wins.
			var tempEntities = GetEntitiesInHexTileRange(coord.ToTileCoord(), maxDistance, inclusionCheck);
			if (tempEntities.Count == 0)
			{
				return null;
			}
			return tempEntities.OrderBy(e => e.Coord.DistanceTo(coord)).First();
		}

        [CanBeNull]
        [Pure]
		public T GetClosestEntityInHexTileRange(TileCoord coord, int maxDistance, Func<T, bool> inclusionCheck = null, TileCoord? comparisonCoord = null)
		{
			var tempEntities = GetEntitiesInHexTileRange(coord, maxDistance, inclusionCheck);
			if (tempEntities.Count == 0)
			{
				return null;
			}
			// When comparisonCoord is given, tiles are still gathered around coord but ranking is
			// by distance from comparisonCoord.
			return tempEntities.OrderBy(e => e.Coord.DistanceTo((comparisonCoord ?? coord))).First();
		}

		[Pure] [NotNull] [ItemNotNull]
		public List<T> GetEntitiesInHexTileRange(TileCoord coord, int distance, Func<T, bool> inclusionCheck = null)
		{
			var entities = new List<T>();
			// For coord.x = 10 and distance 2, the scan covers x from 7 to 13, which is 7 by 7 =
			// 49 GetAllAt calls. The extra ring catches tiles that the square bound alone would
			// miss before the tile-distance filter runs.
			for (var fullX = coord.x - distance - 1; fullX <= coord.x + distance + 1; fullX++)
			{
				for (var fullY = coord.y - distance - 1; fullY <= coord.y + distance + 1; fullY++)
				{
					var tempEntities = GetAllAt(new TileCoord(fullX, fullY));
					// GetAllAt may return null, which counts as an empty tile.
					if (tempEntities != null)
					{
						foreach (var entity in tempEntities)
						{
							// The distance filter runs before inclusionCheck, so the predicate
							// only sees entities already within range.
							if (entity.Coord.ToTileCoord().TileDistanceTo(coord) <= distance && (inclusionCheck == null || inclusionCheck(entity)))
							{
								entities.Add(entity);
							}
						}
					}
				}
			}
			return entities;
		}

		[Pure] [NotNull] [ItemNotNull]
		public List<T> GetEntitiesInHexTileRange(TileCoord coord, int minDistance, int maxDistance, Func<T, bool> inclusionCheck = null)
		{
			var entities = new List<T>();
			for (var fullX = coord.x - maxDistance - 1; fullX <= coord.x + maxDistance + 1; fullX++)
			{
				for (var fullY = coord.y - maxDistance - 1; fullY <= coord.y + maxDistance + 1; fullY++)
				{
					var tempEntities = GetAllAt(new TileCoord(fullX, fullY));
					if (tempEntities != null)
					{
						foreach (var entity in tempEntities)
						{
							var distance = entity.Coord.ToTileCoord().TileDistanceTo(coord);
							if (distance >= minDistance && distance <= maxDistance && (inclusionCheck == null ||inclusionCheck(entity)))
							{
								entities.Add(entity);
							}
						}
					}
				}
			}
			return entities;
		}

		[Pure]
		public bool IsEntityInRange(Coord coord, float maxDistance, Func<T, bool> inclusionCheck = null)
		{
			// Rounds up the range to size the scan; for example, 2.5 becomes 3, so x runs from
			// FullX-4 to FullX+4.
			var distanceInt = Mathf.CeilToInt(maxDistance);
			for (var fullX = coord.FullX - distanceInt - 1; fullX <= coord.FullX + distanceInt + 1; fullX++)
			{
				for (var fullY = coord.FullY - distanceInt - 1; fullY <= coord.FullY + distanceInt + 1; fullY++)
				{
					var tempEntities = GetAllAt(new TileCoord(fullX, fullY));
					if (tempEntities != null)
					{
						foreach (var entity in tempEntities)
						{
							if (entity.Coord.DistanceTo(coord) <= maxDistance && (inclusionCheck == null ||inclusionCheck(entity)))
							{
								// Stops at the first match, so the predicate may not be called for
								// the remaining entities.
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the full result list eagerly, unlike GetEntitiesInRange.
		/// </summary>
		[Pure] [NotNull] [ItemNotNull]
		private List<T> GetAllEntitiesInRange(Coord coord, float distance, Func<T, bool> inclusionCheck = null)
		{
			var entities = new List<T>();
			var distanceInt = Mathf.CeilToInt(distance);
			for (var fullX = coord.FullX - distanceInt - 1; fullX <= coord.FullX + distanceInt + 1; fullX++)
			{
				for (var fullY = coord.FullY - distanceInt - 1; fullY <= coord.FullY + distanceInt + 1; fullY++)
				{
					var tempEntities = GetAllAt(new TileCoord(fullX, fullY));
					if (tempEntities != null)
					{
						foreach (var entity in tempEntities)
						{
							if (entity.Coord.DistanceTo(coord) <= distance && (inclusionCheck == null ||inclusionCheck(entity)))
							{
								entities.Add(entity);
							}
						}
					}
				}
			}
			return entities;
		}

        [CanBeNull]
        [Pure]
		public IEnumerable<T> GetEntitiesInRange(Coord coord, float maxDistance, Func<T, bool> inclusionCheck = null)
		{
			var fullDistance = Mathf.CeilToInt(maxDistance);
			for (var fullX = coord.FullX - fullDistance - 1; fullX <= coord.FullX + fullDistance + 1; fullX++)
			{
				for (var fullY = coord.FullY - fullDistance - 1; fullY <= coord.FullY + fullDistance + 1; fullY++)
				{
					var tempEntities = GetAllAt(new TileCoord(fullX, fullY));
					if (tempEntities != null)
					{
						foreach (var entity in tempEntities)
						{
							var entityCoord = entity.Coord;
							if (entityCoord.DistanceTo(coord) <= maxDistance && (inclusionCheck == null ||inclusionCheck(entity)))
							{
								yield return entity;
							}
						}
					}
				}
			}
		}

        [CanBeNull]
        [Pure]
		public T GetClosestEntityInRange(Coord coord, float maxDistance, Func<T, bool> inclusionCheck = null)
		{
			// The 0 here is never compared while closestEntity is null, so it does not bias the
			// result.
			T closestEntity = null;
			var closestDistance = 0f;
			var distanceInt = Mathf.CeilToInt(maxDistance);
			for (var fullX = coord.FullX - distanceInt - 1; fullX <= coord.FullX + distanceInt + 1; fullX++)
			{
				for (var fullY = coord.FullY - distanceInt - 1; fullY <= coord.FullY + distanceInt + 1; fullY++)
				{
					var tempEntities = GetAllAt(new TileCoord(fullX, fullY));
					if (tempEntities != null)
					{
						foreach (var entity in tempEntities)
						{
							var tempDistance = entity.Coord.DistanceTo(coord);
							if (tempDistance <= maxDistance && (inclusionCheck == null ||inclusionCheck(entity)))
							{
								// The strict comparison keeps the first entity found when two are
								// equally close.
								if (closestEntity == null || closestDistance > tempDistance)
								{
									closestEntity = entity;
									closestDistance = tempDistance;
								}
							}
						}
					}
				}
			}
			return closestEntity;
		}
	}
}
