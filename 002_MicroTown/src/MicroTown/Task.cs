/*
 * Serves as the saveable base of every unit task. The marker interfaces a subclass implements tell
 * the shared methods what the task touches: an item, prop, tile, auxiliary building, building
 * slot, building or road. GetLocationCoord picks one coordinate from these in a fixed priority
 * order. ConflictsWith compares shared resources of the same kind between two tasks. UsesBuilding,
 * UsesRoad and UsesItem test whether the task references a given entity.
 */
using System;
using JetBrains.Annotations;
using QuickSaver;
using QuickCoord;

namespace MicroTown
{
	[Saveable]
	public abstract class Task
	{
		/// <summary>
		/// Returns the first match in this order: item, prop, tile, auxiliary building, slot's
		/// building, building, road. For example, PracticeMeleeAtAuxiliaryTask implements item,
		/// auxiliary building and slot, so its location is Item.Coord.
		/// </summary>
		[Pure]
		public virtual Coord GetLocationCoord()
		{
			if (this is ITaskWithItem withItem)
			{
				return withItem.Item.Coord;
			}

			if (this is ITaskWithProp withProp)
			{
				return withProp.Prop.Coord;
			}

			if (this is ITaskWithTile withTile)
			{
				return withTile.Tile.Coord;
			}

			if (this is ITaskWithAuxiliaryBuilding aux)
			{
				return aux.AuxiliaryBuilding.Coord;
			}

			if (this is ITaskWithBuildingSlot withBuildingSlot)
			{
				return withBuildingSlot.BuildingSlot.Building.Coord;
			}

			if (this is ITaskWithBuilding withBuilding)
			{
				return withBuilding.Building.Coord;
			}

			if (this is ITaskWithRoad withRoad)
			{
				return withRoad.Road.Coord;
			}

			// Reached only when a task implements none of the listed interfaces and does not
			// override this method.
			throw new NotImplementedException("");
		}
		
		/// <summary>
		/// Compares only matching kinds: item with item, prop with prop, auxiliary building with
		/// auxiliary building, tile with tile, road with road. Buildings and building slots are
		/// never compared here. Two tasks at the same building conflict only through one of the
		/// listed kinds, for example the same auxiliary building.
		/// </summary>
		public bool ConflictsWith([NotNull] Task otherTask)
		{
			if (this is ITaskWithItem withItem && otherTask is ITaskWithItem withItemOther)
			{
				if (withItem.Item == withItemOther.Item)
				{
					return true;
				}
			}

			if (this is ITaskWithProp withProp && otherTask is ITaskWithProp withPropOther)
			{
				if (withProp.Prop == withPropOther.Prop)
				{
					return true;
				}
			}

			if (this is ITaskWithAuxiliaryBuilding aux && otherTask is ITaskWithAuxiliaryBuilding auxOther)
			{
				if (aux.AuxiliaryBuilding == auxOther.AuxiliaryBuilding)
				{
					return true;
				}
			}

			if (this is ITaskWithTile withTile && otherTask is ITaskWithTile withTileOther)
			{
				if (withTile.Tile == withTileOther.Tile)
				{
					return true;
				}
			}

			if (this is ITaskWithRoad withRoad && otherTask is ITaskWithRoad withRoadOther)
			{
				if (withRoad.Road == withRoadOther.Road)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True if the building matches as the direct Building, as the slot's Building, or as the
		/// AuxiliaryBuilding. A TillTileTask therefore reports true for both its slot's building
		/// and its auxiliary building.
		/// </summary>
		public bool UsesBuilding([NotNull] Building building)
		{
			if (this is ITaskWithBuilding withBuilding)
			{
				if (withBuilding.Building == building)
				{
					return true;
				}
			}

			if (this is ITaskWithBuildingSlot withBuildingSlot)
			{
				if (withBuildingSlot.BuildingSlot.Building == building)
				{
					return true;
				}
			}

			if (this is ITaskWithAuxiliaryBuilding withAuxBuilding)
			{
				if (withAuxBuilding.AuxiliaryBuilding == building)
				{
					return true;
				}
			}

			return false;
		}

		public bool UsesRoad([NotNull] Road road)
		{
			if (this is ITaskWithRoad withRoad)
			{
				if (withRoad.Road == road)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Compares with the current Item. For practice tasks, that is null after ItemRemoved, so a
		/// non-null argument no longer matches.
		/// </summary>
		public bool UsesItem([NotNull] Item item)
		{
			if (this is ITaskWithItem withItem)
			{
				if (withItem.Item == item)
				{
					return true;
				}
			}

			return false;
		}
		
		public abstract string DescriptionString { get; }
	}
}
