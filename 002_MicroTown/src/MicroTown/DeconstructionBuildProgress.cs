/*
 * Deconstruction progress with no preparation phase, mirroring the construction swap: the stage
 * comes from the remaining construction progress. Immediate cancelling is allowed only while
 * waiting before the first stage.
 */
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class DeconstructionBuildProgress : BuildProgress
    {
        public DeconstructionBuildProgress(int stageCount, float stageDuration) 
            : base(stageCount, stageDuration, false, 0f) { }

        [LoadConstructor]
        protected DeconstructionBuildProgress() { }

        public void ProgressFromSwapped(ConstructionBuildProgress constructionProgress)
        {
            NeedPreparation = false;
            CurrentState = State.WaitingForBuildTrigger;
            // Example: 5 stages with a construction StageProgress of 0.5 give floor(2.5) = stage
            // 2.
            Stage = Mathf.Min(Mathf.FloorToInt(StageCount * (1f - constructionProgress.StageProgress)), StageCount - 1);
            StageTime = 0;
            Started = true;
        }

        public bool CanCancelImmediately()
        {
            return CurrentState == State.WaitingForBuildTrigger && Stage == 0;
        }
    }
}
