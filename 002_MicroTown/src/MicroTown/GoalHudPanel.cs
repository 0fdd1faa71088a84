using JetBrains.Annotations;

namespace MicroTown
{
    /// <summary>
    /// Component to display information about goals.
    /// </summary>
    public class GoalHudPanel : HudPanel
    {
        /// <summary>
        /// Template of the goal displays to use.
        /// </summary>
        [OdinExtraAttributes.ValidateNotNull, Sirenix.OdinInspector.ChildGameObjectsOnly]
        public GoalDisplay goalDisplayTemplate;
        
        private ElementPool<GoalDisplay> _goalDisplays;
        private Options.GoalHudDisplay? _lastDisplayMode;

        #region Panel
        
        /// <summary>
        /// Called when the panel was initialized.
        /// </summary>
        public override void Initialized()
        {
            // The pool starts with five goal displays and grows through GetObject when more goals
            // are shown.
            _goalDisplays = new ElementPool<GoalDisplay>(goalDisplayTemplate, 5, null, true);
        }

        /// <summary>
        /// An update function performed during the game's Update cycle, even if the game is paused.
        /// </summary>
        /// <param name="deltaTime">Simulation time passed since the last managed update call.</param>
        public override void ManagedUpdate(float deltaTime)
        {
            _goalDisplays.ManagedUpdate(deltaTime);
        }

        protected override void Opening()
        {
            // Subscribing happens on open and unsubscribing on close, so a closed panel never
            // refreshes from goal events.
            WorldManager.Instance.World.GoalManager.GoalDisplayChanged += OnGoalsChanged;
            WorldManager.Instance.World.GoalManager.GoalMinorDisplayChanged += OnGoalsChanged;
            // Refresh after subscribing so the panel starts in line with the current goals.
            Refresh();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
            // Displays are cleared before unsubscribing, leaving the next Opening to rebuild from
            // scratch.
            Clear();
            WorldManager.Instance.World.GoalManager.GoalDisplayChanged -= OnGoalsChanged;
            WorldManager.Instance.World.GoalManager.GoalMinorDisplayChanged -= OnGoalsChanged;
        }

        protected override void Closed()
        {
        }

        #endregion
        
        public override void GameplayInitialize(World world)
        {
        }

        /// <summary>
        /// Performs any necessary refreshing triggered by a change in gameplay options.
        /// </summary>
        public override void GameplayOptionsChanged()
        {
            Refresh();
        }
        
        /// <summary>
        /// Called when the goals displayed by the goal manager changed.
        /// </summary>
        private void OnGoalsChanged()
        {
            Refresh();
        }

        /// <summary>
        /// Refreshes all displays.
        /// </summary>
        private void Refresh()
        {
            var displayMode = Options.Instance.GameplayGoalHudDisplay;
            
            // Recycle goal displays when the display mode changed, since they are activated and animate differently.
            if (!_lastDisplayMode.HasValue || _lastDisplayMode.Value != displayMode)
                _goalDisplays.Clear();
            _lastDisplayMode = displayMode;

            // Any mode other than Full uses the minor look for newly created displays.
            var minor = displayMode != Options.GoalHudDisplay.Full;
            var goalManager = WorldManager.Instance.World.GoalManager;
            // hasUsed covers only the displays that existed before this refresh; newly created
            // ones sit past its end and are never recycled below.
            var hasUsed = new bool[_goalDisplays.Count];
            
            // Goals are displayed if display mode is set to any except hidden. Option only changes look and animations.
            if (displayMode != Options.GoalHudDisplay.Hidden)
            {
                // Refresh active goals.
                for (var i = 0; i < goalManager.ActiveGoals.Count; i++)
                {
                    var goal = goalManager.ActiveGoals[i];
                    var alreadyDisplayed = false;
                    // Check already active goal displays first.
                    for (var g = 0; g < _goalDisplays.Count; g++)
                    {
                        // Displays are matched by goal definition, so an existing display is
                        // refreshed in place instead of restarting its animation.
                        if (_goalDisplays[g].Goal == goal.definition)
                        {
                            _goalDisplays[g].Refresh(false);
                            alreadyDisplayed = true;
                            hasUsed[g] = true;
                            break;
                        }
                    }

                    if (!alreadyDisplayed)
                        _goalDisplays.GetObject().Display(goalManager, goal.definition, i, minor, false);
                }
            }

            // Refresh completed goals.
            for (var i = 0; i < goalManager.CompletedGoals.Count; i++)
            {
                var goal = goalManager.CompletedGoals[i];
                var alreadyDisplayed = false;
                // Check already active goal displays first.
                for (var g = 0; g < _goalDisplays.Count; g++)
                {
                    if (_goalDisplays[g].Goal == goal.definition)
                    {
                        _goalDisplays[g].Refresh(true);
                        alreadyDisplayed = true;
                        hasUsed[g] = true;
                        break;
                    }
                }

                if (!alreadyDisplayed)
                    _goalDisplays.GetObject().Display(goalManager, goal.definition, i, minor, true);
            }
            
            // Recycle unused displays.
            for (var d = hasUsed.Length - 1; d >= 0; d--)
            {
                if (hasUsed[d])
                    continue;

                _goalDisplays[d].Clear();
                _goalDisplays.RecycleObject(_goalDisplays[d]);
            }
        }
        
        /// <summary>
        /// Clears all displayed goals.
        /// </summary>
        private void Clear()
        {
            _goalDisplays.Clear();
        }
    }
}
