/*
 * Shows a building's issue icons in the inspection HUD: the panel appears only when the building
 * reports any issue, and each icon is toggled by its own flag. For missing auxiliary buildings it
 * also builds tooltip text that depends on the definition's auxiliary usage and lists each missing
 * auxiliary once.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class BuildingIssueDisplay : MonoBehaviour
    {
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform container;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform noAuxiliaryIssueContainer;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public ManualTooltipProvider noAuxiliaryIssueTooltip;

        [ValidateNotEmpty]
        [SerializeField, TextArea]
        public string noAuxiliaryIssueCaption;

        [ValidateNotEmpty]
        [SerializeField, TextArea]
        public string noAnyAuxiliaryIssueDescription;

        [ValidateNotEmpty]
        [SerializeField, TextArea]
        public string noAllAuxiliaryIssueDescription;

        [ValidateNotEmpty]
        [SerializeField, TextArea]
        public string noSomeAuxiliaryIssueDescription;

        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform noPropIssueContainer;
        
        [ValidateNotNull]
        [ChildGameObjectsOnly]
        public RectTransform noStorageItemIssueContainer;

        public void Initialize()
        {
        }
        
        public void Display([NotNull] Building building)
        {
            container.Toggle(building.Issues.Any);

            if (building.Issues.Any)
            {
                noAuxiliaryIssueContainer.Toggle(building.Issues.NoAuxiliaryInRange);
                if (building.Issues.NoAuxiliaryInRange)
                {
                    var caption = noAuxiliaryIssueCaption;
                    string description;
                    // AnyNeeded uses the "any" text; AllNeeded with fewer missing than required
                    // uses the "some" text; AllNeeded with all of them missing, or any other
                    // usage, uses the "all" text. For example, 3 required and 1 missing picks
                    // "some".
                    if (building.BuildingDefinition.auxiliaryUsage == AuxiliaryUsage.AnyNeeded)
                    {
                        description = noAnyAuxiliaryIssueDescription;
                    }
                    else if (building.BuildingDefinition.auxiliaryUsage == AuxiliaryUsage.AllNeeded && building.Issues.MissingAuxiliaries.Count < building.BuildingDefinition.auxiliaryBuildings.Count)
                    {
                        description = noSomeAuxiliaryIssueDescription;
                    }
                    else
                    {
                        description = noAllAuxiliaryIssueDescription;
                    }

                    // Appends one tagged line per distinct auxiliary and keeps the first
                    // occurrence, so the missing list [X, Y, X] adds lines for X and Y only.
                    for (var i = 0; i < building.Issues.MissingAuxiliaries.Count; i++)
                    {
                        var auxiliaryBuilding = building.Issues.MissingAuxiliaries[i];
                        // Only add if not a duplicate.
                        var duplicate = false;
                        for (var j = 0; j < i; j++)
                        {
                            if (building.Issues.MissingAuxiliaries[j] == auxiliaryBuilding)
                            {
                                duplicate = true;
                                break;
                            }
                        }
                        
                        if (!duplicate)
                        {
                            description += System.Environment.NewLine + "* [B=" + auxiliaryBuilding + "]";
                        }
                    }
                    
                    // The tooltip is refreshed only while this issue applies; otherwise the icon
                    // is hidden and its previous text stays set.
                    noAuxiliaryIssueTooltip.SetCustomTooltip(caption, description);
                }

                noPropIssueContainer.Toggle(building.Issues.NoPropInRange);
                
                noStorageItemIssueContainer.Toggle(building.Issues.NoStorableItemSet);
            }
        }
    }
}
