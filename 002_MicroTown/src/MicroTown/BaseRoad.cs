using System;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// A wrapper-class for a Road. This exists so I don't have ton worry about if a Road is derelict or not because of how this game's code has been set up.
	/// </summary>
	[Saveable]
	public abstract class BaseRoad : TiledEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseRoad" /> class.
		/// </summary>
		/// <param name="owner">The world leader that owns this Road.</param>
		/// <param name="definition">The type of Road.</param>
		/// <param name="coord">The position.</param>
		/// <param name="state">The current state.</param>
		protected BaseRoad([NotNull] World owner, [NotNull] RoadDefinition definition, Coord coord, State state)
			: base(owner, coord, 0)
		{
			this.RoadDefinition = definition;
			// The world object is created before SwitchState, so StateSwitched overrides can
			// already use RoadWorldObject.
			this.Initialize();

			// invokes the StateSwitch function, then after its done the connections are updated.
			this.CurrentState = State.None;
			// Events are suppressed during construction because no one can be listening yet.
			this.SwitchState(state, false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseRoad" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		protected BaseRoad()
		{
		}

		/// <summary>
		/// The possible states of a <see cref="BaseRoad" />.
		/// </summary>
		public enum State
		{
			/// <summary>
			/// No state has been assigned yet.
			/// </summary>
			None = 100,

			/// <summary>
			/// The entity is ready for <see cref="Destroy" /> to be called.
			/// </summary>
			Destroying = 101,

			/// <summary>
			/// The entity has been destroyed.
			/// </summary>
			Destroyed = 102,

			/// <summary>
			/// The entity is being constructed.
			/// </summary>
			Constructing = 0,

			/// <summary>
			/// The entity is ready for use.
			/// </summary>
			Ready = 1,

			/// <summary>
			/// The entity is being deconstructed.
			/// </summary>
			Deconstructing = 2,
		}

		/// <summary>
		/// Called when data in this unit has been updated.
		/// </summary>
		public event Action SomethingChanged;

		/// <summary>
		/// Gets the <see cref="RoadWorldObject" />.
		/// </summary>
		public RoadWorldObject RoadWorldObject { get; private set; }

		/// <inheritdoc />
		public override EntityDefinition Definition => this.RoadDefinition;

		/// <summary>
		/// Gets the tile.
		/// </summary>
		public Tile Tile => this.Owner.Tiles.GetFirstAt(this.TileCoord, null);

		/// <summary>
		/// Gets the current <see cref="BaseRoad.RoadDefinition" />.
		/// </summary>
		[SaveExternal]
		public RoadDefinition RoadDefinition { get; private set; }

		/// <summary>
		/// Gets the current <see cref="BaseRoad.State" />.
		/// </summary>
		[Save]
		public State CurrentState { get; private set; }

		/// <summary>
		/// Gets the current build progress.
		/// </summary>
		[Save]
		[CanBeNull]
		public BuildProgress BuildProgress { get; private set; }

		/// <summary>
		/// Gets the <see cref="StateProgress" />.
		/// </summary>
		[Save, Obsolete]
		public float StateProgress { get; private set; }

		/// <summary>
		/// Creates the world object of this road.
		/// </summary>
		[OnLoaded]
		private void Initialize()
		{
			// Also runs after loading through OnLoaded, so a loaded road gets a fresh pooled
			// object.
			this.CreateWorldObject(this.RoadDefinition.prefab);
		}

#pragma warning disable CS0108
		/// <inheritdoc />
		public override void Destroy(bool redeploying)
#pragma warning restore CS0108
		{
			base.Destroy(redeploying);
			// Returned after the base destroy; the reference is not cleared here.
			PoolManager.Instance.ReturnRoad(this.RoadWorldObject);
		}

		#pragma warning disable SA1642
		/// <summary>
		/// Is called upon world manager.
		/// </summary>
		/// <param name="deltaTime">Time since last update.</param>
		public virtual void ManagedUpdate(float deltaTime)
		{
		}
		#pragma warning restore SA1642

		#pragma warning disable SA1642
		/// <inheritdoc />
		protected override void UpdateRevision() => this.Revision = this.RoadDefinition.revision;

		/// <summary>
		/// Is called when the entity is recycled.
		/// </summary>
		public override void Recycle()
		{
			base.Recycle();
			// Recycle returns the same pooled object as Destroy does.
			PoolManager.Instance.ReturnRoad(this.RoadWorldObject);
		}
		#pragma warning restore SA1642

		/// <summary>
		/// Is called when an entity is destroying.
		/// </summary>
		public void Destroying()
		{
			this.CurrentState = State.Destroying;
		}

		/// <summary>
		/// Starts the preparing process.
		/// </summary>
		public void StartBuildPreparation()
		{
			// Throws if BuildProgress is null; it is set only on entering Constructing or
			// Deconstructing.
			this.BuildProgress.ProcessPrepareTrigger();
			this.SomethingChanged?.Invoke();
		}

		/// <summary>
		/// Advances the current progress. Should be called each frame while any preparing is going on.
		/// </summary>
		/// <param name="deltaTime">The time taken since last update.</param>
		/// <returns>if the entity is ready to do building.</returns>
		public bool AdvancePreparationProgress(float deltaTime)
		{
			bool ready = this.BuildProgress.AdvancePreparation(deltaTime);
			this.SomethingChanged?.Invoke();
			return ready;
		}

		/// <summary>
		/// Called after a unit does the actual building.
		/// </summary>
		public void ProcessBuildMaterial()
		{
			this.BuildProgress.ProcessBuildTrigger();
			this.SomethingChanged?.Invoke();
		}

		/// <summary>
		/// Advances the current build progress. should be called each frame during construction or deconstruction.
		/// </summary>
		/// <param name="deltaTime">The time taken since last update.</param>
		/// <returns>If the build has been finished.</returns>
		public bool AdvanceBuildProgress(float deltaTime)
		{
			bool finished = this.BuildProgress.AdvanceBuild(deltaTime);
			this.SomethingChanged?.Invoke();
			return finished;
		}

		/// <summary>
		/// Creates the world object.
		/// </summary>
		/// <param name="prefab">Sets the prefab to get the object from. If this is null, a generic prefab will be used.</param>
		private void CreateWorldObject(RoadWorldObject prefab)
		{
			this.RoadWorldObject = PoolManager.Instance.GetRoad(prefab); // loads this object from the pool.
			this.WorldObject = this.RoadWorldObject;

			this.RoadWorldObject.Initialize((Road)this);
		}

		/// <summary>
		/// Switches this entity <see cref="State" />.
		/// </summary>
		/// <param name="newState">The <see cref="State" /> to switch too.</param>
		/// <param name="invokeEvent">if the associated event should be invoked, true by default.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="newState" /> cannot be switched to.</exception>
		protected void SwitchState(State newState, bool invokeEvent = true)
		{
			this.CurrentState = newState;
			switch (newState)
			{
				case State.Constructing:
					// A road with no construction cost uses a single material unit, so progress
					// always has at least one trigger. It gets no preparation phase.
					this.BuildProgress = new ConstructionBuildProgress(this.RoadDefinition.constructionCost != 0 ? this.RoadDefinition.constructionMaterials.Sum(cm => cm.Item2) : 1, DefinitionManager.Instance.globalValues.roadConstructionDuration, false, 0.0f);
					goto case State.Ready;

				case State.Deconstructing:
					// Deconstruction also checks constructionCost, not a separate deconstruction
					// cost, when falling back to one unit.
					this.BuildProgress = new DeconstructionBuildProgress(this.RoadDefinition.constructionCost != 0 ? this.RoadDefinition.deconstructionMaterials.Sum(cm => cm.Item2) : 1, DefinitionManager.Instance.globalValues.roadDeconstructionDuration);
					goto case State.Ready;

				case State.Ready:
					this.StateSwitched();
					if (invokeEvent)
					{
						this.SomethingChanged?.Invoke();
						this.StateChanged?.Invoke();
					}

					break;
				default:
					// The state has already been assigned before this throws.
					throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
			}
		}

		/// <summary>
		/// Is called when the <see cref="CurrentState" /> has been switched.
		/// </summary>
		protected virtual void StateSwitched()
		{
		}

		/// <summary>
		/// Invokes the something changed event.
		/// </summary>
		protected void InvokeSomethingChanged() => this.SomethingChanged?.Invoke();

		/// <summary>
		/// Called when the state is changed.
		/// </summary>
		[Save]
		public event Action StateChanged;
	}
}
