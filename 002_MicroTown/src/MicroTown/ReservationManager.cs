/*
 * Records which unit has reserved each entity, at most one per entity, and saves that map.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class ReservationManager<T> where T : Reservable
	{
		[Save] Dictionary<T, Unit> _reservedEntities = new Dictionary<T, Unit>();

		public void Reserve([NotNull] T entity, [NotNull] Unit reserver)
		{
			// Dictionary.Add throws if the entity is already reserved.
			_reservedEntities.Add(entity, reserver);
		}

		public void Unreserve([NotNull] T entity, [NotNull] Unit reserver)
		{
			// Removes by entity alone; the reserver argument is not compared, and an unreserved
			// entity is ignored.
			_reservedEntities.Remove(entity);
		}

		[Pure]
		public bool IsReserved([NotNull] T entity)
		{
			return _reservedEntities.ContainsKey(entity);
		}

		[Pure]
		[CanBeNull]
		public Unit GetReserver([NotNull] T entity)
		{
			if (_reservedEntities.TryGetValue(entity, out var reserver))
			{
				return reserver;
			}

			return null;
		}

		public void Clear()
		{
			_reservedEntities.Clear();
		}
	}
}
