/*
 * Runs the construction HUD panel, with one tab per tab definition and a shared button area that
 * lists the entries of whichever tab is active. Tab positions match definition indices, so a tab's
 * TabIndex, the definition list and the buttons all use the same number. An _activeTabIndex of -1
 * means no tab is open. TabClicked opens, switches and closes tabs, and the cancel and select
 * methods go through it. A tab is shown only when at least one of its items meets its requirements
 * in the current world; this is rechecked on opening, on gameplay option changes and on tech
 * display changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MicroTown
{
    public class ConstructionHudPanel : HudPanel
    {
        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ConstructionTab tabTemplate;

        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ConstructionButtons buttons;

        /// <summary>
        /// Created once in Initialized and indexed in step with the definition tab list.
        /// </summary>
        private List<ConstructionTab> _constructionTabs;

        private int _activeTabIndex;

        public override void Initialized()
        {
            // create tabs
            _constructionTabs = tabTemplate.InstantiateMany(DefinitionManager.Instance.constructionEntryDefinitions.tabs.Count);

            // Each tab receives its position as its index, which TabClicked later compares with
            // _activeTabIndex.
            for (int i = 0; i < _constructionTabs.Count; i++)
            {
                _constructionTabs[i].Initialize(this, i);
            }

            // initialize buttons
            buttons.Initialize(this);
        }

        public override void ManagedUpdate(float deltaTime)
        {
            foreach (ConstructionTab constructionTab in _constructionTabs)
            {
                constructionTab.ManagedUpdate(deltaTime);
            }

            buttons.ManagedUpdate(deltaTime);
        }

        protected override void Opening()
        {
            // Opening starts with no tab active and the button area hidden.
            _activeTabIndex = -1;

            PrepareTabs();

            buttons.Hide();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
        }

        public override void GameplayInitialize(World world)
        {
            // Tab visibility depends on tech requirements, so a tech display change triggers a new
            // check.
            world.TechManager.TechDisplayChanged += OnTechsChanged;
        }

        public override void GameplayOptionsChanged()
        {
            // closing all entries
            buttons.Hide();

            // preparing tabs
            PrepareTabs();
        }

        private void OnTechsChanged()
        {
            // Unlike opening or an options change, this refreshes the button area instead of
            // hiding it, so an open tab stays open.
            PrepareTabs();
            buttons.Refresh();
        }

        private void PrepareTabs()
        {
            for (int i = 0; i < _constructionTabs.Count; i++)
            {
                ConstructionEntryDefinitions.TabEntry tabEntry = DefinitionManager.Instance.constructionEntryDefinitions.tabs[i];
                // A tab is visible if any item in any of its rows meets its requirements for the
                // current world; a tab with no such item is hidden.
                if (tabEntry.rows.Any(r => r.items.Any(e => e.RequirementsMet(WorldManager.Instance.World))))
                {
                    _constructionTabs[i].Show(false);
                }
                else
                {
                    _constructionTabs[i].Hide();
                }
            }
        }

        public void TabClicked(ConstructionTab tab)
        {
            // Every tab click first returns input to normal mode, leaving whatever input mode was
            // active.
            InputManager.Instance.SwitchToNormal();

            // if already active -> close tab
            if (_activeTabIndex == tab.TabIndex)
            {
                // Clicking the active tab closes it: with tab 2 open, clicking tab 2 deactivates
                // it, sets the index to -1 and hides the buttons.
                _constructionTabs[_activeTabIndex].Deactivated();

                _activeTabIndex = -1;

                buttons.Hide();
            }
            else
            {
                // deactivate prev tab
                if (_activeTabIndex != -1)
                {
                    // When switching tabs, the previous tab is deactivated before the buttons are
                    // shown for the new index.
                    _constructionTabs[_activeTabIndex].Deactivated();
                }

                // activate new tab
                _activeTabIndex = tab.TabIndex;

                // show entries
                buttons.Show(_activeTabIndex);

                // activate tab
                _constructionTabs[_activeTabIndex].Activated();
            }
        }

        public void CancelStuff()
        {
            if (_activeTabIndex != -1)
            {
                // Closes the open tab by clicking it again through TabClicked.
                TabClicked(_constructionTabs[_activeTabIndex]);
            }
        }

        public void SelectForBuildingDefinition(BuildingDefinition buildingDefinition)
        {
            (int tab, int row, int item)? index = GetBuildingIndex(buildingDefinition);
            if (index.HasValue)
            {
                // Switches only when the entry's tab is not already open, because clicking an open
                // tab would close it.
                if (_activeTabIndex != index.Value.tab)
                {
                    TabClicked(_constructionTabs[index.Value.tab]);
                }
            }
        }

        public void SelectForRoadDefinition(RoadDefinition roadDefinition)
        {
            (int tab, int row, int item)? index = GetRoadIndex(roadDefinition);
            if (index.HasValue)
            {
                if (_activeTabIndex != index.Value.tab)
                {
                    TabClicked(_constructionTabs[index.Value.tab]);
                }
            }
        }

        /// <summary>
        /// Searches tabs, rows and items in order and returns the first Building entry with this
        /// definition, or null when no entry lists it.
        /// </summary>
        private static (int tab, int row, int item)? GetBuildingIndex(BuildingDefinition buildingDefinition)
        {
            List<ConstructionEntryDefinitions.TabEntry> tabEntries = DefinitionManager.Instance.constructionEntryDefinitions.tabs;
            for (int i = 0; i < tabEntries.Count; i++)
            {
                ConstructionEntryDefinitions.TabEntry tabEntry = tabEntries[i];
                for (int j = 0; j < tabEntry.rows.Count; j++)
                {
                    ConstructionEntryDefinitions.RowEntry rowEntry = tabEntry.rows[j];
                    for (int k = 0; k < rowEntry.items.Count; k++)
                    {
                        ConstructionEntryDefinitions.ItemEntry itemEntry = rowEntry.items[k];
                        if (itemEntry.designation == ConstructionEntryDefinitions.Designation.Building && itemEntry.buildingDefinition == buildingDefinition)
                        {
                            return (i, j, k);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetBuildingIndex, but matching Road entries against the road definition.
        /// </summary>
        private static (int tab, int row, int item)? GetRoadIndex(RoadDefinition roadDefinition)
        {
            List<ConstructionEntryDefinitions.TabEntry> tabEntries = DefinitionManager.Instance.constructionEntryDefinitions.tabs;
            for (int i = 0; i < tabEntries.Count; i++)
            {
                ConstructionEntryDefinitions.TabEntry tabEntry = tabEntries[i];
                for (int j = 0; j < tabEntry.rows.Count; j++)
                {
                    ConstructionEntryDefinitions.RowEntry rowEntry = tabEntry.rows[j];
                    for (int k = 0; k < rowEntry.items.Count; k++)
                    {
                        ConstructionEntryDefinitions.ItemEntry itemEntry = rowEntry.items[k];
                        if (itemEntry.designation == ConstructionEntryDefinitions.Designation.Road && itemEntry.roadDefinition == roadDefinition)
                        {
                            return (i, j, k);
                        }
                    }
                }
            }

            return null;
        }
    }
}
