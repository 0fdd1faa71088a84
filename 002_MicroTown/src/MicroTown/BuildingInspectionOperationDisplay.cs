/*
 * Lays out the operation strip of the building inspection HUD: a row of input, progress and output
 * displays for the building's production steps, marking which steps are done or current.
 * Initialize creates fixed pools of 3 input, 6 progress and 2 output displays. Display groups the
 * definition's steps, where a step marked MergedWithPrevious joins the step before it. It then
 * walks the groups in order, giving each one the next free display of its kind plus a sibling
 * index, so the mixed kinds appear in step order. Finally it splits the leftover width among the
 * progress displays and hides unused pool entries; the strip is shown only for a ready building
 * whose definition asks for it.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
    public class BuildingInspectionOperationDisplay : MonoBehaviour
    {
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform operationContainer;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public BuildingInputOperationDisplay operationInputDisplayTemplate;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public BuildingProgressOperationDisplay operationProgressDisplayTemplate;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public BuildingOutputOperationDisplay operationOutputDisplayTemplate;

        /// <summary>
        /// Total width the strip may use; input and output widths and spacing are subtracted from
        /// it before progress widths are computed.
        /// </summary>
        [ValidatePositive]
        [FormerlySerializedAs("operationElementMaxWidth")]
        public float totalMaxWidth;

        [ValidatePositive]
        [FormerlySerializedAs("operationElementAssumedSpacing")]
        public float spacing;

        /// <summary>
        /// Width units a Full progress display gets, relative to a Short one, which counts as 1.
        /// </summary>
        [ValidatePositive]
        [FormerlySerializedAs("operationLongProgressRatio")]
        public float longProgressRatio;

        [ValidatePositive]
        [FormerlySerializedAs("maxShortOperationWidth")]
        public float maxShortProgressWidth;

        /// <summary>
        /// Upper limits per kind: the computed share never exceeds these, so a wide strip leaves
        /// space instead of stretching progress bars.
        /// </summary>
        [ValidatePositive]
        [ValidateGreaterThan(nameof(maxShortProgressWidth))]
        [FormerlySerializedAs("maxLongOperationWidth")]
        public float maxLongProgressWidth;

        private System.Collections.Generic.List<BuildingInputOperationDisplay> _operationInputDisplays;
        private System.Collections.Generic.List<BuildingProgressOperationDisplay> _operationProgressDisplays;
        private System.Collections.Generic.List<BuildingOutputOperationDisplay> _operationOutputDisplays;

        private Building _building;
        
        public void Initialize(BuildingHudInspection buildingHudInspection)
        {
            Clear();
            
            // Pool sizes are fixed: a building with more than 3 input, 6 progress or 2 output
            // groups would index past these lists in Display.
            _operationInputDisplays = operationInputDisplayTemplate.InstantiateMany(3, true);
            _operationProgressDisplays = operationProgressDisplayTemplate.InstantiateMany(6, true);
            _operationOutputDisplays = operationOutputDisplayTemplate.InstantiateMany(2, true);
            _groups = new System.Collections.Generic.List<StepGroup>();
        }

        public void ManagedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// One displayed operation: its first step decides the display kind, and any
        /// MergedWithPrevious steps right after it are appended.
        /// </summary>
        private class StepGroup
        {
            public readonly System.Collections.Generic.List<BuildingDefinition.StepEntry> steps = new System.Collections.Generic.List<BuildingDefinition.StepEntry>();
        }

        /// <summary>
        /// Reused across Display calls and cleared each time before the groups are rebuilt.
        /// </summary>
        System.Collections.Generic.List<StepGroup> _groups;
        
        public void Display(Building building)
        {
            _building = building;
            
            if (building.CurrentState == BaseBuilding.State.Ready && building.BuildingDefinition.displayOperationProgressInHud)
            {
                operationContainer.Show();
                
                _groups.Clear();
                // Example: steps A (AsInput), B (MergedWithPrevious) and C (AsOutput) give the
                // groups [A, B] and [C]; the inner loop advances i past each merged step so the
                // outer loop never starts a group with it.
                for (int i = 0; i < building.BuildingDefinition.steps.Count; i++)
                {
                    _groups.Add(new StepGroup());
                    _groups[_groups.Count - 1].steps.Add(building.BuildingDefinition.steps[i]);
                    for (int j = i + 1; j < building.BuildingDefinition.steps.Count; j++)
                    {
                        if (building.BuildingDefinition.steps[j].hudOperationDisplay != BuildingDefinition.StepHudOperationDisplay.MergedWithPrevious)
                        {
                            break;
                        }
                       
                        _groups[_groups.Count - 1].steps.Add(building.BuildingDefinition.steps[j]);
                        i++;
                    }
                }
                
                // Despite their names, these count the displays used so far per kind; each is the
                // index of the next free display and, afterwards, the point where clearing starts.
                var operationInputRemaining = 0;
                var operationProgressRemaining = 0;
                var operationOutputRemaining = 0;
                var operationCountDisplayed = 0;
            
                var currentStep = building.Step;
                // FindIndex yields -1 when the current step is in no group, so then no group
                // counts as completed or current.
                var currentStepGroupIndex = _groups.FindIndex(st => st.steps.Any(s => s.step == currentStep));

                for (var i = 0; i < _groups.Count; i++)
                {
                    var step = _groups[i].steps[0];
                    // Groups marked None take no display and no sibling slot.
                    if (step.hudOperationDisplay == BuildingDefinition.StepHudOperationDisplay.None)
                    {
                        continue;
                    }
                    
                    var completed = currentStepGroupIndex > i;
                    var current = currentStepGroupIndex == i;

                    switch (_groups[i].steps[0].hudOperationDisplay)
                    {
                        case BuildingDefinition.StepHudOperationDisplay.AsInput:
                            // A single-step group always shows its input item. A merged group
                            // shows an item only once completed, taking the step whose
                            // SelectedProductionItem condition matches the pending production
                            // item; if none matches, the item stays null. Before completion a
                            // merged group shows no item.
                            if (_groups[i].steps.Count == 1)
                            {
                                _operationInputDisplays[operationInputRemaining].Display(completed, current, step.neededInputItem, operationCountDisplayed);
                            }
                            else if (completed)
                            {
                                ItemDefinition item = null;
                                for (int j = 0; j < _groups[i].steps.Count; j++)
                                {
                                    if (_groups[i].steps[j].conditions.Any(c => c.condition == BuildingDefinition.Condition.SelectedProductionItem && c.conditionItem == _building.PendingProductionItem))
                                    {
                                        item = _groups[i].steps[j].neededInputItem;
                                        break;
                                    }
                                }
                                
                                _operationInputDisplays[operationInputRemaining].Display(completed, current, item, operationCountDisplayed);
                            }
                            else
                            {
                                _operationInputDisplays[operationInputRemaining].Display(false, current, null, operationCountDisplayed);
                            }
                            operationInputRemaining++;
                            break;
                        case BuildingDefinition.StepHudOperationDisplay.AsAutomaticProgressFull:
                        case BuildingDefinition.StepHudOperationDisplay.AsAutomaticProgressShort:
                        case BuildingDefinition.StepHudOperationDisplay.AsManualProgressFull:
                        case BuildingDefinition.StepHudOperationDisplay.AsManualProgressShort:
                            float? stepProgress = null;

                            // Only the current group gets a progress fraction; other groups pass
                            // null and the display relies on completed and current.
                            if (current)
                            {
                                float fullStepDuration = 0f;
                                float fullCurrentStepDuration = 0f;

                                bool isCurrent = false;
                                
                                // Sums the full durations of steps before the current one plus the
                                // elapsed part of the current step, over the total of all
                                // durations: steps of 4, current 6 at progress 0.5, then 2 give (4
                                // + 3) / (4 + 6 + 2) = 7/12, about 0.58.
                                for (int j = 0; j < _groups[i].steps.Count; j++)
                                {
                                    if (!isCurrent && _groups[i].steps[j].step == currentStep)
                                    {
                                        var actualStepDuration = building.GetCurrentStepDuration();
                                        
                                        // A zero live duration from the building falls back to the
                                        // duration stored on the step entry.
                                        if (actualStepDuration == 0)
                                        {
                                            actualStepDuration = _groups[i].steps[j].GetDuration();
                                        }
                                        
                                        var currentDuration = building.GetCurrentStepProgress() * actualStepDuration;

                                        fullStepDuration += currentDuration;
                                        fullCurrentStepDuration += actualStepDuration;

                                        isCurrent = true;
                                    }
                                    else
                                    {
                                        var duration = _groups[i].steps[j].GetDuration();

                                        fullCurrentStepDuration += duration;
                                        if (!isCurrent)
                                        {
                                            fullStepDuration += duration;
                                        }
                                    }
                                }
                                
                                stepProgress = fullStepDuration / fullCurrentStepDuration;
                            }
                            

                            _operationProgressDisplays[operationProgressRemaining].Display(building, step, completed, current, stepProgress, operationCountDisplayed);
                            operationProgressRemaining++;
                            break;
                        case BuildingDefinition.StepHudOperationDisplay.AsOutput:
                            // The output display accepts a null item and then shows its unknown
                            // placeholder.
                            var outputItem = building.GetProducedOutputItem(step);
                            _operationOutputDisplays[operationOutputRemaining].Display(completed, current, outputItem, operationCountDisplayed);
                            operationOutputRemaining++;
                            break;
                        // Reached only when the definition's first step is MergedWithPrevious;
                        // that group then takes a sibling index but no display.
                        case BuildingDefinition.StepHudOperationDisplay.MergedWithPrevious:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Counts every shown group across all kinds and serves as the sibling index
                    // for the next display.
                    operationCountDisplayed++;
                }
                
                if (operationProgressRemaining > 0)
                {
                    // Worked example: totalMaxWidth 300, one input and one output each 40 wide,
                    // two progress displays, spacing 5: 300 − 80 − 5 × 3 = 205 left for progress.
                    var rawMaxProgressWidth = totalMaxWidth;
                    for (var i = 0; i < operationInputRemaining; i++)
                    {
                        rawMaxProgressWidth -= _operationInputDisplays[i].container.sizeDelta.x;
                    }
                    for (var i = 0; i < operationOutputRemaining; i++)
                    {
                        rawMaxProgressWidth -= _operationOutputDisplays[i].container.sizeDelta.x;
                    }
                    // Spacing is counted between displays, so n displays have n − 1 gaps.
                    rawMaxProgressWidth -= spacing * (operationInputRemaining + operationOutputRemaining + operationProgressRemaining - 1);

                    // Sums width units from the step entry each progress display holds:
                    // longProgressRatio per Full and 1 per Short, so with a ratio of 2 and one of
                    // each there are 3 units.
                    var progressWidthUnits = 0f;
                    for (var i = 0; i < operationProgressRemaining; i++)
                    {
                        switch (_operationProgressDisplays[i].StepEntry.hudOperationDisplay)
                        {
                            case BuildingDefinition.StepHudOperationDisplay.AsAutomaticProgressFull:
                            case BuildingDefinition.StepHudOperationDisplay.AsManualProgressFull:
                                progressWidthUnits += longProgressRatio;
                                break;
                            case BuildingDefinition.StepHudOperationDisplay.AsAutomaticProgressShort:
                            case BuildingDefinition.StepHudOperationDisplay.AsManualProgressShort:
                                progressWidthUnits += 1f;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    
                    // Width of one unit, floored to a whole number; continuing the example,
                    // floor(205 / 3) = 68.
                    var adjustedMaxProgressWidth = Mathf.Floor(rawMaxProgressWidth / progressWidthUnits);

                    for (var i = 0; i < operationProgressRemaining; i++)
                    {
                        switch (_operationProgressDisplays[i].StepEntry.hudOperationDisplay)
                        {
                            case BuildingDefinition.StepHudOperationDisplay.AsAutomaticProgressShort:
                            case BuildingDefinition.StepHudOperationDisplay.AsManualProgressShort:
                                // A Short display gets one unit, capped by maxShortProgressWidth:
                                // min(maxShort, 68).
                                _operationProgressDisplays[i].container.sizeDelta = new Vector2(Mathf.Min(maxShortProgressWidth, adjustedMaxProgressWidth), _operationProgressDisplays[i].container.sizeDelta.y);
                                break;
                            case BuildingDefinition.StepHudOperationDisplay.AsAutomaticProgressFull:
                            case BuildingDefinition.StepHudOperationDisplay.AsManualProgressFull:
                                // A Full display gets ratio units, floored and capped:
                                // min(maxLong, floor(68 × 2)) = min(maxLong, 136).
                                _operationProgressDisplays[i].container.sizeDelta = new Vector2(Mathf.Min(maxLongProgressWidth, Mathf.Floor(adjustedMaxProgressWidth * longProgressRatio)), _operationProgressDisplays[i].container.sizeDelta.y);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }

                // Hides pool entries not used this time, so displays from an earlier building or
                // step don't remain visible.
                for (var i = operationInputRemaining; i < _operationInputDisplays.Count; i++)
                {
                    _operationInputDisplays[i].Clear();
                }
                for (var i = operationProgressRemaining; i < _operationProgressDisplays.Count; i++)
                {
                    _operationProgressDisplays[i].Clear();
                }
                for (var i = operationOutputRemaining; i < _operationOutputDisplays.Count; i++)
                {
                    _operationOutputDisplays[i].Clear();
                }
            }
            else
            {
                operationContainer.Hide();
            }
        }

        /// <summary>
        /// Hides this component's whole object, while the hidden branch of Display hides only
        /// operationContainer.
        /// </summary>
        public void Clear()
        {
            _building = null;
            
            gameObject.SetActive(false);
        }
    }
}
