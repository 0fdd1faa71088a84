using System;
using System.Collections.Generic;
using QuickSaver;

namespace Tests.QuickSaver {
    // Scope null: the graph of the whole-save job.
    public enum Kind { Village, City }

    [Saveable]
    public struct Spot {
        [Save] public int x;
        [Save] public int y;
    }

    [Saveable]
    public abstract class Entity {
        [Save] public string Name { get; private set; }
        public void Rename(string name) => Name = name;
    }

    [Saveable]
    public class Person : Entity {
        [Save] public Person friend;
        [Save] public Town town;
        [Save] public Spot home;
    }

    [Saveable]
    public class Town {
        [Save] public int population;
        [Save] public long treasury;
        [Save] public byte level;
        [Save] public bool capital;
        [Save] public float tax;
        [Save] public double area;
        [Save] public string name;
        [Save] public string motto;
        [Save] public Kind kind;
        [Save] public Spot center;
        [Save] public List<Person> people;
        [Save] public Person[] council;
        [Save] public Dictionary<string, Person> byName;
        [Save] public Person mayor;
        [Save] public Person deputy;
        [Save] public List<int> taxes;
        public int notSaved;
    }

    // Scope "ext": members relinked to outside objects by key.
    public class City {
        [ExternalSaveValue] public string id;
        public City(string id) { this.id = id; }
    }

    [Saveable("ext")]
    public class Route {
        [SaveExternal] public City from;
        [SaveExternal] public City to;
        [SaveExternal] public City via;
    }

    // Scope "equal": two distinct instances that Equals calls the same.
    [Saveable("equal")]
    public class Tag {
        [Save] public string name;
        public override bool Equals(object obj) => obj is Tag tag && tag.name == name;
        public override int GetHashCode() => name.GetHashCode();
    }

    [Saveable("equal")]
    public class Label {
        [Save] public Tag first;
        [Save] public Tag second;
    }

    // Scope "events": a saved subscriber of a saved event.
    [Saveable("events")]
    public class Board {
        [Save] public Switch power;
        [Save] public Lamp lamp;
    }

    [Saveable("events")]
    public class Switch {
        [Save] public event Action Flipped;
        public void Flip() => Flipped?.Invoke();
    }

    [Saveable("events")]
    public class Lamp {
        [Save] public int lit;
        public void TurnOn() => lit++;
    }

    // Scope "calls": callbacks log into the journal they belong to.
    [Saveable("calls")]
    public class Journal {
        public readonly List<string> log = new List<string>();
        public readonly bool loadConstructed;
        [Save] public int stampedVersion;
        [Save] public Page page;
        [Save] public Cover cover;

        public Journal(Page page, Cover cover) { this.page = page; this.cover = cover; }
        [LoadConstructor] private Journal() { loadConstructed = true; }

        [OnSaving] private void Saving(int version) { stampedVersion = version; log.Add("saving " + version); }
        [OnSaved] private void Saved() => log.Add("saved");
        [OnLoading] private void Loading(int version) => log.Add("loading " + version + " " + stampedVersion);
        [OnLoaded] private void Loaded(int version) => log.Add("loaded journal " + version);
    }

    [Saveable("calls")]
    public class Page {
        [Save] public Journal journal;
        [OnLoaded(3)] private void Loaded() => journal.log.Add("loaded page");
    }

    [Saveable("calls")]
    public class Cover {
        [Save] public Journal journal;
        [OnLoaded(-1)] private void Loaded() => journal.log.Add("loaded cover");
    }

    // Scopes "v1", "v2", "v3": one document as saved before and after its renames.
    public static class V1 {
        [Saveable("v1")]
        public class Doc {
            [Save] public int count;
            [Save] public string title;
        }
    }

    public static class V2 {
        [Saveable("v2"), SavedBeforeAs("Doc")]
        public class Report {
            [Save, SavedBeforeAs("count")] public int total;
            [Save] public string title;
        }
    }

    public static class V3 {
        [Saveable("v3")]
        public class Doc {
            [Save] public int total;
            [Save] public string title;
        }
    }

    // One scope per type that breaks a rule.
    public static class Bad {
        [Saveable("two-attributes")] public class TwoAttributes { [Save, NotSaved] public int x; }
        [Saveable("readonly")] public class ReadonlyField { [Save] public readonly int x; }
        [Saveable("no-setter")] public class NoSetter { [Save] public int X => 1; }
        [Saveable("rename-only")] public class RenameOnly { [SavedBeforeAs("y")] public int x; }
        [Saveable("no-empty-ctor")] public class NoEmptyConstructor { public NoEmptyConstructor(int x) { } }
        [Saveable("unmarked-ctor")] public class UnmarkedLoadConstructor { public UnmarkedLoadConstructor() { } public UnmarkedLoadConstructor(int x) { } }
        [Saveable("callback-args")] public class CallbackArguments { [OnLoaded] private void Loaded(string s) { } }
        [Saveable("member-type")] public class UnsaveableMember { [Save] public Uri address; }
        [Saveable("base-name")] public class Counted { [Save] public int count; }
        [Saveable("base-name")] public class CountedAgain : Counted { [Save] public new int count; }
    }
}
