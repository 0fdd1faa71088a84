/*
 * Shows the HUD readout for the current selection: tile, building, road, props, items and units.
 * Inspect drives the whole update from a SelectedEntities value, showing each sub-display whose
 * part of the selection is non-null and clearing or hiding the rest. Props and items are grouped
 * by definition, and each group fills one pooled display with its first member and its count.
 * ManagedUpdate forwards per-frame updates to every sub-display and both pools, Opening resets
 * them all, and CancelInspection resets them and also hides the container. Initialized must run
 * first, because it creates the pools that the other methods use.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MicroTown
{
public class InspectionHudPanel : HudPanel
{
    [ValidateNotNull, ChildGameObjectsOnly]
    public RectTransform container;
    [ValidateNotNull, ChildGameObjectsOnly]
    public BuildingHudInspection buildingHudInspection;
    [ValidateNotNull, ChildGameObjectsOnly]
    public TileHudInspection tileHudInspection;
    [ValidateNotNull, ChildGameObjectsOnly]
    public RoadHudInspection roadHudInspection;
    [ValidateNotNull, ChildGameObjectsOnly]
    public PropHudInspection propHudInspectionTemplate;
    [ValidateNotNull, ChildGameObjectsOnly]
    public ItemHudInspection itemHudInspectionTemplate;
    [ValidateNotNull, ChildGameObjectsOnly]
    public UnitHudInspection villagerHudInspection;
    [ValidateNotNull, ChildGameObjectsOnly]
    public UnitHudInspection zombieHudInspection;

    private ElementPool<ConstructionButton> _constructionButtons;
    private ElementPool<ItemHudInspection> _itemHudInspections;
    private ElementPool<PropHudInspection> _propHudInspections;

    /// <summary>
    /// Sets up the fixed sub-displays once. The prop and item displays come from pools instead,
    /// because a selection can hold any number of distinct definitions.
    /// </summary>
    public override void Initialized()
    {
        buildingHudInspection.Initialize();
        tileHudInspection.Initialize();
        roadHudInspection.Initialize();
        villagerHudInspection.Initialize();
        zombieHudInspection.Initialize();
        // Pools start with four instances and grow on demand in Inspect.
        _itemHudInspections = new ElementPool<ItemHudInspection>(itemHudInspectionTemplate, 4);
        _propHudInspections = new ElementPool<PropHudInspection>(propHudInspectionTemplate, 4);
    }

    public override void ManagedUpdate(float deltaTime)
    {
        buildingHudInspection.ManagedUpdate(deltaTime);
        tileHudInspection.ManagedUpdate(deltaTime);
        roadHudInspection.ManagedUpdate(deltaTime);
        _propHudInspections.ManagedUpdate(deltaTime);
        _itemHudInspections.ManagedUpdate(deltaTime);
        villagerHudInspection.ManagedUpdate(deltaTime);
        zombieHudInspection.ManagedUpdate(deltaTime);
    }

    /// <summary>
    /// Resets every sub-display so a reopened panel starts empty. Unlike CancelInspection, it
    /// leaves the container's visibility as it is.
    /// </summary>
    protected override void Opening()
    {
        buildingHudInspection.Clear();
        tileHudInspection.Hide();
        roadHudInspection.Hide();
        _propHudInspections.Clear();
        _itemHudInspections.Clear();
        villagerHudInspection.Hide();
        zombieHudInspection.Hide();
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
    }

    public override void GameplayOptionsChanged()
    {
    }

    /// <summary>
    /// Each part of the selection is handled on its own, so a selection with only a tile and units
    /// still clears any building, road, prop and item output left from the previous call. The tile
    /// display is shown unconditionally.
    /// </summary>
    public void Inspect([NotNull] SelectionManager.SelectedEntities selection)
    {
        container.Show();

        tileHudInspection.Show(selection.tile);

        if (selection.building != null)
        {
            buildingHudInspection.Display(selection.building);
        }
        else
        {
            buildingHudInspection.Clear();
        }

        if (selection.road != null)
        {
            roadHudInspection.Show(selection.road);
        }
        else
        {
            roadHudInspection.Hide();
        }

        if (selection.props != null)
        {
            // The pool is cleared before refilling so that entries from an earlier, larger
            // selection do not stay on screen.
            _propHudInspections.Clear();

            // Each inner list shares one PropDefinition, and the display is given only its first
            // element plus the list's count, so every group must be non-empty.
            List<List<Prop>> groups = selection.props.GetDistinctGrouped(i => i.PropDefinition);
            for (int i = 0; i < groups.Count; i++)
            {
                // The pool grows only when it has no element at index i. For example, with four
                // pooled displays and six groups, GetObject runs for i = 4 and i = 5.
                if (_propHudInspections.Count <= i)
                {
                    _propHudInspections.GetObject();
                }

                _propHudInspections[i].Show(groups[i][0], groups[i].Count);
            }
        }
        else
        {
            _propHudInspections.Clear();
        }

        if (selection.items != null)
        {
            _itemHudInspections.Clear();

            // Same grouping as for props, keyed on ItemDefinition, so a selection of three
            // identical items and one other item yields two displays with counts 3 and 1.
            List<List<Item>> groups = selection.items.GetDistinctGrouped(i => i.ItemDefinition);
            for (int i = 0; i < groups.Count; i++)
            {
                if (_itemHudInspections.Count <= i)
                {
                    _itemHudInspections.GetObject();
                }

                _itemHudInspections[i].Show(groups[i][0], groups[i].Count);
            }
        }
        else
        {
            _itemHudInspections.Clear();
        }

        if (selection.units != null)
        {
            // Units are grouped by definition, and each group is routed by its first unit's
            // designation. The villager display gets the full view and the zombie display the
            // reduced one.
            var groups = selection.units.GetDistinctGrouped(i => i.UnitDefinition);
            // These flags record which unit displays the loop filled, so that only the unused ones
            // are hidden afterwards.
            bool villagerShow = false;
            bool zombieShow = false;
            foreach (List<Unit> units in groups)
            {
                switch (units[0].UnitDefinition.designation)
                {
                    case UnitDefinition.Designation.Villager:
                        villagerHudInspection.Show(units, full: true);
                        villagerShow = true;
                        break;

                    case UnitDefinition.Designation.Zombie:
                        zombieHudInspection.Show(units, full: false);
                        zombieShow = true;
                        break;

                    // A None or unknown designation throws. Inspect then stops midway, after the
                    // tile, building, road, prop and item displays have already been updated.
                    case UnitDefinition.Designation.None:
                        throw new ArgumentOutOfRangeException();

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (!villagerShow)
            {
                villagerHudInspection.Hide();
            }

            if (!zombieShow)
            {
                zombieHudInspection.Hide();
            }
        }
        else
        {
            villagerHudInspection.Hide();
            zombieHudInspection.Hide();
        }
    }

    /// <summary>
    /// When another Inspect is about to follow, the displays are left untouched for it to
    /// overwrite. Otherwise everything is reset and the container is hidden, which is the one place
    /// the container is hidden.
    /// </summary>
    public void CancelInspection(bool reinspectionPlanned)
    {
        if (reinspectionPlanned)
        {
            return;
        }

        buildingHudInspection.Clear();
        tileHudInspection.Hide();
        roadHudInspection.Hide();
        _itemHudInspections.Clear();
        _propHudInspections.Clear();
        villagerHudInspection.Hide();
        zombieHudInspection.Hide();
        container.Hide();
    }
}
}
