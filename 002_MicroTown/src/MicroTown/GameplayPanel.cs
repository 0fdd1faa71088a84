/*
 * Hosts the in-game HUD. Opening this panel opens eight HUD sub-panels through PanelManager and
 * keeps them in a list, and closing it asks each of them to close. While it is open, it forwards
 * world initialization and option changes to every sub-panel. It also listens for objective
 * completion, which closes four report panels, pauses the game and opens the win screen.
 */
using System.Collections.Generic;
using QuickPanel;

namespace MicroTown
{
    public class GameplayPanel : Panel
    {
        /// <summary>
        /// Filled only between Opening and Closing, and null otherwise. GameplayInitialize and
        /// GameplayOptionsChanged must therefore be called while the panel is open, or they will
        /// throw.
        /// </summary>
        private List<HudPanel> _ourSubPanels;

        public override void Initialized()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        protected override void Opening()
        {
            _ourSubPanels = new List<HudPanel>()
            {
                PanelManager.Instance.OpenPanel<DockHudPanel>(),
                PanelManager.Instance.OpenPanel<OperationHudPanel>(),
                PanelManager.Instance.OpenPanel<ConstructionHudPanel>(),
                PanelManager.Instance.OpenPanel<InspectionHudPanel>(),
                PanelManager.Instance.OpenPanel<OverviewHudPanel>(),
                PanelManager.Instance.OpenPanel<GoalHudPanel>(),
                PanelManager.Instance.OpenPanel<TutorialHudPanel>(),
                PanelManager.Instance.OpenPanel<ObjectiveHudPanel>(),
            };

            // The null check comes first, so AnythingToReport is read only when a summary exists.
            if (WorldManager.Instance.UpgradeSummary != null && WorldManager.Instance.UpgradeSummary.AnythingToReport)
            {
                PanelManager.Instance.OpenPanel<UpgradeSummaryPanel>();
            }

            WorldManager.Instance.World.ObjectiveManager.OnCompletion += OnObjectiveCompletion;
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
            // Unsubscribing here stops a closed panel from pausing the game on completion. It also
            // stops a later reopen from adding a second handler.
            WorldManager.Instance.World.ObjectiveManager.OnCompletion -= OnObjectiveCompletion;
            
            foreach (var hudPanel in _ourSubPanels)
            {
                hudPanel.RequestClosing();
            }
            
            // Nulling the list marks the panel as closed; forwarding calls after this point throw.
            _ourSubPanels = null;
        }

        protected override void Closed()
        {
        }

        public void GameplayInitialize(World world)
        {
            foreach (var hudPanel in _ourSubPanels)
            {
                hudPanel.GameplayInitialize(world);
            }
        }
        
        public void GameplayOptionsChanged()
        {
            foreach (var hudPanel in _ourSubPanels)
            {
                hudPanel.GameplayOptionsChanged();
            }
        }

        /// <summary>
        /// The four panels are closed before the game is paused, so the win screen opens over the
        /// HUD without them.
        /// </summary>
        private void OnObjectiveCompletion()
        {
            PanelManager.Instance.ClosePanel<TechPanel>();
            PanelManager.Instance.ClosePanel<ItemDistributionPanel>();
            PanelManager.Instance.ClosePanel<UnitDistributionPanel>();
            PanelManager.Instance.ClosePanel<ItemReportPanel>();
                    
            Game.Instance.Pause();
            PanelManager.Instance.OpenPanel<WinPanel>();
        }
    }
}
