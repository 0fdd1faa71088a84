/*
 * Keeps all items in a tile-mapped collection. For each item designation it also keeps a live list
 * of items and running counts of items crafted and consumed. AddItem and RemoveItem keep the map,
 * the lists and the counters in step and raise an event for each change. After loading, the
 * designation keys are matched to the current item definitions, and any entity missing from its
 * designation list is added back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using QuickSaver;
using UnityEngine;
using QuickCoord;
using Sirenix.OdinInspector;

namespace MicroTown
{
    [Saveable]
    public class Items : MappedEntityCollection<Item>
    {
        /// <summary>
        /// There is one entry per defined item type. The count properties below index it directly,
        /// so a designation missing from the definitions throws KeyNotFoundException.
        /// </summary>
        [Save] private Dictionary<ItemDefinition.Designation, List<Item>> _cachedItems;
        [Save] private Dictionary<ItemDefinition.Designation, int> _craftedItems;
        [Save] private Dictionary<ItemDefinition.Designation, int> _consumedItems;

        public int PlankCount => _cachedItems[ItemDefinition.Designation.Plank].Count;
        public int StoneCount => _cachedItems[ItemDefinition.Designation.Stone].Count;
        public int BrickCount => _cachedItems[ItemDefinition.Designation.Brick].Count;
        public int ToolCount => _cachedItems[ItemDefinition.Designation.Tool].Count;
        public int ClothingCount => _cachedItems[ItemDefinition.Designation.Clothing].Count;
        /// <summary>
        /// The weapon count is swords plus bows.
        /// </summary>
        public int WeaponCount => _cachedItems[ItemDefinition.Designation.Sword].Count + _cachedItems[ItemDefinition.Designation.Bow].Count;
        
        [Save] public event Action<Item> ItemAdded;
        [Save] public event Action<Item> ItemBeingDestroyed;

        public Items(World owner) : base(owner)
        {
            _cachedItems = new Dictionary<ItemDefinition.Designation, List<Item>>();
            _craftedItems = new Dictionary<ItemDefinition.Designation, int>();
            _consumedItems = new Dictionary<ItemDefinition.Designation, int>();
            
            foreach (var definition in DefinitionManager.Instance.itemDefinitions.definitions)
            {
                // Every current definition gets an empty list and zero counters, so later lookups
                // find a key.
                _cachedItems.Add(definition.designation, new List<Item>());
                _craftedItems.Add(definition.designation, 0);
                _consumedItems.Add(definition.designation, 0);
            }
        }
        
        [LoadConstructor]
        private Items()
        {
        }

        [OnLoaded]
        private void OnLoaded()
        {
            foreach (var definition in DefinitionManager.Instance.itemDefinitions.definitions)
            {
                // Designations added to the definitions since the save start empty with zero
                // counts. Only _cachedItems is checked, which assumes all three dictionaries share
                // the same keys.
                if (!_cachedItems.ContainsKey(definition.designation))
                {
                    _cachedItems.Add(definition.designation, new List<Item>());
                    _craftedItems.Add(definition.designation, 0);
                    _consumedItems.Add(definition.designation, 0);
                }
            }

            // ToList copies the keys so entries can be removed inside the loop. Designations that
            // are no longer defined are dropped from all three dictionaries.
            foreach (var typeDesignation in _cachedItems.Keys.ToList())
            {
                if (DefinitionManager.Instance.itemDefinitions.definitions.All(d => d.designation != typeDesignation))
                {
                    _cachedItems.Remove(typeDesignation);
                    _craftedItems.Remove(typeDesignation);
                    _consumedItems.Remove(typeDesignation);
                }
            }
            
            FixAfterLoad();
        }

        private void FixAfterLoad()
        {
            foreach (var item in Entities)
            {
                // The Contains check keeps an item that is already listed from being added twice.
                if (!_cachedItems[item.ItemDefinition.designation].Contains(item))
                {
                    _cachedItems[item.ItemDefinition.designation].Add(item);
                }
            }
        }

        public virtual void ManagedUpdate(float deltaTime)
        {
            var entities = Entities;
            // Count is read on every pass, so items added during the loop are also updated in this
            // tick.
            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].ManagedUpdate(deltaTime);
            }
        }

        public void Recycle()
        {
            foreach (var item in Entities)
            {
                item.Recycle();
            }
        }

        [NotNull]
        public Item AddItem([NotNull] ItemDefinition definition, Coord coord, AdditionReason reason = AdditionReason.Unspecified)
        {
            var newItem = new Item(Owner, definition, coord);
            // AddEntity puts the item into the tile map before it is added to its designation
            // list.
            AddEntity(newItem);
            _cachedItems[newItem.ItemDefinition.designation].Add(newItem);
            switch (reason)
            {
                case AdditionReason.Unspecified:
                {
                    break;
                }
                case AdditionReason.Crafted:
                {
                    // Only crafted additions count toward GetCraftedCount.
                    _craftedItems[newItem.ItemDefinition.designation]++;
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
                }
            }
            ItemAdded?.Invoke(newItem);
            return newItem;
        }

        public void RemoveItem([NotNull] Item item, RemovalReason reason)
        {
            // The item leaves its designation list and the tile map first. Then ItemBeingDestroyed
            // fires, and only after that is the item destroyed. Listeners therefore see an item
            // that is out of the collection but not yet in the Destroyed state.
            _cachedItems[item.ItemDefinition.designation].Remove(item);
            RemoveEntity(item);
            switch (reason)
            {
                case RemovalReason.Unspecified:
                {
                    break;
                }
                case RemovalReason.Consumed:
                {
                    _consumedItems[item.ItemDefinition.designation]++;
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
                }
            }
            ItemBeingDestroyed?.Invoke(item);
            item.Destroy(false);
        }

        [Pure, NotNull, ItemNotNull]
        public ReadOnlyCollection<Item> GetAllDesignated([NotNull] ItemDefinition definition)
        {
            // Returns a read-only wrapper over the live list, so it reflects later additions and
            // removals.
            return _cachedItems[definition.designation].AsReadOnly();
        }

        [Pure]
        public int GetCraftedCount([NotNull] ItemDefinition item)
        {
            return _craftedItems[item.designation];
        }

        [Pure]
        public int GetConsumedCount([NotNull] ItemDefinition item)
        {
            return _consumedItems[item.designation];
        }
        
        [Pure]
        public Dictionary<ItemDefinition.Designation, int> GetAllCounts()
        {
            // Builds a new dictionary, which is a snapshot of the current item count per
            // designation.
            return _cachedItems.ToDictionary(d => d.Key, d => d.Value.Count);
        }

        public enum AdditionReason
        {
            Unspecified, Crafted
        }

        public enum RemovalReason
        {
            Unspecified, Consumed
        }
    }
}
