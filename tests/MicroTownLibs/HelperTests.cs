/*
 * Covers helper extensions and classes used across the game: QuickCycler's timed switching and
 * queued values, counting and grouping by key, min, max and first extraction with fallbacks,
 * best-match selection, padding or trimming a list of lists, random picking, and SpriteFlasher's
 * blink fade. The random and sprite tests join the Engine collection. The sprite test runs engine
 * frames, calling ManagedUpdate from within each one.
 */
using System.Collections.Generic;
using System.Linq;
using FancySpriter;
using MicroTown;
using UnityEngine;
using Xunit;

namespace Tests.MicroTownLibs {
    public class HelperTests {
        /// <summary>
        /// A bare subclass so the test can construct a QuickCycler directly.
        /// </summary>
        private class Cycler<T> : QuickCycler<T> {
            public Cycler(T startingValue, float switchDuration) : base(startingValue, switchDuration) { }
        }

        // The way MusicManager swaps tracks: a switch takes the full duration, and a request
        // made meanwhile waits, the latest one winning.
        [Fact]
        public void QuickCycler_SwitchesAfterTheDuration_ThenPlaysTheLatestQueuedValue() {
            var cycler = new Cycler<string>("menu", 0.5f);
            // Switching to the value already current starts no switch.
            cycler.Switch("menu");
            Assert.False(cycler.Switching);

            cycler.Switch("day");
            // A quarter second of a half-second duration is progress 0.5.
            cycler.ManagedUpdate(0.25f);
            Assert.Equal(0.5f, cycler.SwitchProgress);
            // Both requests arrive mid-switch, and the later "menu" replaces "night" as the next
            // value, even though "menu" is the value being left.
            cycler.Switch("night");
            cycler.Switch("menu");
            // The total of 0.5 s finishes the switch to "day", and the queued "menu" immediately
            // starts the next switch.
            cycler.ManagedUpdate(0.25f);
            Assert.Equal(("day", "menu"), (cycler.CurrentValue, cycler.NextValue));
            Assert.True(cycler.Switching);

            cycler.ManagedUpdate(0.5f);
            Assert.Equal("menu", cycler.CurrentValue);
            Assert.False(cycler.Switching);
        }

        // The overview and inspection panels group and count by a key, biggest group first.
        [Fact]
        public void CountDistinct_AndGetDistinctGrouped_GroupByKeyInOrderOfFirstAppearance() {
            var words = new List<string> { "ant", "bee", "cow", "bat", "asp", "boa", "cat" };

            // With true, each group yields its first item and its size, sorted largest first. The
            // tied "a" and "c" groups keep their order of first appearance.
            var counts = words.CountDistinct(true, w => w[0]);
            Assert.Equal(new[] { ("bee", 3), ("ant", 2), ("cow", 2) }, counts);
            // This overload returns the key with its count, in order of first appearance and
            // unsorted.
            Assert.Equal(new[] { ('a', 2), ('b', 3), ('c', 2) }, words.CountDistinctFrom(w => w[0]));
            // With no key, items are counted as themselves.
            Assert.Equal(new[] { ("x", 2), ("y", 1) }, new[] { "x", "y", "x" }.CountDistinct());

            var groups = words.GetDistinctGrouped(w => w[0]);
            // Groups follow the order of first appearance, and members keep list order inside each
            // group.
            Assert.Equal(new[] { "ant,asp", "bee,bat,boa", "cow,cat" }, groups.Select(g => string.Join(",", g)));
        }

        [Fact]
        public void ExtractMinMaxFirst_KeepTheEarliestTie_AndFallBackWhenEmpty() {
            var words = new List<string> { "bb", "a", "c", "dd" };
            // "a" and "c" tie at length 1, and the earlier "a" wins. Likewise "bb" beats "dd" for
            // the maximum.
            Assert.Equal("a", words.ExtractMin(w => w.Length));
            Assert.Equal("bb", words.ExtractMax(w => w.Length));
            // The projected value of the first match is returned: "dd".Length is 2.
            Assert.Equal(2, words.ExtractFirst(w => w.StartsWith("d"), w => w.Length));
            // With no match, the supplied fallback -1 comes back.
            Assert.Equal(-1, words.ExtractFirst(w => w.StartsWith("z"), w => w.Length, -1));
            // An empty list gives the default, null.
            Assert.Null(new List<string>().ExtractMin(w => w.Length));
        }

        // The way EmployerBuilding picks the highest auxiliary priority, starting from Low.
        [Fact]
        public void ExtractBestMatch_LetsTheComparisonAloneDecideAfterTheFirstItem() {
            var priorities = new[] { BuildingDefinition.Priority.Low, BuildingDefinition.Priority.Lowest };

            // Starting from Low, Lowest doesn't satisfy first > second against it, so Low stays
            // the best.
            var best = priorities.ExtractBestMatch(p => p, (first, second) => first > second, BuildingDefinition.Priority.Low);

            Assert.Equal(BuildingDefinition.Priority.Low, best);
        }

        [Fact]
        public void PadOrTrimToNumberOfElements_AddsFreshElementsOrDropsFromTheEnd() {
            var lists = new List<List<int>> { new List<int> { 1 } };
            lists.PadOrTrimToNumberOfElements(3);
            Assert.Equal(3, lists.Count);
            // Padding adds a separate new list for each missing slot, not one shared instance.
            Assert.NotSame(lists[1], lists[2]);
            lists.PadOrTrimToNumberOfElements(1);
            // Trimming removes from the end, keeping the original [1].
            Assert.Equal(new[] { 1 }, Assert.Single(lists));
        }
    }

    [Collection("Engine")]
    public class RandomHelperTests {
        [Fact]
        public void GetRandom_PicksOnlyFromTheList_OrDefaultWhenEmpty() {
            var list = new List<string> { "a", "b", "c" };
            // 200 picks from a three-item list should include every item and nothing else.
            var picks = Enumerable.Range(0, 200).Select(_ => list.GetRandom()).ToList();
            Assert.Equal(list, picks.Distinct().OrderBy(p => p));
            // Going through Where exercises the IEnumerable overload rather than the list one.
            Assert.Equal(list, Enumerable.Range(0, 200).Select(_ => list.Where(x => true).GetRandom()).Distinct().OrderBy(p => p));
            Assert.Equal("b", list.GetRandom(x => x == "b"));
            // A predicate that nothing matches returns null, and so does an empty list.
            Assert.Null(list.GetRandom(x => x == "z"));
            Assert.Null(new List<string>().GetRandom());
        }
    }
    [Collection("Engine")]
    public class SpriteFlasherTests {
        [Fact]
        public void Blink_HoldsAtFull_ThenFadesOutToZero() {
            var flasher = new GameObject("flash").AddComponent<SpriteFlasher>();
            var sprite = flasher.gameObject.AddComponent<SpriteRenderer>();
            flasher.channel = SpriteFlasher.Channel.Opacity;
            flasher.whiteoutPercent = 1f;
            // Opacity channel with full whiteout, so alpha is the value being driven.
            flasher.Initialize();

            flasher.Blink(0.8f);
            var values = new List<float>();
            // Ten frames of 0.1 s reach 1.0 s, past the 0.8 s blink.
            Frames.Run(0.1f, 10, () => {
                flasher.ManagedUpdate(0.1f);
                values.Add(sprite.color.a);
            });

            Assert.Equal(1f, values[0]);
            // Alpha never rises once sampling starts. It holds at full, passes at least one
            // partial value, and ends at zero.
            Assert.Equal(values.OrderByDescending(v => v), values);
            Assert.Contains(values, v => v > 0f && v < 1f);
            Assert.Equal(0f, values[values.Count - 1]);
        }
    }
}
