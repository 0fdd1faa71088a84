using QuickCoord;
using QuickSaver;

namespace MicroTown
{
	/// <summary>
	/// Represents a being in the world with animation.
	/// </summary>
	[Saveable]
	public class AnimatingUnit : PathingUnit, IAnimatorSetupProvider
	{
		/// <summary>
		/// The currently playing animation.
		/// </summary>
		[Save]
		public QuickAnimator QuickAnimator { get; private set; }

		/// <inheritdoc />
		public AnimationSetup AnimationSetup => this.UnitDefinition.animationSetup;

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimatingUnit" /> class.
		/// </summary>
		/// <param name="owner">The world.</param>
		/// <param name="definition">The definition</param>
		/// <param name="coord">The coordinate.</param>
		protected AnimatingUnit(World owner, UnitDefinition definition, Coord coord)
			: base(owner, definition, coord)
		{
			// Setup is taken from the unit definition, the same one that AnimationSetup exposes.
			this.QuickAnimator = new QuickAnimator(definition.animationSetup, this);

			// Animator changes are passed on through SomethingChanged, so listeners on the unit
			// also see animation updates.
			this.QuickAnimator.SomethingChanged += this.OnSomethingInAnimatorChanged;
			this.QuickAnimator.EffectTriggered += this.OnEffectTriggeredInAnimator;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimatingUnit" /> class.
		/// Reserved for save-loading.
		/// </summary>
		[LoadConstructor]
		protected AnimatingUnit()
		{
		}

		/// <summary>
		/// Is called upon loading.
		/// </summary>
		[OnLoaded(LoadOrder.unit)]
		private void OnLoaded()
		{
		}

		/// <summary>
		/// Is called when the unit is updated.
		/// </summary>
		/// <param name="deltaTime">Time since last update.</param>
		protected new void ManagedUpdate(float deltaTime)
		{
			// Base update runs first, so the unit's own state is advanced before the animation
			// steps.
			base.ManagedUpdate(deltaTime);
			this.QuickAnimator.ManagedUpdate(deltaTime);
		}

		/// <summary>
		/// Switches the animation playing.
		/// </summary>
		/// <param name="newAnimation">The newly requested animation</param>
		protected void SwitchAnimation(string newAnimation)
		{
			this.QuickAnimator.SwitchAnimation(newAnimation);
		}

		/// <summary>
		/// Is called when the animation effects can be accessed.
		/// </summary>
		/// <param name="effectActuation">The effects.</param>
		protected virtual void OnEffectTriggeredInAnimator(AnimationStep.EffectActuation effectActuation)
		{
		}

		private void OnSomethingInAnimatorChanged() => this.InvokeSomethingChanged();
	}
}
