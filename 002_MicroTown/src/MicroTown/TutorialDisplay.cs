using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace MicroTown
{
    /// <summary>
    /// Component that represents a tutorial definition.
    /// </summary>
    public class TutorialDisplay : MonoBehaviour, IPooledElement
    {
        /// <summary>
        /// Main container.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RectTransform container;

        /// <summary>
        /// Text display.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public TextMeshProUGUI text;

        /// <summary>
        /// Container for the continue button.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public RectTransform continueButtonContainer;

        /// <summary>
        /// The tutorial this goal represents.
        /// </summary>
        public TutorialDefinition Definition { get; private set; }

        private TutorialManager _tutorialManager;
        private bool _brief;

        /// <summary>
        /// Called when this element was just created.
        /// </summary>
        public void Created()
        {
        }

        /// <summary>
        /// Called when this element was just activated.
        /// </summary>
        public void Activated()
        {
        }

        /// <summary>
        /// Called when this element was just recycled.
        /// </summary>
        public void Recycled()
        {
        }

        /// <summary>
        /// An update function performed during the game's Update cycle.
        /// </summary>
        /// <param name="deltaTime">Simulation time passed since the last managed update call.</param>
        /// <returns>True should not update again.</returns>
        public bool ManagedUpdate(float deltaTime)
        {
            // Always returns false, so the pool keeps updating this element.
            return false;
        }

        /// <summary>
        /// Displays the specified tutorial.
        /// </summary>
        /// <param name="tutorialManager">The tutorial manager that manages this tutorial.</param>
        /// <param name="definition">The tutorial to display.</param>
        public void Display(TutorialManager tutorialManager, TutorialDefinition definition)
        {
            _tutorialManager = tutorialManager;
            Definition = definition;
            RefreshDisplay();
        }

        /// <summary>
        /// Refreshes the display.
        /// </summary>
        public void Refresh()
        {
            RefreshDisplay();
        }

        /// <summary>
        /// Clears the display.
        /// </summary>
        public void Clear()
        {
            Definition = null;
            _tutorialManager = null;
        }

        /// <summary>
        /// Refreshes the internal display.
        /// </summary>
        private void RefreshDisplay()
        {            
            // Refresh rebuilds from Definition, so Display must have set it; after Clear this
            // throws.
            text.text = CodexManager.Instance.GetFormattedText(Definition.description);

            // Only display the continue button if the tutorial has a manual completion condition to justify it.
            if (Definition.conditions.Any(c => c.condition == TutorialDefinition.ConditionEntry.Condition.ManualCompletion))
                UGUIExtensions.Show(continueButtonContainer);
            else
                UGUIExtensions.Hide(continueButtonContainer);
        }
        
        /// <summary>
        /// Called when the continue button is clicked.
        /// </summary>
        [UsedImplicitly]
        public void ContinueClicked()
        {
            // Continuing completes the manager's active manual step, not necessarily this
            // display's definition.
            _tutorialManager.CompleteActiveManualStep();
        }

        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        [UsedImplicitly]
        public void Clicked()
        {
        }
    }
}
