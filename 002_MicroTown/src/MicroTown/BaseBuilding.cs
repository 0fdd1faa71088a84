using System;
using System.Linq;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// A wrapper-class for a building. This exists so I don't have ton worry about if a building is derelict or not because of how this game's code has been set up.
	/// </summary>
	[Saveable]
	public abstract class BaseBuilding : TiledEntity
	{
		/// <summary>
		/// SavedBeforeAs keeps saves that stored this flag under its older name loadable.
		/// </summary>
		[Save, SavedBeforeAs("_updatedOnce")]
		private bool _connectionsUpdated;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseBuilding" /> class.
		/// </summary>
		/// <param name="owner">The world leader that owns this building.</param>
		/// <param name="definition">The type of building.</param>
		/// <param name="coord">The position.</param>
		/// <param name="state">The current state.</param>
		protected BaseBuilding([NotNull] World owner, [NotNull] BuildingDefinition definition, Coord coord, State state)
			: base(owner, coord, 0)
		{
			this.BuildingDefinition = definition;
			// The cast assumes every concrete BaseBuilding is a Building.
			this.Issues = new BuildingIssues((Building)this);
			this.Issues.SomethingChanged += this.OnSomethingInIssuesChanged;

			// invokes the StateSwitch function, then after its done the connections are updated.
			this.CurrentState = State.None;
			// Events are suppressed because listeners cannot have subscribed yet during
			// construction.
			this.SwitchState(state, false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseBuilding" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		protected BaseBuilding()
		{
		}

		/// <summary>
		/// The possible states of a <see cref="BaseBuilding" />.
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
		/// Gets the issues this building has.
		/// </summary>
		[Save]
		public BuildingIssues Issues { get; private set; }

		/// <inheritdoc />
		public override EntityDefinition Definition => this.BuildingDefinition;

		/// <summary>
		/// Gets the current <see cref="BaseBuilding.BuildingDefinition" />.
		/// </summary>
		[SaveExternal]
		public BuildingDefinition BuildingDefinition { get; private set; }

		/// <summary>
		/// Gets the current <see cref="BaseBuilding.State" />.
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
		/// Gets a value indicating whether is connected above & to the right.
		/// </summary>
		[Save]
		public bool UpRightConnected { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is connected to the right.
		/// </summary>
		[Save]
		public bool RightConnected { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is connected below & to the right.
		/// </summary>
		[Save]
		public bool DownRightConnected { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is connected below & to the left.
		/// </summary>
		[Save]
		public bool DownLeftConnected { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is connected to the left.
		/// </summary>
		[Save]
		public bool LeftConnected { get; private set; }

		/// <summary>
		/// Gets a value indicating whether is connected above & to the left.
		/// </summary>
		[Save]
		public bool UpLeftConnected { get; private set; }

		/// <summary>
		/// Gets the tile.
		/// </summary>
		public Tile Tile => this.Owner.Tiles.GetFirstAt(this.TileCoord, null);

		/// <summary>
		/// Destroys the entity.
		/// <param name="redeploying">If the entity is being destoryed because its being redeployed. For example, rotated in an editor.</param>
		/// </summary>
		public override void Destroy(bool redeploying)
		{
			// Cleared so that a building reused after destruction relinks to its neighbours on its
			// next update.
			this._connectionsUpdated = false;
			base.Destroy(redeploying);
			this.CurrentState = State.Destroyed;
		}

		#pragma warning disable SA1642
		/// <summary>
		/// Is called upon world manager.
		/// </summary>
		/// <param name="deltaTime">Time since last update.</param>
		public virtual void ManagedUpdate(float deltaTime)
		{
			// Connections are built on the first update as well as on state switches, which covers
			// loaded buildings whose neighbours exist only once loading has finished.
			if (!this._connectionsUpdated)
			{
				this._connectionsUpdated = true;
				this.UpdateConnections(true);
			}

			this.Issues.ManagedUpdate(deltaTime);
		}
		#pragma warning restore SA1642

		/// <inheritdoc />
		protected override void UpdateRevision() => this.Revision = this.BuildingDefinition.revision;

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
		/// Switches this entity <see cref="State" />.
		/// </summary>
		/// <param name="newState">The <see cref="State" /> to switch too.</param>
		/// <param name="invokeEvent">if the associated event should be invoked, true by default.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="newState" /> cannot be switched to.</exception>
		protected void SwitchState(State newState, bool invokeEvent = true)
		{
			State oldState = this.CurrentState;
			this.CurrentState = newState;
			switch (newState)
			{
				case State.Constructing:
					// The total material amount sets how many build triggers the progress expects.
					this.BuildProgress = new ConstructionBuildProgress(
						this.BuildingDefinition.constructionMaterials.Sum(cm => cm.Item2),
						DefinitionManager.Instance.globalValues.buildingConstructionDuration,
						true,
						DefinitionManager.Instance.globalValues.buildingConstructionPreparationDuration);
					// Falls through to the shared Ready handling, so all three states run
					// StateSwitched and relink their neighbours.
					goto case State.Ready;

				case State.Deconstructing:
					// Deconstruction has no preparation phase, unlike construction.
					this.BuildProgress = new DeconstructionBuildProgress(
						this.BuildingDefinition.deconstructionMaterials.Sum(cm => cm.Item2),
						DefinitionManager.Instance.globalValues.buildingDeconstructionDuration);
					goto case State.Ready;

				case State.Ready:
					this.StateSwitched(oldState);

					// update connections.
					this.UpdateConnections(true);
					if (invokeEvent)
					{
						this.SomethingChanged?.Invoke();
						this.StateChanged?.Invoke((Building)this);
					}

					break;
				default:
					// None, Destroying and Destroyed cannot be entered this way; the state has
					// already been assigned before this throws.
					throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
			}
		}

		/// <summary>
		/// Is called when the <see cref="CurrentState" /> has been switched.
		/// </summary>
		/// <param name="oldState">The state before the switch.</param>
		protected abstract void StateSwitched(State oldState);

		/// <summary>
		/// Invokes the something changed event.
		/// </summary>
		protected void InvokeSomethingChanged() => this.SomethingChanged?.Invoke();

		/// <summary>
		/// Is called upon something in issues changed.
		/// </summary>
		private void OnSomethingInIssuesChanged() => this.InvokeSomethingChanged();

		/// <summary>
		/// Called when the state is changed.
		/// </summary>
		[Save]
		public event Action<Building> StateChanged;

		/// <summary>
		/// Updates if this building is connected to another building in any direction.
		/// </summary>
		/// <param name="updateNeighbours">Should other buildings have their connections updates.</param>
		private void UpdateConnections(bool updateNeighbours)
		{
			// The diagonals are worked out first, because the horizontal links depend on them.
			this.UpRightConnected = this.UpdateConnection(Direction.UpRight, updateNeighbours);
			this.DownRightConnected = this.UpdateConnection(Direction.DownRight, updateNeighbours);
			this.DownLeftConnected = this.UpdateConnection(Direction.DownLeft, updateNeighbours);
			this.UpLeftConnected = this.UpdateConnection(Direction.UpLeft, updateNeighbours);

			// Right also counts as connected when neither right diagonal is. So a building with no
			// neighbours is connected left and right, while one with only an up-right neighbour is
			// not connected on the right.
			this.RightConnected = this.UpdateConnection(Direction.Right, updateNeighbours) ||
			                      (!this.UpRightConnected && !this.DownRightConnected);
			this.LeftConnected = this.UpdateConnection(Direction.Left, updateNeighbours) ||
			                     (!this.UpLeftConnected && !this.DownLeftConnected);

			this.SomethingChanged?.Invoke();
		}

		/// <summary>
		/// Gets if this building is connected to another building in a direction.
		/// </summary>
		/// <param name="direction">The direction from this tile to check.</param>
		/// <param name="updateNeighbour">Should the neighbour update their connections? This is probably only necessary for when an instance is made new.</param>
		/// <returns>If this building is connected in a direction.</returns>
		private bool UpdateConnection(Direction direction, bool updateNeighbour)
		{
			Building relativeBuilding = this.Owner.Buildings.GetFirstAt(this.TileCoord.Shift(direction), null);
			if (updateNeighbour && relativeBuilding != null)
			{
				// Neighbours are updated with false, so the relinking stops after one ring and
				// never recurses back.
				relativeBuilding.UpdateConnections(false);
			}

			// Only ready neighbours of the same designation connect; buildings still being
			// constructed or deconstructed do not.
			return relativeBuilding != null && relativeBuilding.CurrentState == State.Ready &&
			       relativeBuilding.BuildingDefinition.designation == this.BuildingDefinition.designation;
		}
	}
}
