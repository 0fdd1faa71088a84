/*
 * Collection that owns the world's props and updates them each tick, removing those whose update
 * asks for removal. It creates new props with optional clearing of non-blocking props at the site.
 * It also counts props added as crafted, per designation. After loading, the saved counts are
 * brought in line with the current prop definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
    [Saveable]
    public class Props : MappedEntityCollection<Prop>
    {
        public enum ClearMode
        {
            DontClear,
            ClearNonblockingInTile,
            ClearNonblockingNearby,
        }

        public enum AdditionReason
        {
            Unspecified,
            Crafted,
        }

        [Save] private Dictionary<PropDefinition.Designation, int> _craftedProps;
        /// <summary>
        /// Both Tree and Evergreen must have definitions, because the dictionary holds a key only
        /// for each defined designation and both keys are read directly.
        /// </summary>
        public int CraftedTreeCount => _craftedProps[PropDefinition.Designation.Tree] + _craftedProps[PropDefinition.Designation.Evergreen];
        
        /// <summary>
        /// Reused each tick to collect props that need removal, so no new list is allocated per
        /// update. It is not saved.
        /// </summary>
        private readonly List<Prop> _propsForRemoval = new List<Prop>(64);

        #region Life cycle

        public Props(World owner) : base(owner)
        {
            _craftedProps = new Dictionary<PropDefinition.Designation, int>();
            
            foreach (var definition in DefinitionManager.Instance.propDefinitions.definitions)
            {
                _craftedProps.Add(definition.designation, 0);
            }
        }

        [LoadConstructor]
        private Props() {}
        
        [OnLoaded]
        private void OnLoaded()
        {
            // Adds a zero counter for any definition missing from the loaded save, then drops
            // counters whose designation no longer has a definition.
            foreach (var definition in DefinitionManager.Instance.propDefinitions.definitions)
            {
                if (!_craftedProps.ContainsKey(definition.designation))
                {
                    _craftedProps.Add(definition.designation, 0);
                }
            }

            // ToList copies the keys first, because removing from a Dictionary while enumerating
            // its Keys would throw.
            foreach (var designation in _craftedProps.Keys.ToList())
            {
                if (DefinitionManager.Instance.propDefinitions.definitions.All(d => d.designation != designation))
                {
                    _craftedProps.Remove(designation);
                }
            }
        }

        #endregion
        #region Processing

        public virtual void ManagedUpdate(float deltaTime)
        {
            // Removal is deferred until after the loop, so the Entities list is not changed while
            // it is being indexed up to the cached count.
            _propsForRemoval.Clear();
            
            var props = Entities;
            var count = props.Count;
            for (var i = 0; i < count; ++i)
            {
                if (props[i].ManagedUpdate(deltaTime))
                {
                    _propsForRemoval.Add(props[i]);
                }
            }
            
            for (var i = 0; i < _propsForRemoval.Count; ++i)
            {
                // Removal goes through RemoveProp, which unregisters the prop and then destroys
                // it.
                Owner.Props.RemoveProp(_propsForRemoval[i]);
            }
        }
        
        public void Recycle()
        {
            foreach (var prop in Entities)
            {
                prop.Recycle();
            }
        }
        
        #endregion
        #region Changes

        [NotNull] public Prop AddProp(
            [NotNull] PropDefinition definition, Coord coord,
            ClearMode clearMode = ClearMode.DontClear, AdditionReason reason = AdditionReason.Unspecified)
        {
            // Clearing runs before the new prop is created, so the new prop is never removed by
            // its own placement.
            switch (clearMode)
            {
                case ClearMode.DontClear:
                    break;
                case ClearMode.ClearNonblockingInTile:
                    ClearInconsequentialAt(coord.ToTileCoord());
                    break;
                case ClearMode.ClearNonblockingNearby:
                    // Nearby mode clears non-blocking props within 0.3 of the exact coordinate
                    // instead of across the whole tile.
                    ClearInconsequentialAt(coord, 0.3f);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(clearMode), clearMode, null);
            }

            var prop = new Prop(Owner, definition, coord);
            AddEntity(prop);

            switch (reason)
            {
                case AdditionReason.Unspecified:
                    break;
                case AdditionReason.Crafted:
                    // Counted under the new prop's designation. A designation absent from the
                    // dictionary would throw here.
                    _craftedProps[prop.PropDefinition.designation] += 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
            }

            return prop;
        }

        public void RemoveProp([NotNull] Prop prop)
        {
            RemoveEntity(prop);

            prop.Destroy(false);
        }
        
        public void ClearAllAt(TileCoord coord)
        {
            // Matches are copied with ToList before removal, because RemoveProp changes the
            // collection being queried. A null result means there is nothing to clear.
            var propsAt = GetAllAt(coord)?.ToList();

            if (propsAt != null)
            {
                foreach (var prop in propsAt)
                {
                    RemoveProp(prop);
                }
            }
        }
        
        public void ClearInconsequentialAt(TileCoord coord)
        {
            // Only props whose definition does not block construction are removed. Blocking props
            // stay in place.
            var propsAt = GetAllAt(coord, p => !p.PropDefinition.blocksConstruction)?.ToList();

            if (propsAt != null)
            {
                foreach (var prop in propsAt)
                {
                    RemoveProp(prop);
                }
            }
        }
        
        public void ClearInconsequentialAt(Coord coord, float range)
        {
            var propsInRadius = GetEntitiesInRange(coord, range, p => !p.PropDefinition.blocksConstruction)?.ToList();

            if (propsInRadius != null)
            {
                foreach (var prop in propsInRadius)
                {
                    RemoveProp(prop);
                }
            }
        }
        
        #endregion
    }
}
