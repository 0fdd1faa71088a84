/*
 * Construction progress that can resume partway through from a deconstruction, and can report when
 * cancelling may happen at once.
 */
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class ConstructionBuildProgress : BuildProgress
    {
        public ConstructionBuildProgress(int stageCount, float stageDuration, bool needPreparation, float preparationDuration) 
            : base(stageCount, stageDuration, needPreparation, preparationDuration) { }

        [LoadConstructor]
        protected ConstructionBuildProgress() { }

        public void ProgressFromSwapped(DeconstructionBuildProgress deconstructionProgress)
        {
            NeedPreparation = false;
            CurrentState = State.WaitingForBuildTrigger;
            // Remaining deconstruction becomes finished construction: 4 stages with a
            // deconstruction StageProgress of 0.3 give floor(4 × 0.7) = 2. At 0 the result, 4, is
            // clamped to stage 3. Preparation is skipped and partial stage time is lost.
            Stage = Mathf.Min(Mathf.FloorToInt(StageCount * (1f - deconstructionProgress.StageProgress)), StageCount - 1);
            StageTime = 0;
            Started = true;
        }

        public bool CanCancelImmediately()
        {
            return CurrentState == State.WaitingForPrepareTrigger || CurrentState == State.Preparing ||
                   (CurrentState == State.WaitingForBuildTrigger && Stage == 0);
        }
    }
}
