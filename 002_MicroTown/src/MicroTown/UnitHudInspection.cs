using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Component that displays unit information.
    /// </summary>
    public class UnitHudInspection : EntityHudInspection
    {
        private Unit _unit;
        
        /// <summary>
        /// Performs initializing setup.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The inspection starts hidden until Show is called with units.
            Hide();
        }

        /// <summary>
        /// An update function performed during the game's Update cycle.
        /// </summary>
        /// <param name="deltaTime">Simulation time passed since the last managed update call.</param>
        public void ManagedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// Gets the general tooltip caption text.
        /// </summary>
        protected override string GetGeneralTooltipCaption()
        {
            return CodexManager.Instance.GetFormattedText("[U=" + _unit.UnitDefinition.designation + "]");
        }

        /// <summary>
        /// Gets the general tooltip description text.
        /// </summary>
        protected override string GetGeneralTooltipDescription()
        {
            return CodexManager.Instance.GetFormattedText(_unit.UnitDefinition);
        }

        /// <summary>
        /// Displays the specified list of units.
        /// </summary>
        /// <param name="units">The list of units to display.</param>
        /// <param name="full">Should the detailed caption be displayed as well?</param>
        public void Show([NotNull] [ItemNotNull] IEnumerable<Unit> units, bool full)
        {
            // The first unit stands for the whole group in the icon, caption and tooltips, so the
            // collection must not be empty.
            _unit = units.First();
            var unitCount = units.Count();
            gameObject.SetActive(true);
            iconDisplay.Display(_unit.UnitDefinition);
            // The count is always appended since the collection is non-empty; a single unit shows
            // as " x 1".
            captionText.text = CodexManager.Instance.GetFormattedText("[U=" + _unit.UnitDefinition.designation + "]") + (unitCount > 0 ? " x " + unitCount : "");
            
            var description = "";
            if (full)
            {
                // List units one-by-one if there are few enough.
                if (unitCount <= 6)
                {
                    // With at most six units each unit's current command is listed, grouped by
                    // occupation.
                    foreach (var group in units.GetDistinctGrouped(u => u.CurrentOccupation))
                    {
                        foreach (var unit in group)
                            description += CodexManager.Instance.GetFormattedText("* " + unit.GetCurrentCommandString()) + System.Environment.NewLine;
                    }
                }
                // Sort by occupations.
                else
                {
                    // With more than six units only a count per occupation is shown, to keep the
                    // text short.
                    foreach (var (occupation, count) in units.CountDistinctFrom(u => u.CurrentOccupation, true))
                        description += $"* {count} x {UnitDefinition.OccupationToString(occupation, count > 1)}{System.Environment.NewLine}";
                }
            }

            descriptionText.text = description;
        }
        
        /// <summary>
        /// Hides the info.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
