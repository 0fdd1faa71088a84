/*
 * Draws one happiness point indicator for a building. It is lit with the happy sprite when the
 * building's happiness covers that point and dimmed otherwise, and its tooltip is rebuilt on each
 * Display from the building definition's texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MicroTown
{
    public class BuildingHappinessIndicator : MonoBehaviour
    {
        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public RectTransform container;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public Image iconImage;

        public Sprite happySprite;
        public Sprite unhappySprite;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ManualTooltipProvider tooltipProvider;

        private BuildingHudInspection _owner;

        public void Initialize(BuildingHudInspection owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// amount is the point this indicator stands for. In combined mode a single indicator
        /// represents all points and is lit whenever happiness is above zero.
        /// </summary>
        public void Display(Building building, int amount, bool indicatorsCombined)
        {
            container.Show();

            bool eval;
            bool evalText;
            if (indicatorsCombined)
            {
                // In combined mode, only whether there is any happiness matters.
                eval = building.HappinessAmount > 0;
                evalText = eval;
            }
            else
            {
                // Example with happiness 2: the indicators for 1 and 2 are lit and the one for 3
                // is dimmed. Only the indicator for 2 gets the remaining-time line, because
                // evalText requires an exact match.
                eval = building.HappinessAmount >= amount;
                evalText = building.HappinessAmount == amount;
            }

            if (eval)
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
                iconImage.sprite = happySprite;
            }
            else
            {
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
                iconImage.sprite = unhappySprite;
            }

            // The plus sign is added to the caption's tag only for a lit point.
            string plusPrefix = eval ? "+" : "";

            string caption = "[C=happiness" + plusPrefix + "$] produced";

            string description = "";

            if (eval)
            {
                description += building.BuildingDefinition.happinessFilledPointText;

                // The remaining time is shown only for definitions with a positive happiness
                // duration, rounded to whole seconds by the "F0" format.
                if (building.BuildingDefinition.happinessDuration > 0 && evalText)
                {
                    description += Environment.NewLine + Environment.NewLine;
                    description += "This point is enough for " + building.HappinessTime.ToString("F0") + " more sec.";
                }
            }
            else
            {
                description += building.BuildingDefinition.happinessUnfilledPointText;
            }

            tooltipProvider.SetCustomTooltip(CodexManager.Instance.GetFormattedText(caption), CodexManager.Instance.GetFormattedText(description));
        }

        public void Clear()
        {
            container.Hide();
        }
    }
}
