/*
 * Tracks timed progress of a multi-stage job with an optional preparation phase, as a state
 * machine that callers drive. With preparation, ProcessPrepareTrigger starts it and
 * AdvancePreparation adds time until PreparationDuration is reached. ProcessBuildTrigger and
 * AdvanceBuild then run one stage at a time; each finished stage returns to WaitingForBuildTrigger
 * until the last one sets Completed. StageTime is shared: it counts preparation time first and
 * stage time afterwards, and is reset to zero at each transition.
 */
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public abstract class BuildProgress
    {
        /// <summary>
        /// Example: 3 stages of 10, preparation 5, Stage 1, StageTime 4, prepared: 4 + 10 + 5 = 19
        /// of a TotalDuration of 35, so TotalProgress is about 0.54. While preparing, Stage is 0
        /// and the preparation term is dropped, so StageTime alone gives the preparation time.
        /// </summary>
        public float ElapsedDuration => StageTime + StageDuration * Stage + (NeedPreparation && Prepared ? PreparationDuration : 0f);
        public float TotalDuration => StageDuration * StageCount + (NeedPreparation ? PreparationDuration : 0f);
        public float TotalProgress => ElapsedDuration / TotalDuration;
        /// <summary>
        /// Ignores preparation: with the same numbers, (10 + 4) / 30 is about 0.47. The swap
        /// methods in the derived classes read this value.
        /// </summary>
        public float StageProgress => (StageDuration * Stage + StageTime) / (StageDuration * StageCount);

        [Save]
        public int StageCount { get; private set; }
        [Save]
        public float StageDuration { get; private set; }
        [Save]
        public bool NeedPreparation { get; protected set; }
        [Save]
        public float PreparationDuration { get; private set; }
        [Save]
        public State CurrentState { get; protected set; }
        public bool Prepared => CurrentState != State.WaitingForPrepareTrigger && CurrentState != State.Preparing; 
        [Save]
        public bool Started { get; protected set; }
        [Save]
        public int Stage { get; protected set; }
        [Save]
        public float StageTime { get; protected set; }

        public enum State
        {
            None = 0,
            
            WaitingForPrepareTrigger = 10,
            Preparing = 20,
            WaitingForBuildTrigger = 30,
            Building = 40,
            Completed = 100
        }

        protected BuildProgress(int stageCount, float stageDuration, bool needPreparation, float preparationDuration)
        {
            StageCount = stageCount;
            StageDuration = stageDuration;
            NeedPreparation = needPreparation;
            PreparationDuration = preparationDuration;

            Stage = 0;
            StageTime = 0;
            Started = false;
            CurrentState = NeedPreparation ? State.WaitingForPrepareTrigger : State.WaitingForBuildTrigger;
        }

        [LoadConstructor]
        protected BuildProgress() { }

        /// <summary>
        /// A loaded state of None, the enum's zero value, is turned into an already started build
        /// with no preparation.
        /// </summary>
        [OnLoaded]
        private void OnLoaded()
        {
            // Backwards compatibility
            if (CurrentState == State.None)
            {
                NeedPreparation = false;
                Started = true;
                CurrentState = State.Building;
            }
        }

        public void ProcessPrepareTrigger()
        {
            CurrentState = State.Preparing;
        }

        public bool AdvancePreparation(float amount)
        {
            StageTime += amount;
            if (StageTime >= PreparationDuration)
            {
                StageTime = 0;
                CurrentState = State.WaitingForBuildTrigger;
                return true;
            }

            return false;
        }

        public void ProcessBuildTrigger()
        {
            CurrentState = State.Building;
        }

        /// <summary>
        /// Returns true only on the call that finishes a stage. Time beyond StageDuration is
        /// discarded rather than carried into the next stage.
        /// </summary>
        public bool AdvanceBuild(float amount)
        {
            StageTime += amount;
            if (StageTime >= StageDuration)
            {
                Stage++;
                StageTime = 0;

                if (Stage == StageCount)
                    CurrentState = State.Completed;
                else
                    CurrentState = State.WaitingForBuildTrigger;

                return true;
            }

            return false;
        }
    }
}
