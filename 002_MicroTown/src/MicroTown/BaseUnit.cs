using System;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// Represents a being in the world.
	/// </summary>
	[Saveable]
	public abstract class BaseUnit : Entity
	{
		/// <summary>
		/// Represents the actual game object.
		/// </summary>
		protected UnitWorldObject worldObject;

		/// <summary>
		/// The timer until switching states.
		/// </summary>
		[Save]
		private float _stateTimer;

		/// <summary>
		/// The possible states of a <see cref="BaseUnit" />.
		/// </summary>
		public enum State
		{
			/// <summary>
			/// The entity is currently alive & well.
			/// </summary>
			Live = 0,

			/// <summary>
			/// The entity is currently undergoing its death.
			/// </summary>
			Dying = 1,

			/// <summary>
			/// The entity has been destroyed.
			/// </summary>
			Destroyed = 100,
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseUnit" /> class.
		/// </summary>
		/// <param name="owner">The owner of this unit.</param>
		/// <param name="definition">The type of unit.</param>
		/// <param name="coord">The position.</param>
		protected BaseUnit([NotNull] World owner, [NotNull] UnitDefinition definition, Coord coord)
			: base(owner, coord, 0)
		{
			this.UnitDefinition = definition;
			// Events are subscribed only here; the load constructor subscribes nothing.
			this.CurrentState = State.Live;

			this.CoordChanged += this.OnSomethingInBaseChanged;
			this.AngleChanged += this.OnSomethingInBaseChanged;
			this.FacingChanged += this.OnSomethingInBaseChanged;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseUnit" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		protected BaseUnit()
		{
		}

		/// <summary>
		/// Called when data in this unit has been updated.
		/// </summary>
		public event Action SomethingChanged;

		/// <summary>
		/// Called when the state is changed.
		/// </summary>
		[Save]
		public event Action<Unit> StateChanged;

		/// <inheritdoc />
		public override EntityDefinition Definition => this.UnitDefinition;

		/// <summary>
		/// Gets the current <see cref="UnitDefinition" />.
		/// </summary>
		[SaveExternal]
		public UnitDefinition UnitDefinition { get; private set; }

		/// <summary>
		/// Gets the current <see cref="State" />.
		/// </summary>
		[Save]
		public State CurrentState { get; private set; }

		/// <summary>
		/// Is called when the entity is updated.
		/// </summary>
		/// <param name="deltaTime">The time since last update.</param>
		public void ManagedUpdate(float deltaTime)
		{
			switch (this.CurrentState)
			{
				case State.Dying:
					// Counts down from the definition's deathTime, which StartDying sets.
					this._stateTimer -= deltaTime;

					if (this._stateTimer <= 0f)
					{
						// Removal happens through the world's unit collection rather than by
						// calling Destroy directly.
						this.Owner.Units.RemoveUnit((Unit)this);
					}

					break;

				case State.Destroyed:
				default:
					// Updating a destroyed unit is treated as an error.
					throw new ArgumentOutOfRangeException();
				case State.Live:
					break;
			}
		}

		/// <inheritdoc />
		#pragma warning disable CS0108
		public override void Destroy(bool redeploying)
		#pragma warning restore CS0108
		{
			// The state is set before the base destroy, so anything it triggers already sees
			// Destroyed.
			this.CurrentState = State.Destroyed;

			base.Destroy(redeploying);
		}

		/// <inheritdoc />
		protected override void UpdateRevision() => this.Revision = 0;

		/// <summary>
		/// Is called upon something in base, or pathing unit changed.
		/// </summary>
		/// <param name="entity">The causing entity.</param>
		private void OnSomethingInBaseChanged(Entity entity) => this.SomethingChanged?.Invoke();

		/// <summary>
		/// Invokes the something changed event.
		/// </summary>
		protected void InvokeSomethingChanged() => this.SomethingChanged?.Invoke();

		/// <summary>
		/// Starts the dying process.
		/// </summary>
		protected void StartDying()
		{
			// The timer is set after the switch, so StateSwitched and StateChanged handlers still
			// see the old timer value.
			this.SwitchState(State.Dying);
			this._stateTimer = this.UnitDefinition.deathTime;
		}

		/// <summary>
		/// Is called when the <see cref="CurrentState" /> has been switched.
		/// </summary>
		protected virtual void StateSwitched()
		{
		}

		/// <summary>
		/// Switches the current state.
		/// </summary>
		/// <param name="newState">The new state to put this unit in.</param>
		private void SwitchState(State newState)
		{
			this.CurrentState = newState;
			this.StateSwitched();
			// The cast assumes every concrete BaseUnit is a Unit.
			this.StateChanged?.Invoke((Unit)this);
		}
	}
}
