/*
 * Describes how a movable entity moves: its top speed, acceleration, deceleration, movement and
 * rotation friction, and how it reacts on hitting a wall. Each value can be set on the definition
 * itself or taken from a shared MovableEntityParameters asset. The read-only properties return the
 * asset's value whenever an asset is assigned, so callers should read the properties rather than
 * the fields.
 */
using UnityEngine;

namespace MicroTown {
    public class MovableEntityDefinition : EntityDefinition {

        /// <summary>
        /// When this is set, all six local fields below are ignored, because every property reads
        /// from this asset instead.
        /// </summary>
        public MovableEntityParameters movableEntityParameters;
        public float maxMoveSpeed;
        public float acceleration;
        public float deceleration;
        public float movementFriction;
        public float rotationFriction;
        public WallCollisionLogic wallCollisionLogic;

        public enum WallCollisionLogic {
            Regular,
            Impact
        }

        /// <summary>
        /// Each property checks the shared asset first and uses the local field only when the asset
        /// is null.
        /// </summary>
        public float MaxMoveSpeed => movableEntityParameters != null ? movableEntityParameters.maxMoveSpeed : maxMoveSpeed;
        public float Acceleration => movableEntityParameters != null ? movableEntityParameters.acceleration : acceleration;
        public float Deceleration => movableEntityParameters != null ? movableEntityParameters.deceleration : deceleration;
        public float MovementFriction => movableEntityParameters != null ? movableEntityParameters.movementFriction : movementFriction;
        public float RotationFriction => movableEntityParameters != null ? movableEntityParameters.rotationFriction : rotationFriction;
        public WallCollisionLogic WallCollision => movableEntityParameters != null ? movableEntityParameters.wallCollisionLogic : wallCollisionLogic;
    }
}
