/*
 * Base for the scene objects that draw entities. It turns an entity's grid coordinate, elevation,
 * angle and facing into a transform, and turns its coordinate into a sorting value handed to
 * WorldObjectSorting. Subclasses set their owner, then call BaseInitialize, which loads the
 * sorting offset before the first RePosition and Sort; later changes call those two again.
 */
using JetBrains.Annotations;
using QuickCoord;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using ValidateNotNull = OdinExtraAttributes.ValidateNotNullAttribute;

namespace MicroTown
{
    public abstract class WorldObject : MonoBehaviour
    {
        public const int baseSpriteSize = 16;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Transform movableContainer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Transform rotatableContainer;

        [ValidateNotNull, ChildGameObjectsOnly]
        [FormerlySerializedAs("sortingGroup")]
        public WorldObjectSorting sorting;

        public abstract Entity Owner { get; }

        protected void BaseInitialize()
        {
            sorting.Initialize();

            RePosition();
            Sort();
        }

        [Pure]
        public static Vector3 CoordToPosition(Coord coord, float actualY)
        {
            return CoordToPosition(coord.x, coord.y, actualY);
        }

        [Pure]
        public static Coord PositionToCoord(float x, float y)
        {
            return new Coord(x, -y);
        }

        /// <summary>
        /// Keeps the object's current world Y and maps only X and Z from the coordinate.
        /// </summary>
        [Pure]
        public Vector3 CoordToPosition(Coord coord)
        {
            return CoordToPosition(coord.x, coord.y, transform.position.y);
        }

        [Pure]
        public Vector3 CoordToPosition(TileCoord coord)
        {
            return CoordToPosition(coord.x, coord.y, transform.position.y);
        }

        [Pure]
        public static Vector3 AngleToEulerAngles(float angle)
        {
            // Converts radians to degrees, negated around Z.
            return new Vector3(0f, 0f, -angle * Mathf.Rad2Deg);
        }

        [Pure]
        public static Vector3 FacingToLocalScale(Entity.Facing facing)
        {
            // Left keeps the sprite as drawn; Right mirrors it on X.
            switch(facing)
            {
                case Entity.Facing.Left:
                    return new Vector3(1f, 1f, 1f);
                case Entity.Facing.Right:
                    return new Vector3(-1f, 1f, 1f);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(facing), facing, null);
            }
        }

        [Pure]
        public static Vector3 CoordToPosition(float x, float y, float actualY)
        {
            // Grid to plane: X = (x + y) * 8 and Z = -(x - y) * 11. Example: (2, 1) gives X 24 and
            // Z -11.
            return new Vector3((x + y) * baseSpriteSize / 2f, actualY, -(x - y) * 11f);
        }

        [Pure]
        public static Vector3 AngleToPosition(float angle, float distance, float verticalMultiplier = 1f)
        {
            return new Vector3(Mathf.Cos(angle) * distance, -Mathf.Sin(angle) * distance * verticalMultiplier, 0f);
        }

        [Pure]
        public static Vector3 GetFlippedScale(bool facingLeft, bool vertical)
        {
            // Facing left mirrors X, or Y when vertical; otherwise the scale is identity.
            return facingLeft ? new Vector3(!vertical ? -1 : 1, vertical ? -1 : 1, 1) : new Vector3(1, 1, 1);
        }
        
        /// <summary>
        /// Elevation is added to Z after the grid mapping; angle and facing go on the inner
        /// rotatable container.
        /// </summary>
        protected void RePosition()
        {
            var position = CoordToPosition(Owner.Coord);
            position.z += Owner.Elevation;
            movableContainer.position = position;

            rotatableContainer.localEulerAngles = AngleToEulerAngles(Owner.Angle);
            rotatableContainer.localScale = FacingToLocalScale(Owner.FacingDirection);
        }

        [Pure, NotNull]
        protected static T BaseCreate<T>(T prefab) where T : WorldObject => Instantiate(prefab);

        /// <summary>
        /// Sorting uses the owner's coordinate; elevation is passed on, but SortingOrderFromCoord
        /// ignores it.
        /// </summary>
        protected void Sort()
        {
            sorting.SetSortingOrder(SortingOrderFromCoord(Owner.Coord, Owner.Elevation));
        }

        public static float SortingOrderFromCoord(Coord coord, float elevation)
        {
            // Example: coord (2, 1) gives (2 - 1) * 8 = 8.
            return (coord.x - coord.y) * baseSpriteSize / 2f;
        }
    }
}
