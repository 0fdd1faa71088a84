using System;
using System.Collections.Generic;
using System.IO;
using SystemSaver;
using Xunit;

namespace Tests.MicroTownLibs {
    public class SaveBoxTests : IDisposable {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "microtown-save-" + Guid.NewGuid().ToString("N"));
        private string FileName => Path.Combine(_dir, "Profile.sav");

        public SaveBoxTests() => Directory.CreateDirectory(_dir);
        public void Dispose() => Directory.Delete(_dir, true);

        private ISaveProvider Provider(string kind, string fileName = null) =>
            kind == "binary" ? new BinaryFileSaveProvider(fileName ?? FileName) : new TextFileSaveProvider(fileName ?? FileName);

        private static void Upload(ISaveProvider provider, int version, int marker) {
            var box = new SaveBox();
            var blob = new SaveBlob(3);
            blob.SetInt("marker", marker);
            box.AppendBlob("Statistics", blob);
            box.Upload(provider, version);
        }

        [Theory]
        [InlineData("binary")]
        [InlineData("text")]
        public void Upload_ThenDownload_GivesBackEveryBlob(string kind) {
            var box = new SaveBox();
            var stats = new SaveBlob(2);
            stats.SetInt("built", 42);
            stats.SetLong("ticks", 9_000_000_000L);
            stats.SetBool("won", true);
            stats.SetBool("lost", false);
            stats.SetString("name", "Micro town");
            stats.SetStringStringDictionary("bindings", new Dictionary<string, string> { ["jump"] = "Space", ["fire"] = "Mouse0" });
            box.AppendBlob("Statistics", stats);
            box.AppendBlob("Empty", new SaveBlob(1));
            box.Upload(Provider(kind), 7);

            var loaded = new SaveBox();
            Assert.Equal(SaveBox.DownloadResult.Okay, loaded.Download(Provider(kind), 5, 7));

            Assert.Equal(7, loaded.Version);
            var blob = loaded.GetBlobFor("Statistics");
            Assert.Equal(2, blob.Version);
            Assert.Equal(42, blob.GetInt("built"));
            Assert.Equal(9_000_000_000L, blob.GetLong("ticks"));
            Assert.True(blob.GetBool("won"));
            Assert.False(blob.GetBool("lost"));
            Assert.Equal("Micro town", blob.GetString("name"));
            Assert.Equal(new Dictionary<string, string> { ["jump"] = "Space", ["fire"] = "Mouse0" },
                blob.GetStringStringDictionary("bindings"));
            var empty = loaded.GetBlobFor("Empty");
            Assert.Equal(1, empty.Version);
            Assert.Empty(empty.ints);
            Assert.Null(loaded.GetBlobFor("Missing"));
        }

        // Each upload moves the save to bak0, bak0 to bak1 and bak1 to bak2, so the three
        // backups hold the three previous saves, newest first.
        [Theory]
        [InlineData("binary")]
        [InlineData("text")]
        public void Upload_RotatesThreeBackups(string kind) {
            for (var marker = 1; marker <= 5; marker++) {
                Upload(Provider(kind), 1, marker);
            }

            var expected = new[] { ("", 5), (".bak0", 4), (".bak1", 3), (".bak2", 2) };
            foreach (var (suffix, marker) in expected) {
                var box = new SaveBox();
                Assert.Equal(SaveBox.DownloadResult.Okay, box.Download(Provider(kind, FileName + suffix), 1, 1));
                Assert.Equal(marker, box.GetBlobFor("Statistics").GetInt("marker"));
            }
            Assert.False(File.Exists(FileName + ".bak3"));
        }

        [Theory]
        [InlineData("binary", 5, 6, 9, SaveBox.DownloadResult.VersionTooLow)]
        [InlineData("binary", 5, 1, 4, SaveBox.DownloadResult.VersionTooHigh)]
        [InlineData("binary", 0, 0, 9, SaveBox.DownloadResult.NoSave)]
        public void Download_RejectsVersionsOutsideTheRange_AndDropsEarlierBlobs(string kind, int saved, int min, int max,
            SaveBox.DownloadResult expected) {
            var box = new SaveBox();
            Upload(Provider(kind), 5, 1);
            Assert.Equal(SaveBox.DownloadResult.Okay, box.Download(Provider(kind), 5, 5));

            Upload(Provider(kind), saved, 2);
            Assert.Equal(expected, box.Download(Provider(kind), min, max));
            Assert.Null(box.GetBlobFor("Statistics"));
        }

        [Theory]
        [InlineData("binary")]
        [InlineData("text")]
        public void Download_WithoutFile_IsNoSave(string kind) {
            Assert.Equal(SaveBox.DownloadResult.NoSave, new SaveBox().Download(Provider(kind), 1, 1));
        }

        // A file that does not begin with the start marker loads as empty in the binary format,
        // while the text format refuses it.
        [Fact]
        public void Download_OfAForeignFile_IsNoSaveForBinary_AndThrowsForText() {
            File.WriteAllText(FileName, "hello");
            Assert.Equal(SaveBox.DownloadResult.NoSave, new SaveBox().Download(new BinaryFileSaveProvider(FileName), 1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SaveBox().Download(new TextFileSaveProvider(FileName), 1, 1));
        }
    }
}
