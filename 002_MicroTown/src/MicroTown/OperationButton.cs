/*
 * Holds the sprite swapper child that an operation button uses.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class OperationButton : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public ButtonSpriteSwapper spriteSwapper;
    }
}
