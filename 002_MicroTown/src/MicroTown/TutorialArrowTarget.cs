/*
 * Marks a UI element that the tutorial arrow can point at. Enabled targets register in the
 * tutorial HUD's static list and disabled ones leave it. The HUD matches them by designation and
 * by the optional building, tech and index set here.
 */
using System;
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    public class TutorialArrowTarget : MonoBehaviour
    {
        public enum Designation
        {
            None,
            ConstructionTabButton,
            ConstructionBuildButton,
            AuxiliaryBuildButton,
            OverviewSection,
            WorkerSlotButton,
            OperationButton,
            TechUnlockButton,
            Goals
        }

        public enum ArrowDirection
        {
            None,
            Down,
            Up,
            Left,
            Right
        }

        [ValidateNotDefault]
        public Designation designation;

        [ValidateNotDefault]
        public ArrowDirection direction;

        public Vector2 offset;

        public int defaultIndex;

        public BuildingDefinition BuildingDefinition { get; set; }

        public TechDefinition TechDefinition { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// The runtime index starts from defaultIndex, and the setter can overwrite it later.
        /// </summary>
        private void Awake()
        {
            Index = defaultIndex;
        }

        private void OnEnable()
        {
            TutorialHudPanel.AddTarget(this);
        }

        private void OnDisable()
        {
            TutorialHudPanel.RemoveTarget(this);
        }
    }
}
