/*
 * Keeps an entity's position, angle, elevation and facing, and raises a change event whenever one
 * of these actually changes. Subclasses drive every change through Move, Rotate, Elevate and Face,
 * so listeners stay in step with the saved fields. Before each save, the OnSaving hook asks the
 * subclass to refresh Revision.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public abstract class Entity : Reservable
	{
		public enum Facing 
		{
			Left  = 0,
			Right = 1,
		}

		/// <summary>
		/// Written only by the constructor and Move, so every position change after construction
		/// passes through the event logic in Move.
		/// </summary>
		[Save] private Coord _coord;
		[Save] private Facing _facingDirection;

		public abstract EntityDefinition Definition { get; }
		public WorldObject WorldObject { get; protected set; }
		public Coord Coord               => _coord;
		public Facing FacingDirection    => _facingDirection;
		public event Action Destroyed;
		[Save] public event Action<Entity> FullCoordChanged;
		[Save] public event Action<Entity> CoordChanged;
		[Save] public event Action<Entity> AngleChanged;
		[Save] public event Action<Entity> FacingChanged;
		[Save] public event Action<Entity> ElevationChanged;
		
		[Save] public float		Revision	{ get; protected set; }
        [Save] public float		Angle		{ get; private set; }
        [Save] public float		Elevation	{ get; private set; }
        [Save] public World		Owner		{ get; private set; }

        /// <summary>
        /// Facing is left at its default, Left, and Elevation at 0 until Face or Elevate is called.
        /// </summary>
        protected Entity(World owner, Coord coord, float angle)
		{
			Owner  = owner;
			_coord = coord;
			Angle  = angle;
		}

		/// <summary>
		/// Sets nothing itself; every field keeps its default here.
		/// </summary>
		[LoadConstructor]
		protected Entity()
		{
		}
		
		[OnSaving]
		private void OnSaving()
		{
			// Runs the subclass hook so the saved Revision reflects the state being written.
			UpdateRevision();
		}

		protected abstract void UpdateRevision();
		
		protected void Move(Coord newCoord)
		{
			var oldCoord = _coord;
			_coord = newCoord;
			
			// Compares rounded x and y, so FullCoordChanged fires only when rounding puts the
			// entity on a new whole cell. For example, (2.4, 3.0) to (2.6, 3.0) rounds x from 2 to
			// 3 and fires, while (2.1, 3.0) to (2.4, 3.0) does not.
			if (FullCoordChanged != null)
			{
				if (Mathf.RoundToInt(oldCoord.x) != Mathf.RoundToInt(newCoord.x)
				    || Mathf.RoundToInt(oldCoord.y) != Mathf.RoundToInt(newCoord.y))
				{
					FullCoordChanged(this);
				}
			}

			// Fires on every Move, even when newCoord equals the old coord.
			if (CoordChanged != null)
			{
				CoordChanged(this);
			}
		}

		protected void Rotate(float newAngle)
		{
			// Brings the angle into [-2π, 2π] before the equality test; for example, 7.0 becomes
			// about 0.717. Values already in range, including negative ones, are kept as they are.
			while (newAngle > 2 * Mathf.PI)
			{
				newAngle -= 2 * Mathf.PI;
			}
			while (newAngle < -2 * Mathf.PI)
			{
				newAngle += 2 * Mathf.PI;
			}

			// Exact float comparison, so the event is skipped only for an identical value.
			if (Angle == newAngle)
			{
				return;
			}
			
			Angle = newAngle;
			AngleChanged?.Invoke(this);
		}
		
		protected void Elevate(float newElevation)
		{
			if (Elevation == newElevation)
			{
				return;
			}

			Elevation = newElevation;
			ElevationChanged?.Invoke(this);
		}
		
		public void Face(Facing direction)
		{
			if (_facingDirection == direction)
			{
				return;
			}
			_facingDirection = direction;
			FacingChanged?.Invoke(this);
		}

		protected void Face(Coord target)
		{
			// Compares the sums of x and y. For example, from (2, 2) a target at (3, 2) gives 5 >
			// 4 and faces Right. Equal sums fall through to Left.
			if (target.x + target.y > Coord.x + Coord.y)
			{
				Face(Facing.Right);
				return;
			}
			Face(Facing.Left);
		}

		public virtual void Destroy(bool redeploying)
		{
			Destroyed?.Invoke();
		}
		
		public virtual void Recycle()
		{
			
		}
	}
}
