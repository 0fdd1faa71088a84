/*
 * Lets the player view and adjust profession settings. Initialization creates one profession
 * display per configured entry. Each display redraws every frame and on opening. Cancel or the
 * close button closes the panel and notifies the operation HUD.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
    public class UnitDistributionPanel : Panel, IInputActionReceiver, IGameplayInputBlockingPanel
    {
        /// <summary>
        /// Professions the displays can show and change. The display's switches throw for any value
        /// they do not list.
        /// </summary>
        public enum Profession
        {
            [UsedImplicitly]
            Carrier,

            [UsedImplicitly]
            Builder
        }

        [ValidateNotNull, ChildGameObjectsOnly]
        public UnitDistributionProfessionDisplay displayTemplate;

        /// <summary>
        /// Display i is bound to entry i, so this order sets the order on screen.
        /// </summary>
        [ValidateAllEnumValuesExceptDefaultUsed("profession")]
        public List<ProfessionEntry> professions;

        private List<UnitDistributionProfessionDisplay> _displays;

        public override void Initialized()
        {
            var pp = WorldManager.Instance.World.TaskManager.ProfessionProportions;

            _displays = displayTemplate.InstantiateMany(professions.Count);
            for (int i = 0; i < professions.Count; i++)
            {
                _displays[i].Initialize(this, professions[i]);
            }
        }

        public override void ManagedUpdate(float deltaTime)
        {
            Display(deltaTime);
        }

        protected override void Opening()
        {
            Display(0f);
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }


        protected override void Closed()
        {
            // Expects the operation HUD panel to be open when this panel closes.
            PanelManager.Instance.GetOpenPanel<OperationHudPanel>().LargePanelManuallyClosed();
        }

        public bool ProcessInput(InputAction input)
        {
            // Cancel acts like the close button and consumes the input.
            if (input == InputAction.Cancel)
            {
                CloseClicked();
                return true;
            }

            return false;
        }

        private void Display(float deltaTime)
        {
            foreach (UnitDistributionProfessionDisplay display in _displays)
            {
                display.Display();
            }
        }

        [Serializable]
        public class ProfessionEntry
        {
            /// <summary>
            /// Chooses which proportions field the display reads and changes.
            /// </summary>
            public Profession profession;

            [ValidateNotEmpty]
            public string displayName;

            [ValidateNotEmpty]
            public string ratioLabel;

            [ValidateNotEmpty, ValidateCodexText, TextArea]
            public string tooltipDescription;
        }


        [UsedImplicitly]
        public void CloseClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);
            RequestClosing();
        }
    }
}
