/*
 * Tracks a group of units tied to a crypt and switches it between idle and attacking by member
 * count, moving the gathering coordinate with each switch. Join and Leave change the member list,
 * and ManagedUpdate checks the count each tick.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using QuickCoord;
using QuickSaver;
using UnityEngine;

namespace MicroTown
{
    [Saveable]
    public class Horde
    {
        [Save] public World Owner { get; private set; }
        [Save] public Prop Crypt { get; private set; }
        [Save] public Coord GatheringCoord { get; private set; }
        [Save] public State CurrentState { get; private set; }
        [Save] public List<Unit> Members { get; private set; }
        
        public Horde([NotNull] World owner, [NotNull] Prop crypt)
        {
            Owner = owner;
            Crypt = crypt;
            CurrentState = State.Idle;
            Members = new List<Unit>();
            // An idle horde gathers at the crypt's coordinate.
            GatheringCoord = GetGatheringCoord();
        }

        [LoadConstructor]
        private Horde()
        {
        }
        
        public void ManagedUpdate(float deltaTime)
        {
            switch (CurrentState)
            {
                case State.Idle:
                {
                    // The test is strictly more than 100, so the attack starts at the 101st member
                    // and the gathering point becomes the first town hall's coordinate.
                    if (Members.Count > 100)
                    {
                        CurrentState = State.Attacking;
                        GatheringCoord = GetAttackCoord();
                    }

                    break;
                }
                case State.Attacking:
                {
                    // The horde stays in the attacking state until every member has left, then
                    // returns to the crypt.
                    if (Members.Count == 0)
                    {
                        CurrentState = State.Idle;
                        GatheringCoord = GetGatheringCoord();
                    }
                    
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        public void Join([NotNull] Unit unit)
        {
            // List.Add accepts duplicates, so a unit that joins twice counts twice toward the
            // threshold.
            Members.Add(unit);
        }

        public void Leave(Unit unit)
        {
            // Removes a single occurrence; a unit that is not in the list is ignored.
            Members.Remove(unit);
        }
        
        private Coord GetGatheringCoord()
        {
            return Crypt.Coord;
        }
        
        private Coord GetAttackCoord()
        {
            return Owner.Buildings.GetFirst(BuildingDefinition.Designation.TownHall).Coord;
        }
        
        public enum State
        {
            Idle, Attacking
        }
    }
}
