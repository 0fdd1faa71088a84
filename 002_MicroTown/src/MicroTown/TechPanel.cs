/*
 * Shows the tech tree as a fixed grid of buttons and lets the player spend knowledge to unlock
 * technologies. TechPanel creates rows × columns TechButton copies once and places each tree entry
 * at index y * columns + x. It redraws the whole grid on opening, on every knowledge change and
 * after each click. Each TechButton recomputes its unlocked, unlockable and affordable state from
 * the world every frame while it is visible, picks a sprite and a cost colour from that state, and
 * builds its tooltip text on demand. Clicks go back to the owning panel, which unlocks the tech
 * and deducts the cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace MicroTown
{
    public class TechButton : MonoBehaviour
    {
        [ValidateNotNull, ChildGameObjectsOnly]
        public RectTransform container;

        [ValidateNotNull, ChildGameObjectsOnly]
        public ButtonSpriteSwapper buttonSpriteSwapper;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TMPro.TextMeshProUGUI captionText;

        [ValidateNotNull, ChildGameObjectsOnly]
        public TMPro.TextMeshProUGUI costText;

        /// <summary>
        /// Colour for a cost that can be paid now. unaffordableCostTextColor covers every other
        /// locked state, including techs whose prerequisites are missing, because Affordable
        /// requires Unlockable.
        /// </summary>
        public Color affordableCostTextColor;

        public Color unaffordableCostTextColor;

        [ValidateNotNull, ChildGameObjectsOnly]
        public Image iconImage;

        [ValidateNotNull]
        public CallbackTooltipProvider tooltip;


        [ValidateNotNull, ChildGameObjectsOnly]
        public TutorialArrowTarget tutorialArrowTarget;


        /// <summary>
        /// Panel that receives clicks. Initialize sets it once, before any click.
        /// </summary>
        private TechPanel _owner;

        public TechDefinition Definition { get; private set; }

        /// <summary>
        /// Each Display call refreshes these flags, and they are chained: Unlockable is false once
        /// Unlocked is true, and Affordable requires Unlockable.
        /// </summary>
        public bool Unlocked { get; private set; }

        public bool Unlockable { get; private set; }

        public bool Affordable { get; private set; }

        public TechTreeDefinition.Entry TechTreeEntry { get; private set; }

        public void Initialize(TechPanel owner)
        {
            _owner = owner;
            // Tooltip text is built when it is requested, so it reflects the flags from the latest
            // Display.
            tooltip.SetCallbacks(GetTooltipCaptionCallback, GetTooltipDescriptionCallback);
        }

        public void Display(TechTreeDefinition.Entry entry)
        {
            // Stored so the per-frame refresh and the tooltips can redraw the same tech without
            // the entry.
            Definition = entry.definition;

            container.Show();
            Display(entry.definition);
        }

        public void Clear()
        {
            container.Hide();
        }

        public void ManagedUpdate(float deltaTime)
        {
            // Cells without a tree entry stay hidden and skip the refresh. A cell that was never
            // given an entry has no Definition.
            if (!container.gameObject.activeSelf)
                return;
            Display(Definition);
        }

        [UsedImplicitly]
        public void Clicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            // The owner decides whether the click unlocks anything. This method only forwards the
            // button.
            _owner.TechButtonClicked(this);
        }

        private void Display([NotNull] TechDefinition definition)
        {
            Unlocked = WorldManager.Instance.World.TechManager.IsTechUnlocked(definition);
            Unlockable = !Unlocked && WorldManager.Instance.World.TechManager.IsTechUnlockable(definition);
            // Compares the integer knowledge amount with the value the cost table maps the tech's
            // knowledgeCost to. For example, 40 knowledge against a cost of 40 is affordable,
            // because the test is >=.
            Affordable = Unlockable && WorldManager.Instance.World.KnowledgeAmountInt
                         >= DefinitionManager.Instance.techCosts.GetCost(definition.knowledgeCost);

            // Looks up the entry by Definition, which equals the parameter in both callers.
            TechTreeEntry = DefinitionManager.Instance.techTreeDefinition.GetEntry(Definition);


            // Unlocked uses Highlighted. Unlockable and affordable uses Normal. Unlockable but too
            // costly uses Locked. Missing prerequisites use Dimmed.
            if (Unlocked)
                buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
            else
            {
                if (Unlockable)
                {
                    if (Affordable)
                        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
                    else
                        buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Locked);
                }
                else
                    buttonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Dimmed);
            }

            captionText.text = definition.displayName;
            iconImage.sprite = definition.sprite;

            if (Unlocked)
                costText.Hide();
            else
            {
                // The codex formatter expands the [C=knowledge] tag that sits in front of the
                // numeric cost.
                costText.Show(CodexManager.Instance.GetFormattedText("[C=knowledge] " +
                                                                     DefinitionManager.Instance.techCosts.GetCost(
                                                                         definition.knowledgeCost)));
                costText.color = Affordable ? affordableCostTextColor : unaffordableCostTextColor;
            }

            // Lets the tutorial arrow find this button by its tech.
            tutorialArrowTarget.TechDefinition = definition;
        }

        private string GetTooltipCaptionCallback()
        {
            // The caption is the codex link for the tech's designation, formatted when the tooltip
            // is requested.
            return CodexManager.Instance.GetFormattedText("[K=" + Definition.designation + "]");
        }

        private string GetTooltipDescriptionCallback()
        {
            var description = CodexManager.Instance.GetFormattedText(Definition);

            if (Unlocked)
            {
                description += Environment.NewLine + Environment.NewLine;
                description += Definition.unlockedFromStart
                    ? "This early technology was already discovered."
                    : "This technology is discovered.";
            }
            else
            {
                // Lists only the prerequisites that are still locked, one bullet line each.
                if (!Unlockable)
                {
                    description += Environment.NewLine + Environment.NewLine;
                    description += "This technology cannot be discovered yet. Previous technologies are needed:";
                    foreach (var techDefinition in Definition.prerequisiteTechs)
                    {
                        if (!WorldManager.Instance.World.TechManager.IsTechUnlocked(techDefinition))
                        {
                            description += Environment.NewLine;
                            description += CodexManager.Instance.GetFormattedText("* [K=" +
                                                                                  techDefinition.designation +
                                                                                  "]");
                        }
                    }
                }

                // Adds the cost line for every locked tech after any prerequisite list. A status
                // line follows only when the prerequisites are met.
                if (!Unlocked)
                {
                    description += Environment.NewLine + Environment.NewLine;
                    description += CodexManager.Instance.GetFormattedText("Cost: " +
                                                                          DefinitionManager.Instance.techCosts.GetCost(
                                                                              Definition.knowledgeCost) +
                                                                          " [C=knowledge$]");
                    if (Unlockable)
                    {
                        description += Environment.NewLine;
                        if (!Affordable)
                        {
                            description += "Cannot afford at this time.";
                        }
                        else
                        {
                            description += "This technology can be discovered.";
                        }
                    }
                }
            }

            return description;
        }
    }

    public class TechPanel : Panel, IInputActionReceiver, IGameplayInputBlockingPanel
    {
        [ValidateNotNull]
        public TechButton techButtonTemplate;

        /// <summary>
        /// One button per grid cell, in row-major order: cell (x, y) sits at index y * columns + x.
        /// </summary>
        private List<TechButton> _techButtons;

        public override void Initialized()
        {
            // Grid size comes from the tree definition; for example, 4 rows × 6 columns gives 24
            // buttons. Every entry's x and y must lie inside that grid for Show to index it.
            _techButtons =
                techButtonTemplate
                    .InstantiateMany(DefinitionManager.Instance.techTreeDefinition.rows *
                                     DefinitionManager.Instance.techTreeDefinition.columns).ToList();
            foreach (TechButton techButton in _techButtons)
            {
                techButton.Initialize(this);
            }
        }

        public override void ManagedUpdate(float deltaTime)
        {
            // Each visible button recomputes its state every frame.
            foreach (TechButton techButton in _techButtons)
            {
                techButton.ManagedUpdate(deltaTime);
            }
        }

        protected override void Opening()
        {
            // Rebuilds the grid on every opening, then listens for knowledge changes until Closing
            // unsubscribes.
            Show();
            WorldManager.Instance.World.KnowledgeChanged += OnKnowledgeChanged;
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
            WorldManager.Instance.World.KnowledgeChanged -= OnKnowledgeChanged;
        }

        protected override void Closed()
        {
            // Tells the operation HUD that this large panel closed. That HUD panel is expected to
            // be open.
            PanelManager.Instance.GetOpenPanel<OperationHudPanel>().LargePanelManuallyClosed();
        }

        public bool ProcessInput(Panel.InputAction input)
        {
            // Cancel closes the panel the same way as the close button and reports the input as
            // handled. Other inputs return false.
            if (input == Panel.InputAction.Cancel)
            {
                CloseClicked();
                return true;
            }

            return false;
        }

        private void Show()
        {
            // Hides every cell first, so cells without an entry stay hidden.
            foreach (TechButton tb in _techButtons)
                tb.Clear();

            TechTreeDefinition ttd = DefinitionManager.Instance.techTreeDefinition;
            for (int i = 0; i < ttd.entries.Count; i++)
            {
                TechTreeDefinition.Entry te = ttd.entries[i];
                // For example, x = 2 and y = 1 with 6 columns gives 1 * 6 + 2 = 8.
                int e = te.y * ttd.columns + te.x;
                _techButtons[e].Display(te);
            }
        }

        private void OnKnowledgeChanged()
        {
            Show();
        }

        public void TechButtonClicked(TechButton button)
        {
            // The flags come from the button's last refresh. A click on an unlocked, locked or
            // too-costly tech changes nothing but still redraws.
            if (button.Unlockable && button.Affordable)
            {
                // Unlocks first, then subtracts the same cost value that the affordability check
                // used.
                WorldManager.Instance.World.TechManager.UnlockTech(button.Definition);
                KnowledgeCost knowledgeCost = button.Definition.knowledgeCost;
                int actualCost = DefinitionManager.Instance.techCosts.GetCost(knowledgeCost);
                WorldManager.Instance.World.ReduceKnowledge(actualCost);
            }

            // Redraws so the new flags and costs appear at once.
            Show();
        }

        [UsedImplicitly]
        public void CloseClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            RequestClosing();
        }
    }
}
