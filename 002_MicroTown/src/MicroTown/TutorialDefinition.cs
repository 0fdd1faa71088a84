using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickSaver;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
    /// <summary>
    /// <para>A tutorial definition is a "to do" step you need to complete.</para>
    /// </summary>
    [CreateAssetMenu(menuName = "Own/TutorialDefinition")]
    public class TutorialDefinition : EntityDefinition
    {
        /// <summary>
        /// A unique designation used to indicate this definition.
        /// </summary>
        [ExternalSaveValue]
        [ValidateNotDefault]
        public Designation designation = Designation.None;

        /// <summary>
        /// The tutorial step's instruction text.
        /// </summary>
        [ValidateNotEmpty]
        [ValidateCodexText]
        [TextArea(3, 12)]
        public string description;

        /// <summary>
        /// If you need to complete other tutorial steps before being able to do this one, reference them here.
        /// </summary>
        [FormerlySerializedAs("requiredSteps"), ValidateNotNull]
        public List<TutorialDefinition> prerequisiteSteps;

        /// <summary>
        /// Conditions that are required to complete this tutorial entry.
        /// </summary>
        public List<ConditionEntry> conditions;

        /// <summary>
        /// Pointer arrows shown while this step is active; each entry's designation picks which UI
        /// element the arrow targets.
        /// </summary>
        public List<ArrowEntry> arrowEntries;

        public bool final;

        [Serializable]
        public class ConditionEntry
        {
            [ValidateNotDefault]
            public Condition condition = Condition.None;

            /// <summary>
            /// Only meaningful for the building conditions; for other conditions it stays null even
            /// though it is validated as not null.
            /// </summary>
            [EnableIfAny("condition", Condition.HaveBuildingAnyState, Condition.HaveBuildingBuilt, Condition.HaveWorkerSlots)]
            [ValidateNotNull]
            public BuildingDefinition building = null;

            [EnableIfAny("condition", Condition.HaveTech)]
            [ValidateNotNull]
            public TechDefinition tech = null;

            /// <summary>
            /// Minimum count or amount the condition must reach; it is only editable for the
            /// building, knowledge and worker slot conditions.
            /// </summary>
            [FormerlySerializedAs("count")]
            [EnableIfAny("condition", Condition.HaveBuildingAnyState, Condition.HaveBuildingBuilt, Condition.HaveKnowledge, Condition.HaveWorkerSlots)]
            public int value = 0;

            /// <summary>
            /// Only None is excluded by validation; ManualCompletion and the tech panel conditions
            /// use no other field.
            /// </summary>
            public enum Condition
            {
                None,
                HaveBuildingAnyState,                   //This building exists, regardless of state (plan, removal, built)
                ManualCompletion,
                HaveBuildingBuilt,                      //This building has been built at least [count] times
                HaveWorkerSlots,                        //The town has reached Y worker slots available to it.
                HaveKnowledge,                          //The town has reached X knowledge
                HaveTech,
                TechPanelOpened,                        //The player has opened the tech panel.
                TechPanelClosed,                        //The player has closed the tech panel.
            }
        }

        [Serializable]
        public class ArrowEntry
        {
            [ValidateNotDefault]
            public TutorialArrowTarget.Designation designation = TutorialArrowTarget.Designation.None;

            [EnableIfAny("designation", TutorialArrowTarget.Designation.ConstructionBuildButton, TutorialArrowTarget.Designation.AuxiliaryBuildButton, TutorialArrowTarget.Designation.WorkerSlotButton)]
            public BuildingDefinition buildingDefinition = null;

            [EnableIfAny("designation", TutorialArrowTarget.Designation.TechUnlockButton)]
            public TechDefinition techDefinition = null;

            /// <summary>
            /// Selects among several matching UI elements, such as a slot or section position, for
            /// the designations listed.
            /// </summary>
            [EnableIfAny("designation", TutorialArrowTarget.Designation.AuxiliaryBuildButton, TutorialArrowTarget.Designation.ConstructionTabButton, TutorialArrowTarget.Designation.WorkerSlotButton, TutorialArrowTarget.Designation.OperationButton, TutorialArrowTarget.Designation.OverviewSection)]
            public int index = 0;
        }

        /// <summary>
        /// The numbers are stored values rather than display order, so existing entries must keep
        /// their numbers and new ones need an unused number.
        /// </summary>
        public enum Designation
        {
            /// <summary>
            /// The designation is entirely missing or is erroneous.
            /// </summary>
            None = 0,

            Welcome1 = 10,

            Welcome2 = 11,

            /// <summary>
            /// Out of sequence with its neighbours on purpose; renumbering would change what saved
            /// values refer to.
            /// </summary>
            Lumberjack1 = 1,

            Lumberjack2 = 7,

            Sawmill = 2,

            SawHorse1 = 3,

            SawHorse2 = 8,

            Quarry = 4,

            Mine = 5,

            Mason = 6,

            BuildingBasics = 9,

            Food = 14,

            Gardener = 12,

            GardenPlots1 = 13,

            GardenPlots2 = 15,

            ExtraWorker = 17,

            FoodBasics = 16,

            // Population

            Population = 18,

            House1 = 19,

            House2 = 22,

            PopulationBasics = 20,

            // Knowledge

            Knowledge = 27,

            GoalCompletion = 26,

            KnowledgePanel1 = 23,

            KnowledgePanel2 = 24,

            NewBuilding = 25,

            FinalWords = 21,
        }
    }
}
