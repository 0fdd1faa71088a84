/*
 * Runs a door as a state machine whose switch checks all read one shared command variable. Each
 * command word is stored in that variable before Update is called, and an unchanged state
 * afterwards is reported as a refused command. Entry, exit and switch handlers only print, so the
 * output traces each transition.
 */
using System;
using System.Collections.Generic;
using QuickFSM;

namespace QuickFSMExample {
    public enum Door { Closed, Open, Locked }

    // Drives a door from command words (open, close, lock, unlock): from the arguments,
    // or one per line on stdin when there are none.
    public static class Program {
        public static void Main(string[] args) {
            string command = null;
            var door = new UncleanFSM<Door>(Door.Closed);
            foreach (Door s in Enum.GetValues(typeof(Door))) {
                // Each handler captures this per-iteration copy and prints the state it was
                // registered for.
                var state = s;
                door.OnEntry(state, () => Console.WriteLine($"  enter {state}"))
                    .OnExit(state, () => Console.WriteLine($"  exit {state}"));
            }
            door.CheckSwitch(Door.Closed, Door.Open, () => command == "open")
                .CheckSwitch(Door.Open, Door.Closed, () => command == "close")
                .CheckSwitch(Door.Closed, Door.Locked, () => command == "lock")
                .CheckSwitch(Door.Locked, Door.Closed, () => command == "unlock")
                .OnSwitch(Door.Closed, Door.Open, () => Console.WriteLine("  Closed -> Open"))
                .OnSwitch(Door.Open, Door.Closed, () => Console.WriteLine("  Open -> Closed"))
                .OnSwitch(Door.Closed, Door.Locked, () => Console.WriteLine("  Closed -> Locked"))
                .OnSwitch(Door.Locked, Door.Closed, () => Console.WriteLine("  Locked -> Closed"));

            door.Start();
            foreach (var word in args.Length > 0 ? args : ReadLines()) {
                command = word.Trim().ToLowerInvariant();
                // Blank lines are skipped without calling Update.
                if (command.Length == 0) {
                    continue;
                }
                Console.WriteLine($"> {command}");
                var before = door.CurrentState;
                door.Update();
                // For example, lock while Open: the only check registered from Open tests for
                // close, so the door stays Open and the refusal is printed.
                if (door.CurrentState.Equals(before)) {
                    Console.WriteLine($"  cannot '{command}' while {before}");
                }
            }
            Console.WriteLine($"Door ends {door.CurrentState}.");
            door.Stop();
        }

        private static IEnumerable<string> ReadLines() {
            string line;
            // ReadLine returns null at the end of input, which ends the sequence.
            while ((line = Console.ReadLine()) != null) {
                yield return line;
            }
        }
    }
}
