/*
 * A saveable command for a unit standing idle, together with shared helpers. The helpers map a
 * unit's occupation and held item to a tool, and the tool to animations. The tool is read from the
 * unit once at construction and saved, and GoToOnGuardCommand uses the same helpers for its walk
 * and idle animations.
 */
namespace MicroTown {
    using System;
    using JetBrains.Annotations;
    using QuickSaver;
    
    [Saveable]
    public class IdleCommand : Command, IIdlingCommand {
        [Save]
        private Tool _tool;
        
        public override UnitWorkPurpose Purpose {
            get {
                return UnitWorkPurpose.Idling;
            }
        }
        
        public override string AnimationName {
            get {
                return ("Idling" + IdleCommand.GetToolAnimationSuffix(this._tool));
            }
        }
        
        public override string DescriptionString {
            get {
                return "Idling";
            }
        }
        
        /// <summary>
        /// Captures the tool now, so the animation reflects the unit as it was at creation.
        /// </summary>
        public IdleCommand([NotNull] Unit caller) {
            this._tool = IdleCommand.GetUnitTool(caller);
        }

        /// <summary>
        /// Public, unlike the other load constructors shown; it leaves the tool at Nothing.
        /// </summary>
        [LoadConstructor]
        public IdleCommand() {
        }

        /// <summary>
        /// Workers and units with no occupation get Nothing, and soldiers get Melee for a sword and
        /// Ranged for a bow. Any other occupation or soldier item throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Tool GetUnitTool(Unit caller) {
            switch (caller.CurrentOccupation) {
                case UnitOccupation.None:
                    return Tool.Nothing;
                case UnitOccupation.Worker:
                    return Tool.Nothing;
                case UnitOccupation.Soldier:
                    switch (caller.OccupationItem.designation) {
                        case ItemDefinition.Designation.Sword:
                            return Tool.Melee;
                        case ItemDefinition.Designation.Bow:
                            return Tool.Ranged;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Tools without a case fall through to plain Walking.
        /// </summary>
        public static CommandWithPathfinding.BaseWalkAnimation GetWalkingAnimationForTool(Tool tool) {
            switch (tool) {
                case Tool.Ranged:
                    return CommandWithPathfinding.BaseWalkAnimation.WalkingWithMelee;
                case Tool.Melee:
                    return CommandWithPathfinding.BaseWalkAnimation.WalkingWithMelee;
            }

            return CommandWithPathfinding.BaseWalkAnimation.Walking;
        }

        public static CommandWithPathfinding.BaseIdleAnimation GetIdlingAnimationForTool(Tool tool) {
            switch (tool) {
                case Tool.Ranged:
                    return CommandWithPathfinding.BaseIdleAnimation.IdlingWithMelee;
                case Tool.Melee:
                    return CommandWithPathfinding.BaseIdleAnimation.IdlingWithMelee;
            }

            return CommandWithPathfinding.BaseIdleAnimation.Idling;
        }

        /// <summary>
        /// The suffix is appended to "Idling", so Nothing gives plain "Idling" through the empty
        /// suffix.
        /// </summary>
        public static string GetToolAnimationSuffix(Tool tool) {
            switch (tool) {
                case Tool.Ranged:
                    return " with Melee";
                case Tool.Melee:
                    return " with Melee";
            }

            return "";
        }

        /// <summary>
        /// Nothing is the default value, so a tool field left unset reads as unarmed.
        /// </summary>
        public enum Tool {
            Nothing,
            Melee,
            Ranged
        }
    }
}
