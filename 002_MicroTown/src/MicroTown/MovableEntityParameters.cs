/*
 * A shareable asset with the same movement values as MovableEntityDefinition, so several
 * definitions can point at one set.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/MovableEntityParameters")]
    public class MovableEntityParameters : ScriptableObject
    {
        public float maxMoveSpeed;
        public float acceleration;
        public float deceleration;
        /// <summary>
        /// Values saved under the old name "friction" still load into this field.
        /// </summary>
        [FormerlySerializedAs("friction")]
        public float movementFriction;
        public float rotationFriction;
        public MovableEntityDefinition.WallCollisionLogic wallCollisionLogic;
    }
}
