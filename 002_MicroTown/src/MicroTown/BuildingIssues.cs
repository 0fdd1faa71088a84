/*
 * Periodically checks a building for problems: missing auxiliary buildings within range, no tree
 * near its operation point for tree-chopping steps, and no item chosen for storage. Checks run
 * only while the owner is Ready; in any other state every flag is cleared. The recheck timer is
 * saved with the object and starts at a random value, so buildings created together do not all
 * recheck on the same frame. SomethingChanged is raised only when one of the three issue flags
 * flips.
 */
using System;
using System.Collections.Generic;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class BuildingIssues
    {
        private const float recheckInterval = 5f;

        [Save]
        public event Action SomethingChanged;

        [Save]
        private Building _owner;
        [Save]
        private float _recheckTimer;

        [Save]
        public bool Any { get; private set; }

        [Save]
        public bool NoAuxiliaryInRange { get; private set; }
        [Save]
        public List<BuildingDefinition.Designation> MissingAuxiliaries { get; private set; }

        [Save]
        public bool NoPropInRange { get; private set; }

        [Save]
        public bool NoStorableItemSet { get; private set; }

        public BuildingIssues(Building owner)
        {
            _owner = owner;
            _recheckTimer = UnityEngine.Random.value * recheckInterval;
        }

        [LoadConstructor]
        private BuildingIssues() { }

        public void ManagedUpdate(float deltaTime)
        {
            // Adding the interval instead of resetting keeps the leftover time, so rechecks stay
            // five seconds apart on average. A very long frame still triggers only one recheck.
            _recheckTimer -= deltaTime;
            if (_recheckTimer <= 0)
            {
                _recheckTimer += recheckInterval;
                Recheck();
            }
        }

        private void Recheck()
        {
            var oldNoAux = NoAuxiliaryInRange;
            var oldNoProp = NoPropInRange;
            var oldNoStorableItem = NoStorableItemSet;
            
            if (_owner.CurrentState == BaseBuilding.State.Ready)
            {
                RecheckAuxiliaries();
                RecheckProps();
                RecheckStorageItem();

                Any = NoAuxiliaryInRange || NoStorableItemSet || NoPropInRange;
            }
            else
            {
                NoAuxiliaryInRange = false;
                MissingAuxiliaries = null;
                NoPropInRange = false;
                NoStorableItemSet = false;
                Any = false;
            }
            
            // A change in which auxiliaries are missing does not raise the event unless
            // NoAuxiliaryInRange flips too.
            if (oldNoAux != NoAuxiliaryInRange || oldNoProp != NoPropInRange || oldNoStorableItem != NoStorableItemSet)
                SomethingChanged?.Invoke();
        }

        private void RecheckAuxiliaries()
        {
            // Returns early when no auxiliaries are defined, leaving the previous flag values
            // untouched.
            if (_owner.BuildingDefinition.auxiliaryBuildings.Count == 0)
                return;
            
            NoAuxiliaryInRange = false;
            MissingAuxiliaries = null;
            foreach (var auxiliaryBuilding in _owner.BuildingDefinition.auxiliaryBuildings)
            {
                // Each required definition is searched for separately within
                // auxiliaryBuildingRange of the owner's tile. Every one that is not found is added
                // to MissingAuxiliaries by its designation.
                var found = _owner.Owner.Buildings.GetClosestEntityInHexTileRange(
                    _owner.Coord.ToTileCoord(),
                    _owner.BuildingDefinition.auxiliaryBuildingRange,
                    ab => ab.BuildingDefinition == auxiliaryBuilding.building);

                if (found == null)
                {
                    MissingAuxiliaries ??= new List<BuildingDefinition.Designation>();
                    MissingAuxiliaries.Add(auxiliaryBuilding.building.designation);
                }
            }

            // Example with two auxiliaries and one missing: AllNeeded reports an issue, but
            // AnyNeeded does not, since it needs all of them missing. Any other usage value
            // throws.
            switch (_owner.BuildingDefinition.auxiliaryUsage)
            {
                case AuxiliaryUsage.AllNeeded:
                    if (MissingAuxiliaries != null)
                        NoAuxiliaryInRange = true;
                    else
                        NoAuxiliaryInRange = false;
                    break;
                case AuxiliaryUsage.AnyNeeded:
                    if (MissingAuxiliaries != null && MissingAuxiliaries.Count == _owner.BuildingDefinition.auxiliaryBuildings.Count)
                        NoAuxiliaryInRange = true;
                    else
                        NoAuxiliaryInRange = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private void RecheckProps()
        {
            // Only ChopTree steps are checked. If there are several, the last one's result wins;
            // if there are none, NoPropInRange keeps its previous value.
            foreach (var step in _owner.BuildingDefinition.steps)
            {
                if (step.desiredOperation == BuildingDefinition.WorkerOperation.ChopTree)
                {
                    var props = _owner.Owner.Props;

                    // The search centres on the operation point, which is the owner's tile shifted
                    // by OperationOffset, rather than on the building itself.
                    var searchCoord = _owner.Coord.ToTileCoord() + _owner.OperationOffset;
                    var treeAtBuildingOperation = props.GetClosestEntityInHexTileRange(
                        searchCoord,
                        _owner.BuildingDefinition.operationMaxRange,
                        p => p.PropDefinition.tree
                    );
                    if (treeAtBuildingOperation == null)
                        NoPropInRange = true;
                    else
                        NoPropInRange = false;
                }
            }
        }

        private void RecheckStorageItem()
        {
            // For buildings without storage space, this flag is never changed here.
            if (_owner.BuildingDefinition.storageSpace == 0)
                return;

            if (_owner.StorableItem == null)
                NoStorableItemSet = true;
            else
                NoStorableItemSet = false;
        }
    }
}
