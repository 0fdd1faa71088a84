/*
 * A pooled UI card that shows one goal: its title, its list of conditions, and a claim prompt once
 * the goal is complete. Display stores the goal manager, the goal and the brief/completed flags.
 * RefreshDisplay rebuilds the colours, visibility and condition text from those flags. The tooltip
 * callbacks are bound once when the element is created, and they read the same stored state
 * lazily. Brief mode hides the header, turns off the condition link tooltips, and leaves
 * conditions that are already met out of the text.
 */
using System;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class GoalDisplay : MonoBehaviour, IPooledElement
    {
        #region Inspector variables

        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform container;

        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform headerContainer;
        
        [ValidateNotNull, ChildGameObjectsOnly]
        public Image headerImage;

        public Color defaultHeaderBackgroundColor;

        public Color completedHeaderBackgroundColor;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI titleText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform conditionContainer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform claimContainer;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI claimText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProUGUI conditionText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Image conditionImage;

        public Color defaultConditionBackgroundColor;

        public Color completedConditionBackgroundColor;

        [ValidateNotNull, ChildGameObjectsOnly]
        public CallbackTooltipProvider tooltipProvider;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TextMeshProLinkTooltipProvider conditionTooltipProvider;

        #endregion

        public GoalDefinition Goal { get; private set; }

        /// <summary>
        /// Set by Display and read by the refresh and tooltip code. Clear resets it to null.
        /// </summary>
        private GoalManager _goalManager;
        private bool _brief;
        private bool _completed;

        #region IPooledElement

        /// <summary>
        /// Bound once per pooled instance. The callbacks read Goal and _completed when the tooltip
        /// opens, so they stay valid as long as the card is displayed again.
        /// </summary>
        public void Created()
        {
            tooltipProvider.SetCallbacks(OnTooltipCaptionCallback, OnTooltipDescriptionCallback);
        }

        public void Activated()
        {
        }

        public void Recycled()
        {
        }

        public bool ManagedUpdate(float deltaTime)
        {
            return false;
        }

        #endregion

        public void Display(GoalManager goalManager, GoalDefinition goal, int index, bool brief, bool completed)
        {
            _goalManager = goalManager;
            Goal = goal;
            _brief = brief;
            _completed = completed;
            
            // The sibling index keeps the cards in goal order within the parent layout.
            container.SetSiblingIndex(index);

            if (_brief == false)
            {
                headerContainer.Show();
                titleText.text = CodexManager.Instance.GetFormattedText(Goal.title);
            }
            else
            {
                headerContainer.Hide();
            }

            // Link tooltips inside the condition text are turned on only in full mode.
            conditionTooltipProvider.Show = (_brief == false);
            
            RefreshDisplay();
        }

        /// <summary>
        /// Only the completion flag changes here. The goal, the manager and the brief mode stay as
        /// Display last set them.
        /// </summary>
        public void Refresh(bool completed)
        {
            _completed = completed;
            
            RefreshDisplay();
        }

        /// <summary>
        /// Dropping the references makes the description tooltip return an empty string instead of
        /// reading a goal that is no longer shown.
        /// </summary>
        public void Clear()
        {
            Goal = null;
            _goalManager = null;
        }

        private void RefreshDisplay()
        {
            // A completed goal swaps both background colours and replaces the condition list with
            // the claim prompt. The condition text is still rebuilt below.
            if (_completed)
            {
                headerImage.color = completedHeaderBackgroundColor;
                conditionImage.color = completedConditionBackgroundColor;
                conditionContainer.Hide();
                claimContainer.Show();
                claimText.text = CodexManager.Instance.GetFormattedText($"Claim {Goal.knowledgeAward} [C=knowledge]");
            }
            else
            {
                headerImage.color = defaultHeaderBackgroundColor;
                conditionImage.color = defaultConditionBackgroundColor;
                conditionContainer.Show();
                claimContainer.Hide();
            }
            
            // Conditions are joined with newlines, one line each. If brief mode skips every
            // condition, the text ends up empty.
            string conditionMarkup = "";

            foreach (GoalDefinition.ConditionEntry entry in Goal.entries)
            {
                // In brief mode a condition that is already met is left out, so only the
                // outstanding work is listed.
                if (_brief && _goalManager.IsGoalConditionComplete(entry))
                {
                    continue;
                }
                
                // A newline goes in only before the second and later entries, so the text has no
                // leading blank line.
                if (conditionMarkup != "")
                {
                    conditionMarkup += Environment.NewLine;
                }
        
                conditionMarkup += _goalManager.FormatGoalCondition(entry);
            }

            conditionText.text = CodexManager.Instance.GetFormattedText(conditionMarkup);
        }

        [UsedImplicitly]
        public void ClaimClicked()
        {
            // The claim goes through the world's current goal manager, not the stored
            // _goalManager.
            WorldManager.Instance.World.GoalManager.ClaimGoal(Goal);
        }

        [UsedImplicitly]
        public void Clicked()
        {
            // Debug shortcut: with debugging on and Left Alt held, a click completes the goal at
            // once.
            if (DebugManager.Instance.debugEnabled && Input.GetKey(KeyCode.LeftAlt))
            {
                _goalManager.__CompleteGoal(Goal);
            }
        }
        
        private string OnTooltipCaptionCallback()
        {
            if (_completed)
            {
                return "Completed goal";
            }

            return "Active goal";
        }

        private string OnTooltipDescriptionCallback()
        {
            // Goal is null after Clear, and the tooltip may still ask for text then.
            if (Goal == null)
            {
                return "";
            }

            string markup = Goal.title;

            markup += Environment.NewLine + Environment.NewLine;

            markup += Goal.description;
            
            // The placeholders $1 to $5 are replaced by the value of the condition entry at that
            // position. A description that uses $N therefore needs at least N entries. For
            // example, "Build $1 houses" with a first entry value of 5 reads "Build 5 houses".
            if (markup.Contains("$1"))
            {
                markup = markup.Replace("$1", Goal.entries[0].value.ToString());
            }
            
            if (markup.Contains("$2"))
            {
                markup = markup.Replace("$2", Goal.entries[1].value.ToString());
            }
            
            if (markup.Contains("$3"))
            {
                markup = markup.Replace("$3", Goal.entries[2].value.ToString());
            }
            
            if (markup.Contains("$4"))
            {
                markup = markup.Replace("$4", Goal.entries[3].value.ToString());
            }
            
            if (markup.Contains("$5"))
            {
                markup = markup.Replace("$5", Goal.entries[4].value.ToString());
            }

            markup += Environment.NewLine;
            
            // Every condition is listed here, brief mode or not, as a "* " bullet. Conditions that
            // are already met are wrapped in green colour tags.
            foreach (GoalDefinition.ConditionEntry entry in Goal.entries)
            {
                bool complete = _goalManager.IsGoalConditionComplete(entry);
                    
                markup += Environment.NewLine;
                
                markup += "* " + (complete ? "<color=green>" : "") + _goalManager.FormatGoalCondition(entry) + (complete ? "</color>" : "");
            }

            markup += Environment.NewLine + Environment.NewLine;

            // The closing line describes the knowledge award either as something to earn or as
            // something ready to claim.
            if (_completed == false)
            {
                markup += "Completing this goal awards " + Goal.knowledgeAward + " [C=knowledge$]";
            }
            else
            {
                markup += "This goal is complete and can be claimed for award of " + Goal.knowledgeAward +
                          " [C=knowledge$]";
            }

            return CodexManager.Instance.GetFormattedText(markup);
        }
    }
}
