namespace MicroTown
{
    using System;
    using QuickSaver;
    using UnityEngine;

    /// <summary>
    /// Knowledge layer holding a float amount and raising KnowledgeChanged on each change.
    /// </summary>
    [Saveable]
    public class WorldWithKnowledge : WorldWithFood
    {
        public event Action KnowledgeChanged;

        #region Properties

        /// <summary>
        /// Int because for now, we only care about
        /// the actual amount of knowledge, but in the future
        /// we may want to add partial sharing for exmaple
        /// </summary>
        public int KnowledgeAmountInt
        {
            // Rounds down, so an amount of 2.9 reports 2 and -0.5 reports -1.
            get { return Mathf.FloorToInt(KnowledgeAmount); }
        }

        [Save]
        public float KnowledgeAmount { get; private set; }
        
        #endregion

        protected WorldWithKnowledge(int width, int length) : base(width, length)
        {
            
        }

        [LoadConstructor]
        protected WorldWithKnowledge()
        {
            
        }

        public void IncreaseKnowledge(int amount = 1)
        {
            KnowledgeAmount += amount;
            KnowledgeChanged?.Invoke();
        }

        public void ReduceKnowledge(int amount)
        {
            // Not clamped; the amount can go below zero.
            KnowledgeAmount -= amount;
            KnowledgeChanged?.Invoke();
        }
    }

}
