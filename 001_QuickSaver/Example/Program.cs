/*
 * Builds a two-person town whose people refer to each other and saves it through a Saver with the
 * binary file writer. It then loads it back through the binary file reader and prints a
 * description of both the saved and the loaded town. Last, it prints whether a person held in two
 * places comes back as a single object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuickSaver;

namespace QuickSaverExample {
    [Saveable]
    public class Person {
        [Save] public string name;
        [Save] public int age;
        [Save] public Person friend;
    }

    [Saveable]
    public class Town {
        [Save] public string name;
        [Save] public List<Person> people;
        [Save] public Person mayor;
    }

    // Saves a small town to the file named on the command line, loads it back and prints both.
    public static class Program {
        public static int Main(string[] args) {
            if (args.Length != 1) {
                Console.Error.WriteLine("usage: Example <save file>");
                return 1;
            }

            // Ann and Bob name each other as friend, which forms a cycle, and Ann is reached
            // twice, as mayor and as people[0].
            Person ann = new Person { name = "Ann", age = 34 }, bob = new Person { name = "Bob", age = 41 };
            ann.friend = bob;
            bob.friend = ann;
            var town = new Town { name = "Brook", people = new List<Person> { ann, bob }, mayor = ann };

            var saver = new Saver<Town>();
            saver.SaveAll(town, new BinaryFileSaveWriter(args[0]));
            Console.WriteLine($"saved to {args[0]}: {Describe(town)}");

            var loaded = saver.LoadAll(new BinaryFileSaveReader(args[0]));
            Console.WriteLine($"loaded: {Describe(loaded)}");
            Console.WriteLine($"mayor is the same object as people[0]: {ReferenceEquals(loaded.mayor, loaded.people[0])}");
            return 0;
        }

        /// <summary>
        /// Assumes the mayor and every friend are set, as they are for the town built in Main.
        /// </summary>
        private static string Describe(Town town) =>
            $"{town.name}, mayor {town.mayor.name}, people: " +
            string.Join(", ", town.people.Select(p => $"{p.name} ({p.age}, friend of {p.friend.name})"));
    }
}
