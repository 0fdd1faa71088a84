/*
 * Base for commands that move a unit along a path, turning the current pathfinding phase into an
 * animation name. A command starts in Searching, and callers move it on with Following and
 * Arrived, each of which refreshes the cached name. Subclasses choose only which idle and walk
 * animations to use. Both the phase and the cached name are marked for saving.
 */
namespace MicroTown {
    using System;
    using QuickSaver;
    
    public abstract class CommandWithPathfinding : Command {
        [Save]
        private PathfindingState _state;

        [Save]
        private string _animationName;

        /// <summary>
        /// Fills the cache on first read; after that only Following and Arrived recompute it, so a
        /// subclass whose animation choice changes later shows the old name until the phase
        /// changes.
        /// </summary>
        public sealed override string AnimationName {
            get {
                return this._animationName ?? (this._animationName = this.GetAnimationName());
            }
        }
        
        protected virtual BaseIdleAnimation IdleAnimation {
            get {
                return BaseIdleAnimation.Idling;
            }
        }
        
        protected abstract BaseWalkAnimation WalkAnimation {
            get;
        }
        
        /// <summary>
        /// IdlingWithMelee is numbered 2 so the armed idle values match the armed walk values
        /// below; no idle member has the value 1.
        /// </summary>
        public enum BaseIdleAnimation {
            Idling,
            IdlingWithMelee = 2,
            IdlingWithRanged
        }
        
        public enum BaseWalkAnimation {
            Walking,
            Carrying,
            WalkingWithMelee = 2,
            WalkingWithRanged
        }
        
        /// <summary>
        /// Nothing in this class returns a command to Searching once it has moved on.
        /// </summary>
        private enum PathfindingState {
            Searching,
            Following,
            Arrived
        }
        
        /// <summary>
        /// Every new command starts in Searching, which maps to the idle animation.
        /// </summary>
        protected CommandWithPathfinding(bool newCommand = true) {
            this._state = PathfindingState.Searching;
        }
        
        [LoadConstructor]
        private CommandWithPathfinding() {
        }
        
        /// <summary>
        /// A repeat call in the same phase returns early and leaves the cached name untouched.
        /// </summary>
        public void Following() {
            if (_state == PathfindingState.Following) {
                return;
            }

            this._state = PathfindingState.Following;
            this._animationName = this.GetAnimationName();
        }
        
        public void Arrived() {
            if (_state == PathfindingState.Arrived) {
                return;
            }

            this._state = PathfindingState.Arrived;
            this._animationName = this.GetAnimationName();
        }
        
        /// <summary>
        /// Searching and Arrived both map to the idle animation, and Following maps to the walk
        /// animation; for example, a carrying command in Following yields "Carrying". An enum value
        /// outside these cases throws.
        /// </summary>
        private string GetAnimationName() {
            switch (this._state) {
                case PathfindingState.Searching:
                case PathfindingState.Arrived:
                    switch (this.IdleAnimation) {
                        case BaseIdleAnimation.Idling:
                            return "Idling";
                        case BaseIdleAnimation.IdlingWithMelee:
                            return "Idling with Melee";
                        case BaseIdleAnimation.IdlingWithRanged:
                            return "Idling with Ranged";
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case PathfindingState.Following:
                    switch (this.WalkAnimation) {
                        case BaseWalkAnimation.Walking:
                            return "Walking";
                        case BaseWalkAnimation.Carrying:
                            return "Carrying";
                        case BaseWalkAnimation.WalkingWithMelee:
                            return "Walking with Melee";
                        case BaseWalkAnimation.WalkingWithRanged:
                            return "Walking with Ranged";
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
