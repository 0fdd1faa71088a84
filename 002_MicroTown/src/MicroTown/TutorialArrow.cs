/*
 * Places and rotates a tutorial pointer over a target. Display shows the movable container at the
 * target's absolute canvas position plus the target's offset, then turns the inner container to
 * face the target's direction. Clear hides it.
 */
using System;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class TutorialArrow : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform movableContainer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform rotatableContainer;

        public void Initialize()
        {
        }

        public void Display(TutorialArrowTarget target)
        {
            movableContainer.Show();
            // Position is recomputed on each Display call, so calling it every frame follows a
            // target that moves.
            movableContainer.anchoredPosition
                = target.GetComponent<RectTransform>().GetAbsolutePositionOnCanvas() + target.offset;
            rotatableContainer.eulerAngles = new Vector3(0f, 0f, AngleFromArrowDirection(target.direction));
        }

        public void Clear()
        {
            movableContainer.Hide();
        }

        /// <summary>
        /// Returns a z rotation in degrees, with Down as 0, Up as 180, Left as 270 and Right as 90.
        /// None and any unlisted value throw, so every displayed target needs a real direction.
        /// </summary>
        private float AngleFromArrowDirection(TutorialArrowTarget.ArrowDirection targetDirection)
        {
            switch (targetDirection)
            {
                case TutorialArrowTarget.ArrowDirection.Down:
                    return 0f;
                case TutorialArrowTarget.ArrowDirection.Up:
                    return 180f;
                case TutorialArrowTarget.ArrowDirection.Left:
                    return 270f;
                case TutorialArrowTarget.ArrowDirection.Right:
                    return 90f;
                case TutorialArrowTarget.ArrowDirection.None:
                    throw new ArgumentOutOfRangeException(nameof(targetDirection), targetDirection, null);
                default:
                    throw new ArgumentOutOfRangeException(nameof(targetDirection), targetDirection, null);
            }
        }
    }
}
