/*
 * Abstract base for components that supply tooltip content, at most one per GameObject: subclasses
 * provide Caption and Description, and Show defaults to true unless a subclass overrides it.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    [DisallowMultipleComponent]
    public abstract class TooltipProvider : MonoBehaviour
    {
        public virtual bool Show { get; set; } = true;

        public abstract string Caption { get; }
        public abstract string Description { get; }
    }
}
