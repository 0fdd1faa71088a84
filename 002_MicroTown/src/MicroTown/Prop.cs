/*
 * A world entity such as a tree that picks a random sprite variant and advances through growth or
 * decay stages over time. It keeps a pooled world object for display. The owning collection calls
 * ManagedUpdate each tick, and a true result means decay has run out and the prop should be
 * removed. Stage changes and changes in usage raise SomethingChanged so listeners can refresh.
 * Used is a per-tick flag: callers set it with BeingUsed, and ManagedUpdate compares it with the
 * previous tick before clearing it.
 */
using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class Prop : Entity
    {
        private PropWorldObject _worldObject;

        #region Asset

        public override EntityDefinition Definition => PropDefinition;

        #endregion
        #region Access

        public Tile Tile => Owner.Tiles.GetFirstAt(Coord.ToTileCoord());

        public TileCoord TileCoord => Coord.ToTileCoord();

        #endregion
        #region Game state

        [SaveExternal] public PropDefinition PropDefinition { get; private set; }

        public event Action SomethingChanged;

        [Save] public int Variant { get; private set; }

        [Save] public bool Used { get; private set; }
        
        [Save, SavedBeforeAs("_stage")] public int Stage { get; private set; }

        [Save] private float _stageTimer;
        [Save] private bool _lastUsed;

        #endregion

        #region Life cycle

        public event Action EffectBurstTriggered;
        
        public Prop([NotNull] World owner, [NotNull] PropDefinition definition, Coord coord) : base(owner, coord, 0)
        {
            PropDefinition = definition;
            // Unity's integer Random.Range excludes the upper bound, so Variant falls in 0 to
            // variants-1, a valid index into variantSprites.
            Variant = UnityEngine.Random.Range(0, definition.variants);
            Initialize();
            
            Stage = 0;
        }

        [LoadConstructor]
        private Prop() {} // for savings only

        [OnLoaded(LoadOrder.prop)]
        private void OnLoaded()
        {
            // option making unsaveds non-cached gets twice when prop changes its geometry  
            if(!Owner.Props.Entities.Contains(this)) return;
            Initialize();
        }

        private void Initialize()
        {
            CreateWorldObject(PropDefinition.prefab);
        }
        
        #endregion
        #region Managed update

        public bool ManagedUpdate(float deltaTime)
        {
            // Growth always returns false, so only decay can request removal. Growth and decay
            // share Stage and _stageTimer.
            if (ProcessGrowth(deltaTime)) return true;
            if (ProcessDecay(deltaTime)) return true;

            // XOR is true only when usage differs from the last tick. SomethingChanged therefore
            // fires when a prop starts or stops being used, not on every tick it is in use.
            if (_lastUsed ^ Used) SomethingChanged?.Invoke();
            
            _lastUsed = Used;
            // Used must be set again through BeingUsed before the next update, or the prop counts
            // as no longer in use.
            Used = false;
            
            return false;
        }

        private bool ProcessGrowth(float deltaTime)
        {
            if(!PropDefinition.growSettings.grows) return false;

            // Growth stops at the last stage index, stages-1. With 3 stages, growth ends at Stage
            // 2, which is also the stage CanHarvest requires.
            if (Stage >= PropDefinition.growSettings.stages - 1) return false;
            
            _stageTimer += deltaTime;
            if (_stageTimer >= PropDefinition.growSettings.stageTime)
            {
                Stage += 1;
                // Subtracting instead of zeroing keeps leftover time. With stageTime 10 and the
                // timer at 10.4, 0.4 carries into the next stage. At most one stage advances per
                // call.
                _stageTimer -= PropDefinition.growSettings.stageTime;
                
                SomethingChanged?.Invoke();
            }

            return false;
        }
        
        private bool ProcessDecay(float deltaTime)
        {
            if(!PropDefinition.decaySettings.decays) return false;

            // Stage equal to stages means fully decayed. This check covers props already at that
            // stage, while the check below catches the step that reaches it.
            if (Stage >= PropDefinition.decaySettings.stages) return true;
            
            _stageTimer += deltaTime;
            if (_stageTimer >= PropDefinition.decaySettings.stageTime)
            {
                Stage += 1;
                _stageTimer -= PropDefinition.decaySettings.stageTime;

                if (Stage == PropDefinition.decaySettings.stages) return true;
            }

            return false;
        }
        
        #endregion

        #region Entity overrides

        public override void Destroy(bool redeploying)
        {
            base.Destroy(redeploying); 
            
            PoolManager.Instance.ReturnProp(_worldObject);
            _worldObject = null;
        }
        
        public override void Recycle()
        {
            base.Recycle();
            
            PoolManager.Instance.ReturnProp(_worldObject);
            _worldObject = null;
        }
        protected override void UpdateRevision()
        {
            Revision = 0;
        }

        #endregion
        #region Variant

        public bool CanHarvest()
        {
            return Stage == PropDefinition.growSettings.stages - 1;
        }

        public Sprite GetSprite()
        {
            return PropDefinition.variantSprites[Variant].sprites[Stage];
        }

        #endregion

        public void GrowFully()
        {
            Stage = PropDefinition.growSettings.stages - 1;
            _stageTimer = 0;
           
            SomethingChanged?.Invoke();
        }
        
        [CanBeNull]
        public EffectSetup GetEffect()
        {
            return PropDefinition.effectSetup;
        }

        public void TriggerEffectBurst()
        {
            EffectBurstTriggered?.Invoke();
        }

        public void BeingUsed()
        {
            Used = true;
        }

        private void CreateWorldObject(PropWorldObject prefab)
        {
            _worldObject = PoolManager.Instance.GetProp(prefab);
            
            // The pooled object is kept privately so Destroy and Recycle can return it to the
            // pool, and it is also exposed through the base WorldObject property.
            WorldObject = _worldObject;
            
            _worldObject.Initialize(this); // initialize after everything configured
        }
    }
}
