/*
 * Gives a unit health that loses one point per hit while the unit is live. Destroying the unit
 * leaves a corpse item behind.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = System.Random;

namespace MicroTown
{
    [Saveable]
    public abstract class LiveUnit : BaseUnit
    {
        [Save] public Vitals Vitals { get; private set; }

        protected LiveUnit([NotNull] World owner, [NotNull] UnitDefinition definition, Coord coord) : base(owner, definition, coord)
        {
            Vitals = new Vitals(UnitDefinition.baseHealth);
        }

        [LoadConstructor]
        protected LiveUnit()
        {
        }

        [OnLoaded(LoadOrder.unit)]
        private void Initialize()
        {
            // After loading, the saved vitals are synced with the definition's current baseHealth.
            Vitals.__Sync(UnitDefinition.baseHealth);
        }

        public override void Destroy(bool redeploying)
        {
            // The corpse is created at the unit's coordinate and facing before the base class
            // tears the unit down.
            Owner.Items.AddItem(UnitDefinition.corpseItem, Coord, Items.AdditionReason.Unspecified).Face(FacingDirection);
            base.Destroy(redeploying);
        }

        public void Damage()
        {
            if (CurrentState != State.Live)
            {
                return;
            }

            Vitals.Damage(1);
            // The unit starts dying once health is zero or below.
            if (Vitals.Health <= 0)
            {
                StartDying();
            }
        }
    }
}
